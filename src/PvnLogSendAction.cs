/*
 * Sends the result log of a PvN battle and parses the server's reply. preparePostData builds a
 * JSON body from quiz logs, treasure results and two strings separated by pipes and commas. It
 * repairs those strings so their shapes match and encrypts the body into encryptedPostData;
 * request2Server only sets the URL and opens the connection. doAction reports a negative result at
 * once. Otherwise parseAndRecieveResult gathers rewards, status, own and rival PvN results, the
 * event result and level-ups into one callback.
 */
using System.Collections;

public class PvnLogSendAction : BattleLogSendAction
{
	public const string PVNRESULT_DATA 			= "Pvn";
	public const string USERRESULT_DATA 		= "user";
	public const string RIVALUSERRESULT_DATA 	= "matchUsers";

	public const string POSTDATA_QUIZRESULTLIST = "qr";
	public const string POSTDATA_QUIZTIMELIST 	= "qt";

	public override void request2Server ()
	{
		url = HOST + "/battlelog/pvn";
		openConnection ();
	}
	
	/// <summary>
	/// quizLogDataList and treasureResultDataList must be non-null, since Count is read on each. An
	/// empty list leaves its field out of the body, while the qr and qt strings are always sent
	/// after repair.
	/// </summary>
	public void preparePostData (bool questFinished, 
	                             ArrayList quizLogDataList, 
	                             string quizResultListStr, 
	                             string quizTimeListStr, 
	                             ArrayList treasureResultDataList)
	{
		JSONObject quizLogDataListArray = new JSONObject (JSONObject.Type.ARRAY);
		for (int i = 0; i < quizLogDataList.Count; i++) {
			JSONObject quizLogDataListObject = createQuizLogDataJson ((QuizLogData)quizLogDataList [i]);
			quizLogDataListArray.Add (quizLogDataListObject);
		}
		
		JSONObject treasureResultDataListArray = new JSONObject (JSONObject.Type.ARRAY);
		for (int i = 0; i < treasureResultDataList.Count; i++) {
			JSONObject treasureResultDataListObject = createTreasureResultDataJson ((TreasureResultData)treasureResultDataList [i]);
			treasureResultDataListArray.Add (treasureResultDataListObject);
		}
		
		JSONObject json = new JSONObject (JSONObject.Type.OBJECT);
		json.AddField (POSTDATA_QUESTFINISHED, questFinished);

		if (quizLogDataList.Count > 0) {
			json.AddField (POSTDATA_QUIZRESULT, quizLogDataListArray);
		}
		UnityEngine.Debug.Log (string.Format("Send Rslt: {0}", quizResultListStr));
		UnityEngine.Debug.Log (string.Format("Send Time: {0}", quizTimeListStr));
		// Repair runs after the raw strings are logged, so the log shows what came in and the body
		// carries the repaired form.
		CheckAndRepairSendData(ref quizResultListStr, ref quizTimeListStr);
		json.AddField(POSTDATA_QUIZRESULTLIST, quizResultListStr);
		json.AddField(POSTDATA_QUIZTIMELIST  , quizTimeListStr);
		if (treasureResultDataList.Count > 0) {
			json.AddField (POSTDATA_TREASURERESULT, treasureResultDataListArray);
		}
		setStepId (json);
		json.AddField (PUSTDATA_QUIZANSWEREDNUM, QuestManager.GetInstance ().totalCorrectNum);
		// The battle log is added only when the ifSendBTL flag on the player status is set.
		if (PlayersStatus.GetInstance ().ifSendBTL) {
			json.AddField (POST_BATTLELOG, QuestManager.GetInstance ().batteLog);
		}
		UnityEngine.Debug.Log("post data:" + json.print());
		// The key comes from the stored network hash, or DEFAULTNHASH when none is stored;
		// QuizAccountAuthAction is what stores that hash.
		sKy = CryptoPrefs.GetString (NETWORKHASH, DEFAULTNHASH);
		encryptedPostData =
			SimpleHash.EncryptRJ256(sKy, sIV, json.print());
	}

	/// <summary>
	/// Rewrites both strings so they have the same number of '|' groups and, within each group, the
	/// same number of ',' items. The shorter side is padded, and a group that is empty on either
	/// side becomes "1" and "0.01". A result item other than "0" or "1" becomes "0", or "1" if it
	/// is the last item in its group, and a time that does not parse becomes "0.00". For example,
	/// result "1,0|1" with time "0.5,x|0.3,0.2" comes out as "1,0|1,1" and "0.5,0.00|0.3,0.2".
	/// </summary>
	public void CheckAndRepairSendData( ref string result, ref string time){
		string[] resultArr = result.Split( '|' );
		string[] timeArr   = time.Split( '|' );
		if(resultArr.Length == 0 && timeArr.Length == 0){
			System.Array.Resize( ref resultArr, 5 );
			System.Array.Resize( ref timeArr, 5 );
		}else{
			// Array.Resize pads with nulls, which the loop below treats as an empty group.
			if(resultArr.Length > timeArr.Length){
				System.Array.Resize( ref timeArr, resultArr.Length );
			}else if(resultArr.Length < timeArr.Length){
				System.Array.Resize( ref resultArr, timeArr.Length );
			}
		}
		int arrayLength = resultArr.Length;
		result = string.Empty;
		time = string.Empty;
		for(int aIndex = 0; aIndex < arrayLength; ++aIndex){
			if(string.IsNullOrEmpty(resultArr[aIndex]) || string.IsNullOrEmpty(timeArr[aIndex])){
				resultArr[aIndex] = "1";
				timeArr[aIndex] = "0.01";
			}
			string[] aResult = resultArr[aIndex].Split( ',' );
			string[] aTime = timeArr[aIndex].Split( ',' );
			if(aResult.Length == 0 && aTime.Length == 0){
				System.Array.Resize( ref aResult, 13 );
				System.Array.Resize( ref aTime, 13 );
			}else{
				// Padding here adds null items, which fail both checks below and are replaced.
				if(aResult.Length > aTime.Length){
					System.Array.Resize( ref aTime, aResult.Length );
				}else if(aResult.Length < aTime.Length){
					System.Array.Resize( ref aResult, aTime.Length );
				}
			}
			int aResultLength = aResult.Length;
			for(int sIndex = 0; sIndex < aResultLength; ++sIndex){
				double parsed = 0.0;
				if((aResult[sIndex] != "0" && aResult[sIndex] != "1") || !double.TryParse( aResult[sIndex], out parsed )){
					aResult[sIndex] = (sIndex < aResultLength - 1) ? "0" : "1";
				}
				if(!double.TryParse( aTime[sIndex], out parsed )){
					aTime[sIndex] = "0.00";
				}
				result += aResult[sIndex];
				time   += aTime[sIndex];
				// Separators go only between items, so no trailing ',' or '|' is left.
				if(sIndex < aResultLength - 1){
					result += ",";
					time   += ",";
				}
			}
			if(aIndex < arrayLength - 1){
				result += "|";
				time   += "|";
			}
		}
		UnityEngine.Debug.Log (string.Format("CheckAndRepair Result : {0}", result));
		UnityEngine.Debug.Log (string.Format("CheckAndRepair Time : {0}", time));
	}

	protected override void doAction (string rawDecryptedData)
	{
		JSONObject result = decrypt2JSON (rawDecryptedData);
		int resultu = (int)result.GetField (RESULTDATA).n; 
		// if result is negative, finish receiving.
		if (resultu < 0) {
			// A failure passes nulls, except for empty lists in the match-user and level-up slots.
			NetworkRequestManager.GetInstance ().recievePvnLogResult (resultu, null, null, null, new ArrayList(), new ArrayList(), null);
			return;
		}
		parseAndRecieveResult (result);
	}
	
	/// <summary>
	/// BattleResult must be present. The reward and user status objects are created when their
	/// sections exist but are filled only when those sections carry exp or the user id, so the
	/// callback can receive an unfilled object.
	/// </summary>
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
		if( battleResult.HasField(PVNRESULT_DATA) ){
			JSONObject pvnResultJson = battleResult.GetField(PVNRESULT_DATA);
			if( pvnResultJson.GetField(USERRESULT_DATA) )
			{
				pvnUserResult = new PvnUserResultData();
				pvnUserResult.json2Data( pvnResultJson.GetField(USERRESULT_DATA) );
			}
			// Rival entries that fail validateData are dropped from the list.
			ArrayList rivalList = pvnResultJson.GetField(RIVALUSERRESULT_DATA).list;
			for (int i = 0; i < rivalList.Count; i++) {
				PvnMatchUserResultData resultData = new PvnMatchUserResultData();
				resultData.json2Data( (JSONObject) rivalList [i] );
				if( resultData.validateData() ){
					matchUserResults.Add( resultData );
				}
			}
			if(pvnResultJson.HasField("evResult")){
				pvnEvResult = new PvnEvResultData();
				pvnEvResult.json2Data( pvnResultJson.GetField("evResult") );
			}
		}

		ArrayList levelupDataList = new ArrayList();
		if (battleResult.HasField (RECIEVEDDATA_LEVELUP)) {
			ArrayList jsonLevelList = battleResult.GetField (RECIEVEDDATA_LEVELUP).list;
			for (int i = 0; i < jsonLevelList.Count; i++) {
				LevelData levelData = new LevelData ();
				levelData.json2Data ((JSONObject)jsonLevelList [i]);
				levelupDataList.Add (levelData);
			}
		}
		
		// The callback fires only for a positive result; a missing or zero result throws instead,
		// so no callback runs.
		if (jsonObject.HasField (RESULTDATA) && (int)jsonObject.GetField (RESULTDATA).n > 0) {
			NetworkRequestManager.GetInstance ().recievePvnLogResult((int)jsonObject.GetField (RESULTDATA).n, 
			                                                                      rewardData,
			                                                                      getUserStatus, 
			                                                                      pvnUserResult, matchUserResults, 
			                                                                      levelupDataList,
			                                                                      pvnEvResult);
		} else {
			throw new System.Exception ("No result returned!"); // do not recieve anything
		}
	}	
}
