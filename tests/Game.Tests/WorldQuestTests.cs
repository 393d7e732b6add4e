/*
 * Drives the game through a scripted run: typed "press" commands simulate button presses, RunUntil
 * advances the run until a condition holds or its limit runs out, Saw and Lines read the logged
 * output, and Server.Requests records each HTTP request made. The tests walk from the world map to
 * the start of a quest, checking which requests went out and what was shown. Each test starts from
 * GameRun.AtWorld, optionally with a named answer set, and reaches the quest through the shared
 * ToHelperChosen walk.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The world map → area and stage map → quest list → helper choice → the quest's step deck → QUEST; stamina recovery.
[Collection("Engine")]
public class WorldQuestTests
{
	// World → first area → first stage → first quest → the one helper, until the quest's "go" button can be pressed.
	internal static void ToHelperChosen(GameRun run)
	{
		run.Type("press WorldArea(Clone) OnPressedButton button_icon");
		Assert.True(run.RunUntil(() => run.Saw("CatsTalk: "), 15));
		// A condition that never holds makes RunUntil run out its whole limit, giving the newly
		// opened screen time to settle before the next press.
		run.RunUntil(() => false, 1);
		run.Type("press AreaStage(Clone) OnStagePressed AreaStage(Clone)");
		Assert.True(run.RunUntil(() => run.Saw("InvokeStage_Impl end"), 10));
		run.RunUntil(() => false, 2);
		run.Type("press StageQuest(Clone) OnQuestPressed StageQuest(Clone)");
		Assert.True(run.RunUntil(() => run.Saw("nameText: Helper"), 5));
		run.RunUntil(() => false, 1);
		run.Type("press Item0 OnPressed Item0");
		run.RunUntil(() => false, 1);
	}

	/// <summary>
	/// Requests are recorded as lines like "POST /quest/list?stageid=1&amp;reqhelplist=1 ...", so
	/// the second space-separated token is the path with its query, and a prefix match on the path
	/// also matches any query string.
	/// </summary>
	static string[] Sent(GameRun run, string path) => run.Server.Requests.Where(r => r.Split(' ')[1].StartsWith(path)).ToArray();

	[Fact]
	public void AreasThenStagesThenQuestsThenTheHelperStartTheQuest()
	{
		using var run = GameRun.AtWorld();
		Assert.True(run.Saw("WorldManager.SetAreaData: [1]Harbor [2]Royal Capital"));
		Assert.Single(Sent(run, "/img/area/banner/gacha_summer.png"));
		Assert.NotNull(GameObject.Find("obj_banner_button"));
		Assert.True(run.RunUntil(() => GameObject.Find("m_loginQuizBtn") != null, 2));	// the day's quiz is held (/loginquiz/get)

		ToHelperChosen(run);
		// Single also asserts that this request went out exactly once.
		Assert.Contains("Stage=1&i=1001&w=1&a=1", Sent(run, "/dataresponse?rt=6").Single());
		Assert.True(run.Saw("CatsTalk: Welcome to the harbor, nya."));
		Assert.Equal(new[] { "stageNumber: 1", "stageNumber: 2", "stageNumber: 3" }, run.Lines("stageNumber: "));
		Assert.StartsWith("POST /quest/list?stageid=1&reqhelplist=1 ", Sent(run, "/quest/list").Single());
		Assert.True(run.Saw("titleText: Pier Patrol") && run.Saw("titleText: Dock Rats") && run.Saw("titleText: Harbor Gate"));
		Assert.True(run.Saw("levelText: Lv.8") && run.Saw("commentText: Glad to help!"));

		// Pressing Yes on the helper screen is what triggers the scene change and the step deck
		// request.
		run.Type("press Stage(Clone) OnPressedYes ButtonYes");
		Assert.True(run.RunUntil(() => run.Saw("State.CHANGE_SCENE_INVOKE[BEGIN]:AREA->QUEST"), 15));
		string step = Sent(run, "/quest/getstepdeck").Single();
		Assert.Contains("deck=1&huver=20261214&huid=2&", step);
		// EndsWith checks that qsi is the last parameter and that nothing follows its value.
		Assert.EndsWith("&qsi=1101", step);
	}

	[Fact]
	public void ALockedQuestAheadOfAnOpenOneIsSkippedAndTheOpenOneStarts()
	{
		using var run = GameRun.AtWorld("quest-locked-first");
		ToHelperChosen(run);
		// With the first quest locked, its title is never shown, and the deck request below
		// carries 1201 rather than the 1101 seen in the first test.
		Assert.False(run.Saw("titleText: Pier Patrol"));
		run.Type("press Stage(Clone) OnPressedYes ButtonYes");
		Assert.True(run.RunUntil(() => run.Saw("State.CHANGE_SCENE_INVOKE[BEGIN]:AREA->QUEST"), 15));
		Assert.EndsWith("&qsi=1201", Sent(run, "/quest/getstepdeck").Single());
	}

	[Fact]
	public void ShortOfStaminaTheDialogSpendsACrystalAndTheNewStaminaShows()
	{
		using var run = GameRun.AtWorld("quest-stamina-short");
		ToHelperChosen(run);
		run.Type("press Stage(Clone) OnPressedYes ButtonYes");
		Assert.True(run.RunUntil(() => run.Saw("STAGE_ERROR_MP"), 10));
		// Nothing is spent until the player confirms the dialog.
		Assert.Empty(Sent(run, "/item/use"));

		run.RunUntil(() => false, 1);
		run.Type("press Dialog(Clone) OnYesButtonPressed buttonYes_no_header");
		Assert.True(run.RunUntil(() => run.Saw("STAGE_HEAL_MP"), 10));
		Assert.Contains(" actionId=3&", Sent(run, "/item/use").Single());
		Assert.True(run.RunUntil(() => run.Saw("Stamina: 30/30") && run.Saw("Crystal: 4"), 2));

		// Closing the recovery dialog asks for the step deck again.
		run.RunUntil(() => false, 1);
		run.Type("press Dialog(Clone) OnOKButtonPressed buttonOK_no_header");
		// The count reaches 2: the refused first request plus the one sent after the dialog
		// closes.
		Assert.True(run.RunUntil(() => Sent(run, "/quest/getstepdeck").Length == 2, 10));
	}

	[Theory]
	[InlineData("quest-over-max-stamina", false, "STAGE_ERROR_MP_MAX")]	// more than the stamina can ever hold: refused before asking
	[InlineData("quest-no-crystal", true, "STAGE_NO_CRYSTAL")]		// short of stamina, and the server refuses the recovery: the shop is offered
	public void RefusalsOnTheWayToTheQuest(string answers, bool recovery, string shown)
	{
		using var run = GameRun.AtWorld(answers);
		ToHelperChosen(run);
		run.Type("press Stage(Clone) OnPressedYes ButtonYes");
		if (recovery)
		{
			Assert.True(run.RunUntil(() => run.Saw("STAGE_ERROR_MP"), 10));
			run.RunUntil(() => false, 1);
			run.Type("press Dialog(Clone) OnYesButtonPressed buttonYes_no_header");
		}
		Assert.True(run.RunUntil(() => run.Saw(shown), 10));
		run.RunUntil(() => false, 1);
		Assert.False(run.Saw("AREA->QUEST"));
		// With recovery, the first deck request was sent and refused, and one recovery was
		// attempted. Without recovery, neither request is sent, because the refusal comes before
		// asking.
		Assert.Equal(recovery ? 1 : 0, Sent(run, "/quest/getstepdeck").Length);
		Assert.Equal(recovery ? 1 : 0, Sent(run, "/item/use").Length);
	}

	[Fact]
	public void AnAreaWithoutStagesShowsTheNetworkErrorAndStaysOnTheWorld()
	{
		using var run = GameRun.AtWorld("area-no-stages");
		// Error headers already logged are counted first, so only a new one ends the wait below.
		int errors = run.Lines("Header: NETWORK_ERROR_H").Length;
		run.Type("press WorldArea(Clone) OnPressedButton button_icon");
		Assert.True(run.RunUntil(() => run.Lines("Header: NETWORK_ERROR_H").Length > errors, 10));
		run.RunUntil(() => false, 2);
		Assert.False(run.Saw("WORLD->AREA"));
		// The area image is never requested because the switch to the area never happened.
		Assert.Empty(Sent(run, "/img/area/area_01.png"));
	}
}
