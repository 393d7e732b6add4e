/// <summary>
/// Fetches defence room info from defenders/info and reports it through ReceiveDefenceRoomInfo. It
/// passes null on a negative result; otherwise it passes a DefenceRoomInfoData read from the whole
/// reply. request2Server is virtual, so a subclass may replace the url and keep this parsing.
/// </summary>
public class DefenceRoomInfoAction : AbstractNetworkAction
{
	public DefenceRoomInfoAction()
    {
    }

	public virtual void request2Server() {
		url = AbstractNetworkAction.HOST + "/defenders/info";
		
		openConnection();
	}

	protected override void doAction(string rawDecryptedData) {
        DefenceRoomInfoData dataInfo = new DefenceRoomInfoData();

        // obj decode
        JSONObject jsonObject = decrypt2JSON(rawDecryptedData);

        // result
        int result = (int)jsonObject.GetField(RESULTDATA).n;

        // errorcheck
        if (result < 0) {
            NetworkRequestManager.GetInstance().ReceiveDefenceRoomInfo(result, null);
            return;
        }

        // information all decode
        dataInfo.Json2Data(jsonObject);

        // recieve
        NetworkRequestManager.GetInstance().ReceiveDefenceRoomInfo(result, dataInfo);
	}
}
