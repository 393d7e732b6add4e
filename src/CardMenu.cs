/*
 * Drives the card management menu by greying out and disabling buttons according to tutorial
 * progress, showing owned/maximum card counts with a red blink when over capacity, and placing
 * tutorial finger guides. Each transition button is guarded by IsButtonPress so only one press is
 * handled; it fades out, calls CardManager.MenuAction, then a 0.2 second coroutine stores the
 * chosen mode and forces the user card data request. The card limit up button runs a chain of
 * dialogs and a crystal-consumption request whose callbacks refresh the count and clear
 * IsButtonPress. Update re-runs the lock check, the tutorial finger check and the scene-change
 * lock every frame.
 */
using UnityEngine;
using System.Collections;

//カード管理画面 メニュー
public class CardMenu : MonoBehaviour
{
	// インデックス
	private int  index;

	//ボタン情報
	public exSprite CMB_CardDeck;
	public exSprite CMB_CardMix;
	public exSprite CMB_CardEvol;
	public exSprite CMB_CardSell;
	public exSprite CMB_PictBook;
	public exSprite CMB_CardLimitUp;

	public GameObject CMB_CardDeck_POS;
	public GameObject CMB_CardMix_POS;
	public GameObject CMB_CardEvol_POS;
	public GameObject CMB_CardSell_POS;
	public GameObject CMB_CardLimitUp_POS;

	//テキスト
	public exSpriteFont  exCardCountText;

	/// <summary>
	/// Screen mode chosen by the last transition button, read by OnButtonPressTimer once its wait
	/// ends.
	/// </summary>
	private int modedump;
	/// <summary>
	/// Set by any accepted button press so that further presses are ignored; only the card limit up
	/// dialog and request paths clear it again.
	/// </summary>
	private bool IsButtonPress = false;

	//ボタンロック
	private bool ButtonRock = false;

	/**********
	 * 初期化
	 **********/
	void Start () 
	{
		//カード管理画面Button制御
		ChangeButtonRock();

		//カードの保有数の表示
		SetCardCount();

		//チュートリアル
		CardTutorial_FingerOn();
	}

	//チュートリアル
	private void CardTutorial_FingerOn()
	{
		//デッキ演出
		if(EL_Singleton<CardTutorial>.GetInstance().IsTutorialDeck() && 
		   EL_Singleton<PlayersStatus>.GetInstance().GetCardTutorialStatus_Deck()      == 1 &&
		   EL_Singleton<PlayersStatus>.GetInstance().GetCardTutorialStatus_PowerUp()   != 1 &&
		   EL_Singleton<CardTutorial>.GetInstance().getIsFingerEnable() == false ) 
		{
			// Runs only while the deck tutorial is active, its deck step is 1, the power-up step
			// is not yet 1, and no finger is currently enabled; because Update calls this every
			// frame, the last check skips the call whenever a finger is already enabled.
			Debug.Log(" ============== CardTutorial_FingerOn  1  ============== ");

			// The same vector is passed twice, placed at the deck button's x and y with z fixed at
			// -360.
			Vector3 vec1 = new Vector3(CMB_CardDeck_POS.transform.position.x, CMB_CardDeck_POS.transform.position.y, -360f);

			EL_Singleton<CardTutorial>.GetInstance().CardTutorialFingerInit(vec1, vec1);
		}

		//強化演出
		if(EL_Singleton<CardTutorial>.GetInstance().IsTutorialPowerUp() && 
		   EL_Singleton<PlayersStatus>.GetInstance().GetCardTutorialStatus_PowerUp()   == 1 &&
		   EL_Singleton<PlayersStatus>.GetInstance().GetCardTutorialStatus_Sell()      != 1 &&
		   EL_Singleton<CardTutorial>.GetInstance().getIsFingerEnable() == false ) 
		{
			// Second guide, for the enhancement button: the power-up step must be 1 and the sell
			// step not yet 1.
			Debug.Log(" ============== CardTutorial_FingerOn  2  ============== ");
			
			Vector3 vec2 = new Vector3(CMB_CardMix_POS.transform.position.x, CMB_CardMix_POS.transform.position.y, -360f);
			
			EL_Singleton<CardTutorial>.GetInstance().CardTutorialFingerInit(vec2, vec2);
		}
	}

	//限界所持数計算
	private int GetCardCountLimitter()
	{
		PlayersStatus playerStatus = EL_Singleton<PlayersStatus>.GetInstance();
		// Limit taken from PlayersStatus.UserCardLimitNum, compared with the current maximum in
		// IsCardLimitUpOK_CardCountCheck.
		return playerStatus.UserCardLimitNum;
	}

	//今の所持数計算
	private int GetNowCardCount()
	{
		PlayersStatus playerStatus = EL_Singleton<PlayersStatus>.GetInstance();
		return playerStatus.UserNowCard;
	}

	//最大所持数計算
	private int GetMaxCardCount()
	{
		PlayersStatus playerStatus = EL_Singleton<PlayersStatus>.GetInstance();
		return playerStatus.UserMaxCard;
	}

	//クリスタルの数
	private int GetCrystalCount()
	{
		PlayersStatus playerStatus = EL_Singleton<PlayersStatus>.GetInstance();
		return playerStatus.Crystal;
	}

	private bool IsCardLimitOver()
	{
		// Strictly greater: 101 owned with a maximum of 100 counts as over, while 100/100 does
		// not.
		if (GetNowCardCount() > GetMaxCardCount())
		{
			return true;
		}

		return false;
	}

	void Update()
	{
		// ChangeButtonRock still runs on the first frame because ButtonRock only becomes true just
		// after it; from then on greying is not re-evaluated, while the finger and scene-change
		// checks keep running each frame.
		ChangeButtonRock();

		ButtonRock = true;

		CardTutorial_FingerOn();

		tutorialRock();
	}

	///////////////////////////////////////
	//カード管理画面 Button制御
	///////////////////////////////////////
	private void ChangeButtonRock()
	{
		//ボタン制御
		if(ButtonRock == false)
		{
			//カードチュートリアルがOpenしていない場合は、管理MENUINボタンをグレーに設定
			if (IsDeckOpen() == false)
			{
                // This method only greys out and disables; it never re-colors or re-enables a
                // button whose condition later turns true.
                Debug.Log("IsDeckOpen false");

				//グレーに設定
				CMB_CardDeck.GetComponent<exSprite>().color = Color.gray;
				CMB_CardDeck.GetComponent<exSprite>().Commit();
				CMB_CardDeck.GetComponent<EX2D_Button>().ButtonEnable = false;
			}
			
			//カードチュートリアルがOpenしていない場合は、管理MENU強化ボタンをグレーに設定
			if (IsMixOpen() == false)
			{
                Debug.Log("IsMixOpen false");

				//グレーに設定
				CMB_CardMix.GetComponent<exSprite>().color = Color.gray;
				CMB_CardMix.GetComponent<exSprite>().Commit();
				CMB_CardMix.GetComponent<EX2D_Button>().ButtonEnable = false;
			}
			
			//カードチュートリアルがOpenしていない場合は、管理MENU進化ボタンをグレーに設定
			if (IsEvolOpen() == false)
			{
                Debug.Log("IsEvolOpen false");

				//グレーに設定
				CMB_CardEvol.GetComponent<exSprite>().color = Color.gray;
				CMB_CardEvol.GetComponent<exSprite>().Commit();
				CMB_CardEvol.GetComponent<EX2D_Button>().ButtonEnable = false;
			}
			
			//カードチュートリアルがOpenしていない場合は、管理MENU図鑑ボタンをグレーに設定
			if (IsPictBookOpen() == false)
			{
				//グレーに設定
				CMB_PictBook.GetComponent<exSprite>().color = Color.gray;
				CMB_PictBook.GetComponent<exSprite>().Commit();
				CMB_PictBook.GetComponent<EX2D_Button>().ButtonEnable = false;
			}
			
			//カードチュートリアルがOpenしていない場合は、管理MENU販売ボタンをグレーに設定
			if (IsSellOpen() == false)
			{
                // The card limit up button follows the sell button's condition, matching the
                // IsSellOpen check in its press handler.
                Debug.Log("IsSellOpen false");

				//グレーに設定
				CMB_CardSell.GetComponent<exSprite>().color = Color.gray;
				CMB_CardSell.GetComponent<exSprite>().Commit();
				CMB_CardSell.GetComponent<EX2D_Button>().ButtonEnable = false;

				//グレーに設定
				CMB_CardLimitUp.GetComponent<exSprite>().color = Color.gray;
				CMB_CardLimitUp.GetComponent<exSprite>().Commit();
				CMB_CardLimitUp.GetComponent<EX2D_Button>().ButtonEnable = false;
			}
		}
	}

	////////////////////////////////////////////
	//シーン遷移中はボタン制御
	////////////////////////////////////////////
	private void tutorialRock()
	{
		// While CardTutorial reports a scene change, all six buttons are disabled each frame;
		// nothing in this class re-enables them.
		if(EL_Singleton<CardTutorial>.GetInstance().IsChangeScene)
		{
			CMB_CardDeck.GetComponent<EX2D_Button>().ButtonEnable = false;
			CMB_CardMix.GetComponent<EX2D_Button>().ButtonEnable = false;
			CMB_CardEvol.GetComponent<EX2D_Button>().ButtonEnable = false;
			CMB_CardSell.GetComponent<EX2D_Button>().ButtonEnable = false;
			CMB_CardLimitUp.GetComponent<EX2D_Button>().ButtonEnable = false;
			CMB_PictBook.GetComponent<EX2D_Button>().ButtonEnable = false;
		}
	}

	/**********
	 * デッキボタン制御
	 **********/
	private bool IsDeckOpen()
	{
		// Open when the simple card tutorial is flagged as cleared; otherwise the tutorial ID is
		// compared as an int, so any step at or after CARD_MENU_VIEW_IN counts as reached.
		bool IsOpen = false;

		//カードチュートリアルでクリアしている場合
		if (EL_Singleton<PlayersStatus>.GetInstance().IsSimpleCardTutorial == true)
		{
			IsOpen = true;
		}
		else
		{
			//チュートリアル状態を取得
			ALO.TUTORIALID tutorialId = (ALO.TUTORIALID)EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId();
			
			//カードチュートリアル(INボタンチュートリアル)
			if ((int)tutorialId >= (int)ALO.TUTORIALID.CARD_MENU_VIEW_IN)
			{
				IsOpen = true;
			}
		}

		return IsOpen;
	}

	/**********
	 * 強化ボタン制御
	 **********/
	private bool IsMixOpen()
	{
		// Same pattern as IsDeckOpen, with the inclusive threshold at CARD_MENU_VIEW_POWERUP_BTN.
		bool IsOpen = false;

		//カードチュートリアルでクリアしている場合
		if (EL_Singleton<PlayersStatus>.GetInstance().IsSimpleCardTutorial == true)
		{
			IsOpen = true;
		}
		else
		{
			//チュートリアル状態を取得
			ALO.TUTORIALID tutorialId = (ALO.TUTORIALID)EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId();
			
			//カードチュートリアル(強化ボタンチュートリアル)
			if ((int)tutorialId >= (int)ALO.TUTORIALID.CARD_MENU_VIEW_POWERUP_BTN)
			{
				IsOpen = true;
			}
		}

		return IsOpen;
	}

	/**********
	 * 進化ボタン制御
	 **********/
	private bool IsEvolOpen()
	{
		// Unlike deck, mix and sell, this ignores IsSimpleCardTutorial and needs the tutorial ID
		// to be strictly past CARD_MENU_VIEW_POWERUP_REPOT_2; IsPictBookOpen uses the identical
		// test.
		bool IsOpen = false;
		
		//強化チュートリアル終了後に開放
		if ((int)EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId() > (int)ALO.TUTORIALID.CARD_MENU_VIEW_POWERUP_REPOT_2)
		{
			IsOpen = true;
		}

		return IsOpen;
	}

	/**********
	 * BOOKボタン制御
	 **********/
	private bool IsPictBookOpen()
	{
		bool IsOpen = false;
		
		//強化チュートリアル終了後に開放
		if ((int)EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId() > (int)ALO.TUTORIALID.CARD_MENU_VIEW_POWERUP_REPOT_2)
		{
			IsOpen = true;
		}
		
		return IsOpen;
	}

	/**********
	 * 販売ボタン制御
	 **********/
	private bool IsSellOpen()
	{
		// The threshold CARD_MENU_VIEW_POWERUP_RESULT_BACKBTN is inclusive; this check also gates
		// the card limit up button.
		bool IsOpen = false;

		//カードチュートリアルでクリアしている場合
		if (EL_Singleton<PlayersStatus>.GetInstance().IsSimpleCardTutorial == true)
		{
			IsOpen = true;
		}
		else
		{
			//チュートリアル状態を取得
			ALO.TUTORIALID tutorialId = (ALO.TUTORIALID)EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId();

			//カードチュートリアル(強化結果戻るボタン以降)
			if ((int)tutorialId >= (int)ALO.TUTORIALID.CARD_MENU_VIEW_POWERUP_RESULT_BACKBTN)
			{
				IsOpen = true;
			}

		}

		return IsOpen;
	}

	//ボタン処理実行遅延処理コルーチン
	private System.Collections.IEnumerator OnButtonPressTimer()
	{
		//0.2秒待機
		yield return new WaitForSeconds(0.20f);


		//情報設定
		EL_Singleton<CardManager>.GetInstance().SetMenuModeDump(modedump);
		// Both setters receive the modedump stored at press time; the user card request that
		// follows passes true to force it through.
		EL_Singleton<CardManager>.GetInstance().SetLoadMode(modedump);

		//API通信(強制で通す)
		EL_Singleton<CardManager>.GetInstance().CardManagerNetworkRequest_UserCardData(true);
	}

	/**********
	 * デッキボタン
	 **********/
	void OnCardMenuButton_CardDeck(EX2D_Button button)
	{
		Debug.Log("|--OnCardMenuButton_CardDeck--|");

		// Ignored unless the deck is unlocked and no other press is in progress; nothing in the
		// transition path clears IsButtonPress again.
		if(IsDeckOpen() == true && IsButtonPress == false)
		{
			//ボタン処理開始
			IsButtonPress = true;

			//フェードアウト
			EL_Singleton<FaderManager>.GetInstance().FadeOut_Master();
		
			// Set before MenuAction and read by the coroutine only after its 0.2 second wait.
			modedump = (int)CARD_MANAGER.SORTIE.DECK;

			//遷移処理
			EL_Singleton<CardManager>.GetInstance().MenuAction();

			//ボタン制御用タイマーコルーチン開始
			StopCoroutine("OnButtonPressTimer");
			// Stopping by name first keeps at most one timer from this component running.
			StartCoroutine("OnButtonPressTimer");
		}
	}

	/**********
	 * 強化ボタン
	 **********/
	void OnCardMenuButton_CardMix(EX2D_Button button)
	{
		Debug.Log("|--OnCardMenuButton_CardMix--|");

		if(IsMixOpen() == true && IsButtonPress == false)
		{
			//ボタン処理開始
			IsButtonPress = true;

			//カードチュートリアル
			if(EL_Singleton<CardTutorial>.GetInstance().getTutorialStatus() == (int)ALO.TUTORIALID.CARD_MENU_VIEW_POWERUP_BTN)
			{
				// Switches CardTutorial into power-up mode only when its current status is the
				// enhancement-button step.
				EL_Singleton<CardTutorial>.GetInstance().setCardTutorialMode((int)CARD_MANAGER.CARD_TUTORIAL_MODE.TUTORIAL_MODE_POWERUP);
			}

			//ベース解除
			EL_Singleton<CardManager>.GetInstance().MixBaseClear();
			// Base and material slots are emptied before the enhancement screen opens, so it
			// starts with no cards set; the evolution handler does the same for its slots.
			EL_Singleton<CardManager>.GetInstance().MixSubClear();

			//フェードアウト
			EL_Singleton<FaderManager>.GetInstance().FadeOut_Master();

			modedump = (int)CARD_MANAGER.SORTIE.MIX;
		
			//遷移処理
			EL_Singleton<CardManager>.GetInstance().MenuAction();

			//ボタン制御用タイマーコルーチン開始
			StopCoroutine("OnButtonPressTimer");
			StartCoroutine("OnButtonPressTimer");
		}
	}

	/**********
	 * 進化ボタン
	 **********/
	void OnCardMenuButton_CardEvol(EX2D_Button button)
	{
		Debug.Log("|--OnCardMenuButton_CardEvol--|");

		if(IsEvolOpen() == true && IsButtonPress == false)
		{
			//ボタン処理開始
			IsButtonPress = true;

			//進化スロット解除
			EL_Singleton<CardManager>.GetInstance().EvolBaseClear();
			EL_Singleton<CardManager>.GetInstance().EvolSubClear();

			//フェードアウト
			EL_Singleton<FaderManager>.GetInstance().FadeOut_Master();

			modedump = (int)CARD_MANAGER.SORTIE.EVOL;

			//遷移処理
			EL_Singleton<CardManager>.GetInstance().MenuAction();

			//ボタン制御用タイマーコルーチン開始
			StopCoroutine("OnButtonPressTimer");
			StartCoroutine("OnButtonPressTimer");
		}
	}

	/**********
	 * 販売ボタン
	 **********/
	void OnCardMenuButton_CardSell(EX2D_Button button)
	{
		Debug.Log("|--OnCardMenuButton_CardSell--|");

		if(IsSellOpen() == true && IsButtonPress == false)
		{
			//ボタン処理開始
			IsButtonPress = true;

			//フェードアウト
			EL_Singleton<FaderManager>.GetInstance().FadeOut_Master();

			modedump = (int)CARD_MANAGER.SORTIE.SELL;

			//遷移処理
			EL_Singleton<CardManager>.GetInstance().MenuAction();

			//ボタン制御用タイマーコルーチン開始
			StopCoroutine("OnButtonPressTimer");
			StartCoroutine("OnButtonPressTimer");
		}
	}

	/**********
	 * PictBookボタン
	 **********/
	void OnCardMenuButton_PictBook(EX2D_Button button)
	{
		//図鑑画面
		if(IsPictBookOpen() == true && IsButtonPress == false)
		{
			//ボタン処理開始
			IsButtonPress = true;
			
			// The picture book opens directly through CardManager, with no fade-out or delay
			// coroutine.
			EL_Singleton<CardManager>.GetInstance().BootPictBook();
		}
	}

	/**********
	 * カード上限アップ
	 **********/
	void OnCardMenuButton_CardLimitUp(EX2D_Button button)
	{
		Debug.Log("|--OnCardMenuButton_CardLimitUp--|");
		
		if(IsSellOpen() == true && IsButtonPress == false)
		{
			//ボタン処理開始
			IsButtonPress = true;
			
			//文字列
			string titleText = GameString.GetString ("CARD_LIMIT_UP_DIALOG_TITLE");
			// The confirmation body is formatted with the player's current crystal count; the
			// yes/no answer is handled by OnCardLimitUpDialogComplete.
			string bodyText = string.Format(GameString.GetString ("CARD_LIMIT_UP_DIALOG_BODY"), EL_Singleton<PlayersStatus>.GetInstance().Crystal);
			
			//アラートダイアログを生成
			Instantiate (Resources.Load("Prefabs/System/Dialog"));
			
			//アラートダイアログに文言設定
			EL_Singleton<DialogManager>.GetInstance ().SetDialogInfo(MessageDialog.DialogButtonType.SELECT_YESNO, titleText, bodyText);
			EL_Singleton<DialogManager>.GetInstance ().SetAutoDestroy(true);
			
			//アラートダイアログ選択イベントデリゲート設定
			EL_Singleton<DialogManager>.GetInstance ().SetOnCloseCompleteDelegate (OnCardLimitUpDialogComplete);
		}
	}
	
	/**********
	 * カード上限アップチェック
	 **********/
	private bool IsCardLimitUpOK_CrystalCountCheck()
	{
		//クリスタル判定
		if (GetCrystalCount() >= 1)
		{
			return true;
		}
		
		return false;
	}
	
	/**********
	 * カード上限アップチェック
	 **********/
	private bool IsCardLimitUpOK_CardCountCheck()
	{
		//カード最大数判定
		if (GetCardCountLimitter() - GetMaxCardCount() >= 3)
		{
			// Example: a limit of 100 and a maximum of 97 give 3 and pass, while a maximum of 98
			// gives 2 and fails.
			return true;
		}
		
		return false;
	}

	/**********
	 * アラートダイアログ完了イベント(クリスタル不足)
	 **********/
	private void onConfirmCompleteDelegate_CrystalYESNO(int result)
	{
		// Yes opens the shop: the container is parented under the GUI manager at z -450 and
		// ShopManager.Init starts it; both answers refresh the count and clear IsButtonPress.
		if (result == (int)MessageDialog.SELECT_TYPE.BUTTON_YES)
		{
			//ショップ
			GameObject shop = (GameObject)Instantiate (Resources.Load("Prefabs/Shop/ShopContainer"));
			
			// 親を登録
			shop.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
			shop.transform.localPosition = new Vector3(0.0f, 0.0f, -450.0f);
			
			// ショップ処理開始
			EL_Singleton<ShopManager>.GetInstance().Init();

			//最大数を更新
			SetCardCount();

			//ボタンアンロック
			IsButtonPress = false;
			return;
		}
		else
		{
			//最大数を更新
			SetCardCount();
			
			//ボタンアンロック
			IsButtonPress = false;
		}
	}

	/**********
	 * アラートダイアログ完了イベント(OK)
	 **********/
	private void onConfirmCompleteDelegate_OK(int result)
	{
		//最大数を更新
		SetCardCount();

		//ボタンアンロック
		IsButtonPress = false;
	}

	/**********
	 * アラートダイアログ完了イベント
	 **********/
	private void OnCardLimitUpDialogComplete(int result)
	{
		// Yes starts the crystal-consumption request and leaves IsButtonPress set until a result
		// dialog closes; any other answer frees the buttons at once.
		if (result == (int)MessageDialog.SELECT_TYPE.BUTTON_YES)
		{
			//クリスタル消費開始
			NetworkRequestManager.GetInstance ().requestUsingCrystal(ALO.CONSUMPTION_CRISTAL.CARD_LIMIT_UP, OnUsingCrystalComplete);
		}
		else
		{
			//ボタンアンロック
			IsButtonPress = false;
		}
	}

	/**********
	 * API通信コールバック
	 **********/
	private void OnUsingCrystalComplete(int result, UserStatusData userStatusData)
	{
		// A positive result is success, and -1 and -2 show the crystal-shortage and card-limit
		// messages; any other value, including 0, is treated as fatal.
		if (result > 0)
		{
			//ユーザーステータス更新
			if (userStatusData != null)
			{
				// Status is applied only when the response carries it, and before the count
				// refresh below reads PlayersStatus.
				EL_Singleton<PlayersStatus>.GetInstance().SetUserStatusData(userStatusData, true);
			}
		    
			//文字列
			string titleText = GameString.GetString ("CARD_LIMIT_UP_DIALOG_TITLE");
			string bodyText  = GameString.GetString ("CARD_LIMIT_UP_SUCCESS") ;
			
			//アラートダイアログ生成
			Instantiate (Resources.Load("Prefabs/System/Dialog"));
			
			//アラートダイアログに文言設定
			EL_Singleton<DialogManager>.GetInstance ().SetDialogInfo(MessageDialog.DialogButtonType.ONE, titleText, bodyText);
			EL_Singleton<DialogManager>.GetInstance ().SetAutoDestroy(true);

			//アラートダイアログ選択イベントデリゲート設定(最大数アップ)
			EL_Singleton<DialogManager>.GetInstance ().SetOnCloseCompleteDelegate (onConfirmCompleteDelegate_OK);

			//最大数を更新
			SetCardCount();
		}
		else if (result == -1)
		{
			//文字列
			string titleText = GameString.GetString ("CARD_LIMIT_UP_DIALOG_TITLE");
			// The shortage dialog is yes/no, and its handler can open the shop.
			string bodyText  = GameString.GetString ("CARD_LIMIT_UP_CRYSTAL_ERROR") ;
			
			//アラートダイアログ生成
			Instantiate (Resources.Load("Prefabs/System/Dialog"));
			
			//アラートダイアログに文言設定
			EL_Singleton<DialogManager>.GetInstance ().SetDialogInfo(MessageDialog.DialogButtonType.SELECT_YESNO, titleText, bodyText);
			EL_Singleton<DialogManager>.GetInstance ().SetAutoDestroy(true);

			//アラートダイアログ選択イベントデリゲート設定(ショップ入口)
			EL_Singleton<DialogManager>.GetInstance ().SetOnCloseCompleteDelegate (onConfirmCompleteDelegate_CrystalYESNO);
		}
		else if (result == -2)
		{
			//文字列
			string titleText = GameString.GetString ("CARD_LIMIT_UP_DIALOG_TITLE");
			string bodyText  = GameString.GetString ("CARD_LIMIT_UP_CARDLIMIT_ERROR") ;
			
			//アラートダイアログ生成
			Instantiate (Resources.Load("Prefabs/System/Dialog"));
			
			//アラートダイアログに文言設定
			EL_Singleton<DialogManager>.GetInstance ().SetDialogInfo(MessageDialog.DialogButtonType.ONE, titleText, bodyText);
			EL_Singleton<DialogManager>.GetInstance ().SetAutoDestroy(true);
			
			//アラートダイアログ選択イベントデリゲート設定(単なるOK)
			EL_Singleton<DialogManager>.GetInstance ().SetOnCloseCompleteDelegate (onConfirmCompleteDelegate_OK);
		}
		else
		{
			// The fatal branch clears IsButtonPress and switches to the FATAL scene.
			Debug.LogError ("Fatal error:");
			
			//ボタンアンロック
			IsButtonPress = false;
			
			//ゲーム進行不能
			EL_Singleton<GameManager>.GetInstance ().ChangeScene(GameManager.SceneState.FATAL);
		}
	}

	/**********
	 * カード保有数更新
	 **********/
	private void SetCardCount()
	{
		//上限をセット
		EL_Singleton<CardManager>.GetInstance().setCardsLimit();

		//所持数/最大数を更新
		exCardCountText.GetComponent<exSpriteFont>().text = GetNowCardCount().ToString() + "/" + GetMaxCardCount().ToString();
		// Commits text of the form owned/maximum, for example 45 owned with a maximum of 50 shows
		// 45/50.
		exCardCountText.GetComponent<exSpriteFont>().Commit();

		//点滅アニメーション設定
		SetAlphaAnimation();
	}

	/**********
	 * フォントを点滅
	 **********/
	private void SetAlphaAnimation()
	{
		// Over capacity starts a 0.5 second ping-pong from 0.9 to 0 fed to UpdateFontColor, which
		// blinks the text between pale pink and red; otherwise all iTweens on this object stop and
		// the colors return to white.
		if (IsCardLimitOver() == true)
		{
			// 状態変更開始
			iTween.ValueTo (gameObject, iTween.Hash (
				"from"      , 0.9f,
				"to"        , 0.0f,
				"time"      , 0.5f,
				"onupdate"  , "UpdateFontColor",
				"looptype"	, iTween.LoopType.pingPong));
		}
		else
		{
			iTween.Stop (gameObject);
			ResetFontColor(1.0f);
		}
	}

	/**********
	 * フォントカラー更新
	 **********/
	private void UpdateFontColor(float param)
	{
		//文字の色を徐々に更新
		exCardCountText.GetComponent<exSpriteFont>().topColor = new Color (1.0f, param, param, 1.0f);
		// Red stays at 1 while green and blue take param, so 0.9 gives a near-white pink and 0
		// gives pure red; both gradient ends get the same color.
		exCardCountText.GetComponent<exSpriteFont>().botColor = new Color (1.0f, param, param, 1.0f);
		exCardCountText.GetComponent<exSpriteFont>().Commit ();
	}
	
	/**********
	 * フォントカラーリセット
	 **********/
	private void ResetFontColor(float param)
	{
		//文字の色を白に戻す
		exCardCountText.GetComponent<exSpriteFont>().topColor = new Color (1.0f, 1.0f, 1.0f, 1.0f);
		// param is not used; both gradient ends are set to opaque white.
		exCardCountText.GetComponent<exSpriteFont>().botColor = new Color (1.0f, 1.0f, 1.0f, 1.0f);
		exCardCountText.GetComponent<exSpriteFont>().Commit ();
	}
}
