/*
 * Claims the daily VIP login bonus and passes the result with the server's description text to
 * NetworkRequestManager.
 */
using UnityEngine;


/*=======================================
 VIP特典関連 Action class
 =======================================*/
public class VipLoginBonusAction : AbstractNetworkAction {
	public VipLoginBonusAction() : base()
	{
	}

    public virtual void request2Server()
    {
        url = AbstractNetworkAction.HOST + "/user/getvipdailyloginbonus";
        openConnection();
    }

    //VIP特典ログインボーナス
    protected override void doAction( string rawDecryptedData )
    {
        JSONObject resJson = decrypt2JSON(rawDecryptedData);
		int result = (int)resJson.GetField(AbstractNetworkAction.RESULTDATA).n;
		// The description has its JSON Unicode escapes converted and is empty when absent, so
		// failure callbacks also get any text.
		string msg = resJson.HasField("desc") ? AbstractData.convertJSONUnicode2UTF8(resJson.GetField("desc").str) : string.Empty;

		if (result < 0) {
			NetworkRequestManager.GetInstance().recieveVipLoginBonus( result, msg );
			return;
		}

        //プレイヤーステータス更新
        PlayersStatus.GetInstance().NetworkRequest_UserStatusData( null );

		// The player status refresh above runs before this success notification, and only on
		// success.
		NetworkRequestManager.GetInstance().recieveVipLoginBonus( result, msg );
	}
}
