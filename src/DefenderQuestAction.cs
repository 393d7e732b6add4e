/*
 * Fetches the quest for one defence enemy in a room and reports it through
 * recieveDefenderQuestData. On success it takes the first parsed Quest and builds one
 * DefenceQuestMemberData per defmember entry. When helpinfo parses to at least two entries, it
 * stores the helper version and helpers in GameManager before reporting. A negative result reports
 * a null quest with an empty member list.
 */
using System.Collections;
using System.Collections.Generic;

public class DefenderQuestAction : AbstractNetworkAction
{
    public DefenderQuestAction()
    {
    }

    public void request2Server(long roomID, int enemy_unique_id)
    {
        // enemy_unique_id is sent as esid and roomID as rmid. For example, 12 and 34 give
        // quest/list?esid=12&rmid=34.
        url = AbstractNetworkAction.HOST + "/quest/list" + "?" + "esid" + "=" + enemy_unique_id + "&" + "rmid" + "=" + roomID;

        openConnection();
    }

    protected override void doAction(string rawDecryptedData)
    {
        // obj decode
        JSONObject jsonObject = decrypt2JSON(rawDecryptedData);

        // member data
        List<DefenceQuestMemberData> memberDataList = new List<DefenceQuestMemberData>();

        // result
        int result = (int)jsonObject.GetField(RESULTDATA).n;

        // errorcheck
        if (result < 0) {
            NetworkRequestManager.GetInstance().recieveDefenderQuestData(result, null, memberDataList);
            return;
        }

        // initialization resultData
        QuestData questData = (QuestData)JsonManager.parseJson("Quest", jsonObject)[0];
        
        // quest member decode
        if(jsonObject.HasField("defmember") == true){
            ArrayList jsonDatas = jsonObject.GetField("defmember").list;
            foreach (JSONObject jsonData in jsonDatas) {
                DefenceQuestMemberData data = new DefenceQuestMemberData();
                data.Json2Data(jsonData);
                memberDataList.Add(data);
            }
        }

		//助っ人のバージョンと配置場所などを保持する
		ArrayList helpInfoArray = JsonManager.parseJson("helpinfo", jsonObject);

		// helpinfo is read by position: entry 0 must be the version string and entry 1 the helper
		// array, or the casts throw.
		if (helpInfoArray != null && helpInfoArray.Count >= 2) {
			string helpVersion = (string)helpInfoArray[0];
			HelperData[] helpers = (HelperData[])helpInfoArray[1];

			EL_Singleton<GameManager>.GetInstance().SetHelperVersion(helpVersion);
			EL_Singleton<GameManager>.GetInstance().SetHelpers(helpers);
		}

        NetworkRequestManager.GetInstance().recieveDefenderQuestData(result, questData, memberDataList);
    }
}
