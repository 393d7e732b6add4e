/*
 * Fetches one page of the total defence ranking and reports it through ReceiveDefenceTotalRanking,
 * parsing it the same way as the daily ranking. A negative result gives null info and an empty
 * list. Otherwise the info is read from the whole reply, plus one DefenceRankingData per rankings
 * entry in reply order.
 */
using System.Collections.Generic;

public class DefenceTotalRankingAction : AbstractNetworkAction
{
    public DefenceTotalRankingAction()
    {

	}

	public void request2Server(int pageNo) {
		// startOrder is always 1 and pageNo is added as given. For example, pageNo 2 gives
		// total?startOrder=1&pageNo=2.
		url = AbstractNetworkAction.HOST + "/defendersranking/total" + "?" + "startOrder" + "=" + "1" + "&" + "pageNo" + "=" + pageNo;
		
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
            NetworkRequestManager.GetInstance().ReceiveDefenceTotalRanking(result, null, dataList);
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

        NetworkRequestManager.GetInstance().ReceiveDefenceTotalRanking(result, dataInfo, dataList);
    }
}
