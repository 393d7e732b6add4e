/*
 * Drives the raid difficulty-confirmation panel. Open spawns a level button for the given quest
 * and grows the title and window in. When the window finishes growing, OnSelectHelperComplete
 * shows the deck selector and slides the button into place. Once the deck reports it is ready, the
 * Yes and No buttons are widened into view. The panel closes in one of three ways: Yes or No
 * shrink the whole panel, the Back button shrinks only the window, and the quest-confirm path
 * closes with the selected index. Each close ends in OnCloseComplete, which destroys the level
 * button and reports m_pressedYes to the handler given to Open.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// レイド部屋選択ページ
/// </summary>
public class RaidLevel : MonoBehaviour
{
	/// <summary>
	/// Called when the close animation finishes; the argument is true only if the close came from
	/// the Yes button.
	/// </summary>
	public delegate void OnCloseCompleteDelegate(bool pressedYES);

	[SerializeField]
	GameObject obj_title_level;
	[SerializeField]
	exSpriteFont m_NotFoundText;
	[SerializeField]
	GameObject obj_title;
	[SerializeField]
	GameObject obj_window;
	[SerializeField]
	GameObject obj_questListRoot;
	[SerializeField]
	EX2D_Button ButtonYes;
	[SerializeField]
	EX2D_Button ButtonNo;
	[SerializeField]
	EX2D_Button ButtonBack;
	[SerializeField]
	DeckSelector Deck;

	private OnCloseCompleteDelegate onCloseCompleteDelegate;
	private List<GuildEventQuestList> obj_list;
	/// <summary>
	/// Only entry 0 is read, and its y is the target height for the chosen list in OpenDialog.
	/// </summary>
	private List<Vector2> obj_list_pos;

	/// <summary>
	/// Local y of the level button created in Open; the button starts at x -600 and slides to x 0.
	/// </summary>
	static readonly float SELECTED_POS_Y = 30;

	private ArrayList m_LevelList = null;
	private TouchCollision m_levelCol;
	private QuestListManager m_levelList;
	private int current_quest_index;
	private QuestDataForEventDungeon current_quest_data;
	private bool m_isInitialize = false;
	private bool m_isPrologue = false;
	/// <summary>
	/// Set by OnPressedYes and OnPressedNo and cleared by Open; this is the value handed to the
	/// close callback, not the close result.
	/// </summary>
	private bool m_pressedYes = false;

	/// <summary>
	/// 状態
	/// </summary>
	private enum STATE
	{
		/// <summary>オープン中</summary>
		OPEN,
		/// <summary>難易度選択中</summary>
		SELECT,
		/// <summary>クエスト選択中</summary>
		SELECT_QUEST,
		/// <summary>リストスクロール中</summary>
		LIST_MOVE,
		/// <summary>ヘルパー選択中</summary>
		SELECT_HELPER,
		/// <summary>準備中</summary>
		PREPARATION,
		/// <summary>クエスト開始確認中</summary>
		CONFIRM,
		/// <summary>クエスト開始承諾後初回確認中</summary>
		BEFORE_CONFIRM,
		/// <summary>クローズ中</summary>
		CLOSE
	}
	private STATE currentState = STATE.OPEN;
	private GameObject levelObject;

	/// <summary>
	/// 状態チェンジ
	/// </summary>
	/// <param name="state">次のステート</param>
	void ChangeState(STATE state)
	{
	}

	/// <summary>
	/// Awake
	/// </summary>
	void Awake()
	{
	}

	/// <summary>
	/// クエストパネル表示開始
	/// </summary>
	/// <param name="data"></param>
	public void Open(OnCloseCompleteDelegate handle, QuestData data)
	{
		onCloseCompleteDelegate = handle;
		// Cleared on every Open, so a Back close reports false unless Yes was pressed since then.
		m_pressedYes = false;



		// The Back button starts off to the left and is slid to x -181 at the end of Open.
		ButtonBack.gameObject.transform.localPosition = new Vector3(-400, 226, 0);
		levelObject = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/RaidLevelButton"));
		levelObject.transform.parent = gameObject.transform;
		levelObject.transform.localPosition = new Vector3(-600, SELECTED_POS_Y, -1);
		levelObject.transform.localScale = Vector3.one;
		levelObject.transform.localRotation = Quaternion.identity;
		// A null callback target means the button's OnClick forwards nothing; its collider is also
		// turned off next, so it takes no taps here.
		levelObject.GetComponent<RaidLevelButton>().SetData(data, null);
		levelObject.collider.enabled = false;
		// The deck stays hidden until OnSelectHelperComplete runs after the window animation.
		Deck.gameObject.SetActive(false);

		gameObject.transform.localScale = Vector3.one;
		obj_title.transform.localScale = Vector3.zero;
		// Title and window start collapsed, to zero and to zero height, so the tweens below grow
		// them to full size.
		obj_window.transform.localScale = new Vector3(1, 0, 1);
		iTween.ScaleTo(obj_title, iTween.Hash("scale", Vector3.one, "islocal", true, "time", 0.2f, "easetype", iTween.EaseType.easeInOutQuad));
		// iTween sends OnSelectHelperComplete to this object when the window finishes growing,
		// which starts the deck step.
		iTween.ScaleTo(obj_window, iTween.Hash("scale", Vector3.one, "islocal", true, "time", 0.2f, "easetype", iTween.EaseType.easeInOutQuad, "oncomplete", "OnSelectHelperComplete", "oncompletetarget", gameObject));
		iTween.MoveTo(ButtonBack.gameObject, iTween.Hash("x", -181f, "islocal", true, "time", 0.2f, "easetype", iTween.EaseType.easeInOutQuad));
	}





	/// <summary>
	/// 難易度ボタンを押した時
	/// </summary>
	/// <param name="result">難易度番号</param>
	void OnPressedLevelList(int result)
	{
		// A negative result means the level list was cancelled, so the panel closes with that
		// value instead of selecting.
		if (0 <= result)
		{
			current_quest_index = result;
			OpenDialog();
		}
		else
		{
			Close(result);
		}
	}

	//--------------------------------------------------
	//	難易度を選択したらドロップリストを開く
	//--------------------------------------------------
	void OpenDialog()
	{
		// 状態遷移
		ChangeState(STATE.LIST_MOVE);

		// スクロールビューオープン
		for (int i = 0; i < obj_list.Count; i++)
		{
			// 選択されたイベントクエストリスト表示
			if (i == current_quest_index)
			{
				// The chosen list waits until all others have started leaving. With 3 lists, the
				// others start at 0 and 0.2 s, and the chosen one starts at (3-1)*0.1 = 0.2 s.
				iTween.MoveTo(obj_list[i].gameObject, iTween.Hash("y", obj_list_pos[0].y - 20, "islocal", true,
					"time", 0.2f, "delay", (obj_list.Count - 1) * 0.1f, "easetype", iTween.EaseType.linear, "oncomplete", "OnOpenListComplete", "oncompletetarget", this.gameObject));
			}
			// 選択されなかったイベントクエストリスト非表示
			else
			{
				// Each unchosen list slides right to x 500, staggered by 0.1 s per index.
				iTween.MoveTo(obj_list[i].gameObject, iTween.Hash("x", 500, "islocal", true, "time", 0.2f, "delay", i * 0.1f, "easetype", iTween.EaseType.linear));
			}
		}

		// With no list objects the loop above starts no tween, so nothing would call
		// OnOpenListComplete; the level list's SelectQuest is given that callback instead.
		if (obj_list.Count == 0)
		{
			m_levelList.SetAllButton(false);
			m_levelList.SelectQuest(OnOpenListComplete, current_quest_index);
		}
	}

	/// <summary>
	/// リストタップ可能時に呼ぶ
	/// </summary>
	void OnOpenListComplete()
	{
		// Both the Open path and the list-selection path end in the same deck setup.
		OnSelectHelperComplete();
	}

	/// <summary>
	/// 順出現に出現完了
	/// </summary>
	public void OnSelectHelperComplete()
	{
		Deck.gameObject.SetActive(true);
		// The Yes and No buttons are revealed only after the deck reports that initialisation is
		// done.
		Deck.InitDeck(() => { OnOpenDeckComplete(); });
		// The buttons are squeezed to zero width so OnOpenDeckComplete can widen them back to x
		// scale 1.
		ButtonYes.gameObject.transform.localScale = new Vector3(0, 1, 1);
		ButtonNo.gameObject.transform.localScale = new Vector3(0, 1, 1);
		iTween.MoveTo(levelObject, iTween.Hash("x", 0f, "islocal", true,
			"time", 0.2f, "easetype", iTween.EaseType.linear));
	}

	private void OnOpenDeckComplete()
	{
		// iTween
		iTween.ScaleTo(ButtonYes.gameObject, iTween.Hash("x", 1, "islocal", true,
			"time", 0.1f, "easetype", iTween.EaseType.linear));
		iTween.ScaleTo(ButtonNo.gameObject, iTween.Hash("x", 1, "islocal", true,
			"time", 0.1f, "easetype", iTween.EaseType.linear));
	}

	//--------------------------------------------------
	//  難易度選択の説明開始
	//--------------------------------------------------
	void OnExplainComplete()
	{
		m_levelList.OpenList(0.2f);
		// Reopens the window height after the level list starts opening over the same 0.2 s.
		iTween.ScaleTo(obj_window, iTween.Hash("y", 1f, "time", 0.2f, "easetype", iTween.EaseType.easeInOutQuad,
			"oncomplete", "OnQuestWindowComplete", "oncompletetarget", this.gameObject));
	}

	public void OnPressedYes(EX2D_Button button)
	{
		m_pressedYes = true;
		// Yes and No both close with result 0; only m_pressedYes tells them apart for the
		// callback.
		Close(0);
	}

	public void OnPressedNo(EX2D_Button button)
	{
		m_pressedYes = false;
		Close(0);
	}

	void OnBackButton(EX2D_Button button)
	{
		// -1 marks a Back close.
		CloseWindow(-1);
	}

	private void CloseWindow(int result)
	{
		ChangeState(STATE.CLOSE);

		// Only the window's height is shrunk, not the whole panel as in Close; the result rides
		// along to OnCloseDeck through oncompleteparams.
		iTween.ScaleTo(obj_window, iTween.Hash("y", 0, "time", 0.3f, "easetype", iTween.EaseType.easeInOutQuad,
			"oncomplete", "OnCloseDeck", "oncompletetarget", this.gameObject, "oncompleteparams", result));
	}

	void OnCloseDeck(int result)
	{
		OnCloseComplete(result);
	}

	//--------------------------------------------------
	//	クローズアニメーション完了
	//--------------------------------------------------
	void OnCloseComplete(int result)
	{
		// A new level button is instantiated by each Open, so it is destroyed on every close to
		// avoid stacking copies.
		GameObject.Destroy(levelObject);
		levelObject = null;

		if (onCloseCompleteDelegate != null)
		{
			onCloseCompleteDelegate(m_pressedYes);
		}
	}

	/// <summary>
	/// クエスト開始確認を行なう
	/// </summary>
	public void OnBeforeQuestConfirm()
	{
		ChangeState(STATE.BEFORE_CONFIRM);

		// The deck stays locked from here until OnQuestConfirmComplete unlocks it.
		Deck.lockDeck = true;

		QuestConfirm();
	}

	/// <summary>
	/// 開始確認 開始
	/// </summary>
	void QuestConfirm()
	{
		ChangeState(STATE.CONFIRM);

		// 確認なしでダンジョン開始
		OnEventDungeonStepComplete(0, null, null, null, null, null, null, false, false);
	}

	void OnEventDungeonStepComplete(int resultu, QuestStepData data, ArrayList _userDeckDataList, ArrayList _quiz, UserStatusData userStatusData, UserStatusData helpUserStatusData, UserCardData helperLeaderCard, bool isHelperFollow, bool isHelperFollower)
	{
		// The step data is not read; the panel simply closes, passing the chosen quest index as
		// the result.
		Close(current_quest_index);
	}

	//--------------------------------------------------
	//	クエスト開始確認終了
	//--------------------------------------------------
	void OnQuestConfirmComplete()
	{
		ChangeState(STATE.PREPARATION);
		Deck.lockDeck = false;
	}

	//--------------------------------------------------
	//	現在のデッキ番号を取得
	//--------------------------------------------------
	public int getDeckNo()
	{
		return Deck.currentDeckNo;
	}

	//--------------------------------------------------
	//	オブジェクトクローズ開始
	//--------------------------------------------------
	void Close(int result)
	{
		ChangeState(STATE.CLOSE);

		// The whole panel is flattened over 0.3 s, and result reaches OnCloseComplete through
		// oncompleteparams.
		iTween.ScaleTo(this.gameObject, iTween.Hash("y", 0, "time", 0.3f, "easetype", iTween.EaseType.easeInOutQuad,
			"oncomplete", "OnCloseComplete", "oncompletetarget", this.gameObject, "oncompleteparams", result));
	}

	/// <summary>
	/// 選択クエストコリジョンイベント
	/// </summary>
	void OnConfirmCollision()
	{
		Debug.Log("ConfirmCollision");
	}
}
