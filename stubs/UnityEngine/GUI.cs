// Stand-in for the Unity engine's immediate-mode GUI (UnityEngine.GUI, GUIStyle, GUIStyleState): nothing is drawn;
// what OnGUI draws is recorded in GUI.Drawn, and a button reports the press that falls in its rect this frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
        public Texture2D background { get; set; }
    }

    public sealed class GUIStyle
    {
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public int fontSize { get; set; }
    }

    public static class GUI
    {
        // Stand-in only: the texts of the labels and buttons drawn by OnGUI in the last frame.
        public static List<string> Drawn = new List<string>();

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            Engine.BeforeGUI += () => Drawn.Clear();
            Engine.Resetting += () => Drawn.Clear();
        }

        public static void Label(Rect position, string text) => Drawn.Add(text);
        public static void Label(Rect position, string text, GUIStyle style) => Drawn.Add(text);

        public static bool Button(Rect position, string text) => Button(position, text, null);

        public static bool Button(Rect position, string text, GUIStyle style)
        {
            Drawn.Add(text);
            if (!Input.GetMouseButtonDown(0)) return false;
            Vector3 m = Input.mousePosition;
            return position.Contains(new Vector2(m.x, Screen.height - m.y));
        }
    }
}
