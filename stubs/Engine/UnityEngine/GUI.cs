// Stand-in for the engine's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUIUtility): nothing is
// drawn; each OnGUI pass (Engine_Loop) records what it laid out, for the player's show, and a button
// is pressed by its label (the player's click); the clipboard is a string.
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIStyle { }

    public class GUISkin { public GUIStyle scrollView = new GUIStyle(); }

    public class GUILayoutOption { }

    public static class GUI
    {
        public static GUISkin skin = new GUISkin();
    }

    public static class GUILayout
    {
        /// <summary>What the last OnGUI pass laid out, in order: a button as [label], a box or a label as its text.</summary>
        public static readonly List<string> Drawn = new List<string>();
        private static string _pressed;

        /// <summary>
        /// A pointer's press on the button of that label, if the last pass drew it: one pass for the
        /// press (its Button call returns true), then one that draws the outcome.
        /// </summary>
        public static bool Press(string label)
        {
            if (!Drawn.Contains("[" + label + "]")) return false;
            _pressed = label;
            Engine_Loop.GUI_Pass();
            _pressed = null;
            Engine_Loop.GUI_Pass();
            return true;
        }

        public static bool Button(string text)
        {
            Drawn.Add("[" + text + "]");
            if (text != _pressed) return false;
            _pressed = null;
            return true;
        }

        public static void Box(string text) => Drawn.Add(text);
        public static void Label(string text) => Drawn.Add(text);
        public static GUILayoutOption Width(float width) => new GUILayoutOption();
        public static GUILayoutOption Height(float height) => new GUILayoutOption();
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) => scrollPosition;
        public static void EndScrollView() { }
    }

    public static class GUIUtility
    {
        public static string systemCopyBuffer = "";
    }
}
