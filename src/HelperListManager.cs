/*
 * Fills a scroll list with one row per helper built from a prefab, sends row presses to a delegate
 * supplied by the caller and card presses to a card-detail view, and slides rows out and back in.
 * SetHelperListData must run first, because it rebuilds m_scrollObjList and stores the delegate,
 * and every later method walks that list. The three-argument CloseList records the chosen row's y
 * in currentHelperY, and Reposition reads it to send that row back, so those two are called in
 * that order. The loadingTexture flag is set while card images download, and it blocks both a
 * second card press and row selection.
 */
using UnityEngine;

//助っ人選択のスクロールリスト: 1行に1人、行を押すと選択、カードを押すとカードの詳細
public class HelperListManager : ScrollList
{
	/// <summary>
	/// Handler supplied by the caller; it receives the HelperData of the pressed row.
	/// </summary>
	public delegate void OnHelperPressedDelegate(HelperData helperData);

	[SerializeField]
	private HelperListItem listItemPrefab;
	[SerializeField]
	private Camera overlayCamera;

	private OnHelperPressedDelegate _pressedDelegate;
	/// <summary>
	/// Textures shown in the open card view; they are held in fields so the close callback can
	/// destroy them by reference.
	/// </summary>
	private Texture2D _midTexture;
	private Texture2D _bigTexture;
	/// <summary>
	/// True from the image request until its callback runs; while it is set, row and card presses
	/// are ignored.
	/// </summary>
	private bool loadingTexture;
	/// <summary>
	/// Local y of the selected row, taken just before CloseList moves it and restored by
	/// Reposition.
	/// </summary>
	private float currentHelperY;

	//行は呼ぶたびに作り直す
	public void SetHelperListData(HelperData[] helpers, OnHelperPressedDelegate pressedDelegate)
	{
		// Old rows are destroyed first, so repeated calls replace the rows instead of stacking
		// them.
		foreach (ScrollListItem old in m_scrollObjList)
		{
			Destroy(old.gameObject);
		}
		m_scrollObjList.Clear();

		for (int i = 0; i < helpers.Length; i++)
		{
			ScrollListItem item = (ScrollListItem)Instantiate(listItemPrefab);
			// The row is placed by its index, so list slot i matches helpers[i].
			FixScrollItemPosition(item.gameObject, i);
			HelperListItem helperItem = item as HelperListItem;
			// A row whose prefab lacks HelperListItem is still listed, but it gets no data or
			// press callbacks.
			if (helperItem != null)
			{
				helperItem.SetData(helpers[i], OnItemPressed, OnCardPressed);
			}
			m_scrollObjList.Add(item);
		}
		// Runs once the list holds every new row.
		SetupSwipeRange();
		_pressedDelegate = pressedDelegate;
	}

	private void OnItemPressed(HelperData helperData)
	{
		// Presses are ignored while card images load, and when no handler was given.
		if (!loadingTexture && _pressedDelegate != null)
		{
			_pressedDelegate(helperData);
		}
	}

	public void CloseList(float time)
	{
		for (int i = 0; i < m_scrollObjList.Count; i++)
		{
			// Rows are only moved to local x=600, not destroyed, so Reposition can bring the same
			// objects back.
			iTween.MoveTo(m_scrollObjList[i].gameObject, iTween.Hash("x", 600.0f, "islocal", true, "time", time, "easetype", iTween.EaseType.easeInOutQuad));
		}
		m_scrollBarRoot.gameObject.SetActive(false);
	}

	//選ばれた助っ人の行だけ targetY へ、他は右へ退場
	public void CloseList(float time, int targetUserId, float targetY)
	{
		// The scrolled length is subtracted before targetY is used as a local y; for example,
		// targetY 100 with 40 scrolled moves the row to local y 60.
		targetY -= GetScrolledLength();
		for (int i = 0; i < m_scrollObjList.Count; i++)
		{
			HelperListItem helperItem = (HelperListItem)m_scrollObjList[i];
			// Rows are matched by userId, so if several rows share targetUserId, each one moves to
			// targetY and currentHelperY keeps the last one's y.
			if (helperItem.GetHelperData().status.userId == targetUserId)
			{
				// Read before the tween starts, so it holds the row's resting y.
				currentHelperY = helperItem.transform.localPosition.y;
				iTween.MoveTo(helperItem.gameObject, iTween.Hash("y", targetY, "islocal", true, "time", time, "easetype", iTween.EaseType.easeInOutQuad));
			}
			else
			{
				iTween.MoveTo(helperItem.gameObject, iTween.Hash("x", 600.0f, "islocal", true, "time", time, "easetype", iTween.EaseType.easeInOutQuad));
			}
		}
		// The scroll bar stays hidden while rows are away; Reposition shows it again.
		m_scrollBarRoot.gameObject.SetActive(false);
	}

	//CloseList の逆: 選ばれた行は元の高さへ、他は x=0 へ戻る
	public void Reposition(float time, int selectedUserId)
	{
		for (int i = 0; i < m_scrollObjList.Count; i++)
		{
			HelperListItem helperItem = (HelperListItem)m_scrollObjList[i];
			if (helperItem.GetHelperData().status.userId == selectedUserId)
			{
				// Only y is tweened, since CloseList moved the selected row only in y.
				iTween.MoveTo(helperItem.gameObject, iTween.Hash("y", currentHelperY, "islocal", true, "time", time, "easetype", iTween.EaseType.easeInOutQuad));
			}
			else
			{
				iTween.MoveTo(helperItem.gameObject, iTween.Hash("x", 0.0f, "islocal", true, "time", time, "easetype", iTween.EaseType.easeInOutQuad));
			}
		}
		m_scrollBarRoot.gameObject.SetActive(true);
	}

	//リーダーカードの中・大画像を取ってからカード詳細を開く
	private void OnCardPressed(HelperData helperData)
	{
		if (loadingTexture)
		{
			return;
		}
		CardData card = helperData.leaderCard;
		// At rarity 9 or above the middle image comes from the extra path, while the big image
		// always uses the normal one; index 0 (middle) and index 1 (big) line up with textures[0]
		// and textures[1] in the callback.
		string[] paths = new string[] { card.rarity >= 9 ? Cards.GetExtraImagePath(card.middleImg) : Cards.GetImagePath(card.middleImg), Cards.GetImagePath(card.bigImg) };
		// Set before the request, so a second press during the download returns early.
		loadingTexture = true;
		NetworkRequestManager.GetInstance().requestImagesByPath(paths, (int result, Texture2D[] textures) => {
			// Cleared before the checks, so presses work again even after a failed request.
			loadingTexture = false;
			// A negative result, no array, or fewer than two textures means no view opens.
			if (result < 0 || textures == null || textures.Length < 2)
			{
				return;
			}
			OpenCardStatus(card, textures[0], textures[1]);
		});
	}

	private void OpenCardStatus(CardData card, Texture2D midTexture, Texture2D bigTexture)
	{
		_midTexture = midTexture;
		_bigTexture = bigTexture;

		GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Card/cardstatusview"));
		obj.transform.parent = gameObject.transform;
		// The view sits 500 units along z from the overlay camera's position.
		obj.transform.position = overlayCamera.transform.position + new Vector3(0.0f, 0.0f, 500.0f);
		obj.transform.localScale = Vector3.one;

		cardStatusView.SetupInfo param = new cardStatusView.SetupInfo();
		// Experience values are set to -1 rather than taken from the card.
		param.exp_now = -1;
		param.exp_next = -1;
		param.cost = card.cost;
		param.elem = card.attr;
		param.evolNum = card.evoNow;
		param.evolMax = card.evoMax;
		param.name = card.name;
		param.card = midTexture;
		param.bigImage = bigTexture;
		param.breedName = card.breedName;
		param.awakeSkills = card.AwakeSkills;
		param.rarity = card.rarity;
		param.isExtra = card.rarity >= 9;
		// With no skill data, the skill gets the localized "none" name, an empty detail, and
		// timing 0.
		param.skill_1 = card.answerSkillData != null ? card.answerSkillData.name : GameString.GetString("GACHA_SKILL_NONE");
		param.skill_1_detail = card.answerSkillData != null ? card.answerSkillData.text : string.Empty;
		param.skill_2 = card.spSkillData != null ? card.spSkillData.name : GameString.GetString("GACHA_SKILL_NONE");
		param.skill_2_detail = card.spSkillData != null ? card.spSkillData.text : string.Empty;
		param.skill_2_timing = card.spSkillData != null ? (int)card.spSkillData.timing : 0;
		param.race = card.race;

		// GUI input goes through the overlay camera while the view is open; the close callback
		// restores it.
		EL_Singleton<EX2D_GUIController>.GetInstance().SetGUICamera(overlayCamera);
		obj.GetComponent<cardStatusView>().Setup(param, delegate(int ret) {
			EL_Singleton<EX2D_GUIController>.GetInstance().ResetGUICamera();
			// The textures are freed through the fields, which this method set to this view's
			// textures.
			Utils.DestroyTexture(ref _midTexture);
			Utils.DestroyTexture(ref _bigTexture);
		}, cardStatusView.TYPE.HELPER_SELECT, null);
	}
}
