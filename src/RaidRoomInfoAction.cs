/// <summary>
/// Fetches the details of one co-op raid room. A non-negative reply is parsed whole into a new
/// RaidRoomInfoData that is kept in data and reported, while a negative result reports null and
/// leaves data as it was.
/// </summary>
public class RaidRoomInfoAction : AbstractNetworkAction
{
	public	RaidRoomInfoData			data;
	public readonly string	POST_DATA_ROOM_ID	= "ri";
	public readonly string	POST_DATA_DB_ID		= "edn";
	
	public RaidRoomInfoAction()
	{
	}
	
	public void request2Server()
	{
		url = HOST + "/coopraidbattle/roominfo";
		openConnection();
	}
	
	protected override void doAction(string rawDecryptedData)
	{
		JSONObject result = decrypt2JSON(rawDecryptedData);
		int resultu = (int)result.GetField(RESULTDATA).n; 
		
		// if result is negative, finish receiving
		if (resultu < 0) {
			NetworkRequestManager.GetInstance().ReceiveRaidGetRoomInfo(resultu, null);
			return;
		}
		
		data = new RaidRoomInfoData();
		data.json2Data(result);

		NetworkRequestManager.GetInstance().ReceiveRaidGetRoomInfo(resultu, data);
	}
	
}
