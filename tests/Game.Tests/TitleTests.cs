using UnityEngine;
using Xunit;

[Collection("Engine")]
public class TitleTests
{
	static GameManager.SceneState Scene => EL_Singleton<GameManager>.GetInstance().GetCurrentScene();

	// From the Player's start to the title's START button, signed in and with the server list read.
	static void PressStart(GameRun run)
	{
		Assert.True(run.RunUntil(() => run.Saw("ChangeState(State.STANDBY)"), 20));
		run.Type("press TitleMain(Clone) OnButtonPressed m_ButtonNext");
	}

	[Fact]
	public void ARegisteredUserSignsInAndReachesTheWorld()
	{
		using var run = new GameRun();
		PressStart(run);
		Assert.True(run.RunUntil(() => run.Saw("text_title: NOTIFY_NEWS"), 15));
		Assert.Equal(1001, AbstractNetworkAction.userId);
		Assert.Equal("a1b2c3d4e5f60718", PlayerPrefs.GetString("token"));
		Assert.Equal(GameManager.SceneState.TITLE_MAIN, Scene);

		run.Type("press Notification(Clone) OnPressedClose obj_button");
		Assert.True(run.RunUntil(() => Scene == GameManager.SceneState.WORLD && run.Saw("WorldManager.SetAreaData: [1]"), 15));
		Assert.True(run.Saw("java: Login()"));
		Assert.True(run.Saw("Name: Player") && run.Saw("Level: 10"));
		Assert.NotNull(GameObject.Find("World(Clone)"));
		Assert.NotNull(GameObject.Find("BottomMenu(Clone)"));
	}

	[Fact]
	public void AUserTheServerCallsUnregisteredGoesToThePrologue()
	{
		using var run = new GameRun(true, "unregistered");
		PressStart(run);
		Assert.True(run.RunUntil(() => Scene == GameManager.SceneState.PROLOGUE, 20));
		Assert.True(run.Saw("OnCheckRegisterComplete:-2"));
		Assert.False(run.Saw("SetUserStatusData"));
		Assert.NotNull(GameObject.Find("PrologueMain(Clone)"));
	}

	[Fact]
	public void ABannedUserIsHeldAtTheTitle()
	{
		using var run = new GameRun(true, "banned");
		PressStart(run);
		Assert.True(run.RunUntil(() => GameObject.Find("BAN(Clone)") != null, 15));
		// The mail to the support team goes out as one link, its subject and body escaped.
		run.Type("press BAN(Clone) OnPressedMail button_mail");
		string link = Assert.Single(run.Lines("OpenURL: mailto:")).Substring("OpenURL: ".Length);
		Assert.Contains("?subject=SYS_BAN_MAIL_SUBJECT%201001&body=", link);
		Assert.DoesNotContain(" ", link);
		// Closing the window checks the user again, and the server still says banned.
		run.Type("press BAN(Clone) OnPressedClose obj_window");
		Assert.True(run.RunUntil(() => run.Lines("SetUserStatusData").Length == 2 && GameObject.Find("BAN(Clone)") != null, 10));
		run.RunUntil(() => false, 3);
		Assert.Equal(GameManager.SceneState.TITLE_MAIN, Scene);
		Assert.False(run.Saw("ChangeState(State.LOGINBONUS)"));
	}

	// The sign-in answer says a newer version is out: only the upgrade question shows, with no network error over it.
	[Fact]
	public void ANewVersionAsksOnlyForTheUpgrade()
	{
		using var run = new GameRun(true, "auth-new-version");
		PressStart(run);
		Assert.True(run.RunUntil(() => run.Saw("SYS_NEW_VERSION"), 10));
		run.RunUntil(() => false, 2);
		Assert.False(run.Saw("NETWORK_ERROR_H"));
	}

	// A sign-in answer without the download link still signs in.
	[Fact]
	public void ASignInAnswerWithoutTheDownloadLinkSignsIn()
	{
		using var run = new GameRun(true, "auth-no-downurl");
		PressStart(run);
		Assert.True(run.RunUntil(() => run.Saw("OnCheckRegisterComplete:0,1001"), 15));
		Assert.False(run.Saw("NETWORK_ERROR_H"));
	}

	[Fact]
	public void AServerUnderMaintenanceRefusesStart()
	{
		using var run = new GameRun(true, "maintenance");
		PressStart(run);
		Assert.True(run.RunUntil(() => run.Saw("SERVER_MAINTENANCE_MSG"), 5));
		run.RunUntil(() => false, 3);
		Assert.False(run.Saw("ChangeState(State.AUTH_TORDENIX)"));
	}
}
