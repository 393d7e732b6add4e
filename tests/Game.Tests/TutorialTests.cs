/*
 * Starts the game at the world with a tutorial step picked by a server folder and walks the
 * tutorial forward by taps. The tests check the step held in PlayersStatus and the bodies of the
 * /user/updatetutorial posts. Stored lists those bodies in the order they were sent, so an exact
 * list also shows that no other step was stored in between.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The new user's tutorial after the first battle, from the step that the server's user status holds (folders tutorial-N).
[Collection("Engine")]
public class TutorialTests
{
	/// <summary>
	/// Field 3 of a recorded request is its body, such as t=22.
	/// </summary>
	static string[] Stored(GameRun run) => run.Server.Requests.Where(r => r.StartsWith("POST /user/updatetutorial ")).Select(r => r.Split(' ')[3]).ToArray();

	static Consts.TUTORIAL_ID Step => PlayersStatus.GetInstance().GetTutorialId();

	// Opens a friend screen from the friend menu and types what the screen needs there; its tutorial talk moves the
	// sub step on; back to the menu.
	static void FriendScreen(GameRun run, string button, string screen, int sub, params string[] there)
	{
		// button names both the handler suffix and the pressed object: "Search" presses
		// OnPressedSearch on Search.
		run.Type("press FriendMenu(Clone) OnPressed" + button + " " + button);
		Assert.True(run.RunUntil(() => GameObject.Find(screen) != null, 10));
		run.Type(there);
		// The screen name is the assert message, so a stalled sub step shows which screen failed.
		Assert.True(run.RunUntil(() => PlayersStatus.GetInstance().GetTutorialIdSub() == sub, 10), screen);
		run.Type("press " + screen + " OnBackButton obj_back_button");
		Assert.True(run.RunUntil(() => GameObject.Find(screen) == null, 5));
	}

	[Fact]
	public void AtCardOpenTheAreaOpensTheFriendTutorialWhoseScreensLeadToCardEvolOpen()
	{
		using var run = GameRun.AtWorld("tutorial-16");
		run.Type("press WorldArea(Clone) OnPressedButton button_icon");
		Assert.True(run.RunUntil(() => run.Saw("Text_no_header: TUTORIAL_FRIEND_CONF"), 15));
		// Tapping the area alone stores t=22, before the dialog is answered.
		Assert.Equal(new[] { "t=22" }, Stored(run));
		Assert.True(PlayersStatus.GetInstance().IsSimpleCardTutorial);

		run.Tap("Dialog(Clone)", "OnYesButtonPressed", "buttonYes");
		Assert.True(run.RunUntil(() => GameObject.Find("FriendMenu(Clone)") != null && PlayersStatus.GetInstance().GetTutorialIdSub() == 1, 10));
		Assert.Equal(new[] { "t=22", "t=23" }, Stored(run));
		FriendScreen(run, "Search", "FriendSearch(Clone)", 2, "wait 2", "press FriendSearch(Clone) OnPressedSearchByLevel obj_search_level_button");
		FriendScreen(run, "Following", "FriendFollowing(Clone)", 3);
		// The follower screen is not opened through FriendScreen: its press alone moves the step
		// to CARD_EVOL_OPEN and stores t=24.
		run.Type("press FriendMenu(Clone) OnPressedFollower Follower");
		Assert.True(run.RunUntil(() => Step == Consts.TUTORIAL_ID.CARD_EVOL_OPEN, 10));
		Assert.Equal(new[] { "t=22", "t=23", "t=24" }, Stored(run));
	}

	[Fact]
	public void AfterTheCardIntroTheDeckButtonOpens()
	{
		using var run = GameRun.AtWorld("tutorial-18");
		run.Type("press BottomMenu(Clone) OnMenuPressed Card");
		// Opening the card menu stores t=19; only then is the deck button tapped.
		Assert.True(run.RunUntil(() => Stored(run).Contains("t=19"), 15));
		run.Tap("CardMenuList(Clone)", "OnCardMenuButton_CardDeck", "CMB_CardDeck");
		Assert.True(run.RunUntil(() => run.Saw("Mode:1"), 10));
	}

	[Fact]
	public void AfterTheTournamentTheLockedMenuRefusesAndTheGachaDrawsForTheTutorial()
	{
		using var run = GameRun.AtWorld("tutorial-29");
		run.Type("press BottomMenu(Clone) OnMenuPressed Quest", "wait 2");
		// A locked menu logs a warning and leaves the scene as it is, so no WORLD->WORLD change
		// begins.
		Assert.True(run.Saw("[W] press: button Quest is disabled"));
		Assert.False(run.Saw("CHANGE_SCENE[BEGIN]:WORLD->WORLD"));

		run.Type("press BottomMenu(Clone) OnMenuPressed Tournament");
		Assert.True(run.RunUntil(() => PlayersStatus.GetInstance().GetTutorialIdSub() == 1, 10));
		// Once the first tournament tap has moved the sub step to 1, the same button is refused.
		run.Type("wait 2", "press BottomMenu(Clone) OnMenuPressed Tournament");
		Assert.True(run.Saw("[W] press: button Tournament is disabled"));

		run.Type("press BottomMenu(Clone) OnMenuPressed Gacha");
		run.Tap("GachaList_crystal(Clone)", "OnPressed", "m_gacha_button");
		Assert.True(run.RunUntil(() => run.Saw("Text: GACHA_CONF_TUTORIAL"), 5));
		run.Tap("Dialog(Clone)", "OnYesButtonPressed", "buttonYes");
		Assert.True(run.RunUntil(() => Step == Consts.TUTORIAL_ID.EVENT_BOSS, 10));
		// The draw shows in the recorded /gacha/exe request, which carries gachaid=0.
		Assert.Contains(run.Server.Requests, r => r.StartsWith("POST /gacha/exe 200 gachaid=0&"));
	}
}
