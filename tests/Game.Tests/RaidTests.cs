using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class RaidTests
{
	static GameManager.SceneState Scene => EL_Singleton<GameManager>.GetInstance().GetCurrentScene();

	// The other member of the room, played by a plain socket client on the server stand-in's relay.
	sealed class Ally : IDisposable
	{
		public const long Id = 1002;
		readonly ClientWebSocket ws = new ClientWebSocket();
		public readonly ConcurrentQueue<string> Got = new ConcurrentQueue<string>();
		int seq;

		public Ally(string url, int room, int db, long loginTime)
		{
			ws.ConnectAsync(new Uri(url), CancellationToken.None).Wait();
			Send(new JSONObject(JSONObject.Type.OBJECT), PACKET_TYPE.REGISTER, 0, room, db, loginTime.ToString());
			new Thread(() =>
			{
				var buffer = new byte[8192];
				try
				{
					while (true)
					{
						var r = ws.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).Result;
						if (r.MessageType == WebSocketMessageType.Close) return;
						Got.Enqueue(Encoding.UTF8.GetString(buffer, 0, r.Count));
					}
				}
				catch (Exception) { }
			}) { IsBackground = true }.Start();
		}

		public void Send(JSONObject p, PACKET_TYPE type, PACKET_TYPE_DETAIL detail, int room, int db, string loginTime = null, long to = 1001)
		{
			p.AddField("g", room);
			p.AddField("db", db);
			p.AddField("f", Id.ToString());
			p.AddField("t", type == PACKET_TYPE.REGISTER ? "" : to.ToString());
			p.AddField("s", ++seq);
			p.AddField("p", 0);
			p.AddField("c", (int)type);
			p.AddField("d", (int)detail);
			if (loginTime != null) p.AddField("ut", loginTime);
			ws.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(p.ToString())), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
		}

		public bool Saw(PACKET_TYPE_DETAIL detail) => Got.Any(m => System.Text.RegularExpressions.Regex.IsMatch(m, "\"d\": *" + (int)detail + "\\b"));

		public void Dispose() { try { ws.Abort(); } catch (Exception) { } ws.Dispose(); }
	}

	// From the start to the raid portal, through the world's event area (the user's status has def 1).
	static void ToPortal(GameRun run)
	{
		Assert.True(run.RunUntil(() => run.Saw("ChangeState(State.STANDBY)"), 20));
		run.Type("press TitleMain(Clone) OnButtonPressed m_ButtonNext");
		Assert.True(run.RunUntil(() => run.Saw("text_title: NOTIFY_NEWS"), 15));
		run.Type("press Notification(Clone) OnPressedClose obj_button");
		Assert.True(run.RunUntil(() => GameObject.Find("WorldEventArea(Clone)") != null, 20));
		run.Type("press WorldEventArea(Clone) OnPressedButton m_icon");
		Assert.True(run.RunUntil(() => GameObject.Find("RaidPortal(Clone)") != null && run.Saw("titleText: Gate Golem"), 15));
		run.Type("press RaidPortal(Clone) OnStartButton m_startButton");
		run.RunUntil(() => false, 1);
		run.Type("press raidLevelButton(Clone) OnClick raidLevelButton(Clone)");
		run.RunUntil(() => false, 1);
		run.Type("press raidLevel OnPressedYes ButtonYes");
		Assert.True(run.RunUntil(() => GameObject.Find("RaidRoomList(Clone)") != null, 10));
	}

	// A member's answer with one hit of the given damage (RaidMemberAnswerModel's keys).
	static JSONObject Answer(int damage)
	{
		var answer = new JSONObject(JSONObject.Type.OBJECT);
		answer.AddField("r_an", 0);
		var hit = new JSONObject(JSONObject.Type.OBJECT);
		hit.AddField("t", 1); hit.AddField("a", 0); hit.AddField("d", damage); hit.AddField("s", 0);
		var hits = new JSONObject(JSONObject.Type.ARRAY);
		hits.Add(hit);
		answer.AddField("ad", hits);
		return answer;
	}

	[Fact]
	public void TwoMembersRaidThroughTheSocket()
	{
		using var run = new GameRun(true, "raid");
		Ally ally = null;
		try
		{
			ToPortal(run);
			run.Type("press RaidRoomList(Clone) OnMakeRoomButton m_makeRoomButton");
			Assert.True(run.RunUntil(() => run.Saw("packetTypeDetail : SERVER_INIT"), 10));
			ally = new Ally(run.Server.Url.Replace("http:", "ws:") + "/raid", 1, 11, 2000);
			Assert.True(run.RunUntil(() => ally.Saw(PACKET_TYPE_DETAIL.MEMBER_LOGIN_STATUS_LOCAL), 10));
			run.RunUntil(() => false, 3);
			run.Type("press RaidRoom(Clone) OnStartButton startButton");
			Assert.True(run.RunUntil(() => ally.Saw(PACKET_TYPE_DETAIL.START_BATTLE), 15));
			Assert.True(run.RunUntil(() => run.Saw("m_turnText: PlayerRAID_BATTLE_TURN"), 20));
			run.RunUntil(() => false, 3);
			run.Type("press BattleUI(Clone) OnGenrePressed m_genrePanel0");
			Assert.True(run.RunUntil(() => GameObject.Find("Quiz_Answers4(Clone)") != null, 15));
			run.RunUntil(() => false, 3);
			run.Type("press Quiz_Answers4(Clone) OnAnswerPressed Answer1");
			Assert.True(run.RunUntil(() => ally.Saw(PACKET_TYPE_DETAIL.MEMBER_ANSWER), 15));
			ally.Send(Answer(150), PACKET_TYPE.QUIZ_NETWORK, PACKET_TYPE_DETAIL.MEMBER_ANSWER, 1, 11);
			Assert.True(run.RunUntil(() => run.Saw("m_turnText: AllyRAID_BATTLE_TURN"), 20));
			run.Type("press RaidEmoCtrl(Clone) OnEmo Button1");
			Assert.True(run.RunUntil(() => ally.Saw(PACKET_TYPE_DETAIL.GROUP_SHOUT), 5));
			var shout = new JSONObject(JSONObject.Type.OBJECT);
			shout.AddField("st", 2);
			ally.Send(shout, PACKET_TYPE.QUIZ_NETWORK, PACKET_TYPE_DETAIL.GROUP_SHOUT, 1, 11);
			var genre = new JSONObject(JSONObject.Type.OBJECT);
			genre.AddField("r_gn", 1);
			ally.Send(genre, PACKET_TYPE.QUIZ_NETWORK, PACKET_TYPE_DETAIL.GENRE_SELECT, 1, 11);
			Assert.True(run.RunUntil(() => run.Lines("GenreText:").Length == 2, 15));
			run.RunUntil(() => false, 3);
			run.Type("press Quiz_Answers4(Clone) OnAnswerPressed Answer1");
			Assert.True(run.RunUntil(() => ally.Got.Count(m => m.Contains("\"d\":19")) == 2, 15));
			ally.Send(Answer(100), PACKET_TYPE.QUIZ_NETWORK, PACKET_TYPE_DETAIL.MEMBER_ANSWER, 1, 11);
			// The boss falls: the game tells the ally it finished, waits for the ally's finish, then closes the room.
			Assert.True(run.RunUntil(() => ally.Saw(PACKET_TYPE_DETAIL.BATTLE_FINISH), 20));
			ally.Send(new JSONObject(JSONObject.Type.OBJECT), PACKET_TYPE.QUIZ_NETWORK, PACKET_TYPE_DETAIL.BATTLE_FINISH, 1, 11);
			Assert.True(run.RunUntil(() => ally.Saw(PACKET_TYPE_DETAIL.ROOM_CLOSE), 15));
			Assert.True(run.RunUntil(() => Scene == GameManager.SceneState.RESULT && run.Saw("questTitle: Gate Golem"), 20));

			// Each saw the other's answer and attack, and shout, through the relay.
			Assert.Contains(ally.Got, m => m.Contains("\"d\":19") && m.Contains("\"ad\":[{"));
			Assert.True(ally.Saw(PACKET_TYPE_DETAIL.GENRE_SELECT) && ally.Saw(PACKET_TYPE_DETAIL.GROUP_SHOUT));
			Assert.True(run.Saw("DamageFont(Clone): 150") && run.Saw("m_shoutText: EV_RAID_SHOUT_02"));
			Assert.Equal(2, run.Lines("GenreText:").Length);
			Assert.Contains(run.Server.Requests, r => r.StartsWith("POST /coopraidbattle/start"));
			Assert.Contains(run.Server.Requests, r => r.StartsWith("POST /battlelog/ 200"));
			Assert.True(run.Saw("\"crr\":1"));
		}
		finally { ally?.Dispose(); }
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

	// Nothing in the game changes to EVENT_DEFENCE (the issue adds no route), so the test enters the state itself.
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
