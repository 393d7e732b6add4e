/*
 * Plays the world's login quiz and opens its reward list, checking the screens, the marks on the
 * answers and the requests sent. Each test starts from GameRun.AtWorld with an answers folder, or
 * with none, that picks the day's quiz or the failure. PlayQuiz runs one whole quiz: button,
 * question, answer, marks, close. It requires the quiz button to be shown and leaves it hidden.
 * OpenRewards opens the reward list from the top menu. Sent picks requests by the path field
 * alone, so a query string after the path still matches by prefix.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The world's login quiz (/loginquiz/get, the answer to /loginquiz/result) and its reward list from the top menu.
[Collection("Engine")]
public class LoginQuizTests
{
	// Whether the player sees the object named NAME under OBJECT.
	static bool Shown(string obj, string name)
	{
		GameObject root = GameObject.Find(obj);
		// Inactive children are included in the search, but only a match that is active in the
		// hierarchy counts; a missing root gives false.
		return root != null && root.GetComponentsInChildren<Transform>(true).Any(t => t.name == name && t.gameObject.activeInHierarchy);
	}

	/// <summary>
	/// Field 1 of the space-split line is the path with its query, e.g.
	/// "/loginquiz/result?correct=True&amp;quizid=1".
	/// </summary>
	static string[] Sent(GameRun run, string path) => run.Server.Requests.Where(r => r.Split(' ')[1].StartsWith(path)).ToArray();

	// The world's quiz button, the quiz shown, the answer on ANSWER pressed, its result (○/× marks by the answers), then the quiz closed.
	static void PlayQuiz(GameRun run, string answer, params string[] marks)
	{
		Assert.True(Shown("World(Clone)", "m_loginQuizBtn"));
		run.Type("press World(Clone) OnPressLoginQuiz m_loginQuizBtn");
		Assert.True(run.RunUntil(() => run.Saw("m_questionText: "), 5));
		// One second of game time passes after the question shows, before the answer is pressed.
		run.RunUntil(() => false, 1);
		run.Type("press LoginQuizManager(Clone) OnPressedAnswer " + answer);
		Assert.True(run.RunUntil(() => Shown("LoginQuizManager(Clone)", "m_closeButton"), 5));
		// Every object whose name starts with "spr", inactive ones too, as parent:name, sorted; a
		// wrong Answer1 with Answer3 right gives "Answer1:sprBatu(Clone)",
		// "Answer3:sprMaru(Clone)", so callers pass marks in sorted order.
		Assert.Equal(marks, GameObject.Find("LoginQuizManager(Clone)").GetComponentsInChildren<Transform>(true)
			.Where(t => t.name.StartsWith("spr")).Select(t => t.parent.name + ":" + t.name).OrderBy(m => m));
		run.Type("press LoginQuizManager(Clone) OnPressedClose m_closeButton");
		Assert.True(run.RunUntil(() => GameObject.Find("LoginQuizManager(Clone)") == null, 3));
		// Once the quiz has been played, the world no longer offers its button.
		Assert.False(Shown("World(Clone)", "m_loginQuizBtn"));
	}

	static void OpenRewards(GameRun run)
	{
		run.Type("press TopMenu(Clone) OnMenuList button_menu");
		run.RunUntil(() => false, 1);
		// The reward entry must be shown in the menu list before it is pressed.
		Assert.True(Shown("TopMenu_MenuList(Clone)", "button_loginQuizReward"));
		run.Type("press TopMenu_MenuList(Clone) OnLoginQuizRewardButton button_loginQuizReward");
	}

	[Fact]
	public void TwoDaysQuizzesAnsweredRightThenWrongAndTheRewardList()
	{
		using (var run = GameRun.AtWorld())
		{
			PlayQuiz(run, "Answer2", "Answer2:sprMaru(Clone)");
			Assert.True(run.Saw("m_questionText: Which planet is called the red planet?") && run.Saw("label: Mars"));
			Assert.Equal(2, Sent(run, "/loginquiz/get").Length); // the world's start-up check, then the button
			// Exactly one result request; correct and quizid travel in the query string.
			Assert.StartsWith("POST /loginquiz/result?correct=True&quizid=1 ", Sent(run, "/loginquiz/result").Single());
			Assert.True(run.Saw("m_correctTotalText: 1"));
			Assert.NotNull(GameObject.Find("World(Clone)"));

			OpenRewards(run);
			Assert.True(run.RunUntil(() => run.Saw("m_achievedText: "), 5));
			Assert.Single(Sent(run, "/loginquiz/rewardlist"));
			// Lines keeps log order, so the reward texts must appear as indexes 0, 1, 2.
			Assert.Equal(new[] { "m_nextRewardTexts0: 3: Gold x3000", "m_nextRewardTexts1: 5: Friend points x50", "m_nextRewardTexts2: 10: Card: Fire Mage" },
				run.Lines("m_nextRewardTexts"));
			Assert.True(run.Saw("m_achievedText: 1: Crystal x1"));
			run.Type("press LoginQuizRewardWindow(Clone) OnPressedClose button_close");
			Assert.True(run.RunUntil(() => GameObject.Find("LoginQuizRewardManager(Clone)") == null, 2));
		}
		// A second, separate run with the day-2 answers; the total it shows comes from the
		// server's answer, not from the first run.
		using (var run = GameRun.AtWorld("loginquiz-day2"))
		{
			PlayQuiz(run, "Answer1", "Answer1:sprBatu(Clone)", "Answer3:sprMaru(Clone)");
			Assert.True(run.Saw("m_questionText: How many legs has a spider?"));
			Assert.StartsWith("POST /loginquiz/result?correct=False&quizid=2 ", Sent(run, "/loginquiz/result").Single());
			// After a wrong answer the correct total still reads 1.
			Assert.True(run.Saw("m_correctTotalText: 1"));
		}
	}

	[Fact]
	public void NoQuizTodayHidesTheQuizButtonButTheEmptyRewardListOpens()
	{
		using var run = GameRun.AtWorld("loginquiz-none");
		// Only the world's start-up check is made; with no quiz, the button never appears.
		Assert.Single(Sent(run, "/loginquiz/get"));
		Assert.False(Shown("World(Clone)", "m_loginQuizBtn"));
		OpenRewards(run);
		Assert.True(run.RunUntil(() => run.Saw("m_correctTotalText: 0"), 5));
		// No next-reward lines at all, yet the window itself still opens.
		Assert.Empty(run.Lines("m_nextRewardTexts"));
		Assert.NotNull(GameObject.Find("LoginQuizRewardWindow(Clone)"));
	}

	[Fact]
	public void RefusedAnswerAndRewardListShowTheNetworkErrorDialog()
	{
		using var run = GameRun.AtWorld("loginquiz-refused");
		run.Type("press World(Clone) OnPressLoginQuiz m_loginQuizBtn");
		Assert.True(run.RunUntil(() => run.Saw("m_questionText: "), 5));
		run.RunUntil(() => false, 1);
		run.Type("press LoginQuizManager(Clone) OnPressedAnswer Answer2");
		Assert.True(run.RunUntil(() => run.Saw("Text: NETWORK_ERROR_YESNO"), 5));
		run.RunUntil(() => false, 1);
		// Retry sends the answer again; cancel closes the quiz without a result.
		run.Type("press Dialog(Clone) OnYesButtonPressed buttonYes");
		// A second error dialog means the retried answer was refused again.
		Assert.True(run.RunUntil(() => run.Lines("Text: NETWORK_ERROR_YESNO").Length == 2, 5));
		run.RunUntil(() => false, 1);
		// The retry sent the result a second time.
		Assert.Equal(2, Sent(run, "/loginquiz/result").Length);
		run.Type("press Dialog(Clone) OnNoButtonPressed buttonNo");
		Assert.True(run.RunUntil(() => GameObject.Find("LoginQuizManager(Clone)") == null, 3));
		// The quiz closed without ever showing a correct total.
		Assert.False(run.Saw("m_correctTotalText"));
		Assert.False(Shown("World(Clone)", "m_loginQuizBtn"));

		OpenRewards(run);
		// The reward list's refusal brings up a third error dialog, and the window never opens.
		Assert.True(run.RunUntil(() => run.Lines("Text: NETWORK_ERROR_YESNO").Length == 3, 5));
		run.RunUntil(() => false, 1);
		Assert.Single(Sent(run, "/loginquiz/rewardlist"));
		Assert.Null(GameObject.Find("LoginQuizRewardWindow(Clone)"));
	}
}
