// Stand-in for Unity's engine: Gizmos, GUI, GUILayout (editor/debug drawing: nothing is drawn; an inspector's labels and buttons
// become lines of text, and the button the host presses answers true once).
namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawIcon(Vector3 center, string name) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
    }

    public class GUI
    {
        public static void Label(Rect position, string text) { }
    }

    public sealed class GUILayoutOption
    {
        internal GUILayoutOption() { }
    }

    public class GUILayout
    {
        // Host-facing: the lines an inspector pass drew (a horizontal group is one line), and the button to press.
        public static readonly System.Collections.Generic.List<string> Lines = new System.Collections.Generic.List<string>();
        internal static bool s_Row;
        static string s_Pressed;
        static int s_PressedIndex;

        // The n-th (from 0) button of that text drawn from now on answers true, once.
        public static void Press(string text, int index) { s_Pressed = text; s_PressedIndex = index; }

        internal static void Draw(string text)
        {
            if (s_Row && Lines.Count > 0) Lines[Lines.Count - 1] += (Lines[Lines.Count - 1].Length > 0 ? "  " : "") + text;
            else Lines.Add(text);
        }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            Draw("[" + text + "]");
            if (text != s_Pressed || s_PressedIndex-- != 0) return false;
            s_Pressed = null;
            return true;
        }
        public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(); }
    }
}
