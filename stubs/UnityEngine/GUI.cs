// Stand-in for UnityEngine's immediate-mode GUI (engine not available here): OnGUI runs each frame and a
// GUI.Button answers true once after the host clicked the button with that label (Player.ClickGUI).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        internal static readonly HashSet<string> s_Clicks = new HashSet<string>();
        public static bool Button(Rect position, string text) { return s_Clicks.Remove(text); }
    }

    public static partial class Player
    {
        public static void ClickGUI(string label) { GUI.s_Clicks.Add(label); }
    }
}
