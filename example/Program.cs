// The start: does the Unity editor's part (lays out the scene, sets the inspector's values) and runs the frames.
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        // With no argument the player listens on port 5000; a first argument that is not an
        // integer makes int.Parse throw before the scene exists.
        Scene(args.Length > 0 ? int.Parse(args[0]) : 5000);
        while (!Host.Quitting)
        {
            // Each frame advances 0.02 s of game time, and the 20 ms sleep keeps that close to
            // real time.
            Host.Frame(0.02f);
            Thread.Sleep(20);
        }
    }

    // Platforms plat0..plat13 in a row along +z and the Finish after them, plat14..plat23 in a row 5 to the right and 4 up,
    // the floor below; the player prefab, out of the scene, is brought in by vison.
    public static vison Scene(int port)
    {
        Host.Scene.Clear();
        var platform = new Vector3(2, 1, 2);
        for (int i = 0; i < 24; i++)
            Box("plat" + i, i < 14 ? new Vector3(0, 0, 2 * i) : new Vector3(5, 4, 2 * (i - 14)), platform);
        Box("Finish", new Vector3(0, 0, 28), platform);
        Box("floor", new Vector3(0, -5, 14), new Vector3(100, 1, 100));
        // Player boxes are 1 high and platform tops are at 0.5, so a player standing on plat0 has
        // its centre at y = 1.
        new GameObject("start").transform.position = new Vector3(0, 1, 0);
        new GameObject("objective").transform.position = new Vector3(0, 0, 28);

        var prefab = new GameObject("player");
        // Out of Host.Scene, the prefab gets no Start, Update or physics; only the copies made
        // from it join the scene.
        Host.Scene.Remove(prefab);
        prefab.AddComponent<Rigidbody>();
        prefab.AddComponent<BoxCollider>();
        prefab.AddComponent<player>().port = port;

        var hud = new GameObject("vison").AddComponent<vison>();
        hud.player_amg = prefab;
        hud.start = GameObject.Find("start").transform;
        hud.vision = true;
        return hud;
    }

    static void Box(string tag, Vector3 position, Vector3 size)
    {
        // Each box is tagged with its own name, so a search by tag such as "plat17" finds exactly
        // one box.
        var box = new GameObject(tag) { tag = tag };
        box.transform.position = position;
        box.AddComponent<BoxCollider>().size = size;
    }
}
