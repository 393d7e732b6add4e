/*
 * Drives the title screen as a per-frame state machine: it logs in through the platform SDK,
 * fetches and picks a game server, authenticates with it, checks registration, then loads player
 * status and deck textures before it leaves the scene. Update dispatches on m_State each frame.
 * ChangeState is the only place the state changes; it resets the sub-step counter m_StateSub and
 * enables the buttons only in STANDBY and SDKCANNEL. Most network calls finish in callbacks that
 * either call ChangeState or chain the next request. Those callbacks end in LOGINBONUS,
 * NOTIFICATION, VERSION_UP and EXIT in that order, and each advances with m_State + 1. Server
 * choice, host URLs and the stored server id are shared through static AbstractNetworkAction
 * fields and encrypted prefs.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System.Collections;

public class TitleManager : EL_Singleton<TitleManager> {

    /// <summary>
    /// Status returned by the registration check when the account has no user yet; that result
    /// sends the player to the prologue instead of the world scene.
    /// </summary>
    public const int ERROR_NOT_REGISTER = -2;
 
    public new void Init ()
    {

    }

    protected override void Initialize()
    {
    }

    public GameObject		TitleLogo;							// タイトルロゴ
    /// <summary>
    /// World position of the logo as placed in the scene, recorded before the intro tween moves the
    /// logo to the local origin, so the tween can bring it back.
    /// </summary>
    private Vector3			m_TitleLogoDefaultPos;
    /// <summary>
    /// Set on the first EXIT frame, so the leave sound, BGM stop and scene-switch coroutine run
    /// only once even though Update keeps hitting EXIT.
    /// </summary>
    private bool m_IsGameStart = false;
    /// <summary>
    /// True only after a full status load for an existing user; OnInitComplete uses it to pick
    /// login bonus or a direct exit.
    /// </summary>
    private bool m_IsRegisterUser = false;

    public exSpriteFont TitleVersion;

    public exSpriteFont  m_ServerURL;
    public SysFontText m_ServerStatus;
    public SysFontText m_ServerName;
    /// <summary>
    /// Guards the analytics finish call in EXIT so it is sent once per title visit.
    /// </summary>
    private bool m_IsUmengSend = false;
    /// <summary>
    /// Order matters: LOGINBONUS, NOTIFICATION, VERSION_UP and EXIT must stay consecutive, because
    /// several handlers advance with m_State + 1, e.g. from LOGINBONUS to NOTIFICATION and from
    /// VERSION_UP to EXIT.
    /// </summary>
    private enum State
    {
        LOGINSDK,
        WAITSDK,
        SDKCANNEL,
        GET_SERVER_LIST,    // サーバリスト取得要求

        START_PLAY,

        AUTH_IOS,
        AUTH_TORDENIX,

        WAIT,

        WAIT_SERVER_LIST,    // サーバリスト取得要求
        LOGIN,				// ログイン要求

        STANDBY,			// 操作受付状態

        PHONE_CHANGE,
        ADVANCED,

        LOGINBONUS,			// ログインボーナス
        NOTIFICATION,		// おしらせ

        VERSION_UP,

        EXIT,

        CHECKWEIBO,         //チェック微博是否登陆
    }

    /// <summary>
    /// Current step of the title flow; write it only through ChangeState, so m_StateSub and the
    /// button states stay consistent with it.
    /// </summary>
    private State			m_State;
    /// <summary>
    /// Sub-step within a state, reset to 0 on every ChangeState; the LOGIN, NOTIFICATION and
    /// VERSION_UP handlers bump it so their one-shot request fires only on the first frame of the
    /// state.
    /// </summary>
    private int				m_StateSub;
    /// <summary>
    /// Scene loaded by OnButtonPressTimer once EXIT is reached: PROLOGUE for unregistered accounts,
    /// WORLD for registered ones.
    /// </summary>
    private GameManager.SceneState m_NextScene;

    // ログインボーナス演出

    private GameObject m_LoginBonusObj;						// ログインボーナスのオブジェクト
    private Vector3 m_LoginBonusObjPos;						// ログインボーナスの位置
    private GameObject m_LoginBonusMainObj;					// ログインボーナスのマネージャオブジェクト
    private GameObject m_LoginCamera;						// エフェクトカメラ
    private GameObject m_LoginCamera2D;						// カメラ2D
    private GameObject m_LoginBonusShadow;					// 影
    private GameObject m_LoginLightObj;                     // 射光背景
    private GameObject m_LoginBonusUI;						//ログインボーナスUI

    private bool isServerSelected;
    /// <summary>
    /// Full list from the last server-list fetch; SetServerURL uses its length to decide whether
    /// the server selector button is shown.
    /// </summary>
    private ServerListData[] serverListsDatas;
    /// <summary>
    /// Server the next login targets; it keeps its value across refetches until a list entry
    /// matches or the selector replaces it.
    /// </summary>
    private ServerListData currentServer;
    /// <summary>
    /// Seconds spent in a waiting state, added from Time.deltaTime and reset when each wait starts;
    /// over 10 counts as a timeout.
    /// </summary>
    private float waitTime;

    /*サーバIDを保存するSharedPreferences保存先キー*/
    private string m_ServerID{
        // Read from encrypted prefs; an empty result means no server was chosen before, which
        // makes setCurrentServer look for the default entry.
        get{
			return CryptoPrefs.GetString(Consts.SERVER_ID,string.Empty);
		}
        // The setter saves at once, so the chosen server id survives a crash or quit straight
        // after selection.
        set{
			CryptoPrefs.SetString(Consts.SERVER_ID,value);
			CryptoPrefs.Save();
		}
    }
    /*デバイスIDを保存するSharedPreferences保存先キー*/
    private string m_DeviceID{
        // Device id kept in encrypted prefs; it is passed to the platform login and used as the
        // seed for the derived Weibo device id.
        get{
			return CryptoPrefs.GetString("deviceId",string.Empty);
		}
        set{
			CryptoPrefs.SetString("deviceId",value);
			CryptoPrefs.Save();
		}
    }
    void Start() {
        // Flushes any pending player status before the title flow starts so it can reload that
        // status from the server later.
        EL_Singleton<PlayersStatus>.GetInstance().SaveAllPlayerStatus(false);

        // The platform must be initialised before the state machine's first Update calls Login in
        // LOGINSDK.
        Singleton<Platform>.Instance.Initialize ();

        TitleLogoSetting();

        Umeng.GA.StartLevel("start");

        // After an account switch the SDK login is already under way, so Login is skipped by going
        // straight to WAITSDK; the stored login info is cleared and the one-shot flag is reset.
        if(EL_Singleton<GameManager>.GetInstance().m_bChangeAccountFor32){
            ChangeState(State.WAITSDK);
            Singleton<Platform>.Instance.clearLoginInfo();
            EL_Singleton<GameManager>.GetInstance().m_bChangeAccountFor32 = false;
			PluyginNotify.instance.PlayerLoginSuccess("切换账号成功");
        }else{
            ChangeState(State.LOGINSDK);
        }

        // The device-change button is shown only for a fixed set of platform ids returned by
        // IsShowKishyuhenButton.
        if(IsShowKishyuhenButton()) {
            m_ButtonKishuhen.gameObject.SetActive(true);
        } else {
            m_ButtonKishuhen.gameObject.SetActive(false);
        }

        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.BGM.Title);
        string str = "Version ";
        string vs = NetworkNative.getNativeVersionNameRelease();
        // Builds text such as "Version 1.2.0, Build 34" from the native version name and version
        // code.
        TitleVersion.text = str + vs + ", Build " + NetworkNative.getNativeVersionCodeEx();
        TitleVersion.Commit();

        Debug.Log("Version:" + vs);

        TopMenu.if_send_messge = true;
    }

    private void SetServerURL() {
        // Nothing is configured until a server has been chosen, so calling this before the list
        // arrives leaves the hosts unchanged.
        if(currentServer == null) return;

        // Hosts are stored in PlayerPrefs and in the static network fields below, so both prefs
        // readers and live requests use the chosen server.
        PlayerPrefs.SetString("PREFS_HOST_MAIN",currentServer.host);
        PlayerPrefs.SetString("PREFS_HOST_IMAGE",currentServer.imageHost);

        // The selector is offered only when more than one server exists; with a single server its
        // name and status labels are left as they are.
        if(serverListsDatas.Length > 1) {
            m_ButtonSeletor.gameObject.SetActive(true);
            m_ServerName.Text = currentServer.name;
            m_ServerStatus.Text = currentServer.statusWords;
        } else{
            
            m_ButtonSeletor.gameObject.SetActive(false);
        }

        AbstractNetworkAction.HOST = currentServer.host;
        // Only slot 0 of the host arrays is overwritten; any other slots keep their earlier
        // values.
        AbstractNetworkAction.HostURL[0] = currentServer.host;
        AbstractNetworkAction.IMGHOST = currentServer.imageHost;
        AbstractNetworkAction.ImageHostURL[0] = currentServer.imageHost;
        m_ServerURL.text = string.Empty;
        
        m_ServerURL.Commit();
    }
    private void SetUserInfo() {
        // Compares the stored id with the server about to be used; on a change the platform login
        // info is cleared before the new id is saved, so stale credentials are not reused on
        // another server.
        if( m_ServerID.Equals(currentServer.sID) ) {
            Debug.Log("Not Change Server.");
        } else {
            Singleton<Platform>.Instance.clearLoginInfo();
            m_ServerID = currentServer.sID;
        }
    }
    private void SetDeviceIdForWeibo() {
    }
    void Update()
	{
        // Input from the plugin is polled every frame, before the state handler runs.
        PluyginNotify.instance.UpdateInput();
        switch( m_State )
		{
        case State.LOGINSDK:
            // Login is called once: the state switches to WAITSDK right away, and SdkLoginSuc
            // moves the flow on when the SDK answers.
            waitTime = 0;
            Singleton<Platform>.Instance.Login();
            Debug.Log("Platform.Instance.Login");
            ChangeState(State.WAITSDK);
            break;
        case State.WAITSDK:
            waitTime += Time.deltaTime;
            // If the SDK has not answered within 10 seconds, the flow is treated as cancelled and
            // waits for the player to press Next and retry.
            if(waitTime > 10) {

                waitTime = 0;
                SdkLoginCannel();
            }
            break;

        case State.SDKCANNEL:
            break;
        case State.GET_SERVER_LIST:
            // The state is set to WAIT_SERVER_LIST before the fetch starts; a fetch that completes
            // at once sets STANDBY itself, and setting the wait state afterwards would overwrite
            // that.
            waitTime = 0;
            ChangeState(State.WAIT_SERVER_LIST);
                StartGetServerList(false);
            break;
        case State.WAIT_SERVER_LIST:
            waitTime += Time.deltaTime;
            // A fetch still pending after 10 seconds is reported with the timeout code; the error
            // dialog then offers a refetch.
            if( waitTime > 10.0f ) {
                waitTime = 0;
                OnGetServerListError((int)Game.Error.Code.NETWORKREQUESTSTATUS_TIMEOUT);
            }
            break;
        case State.WAIT:
            break;
        case State.CHECKWEIBO:
            ChangeState(State.STANDBY);
                DialogWeiboLogin();
            break;
        case State.START_PLAY:
                // A negative server status (including -1 when the list entry had no status) shows
                // the maintenance dialog and parks in STANDBY; closing the dialog refetches the
                // list to refresh statuses.
                if( currentServer.status < 0 ) {
                    EL_Singleton<DialogManager>.GetInstance().InvokeMaintenanceMessageDialog(1, 0, (int _result) => {
                        ChangeState(State.GET_SERVER_LIST);
                    });
                    ChangeState(State.STANDBY); 
                } else {
						// Stores the chosen server id (clearing login info on change) before
						// authentication, so the auth request runs against that server.
						SetUserInfo();
						ChangeState(State.AUTH_TORDENIX);
                }
            break;
        case State.AUTH_IOS:
		case State.AUTH_TORDENIX:
            // Moves to WAIT first so this one-shot block runs on a single frame; the rest of the
            // flow is driven by the auth callback.
            ChangeState(State.WAIT);
				string imei = CryptoPrefs.GetString ("imei", string.Empty);
				string deviceId = m_DeviceID;
				Singleton<Platform>.Instance.setLoginInfo(deviceId,AbstractNetworkAction.HOST,imei);
				AuthTordenixOriOS();
            break;

        case State.LOGIN:
            // CheckRegister sends its request only when m_StateSub is 0, so each entry into LOGIN
            // triggers exactly one registration check.
            CheckRegister();
            break;

        case State.STANDBY:
            break;

        case State.PHONE_CHANGE:
            break;
        case State.ADVANCED:
            break;

        case State.LOGINBONUS:
            OnLoginBonus();
            break;

        case State.NOTIFICATION:
            OnNotification();
            break;

        case State.VERSION_UP:
            OnVersionUp();
            break;

        case State.EXIT:
            // The leave sound and BGM stop happen once; the coroutine switches scenes 1.5 seconds
            // later.
            if( !m_IsGameStart ) {
                m_IsGameStart = true;
                EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Good, -1);
                EL_Singleton<SoundManager>.GetInstance().StopBGM();

                StartCoroutine("OnButtonPressTimer");
            }

            if( !m_IsUmengSend ) {
                m_IsUmengSend = true;
                Umeng.GA.FinishLevel("start");
                // m_IsGameStart is already true by this point, so the player's Level is the value
                // sent.
                Umeng.GA.SetUserLevel("" + (m_IsGameStart ? EL_Singleton<PlayersStatus>.GetInstance().Level : 0));
            }
            break;
		}
	}

    private void CheckRegister() {
        // Sub-step 0 sends the request and moves to 1; later frames in LOGIN do nothing until a
        // callback changes state.
        int wk = m_StateSub;

        switch( wk ) {
        case 0: ///*サーバからユーザ情報を取得*/ 
            m_StateSub++;
            NetworkRequestManager.GetInstance().checkRegister(new NetworkRequestManager.CheckRegisteredDelegate(OnCheckRegisterComplete));
			Debug.Log ("LoginComplete");
            break;

        default:
            break;
        }
    }
    /*SDKログイン時の処理*/
    public void SdkLoginSuc() {
		// Entry point after a successful SDK login; it only starts the server-list fetch, while
		// authentication with the game server waits for the player to press Next.
		ChangeState(State.GET_SERVER_LIST);
    }
    /*SDKログインアカウントを利用可能になる*/
    public void AuthTordenixOriOS() {
        // Sends the platform token to the game server when the SDK reports a live login; otherwise
        // it falls back to the cancelled state.
        Debug.Log("!!!!!SdkLoginSuc");
		if (Singleton<Platform>.Instance.IsLogin()) {
			Debug.Log ("host:host:host:" + AbstractNetworkAction.HOST);
			NetworkRequestManager.GetInstance().authTordenixAccount(Singleton<Platform>.Instance.getPlatformToken(), new NetworkRequestManager.AuthQuizAccountDelegate(OnSDKRegisterComplete));
		} else {
			SdkLoginCannel();
		}
    }
    /*SDKログイン失敗時の処理*/
    public void SdkLoginCannel() {
        // Only the title scene can recover through the SDKCANNEL retry button; a cancel seen from
        // any other scene sends the game to FATAL.
        if(EL_Singleton<GameManager>.GetInstance().GetCurrentScene() == GameManager.SceneState.TITLE_MAIN) {
            ChangeState(State.SDKCANNEL);
        } else {
            EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
        }
    }
    public void CheckIsLogin() {
    }
    private void OnSDKRegisterComplete(int status, AdvancedUserData advancedUserData) {
        Debug.Log(string.Format("!!!OnSDKRegisterComplete ({0})\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n"
            ,status ));
        // Status -999 shows the MAINTENANCE text; closing the dialog reloads the title scene and
        // restarts the whole flow.
        if (status == -999) {
            GameObject _prefab = (GameObject)Resources.Load("Prefabs/System/Dialog");
            Instantiate(_prefab);
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(1, null, GameString.GetString("MAINTENANCE"));
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int result1) => {
                EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.TITLE_MAIN);
            });
            return;
        }

        // On a version error the player may open the store (result 1); the registration check is
        // sent either way once the dialog closes.
        if (status == (int)Game.Error.Code.NETWORKREQUESTSTATUS_VERSIONERROR) {
            GameObject _prefab = (GameObject)Resources.Load("Prefabs/System/Dialog");
            Instantiate(_prefab);
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(2, null, GameString.GetString("SYS_NEW_VERSION"));
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int result) => {
                if (result == 1) {
                    Native.launchMyselfMarket();
                }
                NetworkRequestManager.GetInstance().checkRegister(new NetworkRequestManager.CheckRegisteredDelegate(OnCheckRegisterComplete));
            });
            return;
        }

        if (status < 0)
        {
            // Generic failures share the static counter: with it at 0, four failures retry via
            // LOGINSDK (counter 0 to 3 becoming 4) and the fifth, seeing 4 > 3, resets it and
            // sends the game to FATAL.
            if (fuckError > 3)
            {
                fuckError = 0;
                Debug.LogError("OnSDKRegisterComplete Error " + status);
                EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(1, status, (int result) => {
                    EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                });
            }
            else
            {
                EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(1, status, (int result) =>
                {
                    ChangeState(State.LOGINSDK);
                });
                fuckError++;
            }
            return;
        }
        
        {
            // Success chains straight into the registration check, which ends in
            // OnCheckRegisterComplete.
            NetworkRequestManager.GetInstance().checkRegister(new NetworkRequestManager.CheckRegisteredDelegate(OnCheckRegisterComplete));
        }

    }

    private void OnCheckRegisterComplete(int status, int userId, AdvancedUserData advancedUserData) {
        Debug.Log("OnCheckRegisterComplete:"+status+","+userId+ "\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n");
        // The advanced user data is stored before the status is examined, so it is kept even for
        // the error and not-registered results.
        EL_Singleton<PlayersStatus>.GetInstance().SetAdvancedUserInfo(advancedUserData);
        if( status == ERROR_NOT_REGISTER ) {
            // An unregistered account goes to the prologue and skips the status, deck and login
            // bonus steps.
            m_NextScene = GameManager.SceneState.PROLOGUE;
            m_IsRegisterUser = false;
            ChangeState(State.EXIT);
        } else if (status == (int)Game.Error.Code.NETWORKREQUESTSTATUS_VERSIONERROR) {
            GameObject _prefab = (GameObject)Resources.Load("Prefabs/System/Dialog");
            Instantiate(_prefab);
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(1, null, GameString.GetString("NETWORK_ERROR_VERSION"));
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int result) => {
                ChangeState(State.LOGIN);
                // The state is reset to LOGIN before the store opens, so returning to the app
                // repeats the registration check.
                Native.launchMyselfMarket();
            });
        }else if (status == -999) {
            GameObject _prefab = (GameObject)Resources.Load("Prefabs/System/Dialog");
            Instantiate(_prefab);
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(1, null, GameString.GetString("MAINTENANCE"));
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int result) => {
                ChangeState(State.LOGIN);
            });
        } else if( status < 0 ) {
            // Threshold here is > 2 on the same static counter as the SDK callback, so from 0 the
            // fourth failure in a row goes FATAL; failures from both callbacks add up together.
            if (fuckError > 2)
            {
                fuckError = 0;
                Debug.LogError("OnSDKRegisterComplete Error " + status);
                EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(1, status, (int result) => {
                    EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                });
            }
            else
            {
                fuckError ++;
                EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(1, status, (int result) => {
                    ChangeState(State.LOGIN);
                });
            }
        } else {
            // A non-negative status starts the chain of user status, then decks, then deck
            // textures, ending in OnInitComplete.
            EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(OnUserStatusDataComplete);
        }
    }
    /// <summary>
    /// Static, so the failure count survives a reload of this object and is shared by both auth
    /// callbacks; it is reset only when it crosses a threshold.
    /// </summary>
    static int fuckError = 0;

    private void OnUserStatusDataComplete( int result ) {
        PlayersStatus _plStatus = EL_Singleton<PlayersStatus>.GetInstance();
        // Every failure here, including the BAN window closing, returns to LOGIN, which repeats
        // the registration check.
        if( result < 0 ) {
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(1, result, (int _result) => {
                ChangeState(State.LOGIN);
            });
        } else if( _plStatus.isBAN() ) {
            GameObject prefab = (GameObject)Resources.Load("Prefabs/System/BAN");
            GameObject window = (GameObject)Instantiate(prefab);
            window.transform.parent = gameObject.transform;
            window.transform.localPosition = new Vector3(0, 0, -100);
            window.GetComponent<BAN>().Open(() => {
                ChangeState(State.LOGIN);
            });
        } else {
            m_NextScene = GameManager.SceneState.WORLD;
            m_IsRegisterUser = true;
            // Tutorial ids compare as ordered values, so any id at or past EX_1_07_OPEN unlocks
            // the tutorial-clear achievement.
            if( _plStatus.TutorialId >= Consts.TUTORIAL_ID.EX_1_07_OPEN ) {
                EL_Singleton<AchievementManager>.GetInstance().UnlockTutorialClearAchievement();
            }
            NetworkRequestManager.GetInstance().requestUserMultiDeckData(AbstractNetworkAction.userId, new NetworkRequestManager.UserMultiDeckDataListDelegate(OnUserMultiDeckDataComplete));
        }
    }

    private void OnUserMultiDeckDataComplete( int result, int mainDeckNo, UserDeckData[][] decks ) {
        // A negative result, negative main deck number or empty deck array is treated as one
        // failure; in the two-button dialog, result 0 returns to LOGIN and any other result
        // re-requests the decks.
        if( result < 0 || mainDeckNo < 0 || decks == null || decks.Length <= 0 ) {
            Debug.LogError("Fatal error:"+result + " mainDeckNo:" + mainDeckNo + " decks:" + (decks == null));
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(2, result, (int _result) => {
                /*OKの場合*/
                if( _result == 0 ) {
                    ChangeState(State.LOGIN);
                } else {
                    NetworkRequestManager.GetInstance().requestUserMultiDeckData(AbstractNetworkAction.userId, new NetworkRequestManager.UserMultiDeckDataListDelegate(OnUserMultiDeckDataComplete));
                }
            });
            return;
        }
        // Decks, main deck number and deck count are stored before the textures load, because the
        // texture callback reads the decks back from GameManager.
        EL_Singleton<GameManager>.GetInstance().SetUserMultiDeckData(decks);
        EL_Singleton<GameManager>.GetInstance().SetMainDeckNo(mainDeckNo);
        EL_Singleton<GameManager>.GetInstance().SetMaxDeckNum(decks.Length);
        // テクスチャ取得
        List<string> path_list = new List<string>();
        // Gathers each distinct small-image path once, e.g. three decks all using the same card
        // give a single path in the request.
        foreach ( UserDeckData[] _userDeck in decks ) {
            foreach ( UserDeckData data in _userDeck ) {
                string path = Cards.GetImagePath(data.smallImg);
                if (!path_list.Contains(path)) {
                    path_list.Add(path);
                }
            }
        }

        NetworkRequestManager.GetInstance().requestImagesByPath(path_list.ToArray(), new NetworkRequestManager.RecievedAllTextures(OnUserDeckTextureComplete), 0);
    }
    private void OnUserDeckTextureComplete(int result, Texture2D[] textureArray) {
        // A failed texture load is only logged; the flow still continues to OnInitComplete, and
        // decks without a matching texture keep their earlier smallTexture.
        if( result < 0 || textureArray == null || textureArray.Length <= 0 ) {
            Debug.LogError("OnUserDeckTextureComplete:"+result);
        }

        UserDeckData[][] deckArray = EL_Singleton<GameManager>.GetInstance().GetUserMultiDeckData();

        if( textureArray != null ) {
            foreach( Texture2D texture in textureArray ) {
                for( int i = 0; i < deckArray.Length; i++ ) {
                    foreach( UserDeckData deck in deckArray[i] ) {
                        string name = deck.smallImg;
                        // Matching is by substring of the texture name, so one texture is assigned
                        // to every deck entry whose smallImg appears within its name.
                        if( texture.name.Contains(name) ) {
                            deck.smallTexture = texture;
                        }
                    }
                }
            }
        }
        EL_Singleton<GameManager>.GetInstance().SetUserMultiDeckData(deckArray);

        OnInitComplete();
    }

    private void OnInitComplete() {
        // Registered users see the login bonus, notification and version steps; the rest go
        // straight to EXIT.
        if( m_IsRegisterUser ) {
            ChangeState(State.LOGINBONUS);
        } else {
            ChangeState(State.EXIT);
        }
    }

    /* タイトルロゴ演出init */
    bool m_IsTitleLogoSetting = false;
    private void TitleLogoSetting()
    {
        // Guarded so the logo tween is set up only once, even if called again.
        if (m_IsTitleLogoSetting)
            return;

        m_IsTitleLogoSetting = true;
        m_TitleLogoDefaultPos = TitleLogo.transform.position;
        // Moves the logo to the parent's origin, keeping its depth, then tweens it back to the
        // recorded position over 0.9 seconds.
        TitleLogo.transform.localPosition = new Vector3(0, 0, TitleLogo.transform.localPosition.z);

        iTween.MoveTo(TitleLogo.gameObject, iTween.Hash("position", m_TitleLogoDefaultPos, "time", 0.9f, "easeType", iTween.EaseType.easeOutQuad,
            "oncomplete", "TitleLogoSettingEnd", "oncompletetarget", gameObject));
    }
    //タイトルロゴ演出終了
    private void TitleLogoSettingEnd()
    {

    }
    // ログインボーナス終了
    public void ChangeLoginEnd()
    {
        // Set from the bonus callback; OnLoginBonus polls it to know when to advance to
        // NOTIFICATION.
        m_LoginEnd = true;
    }

    /// <summary>
    /// Ensures the bonus controller is instantiated only once while in LOGINBONUS.
    /// </summary>
    private bool m_IsOnLogin = false;					//ログインボーナス表示中か
    private bool m_LoginEnd = false;					//ログインボーナスの終了フラグ

    /// <summary>
    /// Becomes true 0.2 seconds after LOGINBONUS starts; m_IntervalStart keeps the delay coroutine
    /// from being restarted each frame.
    /// </summary>
    private bool m_IsInterval = false;
    private bool m_IntervalStart = false;
    IEnumerator intervalWait()
    {
        yield return new WaitForSeconds(0.2f);

        m_IsInterval = true;
    }

    // ログインボーナス
    private void OnLoginBonus()
    {
        // Runs in three phases across frames: start a 0.2-second delay, then spawn the bonus
        // controller once, then advance when m_LoginEnd is set.
        if (!m_IsInterval) {
            if (!m_IntervalStart){
                StopCoroutine("intervalWait");
                m_IntervalStart = true;
                StartCoroutine("intervalWait");
            }
        } else if (!m_IsOnLogin) {
            m_IsOnLogin = true;

            GameObject prefab = (GameObject)Resources.Load("Prefabs/LoginBonus/LoginBonusCtrl");
            GameObject window = (GameObject)Instantiate(prefab);
            Vector3 pos = window.transform.localPosition;
            window.transform.parent = gameObject.transform;
            window.transform.localPosition = new Vector3(0, pos.y, -500);
            window.GetComponent<LoginBonusCtrl>().initialize(new LoginBonusCtrl.OnLoginBonusExit(OnLoginBonusComplete));
        } else if (m_LoginEnd) {
            // Next is enabled after the state change, because ChangeState disables every button
            // outside STANDBY and SDKCANNEL.
            ChangeState(m_State + 1);
            m_ButtonNext.ButtonEnable = true;
        }
    }

    private void OnLoginBonusComplete(bool isBonus)
    {
        // With no bonus to show, the flow advances at once; otherwise it waits for m_LoginEnd to
        // be picked up by OnLoginBonus.
        if (!isBonus) {
            ChangeState(m_State + 1);
        } else {
            ChangeLoginEnd();
        }
    }

    private void DialogWeiboLogin() {
        GameObject _prefab = (GameObject)Resources.Load("Prefabs/System/DialogForWeibo");
        Instantiate(_prefab);
        EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(2, null, GameString.GetString("WEIBO_LOGINDIALOG"));
        EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
        // Result 1 goes to the Weibo login and result 0 continues with a normal START_PLAY; any
        // other result leaves the state unchanged.
        EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int _result) => {
            if( _result == 1 ) {
                OnPressedWeibo();
            } else if( _result == 0 ) {
                ChangeState(State.START_PLAY);
            }
        });
    }

    //初めの24人のスタンプ用
    private int m_StampDay = 1;                                     //今日のスタンプの数
    /// <summary>
    /// Stamp values are filled by stampGetDelegate and read through the getters below.
    /// </summary>
    private int m_TotalStampDay = 0;                                //スタンプの総数
    private ArrayList m_StampPresentDataList = new ArrayList();     //スタンプのプレゼントリスト
    private ArrayList m_StampItemListDataList = new ArrayList();    //スタンプのアイテムリスト
    public int getStampDay()
    {
        return m_StampDay;
    }
    public int getTotalStampDay()
    {
        return m_TotalStampDay;
    }
    public ArrayList GetstampPresentData_List()
    {
        return m_StampPresentDataList;
    }
    public ArrayList GetstampItemListData_List()
    {
        return m_StampItemListDataList;
    }


    /// <summary>
    /// Retry counter for setCurrentServer's fallback recursion; reset to 0 once it falls back to
    /// the first server.
    /// </summary>
    private int count = 0;

    private void stampGetDelegate(int result,
                        int stampOrder,
                        int stampDay,
                        ArrayList stampPresentDataList,
                        ArrayList stampItemListDataList,
                        int stampGoAround) {

        // A stampOrder of 0 means there is nothing to show, so the flow advances to the next
        // state.
        if (stampOrder != 0)
        {
            // 値の更新
            m_StampPresentDataList = stampPresentDataList;
            m_StampItemListDataList = stampItemListDataList;
            m_StampDay = stampOrder;

            Debug.Log("m_StampDay:" + m_StampDay);

            // Holds the day count as received here; the comment above notes the day is added
            // later, when the reward is collected.
            m_TotalStampDay = stampDay;  // タイトルを通った時点では、現在の日付  > マイページを推すと受け取る時点で日付追加

            Debug.Log("m_TotalStampDay:" + m_TotalStampDay);
            // 影
            m_LoginBonusShadow = (GameObject)Instantiate(Resources.Load("Prefabs/LoginBonus/Shadow"));
            m_LoginBonusShadow.transform.parent = gameObject.transform;
            m_LoginBonusShadow.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, gameObject.transform.position.z - 50);

            // エフェクト用カメラ
            m_LoginCamera = (GameObject)Instantiate(Resources.Load("Prefabs/LoginBonus/m_LoginCamera"));
            m_LoginCamera.transform.parent = transform;

            // ログインボーナス板
            m_LoginBonusObj = (GameObject)Instantiate(Resources.Load("Prefabs/LoginBonus/Ita"));
            m_LoginBonusObj.transform.parent = transform;
            m_LoginBonusObjPos = m_LoginBonusObj.transform.position;
            // The board starts 5 units to the right of its prefab position and is tweened back in
            // 0.5 seconds; loginbonus_obj_Init runs when the tween finishes.
            m_LoginBonusObj.transform.position = new Vector3(m_LoginBonusObj.transform.position.x + 5, m_LoginBonusObj.transform.position.y, m_LoginBonusObj.transform.position.z);

            m_LoginCamera2D = (GameObject)Instantiate(Resources.Load("Prefabs/LoginBonus/LoginCamera2D"));
            m_LoginCamera2D.transform.parent = transform;
            // The 2D camera and bonus UI are shifted 600 units down in local space from their
            // prefab positions.
            m_LoginCamera2D.transform.localPosition = new Vector3(m_LoginCamera2D.transform.localPosition.x, m_LoginCamera2D.transform.localPosition.y - 600, m_LoginCamera2D.transform.localPosition.z);

            m_LoginBonusUI = (GameObject)Instantiate(Resources.Load("Prefabs/LoginBonus/LoginBonusUI"));
            m_LoginBonusUI.transform.parent = transform;
            m_LoginBonusUI.transform.localPosition = new Vector3(m_LoginBonusUI.transform.localPosition.x, m_LoginBonusUI.transform.localPosition.y - 600, m_LoginBonusUI.transform.localPosition.z);
            m_LoginBonusUI.GetComponent<LoginBonusUI>().Open(stampGoAround);

            iTween.MoveTo(m_LoginBonusObj, iTween.Hash(
                        "position", m_LoginBonusObjPos,
                        "time", 0.5f,
                        "easeType", iTween.EaseType.easeOutCirc,
                        "oncomplete", "loginbonus_obj_Init",
                        "oncompletetarget", gameObject
                    )
                );
        } else {
            ChangeState(m_State + 1);
        }
    }

    private void loginbonus_obj_Init() {
        // 射光背景
        m_LoginLightObj = (GameObject)Instantiate(Resources.Load("Prefabs/LoginBonus/lightita"));
        m_LoginLightObj.transform.parent = transform;

        // タイトルボーナスマネージャ
        m_LoginBonusMainObj = (GameObject)Instantiate(Resources.Load("Prefabs/LoginBonus/LoginManager"));
        m_LoginBonusMainObj.transform.parent = transform;

        // 位置リセット
        Destroy(m_LoginBonusObj);

        // A 0-to-1 value tween over one second serves only as a one-second timer before Next is
        // enabled.
        iTween.ValueTo(gameObject, iTween.Hash(
                        "from", 0,
                        "to", 1,
                        "time", 1,
                        "onupdate", "dummy",
                        "oncomplete", "OnLoginbonusWaitTimeComplete"
                    )
                );
    }

    // ログインボーナスを待つ時間が終了時
    private void OnLoginbonusWaitTimeComplete()
    {
        m_ButtonNext.ButtonEnable = true;
    }

    // おしらせ
    private void OnNotification() {
        // The notification window opens only when the player's tutorial id is not NONE; otherwise
        // this state does nothing.
        if ( EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId() != Consts.TUTORIAL_ID.NONE )
        {
            int wk = m_StateSub;

            switch (wk)
            {
                case 0:
                    // Sub-step 0 opens the news page on the current host once and then moves to 1,
                    // so later frames do not open it again.
                    m_StateSub++;
                    GameObject prefab = (GameObject)Resources.Load("Prefabs/System/Notification");
                    Instantiate(prefab);
                    EL_Singleton<NotificationManager>.GetInstance().SetCloseCompleteDelegate(OnNotificationCloseComplete);
                    EL_Singleton<NotificationManager>.GetInstance().Open(AbstractNetworkAction.HOST + "/news/show/", GameString.GetString("NOTIFY_NEWS"));
                    break;

                default:
                    break;
            }
        }
    }
    // おしらせ終了
    private void OnNotificationCloseComplete(string msg, bool isChangeScene) {
        // Advances to VERSION_UP only when closing the notification did not already change scenes.
        if( !isChangeScene ) {
            ChangeState(m_State + 1);
        }
    }

    // バージョンアップのお知らせ
    private void OnVersionUp() {
        int wk = m_StateSub;

        switch( wk ) {
      case 0:
                // When a newer app version exists, a two-button dialog offers the store (result
                // 1); either way the flow then advances to EXIT.
                if( NetworkNative.IsNewVersionAppExists() ) {
                    m_StateSub++;
                    GameObject _prefab = (GameObject)Resources.Load("Prefabs/System/Dialog");
                    Instantiate(_prefab);
                    EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(2, null, GameString.GetString("SYS_NEW_VERSION"));
                    EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
                    EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int result) =>
                    {
                        if (result == 1) {
                            Native.launchMyselfMarket();
                        }
                        ChangeState(m_State + 1);
                    });
                } else {
                    ChangeState(m_State + 1);
                }

                break;

            default:
                break;
        }
    }

    // 少し待ってからSceneを切り替え
    private IEnumerator OnButtonPressTimer() {
        // The wait lets the leave sound play before the scene switch; this object is destroyed
        // right after the new scene is requested.
        yield return new WaitForSeconds(1.5f);

        EL_Singleton<GameManager>.GetInstance().ChangeScene(m_NextScene);
        Destroy(gameObject);
    }
    
    private void OnButtonPressed(EX2D_Button button) {
        GameStart( m_State );
    }
    private void GameStart( State _m_State ){
        // Next only reacts in STANDBY (start authentication) and SDKCANNEL (retry SDK login); in
        // LOGINBONUS and any other state it does nothing.
        switch (_m_State)
        {
            case State.LOGINBONUS:
                break;
            case State.STANDBY:
                ChangeState(State.START_PLAY);
                break;
            case State.SDKCANNEL:
                ChangeState(State.LOGINSDK);
                break;
        }
    }
    private void OnPhoneChangeButton(EX2D_Button button) {
        SetDeviceIdForWeibo();
        // Clears the stored platform login before asking the SDK to log in again, so the relogin
        // does not reuse the old account.
        Singleton<Platform>.Instance.clearLoginInfo();
        Singleton<Platform>.Instance.ReLogin();
    }

    private void OnPressedQuit(EX2D_Button button) {
        Native.applicationQuit();
    }

    public void OnPressedWeibo()
    {
    }

    private void LoginWB(string callBackObject, string callBackMethod)
    {
    }


    private void SetAccountId(string strId)
    {
    }

    private void FirstCheckAssociateByWeiboIdDelegate(int result, string _deviceId, string _weiboId) {
        // On failure, in the two-button dialog result 0 does nothing and any other result re-sends
        // the same Weibo association check.
        if( result < 0 ) {
            Debug.LogError( "FirstCheckAssociateByWeiboIdDelegate : " + result );
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(2, result, (int _result) => {
                /*OKの場合*/
                if( _result == 0 ) {
                } else {
                    NetworkRequestManager.GetInstance().CheckAssociateByWeiboIdStart(new NetworkRequestManager.CheckAssociateByWeiboIdDelegate(FirstCheckAssociateByWeiboIdDelegate), _weiboId);
                }
            });
            return;
        }
        
        // If the server already knows a device id for this Weibo id, that id is used; otherwise a
        // new one is generated and registered before play starts.
        AbstractNetworkAction.WeiboId = _weiboId;
        if( !string.IsNullOrEmpty( _deviceId ) ) {
            AbstractNetworkAction.DeviceIdForWeibo = _deviceId;
            ChangeState(State.START_PLAY);
        } else {
            makeDeviceIdForWeibo();
            NetworkRequestManager.GetInstance().AssociateDeviceIdAndWeiboIdStart(new NetworkRequestManager.AssociateDeviceIdAndWeiboIdDelegate(AssociateDeviceIdAndWeiboIdDelegate), AbstractNetworkAction.DeviceIdForWeibo, AbstractNetworkAction.WeiboId);
        }
    }

    private void AssociateDeviceIdAndWeiboIdDelegate(int result) {
        // On failure, result 0 leaves things as they are and any other result retries the
        // association with the same ids.
        if( result < 0 ) {
            Debug.LogError( "AssociateDeviceIdAndWeiboIdDelegate : " + result );
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(2, result, (int _result) => {
                /*OKの場合*/
                if( _result == 0 ) {
                } else {
                    NetworkRequestManager.GetInstance().AssociateDeviceIdAndWeiboIdStart(new NetworkRequestManager.AssociateDeviceIdAndWeiboIdDelegate(AssociateDeviceIdAndWeiboIdDelegate), AbstractNetworkAction.DeviceIdForWeibo, AbstractNetworkAction.WeiboId);
                }
            });
            return;
        }

        // Play starts only after the server confirms the device id and Weibo id are linked.
        ChangeState(State.START_PLAY);
    }

    private void RecieveFirstWeiboLogin( string _weiboId ) {
        Debug.Log("in RecieveFirstWeiboLogin.");
        // Entry point for a first Weibo login; it asks the server whether this Weibo id already
        // has a device id linked.
        NetworkRequestManager.GetInstance().CheckAssociateByWeiboIdStart(new NetworkRequestManager.CheckAssociateByWeiboIdDelegate(FirstCheckAssociateByWeiboIdDelegate), _weiboId);
    }

    private void CheckAssociateByDeviceIdDelegate(int result, string _deviceId, string _weiboId) {
        
        // On failure, result 0 does nothing and any other result retries the device-id check with
        // the same device id.
        if( result < 0 ) {
            Debug.LogError( "CheckAssociateByDeviceIdDelegate : " + result );
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(2, result, (int _result) => {
                /*OKの場合*/
                if( _result == 0 ) {
                } else {
                    NetworkRequestManager.GetInstance().CheckAssociateByDeviceIdStart(new NetworkRequestManager.CheckAssociateByDeviceIdDelegate(CheckAssociateByDeviceIdDelegate), _deviceId);
                }
            });
            return;
        }
        // A device already linked to Weibo re-logs into Weibo, naming this object and
        // RecieveWeiboLoginUpdateAccount for the callback; an unlinked one gets the confirmation
        // dialogs.
        if( !string.IsNullOrEmpty( _weiboId ) ) {
            LoginWB("TitleMain(Clone)", "RecieveWeiboLoginUpdateAccount");
        } else {
            ConfirmWeiboLogin();
        }
    }

    private void UpdateDeviceIdAndWeiboIdDelegate(int result, string _deviceId, string _weiboId) {
        // Its retry calls CheckAssociateByWeiboIdStart with this method as callback, the same
        // request RecieveWeiboLoginUpdateAccount sends.
        if( result < 0 ) {
            Debug.LogError("UpdateDeviceIdAndWeiboId : " + result );
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(2, result, (int _result) => {
                /*OKの場合*/
                if( _result == 0 ) {
                } else {
                    NetworkRequestManager.GetInstance().CheckAssociateByWeiboIdStart(new NetworkRequestManager.CheckAssociateByWeiboIdDelegate(UpdateDeviceIdAndWeiboIdDelegate), _weiboId);
                }
            });
            return;
        }
        AbstractNetworkAction.WeiboId = _weiboId;
        if( !string.IsNullOrEmpty( _deviceId ) ) {
            AbstractNetworkAction.DeviceIdForWeibo = _deviceId;
            ChangeState(State.START_PLAY);
        } else {
            makeDeviceIdForWeibo();
            NetworkRequestManager.GetInstance().AssociateDeviceIdAndWeiboIdStart(new NetworkRequestManager.AssociateDeviceIdAndWeiboIdDelegate(AssociateDeviceIdAndWeiboIdDelegate), AbstractNetworkAction.DeviceIdForWeibo, AbstractNetworkAction.WeiboId);
        }
    }

    private void RecieveWeiboLoginUpdateAccount( string _weiboId ) {
        NetworkRequestManager.GetInstance().CheckAssociateByWeiboIdStart(new NetworkRequestManager.CheckAssociateByWeiboIdDelegate(UpdateDeviceIdAndWeiboIdDelegate), _weiboId);
    }

    private void makeDeviceIdForWeibo() {
        // The MD5 of the stored device id plus the current game time, so calls made at different
        // times give different ids.
        AbstractNetworkAction.DeviceIdForWeibo = Native.Md5Sum( m_DeviceID + Time.time.ToString() );
    }

    private bool CheckDeviceIdForWeibo() {
        // True only when a Weibo device id is set to a non-empty value.
        if( !string.IsNullOrEmpty( AbstractNetworkAction.DeviceIdForWeibo ) ) {
            return true;
        }
        return false;
    }


    private void ConfirmWeiboLogin() {
        GameObject _prefab = (GameObject)Resources.Load("Prefabs/System/Dialog");
        Instantiate(_prefab);
        EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(2, null, GameString.GetString("WEIBO_LOGINCONFIRM"));
        EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
        EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int result) => {
            // Agreeing (result 1) opens a second confirmation dialog; any other result closes
            // without further action.
            if( result == 1 ) {
                GameObject _prefab2 = (GameObject)Resources.Load("Prefabs/System/Dialog");
                Instantiate(_prefab2);
                EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(2, null, GameString.GetString("WEIBO_LOGINFINALQUESTION"));
                EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
                EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int result2) => {
                });
            }
        });
    }


    private void EmptyAssociate( string strId)
    {
    }


    private void QueryAssociate(string strId)
    {
    }

    private void ConfirmAssociate(string strId)
    {
    }

    [SerializeField] private EX2D_Button m_ButtonNext;
    [SerializeField] private EX2D_Button m_ButtonKishuhen;
    [SerializeField] private EX2D_Button m_ButtonQuit;
    [SerializeField] private EX2D_Button m_ButtonWeibo;



    /* 以下　v1.4.9追加分 */
    [SerializeField] private EX2D_Button m_ButtonSeletor;
    [SerializeField] private ServerListManager m_ServerList;
    /// <summary>
    /// Switches to WAIT so every button is disabled while the list is open; a pick sets
    /// currentServer and its URLs and returns to STANDBY.
    /// </summary>
    private void OnPressedServerSelector(EX2D_Button button) {
        Debug.Log("OnPressedServerSelector");
        ChangeState(State.WAIT);
        m_ServerList.gameObject.SetActive(true);
        m_ServerList.InitializeForServerSelector();
        m_ServerList.Setup();
        m_ServerList.SetServerListData(serverListsDatas, (ServerListData serverData) => {
            m_ServerList.gameObject.SetActive(false);
            // Only the session hosts change here; the stored server id is updated later by
            // SetUserInfo when play starts.
            currentServer = serverData;
            SetServerURL();
            ChangeState(State.STANDBY);
        });
        m_ServerList.OpenList(0.3f);

    }

    private void ChangeState(State _state) {
        // Every state change is logged by name, which helps trace the flow.
        Debug.Log("ChangeState(State."+_state+")");
        m_State = _state;
        // Resetting the sub-step makes each state's one-shot work run again on re-entry.
        m_StateSub = 0;
        switch( m_State ) {
            case State.STANDBY:
                SetButtonEnable(true);
                break;
            case State.SDKCANNEL:
                SetButtonEnable(true);
                break;
            default:
                SetButtonEnable(false);
                break;
        }
    }

    private void SetButtonEnable(bool isEnabled) {
        // Selector, Next, device-change and Quit buttons are always switched together.
        m_ButtonSeletor.ButtonEnable = isEnabled;
        m_ButtonNext.ButtonEnable = isEnabled;
        m_ButtonKishuhen.ButtonEnable = isEnabled;
        m_ButtonQuit.ButtonEnable = isEnabled;
    }


    private bool IsShowKishyuhenButton() {
        // Returns true for exactly five platform ids and false for all others.
        if( Singleton<Platform>.Instance.getPlatformId() == 27 ||
            Singleton<Platform>.Instance.getPlatformId() == 28 ||
            Singleton<Platform>.Instance.getPlatformId() == 33 ||
            Singleton<Platform>.Instance.getPlatformId() == 34 ||
            Singleton<Platform>.Instance.getPlatformId() == 1000) {
            return true;
        }
        return false;
    }
    private void StartGetServerList(bool isLocalList) {
        Debug.Log("StartGetServerList");
        // The cheat marker is cleared before each fetch, so a failed fetch leaves it empty instead
        // of showing the earlier result.
        PlayerPrefs.SetString("haveCheatAPK", string.Empty);
        string fileName = Application.dataPath + "/../server.config";
        // A local list file next to the data folder is read only when isLocalList is true; Update
        // always passes false, so the list comes from the network there.
        if (isLocalList && File.Exists (fileName)) {
			string text = File.ReadAllText (fileName).Trim ();
			List<ServerListData> datas = json (text);
			if (datas != null) {
				checkCheatAPK (text);
				OnGetServerListComplete (datas.ToArray ());
			}
		} else {
			StartCoroutine (GetServerList ());
		}
    }
    private string getServerListUri() {
        // Builds e.g. SERVER_LIST_HOST + "/api/android/5/serverList/3" for native version code 5
        // and platform id 3.
        return AbstractNetworkAction.SERVER_LIST_HOST + "/api/android/" + NetworkNative.getNativeVersionCode() + "/serverList/" + Singleton<Platform>.Instance.getPlatformId();
    }
    /*サーバリストを取得*/
    private IEnumerator GetServerList() {
        Debug.Log("GetServerList");
        string url = getServerListUri();
        Debug.Log("GetServerList::url:" + url);
        WWW www = new WWW(url);
        // The coroutine resumes once the request finishes; the WAIT_SERVER_LIST timeout in Update
        // runs separately.
        yield return www;
        if (www.error != null) {
            Debug.Log("Error:" + www.error);
            // Transport errors and a non-success status both report -50002, which leads to the
            // refetch dialog.
            OnGetServerListError(-50002);
        } else {
            Debug.Log(www.text);
            List<ServerListData> datas = json (www.text);
            if (datas != null) {
			    checkCheatAPK (www.text);
                // The cheat list and the Weibo flag are read from the same response body as the
                // server list.
                checkWeiboEnable(www.text);
			    OnGetServerListComplete (datas.ToArray ());
            }
        }
        www.Dispose();
        www = null;
    }

    private List<ServerListData> json(string text){
        JSONObject json = new JSONObject(text);
        string status = json.GetString("status", string.Empty);
        // Anything but status "success" reports an error and returns null, so callers stop without
        // completing.
        if( !"success".Equals(status) ) {
            OnGetServerListError(-50002);
            return null;
        }
        JSONObject jsonData = json.GetField("data");
        ArrayList wkJsonList = jsonData.list;
        List<ServerListData> datas = new List<ServerListData>();
        foreach( JSONObject wkJson in wkJsonList ) {
            ServerListData data = new ServerListData();
            data.sID = wkJson.GetString("sID", string.Empty);
            // A missing status defaults to -1 and a missing default flag to false; only default ==
            // 1 marks the default server.
            data.status = wkJson.GetInt("status", -1);
            data.statusWords = DecodeString(wkJson.GetString("statusWords", string.Empty));
            data.name = DecodeString(wkJson.GetString("name", string.Empty));
            data.host = wkJson.GetString("uri", string.Empty);
            data.imageHost = wkJson.GetString("image", string.Empty);
            data.isDefault =  ( wkJson.GetInt("default", 0) == 1 );
            datas.Add(data);
        }
        return datas;
    }


    private void OnGetServerListComplete(ServerListData[] datas) {
        serverListsDatas = datas; 
        int length = serverListsDatas.Length;
        // The current server must be chosen before SetServerURL, which returns early while
        // currentServer is null.
        setCurrentServer(datas);
        SetServerURL();
        ChangeState(State.STANDBY);
    }
    private void OnGetServerListError(int status) {
        // STANDBY stops the wait timer and re-enables the buttons; closing the dialog starts a new
        // fetch.
        ChangeState(State.STANDBY);
        EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(1, status, (int _result) => {
            ChangeState(State.GET_SERVER_LIST);
        });
    }
    private void setCurrentServer( ServerListData[] datas ) {
        if( datas.Length > 0 ) {
            foreach( ServerListData data in datas ) {
                // With no stored id the default entry is taken; otherwise the entry with the
                // stored id, and the first match wins.
                if( string.IsNullOrEmpty(m_ServerID) ) {
                    if( data.isDefault ) {
                        currentServer = data;
                        break;
                    }
                } else if( m_ServerID.Equals(data.sID) ) {
                    currentServer = data;
                    break;
                }
            }
            // If nothing matched and no server was chosen before, the stored id is cleared and the
            // search repeats; e.g. with no default entry, the calls with count 0 and 1 retry, and
            // at count 2 the first server is taken and count resets.
            if( currentServer == null ) {
                m_ServerID = string.Empty;
                if( count >= 2 ) {
                    count = 0;
                    currentServer = datas[0];
                } else {
                    count ++;
                    setCurrentServer(datas);
                }
            }
        } else {
            // An empty list is reported as -50002, and closing the dialog refetches.
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(1, -50002, (int _result) => {
                ChangeState(State.GET_SERVER_LIST);
            });
        }
    }

    private void checkCheatAPK(string serverJson) {
        List<string> cheatList = getCheatList(serverJson);
        List<string> installedList = getInstalledList();
        string str = string.Empty;
        // Keeps names found in both lists, ending each with a comma; e.g. cheat list [a, b] and
        // installed [b, c] give "b,".
        foreach( string cheat in cheatList ) {
            foreach( string ins in installedList ) {
                if( ins.Equals(cheat) ) {
                    str = str + cheat + ",";
                }
            }
        }
        PlayerPrefs.SetString( "haveCheatAPK",str);
    }

    private void checkWeiboEnable(string serverJson) {
        JSONObject json = new JSONObject(serverJson);
        EL_Singleton<PlayersStatus>.GetInstance().SetIsShowWeibo( json.GetInt("wb", 0) == 1 );
    }

    private List<string> getCheatList(string text ){
        JSONObject json = new JSONObject(text);
        List<string> cheatList = new List<string>();
        string status = json.GetString("status", string.Empty);
        if( !"success".Equals(status) ) {
            OnGetServerListError(-50002);
            return null;
        }
        // A missing cheatList field gives an empty list, so no app is flagged.
        if( json.HasField("cheatList")) {
            Debug.Log("json[cheatList].Count :" + json["cheatList"].list.Count );
            for( int i = 0, length = json["cheatList"].list.Count; i < length; i++ ) {
                Debug.Log("json[cheatList][i].str :" + json["cheatList"][i].str );
                cheatList.Add(json["cheatList"][i].str);
            }
        } else {
            Debug.Log("no cheatlist field!!!!!");
        }
        return cheatList;
    }
    private List<string> getInstalledList() {
        string rawDatas = Native.getAPKListFromDevice();
        // Splits the comma list from the native side and drops empty entries; e.g. "x,,y," gives
        // [x, y].
        string[] datas = rawDatas.Split(',');
        int size = datas.GetLength(0);
        List<string> cheatList = new List<string>();
		Native.androidLog("size , rawDatas, :" + size +"  "+ rawDatas);
        for( int i = 0; i < size; i++ ) {
            if( !string.IsNullOrEmpty(datas[i]) ) {
                cheatList.Add(datas[i]);
            }
        }
        return cheatList;
    }
    
    private string DecodeString(string encodedText) {
        // Converts the JSON unicode escapes in server names and status texts for display.
        return AbstractData.convertJSONUnicode2UTF8WithoutEncoding(encodedText);
    }
}
