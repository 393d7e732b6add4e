/// <summary>
/// Starts a co-op raid battle: a negative result is reported with null, otherwise the full reply
/// becomes a new RaidLockRoomData that is stored in data and reported.
/// </summary>
public class RaidLockRoomAction : AbstractNetworkAction
{
	public RaidLockRoomData data;
	public RaidLockRoomAction()
	{
	}
	
	public void request2Server()
	{
		url = HOST + "/coopraidbattle/start";
		openConnection();
	}
	
	protected override void doAction(string rawDecryptedData)
	{
		JSONObject result = decrypt2JSON(rawDecryptedData);
		int resultu = (int)result.GetField(RESULTDATA).n;
		if (resultu < 0) {
			NetworkRequestManager.GetInstance().ReceiveRaidLockRoom(resultu, null);
			return;
		}
		data = new RaidLockRoomData();
		data.json2Data(result);
		NetworkRequestManager.GetInstance().ReceiveRaidLockRoom(resultu, data);
	}
}
