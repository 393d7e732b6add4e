using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

[CollectionDefinition("Engine", DisableParallelization = true)]
public class EngineCollection { }

// Runs the game as the Player does (scene Splash, then Main), against an in-process server stand-in, and keeps its log.
public sealed class GameRun : IDisposable
{
	public readonly List<string> Log = new List<string>();
	public readonly StubServer Server;
	readonly string home;
	bool restarted;

	// answers: folders under tests/Game.Tests/data whose files the server answers before its own data/.
	public GameRun(bool serverUp = true, params string[] answers)
		: this(Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N")),
			serverUp ? StartServer(answers) : null) { }

	// A server stand-in on a free port, answering from the given folders under tests/Game.Tests/data, then its own data.
	internal static StubServer StartServer(params string[] answers) =>
		StubServer.Start(FreePort(), answers.Select(a => Path.Combine(TestData, a)).Append(StubServer.DefaultDataDir()).ToArray());

	GameRun(string home, StubServer server)
	{
		this.home = home;
		Server = server;
		Engine.Reset();
		Engine.PersistentDataPath = Path.Combine(home, "files");
		Engine.TemporaryCachePath = Path.Combine(home, "cache");
		// As in a new process: the image cache's path is read once, when its class loads.
		ImageCache.IMAGECACHE_PATH = Application.temporaryCachePath;
		// As in a new process: Game.SaveData's memory cache starts empty (a started quest leaves HAS_SAVEDATA=1 in it).
		foreach (var f in typeof(GameManager).Assembly.GetType("Game.SaveData").GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic))
			if (f.GetValue(null) is System.Collections.IDictionary d) d.Clear();
		Engine.OnLog = line => { lock (Log) Log.Add(line); };
		Player.Start(server?.Url ?? "http://127.0.0.1:" + FreePort(), null);
	}

	internal static readonly string TestData = Path.Combine(Path.GetDirectoryName(typeof(GameRun).Assembly.Location), "..", "..", "..", "data");

	internal static int FreePort()
	{
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	// From the Player's start through the title (sign-in, START, the news window) to the world screen. With type and
	// saw, another phone is driven the same way while this game keeps running.
	public void ToWorld(Action<string> type = null, Func<string, bool> saw = null)
	{
		type ??= line => Type(line);
		saw ??= Saw;
		Assert.True(RunUntil(() => saw("ChangeState(State.STANDBY)"), 40));
		type("press TitleMain(Clone) OnButtonPressed m_ButtonNext");
		Assert.True(RunUntil(() => saw("text_title: NOTIFY_NEWS"), 40));
		type("press Notification(Clone) OnPressedClose obj_button");
		Assert.True(RunUntil(() => saw("WorldManager.SetAreaData:"), 30));
	}

	// A new run, on the world screen and settled there; disposed if it doesn't get there.
	public static GameRun AtWorld(params string[] answers)
	{
		var run = new GameRun(true, answers);
		try
		{
			run.ToWorld();
			run.RunUntil(() => false, 2);
			return run;
		}
		catch
		{
			run.Dispose();
			throw;
		}
	}

	// A tap once the button is there and enabled (dialogs enable theirs when opened, the top menu when no request runs).
	public void Tap(string root, string method, string button)
	{
		Assert.True(RunUntil(() => GameObject.Find(root)?.GetComponentsInChildren<Transform>(true).FirstOrDefault(t => t.name == button) is Transform t
			&& (t.GetComponent<EX2D_Button>() == null || t.GetComponent<EX2D_Button>().ButtonEnable), 5), button);
		Type("press " + root + " " + method + " " + button);
	}

	// The app closed and started again on the same phone, against the same server: what it saved stays.
	public GameRun Restart()
	{
		restarted = true;
		Dispose();
		return new GameRun(home, Server);
	}

	// Typed commands, as on the Player's standard input.
	public void Type(params string[] lines) { foreach (string line in lines) Player.Execute(line); }

	// Runs frames until the condition holds; false if it didn't within the game time given.
	public bool RunUntil(Func<bool> condition, float seconds)
	{
		for (int n = (int)(seconds / Time.deltaTime); n > 0; n--)
		{
			if (condition()) return true;
			Player.Step();
		}
		return condition();
	}

	public bool Saw(string text) { lock (Log) return Log.Any(l => l.Contains(text)); }

	public string[] Lines(string prefix) { lock (Log) return Log.Where(l => l.StartsWith(prefix)).ToArray(); }

	public void Dispose()
	{
		if (!restarted) Server?.Dispose();
		Engine.OnLog = null;
		Engine.Reset();
		if (!restarted) try { Directory.Delete(home, true); } catch (IOException) { }
	}
}
