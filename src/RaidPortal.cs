/*
 * Builds and drives the raid entry screen. Open creates one quest button per quest, stacked
 * downward, and sends the first quest to the background so it can build its model. The start and
 * back handlers slide the quest list, rule button and back button in or out, and tell the
 * background camera to approach or leave the castle. Choosing a quest opens the level panel.
 * Confirming it stores the quest and deck in RaidSceneManager and starts a server raid check,
 * whose result codes lead to error dialogs, crystal recovery, retries or the room-list scene.
 * selectedQuestData and selectedDeckNo are shared by these callbacks and every retry.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// レイド開始画面。
/// </summary>
public class RaidPortal : MonoBehaviour
{
	/// <summary>
	/// Level panel whose RaidLevel component supplies the chosen deck number; it stays hidden
	/// except between SelectedQuestData and its close callback.
	/// </summary>
	[SerializeField] private GameObject raidLevel;
	[SerializeField] private GameObject raidLevelBG;
	[SerializeField] private GameObject raidLevelButton;
	[SerializeField] private GameObject m_raidQuestList;
	[SerializeField] private RaidPortalBack m_portalBack;
	[SerializeField] private GameObject m_startButton;
	[SerializeField] private GameObject m_ruleButton;
	[SerializeField] private GameObject m_chara;
	[SerializeField] private GameObject m_charaWordDialog;
	[SerializeField] private GameObject m_questListPageBackButton;

	private RaidPortalData raidPortalData;
	/// <summary>
	/// Buttons created by Open, in quest-list order; the quest-list animations position and stagger
	/// them by this index.
	/// </summary>
	private List<GameObject> m_levelButtons = new List<GameObject>();
	/// <summary>
	/// Set by SelectedQuestData and read for raidDif by every later raid-check, crystal retry and
	/// room-list request, so it must be set before any of them run.
	/// </summary>
	private QuestData selectedQuestData;
	private int selectedDeckNo;
	/// <summary>
	/// Cleared when the screen opens and again when a raid-check response arrives.
	/// </summary>
	private bool isCheckingQuest = false;

	const int ERROR_MP = -1;
	const int ERROR_DECK_COST = -2;
	/// <summary>
	/// Result code that OnUsingCrystalComplete treats as a crystal shortage; it has the same value
	/// as ERROR_MP but is compared against a different response.
	/// </summary>
	private const int ERROR_SHORTAGE_CRYSTAL = -1;
	/// <summary>
	/// Vertical spacing between quest buttons; the third button (i = 2) is placed at y = -68 + 92 *
	/// -2 = -252.
	/// </summary>
	const int LEVEL_BUTTON_HEIGH = 92;

	/// <summary>
	/// 画面開始時呼ばれる関数。
	/// </summary>
	void Start()
	{
		// The level panel and its backdrop stay hidden until a quest is selected.
		this.raidLevel.SetActive(false);
		this.raidLevelBG.SetActive(false);
	}

	/// <summary>
	/// 画面を開く。
	/// </summary>
	/// <param name="data">レイド画面データ。</param>
	public void Open(RaidPortalData data)
	{
		raidPortalData = data;
		isCheckingQuest = false;

		// クエストボタンを生成
		QuestData selectedData = null;
		// An empty quest list creates no buttons and leaves selectedData null, which sends the
		// background to its default model.
		for (var i = 0; i < data.questList.Count; i++) {
			var o = UnityEngine.Object.Instantiate(this.raidLevelButton) as GameObject;
			// Setting the parent keeps the world transform, so the local position, scale and
			// rotation are reset afterwards to lay the button out in the list's own space.
			o.transform.parent = this.m_raidQuestList.transform;
			// The x of -400 matches the off-screen start that SetActiveQuestList applies before
			// the buttons slide in.
			o.transform.localPosition = new Vector3(-400, -68 + LEVEL_BUTTON_HEIGH * -i, -50);
			o.transform.localScale = Vector3.one;
			o.transform.localRotation = Quaternion.identity;
			o.GetComponent<RaidLevelButton>().SetData(data.questList[i], this);
			// Only the first quest is kept, so the background shows the first quest's field.
			if (selectedData == null) {
				selectedData = data.questList[i];
			}
			this.m_levelButtons.Add(o);
		}

		// レイド選択画面のボタンのdefault表示
		SetActiveRuleButton(true);

		//basckModelの表示
		if (selectedData != null) {
			// InitModel may first download the quest's textures and builds the model only when
			// they are available.
			m_portalBack.InitModel(selectedData);
		} else {
			m_portalBack.SetupDefaultModel();
		}
	}

	/// <summary>
	/// 規定ボタンの表示
	/// </summary>
	/// <param name="active">Active.</param>
	void SetActiveRuleButton(bool active)
	{
		// When showing, the button is activated before it moves so the slide is visible; when
		// hiding, it is deactivated only in the completion callback so the slide-out can play
		// first.
		if (active == true)
		{
			m_ruleButton.SetActive(active);
			iTween.MoveTo(m_ruleButton, iTween.Hash("x", 200,"islocal", true, "time", 0.2f, "easetype", iTween.EaseType.easeOutQuad));
		}
		else
		{
			// iTween calls OnCloseRuleButtonFinish by name on this object, so renaming that method
			// silently stops the button from being deactivated.
			iTween.MoveTo(m_ruleButton, iTween.Hash("x",366,"islocal", true, "time", 0.2f, "easetype", iTween.EaseType.easeOutQuad, "oncomplete", "OnCloseRuleButtonFinish", "oncompletetarget", this.gameObject));
		}
	}


	/// <summary>
	/// 規定ボタン非表示
	/// </summary>
	void OnCloseRuleButtonFinish()
	{
		m_ruleButton.SetActive(false);
	}


	/// <summary>
	/// 戻るボタンの表示デフォルト
	/// </summary>
	/// <param name="active">Active.</param>
	void SetActiveBackButton(bool active)
	{
		if (active == true)
		{
			// Same show/hide pattern as the rule button: activate before the slide-in, deactivate
			// in OnCloseQuestListPageBackButtonFinish after the slide-out.
			m_questListPageBackButton.SetActive(active);
			iTween.MoveTo(m_questListPageBackButton, iTween.Hash("x",-180,"islocal", true,"time", 0.2f,"easetype",iTween.EaseType.easeOutQuad));
		}
		else
		{
			iTween.MoveTo(m_questListPageBackButton, iTween.Hash("x",-400 ,"islocal", true, "time", 0.2f, "easetype", iTween.EaseType.easeOutQuad, "oncomplete", "OnCloseQuestListPageBackButtonFinish", "oncompletetarget", this.gameObject));
		}
	}


	/// <summary>
	/// 戻るボタン非表示
	/// </summary>
	void OnCloseQuestListPageBackButtonFinish()
	{
		m_questListPageBackButton.SetActive(false);
	}

	/// <summary>
	/// クエストリストの表示切り替え
	/// </summary>
	/// <param name="active">Active.</param>
	private void SetActiveQuestList(bool active)
	{
		if (active == true)
		{
			this.m_raidQuestList.SetActive(active);

			//クエストボタンを画面外から動かす初期値
			for (int ii = this.m_levelButtons.Count, ij = 0; ij < ii; ij++)
			{
				// Every button is pushed back to x = -400 on each open, so they slide in again
				// every time the list appears.
				Vector3 pp = this.m_levelButtons[ij].transform.localPosition;
				pp.x = -400;
				this.m_levelButtons[ij].transform.localPosition = pp;
			}

			//クエストボタンListを大きくする処理
			this.m_raidQuestList.transform.localScale = new Vector3(1f, 0f, 1f);
			iTween.ScaleTo(this.m_raidQuestList, iTween.Hash("y", 1.0f, "time", 0.2f, "delay", 0.4f, "easetype", iTween.EaseType.easeInOutQuad, "oncomplete", "OnOpenQuestListFinish", "oncompletetarget", this.gameObject));

			//キャラクターをスライドさせる
			iTween.MoveTo(this.m_chara, iTween.Hash("x", 150, "y", -140, "islocal", true, "time", 0.2f, "easetype", iTween.EaseType.easeOutQuad));

			//キャラクターの吹き出し非表示
			iTween.ScaleTo(this.m_charaWordDialog, iTween.Hash("y", 0, "time", 0.2f));
		}
		else
		{
			//クエストボタンListを小さくする処理
			this.m_raidQuestList.transform.localScale = new Vector3(1f, 1f, 1f);
			// Scale is forced to full first so the shrink always starts from a fully open list.
			iTween.ScaleTo(this.m_raidQuestList, iTween.Hash("y", 0f, "time", 0.2f, "easetype", iTween.EaseType.easeInOutQuad, "oncomplete", "OnCloseQuestListFinish", "oncompletetarget", this.gameObject));

			//キャラクターをスライドさせる
			iTween.MoveTo(this.m_chara, iTween.Hash("x", 0, "y", -73, "islocal", true, "time", 0.2f, "delay",0.3f, "easetype", iTween.EaseType.easeOutQuad));

			//キャラクターの吹き出し表示
			iTween.ScaleTo(this.m_charaWordDialog, iTween.Hash("y", 1, "time", 0.2f,"delay",0.5f));
		}
	}

	/// <summary>
	/// クエストリストを開き終わった時の処理
	/// </summary>
	private void OnOpenQuestListFinish()
	{
		for (int ii = this.m_levelButtons.Count, ij = 0; ij < ii; ij++)
		{
			// Each button waits 0.1 s longer than the one before; for example the third button (ij
			// = 2) starts after 0.2 s.
			iTween.MoveTo(this.m_levelButtons[ij], iTween.Hash("x", 0f, "islocal", true, "time", 0.2f, "delay", ij * 0.1f, "easetype", iTween.EaseType.easeOutQuad));
		}
	}

	/// <summary>
	/// クエストリストを閉じ終わった時の処理
	/// </summary>
	private void OnCloseQuestListFinish()
	{
		this.m_raidQuestList.SetActive(false);
		// The start button comes back only after the list has fully closed, not when the back
		// handler runs.
		this.m_startButton.SetActive(true);
	}

	/// <summary>
	/// レイド詳細画面から戻ったときのcallback
	/// </summary>
	/// <param name="pressedYes">レイド詳細画面から戻る時に押されたボタンが「はい」かどうか</param>
	private void OnFinishLevel(bool pressedYes)
	{
		Debug.Log("OnFinishLevel");
		// On yes, the quest and deck are stored in RaidSceneManager before the check is sent, and
		// the deck number is read from RaidLevel while the panel is still active.
		if (pressedYes)
		{
			EL_Singleton<RaidSceneManager>.GetInstance().setSelectedQuestData(this.selectedQuestData);
			this.selectedDeckNo = this.raidLevel.GetComponent<RaidLevel>().getDeckNo();
			EL_Singleton<RaidSceneManager>.GetInstance().setDeckNo (this.selectedDeckNo);
			NetworkRequestManager.GetInstance().RequestRaidChecker(new Action<int, UserStatusData>(this.OnRequestRaidChecker), this.selectedQuestData.raidDif, this.selectedDeckNo);
		}
		// The panel and its backdrop close whether or not yes was pressed.
		this.raidLevel.SetActive(false);
		this.raidLevelBG.SetActive(false);
	}

	/// <summary>
	/// ルームリスト次の画面に行くレスポンス
	/// </summary>
	/// <param name="result"></param>
	/// <param name="raidRoomListData"></param>
	private void OnRaidRoomList(int result, RaidRoomListData raidRoomListData)
	{
		// The room list is stored in RaidSceneManager before the scene change so the room-list
		// scene can read it.
		EL_Singleton<RaidSceneManager>.GetInstance().setRaidRoomListData(raidRoomListData);
		EL_Singleton<RaidSceneManager>.GetInstance().ChangeScene(RaidSceneManager.SCENE.ROOM_LIST, false);
	}

	/// <summary>
	/// ルールボタンを押した時の挙動
	/// </summary>
	/// <param name="button"></param>
	private void OnPressedEventRules(EX2D_Button button)
	{
		UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Notification"));
		// The rules address is HOST followed by the portal data's ruleUrl; the notification prefab
		// is instantiated before NotificationManager is called, the same order the dialogs here
		// use with DialogManager.
		EL_Singleton<NotificationManager>.GetInstance().Open(AbstractNetworkAction.HOST + this.raidPortalData.ruleUrl, GameString.GetString("NOTIFY_NEWS"));
	}

	/// <summary>
	/// 选择对应boss
	/// </summary>
	/// <param name="data"></param>
	public void SelectedQuestData(QuestData data)
	{
		Debug.Log("SelectedQuestData");
		// Records the quest for all later requests and opens the level panel with OnFinishLevel as
		// its close callback.
		this.selectedQuestData = data;
		this.raidLevel.SetActive(true);
		this.raidLevelBG.SetActive(true);
		this.raidLevel.GetComponent<RaidLevel>().Open(new RaidLevel.OnCloseCompleteDelegate(this.OnFinishLevel), data);
	}

	/// <summary>
	/// RaidCheck レスポン
	/// </summary>
	/// <param name="result"></param>
	/// <param name="status"></param>
	private void OnRequestRaidChecker(int result, UserStatusData status)
	{
		isCheckingQuest = false;

		// Result routing: -2 is a deck-cost error, -1 is a shortage handled by the
		// crystal-recovery dialog, any other negative value is a network error with a retry, and
		// zero or above moves on to the room list.
		if (result == -2)
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Cancel);

			UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(2, null, GameString.GetString("STAGE_ERROR_DECK_COST"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int _result)
			{
				// Only a dialog result of 1 leaves for the card screen; any other result stays on
				// the portal.
				if (_result == 1)
				{
					EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.CARD_MAIN);
				}
			});
		}
		else if (result == -1)
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Cancel);

			UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			// The message is formatted with the player's current crystal count.
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(2, null, string.Format(GameString.GetString("STAGE_ERROR_MP"), EL_Singleton<PlayersStatus>.GetInstance().Crystal));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int _result){
				OnStaminaDialogComplete(_result);
			});
		}
		else if ( result < 0 )
		{
			Debug.LogError("Fatal error:"+result);
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(2, result, delegate(int _result)
			{
				if ( _result == 1 )
				{
					// The retry reuses the stored quest difficulty and deck number.
					NetworkRequestManager.GetInstance().RequestRaidChecker(new Action<int, UserStatusData>(this.OnRequestRaidChecker), this.selectedQuestData.raidDif, this.selectedDeckNo);
				}
			} );
		}
		else
		{
			// A passing check requests the room list for the selected difficulty; OnRaidRoomList
			// then changes the scene.
			NetworkRequestManager.GetInstance().RequestRaidGetRoomList(new Action<int, RaidRoomListData>(this.OnRaidRoomList), this.selectedQuestData.raidDif);
		}
	}

	/// <summary>
	/// スタミナチェック
	/// </summary>
	/// <param name="result"></param>
	private void OnStaminaDialogComplete(int result)
	{
		// Only a dialog result of 1 spends crystals; the reply is handled by
		// OnUsingCrystalComplete.
		if (result == 1)
		{
			NetworkRequestManager.GetInstance().requestUsingCrystal(3,OnUsingCrystalComplete);
		}
	}

	/// <summary>
	/// クリスタルレスポン
	/// </summary>
	/// <param name="result"></param>
	/// <param name="userStatusData"></param>
	private void OnUsingCrystalComplete(int result,UserStatusData userStatusData)
	{
		// A shortage offers the shop instead of retrying.
		if (result == ERROR_SHORTAGE_CRYSTAL)
		{
			UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(2,null,GameString.GetString("STAGE_NO_CRYSTAL"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int _result){
				OnShopDialogComplete(_result);
			});
		}
		else if ( result < 0 )
		{
			Debug.LogError("Fatal error:"+result);
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(2, result, delegate(int _result)
			{
				if ( _result == 1 )
				{
					// Retries the same crystal request with the same argument and the same
					// callback.
					NetworkRequestManager.GetInstance().requestUsingCrystal(3,OnUsingCrystalComplete);
				}
			} );
		}
		else
		{
			// The new status is applied before the dialog opens; closing the dialog reruns the
			// raid check with the same quest and deck, so a successful recovery carries on to the
			// room list.
			EL_Singleton<PlayersStatus>.GetInstance().SetUserStatusData(userStatusData, true);
			UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(1,null,GameString.GetString("STAGE_HEAL_MP"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int _result){
				NetworkRequestManager.GetInstance().RequestRaidChecker(new Action<int, UserStatusData>(this.OnRequestRaidChecker), this.selectedQuestData.raidDif, this.selectedDeckNo);
			});
			
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Recovery);
		}
	}

	/// <summary>
	/// ショップへ
	/// </summary>
	/// <param name="result"></param>
	private void OnShopDialogComplete(int result)
	{
		if ( result==1 )
		{
			// BaseShopに遷移
			var shopListWindow  = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Shop/ShopList")) as GameObject;
			// The shop window is parented under GuiManager at z = -450 and gets OnShopClosed as
			// its close callback, which does nothing, so after the shop the player stays on the
			// portal.
			shopListWindow.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
			shopListWindow.transform.localPosition = new Vector3( 0.0f, 0.0f, -450 );
			EL_Singleton<ShopManager>.GetInstance().Init( () => {
				OnShopClosed();
			});
		}
	}

	/// <summary>
	/// ショップを閉じた時の処理
	/// </summary>
	private void OnShopClosed() {
	}

	/// <summary>
	/// 開始ボタンを押した時の挙動
	/// </summary>
	private void OnStartButton()
	{
		//遷移
		SetActiveQuestList(true);

		//戻るボタン表示
		SetActiveBackButton(true);

		// 规则按钮隐藏
		this.SetActiveRuleButton(false);

		// カメラを城に近づける
		this.m_portalBack.MoveToCastle(true);

		//開始ボタンを押したタイミングで開始ボタン消す
		this.m_startButton.SetActive(false);
	}

	
	/// <summary>
	/// EX2Button戻る
	/// </summary>
	private void OnBackButton()
	{
		//遷移の戻り
		SetActiveQuestList(false);

		//戻るボタン非表示
		SetActiveBackButton(false);

		//ルールボタン表示
		SetActiveRuleButton(true);

		// カメラを城から遠ざける
		this.m_portalBack.MoveToCastle(false);
}
}
