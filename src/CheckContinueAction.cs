/*
 * Asks the item/continue endpoint whether the player may continue and reports the result code
 * together with the player's updated status.
 */
using UnityEngine;
using System.Collections;

public class CheckContinueAction : AbstractNetworkAction {

    
    public virtual void request2Server() {
        url = HOST + "/item/continue";
        openConnection();
    }
    
    protected override void doAction(string rawDecryptedData) {
	    JSONObject jsonObject = decrypt2JSON(rawDecryptedData);
        
        int result = (int)jsonObject.GetField (RESULTDATA).n;
		// A negative result passes a null status. Otherwise the first parsed UserStatus entry is
		// cast and handed over, so the reply must contain at least one.
		if (result < 0) {
			// リザルトデータ不正
    		NetworkRequestManager.GetInstance().recieveCheckContinue(result, null);
    		return;
		}

		ArrayList userStatusArray = JsonManager.parseJson("UserStatus", jsonObject);
		//サーバーから帰ってきたデータの処理
        NetworkRequestManager.GetInstance().recieveCheckContinue(result, (UserStatusData)userStatusArray[0]);
    }
}
