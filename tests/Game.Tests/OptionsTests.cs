/*
 * Drives the options screen from a fresh run and checks what each setting changes: the requests
 * sent, the PlayersStatus values, the dialogs and the saved prefs. ToOptions clears the two kept
 * settings, starts a run with the given answers folders, goes to the world and opens Config; if
 * any step fails it disposes the run before rethrowing. Presses go through GameRun.Tap, which
 * waits until the button exists and is enabled. StopperOn fills the age picker that precedes the
 * stopper. Status and Scene read their singletons at every access, so each assert sees the current
 * value.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class OptionsTests
{
	static GameManager.SceneState Scene => EL_Singleton<GameManager>.GetInstance().GetCurrentScene();

	static PlayersStatus Status => EL_Singleton<PlayersStatus>.GetInstance();

	static bool Sent(GameRun run, string text) => run.Server.Requests.Any(r => r.Contains(text));

	// From the Player's start to the options screen, as a player taps: START, close the news, menu, Option.
	static GameRun ToOptions(params string[] answers)
	{
		// As in a new process for a new user: no settings kept.
		foreach (string key in new[] { "BGM_ENABLE", "STOPPER_ENABLE" }) Game.SaveData.DeleteKey(key);
		var run = new GameRun(true, answers);
		try
		{
			run.ToWorld();
			// The menu presses below expect the world scene to be current.
			Assert.True(Scene == GameManager.SceneState.WORLD);
			run.Tap("TopMenu(Clone)", "OnMenuList", "Menu");
			run.Tap("TopMenu_MenuList(Clone)", "OnOptionButton", "button_option");
			Assert.True(run.RunUntil(() => GameObject.Find("Config(Clone)") != null, 2));
			return run;
		}
		catch
		{
			run.Dispose();
			throw;
		}
	}

	// Stopper ON: the year and the month of birth typed on the age picker, then OK.
	static void StopperOn(GameRun run, string year, string month)
	{
		run.Tap("Config(Clone)", "OnButton_STOPPERON", "ButtonON_4");
		// Year first, then month; each opens the keyboard, submits the text and waits 0.2 seconds
		// before the next button.
		foreach (var (method, button, text) in new[] { ("OnPressedYear", "button_year", year), ("OnPressedMonth", "button_month", month) })
		{
			run.Tap("StopperManager(Clone)", method, button);
			run.Type("send Keyboard(Clone) OnSubmit " + text, "wait 0.2");
		}
		run.Tap("StopperManager(Clone)", "OnPressedOK", "button_ok");
	}

	[Fact]
	public void OptionsKeepBgmOffSetAgeAndStopperAndOpenTheNews()
	{
		using var run = ToOptions();
		run.Tap("Config(Clone)", "OnButton_BGMOFF", "ButtonOFF_1");
		// After the OFF press the BGM status reads 1, the same value the saved BGM_ENABLE line
		// holds at the end.
		Assert.Equal(1, Status.GetConfigStatus_BGM());

		// Stopper ON: the age picker, the age sent, then the stopper flag the server accepts.
		StopperOn(run, "1990", "5");
		Assert.True(run.RunUntil(() => run.Saw("Text_no_header: SYS_AGE_SET_AFTER"), 5));
		// The age is sent before any stopper request, as y and m in the body.
		Assert.True(Sent(run, "POST /user/setuserage 200 y=1990&m=5"));
		run.Tap("Dialog(Clone)", "OnOKButtonPressed", "buttonOK_no_header");
		Assert.True(run.RunUntil(() => run.Saw("Text: STOPPER_ON"), 5));
		// The stopper flag goes out only after the age dialog's OK.
		Assert.True(Sent(run, "POST /parentalpassword/setstopperflag 200 stopperFlag=1"));
		Assert.Equal(1, Status.GetConfigStatus_STOPPER());
		// Waits up to a second for the stopper's ON button to become disabled.
		Assert.True(run.RunUntil(() => !EL_Singleton<ConfigManager>.GetInstance().ButtonON_4.GetComponent<EX2D_Button>().ButtonEnable, 1));
		run.Tap("Dialog(Clone)", "OnOKButtonPressed", "buttonOK");

		// The news page from the menu's Information button.
		run.Tap("Config(Clone)", "OnButtonPressed_Close", "BackButton");
		// News pages already opened are counted first, so the check below needs a new one, not one
		// left from start-up.
		int news = run.Lines("WebView: http://127.0.0.1:").Count(l => l.Contains("/news/show/"));
		run.Tap("TopMenu_MenuList(Clone)", "OnInfomationButton", "button_infomation");
		// The news page opens in a WebView whose address carries the os query.
		Assert.True(run.RunUntil(() => run.Lines("WebView: http://127.0.0.1:").Count(l => l.Contains("/news/show/?os=android")) > news, 5));

		// Quitting keeps the settings for the next start.
		run.Type("quit");
		string[] prefs = File.ReadAllLines(Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"));
		Assert.Contains("BGM_ENABLE\ti\t1", prefs);
		Assert.Contains("STOPPER_ENABLE\ti\t1", prefs);
	}

	[Fact]
	public void AParentalPasswordThatDoesNotMatchKeepsParentModeOn()
	{
		// With these answers, parent mode is already on when the options open.
		using var run = ToOptions("parental-mismatch");
		Assert.True(Status.UserParentStatus);
		run.Tap("Config(Clone)", "OnButton_ANSHINOFF", "ButtonOFF_5");
		Assert.True(run.RunUntil(() => GameObject.Find("Keyboard(Clone)") != null, 2));
		run.Type("send Keyboard(Clone) OnSubmit wrong1");
		// The mismatch shows the network error dialog, no parental flag request follows, and
		// parent mode stays on.
		Assert.True(run.RunUntil(() => run.Saw("Header: NETWORK_ERROR_H"), 5));
		Assert.True(Sent(run, "POST /parentalpassword/checkpassword 200 password=wrong1"));
		Assert.False(Sent(run, "/parentalpassword/setparentalpassflag"));
		Assert.True(Status.UserParentStatus);
	}

	[Fact]
	public void AStopperTheServerRefusesStaysOff()
	{
		using var run = ToOptions("stopper-refused");
		// An age of 2012/3 is typed, and the age step still passes to the stopper request.
		StopperOn(run, "2012", "3");
		run.Tap("Dialog(Clone)", "OnOKButtonPressed", "buttonOK_no_header");
		Assert.True(run.RunUntil(() => run.Saw("Header: NETWORK_ERROR_H"), 5));
		// The stopper request is sent, yet after its refusal the status stays 0.
		Assert.True(Sent(run, "stopperFlag=1"));
		Assert.Equal(0, Status.GetConfigStatus_STOPPER());
	}

	[Fact]
	public void AnAgeTheServerRefusesLeavesTheStopperOff()
	{
		using var run = ToOptions("age-refused");
		StopperOn(run, "1990", "5");
		// Here the age itself is refused, and the flow ends before any stopper request.
		Assert.True(run.RunUntil(() => run.Saw("Text_no_header: TUTORIAL_AGE_ERROR"), 5));
		run.Tap("Dialog(Clone)", "OnOKButtonPressed", "buttonOK_no_header");
		run.Type("wait 1");
		Assert.False(Sent(run, "/parentalpassword/setstopperflag"));
		Assert.Equal(0, Status.GetConfigStatus_STOPPER());
	}

	[Fact]
	public void AParentalPasswordSetTurnsParentModeOn()
	{
		using var run = ToOptions();
		Assert.False(Status.UserParentStatus);
		// Turning it on asks for confirmation first; the keyboard for the password opens only
		// after OK.
		run.Tap("Config(Clone)", "OnButton_ANSHINON", "ButtonON_5");
		run.Tap("Dialog(Clone)", "OnOKButtonPressed", "buttonOK");
		Assert.True(run.RunUntil(() => GameObject.Find("Keyboard(Clone)") != null, 2));
		run.Type("send Keyboard(Clone) OnSubmit pass12");
		// Parent mode turns on once the password request and then the flag request succeed.
		Assert.True(run.RunUntil(() => Status.UserParentStatus, 5));
		Assert.True(Sent(run, "POST /parentalpassword/setpassword 200 password=pass12"));
		Assert.True(Sent(run, "POST /parentalpassword/setparentalpassflag 200 parentPassFlag=1"));
	}
}
