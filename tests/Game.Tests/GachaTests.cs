/*
 * Drives the game from the Player's start to the gacha menu and checks each kind of draw end to
 * end. Each test starts a GameRun whose server answers first from the named data folder. Taps go
 * through the menu, the confirmation dialog and the draw animation as typed press commands. The
 * checks then read the requests the server recorded and the text lines the game logged. PressDraw
 * returns the log count from before its tap, so later checks skip to the lines logged since then.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Gacha: draws from the gacha menu, their result screens, the box book; from the Player's start.
[Collection("Engine")]
public class GachaTests
{
	static void ToGachaMenu(GameRun run)
	{
		run.ToWorld();
		run.Type("press BottomMenu(Clone) OnMenuPressed Gacha");
		Assert.True(run.RunUntil(() => GameObject.Find("GachaList_crystal(Clone)") != null, 30));
		// A condition that never holds makes RunUntil just run frames for the time given. Here
		// that is about 30 frames at the stub's 1/30 s step.
		run.RunUntil(() => false, 1);
	}

	// Taps a gacha's draw button and confirms; returns the log position before the tap.
	static int PressDraw(GameRun run, string row)
	{
		int from = run.Log.Count;
		run.Type("press " + row + " OnPressed m_gacha_button");
		// The tap counts only once the confirmation text is logged. Without it, the Yes press
		// below could come before the dialog exists.
		Assert.True(run.RunUntil(() => run.Log.Skip(from).Any(l => l.StartsWith("Text: GACHA_CONF_CRYSTAL ")), 5));
		// Gives the dialog a second of frames before its Yes is pressed.
		run.RunUntil(() => false, 1);
		run.Type("press Dialog(Clone) OnYesButtonPressed buttonYes");
		return from;
	}

	// Waits for the draw animation, lets its skip delay pass, taps it and waits for the result screen.
	static void SkipAnimation(GameRun run, string animation, string result)
	{
		Assert.True(run.RunUntil(() => GameObject.Find(animation) != null, 15));
		run.RunUntil(() => false, 3);
		run.Type("press " + animation + " OnPressedButton screen");
		Assert.True(run.RunUntil(() => GameObject.Find(result) != null, 10));
	}

	// The cards the box book's icons show.
	static int[] BookCardIds() => Object.FindSceneObjectsOfType(typeof(PictBookCardIcon)).Cast<PictBookCardIcon>()
		.Select(i => i.GetCardID()).Where(id => id != 0).Distinct().OrderBy(id => id).ToArray();

	[Fact]
	public void SingleDrawShowsTheDrawnCardAndTheBoxBookListsItsCards()
	{
		using var run = new GameRun(true);
		ToGachaMenu(run);
		int from = PressDraw(run, "GachaList_crystal(Clone)");
		SkipAnimation(run, "GachaEventCrystal(Clone)", "GachaResult(Clone)");
		// Each recorded request reads method, path, 200 and then the form body, so this checks the
		// answered draw named gacha 2.
		Assert.Contains(run.Server.Requests, r => r.StartsWith("POST /gacha/exe 200") && r.Contains("gachaid=2"));
		// Only lines logged since the draw tap count, so an earlier screen showing the same name
		// can't pass the check.
		Assert.True(run.RunUntil(() => run.Log.Skip(from).Contains("text_name: Stone Sentinel"), 3));
		Assert.Contains("breedText: Golem", run.Log.Skip(from));
		// The card's HP and ATK from the server's answer, in their texts.
		Assert.Contains("text_hp: GACHA_HP 1400", run.Log.Skip(from));
		Assert.Contains("text_atk: GACHA_ATK 750", run.Log.Skip(from));

		run.Type("press GachaResult(Clone) OnBackButton back");
		Assert.True(run.RunUntil(() => GameObject.Find("GachaList_box(Clone)") != null, 10));
		run.Type("press GachaList_box(Clone) OnListPressed list");
		// Waits for both the page text and the icons, since the exact ids are compared right
		// after.
		Assert.True(run.RunUntil(() => run.Saw("m_pageText: 1/1") && BookCardIds().Length >= 3, 15));
		Assert.Contains(run.Server.Requests, r => r.StartsWith("POST /gacha/gachaboxlist 200") && r.Contains("refGachaId=1"));
		Assert.Equal(new[] { 301, 302, 303 }, BookCardIds());
	}

	[Fact]
	public void TenCardDrawShowsEveryCardWithTheRarestLast()
	{
		using var run = new GameRun(true, "gacha10");
		ToGachaMenu(run);
		PressDraw(run, "GachaList_10card(Clone)");
		SkipAnimation(run, "GachaEvent_10Len(Clone)", "GachaResult_10Card(Clone)");
		Assert.Contains(run.Server.Requests, r => r.StartsWith("POST /gacha/exe 200") && r.Contains("gachaid=3"));
		string[] names = new string[10];
		// Opens each of the ten icons' status views in turn, keeping the names in icon order, 1 to
		// 10.
		for (int i = 1; i <= 10; i++)
		{
			int from = run.Log.Count;
			run.Type("press GachaIcon(Clone)#" + i + " OnPressed m_icon");
			Assert.True(run.RunUntil(() => run.Log.Skip(from).Any(l => l.StartsWith("m_nameText: ")), 5));
			// Substring(12) drops the prefix "m_nameText: ", which is 10 letters plus a colon and
			// a space.
			names[i - 1] = run.Log.Skip(from).First(l => l.StartsWith("m_nameText: ")).Substring(12);
			run.Type("press cardstatusview(Clone) OnCloseButton close");
			// About 6 frames, so the view is closed before the next icon is pressed.
			run.RunUntil(() => false, 0.2f);
		}
		string[] drawn = { "Flame Dragon", "Tide Priestess", "Stone Sentinel", "Ember Fox", "Reef Turtle", "Wind Sprite", "Moss Golem", "Frost Owl", "Ash Knight", "Storm Hawk" };
		// Sorting both sides checks that the same ten cards were shown in any order. The next line
		// then pins Flame Dragon to the tenth icon.
		Assert.Equal(drawn.OrderBy(n => n), names.OrderBy(n => n));
		Assert.Equal("Flame Dragon", names[9]);
	}

	[Fact]
	public void ADrawWhoseAnswerHasASecondaryResultShowsTheDrawnCard()
	{
		using var run = new GameRun(true, "gacha-result2");
		ToGachaMenu(run);
		int from = PressDraw(run, "GachaList_crystal(Clone)");
		SkipAnimation(run, "GachaEventCrystal(Clone)", "GachaResult(Clone)");
		Assert.True(run.RunUntil(() => run.Log.Skip(from).Contains("text_name: Stone Sentinel"), 3));
	}

	[Fact]
	public void DrawRefusedForLackOfCrystalsSaysWhyAndDrawsNothing()
	{
		using var run = new GameRun(true, "gacha-refused");
		ToGachaMenu(run);
		int from = PressDraw(run, "GachaList_crystal(Clone)");
		// The leading colon matches the key in whichever text field shows it.
		Assert.True(run.RunUntil(() => run.Saw(": GACHA_ERROR_CRYSTAL"), 10));
		run.RunUntil(() => false, 1);
		run.Type("press Dialog(Clone) OnNoButtonPressed buttonNo_no_header");
		run.RunUntil(() => false, 3);
		Assert.Null(GameObject.Find("GachaEventCrystal(Clone)"));
		// No "text_window: " line since the tap means no result was shown.
		Assert.DoesNotContain(run.Log.Skip(from), l => l.StartsWith("text_window: "));
		// The menu takes taps again.
		int again = run.Log.Count;
		// A plain press rather than PressDraw, which would also confirm the draw. Only the
		// confirmation's return is checked.
		run.Type("press GachaList_crystal(Clone) OnPressed m_gacha_button");
		Assert.True(run.RunUntil(() => run.Log.Skip(again).Any(l => l.StartsWith("Text: GACHA_CONF_CRYSTAL ")), 5));
	}

	[Fact]
	public void EmptyGachaListShowsTheNetworkErrorAndRetries()
	{
		using var run = new GameRun(true, "gacha-empty");
		run.ToWorld();
		run.Type("press BottomMenu(Clone) OnMenuPressed Gacha");
		Assert.True(run.RunUntil(() => run.Saw("Header: NETWORK_ERROR_H"), 15));
		// The menu is not built when the list request fails.
		Assert.Null(GameObject.Find("GachaMenu(Clone)"));
		run.RunUntil(() => false, 1);
		run.Type("press Dialog(Clone) OnYesButtonPressed buttonYes");
		// Pressing Yes repeats the list request, so two of them must reach the server.
		Assert.True(run.RunUntil(() => run.Server.Requests.Count(r => r.StartsWith("POST /gacha/list")) == 2, 10));
	}
}
