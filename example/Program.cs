// The start: builds the scene, plays the main menu's part for the role it is given, then runs
// the player loop on the user's input lines and prints what the game shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Turns text lines into actions on the running game. Start builds the scene, then drives the menu
/// through the same Execute that a user line uses, and adds remote players through Join in an order
/// set by the role. Execute routes each verb to a UI button or field, the Input stub, Engine
/// timing, a reflected ClientObj command, or Show. Show reads SyncDB, the active Text under the
/// roots that Texts walks, the GUI labels and the objective.
/// </summary>
public static class Host
{
    // Remote players (other machines), in the order they joined.
    public static List<GameObject> remotes = new List<GameObject>();

    public static void Start(string role)
    {
        Scene.Build();
        // Emptied before any Join, so remote 1 is the first player added in this run.
        remotes.Clear();
        Engine.Frame();
        if (role == "server")
        {
            Execute("click /MainMenu/StartServer");
            Join();
            Join();
            Engine.Run(1);
            return;
        }
        Execute("type /MainMenu/Address 127.0.0.1");
        Execute("click /MainMenu/Connect");
        // In the security's run the remote hacker joins first; this run's own player joins at the
        // end of the next frame and asks for its team in the one after.
        if (role == "security")
            Join();
        Engine.Run(2);
        // Joining only after the two frames lets this run's own player ask for its team first, the
        // reverse of the security's order above.
        if (role == "hacker")
            Join();
    }

    // A remote player joins and, as its own client does on starting, asks for a team.
    public static ClientObj Join()
    {
        GameObject player = NetworkManager.singleton.AddRemotePlayer();
        remotes.Add(player);
        ClientObj client = player.GetComponent<ClientObj>();
        client.Cmd_ChangeStatus(SyncDB.CurrentState.WaitForClients);
        return client;
    }

    public static void Execute(string line)
    {
        // Runs of spaces count as one separator, and a blank line has no words and returns at
        // once.
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        string rest = words.Length > 1 ? line.Trim().Substring(line.Trim().IndexOf(' ') + 1) : "";
        switch (words[0])
        {
            case "click":
                GameObject target = GameObject.Find(words[1]);
                Button button = target ? target.GetComponent<Button>() : null;
                // Fires only for an existing Button that is interactable and active; otherwise the
                // path is reported and nothing happens.
                if (button && button.interactable && button.isActiveAndEnabled)
                    button.onClick.Invoke();
                else
                    Console.WriteLine("no button to click at " + words[1]);
                break;
            case "type":
                GameObject field = GameObject.Find(words[1]);
                // Only the third word is typed, so "type /X a b" enters "a"; with no third word
                // the field is emptied.
                field.GetComponent<InputField>().text = words.Length > 2 ? words[2] : "";
                break;
            case "key":
                Input.Press(Key(words[1]));
                break;
            case "hold":
                Input.Hold(Key(words[1]));
                break;
            case "release":
                Input.Release(Key(words[1]));
                break;
            case "axis":
                // rest drops the verb, so "axis Mouse X 0.5" sets axis "Mouse X" (rest up to its
                // last space) to 0.5.
                Input.SetAxis(rest.Substring(0, rest.LastIndexOf(' ')), Number(words[words.Length - 1]));
                break;
            case "mouse":
                Input.mousePosition = new Vector3(Number(words[1]), Number(words[2]), 0);
                break;
            case "wait":
                Engine.RunSeconds(Number(words[1]));
                break;
            case "remote":
                Remote(words);
                break;
            case "show":
                Show();
                break;
            default:
                Console.WriteLine("unknown input: " + line);
                break;
        }
    }

    static KeyCode Key(string name) { return (KeyCode)Enum.Parse(typeof(KeyCode), name, true); }
    /// <summary>
    /// The invariant culture makes "0.5" parse with a dot whatever the machine's locale.
    /// </summary>
    static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    // remote [N] COMMAND ARGS: remote player N calls its ClientObj command; "leave" disconnects it.
    static void Remote(string[] words)
    {
        // A number after "remote" picks the player and moves the command to words[2]: "remote 2
        // Cmd_X 3" gives n 2 and at 2, while "remote Cmd_X 3" gives n 1 and at 1.
        int n = 1, at = 1;
        if (words.Length > 1 && int.TryParse(words[1], out int given))
        {
            n = given;
            at = 2;
        }
        GameObject player = remotes[n - 1];
        if (words[at] == "leave")
        {
            // The player is not taken out of remotes, so the numbers of later players don't shift.
            NetworkManager.singleton.RemoveRemotePlayer(player);
            return;
        }
        ClientObj client = player.GetComponent<ClientObj>();
        // The command is found by its exact public name, and each parameter takes the next word,
        // converted by Parse.
        MethodInfo command = typeof(ClientObj).GetMethod(words[at]);
        ParameterInfo[] parameters = command.GetParameters();
        object[] args = new object[parameters.Length];
        for (int i = 0; i < args.Length; i++)
            args[i] = Parse(parameters[i].ParameterType, words[at + 1 + i]);
        command.Invoke(client, args);
    }

    /// <summary>
    /// Types other than enum, int and float read three comma-separated numbers as a Vector3, or as
    /// Euler angles for a Quaternion: "0,90,0" is a quarter turn about y.
    /// </summary>
    static object Parse(Type type, string s)
    {
        if (type.IsEnum) return Enum.Parse(type, s, true);
        if (type == typeof(int)) return int.Parse(s);
        if (type == typeof(float)) return Number(s);
        string[] p = s.Split(',');
        Vector3 v = new Vector3(Number(p[0]), Number(p[1]), Number(p[2]));
        if (type == typeof(Quaternion)) return Quaternion.Euler(v);
        return v;
    }

    // The server's, hacker's and security's states, the active panels' texts, this frame's GUI
    // labels and the objective.
    public static void Show()
    {
        SyncDB db = SyncDB.singleton;
        if (db)
            Console.WriteLine("server: {0}, hacker: {1}, security: {2}", db.serverState, db.hackerState, db.securityState);
        else
            Console.WriteLine("main menu");
        foreach (Text text in Texts())
            Console.WriteLine("{0}: {1}", Path(text.transform), text.text);
        foreach ((Rect rect, string text) label in GUI.labels)
            Console.WriteLine("gui: " + label.text);
        ObjectiveManager objective = UnityEngine.Object.FindObjectOfType<ObjectiveManager>();
        if (objective)
            Console.WriteLine("objective: " + objective.currentObjective);
    }

    public static List<Text> Texts()
    {
        List<Text> texts = new List<Text>();
        // Missing roots are skipped, and output follows this order: Canvas, the hacker's cloned
        // canvas, then the own player.
        foreach (GameObject root in new[] { GameObject.Find("/Canvas"), GameObject.Find("/HackerCanvas(Clone)"), Own() })
            if (root)
                Collect(root.transform, texts);
        return texts;
    }

    static void Collect(Transform t, List<Text> texts)
    {
        // An inactive object ends the walk for its whole subtree, so hidden panels print nothing.
        if (!t.gameObject.activeInHierarchy) return;
        Text text = t.GetComponent<Text>();
        if (text) texts.Add(text);
        foreach (Transform child in t)
            Collect(child, texts);
    }

    // This run's own player.
    public static GameObject Own()
    {
        SyncDB db = SyncDB.singleton;
        if (!db) return null;
        // The hacker's object is checked before the security's; null means there is no SyncDB or
        // neither player is local to this run.
        if (db.hackerObj && db.hackerObj.isLocalPlayer) return db.hackerObj.gameObject;
        if (db.securityObj && db.securityObj.isLocalPlayer) return db.securityObj.gameObject;
        return null;
    }

    /// <summary>
    /// Gives paths such as "/Canvas/Lobby/ServerIP", the form that click and type accept.
    /// </summary>
    public static string Path(Transform t) { return t.parent == null ? "/" + t.name : Path(t.parent) + "/" + t.name; }
}

public static class Program
{
    public static int Main(string[] args)
    {
        string role = args.Length > 0 ? args[0] : "";
        if (role != "server" && role != "hacker" && role != "security")
        {
            Console.WriteLine("usage: dotnet run --project example -- server|hacker|security, then input lines on stdin");
            return 2;
        }
        Host.Start(role);
        string line;
        // Stops when Application.Quit sets its flag or stdin ends, because ReadLine then gives
        // null.
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
            Host.Execute(line);
        return 0;
    }
}
