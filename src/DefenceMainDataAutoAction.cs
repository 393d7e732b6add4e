/*
 * Fetches defence room data from defenders/autoinfo and reports the room, its enemies and its
 * board log through ReceiveDefenceMainAuto. A negative result gives null room data and empty
 * lists. On success the room is read from the whole reply. Each info entry becomes a
 * DefenceEnemyData and each board entry a DefenceLogData, and an absent field leaves its list
 * empty.
 */
using System.Collections.Generic;

public class DefenceMainDataAutoAction : AbstractNetworkAction
{
	public DefenceMainDataAutoAction()
    {
    }

	public void request2Server() {
		url = AbstractNetworkAction.HOST + "/defenders/autoinfo";
		
		openConnection();
	}

	protected override void doAction(string rawDecryptedData) {
        DefenceRoomData dataInfo = new DefenceRoomData();
        List<DefenceEnemyData> enemyList = new List<DefenceEnemyData>();
        List<DefenceLogData> logList = new List<DefenceLogData>();

        // obj decode
        JSONObject jsonObject = decrypt2JSON(rawDecryptedData);

        // result
        int result = (int)jsonObject.GetField(RESULTDATA).n;

        // error check
        if (result < 0) {
            NetworkRequestManager.GetInstance().ReceiveDefenceMainAuto(result, null, enemyList, logList);
            return;
        }

        // data information decode
        dataInfo.Json2Data(jsonObject);

	    // enemy data decode
	    if (jsonObject.HasField("info")) {
	        System.Collections.ArrayList jsonDatas = jsonObject.GetField("info").list;
	        foreach (JSONObject jsonData in jsonDatas) {
	            DefenceEnemyData data = new DefenceEnemyData();
	            data.Json2Data(jsonData);
                // Each enemy gets the room id copied onto it, so the room data must be parsed
                // before this loop.
                data.roomID = dataInfo.roomID;
	            enemyList.Add(data);
	        }
	    }

        // board data decode
        if (jsonObject.HasField("board")) {
            System.Collections.ArrayList jsonDatas = jsonObject.GetField("board").list;
            foreach (JSONObject jsonData in jsonDatas) {
                DefenceLogData data = new DefenceLogData();
                data.Json2Data(jsonData);
                logList.Add(data);
            }
        }

        NetworkRequestManager.GetInstance().ReceiveDefenceMainAuto(result, dataInfo, enemyList, logList);
	}

}
