using System.Linq;
using UnityEngine;
using Xunit;

// Card management: the card screen of CARD_MAIN lists, sorts, changes the deck, composes, evolves and
// sells; from the Player's start. List cards are tapped by their number in the shown order (newest first).
[Collection("Engine")]
public class CardTests
{
	const string List = "GameManager/GuiManager/EditCardManager(Clone)/CardMenuListContainer(Clone)/CardListCards/CardListCards(Clone)/";

	// The bottom menu's Card button (re)opens the card screen's menu; then one of its modes shows the list.
	static int OpenMode(GameRun run, string mode)
	{
		GameObject old = GameObject.Find("CardMenuList(Clone)");
		run.Type("press BottomMenu(Clone) OnMenuPressed Card");
		Assert.True(run.RunUntil(() => GameObject.Find("CardMenuList(Clone)") is GameObject m && m != old, 15));
		int from = run.Log.Count;
		run.Type("press CardMenuList(Clone) OnCardMenuButton_Card" + mode + " CMB_Card" + mode);
		Assert.True(run.RunUntil(() => run.Log.Skip(from).Contains("cardCount: 8 / 100"), 15));
		return from;
	}

	static void Tap(GameRun run, params int[] cards)
	{
		foreach (int n in cards)
		{
			run.Type("press " + List + n + " OnCardsHit " + n);
			run.RunUntil(() => false, 1);
		}
	}

	static void Submit(GameRun run) => run.Type("press dropbox_submit(Clone) OnSubmit dropbox_submit(Clone)");

	static bool Sent(GameRun run, string request) => run.Server.Requests.Any(r => r.StartsWith(request));

	[Fact]
	public void TheCardScreenListsSortsChangesTheDeckComposesEvolvesAndSells()
	{
		using var run = new GameRun(true);
		run.ToWorld();

		// The deck: the newest card goes into the first free slot of deck 1.
		OpenMode(run, "Deck");
		Assert.True(Sent(run, "POST /card/usercardlist 200"));
		Assert.Contains("userCardDataList: 8", run.Log);
		Tap(run, 1);
		Submit(run);
		Assert.True(run.RunUntil(() => run.Saw("=== DelegateUserDeckChange ==="), 10));
		Assert.True(Sent(run, "POST /deck/deckupdate 200 udc=5001%2C5002%2C5003%2C5008&deck=1"));
		Assert.Equal(new[] { "5001", "5002", "5003", "5008" }, GameManager.GetInstance().GetUserDeck(0).Select(c => c.id.ToString()));

		// Compose: Fire Mage takes Wood Sprite and Fire Imp.
		int from = OpenMode(run, "Mix");
		Tap(run, 8, 5, 4);
		Assert.Contains("headerfont_3(Clone): CARD_GET_EXP125", run.Log.Skip(from));
		Assert.Contains("headerfont_2(Clone): CARD_VALUE_TOTAL700", run.Log.Skip(from));
		Submit(run);
		Assert.True(run.RunUntil(() => run.Saw("MixParam Lv : 5 ===> 7"), 10));
		Assert.True(Sent(run, "POST /card/compo 200 usercardid=5004%2C5005&baseusercardid=5001"));

		// Evolve: Ice Golem at its max level, with the Stone Doll the code picks as material, after a yes.
		OpenMode(run, "Evol");
		Tap(run, 3);
		Submit(run);
		Assert.True(run.RunUntil(() => run.Saw("Text: CARD_EVOL_DIALOG_BODY"), 5));
		run.RunUntil(() => false, 1);
		run.Type("press Dialog(Clone) OnYesButtonPressed buttonYes");
		Assert.True(run.RunUntil(() => run.Saw("headerfont_money(Clone): 4,200"), 10));
		Assert.True(Sent(run, "POST /card/evolution 200 usercardid=5007&baseusercardid=5006"));

		// Sort by attack, then sell the first card: the strongest, Ice Golem.
		from = OpenMode(run, "Sell");
		run.Type("press PagerContainer(Clone) OnSortButton sortButton", "press SortDialog(Clone) onSortAttack m_sortAtk",
			"press SortDialog(Clone) onButtonClose m_dialogClose");
		Tap(run, 1);
		Assert.Contains("headerfont_4(Clone): 150", run.Log.Skip(from));
		Submit(run);
		Assert.True(run.RunUntil(() => run.Saw("headerfont_money(Clone): 5,150"), 10));
		Assert.True(Sent(run, "POST /card/sell 200 usercardid=5006"));
	}

	[Fact]
	public void SellingADeckCardIsRefused()
	{
		using var run = new GameRun(true, "card-sell-deck");
		run.ToWorld();
		OpenMode(run, "Sell");
		// Newest first: the last card is Fire Mage, the leader of deck 1.
		run.Type("press PagerContainer(Clone) OnSortButton sortButton", "press SortDialog(Clone) onSortNew m_sortNew",
			"press SortDialog(Clone) onButtonClose m_dialogClose");
		Tap(run, 8);
		Submit(run);
		Assert.True(run.RunUntil(() => run.Saw("Fatal error:-2"), 10));
		Assert.True(Sent(run, "POST /card/sell 200 usercardid=5001"));
		Assert.True(run.Saw("Header: NETWORK_ERROR_H"));
		Assert.False(run.Saw("headerfont_money(Clone): 5,150"));
	}

	[Fact]
	public void ACardTheServerMarksNewShowsItsMarkAndIsReportedWhenTheScreenCloses()
	{
		using var run = new GameRun(true, "card-new");
		run.ToWorld();
		OpenMode(run, "Deck");
		// Newest first: card 1 is Wind Fairy, the one the server's list marks new.
		Assert.NotNull(GameObject.Find(List + "1/CardIconNew"));
		Assert.Null(GameObject.Find(List + "2/CardIconNew"));
		run.Type("press BottomMenu(Clone) OnMenuPressed Quest");
		Assert.True(run.RunUntil(() => Sent(run, "POST /card/newupdate"), 15));
		Assert.Single(run.Server.Requests, r => r.StartsWith("POST /card/newupdate 200 usercardid=5008"));
	}

	[Fact]
	public void AFailedCardListShowsTheNetworkErrorAndRetries()
	{
		using var run = new GameRun(true, "card-list-error");
		run.ToWorld();
		run.Type("press BottomMenu(Clone) OnMenuPressed Card");
		Assert.True(run.RunUntil(() => GameObject.Find("CardMenuList(Clone)") != null, 15));
		run.Type("press CardMenuList(Clone) OnCardMenuButton_CardDeck CMB_CardDeck");
		Assert.True(run.RunUntil(() => run.Saw("Header: NETWORK_ERROR_H"), 10));
		Assert.False(run.Saw("|--DelegateUserCardList--|"));
		run.RunUntil(() => false, 1);
		run.Type("press Dialog(Clone) OnYesButtonPressed buttonYes");
		Assert.True(run.RunUntil(() => run.Server.Requests.Count(r => r.StartsWith("POST /card/usercardlist")) == 2, 10));
	}
}
