/*
 * Decodes login status, where any nonzero integer means logged in, and only then parses the login
 * time from its string form.
 */
using UnityEngine;

public class RaidLoginStatusData : ReceiveDataBase
{
	public long loginTime;	//!< ログイン時間

	public RaidLoginStatusData()
	{
	}

	/// <summary>
	/// ログイン
	/// </summary>
	public bool IsLogin { get; set; }

	public override void Deserialize(JSONObject jsonObj)
	{
		IsLogin = (jsonObj.GetInt(WebSocketBase.PKT_K_LOGIN_STATUS, 0) == 0)? false : true;

		// IsLoginがtrueのときはloginTimeが正式な値になる
		if (IsLogin)
		{
			// On a parse failure TryParse leaves loginTime at 0; when IsLogin is false the
			// previous loginTime is kept.
			bool sts = long.TryParse(jsonObj.GetString(WebSocketBase.PKT_K_LOGIN_TINE, string.Empty), out loginTime);
			if (!sts)
			{
				Debug.Log("Login Time Parse error!");
			}
		}
	}
}
