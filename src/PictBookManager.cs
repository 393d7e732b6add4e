/*
 * Shows the collection book: Init marks the state as loading and asks the server for the card
 * list. OnCardListComplete fills in the collected count and the reward lines, then asks for the
 * icons of at most the first 25 cards. If there are no cards, it calls OnIconComplete directly.
 * OnIconComplete rebuilds the icon grid and sets the state to RUN. The back button works only in
 * RUN. The loaded textures belong to this object and are freed when they are replaced or the
 * object is destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

//図鑑 (プレハブ Prefabs/PictBook/PictBookMain): 集めたカードの一覧 (先頭ページ) と達成報酬。一覧とアイコンを読み終えると動き出す
public class PictBookManager : EL_Singleton<PictBookManager>
{
	private const int ICON_WIDTH = 5;
	/// <summary>
	/// This cap bounds both the icon request and the icon loop, so texture i always belongs to card
	/// i.
	/// </summary>
	private const int ICON_PAGE_MAX = 25;
	private const float ICON_OFFSET_X = 90.0f;
	private const float ICON_OFFSET_Y = -104.0f;

	private enum STATE
	{
		IDLE,
		LOADING,
		RUN,
	}

	[SerializeField]
	private GameObject m_iconRoot;
	//集めた枚数
	[SerializeField]
	private SysFontText m_collectCountText;
	//達成報酬 (必要枚数と報酬、受け取り済みか)
	[SerializeField]
	private SysFontText m_rewardText;

	private STATE m_state = STATE.IDLE;
	private List<PictBookCardData> m_cardList;
	private List<GameObject> m_iconObj = new List<GameObject>();
	private Texture2D[] m_iconTextures;

	protected override void Initialize()
	{
	}

	public void Init()
	{
		m_state = STATE.LOADING;
		NetworkRequestManager.GetInstance().requestPictBookCardList(OnCardListComplete);
	}

	public bool isRunning()
	{
		return m_state == STATE.RUN;
	}

	private void OnCardListComplete(int result, int collectCount, List<PictBookCardData> cardList, List<PictBookRewardData> rewardList)
	{
		if (result < 0)
		{
			// A failed list request offers a retry, which runs Init again, or else leaves to the
			// card main scene.
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.NETWORK_ERROR_TYPE_RETRY, result, (int _result) => {
				if (_result == DialogManager.RETRY_STATUS_RETRY)
				{
					Init();
				}
				else
				{
					EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.CARD_MAIN);
				}
			});
			return;
		}
		m_cardList = cardList;
		m_collectCountText.Text = collectCount.ToString();
		string rewards = "";
		foreach (PictBookRewardData reward in rewardList)
		{
			// A reward with cardCount 10, mainText "A" and isGetReward true gives "10: A (OK)".
			// The newline goes only between entries, so there is no leading blank line.
			rewards += (rewards.Length > 0 ? "\n" : "") + reward.cardCount + ": " + reward.mainText + (reward.isGetReward ? " (OK)" : "");
		}
		m_rewardText.Text = rewards;

		List<string> paths = new List<string>();
		for (int i = 0; i < cardList.Count && i < ICON_PAGE_MAX; i++)
		{
			paths.Add(Utils.GetCardIconPath(cardList[i].smallImg));
		}
		if (paths.Count > 0)
		{
			NetworkRequestManager.GetInstance().requestImagesByPath(paths.ToArray(), OnIconComplete, 0);
		}
		else
		{
			// With no cards, the textures are null and the loop below makes no icons, but the
			// state still reaches RUN.
			OnIconComplete(0, null);
		}
	}

	//アイコンが取れなかったカードは枠だけ
	private void OnIconComplete(int result, Texture2D[] textures)
	{
		// The previous textures are freed before the new array replaces them, so a retry does not
		// keep the old ones.
		Utils.DestroyTexture(ref m_iconTextures);
		m_iconTextures = textures;
		foreach (GameObject old in m_iconObj)
		{
			Destroy(old);
		}
		m_iconObj.Clear();
		for (int i = 0; i < m_cardList.Count && i < ICON_PAGE_MAX; i++)
		{
			GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/PictBook/PictBookCardIcon"));
			obj.transform.parent = m_iconRoot.transform;
			// Five icons fill each row. For example, i = 7 gives column 2 and row 1, which places
			// it at x 180, y -104.
			obj.transform.localPosition = new Vector3((i % ICON_WIDTH) * ICON_OFFSET_X, (i / ICON_WIDTH) * ICON_OFFSET_Y, -1.0f);
			PictBookCardData card = m_cardList[i];
			// A failed request or a short texture array leaves the icon null, so only the frame is
			// shown.
			Texture2D icon = (result >= 0 && textures != null && i < textures.Length) ? textures[i] : null;
			obj.GetComponent<PictBookCardIcon>().setCard(card.collectID, card.cardId, icon, card.attr, card.race != 0, (Consts.RARITY)card.rarity);
			m_iconObj.Add(obj);
		}
		m_state = STATE.RUN;
	}

	private void OnDestroy()
	{
		Utils.DestroyTexture(ref m_iconTextures);
	}

	private void OnBackButton(EX2D_Button button)
	{
		if (m_state != STATE.RUN)
		{
			return;
		}
		// Disabling the button keeps a second tap from changing the scene twice.
		button.ButtonEnable = false;
		EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.CARD_MAIN);
	}
}
