/*
 * Lists either event dungeons or the quests of one dungeon in the same object, depending on the
 * element type of the list handed to Open. A dungeon row closes at once with its index. A quest
 * row opens the deck selector; Yes then sends the event dungeon step request with the chosen deck,
 * prepares the quest through GuildManager and closes with the quest's index. m_selected holds the
 * chosen quest and m_isRequesting the open request, and together they decide which presses count.
 * Back with no quest selected closes with -1.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

//イベントダンジョンの一覧と、そのクエスト一覧 (エリアのギルドから)。ダンジョンは選んだ番号で閉じ、クエストはデッキを選んで開始する
public class GuildEventQuest : MonoBehaviour
{
	private const float ROW_TOP_Y = 200.0f;
	private const float ROW_HEIGHT = 110.0f;

	[SerializeField]
	private GameObject m_listRoot;
	[SerializeField]
	private DeckSelector m_deck;
	[SerializeField]
	private EX2D_Button m_buttonYes;
	[SerializeField]
	private EX2D_Button m_buttonNo;

	private IList m_list;
	private Action<int> m_onClose;
	private List<GuildEventQuestList> m_rows = new List<GuildEventQuestList>();
	private int m_selected = -1;
	private bool m_isRequesting;

	//list は DungeonData の一覧か、QuestData の一覧
	public void Open(IList list, Action<int> onClose)
	{
		m_list = list;
		m_onClose = onClose;
		m_selected = -1;
		m_isRequesting = false;
		gameObject.SetActive(true);

		// Rows from an earlier Open are destroyed first, since the same object shows the next
		// list.
		foreach (GuildEventQuestList old in m_rows)
		{
			Destroy(old.gameObject);
		}
		m_rows.Clear();
		for (int i = 0; i < list.Count; i++)
		{
			GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Guild/GuildEventQuestList"));
			obj.transform.parent = m_listRoot.transform;
			// Rows go down from 200 in steps of 110, so row 0 sits at 200 and row 3 at -130. The
			// swipe range is the rows' total height less 400: five rows scroll 150, and three rows
			// or fewer do not scroll.
			obj.transform.localPosition = new Vector3(0.0f, ROW_TOP_Y - ROW_HEIGHT * i, -1.0f);
			GuildEventQuestList row = obj.GetComponent<GuildEventQuestList>();
			if (list[i] is DungeonData)
			{
				row.Open(i, (DungeonData)list[i], OnPressedRow);
			}
			else
			{
				row.Open(i, (QuestData)list[i], OnPressedRow);
			}
			m_rows.Add(row);
		}
		EX2D_SwipeController.SetSwipeInfo(new EX2D_SwipeController.SwipeInfo() {
			target = m_listRoot,
			pos_max = new Vector2(0.0f, Mathf.Max(0.0f, ROW_HEIGHT * list.Count - 2 * ROW_TOP_Y))
		});
		ShowDeck(false);
	}

	private void OnPressedRow(int index)
	{
		// Once a quest is selected, or a request is out, further row taps are ignored until No or
		// Back clears the selection.
		if (m_selected >= 0 || m_isRequesting)
		{
			return;
		}
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Decide);
		if (m_list[index] is DungeonData)
		{
			Close(index);
			return;
		}
		m_selected = index;
		ShowDeck(true);
	}

	//クエストを選んだらデッキを選ぶ。はい・いいえはデッキが出てから
	private void ShowDeck(bool show)
	{
		foreach (GuildEventQuestList row in m_rows)
		{
			row.SetButtonEnable(!show);
		}
		// Yes and No stay hidden until the deck selector's InitDeck callback runs.
		m_buttonYes.gameObject.SetActive(false);
		m_buttonNo.gameObject.SetActive(false);
		m_deck.gameObject.SetActive(show);
		if (show)
		{
			m_deck.InitDeck(() => {
				m_buttonYes.gameObject.SetActive(true);
				m_buttonNo.gameObject.SetActive(true);
			});
		}
	}

	private void OnPressedYes(EX2D_Button button)
	{
		if (m_selected < 0 || m_isRequesting)
		{
			return;
		}
		m_isRequesting = true;
		// The deck is locked for the request, and it is unlocked again on cancel or on close.
		m_deck.lockDeck = true;
		RequestStep();
	}

	private void OnPressedNo(EX2D_Button button)
	{
		if (m_isRequesting)
		{
			return;
		}
		m_selected = -1;
		ShowDeck(false);
	}

	private void OnBackButton(EX2D_Button button)
	{
		if (m_isRequesting)
		{
			return;
		}
		if (m_selected >= 0)
		{
			OnPressedNo(button);
			return;
		}
		Close(-1);
	}

	private void RequestStep()
	{
		NetworkRequestManager.GetInstance().requestEventDungeonStep((QuestData)m_list[m_selected], AbstractNetworkAction.userId, m_deck.currentDeckNo,
			EL_Singleton<GameManager>.GetInstance().GetHelperVersion(), 0, OnEventDungeonStepComplete);
	}

	private void OnEventDungeonStepComplete(int resultu, QuestStepData data, UserCardData helperLeaderCard, ArrayList userDeckDataList, ArrayList quizDataList,
		UserStatusData userStatusData, UserStatusData helpUserStatusData, bool isHelperFollow, bool isHelperFollower, List<DefenceQuestMemberData> questMember)
	{
		if (resultu < 0)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.NETWORK_ERROR_TYPE_RETRY, resultu, (int _result) => {
				if (_result == DialogManager.RETRY_STATUS_RETRY)
				{
					RequestStep();
					return;
				}
				// On cancel the selection is kept, so the deck stays open and Yes can be pressed
				// again.
				m_isRequesting = false;
				m_deck.lockDeck = false;
			});
			return;
		}

		//イベントダンジョンは助っ人なし
		QuestData quest = (QuestData)m_list[m_selected];
		quest.stageTitle = EL_Singleton<GameManager>.GetInstance().GetCurrentStageData().name;
		EL_Singleton<GameManager>.GetInstance().SetMainDeckNo(m_deck.currentDeckNo);
		GuildManager.PrepareQuestWithoutHelper(userStatusData, data, userDeckDataList, quizDataList, quest, GameManager.QUEST_MODE.EVENT);

		Close(m_selected);
	}

	//AreaManager は同じオブジェクトに次の一覧を開かせるので、ここでは壊さない
	private void Close(int result)
	{
		m_deck.lockDeck = false;
		if (m_onClose != null)
		{
			m_onClose(result);
		}
	}
}
