/*
 * Receives string callbacks that the native SDK sends by method name and stays alive across
 * scenes. Login success reads login data from Platform, checks that it has three pipe-separated
 * fields, stores the device id and IMEI, and tells TitleManager. Failure, exit and logout clear
 * the login info instead. Payment callbacks pass a purchase id to ItemShop.buyItem. The quit path
 * runs from a double Escape press or a native dialog into OnMessageApplicationQuit, which either
 * asks the SDK for its quit window or quits directly.
 */
using UnityEngine;
using System;

public class PluyginNotify : MonoBehaviour
{

    public string defaultid = "moyotest01";

    protected static PluyginNotify _instance = null;

    /// <summary>
    /// Creates a GameObject with this component when none exists. AddComponent runs Awake at once,
    /// which sets _instance; the getter then assigns the same object.
    /// </summary>
    public static PluyginNotify instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("PluyginNotify");
                _instance = go.AddComponent<PluyginNotify>();
            }
            return _instance;
        }
    }


    /// <summary>
    /// Keeps the first instance; a later one does not replace it, but it is still kept across scene
    /// loads.
    /// </summary>
    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        DontDestroyOnLoad(this.gameObject);
    }

    /// <summary>
    /// Starting at -100 means the first Escape press can never count as a double press.
    /// </summary>
    private float lastTimeClickQuit = -100.0f;

    /// <summary>
    /// This class has no Update, so another component must call this every frame. Presses at 10.0 s
    /// and 10.9 s are 0.9 s apart, which is under 1.3, so the second one quits. The timestamp is
    /// updated on every press.
    /// </summary>
    public void UpdateInput()
    {
        // 按下返回键.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (Time.time - lastTimeClickQuit < 1.3f)
            {
                OnMessageApplicationQuit(string.Empty);
            }
            lastTimeClickQuit = Time.time;
        }
    }

    void PlayerLoginReturn(string message)
    {
    }

    void PlayerLoginExit(string message)
    {
        Platform.Instance.ShowHint(message);
        EL_Singleton<TitleManager>.GetInstance().SdkLoginCannel();
    }

    void PlayerXinMeiQuit()
    {
        // The OK callback name is this class's OnMessageApplicationQuit; cancel passes an empty
        // name.
        Singleton<Platform>.Instance.MessageBox("quitTitle", "quitMessage", "quitOk", "quitCancel", "OnMessageApplicationQuit", string.Empty);
    }

    void PayFinish(string param)
    {
        // The parameter is passed on unchanged as the purchase id.
        ItemShop.buyItem(param, 0);
    }

    void PayPreFinish(string param)
    {
    }

    /// <summary>
    /// Splits on '|' and requires exactly count fields: with count 3, "a|b|c" passes, while "a|b"
    /// and "a|b|c|" (four fields) fail. param is overwritten whenever the message is non-empty,
    /// even on failure. A null or empty message leaves param untouched.
    /// </summary>
    bool CheckMessage(string message, int count, ref string[] param)
    {
        if (!string.IsNullOrEmpty(message))
        {
            param = message.Split('|');

            if (param.Length != count)
            {   // メッセージ数がおかしい場合は、何もしない
                return false;
            }
            return true;
        }
        return false;
    }

    void PlayerBackToLogin()
    {
    }
    // メッセージ受信。ログインSuccess.
    public void PlayerLoginSuccess(string message)
    {
        Debug.Log("Platform.Instance.getPlatform() = " + Singleton<Platform>.Instance.getPlatform().ToString());

        // Old token and hash are cleared before the new login data is read. This path does not set
        // a new token.
        Singleton<Platform>.Instance.clearLoginInfo();

        // ログイン情報を取得する = DeviceID, URL, IMEI。
        string mes = Singleton<Platform>.Instance.GetLoginData();
        Debug.Log(string.Format("登录成功 : {0}  LoginData : {1}", message, mes));
        Debug.Log("mes:" + mes);
        string[] param = null;

        // mes の形式を調べて、保存処理
        // mes => loginData(DeviceID) + |deliveryUrl + |IMEI.
        if (CheckMessage(mes, 3, ref param))
        {
            Singleton<Platform>.Instance.ShowHint(message);
            // Only the device id and IMEI are stored; the URL in param[1] is only logged.
            CryptoPrefs.SetString("deviceId", param[0]);
            CryptoPrefs.SetString("imei", param[2]);
            CryptoPrefs.Save();
            Debug.Log("SdkLoginSuc:" + param[0] + ",URL:" + param[1] + ",imei:" + param[2]);

            Debug.Log("PlayerLoginSuccess, Success ++++++++++++++++++++");

            EL_Singleton<TitleManager>.GetInstance().SdkLoginSuc();
        }
        else
        {
            Debug.Log("PlayerLoginSuccess, failed++++++++++++++++++++");
            EL_Singleton<TitleManager>.GetInstance().SdkLoginCannel();
        }
    }

    void PlayerLoginFaild(string message)
    {
        Singleton<Platform>.Instance.ShowHint(message);
        // クリアする。削除しない。原因は、ログイン成功して、たまに、ログアウトしちゃうことがある。
        Singleton<Platform>.Instance.clearLoginInfo();
        Debug.Log("PlayerLoginFaild, failed++++++++++++++++++++");
        EL_Singleton<TitleManager>.GetInstance().SdkLoginCannel();
    }    
    

	// 明示的なログアウト。
    void PlayerLogout(string message)
    {
        {
            Singleton<Platform>.Instance.clearLoginInfo();
        }
    }

    void PlayerPayReturn(string message)
    {
    }

    void PlayerPaySucceed(string message)
    {
        if (!string.IsNullOrEmpty(message))
        {
            // The message content is not used; the purchase id comes from ShopManager. An empty
            // message sends an empty id instead.
            ItemShop.buyItem( EL_Singleton<ShopManager>.GetInstance().GetPurchaseIdString(), 0 );
        }
        else
        {
            ItemShop.buyItem(string.Empty, 0);
        }
    }

    void UpdateVersionSucceed(string message)
    {
    }

    void UpdateVersionFail(string message)
    {
        {
            Singleton<Platform>.Instance.ShowHint("checkFail");
        }
    }

    // 按下返回按钮，	Java->Native
    void OnMessageApplicationQuit(string notifymsg)
    {
        // When the SDK supplies its own quit window, the native SDKQuit handles it; otherwise the
        // game quits at once.
        if (Singleton<Platform>.Instance.getNeedSDKQuitWindow())
        {
            Debug.Log("OnMessageApplicationQuit");
            Plugin.CallFunctionNoReturn("SDKQuit");
        }
        else
        {
            OnSDKQuitApplication(string.Empty);
        }
    }

    // SDK 終了
    void OnSDKQuitApplication(string notifymsg)
    {
        Debug.Log("OnSDKQuitApplication");
        Platform.Instance.Quit();
    }

    void OnSDKQuitCancel(string notifymsg)
    {
        Debug.Log("OnSDKQuitCancel");
    }

    void OnResume()
    {
        Debug.LogError("\n\n\n\nOnApplicationResume!!!");
    }

    void OnMemoryOK()
    {
    }

    /// <summary>
    /// Cancelling the memory prompt, a failed version check and cancelling the game-killer check
    /// all end the application.
    /// </summary>
    void OnMemoryCancel()
    {
        Platform.Instance.Quit();
    }

    void OnCheckVersionFail()
    {
        Platform.Instance.Quit();
    }

    void OnMessageCheckGameKillerOK()
    {
    }

    void OnMessageCheckGameKillerCancel()
    {
        Platform.Instance.Quit();
    }

    // アカウントチェンジボタン
    public void ChangeAccount(string message)
    {
        Debug.Log("ChangeAccount step 1++++++++++++++++++++");
        
        EL_Singleton<GameManager>.GetInstance().m_bChangeAccountFor32 = true;

        EL_Singleton<GameManager>.GetInstance().DestroyTopMenu();
        EL_Singleton<GameManager>.GetInstance().DestroyBottomMenu();

        EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.TITLE_MAIN);

        Debug.Log("ChangeAccount step 2++++++++++++++++++++");

        Singleton<Platform>.Instance.clearLoginInfo();

        Debug.Log("ChangeAccount step 3++++++++++++++++++++");
    }

}
