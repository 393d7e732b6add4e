using System.Linq;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class TopMenuTests
{
	static GameManager.SceneState Scene => EL_Singleton<GameManager>.GetInstance().GetCurrentScene();

	static bool Sent(GameRun run, string text) => run.Server.Requests.Any(r => r.Contains(text));

	static int Count(GameRun run, string text) => run.Server.Requests.Count(r => r.Contains(text));

	// From the Player's start to WORLD, as a player taps: START, close the news; the one area of the answers shown.
	static GameRun ToWorld(params string[] answers)
	{
		var run = GameRun.AtWorld(answers);
		Assert.True(Scene == GameManager.SceneState.WORLD && run.Saw("WorldManager.SetAreaData: [1]"));
		return run;
	}

	// A child of a screen's object, found also when inactive.
	static GameObject Child(string root, string name) =>
		GameObject.Find(root).GetComponentsInChildren<Transform>(true).First(t => t.name == name).gameObject;

	static void OpenMenuList(GameRun run, string button, string method)
	{
		run.Tap("TopMenu(Clone)", "OnMenuList", "Menu");
		Assert.True(run.RunUntil(() => GameObject.Find("TopMenu_MenuList(Clone)") != null, 2));
		run.Tap("TopMenu_MenuList(Clone)", method, button);
	}

	[Fact]
	public void PresentsAreAcceptedAndASerialCodeIsSent()
	{
		// As in a new process: the ticker starts on a text it has not shown yet.
		AbstractNetworkAction.HORSELAMP = string.Empty;
		using var run = ToWorld();
		// The news ticker of the server's replies runs on the top menu.
		Assert.True(run.RunUntil(() => run.Saw("text(Clone): New cards in the gacha"), 5));
		Assert.True(run.Saw("text(Clone): Summer festival starts today!"));

		OpenMenuList(run, "button_present", "OnPresentButton");
		Assert.True(run.RunUntil(() => Scene == GameManager.SceneState.PRESENT_MAIN && run.Saw("text_page: 1/1"), 10));
		Assert.Equal(new[] { "text_message: Login reward", "text_message: Event reward", "text_message: Campaign card" }, run.Lines("text_message: "));
		Assert.True(run.Saw("text_title: Wood Sprite"));

		// Accept all: the ids go in one request, then the list and the user status are asked again.
		int statusAsks = Count(run, "/dataresponse?rt=8");
		run.Tap("PresentMenu(Clone)", "OnPressedCollective", "obj_collective_button");
		Assert.True(run.RunUntil(() => run.Saw("Text_no_header: PRESENT_GET"), 10));
		Assert.True(Sent(run, "POST /present/accept 200 i=1001&presentid=901%2C902%2C903&mode=1"));
		Assert.Equal(2, Count(run, "/present/list"));
		Assert.Equal(statusAsks + 1, Count(run, "/dataresponse?rt=8"));
		run.Tap("Dialog(Clone)", "OnOKButtonPressed", "buttonOK_no_header");
		// Closing the dialog builds the page again from the list the server sent after the accept.
		Assert.True(run.RunUntil(() => run.Lines("text_message: ").Length == 6, 3));

		OpenMenuList(run, "button_serial", "OnSerialButton");
		Assert.True(run.RunUntil(() => Scene == GameManager.SceneState.SERIAL_CODE && run.Saw("text_title: Campaign code"), 10));
		run.Tap("SerialCodeList(Clone)", "OnPressedCode", "button_code");
		Assert.True(run.Saw("Keyboard(Clone): text \"\", up to 12 characters"));
		run.Type("send Keyboard(Clone) OnSubmit SUMMER-2026-X");
		Assert.Equal("text_code: SUMMER-2026-", run.Lines("text_code: ").Last());
		run.Tap("SerialCodeList(Clone)", "OnPressedSend", "button_send");
		Assert.True(run.RunUntil(() => run.Saw("Text_no_header: SERIAL_CODE_SUCCESS"), 5));
		Assert.True(Sent(run, "POST /serial/input 200 id=1&code=SUMMER-2026-"));
		statusAsks = Count(run, "/dataresponse?rt=8");
		run.Tap("Dialog(Clone)", "OnOKButtonPressed", "buttonOK_no_header");
		Assert.True(run.RunUntil(() => Count(run, "/dataresponse?rt=8") == statusAsks + 1, 5));
	}

	[Fact]
	public void HealVipBonusDailyCrystalAndTheMoneyTree()
	{
		using var run = ToWorld();
		run.Tap("TopMenu(Clone)", "OnMenuHeal", "MenuMagic");
		Assert.True(run.RunUntil(() => run.Saw("Text_no_header: 您的魔力已经补满，赶快去探险吧。喵~"), 5));
		Assert.True(Sent(run, "POST /user/checkheal 200"));
		run.Tap("Dialog(Clone)", "OnOKButtonPressed", "buttonOK_no_header");

		run.Tap("TopMenu(Clone)", "OnMenuVip", "MenuVip0");
		Assert.True(run.RunUntil(() => run.Saw("vipExpText: 30/100"), 2));
		run.Tap("TopMenuVipDetail(Clone)", "OnLoginBonusButton", "button_loginBonus_on_obj");
		Assert.True(run.RunUntil(() => run.Saw("Text_no_header: You received today's free meal ticket."), 5));
		Assert.True(Sent(run, "POST /user/getvipdailyloginbonus 200"));
		run.Tap("Dialog(Clone)", "OnOKButtonPressed", "buttonOK_no_header");

		run.Tap("TopMenuVipDetail(Clone)", "OnDailyCrystalButton", "button_dailyCrystal_obj");
		Assert.True(run.RunUntil(() => run.Saw("水晶  x  5"), 5));
		Assert.False(Child("TopMenuVipDetail(Clone)", "button_dailyCrystal_obj").activeSelf);
		run.Tap("Dialog(Clone)", "OnOKButtonPressed", "buttonOK_no_header");

		run.Tap("TopMenuVipDetail(Clone)", "OnMoneyTreeButton", "button_moneyTree_on_obj");
		Assert.True(run.RunUntil(() => Scene == GameManager.SceneState.MONEYTREE && run.Saw("m_description_text: Shake the tree once a day."), 10));
		Assert.Equal(new[] { 1, 2, 2, 2 }, AbstractNetworkAction.MONEYTREEBUTTONSTATUS);
		run.Tap("MoneyTreeMain(Clone)", "vip1_button_use", "vip1_button0");
		Assert.True(run.RunUntil(() => run.Saw("m_description_text: The tree dropped 500 coins into your present box."), 5));
		Assert.True(Sent(run, "POST /present/moneytree/buttonid/1 200"));
	}

	[Fact]
	public void TheStampOfTheDayIsShownAtTheTitleAndByTheWorldsDialogs()
	{
		using var run = new GameRun(true, "stamp-day");
		Assert.True(run.RunUntil(() => run.Saw("ChangeState(State.STANDBY)"), 40));
		run.Tap("TitleMain(Clone)", "OnButtonPressed", "m_ButtonNext");
		// Today is day 3: the items of days 3 to 7 are put on the board, then a tap closes it.
		Assert.True(run.RunUntil(() => run.Saw("ChangeState(State.LOGINBONUS)") && run.Saw("=================================5"), 30));
		Assert.Equal(new[] { "LoginItem_1", "LoginItem_2", "LoginItem_3", "LoginItem_1", "LoginItem_3" },
			run.Lines("Prefabs/LoginBonus/ ").Select(l => l.Substring(l.LastIndexOf('/') + 1)));
		run.Tap("LoginBonusCtrl(Clone)", "OnButtonPress", "m_screenButton");
		Assert.True(run.Saw("Header: LOGINBONUS_TITLE"));
		run.Tap("Dialog(Clone)", "OnOKButtonPressed", "buttonOK");
		Assert.True(run.RunUntil(() => run.Saw("text_title: NOTIFY_NEWS"), 10));
		run.Tap("Notification(Clone)", "OnPressedClose", "obj_button");

		// The world's dialog queue asks for the stamp again; this server answers the same day.
		Assert.True(run.RunUntil(() => Scene == GameManager.SceneState.WORLD && run.Lines("=================================5").Length == 2, 20));
		Assert.Equal(2, Count(run, "POST /stamp/stamp"));
		run.Tap("LoginBonusCtrl(Clone)", "OnButtonPress", "m_screenButton");
		run.Tap("Dialog(Clone)", "OnOKButtonPressed", "buttonOK");
		// A bonus day turns on the world's news dialog.
		Assert.True(run.RunUntil(() => run.Lines("text_title: NOTIFY_NEWS").Length == 2, 5));
	}

	[Fact]
	public void RefusalsOfHealBonusCrystalAndMoneyTreeAreShown()
	{
		using var run = ToWorld("topmenu-refused");
		int statusAsks = Count(run, "/dataresponse?rt=8");
		run.Tap("TopMenu(Clone)", "OnMenuHeal", "MenuMagic");
		Assert.True(run.RunUntil(() => run.Saw("Text_no_header: 每天中午12点到14点可以领取一次魔力，下午18点到20点领取一次魔力。现在不能领取。喵~"), 5));
		run.Tap("Dialog(Clone)", "OnOKButtonPressed", "buttonOK_no_header");
		Assert.Equal(1, EL_Singleton<PlayersStatus>.GetInstance().dayReAction);

		run.Tap("TopMenu(Clone)", "OnMenuVip", "MenuVip0");
		Assert.True(run.RunUntil(() => run.Saw("vipExpText: 30/100"), 2));
		// Result 0: the server's reason is shown and the ticket is not marked as taken.
		run.Tap("TopMenuVipDetail(Clone)", "OnLoginBonusButton", "button_loginBonus_on_obj");
		Assert.True(run.RunUntil(() => run.Saw("Text_no_header: You already received today's meal ticket."), 5));
		Assert.False(EL_Singleton<PlayersStatus>.GetInstance().DidGetVIPDailyBonus);
		run.Tap("Dialog(Clone)", "OnOKButtonPressed", "buttonOK_no_header");
		run.Tap("TopMenuVipDetail(Clone)", "OnDailyCrystalButton", "button_dailyCrystal_obj");
		Assert.True(run.RunUntil(() => run.Saw("Text_no_header: error code : -1"), 5));
		Assert.True(Child("TopMenuVipDetail(Clone)", "button_dailyCrystal_obj").activeSelf);
		run.Tap("Dialog(Clone)", "OnOKButtonPressed", "buttonOK_no_header");
		// Only the VIP bonus refreshes the status (its action does so for any result >= 0).
		Assert.Equal(statusAsks + 1, Count(run, "/dataresponse?rt=8"));

		// The money tree's status is refused: the network error dialog, and cancel goes back to the world.
		run.Tap("TopMenuVipDetail(Clone)", "OnMoneyTreeButton", "button_moneyTree_on_obj");
		Assert.True(run.RunUntil(() => run.Saw("Header: NETWORK_ERROR_H"), 5));
		run.Tap("Dialog(Clone)", "OnNoButtonPressed", "buttonNo");
		Assert.True(run.RunUntil(() => run.Lines("State.CHANGE_SCENE_INVOKE[END]").Length == 2, 10));
		Assert.Equal(GameManager.SceneState.WORLD, Scene);
		Assert.Null(GameObject.Find("MoneyTreeMain(Clone)"));
	}

	[Fact]
	public void APartialAcceptAndAnEmptySerialCodeAreRefused()
	{
		using var run = ToWorld("topmenu-refused");
		OpenMenuList(run, "button_present", "OnPresentButton");
		Assert.True(run.RunUntil(() => run.Saw("text_page: 1/1"), 10));
		// One of three presents is refused (crystal limit): the count of accepted ones is shown.
		run.Tap("PresentMenu(Clone)", "OnPressedCollective", "obj_collective_button");
		Assert.True(run.RunUntil(() => run.Saw("Text_no_header: PRESENT_ERROR_MULTI"), 10));
		run.Tap("Dialog(Clone)", "OnOKButtonPressed", "buttonOK_no_header");

		// Sending without typing a code: the server refuses it as invalid and the status is not asked again.
		OpenMenuList(run, "button_serial", "OnSerialButton");
		Assert.True(run.RunUntil(() => run.Saw("text_title: Campaign code"), 10));
		int statusAsks = Count(run, "/dataresponse?rt=8");
		run.Tap("SerialCodeList(Clone)", "OnPressedSend", "button_send");
		Assert.True(run.RunUntil(() => run.Saw("Text_no_header: SERIAL_CODE_ERROR_INVALID"), 5));
		Assert.True(Sent(run, "POST /serial/input 200 id=1&code="));
		run.Tap("Dialog(Clone)", "OnOKButtonPressed", "buttonOK_no_header");
		run.RunUntil(() => false, 2);
		Assert.Equal(statusAsks, Count(run, "/dataresponse?rt=8"));
		Assert.False(run.Saw("SERIAL_CODE_SUCCESS"));
	}

	[Fact]
	public void EmptyPresentBoxAndNoSerialCampaigns()
	{
		using var run = ToWorld("topmenu-empty");
		OpenMenuList(run, "button_present", "OnPresentButton");
		Assert.True(run.RunUntil(() => Scene == GameManager.SceneState.PRESENT_MAIN && run.Saw("text_page: 1/0"), 10));
		Assert.Empty(run.Lines("text_message: "));
		Assert.False(Child("PresentMenu(Clone)", "obj_collective_button").activeSelf);
		Assert.True(Child("PresentMenu(Clone)", "obj_not_found").activeSelf);

		// The server's "no campaign" code (-1) opens the screen with no rows rather than an error.
		OpenMenuList(run, "button_serial", "OnSerialButton");
		Assert.True(run.RunUntil(() => Scene == GameManager.SceneState.SERIAL_CODE, 10));
		Assert.False(run.Saw("NETWORK_ERROR_H"));
		Assert.Null(GameObject.Find("SerialCodeList(Clone)"));
		Assert.True(Child("SerialCodeMenu(Clone)", "text_not_found").activeSelf);
	}
}
