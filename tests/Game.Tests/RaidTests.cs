using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class RaidTests
{
	static GameManager.SceneState Scene => EL_Singleton<GameManager>.GetInstance().GetCurrentScene();

	// The other member of the room: a second Player process, the other phone, signed in as user 1002 on a second
	// port of the same server stand-in (its own answers, the same raid relay).
	sealed class OtherPhone : IDisposable
	{
		public readonly StubServer Server;
		readonly Process player;
		readonly List<string> log = new List<string>();
		readonly string home = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

		public OtherPhone(params string[] answers)
		{
			Server = GameRun.StartServer(answers);
			var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
			foreach (string arg in new[] { typeof(Player).Assembly.Location, "--server", Server.Url, "--home", home }) start.ArgumentList.Add(arg);
			player = Process.Start(start);
			player.OutputDataReceived += (_, e) => { if (e.Data != null) lock (log) log.Add(e.Data); };
			player.BeginOutputReadLine();
		}

		public void Type(string line) { player.StandardInput.WriteLine(line); player.StandardInput.Flush(); }

		public bool Saw(string text) { lock (log) return log.Any(l => l.Contains(text)); }

		public string[] Lines(string prefix) { lock (log) return log.Where(l => l.StartsWith(prefix)).ToArray(); }

		public void Dispose()
		{
			try { player.Kill(); player.WaitForExit(); } catch (Exception) { }
			Server.Dispose();
			try { Directory.Delete(home, true); } catch (IOException) { }
		}
	}

	// From the start to the raid portal's room list, through the world's event area (the user's status has def 1).
	static void ToPortal(GameRun run) => ToPortal(run, line => run.Type(line), run.Saw);

	// The same taps on a phone that runs on its own, while the game here keeps running.
	static void ToPortal(GameRun run, Action<string> type, Func<string, bool> saw)
	{
		run.ToWorld(type, saw);
		run.RunUntil(() => false, 2);
		type("press WorldEventArea(Clone) OnPressedButton m_icon");
		Assert.True(run.RunUntil(() => saw("titleText: Gate Golem"), 15));
		run.RunUntil(() => false, 2);
		type("press RaidPortal(Clone) OnStartButton m_startButton");
		run.RunUntil(() => false, 1);
		type("press raidLevelButton(Clone) OnClick raidLevelButton(Clone)");
		run.RunUntil(() => false, 1);
		type("press raidLevel OnPressedYes ButtonYes");
		Assert.True(run.RunUntil(() => saw("entryLabelText:"), 10));
		run.RunUntil(() => false, 2);
	}

	[Fact]
	public void TwoPlayersRaidInOneRoom()
	{
		using var run = new GameRun(true, "raid");
		using var ally = new OtherPhone("raid-ally", "raid");
		ToPortal(run);
		run.Type("press RaidRoomList(Clone) OnMakeRoomButton m_makeRoomButton");
		Assert.True(run.RunUntil(() => run.Saw("packetTypeDetail : SERVER_INIT"), 10));
		ToPortal(run, ally.Type, ally.Saw);
		ally.Type("press Item0 OnPressed Item0");
		Assert.True(run.RunUntil(() => run.Saw("packetTypeDetail : MEMBER_LOGIN_STATUS"), 15));
		run.RunUntil(() => false, 3);
		run.Type("press RaidRoom(Clone) OnStartButton startButton");
		Assert.True(run.RunUntil(() => run.Saw("m_turnText: PlayerRAID_BATTLE_TURN") && ally.Saw("m_turnText: PlayerRAID_BATTLE_TURN"), 30));
		run.RunUntil(() => false, 3);
		// The room master's turn: its genre, then each answers the same quiz.
		run.Type("press BattleUI(Clone) OnGenrePressed m_genrePanel0");
		Assert.True(run.RunUntil(() => run.Saw("num: 1") && ally.Saw("num: 1"), 15));
		run.RunUntil(() => false, 3);
		run.Type("press Quiz_Answers4(Clone) OnAnswerPressed Answer1");
		ally.Type("press Quiz_Answers4(Clone) OnAnswerPressed Answer1");
		Assert.True(run.RunUntil(() => run.Saw("m_turnText: AllyRAID_BATTLE_TURN") && ally.Saw("m_turnText: AllyRAID_BATTLE_TURN"), 30));
		// Each saw the other's attack, with the damage the other's own cards dealt (the ally's cards are weaker).
		string masterHit = run.Lines("[W] Damage")[0].Split(':')[1], allyHit = ally.Lines("[W] Damage")[0].Split(':')[1];
		Assert.NotEqual(masterHit, allyHit);
		Assert.True(run.Saw("DamageFont(Clone): " + allyHit) && ally.Saw("DamageFont(Clone): " + masterHit));
		// The ally's turn: its shout and its genre reach the master; the boss falls to the second answers.
		run.RunUntil(() => false, 3);
		ally.Type("press RaidEmoCtrl(Clone) OnEmo Button1");
		ally.Type("press BattleUI(Clone) OnGenrePressed m_genrePanel0");
		Assert.True(run.RunUntil(() => run.Saw("num: 2") && ally.Saw("num: 2"), 15));
		Assert.True(run.Saw("packetTypeDetail : GENRE_SELECT") && run.Saw("m_shoutText: EV_RAID_SHOUT_"));
		run.RunUntil(() => false, 3);
		run.Type("press Quiz_Answers4(Clone) OnAnswerPressed Answer1");
		ally.Type("press Quiz_Answers4(Clone) OnAnswerPressed Answer1");
		Assert.True(run.RunUntil(() => Scene == GameManager.SceneState.RESULT && run.Saw("questTitle: Gate Golem") && ally.Saw("questTitle: Gate Golem"), 40));
		Assert.True(ally.Saw("packetTypeDetail : ROOM_CLOSE"));
		Assert.Contains(run.Server.Requests, r => r.StartsWith("POST /coopraidbattle/start"));
		Assert.Contains(ally.Server.Requests, r => r.StartsWith("POST /coopraidbattle/enterroom 200"));
		Assert.Contains(run.Server.Requests, r => r.StartsWith("POST /battlelog/ 200"));
		Assert.Contains(ally.Server.Requests, r => r.StartsWith("POST /battlelog/ 200"));
	}

	[Fact]
	public void AFullOrClosedRoomRefusesTheJoin()
	{
		using var run = new GameRun(true, "raid", "raid-room-full");
		ToPortal(run);
		run.RunUntil(() => false, 2);
		run.Type("press Item0 OnPressed Item0");
		Assert.True(run.RunUntil(() => run.Saw("RequestRaidJoinRoom Error : -1"), 10));
		run.RunUntil(() => false, 3);
		Assert.Contains(run.Server.Requests, r => r.StartsWith("POST /coopraidbattle/enterroom 200"));
		Assert.NotNull(GameObject.Find("RaidRoomList(Clone)"));
		Assert.Null(GameObject.Find("RaidRoom(Clone)"));
		Assert.False(run.Saw("WebSocket connect"));
	}

	// Nothing in the game changes to EVENT_DEFENCE (no route leads there), so the test enters the state itself.
	[Fact]
	public void TheDefenceEventLoadsAndShowsItsData()
	{
		using var run = new GameRun();
		Assert.True(run.RunUntil(() => run.Saw("ChangeState(State.STANDBY)"), 20));
		run.Type("press TitleMain(Clone) OnButtonPressed m_ButtonNext");
		Assert.True(run.RunUntil(() => run.Saw("text_title: NOTIFY_NEWS"), 15));
		run.Type("press Notification(Clone) OnPressedClose obj_button");
		Assert.True(run.RunUntil(() => Scene == GameManager.SceneState.WORLD && run.Saw("State.CHANGE_SCENE_INVOKE[END]"), 20));
		run.RunUntil(() => false, 2);
		// The default user's status has def 0: the world shows no event area, so no way into the raid.
		Assert.Null(GameObject.Find("WorldEventArea(Clone)"));
		EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.EVENT_DEFENCE);
		Assert.True(run.RunUntil(() => GameObject.Find("DefencePortal(Clone)") != null, 10));
		run.RunUntil(() => false, 2);
		run.Type("press DefencePortal(Clone) OnPressedMain DefencePortal(Clone)");
		Assert.True(run.RunUntil(() => run.Saw("m_text: 00:05Ally hit the golem for 400."), 10));
		Assert.Contains(run.Server.Requests, r => r.StartsWith("POST /defenders/info 200"));
		Assert.Contains(run.Server.Requests, r => r.StartsWith("POST /defenders/autoinfo 200"));
		DefenceEnemyData enemy = Assert.Single(EL_Singleton<DefenceManager>.GetInstance().GetEnemyList());
		Assert.Equal(401, enemy.enemyID);
		Assert.Equal(800, enemy.hp);
		Assert.Equal(31, EL_Singleton<DefenceManager>.GetInstance().GetRoomInfo().roomID);
		Assert.NotNull(GameObject.Find("DefenceMain(Clone)"));
	}
}
