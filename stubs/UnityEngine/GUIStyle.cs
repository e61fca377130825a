// Stand-in for Unity's GUIStyle: a plain holder of the style settings the game sets; never drawn.
namespace UnityEngine
{
    public class GUIStyleState
    {
        public Color textColor = Color.black;
    }

    public class GUIStyle
    {
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
        public RectOffset border = new RectOffset();
    }
}
