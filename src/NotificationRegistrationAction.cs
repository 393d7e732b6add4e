/*
 * Sends the notification registration request and reports a single status through
 * recieveNotificationRegistration.
 */
using UnityEngine;

public class NotificationRegistrationAction : AbstractNetworkAction
{
    /// <summary>
    /// ポストデータ：移行トークン
    /// </summary>
    public const string POSTDATA_MAINTOKEN = "mainToken";
    
    /// <summary>
    /// ポストデータ：デバイストークン
    /// </summary>
    public const string POSTDATA_REGISTRATIONID = "registerId";

    public const string POSTDATA_CLIENTVER = "clientVer";
    
    /// <summary>
    /// 通知登録リクエスト
    /// </summary>
    public void request2Server()
    {
        url = HOST + "/notification/register";
        openConnection();
    }

    /// <summary>
    /// Http get message to obj
    /// </summary>
    /// <param name="rawDecryptedData">rawDecryptedData</param>
    protected override void doAction(string rawDecryptedData)
    {
        JSONObject jsonObject = decrypt2JSON(rawDecryptedData);
        int resultStatus = (int)jsonObject.GetField (RESULTDATA).n;
        if (resultStatus < 0) 
		{
			NetworkRequestManager.GetInstance().recieveNotificationRegistration (resultStatus);
			return;
		}
		// Only a positive result consults the secondary status, and a negative secondary value
		// replaces it, e.g. result 1 with secondary -2 reports -2; a result of 0 is reported
		// unchanged.
		if (resultStatus > 0) 
		{
			if( jsonObject.HasField(SECONDARY_RESULTDATA) )
			{
				int secondaryResultStatus = (int)jsonObject.GetField (SECONDARY_RESULTDATA).n;

				if (secondaryResultStatus < 0) 
				{
					NetworkRequestManager.GetInstance().recieveNotificationRegistration (secondaryResultStatus);
					return;
				}
			}
		}
		
		// Reached for a zero result, or for a positive one without a negative secondary status.
		NetworkRequestManager.GetInstance().recieveNotificationRegistration (resultStatus);
    }
}
