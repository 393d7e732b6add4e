/*
 * Sets or checks the parental password depending on type, and reports the status and any returned
 * UserStatusData through recieveParentalPassword.
 */
using UnityEngine;

public class ParentalPasswordAction : AbstractNetworkAction
{
	/**
	 * 新規or上書き.
	 */
	public const int TYPE_SETORUPDATEPASSWORD = 0;
    /**
	 * チェック.
	 */
	public const int TYPE_CHECKPASSWORD = 1;
	
	/// <summary>
	/// タイプ（保存か認証かの判定に使用）
	/// </summary>
	public int type; 
	
	public void request2Server()
	{
		// Only TYPE_CHECKPASSWORD selects the check endpoint; 0 and any other value go to
		// setpassword.
		if( type == TYPE_CHECKPASSWORD )
		{
			url = HOST + "/parentalpassword/checkpassword";
		}
		else
		{
			url = HOST + "/parentalpassword/setpassword";			
		}

		openConnection();
	}
	
	protected override void doAction( string rawDecryptedData )
	{
		JSONObject jsonObject = decrypt2JSON(rawDecryptedData);
		
		int resultStatus = (int)jsonObject.GetField (RESULTDATA).n;
		
		if (resultStatus < 0) 
		{			
			// On failure the secondary status, when present, replaces the primary one, and no user
			// data is sent.
			if( jsonObject.HasField(SECONDARY_RESULTDATA ) )
			{
				resultStatus = (int)jsonObject.GetField (SECONDARY_RESULTDATA).n;				
			}
			
			NetworkRequestManager.GetInstance().recieveParentalPassword(resultStatus, null);
		}
		else
		{
			UserStatusData userData = null;
	
			// UserStatus is optional; without it a successful reply carries null user data.
			if( jsonObject.HasField("UserStatus") )
			{
				userData = new UserStatusData();
				userData.json2User(jsonObject.GetField("UserStatus"));
			}

			NetworkRequestManager.GetInstance().recieveParentalPassword(resultStatus, userData);
		}
	}
}
