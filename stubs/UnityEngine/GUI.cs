// Stand-in for Unity's immediate-mode GUI: nothing is drawn. OnGUI runs once a frame; the labels
// and buttons it makes are kept in Shown for the host to print, and a button whose text the host
// named in Press answers true once, in the next pass.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        /// <summary>The text of the button to press in the next OnGUI pass (set by the host).</summary>
        public static string Press;

        /// <summary>The texts the last OnGUI pass showed, buttons as "[text]".</summary>
        public static readonly List<string> Shown = new List<string>();

        static readonly List<string> pass = new List<string>();
        static string pressing;

        internal static void BeginPass()
        {
            pressing = Press;
            Press = null;
            pass.Clear();
        }

        internal static void EndPass()
        {
            Shown.Clear();
            Shown.AddRange(pass);
        }

        public static bool Button(Rect position, string text)
        {
            pass.Add("[" + text + "]");
            if (pressing == null || pressing != text) return false;
            pressing = null;
            return true;
        }

        public static void Label(Rect position, string text)
        {
            if (!string.IsNullOrEmpty(text)) pass.Add(text);
        }
    }
}
