// A plain stand-in for the Unity engine's immediate-mode GUI: the HUD is printed as one text line when it changes;
// Tab moves the keyboard focus, digits and Backspace edit the focused field, Enter presses the focused button.
namespace UnityEngine
{
    public class Texture2D
    {
        readonly int width;
        readonly Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color) => pixels[y * width + x] = color;
        public void Apply() { }
        internal Color GetPixel(int x, int y) => pixels[y * width + x];
    }

    public class GUIStyleState
    {
        public Texture2D background;
        public Color textColor;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new();
    }

    public static class GUI
    {
        public static Color contentColor = Color.white;
        static readonly List<string> shown = new();
        static int control, controls, focus;
        static string last;

        internal static void Begin()
        {
            shown.Clear();
            controls = control;
            control = 0;
            if (controls > 0)
                focus = (focus + Input.keys.Count(k => k == ConsoleKey.Tab)) % controls;
        }

        internal static void End()
        {
            string line = string.Join(" ", shown);
            if (shown.Count > 0 && line != last)
                Console.WriteLine("HUD " + line);
            last = line;
        }

        // Shows a control, the focused one marked with '>'; tells whether it has the focus.
        static bool Control(string text)
        {
            bool focused = control++ == focus;
            shown.Add(focused ? ">" + text : text);
            return focused;
        }

        /// <summary>
        /// Unlike Unity, which draws the box, this stub only records its text prefixed with "white"
        /// or "black" by the red of the background's first pixel; no background gives "black".
        /// </summary>
        public static void Box(Rect position, string text, GUIStyle style) =>
            shown.Add((style.normal.background?.GetPixel(0, 0).r > 0.5f ? "white" : "black") + text);

        public static void Label(Rect position, string text) => shown.Add(text);
        public static void Label(Rect position, string text, GUIStyle style) => shown.Add(text);

        public static string TextField(Rect position, string text)
        {
            if (control == focus)
                foreach (var key in Input.keys)
                    if (key == ConsoleKey.Backspace && text.Length > 0)
                        text = text[..^1];
                    else if (key >= ConsoleKey.D0 && key <= ConsoleKey.D9)
                        text += key - ConsoleKey.D0;
            Control("[" + text + "]");
            return text;
        }

        public static bool Button(Rect position, string text, GUIStyle style) => Control("<" + text + ">") && Input.keys.Contains(ConsoleKey.Enter);
    }
}
