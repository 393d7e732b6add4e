/*
 * Builds and sends the end-of-battle log, then turns the server's reply into reward, status and
 * level-up objects for NetworkRequestManager. preparePostData gathers quiz answers, treasure
 * results, attack mode, helper id, raid flag, step id and optional extra fields into one JSON
 * object. It lets the one-shot m_postAction hook edit that object, then encrypts the printed text
 * into encryptedPostData. request2Server sets the URL and opens the connection. doAction decodes
 * the reply and either reports a negative result with null payloads or passes the object to the
 * overridable parseAndRecieveResult.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Security.Cryptography;

// 戦闘ログ送信
public class BattleLogSendAction : AbstractNetworkAction {
    
    public const string POSTDATA_TYPE = "type";
    public const string POSTDATA_TYPEID = "typeid";
    public const string POSTDATA_QUESTFINISHED = "questfinished";
    public const string POSTDATA_ACTTACKMODE = "attmode";
    public const string POSTDATA_BATTLERESULT = "BattleResult";
    public const string POSTDATA_BATTLEID = "bid";
    public const string POSTDATA_REWARDMONEY = "money";
    public const string POSTDATA_REWARDCARD = "card";
    public const string POSTDATA_RESULT = "r";
    public const string POSTDATA_QUIZRESULT = "QuizResult";
    public const string POSTDATA_QUIZID = "z";
    public const string POSTDATA_QUIZTYPE = "zy";
    public const string POSTDATA_GENRE = "gn";
    public const string POSTDATA_LOSETYPE = "loseType";
    public const string POSTDATA_QUIZRESULTLIST = "qr";
    public const string POSTDATA_QUIZTIMELIST = "qt";
    public const string POSTDATA_TREASURERESULT = "TreasureResult";
    public const string POSTDATA_STEPNUM = "stpnum";
    
    public const string REWARDDATA_BATTLEREWARD = "BattleResult";
    public const string REWARDDATA_QUEST = "QuestReward";
    public const string REWARDDATA_STAGE = "StageReward";
    public const string REWARDDATA_AREA = "AreaReward";
    public const string REWARDDATA_TREASURE = "TreasureReward";
    public const string REWARDDATA_AD = "Collabo";

    public const string USERSTATUS_DATA = "UserStatus";

    public const string POSTDATA_HELPERUSER = "HelperUserId";
    public const string RECIEVEDDATA_LEVELUP = "LvUp";
    public const string PUSTDATA_QUIZANSWEREDNUM = "QAnsNm";
    public const string POST_BATTLELOG = "BattleHistory";
    public const string CHEAT_INFO = "cheat";
    public const string IS_RAID_BATTLE = "crr";
    
    /// <summary>
    /// Optional hook that can add or change fields in the outgoing JSON. preparePostData calls it
    /// once and then clears it, so it must be set again before each send that needs it.
    /// </summary>
    protected Action<JSONObject> m_postAction = null;

    public virtual void request2Server() {
        url = HOST + "/battlelog";
        openConnection();
    }

    public virtual void preparePostData(bool questFinished,
                                        ArrayList quizLogDataList,
                                        string quizResultListStr,
                                        string quizTimeListStr,
										int helperUserId, 
                                        ArrayList treasureResultDataList)
    {
        // Both arrays are built up front, but each is attached below only when its source list is
        // non-empty.
        JSONObject quizLogDataArray = new JSONObject(JSONObject.Type.ARRAY);
        for (int i = 0; i < quizLogDataList.Count; i++) 
        {
            JSONObject logJson = createQuizLogDataJson((QuizLogData) quizLogDataList[i]);
            quizLogDataArray.Add(logJson);
        }
        
        JSONObject treasureResultDataArray = new JSONObject(JSONObject.Type.ARRAY);
        for (int i = 0; i < treasureResultDataList.Count; i++) 
        {
            JSONObject logJson = createTreasureResultDataJson((TreasureResultData) treasureResultDataList[i]);
            treasureResultDataArray.Add(logJson);
        }
        
        JSONObject logSendJson = new JSONObject(JSONObject.Type.OBJECT);
        // questfinished is written as a JSON boolean. attmode is read from GameManager at the
        // moment of the call.
        logSendJson.AddField(POSTDATA_QUESTFINISHED, questFinished);
	
	    logSendJson.AddField(POSTDATA_ACTTACKMODE, EL_Singleton<GameManager>.GetInstance().attmode);

        if (quizLogDataList.Count > 0) {
            logSendJson.AddField(POSTDATA_QUIZRESULT, quizLogDataArray);
        }



        bool ignoreCheck = true;
		// Javaバージョン名とスタート時に押されたクエストスタートボタンの際のバージョン名が食い違っている場合は不正と判定する
	    ignoreCheck = (EL_Singleton<PlayersStatus>.GetInstance().GetQuestStartVersionID () == NetworkNative.getNativeVersionName ());
		
		// チート検出チェック無視設定がonであるならば、チート検出を無効化する
		if (ignoreCheck && EL_Singleton<DebugManager>.GetInstance() != null) 
		{
	        ignoreCheck = !EL_Singleton<DebugManager>.GetInstance().isIgnoreCheatCheck;	
		}


		// The helper user id is always sent, whatever its value.
		logSendJson.AddField (POSTDATA_HELPERUSER, helperUserId);

        if (treasureResultDataList.Count > 0) {
            logSendJson.AddField(POSTDATA_TREASURERESULT, treasureResultDataArray);
        }

        // レイド防衛なら
        if (EL_Singleton<GameManager>.GetInstance().IsDefender()) {
            logSendJson.AddField(IS_RAID_BATTLE, 1);
        }
        
        setStepId (logSendJson);

        // The hook runs after stid is added but before QAnsNm and BattleHistory, so it cannot see
        // or change those two fields.
        if (m_postAction != null) {
            m_postAction(logSendJson);
            m_postAction = null;
        }   
        //追加データを記録
        if (EL_Singleton<QuestManager>.GetInstance() != null)
        {
            logSendJson.AddField(PUSTDATA_QUIZANSWEREDNUM, EL_Singleton<QuestManager>.GetInstance().totalCorrectNum);
        }

        // BattleHistory is attached only when PlayersStatus.ifSendBTL is set.
        if (EL_Singleton<PlayersStatus>.GetInstance().ifSendBTL)
        {
            logSendJson.AddField(POST_BATTLELOG, EL_Singleton<QuestManager>.GetInstance().batteLog);
        }

       
        Debug.Log("post data:" + logSendJson.print());

        // Encrypted the same way as the additional-quiz request: the key comes from CryptoPrefs
        // with DEFAULTNHASH as the fallback, combined with the shared sIV.
        sKy = CryptoPrefs.GetString (NETWORKHASH, DEFAULTNHASH);
		encryptedPostData = SimpleHash.EncryptRJ256 (sKy, sIV, logSendJson.print ());


    }
    
    protected void setStepId (JSONObject battleLogSendJson) {
        if (QuestStepAction.stepId > 0)
        {
            battleLogSendJson.AddField("stid", QuestStepAction.stepId);
        }
    }
    

    protected JSONObject createQuizLogDataJson(QuizLogData quizLogData) {
        JSONObject quizLogDataJson = new JSONObject (JSONObject.Type.OBJECT);
        quizLogDataJson.AddField("i", quizLogData.userId);
        quizLogDataJson.AddField(POSTDATA_QUIZID, quizLogData.quizId);
        quizLogDataJson.AddField(POSTDATA_QUIZTYPE, quizLogData.quizType);
        quizLogDataJson.AddField(POSTDATA_GENRE, quizLogData.genre);
        quizLogDataJson.AddField (POSTDATA_RESULT, quizLogData.result);
        return quizLogDataJson;
    }
    
    /// <summary>
    /// Treasure entries carry only the step number and the result, e.g. stepNum 4 with result 1
    /// becomes {"stpnum":4,"r":1}.
    /// </summary>
    protected JSONObject createTreasureResultDataJson(TreasureResultData treasureResultData) {
        JSONObject treasureResultDataJson = new JSONObject (JSONObject.Type.OBJECT);
        treasureResultDataJson.AddField(POSTDATA_STEPNUM, treasureResultData.stepNum);
        treasureResultDataJson.AddField (POSTDATA_RESULT, treasureResultData.result);
        return treasureResultDataJson;
    }



    protected override void doAction(string rawDecryptedData) {
	    JSONObject jsonObject = decrypt2JSON(rawDecryptedData);

        int result = (int)jsonObject.GetField (RESULTDATA).n;
		// A negative result skips parsing. All six reward and status arguments are null and the
		// level-up list is empty.
		if (result < 0) {
			// リザルトデータ不正
			NetworkRequestManager.GetInstance().recieveBattleLogResult(result, null, null, null,
	                                                                   null, null, null, new ArrayList());
    		return;
		}
		
	    parseAndRecieveResult(jsonObject);
    }
    
    /// <summary>
    /// This method is virtual so a subclass can read a different reply layout. BattleResult and its
    /// UserStatus child are read without a presence check, so the reply is expected to contain
    /// both.
    /// </summary>
    protected virtual void parseAndRecieveResult(JSONObject jsonObject) {
        
        JSONObject battleResult = jsonObject.GetField (REWARDDATA_BATTLEREWARD); 
        
        // A reward object is created whenever its section exists, but it is filled only when a
        // marker key is present: exp for the quest reward, money for the stage and area rewards. A
        // section without its marker yields an empty, non-null RewardData, and an absent section
        // yields null.
        RewardData questReward = null;
        if (battleResult.HasField(REWARDDATA_QUEST)) {
            JSONObject data = battleResult.GetField(REWARDDATA_QUEST);
            questReward = new RewardData();
            if (data.HasField("exp")) {
                questReward.jsonToReward(data);
            }
        }
        
        RewardData stageReward = null;
        if (battleResult.HasField(REWARDDATA_STAGE)) {
            stageReward = new RewardData();
            JSONObject data = battleResult.GetField(REWARDDATA_STAGE);
            if (data.HasField(POSTDATA_REWARDMONEY)) {
                stageReward.jsonToReward(data);
            }
        }
         
        RewardData areaReward = null;
        if (battleResult.HasField(REWARDDATA_AREA)) {
            areaReward = new RewardData();
            JSONObject data = battleResult.GetField(REWARDDATA_AREA);
            if (data.HasField(POSTDATA_REWARDMONEY)) {
                areaReward.jsonToReward(data);
            }
        }
        
        RewardData treasureReward = null;
        // The treasure reward has no marker check and is filled from whatever its section holds.
        if (battleResult.HasField (REWARDDATA_TREASURE)) {
            treasureReward = new RewardData();
            JSONObject data = battleResult.GetField(REWARDDATA_TREASURE);
            treasureReward.jsonToReward(data);
        }

		RewardAdData adReward = null;
        if (battleResult.HasField (REWARDDATA_AD)) 
		{
            adReward = new RewardAdData();
            adReward.parseJson(battleResult.GetField(REWARDDATA_AD));
        }

        // userStatus is never null. It keeps its default values unless the JSON carries the user
        // id field.
        UserStatusData userStatus = new UserStatusData();    
        JSONObject userStatusJson = battleResult.GetField (USERSTATUS_DATA); 
        if (userStatusJson.HasField(USERID)) {
            userStatus.json2User(userStatusJson);
        }
		
        ArrayList levelUpArray = new ArrayList();
        // Each LvUp element becomes one LevelData in reply order. With no LvUp field the list is
        // empty but still passed on.
        if (battleResult.HasField(RECIEVEDDATA_LEVELUP)) {
            ArrayList levelUpDataArray = battleResult.GetField(RECIEVEDDATA_LEVELUP).list;
            for (int i = 0;i < levelUpDataArray.Count;i++) {
                LevelData levelData = new LevelData();
                levelData.json2Data((JSONObject)levelUpDataArray[i]);
                levelUpArray.Add(levelData);
            }
        }

        // doAction has already returned on negative results, so this branch rejects a result of
        // exactly 0 or a missing result field. For example, result 0 throws "No result returned!"
        // instead of calling the receiver.
        if (jsonObject.HasField(RESULTDATA) && (int)jsonObject.GetField (RESULTDATA).n > 0) {
		    //サーバーから帰ってきたデータの処理
		    NetworkRequestManager.GetInstance().recieveBattleLogResult((int)jsonObject.GetField
                    (RESULTDATA).n, questReward, stageReward, areaReward, treasureReward, 
                    adReward, userStatus, levelUpArray);
		    
	    } else {
		    //サーバーからエラーのデータが返ってきたときの処理
		    throw new Exception("No result returned!");
	    }
    }
}
