/*
 * Requests the defence history from the host's root path and reports it through
 * ReceiveDefenceHistory. On a negative result it reports null info with an empty list. Otherwise
 * it fills the info from the whole reply and builds one DefenceHistoryData for each HistoryData
 * entry, leaving the list empty when that field is absent.
 */
using System.Collections.Generic;

public class DefenceHistoryAction : AbstractNetworkAction
{
    public DefenceHistoryAction()
    {
    }

	public void request2Server() {
		url = AbstractNetworkAction.HOST + "/";
		
		openConnection();
	}
	
	protected override void doAction(string rawDecryptedData) {
        DefenceHistoryInfoData dataInfo = new DefenceHistoryInfoData();
        List<DefenceHistoryData> dataList = new List<DefenceHistoryData>();

        // obj decode
        JSONObject jsonObject = decrypt2JSON(rawDecryptedData);

        // result
        int result = (int)jsonObject.GetField(RESULTDATA).n;

        // errorcheck
        if (result < 0) {
            NetworkRequestManager.GetInstance().ReceiveDefenceHistory(result, null, dataList);
            return;
        }

        // information all decode
        dataInfo.Json2Data(jsonObject);

        // history data decode
        if (jsonObject.HasField("HistoryData")) {
            JSONObject jsonDatas = jsonObject.GetField("HistoryData");
            // Entries are parsed one by one and kept in reply order.
            foreach (JSONObject jsonData in jsonDatas.list) {
                DefenceHistoryData data = new DefenceHistoryData();
                data.Json2Data(jsonData);
                dataList.Add(data);
            }
        }

        NetworkRequestManager.GetInstance().ReceiveDefenceHistory(result, dataInfo, dataList);
	}

}
