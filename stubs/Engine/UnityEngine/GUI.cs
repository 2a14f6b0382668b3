// Stand-in for the engine's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUIUtility): nothing is
// drawn and there is no pointer, so no button is ever pressed; the clipboard is a string.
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
        public static bool Button(string text) => false;
        public static void Box(string text) { }
        public static void Label(string text) { }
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
