// Stand-in for EZ GUI's SpriteRoot, the base of its sprites, no drawing: keeps colour, size and
// the hidden state (Hide also switches the renderer, added on Awake or when first asked for), and
// whether Hide was ever called on it (a sprite that the code shows and hides).
using UnityEngine;

public class SpriteRoot : MonoBehaviour
{
    public Color color = Color.white;
    public float width;
    public float height;

    bool hidden;

    public bool HideCalled { get; private set; }

    public Color Color
    {
        get { return color; }
        set { SetColor(value); }
    }

    public void SetColor(Color c)
    {
        color = c;
    }

    public void SetSize(float w, float h)
    {
        width = w;
        height = h;
    }

    // A sprite is drawn by a renderer on its object: one is added if the object has none.
    void Awake()
    {
        if (GetComponent<Renderer>() == null)
            gameObject.AddComponent<Renderer>();
    }

    public new Renderer renderer
    {
        get
        {
            Renderer r = GetComponent<Renderer>();
            return r != null ? r : gameObject.AddComponent<Renderer>();
        }
    }

    public virtual void Hide(bool tf)
    {
        hidden = tf;
        HideCalled = true;
        renderer.enabled = !tf;
    }

    public bool IsHidden()
    {
        return hidden;
    }
}
