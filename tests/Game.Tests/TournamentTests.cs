/*
 * Drives the game through the guild's tournament, its event ranking and an event dungeon with
 * GameRun, asserting on the requests the server recorded and on the text lines the run saw.
 * ToGuild opens the guild screen from the world. Sent filters the recorded requests by path
 * prefix. PlayToResult answers quizzes until a given battle log is posted. Each test opens the
 * guild first, taps through the screens, then checks the requests and lines, so a test's asserts
 * only hold in the order the taps bring them.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The tournament (GUILD_MAIN → matching → PvN step deck → QUEST_MODE.PVN battle → PvN result), the event ranking.
[Collection("Engine")]
public class TournamentTests
{
	/// <summary>
	/// The answers go to GameRun.AtWorld unchanged, so a test can pick a server variant such as
	/// "pvn-refused"; the battle point text marks the guild screen as shown.
	/// </summary>
	static GameRun ToGuild(params string[] answers)
	{
		var run = GameRun.AtWorld(answers);
		run.Type("press BottomMenu(Clone) OnMenuPressed Tournament");
		Assert.True(run.RunUntil(() => run.Saw("m_battlePointText: "), 15));
		// A condition that is never true just lets the run go on for the given span, here so the
		// guild screen settles before the first tap.
		run.RunUntil(() => false, 1);
		return run;
	}

	/// <summary>
	/// A recorded request splits on spaces into method, then path with query, then more fields;
	/// field 1 is matched by prefix, so "/guild/info" also catches "/guild/info?a=1".
	/// </summary>
	static string[] Sent(GameRun run, string path) => run.Server.Requests.Where(r => r.Split(' ')[1].StartsWith(path)).ToArray();

	/// <summary>
	/// Reads Wait while no QuizManager exists, so the waits below can poll it between scenes
	/// without a null check.
	/// </summary>
	static QuizManager.State Quiz => EL_Singleton<QuizManager>.Instance != null ? EL_Singleton<QuizManager>.Instance.state : QuizManager.State.Wait;

	// The player picks the first genre and taps the right answer, until the battle log is sent.
	static void PlayToResult(GameRun run, string log)
	{
		// At most 40 turns; each turn is one genre pick and one answer, or one closed report.
		for (int turn = 0; turn < 40 && Sent(run, log).Length == 0; turn++)
		{
			// If none of these shows within 30, the loop gives up and the caller's asserts report
			// what is missing.
			if (!run.RunUntil(() => Quiz == QuizManager.State.GenreSelect || GameObject.Find("PvnResult(Clone)") != null || Sent(run, log).Length > 0, 30)) break;
			if (Sent(run, log).Length > 0) break;
			run.RunUntil(() => false, 1);
			if (GameObject.Find("PvnResult(Clone)") != null)	// the report between battles: a tap closes it
			{
				run.Type("press PvnResult(Clone) OnPushClose PvnResult(Clone)");
				continue;
			}
			run.Type("press BattleUI(Clone) OnGenrePressed Genre1");
			if (!run.RunUntil(() => Quiz == QuizManager.State.Quiz && GameObject.Find("Quiz_Answers4(Clone)") != null, 5)) continue;	// a tap before the panels settle is ignored
			run.RunUntil(() => false, 1);
			// correctNumber counts from zero and the buttons from one, so a correctNumber of 2
			// taps Answer3.
			int right = GameObject.Find("Quiz_Answers4(Clone)").GetComponent<Quiz.Answers4>().correctNumber;
			run.Type("press Quiz_Answers4(Clone) OnAnswerPressed Answer" + (right + 1));
			// Waiting for the state to leave Quiz lets the answer land before the next turn looks
			// for the genre choice.
			run.RunUntil(() => Quiz != QuizManager.State.Quiz, 10);
		}
	}

	[Fact]
	public void AMatchIsFoundAndPlayedToItsResult()
	{
		using var run = ToGuild();
		// Opening the guild posts /guild/info exactly once.
		Assert.StartsWith("POST /guild/info?a=1 ", Sent(run, "/guild/info").Single());
		Assert.True(run.Saw("m_masterNameText: Master Grey") && run.Saw("m_rankText: Novice") && run.Saw("m_battlePointText: 0 / 100"));

		run.Type("press GuildMain(Clone) OnPressedBattle m_battleButton");
		Assert.True(run.RunUntil(() => run.Saw("State.CHANGE_SCENE_INVOKE[BEGIN]:GUILD_MAIN->QUEST"), 20));
		// Pressing battle asks for one matching, then for the step deck with qsi=9001.
		Assert.Single(Sent(run, "/pvn/getmatching"));
		Assert.EndsWith("&qsi=9001", Sent(run, "/quest/getpvnstepdeck").Single());
		Assert.Equal(GameManager.QUEST_MODE.PVN, EL_Singleton<GameManager>.Instance.GetQuestMode());
		Assert.True(run.Saw("Rival Ann 0") && run.Saw("Rival Bob 0"));

		PlayToResult(run, "/battlelog/pvn");
		Assert.Single(Sent(run, "/battlelog/pvn"));
		// The post data of the finished quest holds qr, the answers per battle: answers split by
		// commas, battles by a bar. With qr 1,1,1|1,1 the rival lines read 0, 3 and 5.
		string qr = System.Text.RegularExpressions.Regex.Match(run.Lines("post data:{\"questfinished\":true,").Single(), "\"qr\":\"([^\"]*)\"").Groups[1].Value;
		Assert.Matches("^1(,1)*\\|1(,1)*$", qr);	// sent encrypted: every answer right, two battles
		// The player's score beside the rivals is the right answers so far: the answer that wins a battle counts once.
		Assert.Equal(new[] { "rivalText: 0", "rivalText: " + qr.Split('|')[0].Split(',').Length, "rivalText: " + qr.Split(',', '|').Length }, run.Lines("rivalText: ").Select(l => l.Split('\n')[0]));
		Assert.True(run.RunUntil(() => run.Saw("State.CHANGE_SCENE_INVOKE[BEGIN]:QUEST->RESULT"), 20));
		Assert.True(run.Saw("title: PVN_RESULT_INTERRIM") && run.Saw("title: PVN_RESULT_FINAL"));
		// The interim and final result screens play out here before OK is pressed.
		run.RunUntil(() => false, 8);
		run.Type("press ResultMain(Clone) OnOKPressed button_ok");
		Assert.True(run.RunUntil(() => run.Saw("orderText: 1"), 10));
		Assert.True(run.Saw("scoreText: 5 / 20") && run.Saw("rankText: Novice > Novice (30)"));
		run.Type("press PvnResultFinal(Clone) OnPushClose PvnResultFinal(Clone)");
		Assert.True(run.RunUntil(() => run.Saw("m_rankText: 2 (+1)"), 10));	// the event's points and order (evResult)
		Assert.True(run.Saw("m_titleText: Trial Festival") && run.Saw("m_pointText: 20") && run.Saw("m_totalPointText: 60"));
		run.RunUntil(() => false, 2);
		run.Type("press GuildEventResult(Clone) OnPressedOK button_ok");
		Assert.True(run.RunUntil(() => run.Saw("State.CHANGE_SCENE_INVOKE[BEGIN]:RESULT->GUILD_MAIN"), 20));
	}

	[Fact]
	public void TheEventRankingListsItsEntries()
	{
		using var run = ToGuild();
		run.Type("press GuildMain(Clone) OnPressedRanking m_rankingButton");
		Assert.True(run.RunUntil(() => run.Saw("m_rankingTitleText: Trial Festival"), 15));
		// Pressing the ranking button fetches the ranking exactly once.
		Assert.Contains("/pvneventranking/getranking?", Sent(run, "/pvneventranking/getranking").Single());
		Assert.True(run.Saw("m_ownRankText: 3 Player 40"));
		Assert.True(run.Saw("1. Rival Ann Lv.11 120") && run.Saw("2. Rival Bob Lv.9 85") && run.Saw("3. Player Lv.10 40"));
		// The small card image s104.png is requested exactly once.
		Assert.Single(Sent(run, "/img/card/small/s104.png"));
	}

	// The server refuses the matching (result -1): the error dialog, no step deck, no quest; an empty ranking lists no one.
	[Fact]
	public void ARefusedMatchStaysInTheGuildAndAnEmptyRankingListsNoOne()
	{
		using var run = ToGuild("pvn-refused");
		run.Type("press GuildMain(Clone) OnPressedBattle m_battleButton");
		Assert.True(run.RunUntil(() => run.Saw("Header: NETWORK_ERROR_H"), 10));
		run.RunUntil(() => false, 3);
		// The refusal stops the flow after the matching: no step deck, no scene change, and the
		// quest mode stays NORMAL.
		Assert.Single(Sent(run, "/pvn/getmatching"));
		Assert.Empty(Sent(run, "/quest/getpvnstepdeck"));
		Assert.False(run.Saw("GUILD_MAIN->QUEST"));
		Assert.Equal(GameManager.QUEST_MODE.NORMAL, EL_Singleton<GameManager>.Instance.GetQuestMode());

		// Closing the error dialog leaves the guild screen in front, so the ranking button can be
		// pressed.
		run.Type("press Dialog(Clone) OnNoButtonPressed buttonNo");
		run.RunUntil(() => false, 2);
		run.Type("press GuildMain(Clone) OnPressedRanking m_rankingButton");
		Assert.True(run.RunUntil(() => run.Saw("m_rankingTitleText: Trial Festival"), 15));
		// With no entries the own rank shows a dash.
		Assert.True(run.Saw("m_ownRankText: -"));
		Assert.False(run.Saw("Rival Ann Lv."));
	}

	// Area screen → the guild's event list (/dataresponse/dungeonlist) → the dungeon's levels (/dungeon/list) → deck → QUEST_MODE.EVENT → result.
	[Fact]
	public void AnEventDungeonIsEnteredAndFinished()
	{
		using var run = ToGuild();
		run.Type("press BottomMenu(Clone) OnMenuPressed Quest");
		Assert.True(run.RunUntil(() => run.Saw("GUILD_MAIN->WORLD") && GameObject.Find("WorldArea(Clone)") != null, 20));
		run.RunUntil(() => false, 2);
		run.Type("press WorldArea(Clone) OnPressedButton button_icon");
		Assert.True(run.RunUntil(() => run.Saw("CatsTalk: "), 15));
		run.RunUntil(() => false, 2);
		run.Type("press AreaGuild(Clone) OnPressed AreaGuild(Clone)");
		Assert.True(run.RunUntil(() => GameObject.Find("GuildEventQuestList(Clone)") != null, 10));
		run.RunUntil(() => false, 1);
		Assert.Single(Sent(run, "/dataresponse/dungeonlist"));
		run.Type("press GuildEventQuestList(Clone) OnPressedBG bg");
		// The first tap on the list background asks for the dungeon's levels; the second, after
		// they load, opens the GuildEventQuest dialog confirmed below.
		Assert.True(run.RunUntil(() => Sent(run, "/dungeon/list").Length > 0, 10));
		Assert.StartsWith("POST /dungeon/list?evid=1&reqhelplist=1 ", Sent(run, "/dungeon/list").Single());
		run.RunUntil(() => false, 3);
		run.Type("press GuildEventQuestList(Clone) OnPressedBG bg");
		run.RunUntil(() => false, 3);
		run.Type("press GuildEventQuest(Clone) OnPressedYes m_buttonYes");
		Assert.True(run.RunUntil(() => run.Saw("->QUEST"), 20));
		// Entering posts the step deck of dungeon 8001 and sets QUEST_MODE.EVENT.
		Assert.EndsWith("&qdi=8001", Sent(run, "/dungeon/getstepdeck").Single());
		Assert.Equal(GameManager.QUEST_MODE.EVENT, EL_Singleton<GameManager>.Instance.GetQuestMode());

		// PlayToResult stops on the dungeon's battle log here, not the tournament's.
		PlayToResult(run, "/battlelog/dungeon");
		Assert.Single(Sent(run, "/battlelog/dungeon"));
		Assert.True(run.RunUntil(() => run.Saw("State.CHANGE_SCENE_INVOKE[BEGIN]:QUEST->RESULT"), 20));
		Assert.True(run.Saw("questTitle: Moon Cave Lv.1"));
	}
}
