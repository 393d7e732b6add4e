/*
 * Lists the quests of one event dungeon and refreshes the cached helper data. The request asks for
 * the helper list only when no helper version is stored. If the reply has helper info with at
 * least two entries, the cache is cleared and refilled with the new version and helpers. Valid
 * quests are forwarded in order; a negative result sends null instead of a list.
 */
using System.Collections;
using UnityEngine;

public class ListEventDungeonAction : AbstractNetworkAction
{
    public int evid;
    public const string QUEST = "Quest";
    
    public virtual void request2Server()
	{
		// evid must be set before this call; it is sent as a query parameter.
		url = HOST + "/dungeon/list?evid=" + evid;
        if (string.IsNullOrEmpty(GameManager.GetInstance().GetHelperVersion()))
        {
            url += "&reqhelplist=1";
        }
		openConnection();
	}
	
	protected override void doAction(string rawDecryptedData) 
	{
		JSONObject jo = decrypt2JSON(rawDecryptedData);
		
		int result = (int)jo.GetField(RESULTDATA).n;
		if (result < 0)
		{
		    NetworkRequestManager.GetInstance().recieveListEventDungeon(result, null);
		    return;
		}

	    {
	        ArrayList helpInfoData = JsonManager.parseJson("helpinfo", jo);
	        // Entry 0 is read as the version string and entry 1 as the helper array.
	        if (helpInfoData != null && helpInfoData.Count >= 2)
	        {
	            string helpVersion = (string)helpInfoData[0];
	            HelperData[] helpers = (HelperData[])helpInfoData[1];
                // Old helpers are cleared before the new version and helpers are stored.
                GameManager.GetInstance().DeleteHelpers();
                GameManager.GetInstance().SetHelperVersion(helpVersion);
                GameManager.GetInstance().SetHelpers(helpers);
	        }
	    }

	    ArrayList questList = new ArrayList();
		
		ArrayList jsonQuestList = jo.GetField(QUEST).list;
		for (int i = 0; i < jsonQuestList.Count; i++)
		{
		    QuestDataForEventDungeon questData = new QuestDataForEventDungeon();
		    questData.json2Data((JSONObject)jsonQuestList[i]);
			// Quests that fail validation are left out.
			if (questData.validateData()) {
				questData.printQuest();
				questList.Add(questData);
			}
		}
		
		NetworkRequestManager.GetInstance().recieveListEventDungeon(result, questList);
	}
}
