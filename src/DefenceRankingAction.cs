/*
 * Fetches one page of the daily defence ranking and reports it through ReceiveDefenceRanking. A
 * negative result gives null info and an empty list. Otherwise the info is read from the whole
 * reply, and each rankings entry becomes a DefenceRankingData in reply order.
 */
using System.Collections.Generic;

public class DefenceRankingAction : AbstractNetworkAction
{
    public DefenceRankingAction()
    {

	}

	public void request2Server(int pageNo) {
		// startOrder is fixed at 1 and only the page changes. For example, pageNo 3 gives
		// daily?startOrder=1&pageNo=3.
		url = AbstractNetworkAction.HOST + "/defendersranking/daily" + "?" + "startOrder" + "=" + "1" + "&" + "pageNo" + "=" + pageNo;
		
		openConnection();
	}

	protected override void doAction(string rawDecryptedData) {
        DefenceRankingInfoData dataInfo = new DefenceRankingInfoData();
		List<DefenceRankingData> dataList = new List<DefenceRankingData>();
		
		// obj decode
        JSONObject jsonObject = decrypt2JSON(rawDecryptedData);

        // result
        int result = (int)jsonObject.GetField(RESULTDATA).n;

        // errorcheck
        if (result < 0) {
            NetworkRequestManager.GetInstance().ReceiveDefenceRanking(result, null, dataList);
            return;
        }

        // information all decode data
        dataInfo.json2Data(jsonObject);

		// rank data decode
	    if (jsonObject.HasField("rankings")) {
	        JSONObject jsonDatas = jsonObject.GetField("rankings");
	        foreach (JSONObject jsonData in jsonDatas.list) {
	            DefenceRankingData data = new DefenceRankingData();
	            data.Json2Data(jsonData);
	            dataList.Add(data);
	        }
	    }

        NetworkRequestManager.GetInstance().ReceiveDefenceRanking(result, dataInfo, dataList);
    }
}
