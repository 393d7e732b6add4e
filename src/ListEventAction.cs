/*
 * Fetches the dungeon list and forwards the entries that pass validation, in reply order. A
 * negative result sends an empty list instead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ListEventAction : AbstractNetworkAction
{
    public int evid;
    public const string DUNGEON = "dungeon";
    
    public virtual void request2Server()
	{
		url = HOST + "/dataresponse/dungeonlist";
		openConnection();
	}
	
	protected override void doAction(string rawDecryptedData) 
	{
		JSONObject jo = decrypt2JSON(rawDecryptedData);
		
		int result = (int)jo.GetField(RESULTDATA).n;
		if (result < 0) {
			NetworkRequestManager.GetInstance().recieveListEvent(result, new List<DungeonData>());
			return;
		}
		
        List<DungeonData> dungeonList = new List<DungeonData>();

        // Read without a HasField check once the result is non-negative.
        ArrayList jsonDungeonList = jo.GetField(DUNGEON).list;
        for (int i = 0; i < jsonDungeonList.Count; i++)
        {
			DungeonData dungeonData = new DungeonData();
            dungeonData.json2Data((JSONObject)jsonDungeonList[i]);
			// Invalid dungeons are dropped; with four entries and one invalid, three are passed
			// on.
			if (dungeonData.validateData()) {
				dungeonData.printData();
				dungeonList.Add(dungeonData);
			}
      	}
		NetworkRequestManager.GetInstance().recieveListEvent(result, dungeonList);
	}
}
