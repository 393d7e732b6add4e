// Stand-in for the Unity player: loads the scenes, runs frames paced, plays the phone's Java side, takes typed commands.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;

public static class Player
{
    // The objects resident in each scene; each holds the game component of its name.
    static readonly string[] SplashScene = { "SplashManager" };
    static readonly string[] MainScene =
    {
        "GameManager", "PlayersStatus", "SoundManager", "BattleDataManager", "AsyncManager", "AchievementManager",
        "UmengAnalytics", "WebSocketManager", "FaderManager", "WorkManager", "NetworkRequestManager",
        "DialogManager", "EX2D_GUIController", "GooglePlayGameService", "Initialize_Android_Imgpath",
    };

    static readonly Assembly game = Assembly.Load("Game");
    static readonly ConcurrentQueue<string> commands = new ConcurrentQueue<string>();

    public static int Main(string[] args)
    {
        string server = null, data = null;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--server") server = args[i + 1];
            else if (args[i] == "--data") data = args[i + 1];
            else if (args[i] == "--home") Home(args[i + 1]);
            else { Console.Error.WriteLine("usage: Player [--server http://127.0.0.1:PORT] [--data DIR] [--home DIR]"); return 2; }
        }
        Start(server, data);
        new Thread(ReadCommands) { IsBackground = true }.Start();
        while (!Engine.QuitRequested)
        {
            while (!Engine.QuitRequested && commands.TryDequeue(out string line))
            {
                try { Execute(line); }
                catch (Exception e) { UnityEngine.Debug.LogException(e); }
            }
            Step();
        }
        return 0;
    }

    // Sets up the host and loads the first scene; the caller then runs frames (Step) and commands (Execute).
    public static void Start(string server, string data)
    {
        Engine.DataPath = Path.GetFullPath(data ?? FindData());
        if (server != null) SetServer(server);
        JavaSide.Install();
        Engine.LoadLevelHandler = LoadScene;
        Engine.Paced = true;
        LoadScene("Splash");
    }

    // The phone's own storage (saved settings, image cache): a second Player on this machine needs its own.
    static void Home(string dir)
    {
        Engine.PersistentDataPath = Path.Combine(Path.GetFullPath(dir), "files");
        Engine.TemporaryCachePath = Path.Combine(Path.GetFullPath(dir), "cache");
    }

    // One frame, after what the Java side sent back.
    public static void Step()
    {
        JavaSide.RunPending();
        Engine.Frame();
    }

    // The data folder: src/ of the repository the exe was built from.
    static string FindData()
    {
        for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
            if (File.Exists(Path.Combine(d.FullName, "Game.csproj"))) return Path.Combine(d.FullName, "src");
        return Path.Combine(Directory.GetCurrentDirectory(), "src");
    }

    static void SetServer(string server)
    {
        FieldInfo f = game.GetType("AbstractNetworkAction")?.GetField("SERVER_LIST_HOST", BindingFlags.Public | BindingFlags.Static);
        if (f == null) UnityEngine.Debug.LogWarning("AbstractNetworkAction.SERVER_LIST_HOST is not in the build yet");
        else f.SetValue(null, server.TrimEnd('/'));
    }

    static void LoadScene(string scene)
    {
        string[] names = scene == "Splash" ? SplashScene : scene == "Main" ? MainScene : null;
        if (names == null) { UnityEngine.Debug.LogError("Scene " + scene + " is not known"); return; }
        Engine.BuildScene(() =>
        {
            foreach (string name in names)
            {
                Type t = game.GetType(name);
                if (t == null) { UnityEngine.Debug.Log(scene + ": " + name + " is not in the build yet"); continue; }
                Engine.NewPlaceholder(name).AddComponent(t);
                UnityEngine.Debug.Log(scene + ": " + name);
            }
        });
    }

    static void ReadCommands()
    {
        string line;
        while ((line = Console.In.ReadLine()) != null) if (line.Trim().Length > 0) commands.Enqueue(line.Trim());
    }

    public static void Execute(string line)
    {
        UnityEngine.Debug.Log("> " + line);
        string[] p = line.Split(new[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries);
        switch (p[0])
        {
            case "send" when p.Length >= 3:
                GameObject target = GameObject.Find(p[1]);
                if (target == null) UnityEngine.Debug.LogError("send: no object " + p[1]);
                else if (p.Length == 4) target.SendMessage(p[2], p[3]);
                else target.SendMessage(p[2]);
                break;
            case "press" when p.Length == 4:
                Press(p[1], p[2], p[3]);
                break;
            case "wait" when p.Length == 2 && float.TryParse(p[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float s):
                for (int n = (int)Math.Round(s * 30); n > 0 && !Engine.QuitRequested; n--) Step();
                break;
            case "tap":
                Input.Tap();
                break;
            case "quit":
                Application.Quit();
                break;
            default:
                UnityEngine.Debug.LogWarning("unknown command: " + line);
                break;
        }
    }

    // "NAME#N": NAME and N (the N-th of that name, as list items share their names); a name without "#N" is whole.
    static bool SplitNth(string text, out string name, out int n)
    {
        int hash = text.LastIndexOf('#');
        n = 0;
        name = text;
        if (hash <= 0 || !int.TryParse(text.Substring(hash + 1), out n)) return false;
        name = text.Substring(0, hash);
        return true;
    }

    // "NAME#N": the N-th active object named NAME; else GameObject.Find.
    static GameObject FindNth(string text)
    {
        if (!SplitNth(text, out string name, out int n)) return GameObject.Find(text);
        foreach (Transform t in (Transform[])UnityEngine.Object.FindSceneObjectsOfType(typeof(Transform)))
            if (t.name == name && --n == 0) return t.gameObject;
        return null;
    }

    // A tap on the button named BUTTON under OBJECT, which the prefab wires to METHOD on OBJECT.
    static void Press(string objectName, string method, string buttonName)
    {
        GameObject target = FindNth(objectName);
        if (target == null) { UnityEngine.Debug.LogError("press: no object " + objectName); return; }
        Transform found = null;
        // "BUTTON#N": the N-th button of that name under OBJECT.
        bool nth = SplitNth(buttonName, out buttonName, out int n);
        foreach (Transform t in target.GetComponentsInChildren<Transform>(true)) if (t.name == buttonName && (!nth || --n == 0)) { found = t; break; }
        if (!nth) found ??= target.transform.FindChild(buttonName);
        if (found == null) { UnityEngine.Debug.LogError("press: no button " + buttonName + " under " + objectName); return; }
        Type buttonType = game.GetType("EX2D_Button");
        Component button = buttonType != null ? found.GetComponent(buttonType) : null;
        if (button != null && (!((Behaviour)button).enabled || !(bool)buttonType.GetField("ButtonEnable").GetValue(button)))
        {
            UnityEngine.Debug.LogWarning("press: button " + buttonName + " is disabled");
            return;
        }
        target.SendMessage(method, (object)button ?? found.gameObject);
    }
}
