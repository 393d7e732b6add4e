/*
 * Checks the device's registration state with the server. It first reports any locally stored
 * cheat list, then caches invite and WeChat settings in static fields from the reply. On success
 * it stores the user id in AbstractNetworkAction.userId and reports it, along with any linked quiz
 * or Google account, to NetworkRequestManager.
 */
using UnityEngine;
using System.Collections;

public class CheckRegisterAction : AbstractNetworkAction {
	public int stageId;
	public const string IOS_INVITE_FLAG = "iosInvite";
	public const string IOS_SERIAL_FLAG = "iosSerial";
	public const string WECHAT_APPID_FLAG = "wechatAppId";	// 微信API用のID

	/// <summary>
	/// These statics persist across instances. They keep the last value any reply carried and are
	/// not reset when a later reply omits them.
	/// </summary>
	private static int iosInvite;
	private static int iosSerial;

    private static string wechatAppId = string.Empty;
	public static string getWechatAppId()
	{
		return wechatAppId;
	}

    /// <summary>
    /// True once a reply has supplied a non-empty WeChat app id.
    /// </summary>
    public static bool isWechatAvailable()
    {
        return !wechatAppId.Equals(string.Empty);
    }
	/// <summary>
	/// Any non-zero iosInvite value enables invites; 0, or no reply yet, disables them.
	/// </summary>
	public static bool IsEnableInvite()
	{
		return iosInvite == 0 ? false : true;
	}
	public static bool IsEnableSerialCode()
	{
		return true;
	}
    public void request2Server() {
        url = HOST + "/register/checkregister";
        ArrayList postDataArray = new ArrayList();
		// An empty or missing stored value sends no cheatList field. This also keeps the Remove
		// call below from running on an empty string, where it would throw.
		string haveCheatList = UnityEngine.PlayerPrefs.GetString("haveCheatAPK");
		if (string.IsNullOrEmpty(haveCheatList))
		{
			Debug.Log("no cheat report");
			Native.androidLog("no cheat report");
		}
		else
		{
	        // Drops the last character of the stored list before sending, e.g. a stored "abc;" is
	        // sent as "abc".
	        haveCheatList = haveCheatList.Remove(haveCheatList.Length - 1);
			Debug.Log("report :" + haveCheatList);
			Native.androidLog("report :" + haveCheatList);
        	postDataArray.Add(new PostData("cheatList",haveCheatList));
		}
		
        preparePostData(postDataArray);
        openConnection();
    }
    
    protected override void doAction(string rawDecryptedData) {
	    JSONObject jsonObject = decrypt2JSON(rawDecryptedData);
        // The settings are captured before the result check, so even a failing reply can update
        // them.
        if (jsonObject != null && jsonObject.HasField(IOS_INVITE_FLAG))
		{
			iosInvite = (int)jsonObject.GetField (IOS_INVITE_FLAG).n;
		}
        if (jsonObject != null && jsonObject.HasField(IOS_SERIAL_FLAG))
		{
			iosSerial = (int)jsonObject.GetField (IOS_SERIAL_FLAG).n;
		}
        // WECHAT API用のIDを保持しておきます
        if (jsonObject != null && jsonObject.HasField(WECHAT_APPID_FLAG))
        {
            wechatAppId = jsonObject.GetField(WECHAT_APPID_FLAG).str;
        }
		int result = (int)jsonObject.GetField (RESULTDATA).n;
        if (result < 0) {
            // リザルトデータ不正
            if (jsonObject.HasField (SECONDARY_RESULTDATA)) {
                int errorCode = (int)jsonObject.GetField (SECONDARY_RESULTDATA).n;
                NetworkRequestManager.GetInstance().recieveCheckRegistered(errorCode, 
	                    -1, null);
            } else {
                NetworkRequestManager.GetInstance().recieveCheckRegistered(result, 
	                    -1, null);
            }
            return;
        }

		// The user id is stored statically so later actions can use it, before the receiver is
		// called.
		int userId = (int)jsonObject.GetField (USERID).n;
		AbstractNetworkAction.userId = userId;
		AdvancedUserData advancedUserData = null;
        // QuizUser wins when both account kinds are present, giving type 3; GoogleUser alone gives
        // type 4, and neither leaves advancedUserData null.
        if (jsonObject.HasField("QuizUser")) {
        	advancedUserData = new AdvancedUserData();
			advancedUserData.type = 3;
			advancedUserData.json2Data(jsonObject.GetField("QuizUser"));
		} else if (jsonObject.HasField("GoogleUser")) {
      		advancedUserData = new AdvancedUserData();
			advancedUserData.type = 4;
			advancedUserData.json2Data(jsonObject.GetField("GoogleUser"));
		}

        NetworkRequestManager.GetInstance().recieveCheckRegistered(result, userId, 
                                                                   advancedUserData);
    }
}
