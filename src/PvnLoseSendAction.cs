/*
 * Reports a lost PvN battle and passes the server's reply on. preparePostData encrypts a JSON body
 * holding the quiz logs, the lose type and step data into encryptedPostData, and request2Server
 * sets the URL and opens the connection. doAction reports a negative result with nulls. Otherwise
 * it parses user status, the player's PvN and event results and any level-ups for the callback.
 */
using System.Collections;

public class PvnLoseSendAction : BattleLogSendAction
{
	public const string PVNRESULT_DATA = "Pvn";
	public const string USERRESULT_DATA = "user";

	public const string POSTDATA_QUIZRESULTLIST = "qr";
	public const string POSTDATA_QUIZTIMELIST 	= "qt";

	public override void request2Server ()
	{
		url = HOST + "/battlelog/pvnlose";
		openConnection ();
	}
	
	/// <summary>
	/// Unlike PvnLogSendAction, the body carries no qr/qt strings, no treasure results and no
	/// battle log, but it adds the lose type as its int value. quizLogDataList must be non-null,
	/// and when it is empty the quiz result field is omitted.
	/// </summary>
	public void preparePostData (bool questFinished, QuestManager.LoseType loseType, ArrayList quizLogDataList)
	{
		JSONObject quizLogDataListArray = new JSONObject (JSONObject.Type.ARRAY);
		for (int i = 0; i < quizLogDataList.Count; i++) {
			JSONObject quizLogDataListObject = createQuizLogDataJson ((QuizLogData)quizLogDataList [i]);
			quizLogDataListArray.Add (quizLogDataListObject);
		}
		
		JSONObject json = new JSONObject (JSONObject.Type.OBJECT);
		json.AddField (POSTDATA_QUESTFINISHED, questFinished);

		if (quizLogDataList.Count > 0) {
			json.AddField (POSTDATA_QUIZRESULT, quizLogDataListArray);
		}

		json.AddField (POSTDATA_LOSETYPE, (int)loseType);
		setStepId (json);
		json.AddField (PUSTDATA_QUIZANSWEREDNUM, QuestManager.GetInstance ().totalCorrectNum);
		
		// Uses the same key lookup as the log action: the stored network hash, or DEFAULTNHASH if
		// none is stored.
		sKy = CryptoPrefs.GetString (NETWORKHASH, DEFAULTNHASH);
		encryptedPostData =
			SimpleHash.EncryptRJ256(sKy, sIV, json.print());
	}

	protected override void doAction (string rawDecryptedData)
	{
		JSONObject result = decrypt2JSON (rawDecryptedData);
		int resultu = (int)result.GetField (RESULTDATA).n; 
		// if result is negative, finish receiving.
		if (resultu < 0) {
			NetworkRequestManager.GetInstance ().recievePvnLoseResult (resultu, null, null, null, null);
			return;
		}
		parseAndRecieveResult (result);
	}

	protected override void parseAndRecieveResult (JSONObject jsonObject)
	{
		JSONObject battleResult = jsonObject.GetField ("BattleResult");
		
		RewardData rewardData = null;
		if (battleResult.HasField (REWARDDATA_QUEST)) {
			rewardData = new RewardData ();
			JSONObject rewardQuestJson = battleResult.GetField (REWARDDATA_QUEST);
			if( rewardQuestJson.HasField( "exp" ) ){
				rewardData.jsonToReward (rewardQuestJson);
			}
		}
		UserStatusData getUserStatus = null;
		if (battleResult.HasField (USERSTATUS_DATA)) {
			getUserStatus = new UserStatusData ();
			JSONObject userStatusJson = battleResult.GetField (USERSTATUS_DATA);
			if (userStatusJson.HasField(USERID)) {
				getUserStatus.json2User (userStatusJson);
			}
		}

		PvnUserResultData pvnUserResult = null;
		PvnEvResultData pvnEvResult = null;
		
		ArrayList matchUserResults = new ArrayList();
		// Only the player's own result and the event result are read from the Pvn section; rival
		// results are not.
		if( battleResult.HasField(PVNRESULT_DATA) ){
			JSONObject pvnResultJson = battleResult.GetField(PVNRESULT_DATA);
			if( pvnResultJson.GetField(USERRESULT_DATA) )
			{
				pvnUserResult = new PvnUserResultData();
				pvnUserResult.json2Data( pvnResultJson.GetField(USERRESULT_DATA) );
			}
			if(pvnResultJson.HasField("evResult")){
				pvnEvResult = new PvnEvResultData();
				pvnEvResult.json2Data( pvnResultJson.GetField("evResult") );
			}
		}

		// Level-ups default to an empty list when the section is absent.
		ArrayList levelupDataList = new ArrayList();
		if (battleResult.HasField (RECIEVEDDATA_LEVELUP)) {
			ArrayList jsonLevelList = battleResult.GetField (RECIEVEDDATA_LEVELUP).list;
			for (int i = 0; i < jsonLevelList.Count; i++) {
				LevelData levelData = new LevelData ();
				levelData.json2Data ((JSONObject)jsonLevelList [i]);
				levelupDataList.Add (levelData);
			}
		}
		// The result code is passed on without a positivity check, so a zero result reaches the
		// callback rather than throwing as it does in PvnLogSendAction.
		NetworkRequestManager.GetInstance ().recievePvnLoseResult ((int)jsonObject.GetField (RESULTDATA).n, 
		                                                                    getUserStatus, 
		                                                                    pvnUserResult,
		                                                                    levelupDataList,
		                                                                    pvnEvResult);
	}
}
