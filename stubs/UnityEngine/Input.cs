// A plain stand-in for the Unity engine's keyboard and screen: keys typed in the terminal, a window that only records its size.
using System.Collections.Concurrent;

namespace UnityEngine
{
    public enum KeyCode
    {
        LeftArrow = ConsoleKey.LeftArrow,
        RightArrow = ConsoleKey.RightArrow,
        UpArrow = ConsoleKey.UpArrow,
        Space = ConsoleKey.Spacebar,
        Escape = ConsoleKey.Escape,
        Alpha3 = ConsoleKey.D3,
        Alpha4 = ConsoleKey.D4,
        Alpha5 = ConsoleKey.D5,
        Alpha6 = ConsoleKey.D6,
        Alpha7 = ConsoleKey.D7,
    }

    public static class Input
    {
        static readonly ConcurrentQueue<ConsoleKey> typed = new();
        internal static readonly List<ConsoleKey> keys = new();

        // The one entry for a key: the terminal's keys come in here, and so do a test's.
        public static void Press(ConsoleKey key) => typed.Enqueue(key);

        internal static void Read()
        {
            while (!Console.IsInputRedirected && Console.KeyAvailable)
                Press(Console.ReadKey(true).Key);
            keys.Clear();
            while (typed.TryDequeue(out var key))
                keys.Add(key);
        }

        // A terminal sends no key release: a key read this frame is both down and up.
        public static bool GetKeyDown(KeyCode key) => keys.Contains((ConsoleKey)key);
        public static bool GetKeyUp(string name) => keys.Any(k => Name(k) == name);

        static string Name(ConsoleKey key) => key >= ConsoleKey.D0 && key <= ConsoleKey.D9 ? (key - ConsoleKey.D0).ToString() : key.ToString().ToLower();
    }

    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, Windowed }

    public struct Resolution
    {
        public int width, height;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 960;
        public static int height { get; private set; } = 540;
        /// <summary>
        /// Always 1920x1080 here, whereas Unity reports the monitor's actual current resolution.
        /// </summary>
        public static Resolution currentResolution => new() { width = 1920, height = 1080 };
        public static FullScreenMode fullScreenMode = FullScreenMode.Windowed;

        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode, int preferredRefreshRate)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreenMode = fullscreenMode;
            Debug.Log("Screen " + width + "x" + height + " " + fullscreenMode + " " + preferredRefreshRate + " Hz");
        }

        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) =>
            SetResolution(width, height, fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed, preferredRefreshRate);
    }
}
