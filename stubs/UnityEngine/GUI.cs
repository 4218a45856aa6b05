// Stand-in for UnityEngine's immediate-mode GUI (engine not available here): OnGUI runs each frame; the buttons it
// draws are listed on the screen print, and a GUI.Button answers true once after the host tapped the button with
// that label.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        internal static readonly List<KeyValuePair<Rect, string>> s_Drawn = new List<KeyValuePair<Rect, string>>();
        internal static readonly HashSet<string> s_Clicks = new HashSet<string>();
        public static bool Button(Rect position, string text)
        {
            s_Drawn.Add(new KeyValuePair<Rect, string>(position, text));
            return s_Clicks.Remove(text);
        }
    }
}
