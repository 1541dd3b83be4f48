using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Tests share one engine.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Drives the host's part and reads what the game shows.
static class Play
{
    public static SyncDB Db { get { return SyncDB.singleton; } }

    public static void Do(params string[] lines)
    {
        foreach (string line in lines)
            Host.Execute(line);
    }

    public static string Text(string path) { return GameObject.Find(path).GetComponent<Text>().text; }
    public static bool Active(string path)
    {
        GameObject go = GameObject.Find(path);
        return go && go.activeInHierarchy;
    }
    public static T Find<T>() where T : Object { return Object.FindObjectOfType<T>(); }
    public static string V(Vector3 v) { return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},{1},{2}", v.x, v.y, v.z); }

    // Starts the role and readies both players.
    public static void ToPreGame(string role)
    {
        Random.seed = 7;
        Host.Start(role);
        if (role == "server")
            Do("remote 1 Cmd_ChangeStatus Ready", "remote 2 Cmd_ChangeStatus Ready");
        else
            Do("wait 0.5", "click /Canvas/Lobby/Ready", "remote Cmd_ChangeStatus Ready");
        Do("wait 0.1");
    }

    public static void ToGame(string role)
    {
        ToPreGame(role);
        Do("key Return", "wait 5.5");
    }

    // A started server whose game scene holds no players yet.
    public static void EmptyServer()
    {
        Scene.Build();
        Host.remotes.Clear();
        Engine.Frame();
        Do("click /MainMenu/StartServer");
    }
}
