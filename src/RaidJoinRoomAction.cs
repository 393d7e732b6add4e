/// <summary>
/// Enters a co-op raid room. A non-negative reply is parsed whole into a new RaidRoomData that is
/// kept in data and reported, while a negative result is reported with null and leaves data
/// unchanged.
/// </summary>
public class RaidJoinRoomAction : AbstractNetworkAction
{
	public RaidRoomData		data;
	public readonly string	POST_DATA_ROOM_ID	= "ri";
	public readonly string	POST_DATA_DB_ID		= "edn";
	
	public RaidJoinRoomAction()
	{
	}
	
	public void request2Server()
	{
		url = HOST + "/coopraidbattle/enterroom";
		openConnection();
	}
	
	protected override void doAction(string rawDecryptedData)
	{
		JSONObject result = decrypt2JSON(rawDecryptedData);
		int resultu = (int)result.GetField(RESULTDATA).n; 
		
		// if result is negative, finish receiving
		if (resultu < 0) {
			NetworkRequestManager.GetInstance().ReceiveRaidJoinRoom(resultu, null);
			return;
		}
		
		data = new RaidRoomData();
		data.json2Data(result);
		
		NetworkRequestManager.GetInstance().ReceiveRaidJoinRoom(resultu, data);
	}
}
