/// <summary>
/// Creates a co-op raid room by parsing the whole reply into a new RaidRoomData that is kept in
/// data and reported. A negative result is reported with null and leaves data as it was.
/// </summary>
public class RaidCreateRoomAction : AbstractNetworkAction
{
	public RaidRoomData		data;
	public readonly string	POST_DATA_DIFFICULTY	= "dif";
	
	public RaidCreateRoomAction()
	{
	}
	
	public void request2Server()
	{
		url = HOST + "/coopraidbattle/createroom";
		openConnection();
	}
	
	protected override void doAction(string rawDecryptedData)
	{
		JSONObject result = decrypt2JSON(rawDecryptedData);
		int resultu = (int)result.GetField(RESULTDATA).n; 
		
		// if result is negative, finish receiving
		if (resultu < 0) {
			NetworkRequestManager.GetInstance().ReceiveRaidCreateRoom(resultu, null);
			return;
		}
		
		data = new RaidRoomData();
		data.json2Data(result);

		NetworkRequestManager.GetInstance().ReceiveRaidCreateRoom(resultu, data);
	}
	
}
