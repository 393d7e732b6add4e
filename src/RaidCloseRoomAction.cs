/// <summary>
/// Finishes a co-op raid battle: a negative result is reported with null data, otherwise the whole
/// reply is parsed into a new RaidCloseRoomData that is kept in data and reported.
/// </summary>
public class RaidCloseRoomAction : AbstractNetworkAction
{
	public RaidCloseRoomData data;
	public RaidCloseRoomAction()
	{
	}
	
	public void request2Server()
	{
		url = HOST + "/coopraidbattle/finish";
		openConnection();
	}
	
	protected override void doAction(string rawDecryptedData)
	{
		JSONObject result = decrypt2JSON(rawDecryptedData);
		int resultu = (int)result.GetField(RESULTDATA).n;
		if (resultu < 0) {
			NetworkRequestManager.GetInstance().receiveRaidCloseRoom(resultu, null);
			return;
		}
		data = new RaidCloseRoomData();
		data.json2Data(result);
		NetworkRequestManager.GetInstance().receiveRaidCloseRoom(resultu, data);
	}
}
