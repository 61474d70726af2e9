// A plain stand-in for the Unity engine's host: the scene and the frame loop that the example and the tests share.
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public static class Host
    {
        public static readonly List<GameObject> Scene = new();
        public static bool Quitting;
        internal record Invoke(MonoBehaviour Script, string Method, float Rate) { public float Due; }
        internal static readonly List<Invoke> Invokes = new();
        internal static float Now;
        static readonly HashSet<MonoBehaviour> started = new();

        static Host() => ExceptionHandling.SetUnhandledExceptionHandler(e =>
        {
            Debug.Log("Unhandled " + e.GetType().Name + ": " + e.Message.ReplaceLineEndings(" "));
            return true;
        });

        static IEnumerable<MonoBehaviour> Alive(IEnumerable<MonoBehaviour> scripts) => scripts.Where(s => Scene.Contains(s.gameObject));

        public static void Frame(float frameTime)
        {
            Input.Read();
            Time.deltaTime = frameTime * Time.timeScale;
            Now += Time.deltaTime;
            var scripts = Scene.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            foreach (var script in scripts.Where(started.Add))
                script.Call("Start");
            // Unlike Unity, which runs physics in fixed steps apart from the frame rate, this stub
            // steps physics once per frame by the scaled frame time.
            Physics.Step(Time.deltaTime);
            foreach (var script in Alive(scripts))
                script.Call("Update");
            Invokes.RemoveAll(i => !Scene.Contains(i.Script.gameObject));
            foreach (var due in Invokes.Where(i => i.Due <= Now).ToList())
            {
                due.Due += due.Rate;
                due.Script.Call(due.Method);
            }
            GUI.Begin();
            foreach (var script in Alive(scripts))
                script.Call("OnGUI");
            GUI.End();
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float timeScale = 1;
    }

    public static class Application
    {
        public static void Quit() => Host.Quitting = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }
}

namespace UnityEngine.SceneManagement
{
    static class SceneManager { }
}
