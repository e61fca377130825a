// Stand-in for EZ GUI's SpriteText, no drawing: keeps the text, its colour and the hidden state
// (Hide also switches the renderer, added on Awake or when first asked for).
using UnityEngine;

public class SpriteText : MonoBehaviour
{
    public string text = "";
    public Color color = Color.white;

    bool hidden;

    public string Text
    {
        get { return text; }
        set { text = value ?? ""; }
    }

    public Color Color
    {
        get { return color; }
        set { SetColor(value); }
    }

    public void SetColor(Color c)
    {
        color = c;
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

    public void Hide(bool tf)
    {
        hidden = tf;
        renderer.enabled = !tf;
    }

    public bool IsHidden()
    {
        return hidden;
    }
}
