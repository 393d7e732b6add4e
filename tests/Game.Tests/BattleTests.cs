using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine;
using Xunit;

// QUEST → BATTLE with typed answers → the battle log sent encrypted → RESULT with the server's rewards.
[Collection("Engine")]
public class BattleTests
{
	static readonly JsonElement Deck = JsonDocument.Parse(File.ReadAllText(Path.Combine(StubServer.DefaultDataDir(), "quest", "getstepdeck.json"))).RootElement;

	// The right answer of each question the server sent: its first answer.
	static readonly Dictionary<string, string> Right = Deck.GetProperty("Quiz").EnumerateArray().ToDictionary(q => q.GetProperty("quizText").GetString(), q => q.GetProperty("answer1").GetString());

	static int Int(JsonElement e, string name) => e.GetProperty(name).ValueKind == JsonValueKind.String ? int.Parse(e.GetProperty(name).GetString()) : e.GetProperty(name).GetInt32();

	// From the Player's start: title → world → area 1 → stage 1 → its first quest → the helper → go, until the first battle.
	static GameRun ToBattle(params string[] answers)
	{
		var run = new GameRun(true, answers);
		run.ToWorld();
		run.RunUntil(() => false, 1);
		WorldQuestTests.ToHelperChosen(run);
		run.Type("press Stage(Clone) OnPressedYes ButtonYes");
		Assert.True(run.RunUntil(() => run.Saw("State.CHANGE_SCENE_INVOKE[BEGIN]:QUEST->BATTLE"), 30));
		return run;
	}

	// One turn as a player plays it: tap the first genre panel, read the question and the four answers shown, tap one.
	static void Answer(GameRun run, bool right)
	{
		int from = run.Log.Count;
		Func<IEnumerable<string>> shown = () => { lock (run.Log) return run.Log.Skip(from).ToArray(); };
		for (int i = 0; i < 20 && !shown().Any(l => l.StartsWith("GenreText: ")); i++)
		{
			run.Type("press BattleUI(Clone) OnGenrePressed m_genrePanel0");
			run.RunUntil(() => shown().Any(l => l.StartsWith("GenreText: ")), 1);
		}
		string question = null;
		Assert.True(run.RunUntil(() => (question = Right.Keys.FirstOrDefault(q => shown().Contains("sysFontText: " + q))) != null, 10));
		string[] slots = shown().Where(l => l.StartsWith("Text: ") && l.Length > 6).Take(4).Select(l => l.Substring(6)).ToArray();
		int slot = Array.IndexOf(slots, Right[question]);
		Assert.True(slot >= 0);
		run.Type("press Quiz_Answers4(Clone) OnAnswerPressed Answer" + (right ? slot + 1 : (slot + 1) % 4 + 1));
		Assert.True(run.RunUntil(() => shown().Any(l => l.StartsWith("PvnCollectLog:")), 2));
		run.RunUntil(() => shown().Any(l => l.StartsWith("fontTurn:") || l.Contains("BATTLE->QUEST")), 10);
	}

	// Waits for the genre panels of the next turn (true) or the quest's end (false).
	static bool QuestOver(GameRun run)
	{
		Assert.True(run.RunUntil(() => run.Saw("progressNumber: 100%") || QuizManager.GetInstance() != null && QuizManager.GetInstance().state == QuizManager.State.GenreSelect, 20));
		return run.Saw("progressNumber: 100%");
	}

	// The cards' attacks of a turn: "attack,card,damage,enemy.hpBefore&".
	static (int card, int damage, int enemy, int hpBefore)[] Attacks(IEnumerable<string> lines) => lines.Where(l => l.StartsWith("attack,")).Select(l =>
	{
		string[] p = l.TrimEnd('&').Split(',', '.');
		return (int.Parse(p[1]), int.Parse(p[2]), int.Parse(p[3]), int.Parse(p[4]));
	}).ToArray();

	// Attack × the deck's attribute against the enemy's (Consts.AISHOU) × the answer's rate, within the ±10% swing.
	static void AssertDamage((int card, int damage, int enemy, int hpBefore) a, float rate)
	{
		JsonElement card = Deck.GetProperty("UserDeck").EnumerateArray().Append(Deck.GetProperty("HelpUserCard")).First(c => Int(c, "id") == a.card);
		JsonElement enemy = Deck.GetProperty("QuestStep").EnumerateArray().SelectMany(s => s.GetProperty("BattleEnemies").EnumerateArray()).First(e => Int(e, "id") == a.enemy);
		float full = (int)(Int(card, "attack") * rate) * Consts.AISHOU[Int(card, "attr"), Int(enemy, "attr")];
		Assert.InRange(a.damage, (int)(full * 0.9f), (int)(full * 1.1f) + 1);
	}

	[Fact]
	public void TypedAnswersBeatTheEnemiesAndTheBattleLogBringsTheRewards()
	{
		using var run = ToBattle();

		// A wrong answer: the enemy attacks; on the first stages the deck still strikes at a fifth of its power.
		int from = run.Log.Count;
		Answer(run, false);
		string[] turn = run.Log.Skip(from).ToArray();
		Assert.StartsWith("PvnCollectLog:0", turn.First(l => l.StartsWith("PvnCollectLog:")));
		foreach (var a in Attacks(turn)) AssertDamage(a, 0.2f);
		Assert.True(run.RunUntil(() => run.Log.Skip(from).Any(l => l.StartsWith("damage,301,")), 5));

		// Right answers until both battles are won, each hit as the deck and the rules give, the enemy's hp going down by it.
		for (int i = 0; i < 12 && !QuestOver(run); i++)
		{
			from = run.Log.Count;
			Answer(run, true);
			foreach (var a in Attacks(run.Log.Skip(from))) AssertDamage(a, 1f);
		}
		var all = Attacks(run.Log);
		foreach (int enemy in new[] { 301, 302 })
		{
			var hits = all.Where(a => a.enemy == enemy).ToArray();
			for (int i = 1; i < hits.Length; i++) Assert.Equal(Math.Max(0, hits[i - 1].hpBefore - hits[i - 1].damage), hits[i].hpBefore);
			Assert.True(hits.Last().hpBefore <= hits.Last().damage);
		}

		// The battle log went out encrypted: the body is the logged plain log under SimpleHash.EncryptRJ256.
		Assert.True(run.RunUntil(() => run.Saw("State.CHANGE_SCENE_INVOKE[BEGIN]:QUEST->RESULT"), 15));
		string plain = run.Lines("post data:").Single().Substring("post data:".Length);
		Assert.Contains("\"QuizResult\":[", plain);
		Assert.Contains("\"HelperUserId\":2", plain);
		string sent = run.Server.Requests.Single(r => r.StartsWith("POST /battlelog ")).Split(' ')[3];
		Assert.DoesNotContain("QuizResult", sent);
		string iv = (string)typeof(AbstractNetworkAction).GetField("sIV", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(new BattleLogSendAction());
		string expected = "data=" + Uri.EscapeDataString(SimpleHash.EncryptRJ256(CryptoPrefs.GetString(AbstractNetworkAction.NETWORKHASH, AbstractNetworkAction.DEFAULTNHASH), iv, plain));
		Assert.StartsWith(sent.TrimEnd('.').Substring(0, 200), expected);

		// The rewards of the server's reply: money and exp counted up, the level-up dialogs, the reward card and present.
		Assert.True(run.RunUntil(() => run.Saw("money: 300") && run.Saw("Text_no_header: RESULT_LVUP_STAMINA"), 20));
		Assert.Contains(run.Server.Requests, r => r.StartsWith("GET /img/card/small/s105.png"));
		foreach (string next in new[] { "RESULT_LVUP_DECK_COST", "RESULT_LVUP_CHARGE", null })
		{
			Func<bool> shown = () => next == null ? GameObject.Find("RewardCard(Clone)") != null && GameObject.Find("RewardRandomPresent(Clone)") != null : run.Saw("Text_no_header: " + next);
			for (int i = 0; i < 5 && !shown(); i++)
			{
				run.RunUntil(() => false, 1);
				run.Type("press Dialog(Clone) OnOKButtonPressed buttonOK_no_header");
				run.RunUntil(shown, 2);
			}
			Assert.True(shown());
		}
		Assert.Equal(5300, PlayersStatus.Instance.Money);
	}

	[Fact]
	public void ARefusedBattleLogShowsTheNetworkErrorAndNoResult()
	{
		using var run = ToBattle("battlelog-refused");
		for (int i = 0; i < 6 && !QuestOver(run); i++) Answer(run, true);
		Assert.True(run.RunUntil(() => run.Saw("Header: NETWORK_ERROR_H"), 10));
		run.RunUntil(() => false, 2);
		Assert.False(run.Saw("QUEST->RESULT"));
	}

	// The enemy strikes the whole deck for more than it has: game over. Continuing, the server spends a crystal and the
	// deck fights on; at the next game over, giving up leads back to the area, with no result.
	[Fact]
	public void AFallenDeckContinuesOnceThenGivesUp()
	{
		using var run = ToBattle("battle-lose");
		Answer(run, false);
		Assert.True(run.RunUntil(() => GameObject.Find("GameOver(Clone)") != null, 20));
		run.RunUntil(() => false, 2);
		run.Type("press GameOver(Clone) OnPushContinue ContinueButton");
		Assert.True(run.RunUntil(() => GameObject.Find("GameOver(Clone)") == null && QuizManager.GetInstance().state == QuizManager.State.GenreSelect, 20));
		Assert.Contains(run.Server.Requests, r => r.StartsWith("POST /item/continue 200"));
		Assert.Equal(4, PlayersStatus.GetInstance().Crystal);
		Answer(run, false);
		Assert.True(run.RunUntil(() => GameObject.Find("GameOver(Clone)") != null, 20));
		run.RunUntil(() => false, 2);
		run.Type("press GameOver(Clone) OnPushClose CloseButton");
		Assert.True(run.RunUntil(() => EL_Singleton<GameManager>.GetInstance().GetCurrentScene() == GameManager.SceneState.AREA, 20));
		Assert.Single(run.Server.Requests, r => r.StartsWith("POST /item/continue"));
		Assert.False(run.Saw("QUEST->RESULT"));
	}

	// The app closed in the middle of a battle (it saves where it stood as it quits): the next start skips the title and
	// resumes the battle as it stood,
	// the enemy's hit on the deck kept, and the quest is played to its result.
	[Fact]
	public void ClosingTheAppMidBattleResumesItAtTheNextStart()
	{
		GameRun first = ToBattle();
		int from = first.Log.Count;
		Answer(first, false);
		Assert.True(first.RunUntil(() => first.Log.Skip(from).Any(l => l.StartsWith("damage,301,")), 5));
		Assert.False(QuestOver(first));
		string hurt = first.Log.Skip(from).Last(l => l.StartsWith("hpFont: ") && l.Split(' ', '/')[1] != l.Split('/')[1]);
		first.Type("quit");
		using GameRun run = first.Restart();
		Assert.True(run.RunUntil(() => run.Saw("stateSaveData:BATTLE") && run.Saw(hurt) && QuizManager.GetInstance() != null && QuizManager.GetInstance().state == QuizManager.State.GenreSelect, 40));
		Assert.False(run.Saw("ChangeState(State.STANDBY)"));
		for (int i = 0; i < 12 && !QuestOver(run); i++) Answer(run, true);
		Assert.True(run.RunUntil(() => run.Saw("QUEST->RESULT"), 20));
	}
}
