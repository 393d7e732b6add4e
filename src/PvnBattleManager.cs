/*
 * Tracks the rivals of a PvN battle against the player's score. SetPlayerData builds the rivals
 * from the match users and their textures. PrepareNextQuiz moves to the next battle. Each
 * CheckClearPlayer advances the turn and marks the rivals whose logged answers for the current
 * battle have run out. AddRivalsScore recounts rival scores from the logs of every battle up to
 * the current one. ShowRivals rewrites the score text after each of these steps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// The rivals of a PvN (tournament) battle: their logged answers ("1,0,1|1,1", one part per battle) are replayed beside the player's.
public class PvnBattleManager : EL_Singleton<PvnBattleManager>
{
	public enum State
	{
		SetUp1,
		Quiz1,
		Attack1,
		Result,
	}

	private class Rival
	{
		public PvnMatchUserData data;
		public Texture2D texture;
		public int score;
		public bool cleared;
	}

	public State state = State.SetUp1;
	public SysFontText rivalText;

	private List<Rival> rivals = new List<Rival>();
	/// <summary>
	/// -1 means no battle has started: the first PrepareNextQuiz sets it to 0, and GetAnswers gives
	/// nothing for -1.
	/// </summary>
	private int battleIndex = -1;
	private int turn = 0;
	private int playerScore = 0;
	private GameObject clearWindow;
	private GameObject flactalWindow;

	protected override void Initialize()
	{
	}

	public new void Init()
	{
		rivals.Clear();
		battleIndex = -1;
		turn = 0;
		playerScore = 0;
		state = State.SetUp1;
	}

	public void SetPlayerData(ArrayList userList, Texture2D[] textures, bool isResume)
	{
		rivals.Clear();
		for (int i = 0; i < userList.Count; i++)
		{
			Rival rival = new Rival();
			rival.data = (PvnMatchUserData)userList[i];
			rival.texture = (textures != null && i < textures.Length) ? textures[i] : null;
			rivals.Add(rival);
		}
		if (isResume)
		{
			// On resume the saved battle count replaces the index, so the next PrepareNextQuiz
			// continues one battle later.
			battleIndex = EL_Singleton<PlayersStatus>.GetInstance().pvnBattleCnt;
		}
		ShowRivals();
	}

	public void SetState(State _state)
	{
		state = _state;
	}

	public void SetState(int _state)
	{
		SetState((State)_state);
	}

	/// 次の戦闘へ
	public void PrepareNextQuiz()
	{
		battleIndex++;
		turn = 0;
		foreach (Rival rival in rivals)
		{
			rival.cleared = false;
		}
		ShowRivals();
	}

	/// プレイヤーの回答
	public void SetCollect(bool isCorrect, float time)
	{
		if (isCorrect)
		{
			playerScore++;
		}
	}

	/// ターンの始め: この戦闘の回答数より多くのターンが経ったライバルはクリア済み
	public void CheckClearPlayer()
	{
		turn++;
		List<string> names = new List<string>();
		foreach (Rival rival in rivals)
		{
			// A rival with "1,0,1" for this battle has three answers, so it is marked at turn 4.
			// An empty part clears the rival at turn 1. The cleared flag keeps it from being named
			// twice.
			if (!rival.cleared && turn > GetAnswers(rival, battleIndex).Length)
			{
				rival.cleared = true;
				names.Add(rival.data.name);
			}
		}
		if (names.Count == 0)
		{
			return;
		}
		// Any earlier windows are removed first, so only the newest set of names is shown.
		CloseClearWindow();
		DestroyFlactalWindow();
		// サポート到着と同じ窓に、クリアしたライバルの名前を出す
		flactalWindow = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/FlactalWindow"));
		flactalWindow.transform.parent = transform;
		clearWindow = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/AlphaWindow"));
		// The clear window is a child of the flactal window, so DestroyFlactalWindow removes both.
		// CloseClearWindow removes only the inner window.
		clearWindow.transform.parent = flactalWindow.transform;
		clearWindow.GetComponentInChildren<SysFontText>().Text = string.Join(", ", names.ToArray());
	}

	/// ここまでの戦闘でのライバルの正解数を得点に加える
	public void AddRivalsScore()
	{
		foreach (Rival rival in rivals)
		{
			// The score is rebuilt from zero each time, so repeated calls do not add twice.
			rival.score = 0;
			// With "1,0,1|1,1" and battleIndex 1, the count is 2 + 2 = 4.
			for (int b = 0; b <= battleIndex; b++)
			{
				foreach (string answer in GetAnswers(rival, b))
				{
					if (answer.Trim() == "1")
					{
						rival.score++;
					}
				}
			}
		}
		ShowRivals();
	}

	public void SetAnsweredAll()
	{
		foreach (Rival rival in rivals)
		{
			rival.cleared = true;
		}
	}

	public void SetStartPosition()
	{
		iTween.Stop(gameObject);
		transform.localPosition = Vector3.zero;
	}

	public void MoveAllAway()
	{
		iTween.MoveTo(gameObject, iTween.Hash("x", 1000f, "islocal", true, "time", 0.3f));
	}

	public void CloseClearWindow()
	{
		if (clearWindow != null)
		{
			Destroy(clearWindow);
			clearWindow = null;
		}
	}

	public void DestroyFlactalWindow()
	{
		if (flactalWindow != null)
		{
			Destroy(flactalWindow);
			flactalWindow = null;
		}
	}

	private static string[] GetAnswers(Rival rival, int battle)
	{
		// A null log becomes "", which splits into one empty part. That part returns an empty
		// array just as an index out of range does.
		string[] battles = (rival.data.quizResult ?? string.Empty).Split('|');
		if (battle < 0 || battle >= battles.Length || battles[battle] == string.Empty)
		{
			return new string[0];
		}
		return battles[battle].Split(',');
	}

	private void ShowRivals()
	{
		List<string> lines = new List<string>();
		// The first line is the player's score with no name. Each rival's line follows.
		lines.Add(playerScore.ToString());
		foreach (Rival rival in rivals)
		{
			lines.Add(rival.data.name + " " + rival.score);
		}
		rivalText.Text = string.Join("\n", lines.ToArray());
	}
}
