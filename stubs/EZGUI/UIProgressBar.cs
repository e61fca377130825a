// Stand-in for EZ GUI's UIProgressBar, no drawing: keeps its fill Value, from 0 to 1.
using UnityEngine;

public class UIProgressBar : AutoSpriteBase
{
    float value;

    public float Value
    {
        get { return value; }
        set { this.value = Mathf.Clamp01(value); }
    }
}
