// Stand-in for UnityEngine.GUI and GUIStyle (Unity 4 immediate-mode GUI): nothing is drawn and no button is ever pressed.
namespace UnityEngine
{
    public class GUIStyle { }

    public static class GUI
    {
        public static Color color = Color.white;
        /// <summary>
        /// Always false here, while Unity's returns true on the frame the button is clicked.
        /// </summary>
        public static bool Button(Rect position, string text) { return false; }
        public static bool RepeatButton(Rect position, string text) { return false; }
        public static void Label(Rect position, string text, GUIStyle style) { }
    }
}
