/*
 * Requests the monthly member's daily crystal present and reports through recieveDailyCrystal. It
 * passes -2 as the crystal count on a negative result, and -3 when a successful reply has no
 * crystals field.
 */
using UnityEngine;

public class DailyCrystalAction : AbstractNetworkAction
{
	public DailyCrystalAction()
	{
	}

	//
	// Daily Crystal (月額会員用デイリープレゼント)
	//
	public virtual void request2Server()
	{
		url = AbstractNetworkAction.HOST + "/user/vipmonthgettodayall";
		openConnection();
	}
	
	protected override void doAction(string rawDecryptedData)
	{
		JSONObject jsonObject = decrypt2JSON(rawDecryptedData);
		int result = (int)jsonObject.GetField(RESULTDATA).n; // get resultCode

		if (result < 0) {
			NetworkRequestManager.GetInstance().recieveDailyCrystal(result, -2);
		}
		else {
			if (jsonObject.HasField("crystals")) {
				//updata user status for update ui
				PlayersStatus st = EL_Singleton<PlayersStatus>.GetInstance ();
				// User status is refreshed before the count is reported, and only when crystals
				// are present.
				st.NetworkRequest_UserStatusData(null);
				NetworkRequestManager.GetInstance().recieveDailyCrystal(result, (int)jsonObject.GetField("crystals").n);
			}
			else {
				Debug.Log("!!!!! NO crystals Parameter (use dummy = -3) !!!!!");
				NetworkRequestManager.GetInstance().recieveDailyCrystal(result, -3);
			}
		}
	}

}
