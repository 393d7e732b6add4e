/*
 * Fetches the team defence ranking, which takes no page parameter, and reports it through
 * ReceiveDefenceTeamRanking. A negative result gives null info and an empty list. Otherwise the
 * DefenceRankingInfoData is read from the whole reply, and each rankings entry becomes a
 * DefenceRankingTeamData.
 */
using System.Collections.Generic;

public class DefenceTeamRankingAction : AbstractNetworkAction
{
	public DefenceTeamRankingAction()
    {

	}

	public void request2Server() {
		url = AbstractNetworkAction.HOST + "/defendersranking/team";
		
		openConnection();
	}

	protected override void doAction(string rawDecryptedData) {
        DefenceRankingInfoData dataInfo = new DefenceRankingInfoData();
		List<DefenceRankingTeamData> dataList = new List<DefenceRankingTeamData>();
	
		// obj decode
        JSONObject jsonObject = decrypt2JSON(rawDecryptedData);

        // result
        int result = (int)jsonObject.GetField(RESULTDATA).n;

        // errorcheck
        if (result < 0) {
            NetworkRequestManager.GetInstance().ReceiveDefenceTeamRanking(result, null, dataList);
            return;
        }

        // information all decode data
        dataInfo.json2Data(jsonObject);

        // rank data decode
	    if (jsonObject.HasField("rankings")) {
	        // Without a rankings field the list stays empty, but the info is still reported.
	        JSONObject jsonDatas = jsonObject.GetField("rankings");
	        foreach (JSONObject jsonData in jsonDatas.list) {
	            DefenceRankingTeamData data = new DefenceRankingTeamData();
	            data.Json2Data(jsonData);
	            dataList.Add(data);
	        }
	    }

        NetworkRequestManager.GetInstance().ReceiveDefenceTeamRanking(result, dataInfo, dataList);
    }
}
