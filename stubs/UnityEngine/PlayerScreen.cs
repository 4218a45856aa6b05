// Stand-in for the device's screen and touch (engine not available here): what a player would see, and taps, drags
// and key presses delivered as Unity's input module and event system deliver them.
//
// PrintScreen writes one line per shown object: every active GameObject of the loaded scenes (in load order, then
// the DontDestroyOnLoad objects), depth-first in child order, that has an enabled Text or Image or a tap/drag target
// (a Selectable, or an enabled IPointerClickHandler or drag handler). A line reads
//     <n> <path> [marks] "<text>" image:<sprite name|none> (<x>, <y>) (<w>, <h>)
// n counts from 1 in that order (the number Tap, Drag and Type take); path is the object's hierarchy path without
// the scene; "<text>" is each enabled Text's or InputField's text (\n, \" and \\ escaped); image: each enabled Image's
// sprite; (x, y) the RectTransform's anchoredPosition and (w, h) its sizeDelta. Marks: [button], [input], [tap] (other
// click handler), [drag], [disabled] (a Selectable not interactable), [alpha a] (a Graphic whose colour alpha times
// its CanvasGroups' alpha is below 1). Example: 4 Canvas/PageMenu/Start [button] "Start" image:btn (0, -120) (300, 90)
// The buttons OnGUI drew in the last frame follow, as GUI/<label> [button] "<label>" (x, y) (w, h) of their Rect.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static partial class Player
    {
        const int DragSteps = 5;

        static bool Shows(Component c)
        {
            return (!(c is Behaviour b) || b.enabled) && (c is Text || c is Image || c is Selectable || c is IPointerClickHandler
                || c is IBeginDragHandler || c is IDragHandler || c is IEndDragHandler);
        }

        static List<GameObject> ShownObjects()
        {
            var list = new List<GameObject>();
            foreach (var scene in LoadedScenes.Concat(new[] { DontDestroyScene }))
                foreach (var root in scene.roots.ToList()) Collect(root, list);
            return list;
        }
        static void Collect(GameObject go, List<GameObject> list)
        {
            if (!go.activeInHierarchy) return;
            if (go.GetComponents<Component>().Any(Shows)) list.Add(go);
            foreach (Transform child in go.transform) Collect(child.gameObject, list);
        }

        static string Num(float f) { return f.ToString("0.##", CultureInfo.InvariantCulture); }
        static string Quote(string s) { return "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n") + "\""; }

        public static void PrintScreen(TextWriter w)
        {
            int n = 0;
            foreach (var go in ShownObjects())
            {
                var line = new StringBuilder().Append(++n).Append(' ');
                var path = new List<string>();
                for (var t = go.transform; t != null; t = t.parent) path.Insert(0, t.gameObject.name);
                line.Append(string.Join("/", path));
                var parts = go.GetComponents<Component>().Where(Shows).ToList();
                foreach (var s in parts.OfType<Selectable>())
                {
                    line.Append(s is Button ? " [button]" : s is InputField ? " [input]" : "");
                    if (!s.interactable) line.Append(" [disabled]");
                }
                if (parts.Any(c => c is IPointerClickHandler && !(c is Selectable))) line.Append(" [tap]");
                if (parts.Any(c => c is IBeginDragHandler || c is IDragHandler || c is IEndDragHandler)) line.Append(" [drag]");
                var graphic = parts.OfType<Graphic>().FirstOrDefault();
                if (graphic != null)
                {
                    var alpha = graphic.color.a;
                    foreach (var g in go.GetComponentsInParent<CanvasGroup>()) if (g.enabled) alpha *= g.alpha;
                    if (alpha < 1f) line.Append(" [alpha ").Append(Num(alpha)).Append(']');
                }
                foreach (var c in parts)
                {
                    if (c is Text text) line.Append(' ').Append(Quote(text.text));
                    else if (c is InputField input) line.Append(' ').Append(Quote(input.text));
                    else if (c is Image image) line.Append(" image:").Append(image.sprite != null ? image.sprite.name : "none");
                }
                if (go.transform is RectTransform rt)
                    line.Append(Box(rt.anchoredPosition.x, rt.anchoredPosition.y, rt.sizeDelta.x, rt.sizeDelta.y));
                w.WriteLine(line);
            }
            foreach (var b in GUI.s_Drawn)
                w.WriteLine(++n + " GUI/" + b.Value + " [button] " + Quote(b.Value) + Box(b.Key.x, b.Key.y, b.Key.width, b.Key.height));
        }
        static string Box(float x, float y, float w, float h) { return " (" + Num(x) + ", " + Num(y) + ") (" + Num(w) + ", " + Num(h) + ")"; }

        static GameObject Numbered(int n)
        {
            var shown = ShownObjects();
            return n >= 1 && n <= shown.Count ? shown[n - 1] : null;
        }

        // ---- event delivery as Unity's ExecuteEvents: to the enabled handlers on one object, or on the first object up
        // the hierarchy that has one; a handler's exception is logged ----
        static bool Handles<T>(Component c) { return c is T && (!(c is Behaviour b) || b.isActiveAndEnabled); }
        static GameObject HandlerOf<T>(GameObject go)
        {
            for (var t = go.transform; t != null; t = t.parent)
                if (t.gameObject.GetComponents<Component>().Any(Handles<T>)) return t.gameObject;
            return null;
        }
        static bool Execute<T>(GameObject go, Action<T> send)
        {
            if (go == null) return false;
            var handlers = go.GetComponents<Component>().Where(Handles<T>).Cast<T>().ToList();
            foreach (var h in handlers)
            {
                try { send(h); }
                catch (Exception e) { Debug.LogException(e); }
            }
            return handlers.Count > 0;
        }

        static Vector2 ScreenPosition(GameObject go)
        {
            Vector2 scale;
            return go.transform is RectTransform rt ? RectTransformUtility.ScreenPoint(rt, out scale) : (Vector2)go.transform.position;
        }

        // One press, move and release over go: pointer down goes to the first down handler up the hierarchy (else the
        // press is the click handler's); once the pointer has moved EventSystem.pixelDragThreshold the first drag
        // handler up the hierarchy gets begin-drag and drags, and a press on another object is released without a
        // click; release sends pointer up, the click when the press is the click handler, then end-drag.
        static bool Pointer(GameObject go, float dx, float dy)
        {
            var system = EventSystem.current;
            var press = ScreenPosition(go);
            var e = new PointerEventData(system) { position = press, pressPosition = press };
            var pressed = HandlerOf<IPointerDownHandler>(go);
            Execute<IPointerDownHandler>(pressed, h => h.OnPointerDown(e));
            if (pressed == null) pressed = HandlerOf<IPointerClickHandler>(go);
            var dragged = HandlerOf<IDragHandler>(go);
            float threshold = system != null ? system.pixelDragThreshold : 10;
            bool dragging = false, clickable = true;
            for (int i = 1; i <= DragSteps && (dx != 0 || dy != 0); i++)
            {
                var position = new Vector2(press.x + dx * i / DragSteps, press.y + dy * i / DragSteps);
                e.position = position;
                if (dragged == null) continue;
                if (!dragging && (position - press).magnitude >= threshold)
                {
                    Execute<IBeginDragHandler>(dragged, h => h.OnBeginDrag(e));
                    dragging = true;
                    if (pressed != dragged)
                    {
                        Execute<IPointerUpHandler>(pressed, h => h.OnPointerUp(e));
                        clickable = false;
                        pressed = null;
                    }
                }
                if (dragging) Execute<IDragHandler>(dragged, h => h.OnDrag(e));
            }
            Execute<IPointerUpHandler>(pressed, h => h.OnPointerUp(e));
            bool clicked = clickable && pressed != null && pressed == HandlerOf<IPointerClickHandler>(go)
                && Execute<IPointerClickHandler>(pressed, h => h.OnPointerClick(e));
            if (dragging) Execute<IEndDragHandler>(dragged, h => h.OnEndDrag(e));
            return clicked || dragging;
        }

        /// <summary>Taps object n of the screen (an object or a GUI button); false when there is no such object or nothing took the click.</summary>
        public static bool Tap(int n)
        {
            var shown = ShownObjects();
            var gui = n - shown.Count - 1;
            if (gui >= 0 && gui < GUI.s_Drawn.Count) return GUI.s_Clicks.Add(GUI.s_Drawn[gui].Value);
            return n >= 1 && gui < 0 && Pointer(shown[n - 1], 0, 0);
        }

        /// <summary>Drags object n by (dx, dy) screen pixels in a few steps; a move under the drag threshold is a tap.</summary>
        public static bool Drag(int n, float dx, float dy)
        {
            var go = Numbered(n);
            return go != null && Pointer(go, dx, dy);
        }

        /// <summary>Types text into object n's InputField (what the on-screen keyboard leaves there).</summary>
        public static bool Type(int n, string text)
        {
            var field = Numbered(n)?.GetComponent<InputField>();
            if (field == null) return false;
            field.text = text;
            return true;
        }

        /// <summary>Presses a key: Input.GetKeyDown sees it during the next frame.</summary>
        public static void PressKey(KeyCode key) { Input.s_KeysDown.Add(key); }
    }
}
