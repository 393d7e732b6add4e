/*
 * Requests the quest list for stageId and, when the reply carries helper data, replaces the stored
 * helpers before reporting the quests.
 */
using System.Collections;


public class QuestAction : AbstractNetworkAction
{
	public int stageId;
	
	public void request2Server ()
	{
		url = HOST + "/quest/list?stageid=" + stageId;
		// 初回のみ
		if( PlayersStatus.GetInstance().GetTutorialId() <= Consts.TUTORIAL_ID.BATTLE_1 ){
			url += "&reqtutorialhelplist=1";
		}
		// 初回取得する場合
		else if (string.IsNullOrEmpty(GameManager.GetInstance().GetHelperVersion())) {
			url += "&reqhelplist=1"; // 全ヘルパーを取得
		}
		openConnection ();
	}

	protected override void doAction (string rawDecryptedData)
	{
		JSONObject jsonObject = decrypt2JSON (rawDecryptedData);
		int resultu = (int)jsonObject.GetField (RESULTDATA).n; 
		// if result is negative, finish receiving.
		if (resultu < 0) {
			NetworkRequestManager.GetInstance ().recieveQuestDataList (resultu, null);
			return;
		}

		// ヘルパー取得があったら保存
		ArrayList helpParamList = JsonManager.parseJson("helpinfo", jsonObject);
		// helpinfo is used only when it has at least two entries: the version string, then a
		// HelperData array.
		if( helpParamList != null && helpParamList.Count >= 2 ){
			string helpVer = (string)helpParamList[0];
			HelperData[] helpers = (HelperData[])helpParamList[1];
			// ヘルパー情報を削除し、保存
			GameManager.GetInstance().DeleteHelpers();
			GameManager.GetInstance().SetHelperVersion( helpVer );
			GameManager.GetInstance().SetHelpers( helpers );
		}

		ArrayList questDataList = JsonManager.parseJson ("Quest", jsonObject);
		NetworkRequestManager.GetInstance ().recieveQuestDataList (resultu, questDataList);
	}
}
