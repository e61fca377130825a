// Stand-in for Unity's immediate-mode GUI: OnGUI is never called and nothing is drawn; a button
// is never pressed.
namespace UnityEngine
{
    public static class GUI
    {
        public static bool Button(Rect position, string text) { return false; }
        public static void Label(Rect position, string text) { }
    }
}
