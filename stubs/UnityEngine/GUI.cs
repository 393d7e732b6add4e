// Stand-in for UnityEngine.GUI, GUILayout, GUILayoutOption and GUIStyle: immediate-mode GUI with no screen; nothing is drawn or pressed.
namespace UnityEngine
{
    public static class GUI
    {
        public static void Label(Rect position, string text) { }
        public static string TextArea(Rect position, string text) => text;
        /// <summary>
        /// Always false here, whereas Unity returns true on the frame the button is clicked;
        /// TextArea above likewise hands back the text unchanged, as nothing can be typed.
        /// </summary>
        public static bool Button(Rect position, string text) => false;
    }

    public sealed class GUILayoutOption
    {
        internal readonly string kind;
        internal readonly float value;
        internal GUILayoutOption(string kind, float value) { this.kind = kind; this.value = value; }
    }

    public class GUIStyle
    {
        public int fontSize { get; set; }
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width) => new GUILayoutOption("Width", width);
        public static GUILayoutOption Height(float height) => new GUILayoutOption("Height", height);
        public static bool Button(string text, params GUILayoutOption[] options) => false;
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) => scrollPosition;
        public static void EndScrollView() { }
        public static void Space(float pixels) { }
    }
}
