/*
 * Wraps the native platform SDK behind one shared instance and keeps the login and app state that
 * the rest of the game reads. InitPlatform records the platform type and branch and passes them to
 * the native side. setLoginInfo, clearLoginInfo and Login keep the in-memory token and hash in
 * step with PlayerPrefs and CryptoPrefs. Most other methods forward a function name and its
 * arguments through Plugin to the Android activity and return what comes back. The stored app
 * name, token and other fields are read later by the purchase, URL and package-name helpers.
 */
using UnityEngine;
using System;

public class Platform : Singleton<Platform>
{
    /// <summary>
    /// Stays at the enum's default value until InitPlatform runs; getPlatformId casts it to int,
    /// and the same number is sent to the native side.
    /// </summary>
    private PLATFORM_TYPE m_Platform;
    public bool needSDKQuitWindow;
    private bool m_bQuit;
    /// <summary>
    /// Holds -1 until InitPlatform sets a branch, so GetPackageName called earlier ends in "-1".
    /// </summary>
    private int m_Branch = -1;
    /// <summary>
    /// An empty value means not logged in, because IsLogin tests only this field.
    /// </summary>
    private string m_PlatformToken = string.Empty;
    /// <summary>
    /// Changed only by SetApp when given a non-empty name; it is sent as the last argument of
    /// BuyItemWithInfo.
    /// </summary>
    private string AppName = string.Empty;
    private string BundleId = string.Empty;
    private string nHash = string.Empty;
    private string fuckError = string.Empty;
    private string fuckUrl = string.Empty;
    private string strImei = string.Empty;
    /// <summary>
    /// Written only by setLoginInfo when a non-empty URL arrives; nothing else in this class sets
    /// it.
    /// </summary>
    private string serverURL = string.Empty;
    /// <summary>
    /// While this is empty, getAppURL builds a default from the platform id instead.
    /// </summary>
    private string appURL = string.Empty;

    public void setFuckError(string str)
    {
        this.fuckError = str;
    }

    public string getFuckError()
    {
        return this.fuckError;
    }

    public void setFuckUrl(string str)
    {
        this.fuckUrl = str;
    }

    public string getFuckUrl()
    {
        return this.fuckUrl;
    }

    public void setStrImei(string str)
    {
        this.strImei = str;
    }

    public string getStrImei()
    {
        return this.strImei;
    }

    public string getServerURL()
    {
        return this.serverURL;
    }

    public void setNHashVal(string hashval)
    {
        nHash = hashval;
    }

    public string getNHashVal()
    {
        return nHash;
    }

    public string getAppURL()
    {
        // With no URL set, the numeric platform id is appended to a fixed base, so platform value
        // 3 gives that base followed by "3".
        return (this.appURL == string.Empty) ? "http://app.example/f.jsp?a=" + Singleton<Platform>.Instance.getPlatformId() : this.appURL;
    }

    public void setAppURL(string url)
    {
        this.appURL = url;
    }

    public int getPlatformId()
    {
        return (int)this.m_Platform;
    }

    public string getPlatformToken()
    {
        return this.m_PlatformToken;
    }

    public PLATFORM_TYPE getPlatform()
    {
        return this.m_Platform;
    }

    public bool getNeedSDKQuitWindow()
    {
        return this.needSDKQuitWindow;
    }

    public int getBranch()
    {
        return this.m_Branch;
    }

    /// <summary>
    /// Resets the token and hash in memory and in both stores, and saves each store so the change
    /// survives a restart.
    /// </summary>
    public void clearLoginInfo()
    {
        this.m_PlatformToken = string.Empty;

        nHash = string.Empty;
        // The stored hash is overwritten with a fixed constant rather than removed, whereas Login
        // deletes the key.
        CryptoPrefs.SetString("nHash", "db16c89f75ed9bff018b3b4a0b2fb5d1");

        CryptoPrefs.Save();
        // Both token keys are blanked so a later start finds no saved credentials.
        PlayerPrefs.SetString("sdktoken", string.Empty);

        PlayerPrefs.SetString("token", string.Empty);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The token is replaced even when data is empty, but url and imei keep their earlier values
    /// when given an empty string. A null url or imei passes the empty test and would be stored.
    /// The token is persisted under "sdktoken".
    /// </summary>
    public void setLoginInfo(string data, string url, string imei)
    {
        Debug.Log("data: " + data + ", url:" + url + ", imei" + imei);

        this.m_PlatformToken = data;

        if (url != string.Empty)
        {
            this.serverURL = url;
        }

        if (imei != string.Empty)
        {
            this.strImei = imei;
        }

        PlayerPrefs.SetString("sdktoken", this.m_PlatformToken);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Returns true in the editor, where no native plugin exists, so editor flows can carry on; on
    /// a device it asks the native side.
    /// </summary>
    public bool IsInitPlatform()
    {
        if (Application.isEditor)
        {
            return true;
        }

        return Plugin.CallFunctionReturnBool("IsInitialized");
    }

    public void InitPlatform(PLATFORM_TYPE platform, int branch, bool needSDKQuitWindow)
    {
        // Must be set before the next line, because getPlatformId reads this field.
        this.m_Platform = platform;
        Native.SetPurchaseType(getPlatformId());
        this.m_Branch = branch;
        this.needSDKQuitWindow = needSDKQuitWindow;

        // The native side is initialized first, and only then is it given the app info for the
        // same platform value.
        Plugin.CallFunctionNoReturn("InitPlatform", (int)this.m_Platform, this.m_Branch);

        Plugin.CallFunctionNoReturn("setAppinfo", (int)this.m_Platform);
        Debug.Log("InitPlatform setAppinfo Finish Tordenix" + this.m_Platform.ToString());
    }

    /// <summary>
    /// Empty arguments leave earlier values in place; a new bundle id is also copied into
    /// Property.BundleIdentifier.
    /// </summary>
    public void SetApp(string AppName, string BundleId)
    {
        if (AppName != string.Empty)
        {
            this.AppName = AppName;
        }

        if (BundleId != string.Empty)
        {
            this.BundleId = BundleId;
            Property.BundleIdentifier = BundleId;
        }
    }

    public void Initialize()
    {
    }

    /// <summary>
    /// Deletes the stored token and hash and saves both stores before asking the native SDK to log
    /// in. The result is not returned here; login success or failure is handled elsewhere.
    /// </summary>
    public void Login()
    {
        Debug.Log("TitleManager ++++++++++++++++\n\n DeleteKeys \n\n");
        Debug.Log("\n\n DeleteKeys \n\n");
        PlayerPrefs.DeleteKey("token");

        // nHashキーを削除
        CryptoPrefs.DeleteKey("nHash");
        nHash = string.Empty;

        PlayerPrefs.Save();
        CryptoPrefs.Save();

        Plugin.CallFunctionNoReturn("Login");
    }

    public void ReLogin()
    {
        Plugin.CallFunctionNoReturn("ReLogin");
    }

    /// <summary>
    /// The login state comes only from the platform token: any non-empty token counts as logged in.
    /// </summary>
    public bool IsLogin()
    {
        return !string.IsNullOrEmpty(this.m_PlatformToken) || !string.IsNullOrEmpty(this.m_PlatformToken);
    }

    public string GetLoginData()
    {
        return Plugin.CallFunctionReturnString("GetLoginData");
    }

    public void EnterPlatformAppCenter()
    {
        Plugin.CallFunctionNoReturn("EnterPlatformAppCenter");
    }

    /// <summary>
    /// Builds the fixed-order argument list for the native purchase function. The price sent is
    /// goodsOrignalPrice, waresId is always 1, and the server, vip and party values are constants.
    /// </summary>
    public void BuyItemWithInfo(string paymentOrder,
                            string goodsId,
                            string goodsName,
                            int goodsPrice,
                            int goodsOrignalPrice,
                            int goodsCount,
                            string sid)
    {
        string mid = AbstractNetworkAction.mId.ToString();
        int price = goodsOrignalPrice;
        int waresId = 1;
        int count = goodsCount;
        // Joins user id, goods id, sid, native version code and "1" with underscores; user 42,
        // goods "g7", sid "s1" and version 10 give "42_g7_s1_10_1".
        string userInfo = string.Format("{0}_{1}_{2}_{3}_{4}", AbstractNetworkAction.userId, goodsId, sid, NetworkNative.getNativeVersionCode(), "1");
        string balance = "0";

        string lv = EL_Singleton<PlayersStatus>.GetInstance().Level.ToString();
        string vip = "None";
        string partyName = "None";
        string roleId = AbstractNetworkAction.userId.ToString();
        string roleName = EL_Singleton<PlayersStatus>.GetInstance().UserName;
        string serverId = "2745";
        string serverName = "1";
        string productId = goodsId; //商品のIDを指定（任意）
        string productName = goodsName; //商品の名称を指定（任意）
        string appName = AppName;

        Debug.Log(string.Format("\n\n\n\n\nmid = {0}\nprice = {1}\nwaresId = {2}\ncount = {3}\nuserInfo = {4}\nbalance = {5}\nlv = {6}\nvip = {7}\npartyName = {8}\nroleId = {9}\nroleName = {10}\nserverId = {11}\nserverName = {12}\nproductId = {13}\nproductName = {14}\nappName = {15}\n\n\n\n\n", mid, price, waresId, count, userInfo, balance, lv, vip, partyName, roleId, roleName, serverId, serverName, productId, productName, appName));

        // Plugin turns every argument into a string, so price and count reach the native side as
        // text; this order must match what the native function expects.
        Plugin.CallFunctionNoReturn("BuyItemWithInfo", mid, price, waresId, count, userInfo, balance, lv, vip, partyName, roleId, roleName, serverId, serverName, productId, productName, appName);
    }

    public void ShowHint(String message)
    {
        Plugin.CallFunctionNoReturn("ShowHint", message);
    }

    /// <summary>
    /// The two overloads differ only in the native function they call. callOk and callCancel are
    /// passed through as names; PluyginNotify passes one of its own method names here.
    /// </summary>
    public void MessageBox(string title, string message, string ok, string callOk, string callCancel)
    {
        Plugin.CallFunctionNoReturn("MessageBoxOne", title, message, ok, callOk, callCancel);
    }

    public void MessageBox(string title, string message, string ok, string cancel, string callOk, string callCancel)
    {
        Plugin.CallFunctionNoReturn("MessageBoxTwo", title, message, ok, cancel, callOk, callCancel);
    }

    public void ShowProgressDialog(string title, string message)
    {
        Plugin.CallFunctionNoReturn("ShowProgressDialog", title, message);
    }

    public void HideProgressDialog()
    {
        Plugin.CallFunctionNoReturn("HideProgressDialog");
    }

    /// <summary>
    /// Goes through Native with the WeChat app id rather than through Plugin.
    /// </summary>
    public void sendToWX(string wxMessage)
    {
        Native.sendToAndroidWX(CheckRegisterAction.getWechatAppId(), wxMessage);
    }

    public void sendToSMS(string smsMessage)
    {
        Plugin.CallFunctionNoReturn("sendToSMS", smsMessage);
    }

    public void enterPersonalCenter()
    {
        Plugin.CallFunctionNoReturn("enterPersonalCenter");
    }

    public int GetNetworkType()
    {
        return Plugin.CallFunctionReturnInt("GetNetworkType");
    }

    public string GetCurrentApn()
    {
        return Plugin.CallFunctionReturnString("GetCurrentApn");
    }

    public void OpenApnSettings()
    {
        Plugin.CallFunctionNoReturn("OpenApnSettings");
    }

    public string GetManufacturer()
    {
        return Plugin.CallFunctionReturnString("GetManufacturer");
    }

    public string GetMachineModel()
    {
        return Plugin.CallFunctionReturnString("GetMachineModel");
    }

    /// <summary>
    /// Reads Unity's SystemInfo without a native call, so it also works in the editor.
    /// </summary>
    public string GetMachineSDKVersion()
    {
        return SystemInfo.operatingSystem;
    }

    public string GetExternalStorageDirectory()
    {
        return Plugin.CallFunctionReturnString("GetExternalStorageDirectory");
    }

    public int GetVersionCode()
    {
        return Plugin.CallFunctionReturnInt("GetVersionCode");
    }

    public string GetVersionName()
    {
        return Plugin.CallFunctionReturnString("GetVersionName");
    }

    /// <summary>
    /// Not a real package name: it is the platform enum name followed by the branch number, for
    /// example the enum name plus "2".
    /// </summary>
    public string GetPackageName()
    {
        return getPlatform().ToString() + m_Branch.ToString();
    }

    public int GetFileVersionCode(string path)
    {
        return Plugin.CallFunctionReturnInt("GetFileVersionCode", path);
    }

    public void InstallApplication(string path)
    {
        Plugin.CallFunctionNoReturn("InstallApplication", path);
    }

    public long GetFreeMemory()
    {
        return Plugin.CallFunctionReturnLong("GetFreeMemory");
    }

    public long GetUsedMemory()
    {
        return Plugin.CallFunctionReturnLong("GetUsedMemory");
    }

    public string queryAllRunningAppInfo()
    {
        return Plugin.CallFunctionReturnString("queryAllRunningAppInfo");
    }

    public long GetTotalMemory()
    {
        // systemMemorySize is in megabytes; the 1024L factors make the multiply run in long, so
        // 4096 MB gives 4294967296 bytes without int overflow.
        return SystemInfo.systemMemorySize * 1024L * 1024L;
    }

    public void Vibrate()
    {
    }

    /// <summary>
    /// Sets the quit flag before asking Unity to quit; Application.Quit has no effect in the
    /// editor.
    /// </summary>
    public void Quit()
    {
        this.m_bQuit = true;
        Application.Quit();
    }

    /// <summary>
    /// Sends the message to the native "submitExtendData" function and logs it.
    /// </summary>
    public void Set_PlayerData(string message)
    {
        Plugin.CallFunctionNoReturn("submitExtendData", message);
        Debug.Log("unity:" + message);
    }
}
