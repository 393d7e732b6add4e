/// <summary>
/// Fetches the co-op raid room list. A non-negative reply is parsed whole into a new
/// RaidRoomListData that is kept in data and reported, and a negative result reports null without
/// touching data.
/// </summary>
public class RaidRoomListAction : AbstractNetworkAction
{
	public RaidRoomListData data;
	public readonly string	POST_DATA_DIFFICULTY	= "dif";
	
	public RaidRoomListAction()
	{
	}
	
	public void request2Server()
	{
		url = HOST + "/coopraidbattle/roomlist";
		openConnection();
	}
	
	protected override void doAction(string rawDecryptedData)
	{
		JSONObject result = decrypt2JSON(rawDecryptedData);
		int resultu = (int)result.GetField(RESULTDATA).n; 
		
		// if result is negative, finish receiving
		if (resultu < 0) {
			NetworkRequestManager.GetInstance().ReceiveRaidGetRoomList(resultu, null);
			return;
		}

		data = new RaidRoomListData();
		data.json2Data(result);
		
		NetworkRequestManager.GetInstance().ReceiveRaidGetRoomList(resultu, data);
	}
}
