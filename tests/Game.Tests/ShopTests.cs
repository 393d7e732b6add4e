using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class ShopTests
{
	// From the Player's start to WORLD, the bottom menu's Shop, then the shop's Buy button: the item list is shown.
	static GameRun OpenShopList(params string[] answers)
	{
		// The caller owns the returned run; the catch disposes it only when a step fails, because
		// the caller's using has not yet taken it over.
		var run = new GameRun(true, answers);
		try
		{
			Assert.True(run.RunUntil(() => run.Saw("ChangeState(State.STANDBY)"), 40));
			run.Type("press TitleMain(Clone) OnButtonPressed m_ButtonNext");
			Assert.True(run.RunUntil(() => run.Saw("text_title: NOTIFY_NEWS"), 30));
			run.Type("press Notification(Clone) OnPressedClose obj_button");
			// Counts finished scene changes: two are waited for before the bottom menu is pressed,
			// and a third after it.
			Assert.True(run.RunUntil(() => run.Lines("State.CHANGE_SCENE_INVOKE[END]").Length >= 2, 20));
			run.Type("press BottomMenu(Clone) OnMenuPressed Shop");
			Assert.True(run.RunUntil(() => run.Lines("State.CHANGE_SCENE_INVOKE[END]").Length >= 3, 20));
			// The card count is read here on entering the shop; the capacity-up check compares
			// against it by counting lines of this same text.
			Assert.Contains("m_cardText: 3/100", run.Lines("m_cardText"));
			run.Type("press ShopMain(Clone) OnBuy Buy");
			Assert.True(run.RunUntil(() => run.Saw("purchaseitemlist"), 10));
			return run;
		}
		catch
		{
			run.Dispose();
			throw;
		}
	}

	/// <summary>
	/// Matches any part of a recorded request line, so one string such as "POST /item/use 200
	/// actionId=3" checks the method, the status and the body at once.
	/// </summary>
	static bool Sent(GameRun run, string text) => run.Server.Requests.Any(r => r.Contains(text));

	[Fact]
	public void ListsTheItemsRefusesAnUnpaidPurchaseAndSpendsCrystalsOnRecovery()
	{
		// A fresh temp folder serves as the answer set, with an empty dataresponse folder that
		// later receives rt=8.json; the finally deletes it.
		string answers = Path.Combine(Path.GetTempPath(), "shop-paid-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(answers, "dataresponse"));
		try
		{
			using var run = OpenShopList(answers);
			Assert.True(run.RunUntil(() => run.Saw("java: RestorePurchasedItem(False) -> unpaid"), 10));
			Assert.Equal(new[] { "m_nameText: 60 Crystals", "m_nameText: 300 Crystals", "m_nameText: 980 Crystals", "m_nameText: Moon Card" },
				run.Lines("m_nameText: "));
			Assert.Equal("sysstr1: Purchase terms", run.Lines("sysstr1: ").Last());

			// The first item's buy button: the billing stand-in answers unpaid, nothing is credited.
			run.Type("press m_shopItems0 OnButtonPressed_Item m_buyButton");
			Assert.True(run.RunUntil(() => run.Saw("java: RequestPurchase(crystal60, c1, 6, 1, quizwiz/shop.example) -> unpaid"), 2));
			// Taken before the 3-second wait; an equal count after the wait shows that the unpaid
			// answer asked for no new status.
			int statusAsks = run.Server.Requests.Count(r => r.Contains("/dataresponse?rt=8"));
			run.RunUntil(() => false, 3);
			Assert.False(run.Saw("ITEM PURCHASED"));
			Assert.Equal(statusAsks, run.Server.Requests.Count(r => r.Contains("/dataresponse?rt=8")));
			Assert.Equal(5, PlayersStatus.GetInstance().Crystal);
			Assert.Equal("Crystal: 5", run.Lines("Crystal: ").Last());

			// The test's own call completes the purchase as the SDK would; the server now answers the credited status.
			JsonNode status = JsonNode.Parse(File.ReadAllText(Path.Combine(StubServer.DefaultDataDir(), "dataresponse", "rt=8.json")));
			// Example: the default answer holds 5 crystals, as asserted above, so the written
			// answer holds 65, which the wait below expects.
			status["UserStatus"]["crystal"] = (int)status["UserStatus"]["crystal"] + 60;
			File.WriteAllText(Path.Combine(answers, "dataresponse", "rt=8.json"), status.ToJsonString());
			// The file is written before this notify, so the status refresh that follows the
			// purchase reads the credited answer.
			run.Type("send PluyginNotify PlayerPaySucceed ok");
			Assert.True(run.Saw("ITEM PURCHASED: c1"));
			Assert.True(run.RunUntil(() => run.Saw("Crystal: 65"), 10));
			Assert.True(run.RunUntil(() => run.Lines("java: RestorePurchasedItem").Length == 2, 10));

			// Stamina recovery from the shop screen: confirm, /item/use type 3, the status shows the server's answer.
			run.Type("press ShopList(Clone) OnButtonPressed_Close m_ButtonClose");
			run.RunUntil(() => false, 1);
			run.Type("press ShopMain(Clone) OnRecover Recover");
			Assert.True(run.RunUntil(() => run.Saw("Text_no_header: SHOP_RECOVER_CHECK"), 2));
			run.RunUntil(() => false, 1);
			run.Type("press Dialog(Clone) OnYesButtonPressed buttonYes_no_header");
			Assert.True(run.RunUntil(() => run.Saw("Text_no_header: STAGE_HEAL_MP"), 10));
			Assert.True(Sent(run, "POST /item/use 200 actionId=3"));
			// The shown values come from the server's reply (4 crystals, 30/30 stamina), not from
			// 65 minus one.
			Assert.True(run.RunUntil(() => run.Lines("Crystal: ").Last() == "Crystal: 4" && run.Lines("Stamina: ").Last() == "Stamina: 30/30", 2));

			// Card capacity-up: /item/use type 2, then the success dialog and the card count again.
			run.RunUntil(() => false, 1);
			run.Type("press Dialog(Clone) OnOKButtonPressed buttonOK_no_header");
			run.RunUntil(() => false, 1);
			run.Type("press ShopMain(Clone) OnCardUp CardUp");
			Assert.True(run.RunUntil(() => run.Saw("Text: CARD_LIMIT_UP_DIALOG_BODY"), 2));
			run.RunUntil(() => false, 1);
			run.Type("press Dialog(Clone) OnYesButtonPressed buttonYes");
			Assert.True(run.RunUntil(() => run.Saw("Text: CARD_LIMIT_UP_SUCCESS"), 10));
			Assert.True(Sent(run, "POST /item/use 200 actionId=2"));
			Assert.Equal(2, run.Lines("m_cardText: 3/100").Length);
		}
		finally { Directory.Delete(answers, true); }
	}

	[Theory]
	[InlineData("shop-no-crystal", "Text_no_header: STAGE_NO_CRYSTAL")]
	[InlineData("shop-mp-full", "Text_no_header: SHOP_RECOVER_MAX_MP")]
	public void ARecoveryTheServerRefusesShowsWhyAndKeepsTheStatus(string answers, string shown)
	{
		using var run = OpenShopList(answers);
		Assert.True(run.RunUntil(() => run.Saw("java: RestorePurchasedItem"), 10));
		run.Type("press ShopList(Clone) OnButtonPressed_Close m_ButtonClose");
		run.RunUntil(() => false, 1);
		run.Type("press ShopMain(Clone) OnRecover Recover");
		run.RunUntil(() => false, 1);
		run.Type("press Dialog(Clone) OnYesButtonPressed buttonYes_no_header");
		Assert.True(run.RunUntil(() => run.Saw(shown), 10));
		Assert.Equal("Crystal: 5", run.Lines("Crystal: ").Last());
		Assert.Equal(20, PlayersStatus.GetInstance().Stamina);
		// Only the no-crystal answer set continues; the full-stamina case ends here.
		if (answers != "shop-no-crystal") return;
		// Without crystals, OK leads to the crystal shop: the item list is asked again.
		run.RunUntil(() => false, 1);
		run.Type("press Dialog(Clone) OnYesButtonPressed buttonYes_no_header");
		// Two list requests: the first comes from OpenShopList, the second from the crystal shop
		// opened by this press.
		Assert.True(run.RunUntil(() => run.Server.Requests.Count(r => r.Contains("/item/purchaseitemlist")) == 2, 10));
	}

	[Fact]
	public void AListErrorOffersRetryOrBack()
	{
		using var run = OpenShopList("shop-list-error");
		Assert.True(run.RunUntil(() => run.Saw("Header: NETWORK_ERROR_H"), 5));
		run.RunUntil(() => false, 1);
		run.Type("press Dialog(Clone) OnYesButtonPressed buttonYes");
		// Retry asks for the list a second time; the error dialog shows again, so No can then be
		// pressed.
		Assert.True(run.RunUntil(() => run.Server.Requests.Count(r => r.Contains("/item/purchaseitemlist")) == 2, 10));
		run.RunUntil(() => false, 1);
		run.Type("press Dialog(Clone) OnNoButtonPressed buttonNo");
		Assert.True(run.RunUntil(() => GameObject.Find("ShopList(Clone)") == null, 5));
		Assert.Empty(run.Lines("m_nameText: "));
		// With no list shown, no restore call is made.
		Assert.False(run.Saw("java: RestorePurchasedItem"));
	}

	[Fact]
	public void AnItemWithoutAnIconKeepsTheDefaultAndTheNextItemGetsItsOwn()
	{
		using var run = OpenShopList("shop-first-no-icon");
		Assert.True(run.RunUntil(() => run.Saw("java: RestorePurchasedItem"), 10));
		// Passing true includes inactive children, so the hidden second icon can still be found
		// and its activeSelf read.
		Transform[] parts = GameObject.Find("ShopList(Clone)").GetComponentsInChildren<Transform>(true);
		Assert.True(parts.First(t => t.name == "purchaseItemIconList0").gameObject.activeSelf);
		Assert.False(parts.First(t => t.name == "purchaseItemIconList1").gameObject.activeSelf);
	}

	[Fact]
	public void AnEmptyListShowsNoItemsAndStillRestores()
	{
		using var run = OpenShopList("shop-list-empty");
		Assert.True(run.RunUntil(() => run.Saw("java: RestorePurchasedItem(False) -> unpaid"), 10));
		Assert.Empty(run.Lines("m_nameText: "));
		// With no items, no item image is asked of the server.
		Assert.DoesNotContain(run.Server.Requests, r => r.Contains("/img/item/"));
	}
}
