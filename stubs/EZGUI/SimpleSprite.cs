// Stand-in for EZ GUI's SimpleSprite, no drawing: Setup keeps the size; the pixel area is unused.
using UnityEngine;

public class SimpleSprite : SpriteBase
{
    public void Setup(float w, float h, Vector2 lowerleftPixel, Vector2 pixeldimensions)
    {
        SetSize(w, h);
    }
}
