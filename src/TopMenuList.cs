/*
 * Lays out and handles the top menu's button list. Start builds a table of positions indexed by
 * the BUTTON enum and places each button from it. It also adds a present-count badge when needed
 * and shows or hides the serial, login-quiz, help and forum buttons. Finally it marks the crystal
 * badge from the shop status. Most handlers lock the main buttons with SetButtonEnable(false).
 * They unlock them when the opened window or network request finishes, or right away when the
 * window is only spawned. Swiping is turned off in Start and back on in OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TopMenuList : MonoBehaviour {
	
	public	GameObject	MenuSetContainer;	//ＭＥＮＵセットコンテナ
	GameObject			shop_obj;			//ShopListのガワオブジェクト
	GameObject			option_obj;			//Configのガワオブジェクト
	public	GameObject	ListPresent;
	
	public	EX2D_Button	button_back;
	public	EX2D_Button	button_infomation;
	public	EX2D_Button	button_status;
	public	EX2D_Button	button_present;
	public	EX2D_Button	button_shop;
	public	EX2D_Button	button_option;
	public	EX2D_Button	button_help;
	public	EX2D_Button	button_serial;
	public 	EX2D_Button button_loginQuizReward;
	public 	EX2D_Button button_luntan;
    [SerializeField]
    private exSprite[] crystalBadge;
    [SerializeField]
    private exSprite crystalBadgeRight;
	
	/// <summary>
	/// Cached in FixButtonParam. Start uses it to show or hide the serial button.
	/// </summary>
	bool	mIsEnableSerialCode;
	
	//ボタンからのコールバックで渡されてくるenum値
	public enum BUTTON{
		INFOMATION = 0,	//お知らせ
		STATUS,			//友達状態
		PRESENT,		//ラッキーボックス
		SHOP,			//ショップ
		OPTION,			//コンフィグ
		HELP,			//ヘルプ
		
		SERIAL,			//インポートコード
		LOGIN_QUIZ_REWARD,
		
		MAX
	}
	
	//-- ---------------------------------- --
	//ボタン座標などを処理する
	//-- ---------------------------------- --
	List<Vector3> m_ButtonPosition;
	/// <summary>
	/// Always adds eight positions, one for each BUTTON value from INFOMATION to LOGIN_QUIZ_REWARD.
	/// It picks one of two layouts depending on whether a bottom row is needed.
	/// </summary>
	void FixButtonParam(){
		mIsEnableSerialCode = CheckRegisterAction.IsEnableSerialCode();
		m_ButtonPosition = new List<Vector3>((int)BUTTON.MAX);
		// When either extra button is available, the six main buttons sit 40 units higher than in
		// the three-row layout. This makes room for a fourth row at y=-205.
		if(mIsEnableSerialCode || ShouldShowLoginQuizBtn){//「ログインクイズ」と「引き継ぎコード」を共用する
			m_ButtonPosition.Add(new Vector3(-110,170,0));
			m_ButtonPosition.Add(new Vector3( 110,170,0));
			m_ButtonPosition.Add(new Vector3(-110, 40,0));
			m_ButtonPosition.Add(new Vector3( 110, 40,0));
			m_ButtonPosition.Add(new Vector3(-110,-90,0));
			m_ButtonPosition.Add(new Vector3( 110,-90,0));
			// ログインクイズ最終的な表示
			m_ButtonPosition.Add(new Vector3(ShouldShowLoginQuizBtn?110:0, -205, 0));	//「引き継ぎコード」と「ログインクイズ」を共用する
			// LOGIN_QUIZ_REWARD slot, on the left of the bottom row.
			m_ButtonPosition.Add(new Vector3(-110, -205, 0));	//「ヘルプ」と「論坛」を共用する
			// Returning here skips the three-row layout below.
			return;
		}

		m_ButtonPosition.Add(new Vector3(-110,130,0));
		m_ButtonPosition.Add(new Vector3( 110,130,0));
		m_ButtonPosition.Add(new Vector3(-110,  0,0));
		m_ButtonPosition.Add(new Vector3( 110,  0,0));
		m_ButtonPosition.Add(new Vector3(-110,-130,0));
		m_ButtonPosition.Add(new Vector3( 110,-130,0));
		// This branch runs only when both flags are false, so Start hides the serial and quiz
		// buttons placed at the origin.
		m_ButtonPosition.Add(new Vector3(0,0,0));
		m_ButtonPosition.Add(new Vector3(0,0,0));
	}
	
	//-- ---------------------------------- --
	//起動時処理
	//-- ---------------------------------- --
	void Start(){
		
		//ボタン座標格納の初期化
		FixButtonParam();
		
		//ラッキーボックスバッジの数を更新
		PlayersStatus playersstatus = EL_Singleton<PlayersStatus>.GetInstance();
		
		// A badge is created only when there are presents. It is parented to ListPresent at a
		// fixed offset with unit scale.
		if(playersstatus.PresentNum > 0){
			GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/System/Badge"));
			obj.transform.parent = ListPresent.transform;
			obj.transform.localPosition = new Vector3(-90,40,-1);
			obj.transform.localScale = Vector3.one;
			
			Badge badge = obj.GetComponent<Badge>();
			badge.SetNumber( playersstatus.PresentNum, 99);
		}
		
		//スワイプを無効化
		EX2D_SwipeController.SetEnable(false,gameObject);
		
		//ボタンの座標を更新
		button_infomation.transform.localPosition = m_ButtonPosition[(int)BUTTON.INFOMATION];
		button_status.transform.localPosition = m_ButtonPosition[(int)BUTTON.STATUS];
		button_present.transform.localPosition = m_ButtonPosition[(int)BUTTON.PRESENT];
		button_shop.transform.localPosition = m_ButtonPosition[(int)BUTTON.SHOP];
		button_option.transform.localPosition = m_ButtonPosition[(int)BUTTON.OPTION];
		button_help.transform.localPosition = m_ButtonPosition[(int)BUTTON.HELP];
		button_serial.transform.localPosition = m_ButtonPosition[(int)BUTTON.SERIAL];
		button_serial.gameObject.SetActive(mIsEnableSerialCode);
		button_loginQuizReward.transform.localPosition = m_ButtonPosition[(int)BUTTON.LOGIN_QUIZ_REWARD];
		button_loginQuizReward.gameObject.SetActive(ShouldShowLoginQuizBtn);
		// The forum button reuses the HELP slot. The two SetActive calls below show exactly one of
		// the forum and help buttons, so they never overlap.
		button_luntan.transform.localPosition = m_ButtonPosition[(int)BUTTON.HELP];
		bool isLuntanSel = Platform.Instance.getPlatformId() == 25;
		button_luntan.gameObject.SetActive(isLuntanSel);
		button_help.gameObject.SetActive(!isLuntanSel);
		
        SetCrystalBadge();
	}

	/// <summary>
	/// クリスタルバッジを設定.
	/// </summary>
	private void SetCrystalBadge() {
		// With no badges assigned, nothing changes, including crystalBadgeRight.
		if (crystalBadge == null || crystalBadge.Length == 0) {
			return;
		}

		int no = EL_Singleton<PlayersStatus>.GetInstance().shopStatus;
		// shopStatus counts from 1. For example, 2 shows only crystalBadge[1] plus the right
		// badge. Zero, negative values or values past the array length hide all of them.
		if (no > 0 && no <= crystalBadge.Length) {
			for (int i = 0; i < crystalBadge.Length; i++) {
				int index = no - 1;
				if (i == index) {
					crystalBadge[i].enabled = true;
				} else {
					crystalBadge[i].enabled = false;
				}
			}
			crystalBadgeRight.enabled = true;
		} else {
			for (int i = 0; i < crystalBadge.Length; i++) {
				crystalBadge[i].enabled = false;
			}
			crystalBadgeRight.enabled = false;
		}
	}

    /// <summary>
    /// Pairs with the SetEnable(false) call in Start.
    /// </summary>
    void OnDestroy() {
		//スワイプを有効化
		EX2D_SwipeController.SetEnable(true,gameObject);
	}
	
	void Update(){
	
	}
	
	void OnButtonPressed(Vector3 dest) {
    }
    void OnButtonMoved(Vector3 dest) {
    }
    void OnButtonReleased(Vector3 dest) {
    }
    
	//-- ---------------------------------- --
	//Informationボタン
	//-- ---------------------------------- --
    void OnInfomationButton(EX2D_Button button) {
        Debug.Log ("|--OnTopMenuButton_Infomation--|" );
		
		// The buttons stay locked until the notification window reports that it has closed.
		SetButtonEnable(false);
		
		Instantiate(Resources.Load("Prefabs/System/Notification"));
		EL_Singleton<NotificationManager>.GetInstance().Open( AbstractNetworkAction.HOST + "/news/show/", GameString.GetString("NOTIFY_NEWS") );
		EL_Singleton<NotificationManager>.GetInstance().SetCloseCompleteDelegate( (string result, bool isChangeScene) => {
			SetButtonEnable(true);
		});	
    }
    
	//-- ---------------------------------- --
	//PlayerStatusボタン
	//-- ---------------------------------- --
    void OnStatusButton(EX2D_Button button) {
        Debug.Log ("|--OnTopMenuButton_PlayerStatus--|" );
        
        SetButtonEnable(false);
        
        // OnFriendDetailComplete re-enables the buttons on both its error path and its success
        // path.
        NetworkRequestManager.GetInstance().requestFriendDetail(AbstractNetworkAction.userId, OnFriendDetailComplete);
    }
    
	//-- ---------------------------------- --
	//LuckyBoxボタン
	//-- ---------------------------------- --
    void OnPresentButton(EX2D_Button button) {
        Debug.Log ("|--OnTopMenuButton_presentBox--|" );
        
		SetButtonEnable(false);
		
		// No re-enable follows, because control passes to the PRESENT_MAIN scene.
		EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.PRESENT_MAIN);
		EL_Singleton<TopMenu>.GetInstance().TopMenuList_Button_PushBack();
	}

	//-- ---------------------------------- --
	//引き継ぎコードボタン
	//-- ---------------------------------- --
    void OnSerialButton(EX2D_Button button) {
        Debug.Log ("|--OnTopMenuButton_serial--|" );
        
		SetButtonEnable(false);
		
		EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.SERIAL_CODE);
		EL_Singleton<TopMenu>.GetInstance().TopMenuList_Button_PushBack();
    }
	
	//-- ---------------------------------- --
	//Shopボタン
	//-- ---------------------------------- --
    void OnShopButton(EX2D_Button button) {
        Debug.Log ("|--OnTopMenuButton_Shop--|" );
        
        SetButtonEnable(false);
        
        //ShopListを生成
        shop_obj = (GameObject)Instantiate(Resources.Load ("Prefabs/Shop/ShopList"));
        // The window is attached to this object's grandparent at z=-450, not under the list
        // itself.
        shop_obj.transform.parent = gameObject.transform.parent.parent.gameObject.transform;
        shop_obj.transform.localPosition = new Vector3(0,0,-450);
        // ShopManager gets no completion callback, so the buttons are unlocked right after the
        // window is spawned.
        EL_Singleton<ShopManager>.GetInstance().Init( null );
        
        SetButtonEnable(true);
    }
	
	//-- ---------------------------------- --
	//Optionボタン
	//-- ---------------------------------- --
    void OnOptionButton(EX2D_Button button) {
        Debug.Log ("|--OnTopMenuButton_Option--|" );
        
		SetButtonEnable(false);
        
        //Configを生成
        option_obj = (GameObject)Instantiate(Resources.Load ("Prefabs/TopMenu/Config"));
        option_obj.transform.parent = gameObject.transform.parent.parent.gameObject.transform;
        option_obj.transform.localPosition = new Vector3(0,0,-450);
        // As with the shop, the buttons are unlocked straight after Init and not when the config
        // window closes.
        EL_Singleton<ConfigManager>.GetInstance().Init();
        
        SetButtonEnable(true);
    }
    
	//-- ---------------------------------- --
	//Helpボタン
	//-- ---------------------------------- --
    void OnHelpButton(EX2D_Button button) {
        Debug.Log ("|--OnTopMenuButton_Help--|" );
		
		SetButtonEnable(false);
		
		Instantiate(Resources.Load("Prefabs/System/Notification"));
		
		PlayersStatus _mStatus = EL_Singleton<PlayersStatus>.GetInstance();
		string nick = _mStatus.UserName;
		int uid = _mStatus.UserId;
		Debug.Log("useriduseriduseriduserid"+uid.ToString());
		// A missing token returns null, which becomes an empty string in the concatenations below.
		string token = PlayerPrefs.GetString("token", null);

		string appkey = "YOUR_APP_KEY";
		// The signed text joins nick, token and uid in this fixed order followed by appkey. Any
		// change to order or fields changes the MD5 sign value.
		string md5key = "nick="+nick+"&token="+token+"&uid="+uid+"&"+appkey;
		string sign = SimpleHash.GetMd5Hash(md5key);

		// Only nick is URL-encoded for the query. The signature above is computed over the raw
		// nick.
		string urlEconding = AbstractNetworkAction.urlEncode(nick);
		string urlstr = "https://help.example/help.jsp?appid="+Platform.Instance.getPlatformId()+"&uid="+uid+"&token="+token+"&nick="+urlEconding+"&sign="+sign;
		EL_Singleton<NotificationManager>.GetInstance().Open( urlstr, string.Empty);
		EL_Singleton<NotificationManager>.GetInstance().SetCloseCompleteDelegate( (string result, bool isChangeScene) => {
			SetButtonEnable(true);
		});	

    }
    
    /// <summary>
    /// ログインクイズ報酬ボタンイベント
    /// </summary>
    /// <param name="button"></param>
	private void OnLoginQuizRewardButton(EX2D_Button button) {
        Debug.Log ("|--OnTopMenuButton_LoginQuizReward--|" );
		
		SetButtonEnable(false);
        // Placed the same way as the shop and config windows. The buttons unlock straight after
        // Show.
        GameObject manager = Instantiate(Resources.Load("Prefabs/LoginQuiz/LoginQuizRewardManager")) as GameObject;
        manager.transform.parent = gameObject.transform.parent.parent.gameObject.transform;
        manager.transform.localPosition = new Vector3(0,0,-450);
        EL_Singleton<LoginQuizRewardManager>.GetInstance().Show();
		SetButtonEnable(true);
    }
    
    /// <summary>
    /// Read from PlayersStatus on each access, so FixButtonParam and Start each see the current
    /// values.
    /// </summary>
    private bool ShouldShowLoginQuizBtn{
		get{
			return (
	            EL_Singleton<PlayersStatus>.GetInstance().IsActiveLoginQuiz && 
	            EL_Singleton<PlayersStatus>.GetInstance().IsHoldLoginQuiz
	            );
		}
    }

	//-- ---------------------------------- --
	//Complete時に呼ばれる
	//-- ---------------------------------- --
	void TopMenuList_CompleteHandler(){
	}
	/*-- ---------------------------------- --
	****************************************
	ボタンイベント関数
	****************************************
	-- ---------------------------------- --*/
	
	//-- ---------------------------------- --
	//MENUボタン
	//-- ---------------------------------- --
    void OnMenuSet(EX2D_Button button) {
        Debug.Log ("|--OnMenuSet--|");
    }
	//-- ---------------------------------- --
	//閉じるボタン
	//-- ---------------------------------- --
    void OnCloseButton(EX2D_Button button) {
        Debug.Log ("|--OnCloseButton--|");
        
		EL_Singleton<TopMenu>.GetInstance().TopMenuList_Button_PushBack();
    }
    
    //-- ---------------------------------- --
    // 友達詳細情報受信コールバック
    //-- ---------------------------------- --
    void OnFriendDetailComplete( int result, UserData userData, UserStatusData userStatusData, ArrayList userQuizRecordDataList, UserBattleRecordData userBattleRecordData, int friendFollowingNum, bool isFollowing, bool isFollower, ArrayList pvnRecordDataList, bool messagePossibility, bool greetingFlag, int bestGenreId ){
    	
    	// A negative result counts as an error. The network error dialog's close callback unlocks
    	// the buttons.
    	if ( result < 0 ) {
        	Debug.LogError( "Fatal error:" + result );

			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(1, result, (_result)=>{
				SetButtonEnable(true);
			});
        }else{
        	
	        Instantiate(Resources.Load ("Prefabs/System/ProfileSelf"));
	       	// On success, the profile window's close callback is what unlocks the buttons.
	       	EL_Singleton<ProfileManager>.GetInstance().Open(
	       		EL_Singleton<PlayersStatus>.GetInstance(),
	       		EL_Singleton<GameManager>.GetInstance().GetLeaderUserDeckData(),
	       		userData,
	       		userStatusData,
	       		userQuizRecordDataList,
	       		userBattleRecordData,
	       		friendFollowingNum,
	       		isFollowing,
	       		isFollower,
	       		pvnRecordDataList,
	       		messagePossibility,
	       		bestGenreId,
				() => {
					SetButtonEnable(true);
				}
      		);
        }
    }
    
	//ボタン イネーブル
	void SetButtonEnable(bool isEnable){
		
		button_back.ButtonEnable = isEnable;
		button_infomation.ButtonEnable = isEnable;
		button_status.ButtonEnable = isEnable;
		button_present.ButtonEnable = isEnable;
		button_shop.ButtonEnable = isEnable;
		button_option.ButtonEnable = isEnable;
		button_help.ButtonEnable = isEnable;
		
	}
}
