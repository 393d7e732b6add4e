using System.Linq;
using UnityEngine;
using Xunit;

// A new user (the server answers /register/checkregister with -2) through the prologue: story, nickname, first card, registration, the tutorial battle.
[Collection("Engine")]
public class PrologueTests
{
	static bool Has(string name) => GameObject.Find(name) != null;

	static string[] Sent(GameRun run, string path) => run.Server.Requests.Where(r => r.StartsWith("POST " + path + " ")).ToArray();

	// From the start to the nickname window: START on the title, then taps through the story.
	static void ToNickName(GameRun run)
	{
		Assert.True(run.RunUntil(() => run.Saw("ChangeState(State.STANDBY)"), 30));
		run.Type("press TitleMain(Clone) OnButtonPressed m_ButtonNext");
		Assert.True(run.RunUntil(() => Has("Story(Clone)"), 20));
		Assert.True(run.RunUntil(() => {
			if (Has("Story(Clone)")) run.Type("press Story(Clone) OnPressedOK OK");
			return Has("NickName(Clone)");
		}, 10));
	}

	static void TypeName(GameRun run, string name)
	{
		run.Type("press NickName(Clone) OnPressedName button_name", "send Keyboard(Clone) OnSubmit " + name);
		run.RunUntil(() => !Has("Keyboard(Clone)"), 1);
	}

	// Confirms the nickname, then picks the card of the given row and says yes to it.
	static void ChooseCard(GameRun run, int row)
	{
		run.Type("press NickName(Clone) OnPressedOK button_ok");
		Assert.True(run.RunUntil(() => Has("ChooseFirstCardList(Clone)"), 5));
		run.RunUntil(() => false, 1);
		run.Type("press ChooseFirstCardList(Clone)#" + row + " OnPressedBG BG");
		Assert.True(run.RunUntil(() => Has("cardstatusview(Clone)"), 2));
		run.Type("press cardstatusview(Clone) OnYesButton Yes");
	}

	[Fact]
	public void NewUserIsRegisteredWithTheNameAndCardChosenAndPlaysTheTutorialBattle()
	{
		using var run = new GameRun(true, "unregistered");
		ToNickName(run);
		TypeName(run, "Alice");
		ChooseCard(run, 2);
		Assert.True(run.RunUntil(() => run.Saw("CHANGE_SCENE_INVOKE[BEGIN]:PROLOGUE->WORLD"), 30));

		string create = Assert.Single(Sent(run, "/register/create"));
		Assert.Contains("name=Alice&", create);
		Assert.Contains("chosenCardId=102", create);
		Assert.True(run.Saw("userIdField: 1001"));
		Assert.Equal("e5f6071829304a5b", PlayerPrefs.GetString(AbstractNetworkAction.GUESTUSERTOKEN));
		// The world's first tutorial step for the new user (tutorial 9) is stored on the server.
		Assert.True(run.RunUntil(() => Sent(run, "/user/updatetutorial").Length > 0, 10));
		Assert.Equal("POST /user/updatetutorial 200 t=10", Sent(run, "/user/updatetutorial")[0]);

		// The tutorial battle (tutorial 12, stored when the helper is chosen): taps on the screen move its talks on,
		// and only the genre the finger points at can be chosen.
		run.RunUntil(() => false, 2);
		WorldQuestTests.ToHelperChosen(run);
		run.Type("press Stage(Clone) OnPressedYes ButtonYes");
		Assert.True(run.RunUntil(() => run.Saw("QUEST->BATTLE"), 30));
		Assert.Equal("POST /user/updatetutorial 200 t=12", Sent(run, "/user/updatetutorial")[1]);
		for (int i = 0; i < 120 && !run.Saw("->RESULT"); i++)
		{
			QuizManager.State? state = QuizManager.GetInstance()?.state;
			GameObject answers = GameObject.Find("Quiz_Answers4(Clone)");
			Transform genre = GameObject.Find("BattleUI(Clone)")?.GetComponentsInChildren<EX2D_Button>().FirstOrDefault(b => b.name.StartsWith("m_genrePanel") && b.ButtonEnable)?.transform;
			if (answers != null && state == QuizManager.State.Quiz)
				run.Type("press Quiz_Answers4(Clone) OnAnswerPressed Answer" + (answers.GetComponent<Quiz.Answers4>().correctNumber + 1));
			else if (genre != null && state == QuizManager.State.GenreSelect)
				run.Type("press BattleUI(Clone) OnGenrePressed " + genre.name);
			else if (state == QuizManager.State.SpecialSkillDialog)
				run.Type("press Dialog(Clone) OnYesButtonPressed buttonYes");
			else if (state == QuizManager.State.GenreSelect)	// the boss: the finger on the first card's skill
				run.Type("press Card1 OnPushCard CardBody");
			else
				run.Type("tap");
			run.RunUntil(() => false, 1);
		}
		Assert.True(run.Saw("QUEST->RESULT"));
		// The battle's result stores the tutorial's next step.
		Assert.True(run.RunUntil(() => Sent(run, "/user/updatetutorial").Length == 3, 10));
		Assert.Equal("POST /user/updatetutorial 200 t=13", Sent(run, "/user/updatetutorial")[2]);
	}

	[Fact]
	public void AnEmptyNicknameIsRefusedAndALongOneIsCutToTen()
	{
		using var run = new GameRun(true, "unregistered");
		ToNickName(run);
		run.Type("press NickName(Clone) OnPressedOK button_ok");
		Assert.True(run.RunUntil(() => run.Saw("TUTORIAL_NAME_ERROR"), 2));
		run.RunUntil(() => false, 1);
		Assert.False(Has("ChooseFirstCard(Clone)"));
		run.Type("press Dialog(Clone) OnOKButtonPressed buttonOK_no_header");
		run.RunUntil(() => false, 1);
		TypeName(run, "Abcdefghijkl");
		Assert.Equal("text_name: Abcdefghij", run.Lines("text_name: ").Last());
		ChooseCard(run, 1);
		Assert.True(run.RunUntil(() => Sent(run, "/register/create").Length > 0, 10));
		Assert.Contains("name=Abcdefghij&", Sent(run, "/register/create")[0]);
	}

	[Fact]
	public void AWrongInviteCodeAsksAgainAndNoRegistersWithoutIt()
	{
		using var run = new GameRun(true, "invite-refused", "unregistered");
		ToNickName(run);
		TypeName(run, "Alice");
		run.Type("press NickName(Clone) OnPressedInvite button_invite", "send Keyboard(Clone) OnSubmit WRONG123");
		run.RunUntil(() => !Has("Keyboard(Clone)"), 1);
		ChooseCard(run, 1);
		Assert.True(run.RunUntil(() => run.Saw("TUTORIAL_INVITE_ERROR"), 10));
		Assert.Contains("inviteCode=WRONG123&", Sent(run, "/register/create")[0]);
		Assert.False(run.Saw("userIdField"));
		run.RunUntil(() => false, 1);
		run.Type("press Dialog(Clone) OnNoButtonPressed buttonNo_no_header");
		Assert.True(run.RunUntil(() => Sent(run, "/register/create").Length == 2, 10));
		Assert.Contains("inviteCode=&", Sent(run, "/register/create")[1]);
	}
}
