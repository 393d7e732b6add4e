/*
 * Loads the co-op raid portal. On success it reports the first UserStatus entry and a
 * RaidPortalData parsed from the whole reply, which is also kept in data; a negative result
 * reports two nulls.
 */
using System.Collections;

public class RaidPortalAction : AbstractNetworkAction
{
	private const string		USER_STATUS			= "UserStatus";
	public UserStatusData userData;
	public RaidPortalData data;
	
	public RaidPortalAction()
	{
	}
	
	public void request2Server()
	{
		url = HOST + "/coopraid/portal";
		openConnection();
	}
	
	protected override void doAction(string rawDecryptedData)
	{
		JSONObject result = decrypt2JSON(rawDecryptedData);
		int resultu = (int)result.GetField(RESULTDATA).n; 
		
		// if result is negative, finish receiving.
		if (resultu < 0) {
			NetworkRequestManager.GetInstance().ReceiveRaidPortal(resultu, null, null);
			return;
		}

		// At least one UserStatus entry is required, since index 0 is read.
		ArrayList userStatusList = JsonManager.parseJson( USER_STATUS, result );
		
		data = new RaidPortalData();
		data.json2Data(result);
		
		NetworkRequestManager.GetInstance().ReceiveRaidPortal(resultu, (UserStatusData)userStatusList[0], data);
	}
}
