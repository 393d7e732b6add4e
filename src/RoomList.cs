/*
 * Fills a scrolling list with one item per raid room and handles two taps on each item. One tap
 * passes the room straight to the delegate given to SetHelperListData. The other downloads the
 * card's images and opens a card status view. While images load, the loadingTexture flag makes
 * both taps do nothing. The status view moves the GUI to the overlay camera, and a count of open
 * dialogs hands the camera back while a dialog sits on top. Closing the view restores the camera,
 * frees both textures and, on result 1, passes the room to the same delegate.
 */
using UnityEngine;

public class RoomList : ScrollList {
	public delegate void OnHelperPressedDelegate(RaidRoomListData.RoomListInfo roomListInfo);

	[SerializeField]
	private RaidRoomListItem listItemPrefab;
	[SerializeField]
	private Camera overlayCamera;

	private OnHelperPressedDelegate _pressedDelegate;

	private Texture2D _midTexture;
	private Texture2D _bigTexture;

	private bool loadingTexture;
	private RaidRoomListData.RoomListInfo currentRoomListInfo;
	
	private float currentHelperY;

	private int dialogCount;

	public void SetHelperListData(RaidRoomListData roomListData, OnHelperPressedDelegate pressedDelegate) {
		for(int i = 0 ; i < roomListData.roomList.Count ; ++i) {
			ScrollListItem item = (ScrollListItem)Instantiate(listItemPrefab);
			FixScrollItemPosition(item.gameObject, i);
			SetListItem(item, roomListData.roomList[i]);
			m_scrollObjList.Add(item);
		}

		SetupSwipeRange();

		// The item callbacks read this field only when tapped, so setting it after the items are
		// built still reaches them.
		_pressedDelegate = pressedDelegate;
	}

	private void SetListItem(ScrollListItem item, RaidRoomListData.RoomListInfo data) {
		//	トリガーを渡す
		RaidRoomListItem roomItem = item as RaidRoomListItem;
		if(roomItem != null) {
			roomItem.SetData(data, (RaidRoomListData.RoomListInfo roomData) => {
					if(!loadingTexture) {
						_pressedDelegate.Invoke(roomData);
					}
				}, (RaidRoomListData.RoomListInfo roomData) => {
					if(!loadingTexture) {
						RequestOpenHelperCardStatus(roomData);
					}
				}
			);
		}
	}
	
	//	閉じるアニメーション
	public void CloseScaleAnimation() {
		iTween.ScaleTo(m_scrollListRoot, iTween.Hash("y", 0, "time", 0.15f, "easetype", iTween.EaseType.easeInOutQuad));
		m_scrollBarRoot.gameObject.SetActive(false);
	}

	public void CloseList(float time, int targetUserId, float targetY) {
		targetY -= GetScrolledLength();

		for(int i = 0 ; i < m_scrollObjList.Count ; ++i) {
			RaidRoomListItem item = (RaidRoomListItem)m_scrollObjList[i];
				// Each item slides to local x 600 over the given time; Reposition slides them back
				// to x 0 and shows the scroll bar again.
				iTween.MoveTo(m_scrollObjList[i].gameObject, iTween.Hash("x", 600.0f, "islocal", true, "time", time, "easetype", iTween.EaseType.easeInOutQuad));
		}

		m_scrollBarRoot.gameObject.SetActive(false);
	}

	public void HiddenItem(float time, int targetUserId) {
		Debug.Log("RoomList.HiddenItem");
	}

	public void Reposition(float time, int selectedUserId) {
		for(int i = 0 ; i < m_scrollObjList.Count ; ++i) {
			iTween.MoveTo(m_scrollObjList[i].gameObject, iTween.Hash("x", 0.0f, "islocal", true, "time", time, "easetype", iTween.EaseType.easeInOutQuad));
		}
		m_scrollBarRoot.gameObject.SetActive(true);
	}

	/**
	 * 開いたときのカードステータスを開く
	 * @param roomListInfo
	 */
	private void RequestOpenHelperCardStatus(RaidRoomListData.RoomListInfo roomListInfo) {
		// Index 0 holds the middle image and index 1 the big image, which is the order the
		// callback reads them back in.
		string[] imagePathArray = new string[]{ Cards.GetImagePath(roomListInfo.cardData.middleImg), Cards.GetImagePath(roomListInfo.cardData.bigImg) };

		// Cards of rarity 9 or more use the extra path for the middle image only, and the status
		// view is also flagged as extra for them.
		if(roomListInfo.cardData.rarity >= 9) {
			imagePathArray[0] = Cards.GetExtraImagePath(roomListInfo.cardData.middleImg);
		}

		loadingTexture = true;
		NetworkRequestManager.GetInstance().requestImagesByPath(imagePathArray, (int result, Texture2D[] textureArray) => {
			if(textureArray.Length >= 2) {
				OpenHelperCardStatus(roomListInfo, textureArray[0], textureArray[1]);
			} else {
				// If fewer than two textures come back, 1x1 placeholders keep the status view
				// usable.
				OpenHelperCardStatus(roomListInfo, new Texture2D(1, 1), new Texture2D(1, 1));
			}
			loadingTexture = false;
		});
	}

	private void OpenHelperCardStatus(RaidRoomListData.RoomListInfo roomListInfo, Texture2D midTexture, Texture2D bigTexture) {
		_midTexture = midTexture;
		_bigTexture = bigTexture;

		GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Card/cardstatusview"));
		obj.transform.parent = gameObject.transform;
		// Subtracting a negative z places the view 500 units further along z than the overlay
		// camera, so a camera at z -1000 puts it at -500.
		obj.transform.position = overlayCamera.transform.position - new Vector3(0.0f, 0.0f, -500.0f);
		obj.transform.localScale = Vector3.one;

		//セットアップパラメータ作成
		cardStatusView.SetupInfo param = new cardStatusView.SetupInfo();
		CardData cardData = roomListInfo.cardData;
		param.exp_now = -1;
		param.exp_next = -1;
		param.cost = cardData.cost;
		param.cardNo = 0;
		param.elem = cardData.attr;
		param.evolNum = cardData.evoNow;
		param.evolMax = cardData.evoMax;
		param.name = cardData.name;
		param.card = midTexture;
		param.bigImage = bigTexture;
		param.breedName = cardData.breedName;
		param.awakeSkills = cardData.AwakeSkills;
		param.rarity = cardData.rarity;
		param.isExtra = cardData.rarity >= 9;
		// A missing skill shows the localized none string with an empty detail, and a missing
		// special skill also gets timing 0.
		if (cardData.answerSkillData != null) {
			param.skill_1 = cardData.answerSkillData.name;
			param.skill_1_detail = cardData.answerSkillData.text;
		} else {
			param.skill_1 = GameString.GetString("GACHA_SKILL_NONE");
			param.skill_1_detail = string.Empty;
		}
		if (cardData.spSkillData != null) {
			param.skill_2 = cardData.spSkillData.name;
			param.skill_2_detail = cardData.spSkillData.text;
			param.skill_2_timing = (int)cardData.spSkillData.timing;
		} else {
			param.skill_2 = GameString.GetString("GACHA_SKILL_NONE");
			param.skill_2_detail = string.Empty;
			param.skill_2_timing = 0;
		}
		param.race = cardData.race;

		obj.GetComponent<cardStatusView>().Setup(param,
			delegate(int ret) {
				OnCardStatusViewCloseComplete(ret);
			}, cardStatusView.TYPE.HELPER_SELECT,null);

		EL_Singleton<EX2D_GUIController>.GetInstance().SetGUICamera(overlayCamera);
		// These subscriptions are removed in OnCardStatusViewCloseComplete, and the view's awake
		// info dialog feeds the same two handlers.
		EL_Singleton<DialogManager>.GetInstance().OnOpenDialogEvent += OnOpenDialog;
		EL_Singleton<DialogManager>.GetInstance().OnCloseDialogEvent += OnCloseDialog;
		
		obj.GetComponent<cardStatusView>().SetAwakeInfoDialogDelegate(
			() => { OnOpenDialog(); },
			() => { OnCloseDialog(); }
		);

		currentRoomListInfo = roomListInfo;
	}

	private void OnCardStatusViewCloseComplete(int result) {
		EL_Singleton<EX2D_GUIController>.GetInstance().ResetGUICamera();
		Utils.DestroyTexture(ref _midTexture);
		Utils.DestroyTexture(ref _bigTexture);
		EL_Singleton<DialogManager>.GetInstance().OnOpenDialogEvent -= OnOpenDialog;
		EL_Singleton<DialogManager>.GetInstance().OnCloseDialogEvent -= OnCloseDialog;

		// Only result 1 passes the room on, and only while no image load is in progress.
		if(result == 1) {
			if(currentRoomListInfo != null) {
				if(!loadingTexture) {
					_pressedDelegate.Invoke(currentRoomListInfo);
				}
			}
		}

		currentRoomListInfo = null;
	}
	
	/// <summary>
	/// Each open dialog takes back the GUI camera and raises the count. OnCloseDialog lowers the
	/// count and restores the overlay camera once it reaches zero, clamping at zero so extra closes
	/// cannot drive it negative.
	/// </summary>
	private void OnOpenDialog() {
		EL_Singleton<EX2D_GUIController>.GetInstance().ResetGUICamera();
		++dialogCount;
	}
	
	private void OnCloseDialog() {
		--dialogCount;
		
		if(dialogCount <= 0) {
			dialogCount = 0;
			EL_Singleton<EX2D_GUIController>.GetInstance().SetGUICamera(overlayCamera);
		}
	}
}
