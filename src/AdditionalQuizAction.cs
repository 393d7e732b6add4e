/*
 * Sends the player's quiz answer log for a quest to the additional-quiz endpoint and hands the
 * returned quiz list to NetworkRequestManager. preparePostData builds one JSON object from the
 * quest id, the per-answer log entries, raid-defence fields and the current step id, then encrypts
 * its printed text into encryptedPostData. request2Server sets the URL and opens the connection.
 * doAction decodes the reply and forwards either the error code with an empty list or the parsed
 * Quiz entries.
 */
using System;
using System.Collections;
using System.Security.Cryptography;

// 追加問題
public class AdditionalQuizAction : AbstractNetworkAction {

    public const string POSTDATA_QUIZRESULT = "QuizResult";
    public const string POSTDATA_QUIZID = "z";
    public const string POSTDATA_QUIZTYPE = "zy";
    public const string POSTDATA_GENRE = "gn";
    public const string POSTDATA_IS_RAID = "crr";
    public const string POSTDATA_RAID_QNUM = "cnt";
   
    public virtual void request2Server() {
        url = HOST + "/battlelog/additionalquiz";
        openConnection();
    }

    // POSTデータ作成
    public virtual void preparePostData(int questId, ArrayList quizLogDataList)
    {
        JSONObject quizLogDataArray = new JSONObject(JSONObject.Type.ARRAY);
        for (int i = 0; i < quizLogDataList.Count; i++)
        {
            JSONObject logJson = createQuizLogDataJson((QuizLogData) quizLogDataList[i]);
            quizLogDataArray.Add(logJson);
        }

        JSONObject logSendJson = new JSONObject(JSONObject.Type.OBJECT);
        logSendJson.AddField("q", questId);

        // QuizResult is left out entirely, rather than sent as an empty array, when there are no
        // log entries.
        if (quizLogDataList.Count > 0) {
            logSendJson.AddField(POSTDATA_QUIZRESULT, quizLogDataArray);
        }

        // レイド防衛なら
        if (EL_Singleton<GameManager>.GetInstance().IsDefender()) {
            logSendJson.AddField(POSTDATA_IS_RAID, 1);
            logSendJson.AddField(POSTDATA_RAID_QNUM, 
                                 EL_Singleton<QuizManager>.GetInstance().GetRaidAdditionalQuizNum());
        }
   
        
        
       
        setStepId (logSendJson);
        
        // The key is read again on every call from CryptoPrefs under NETWORKHASH, with
        // DEFAULTNHASH passed as the fallback value.
        sKy = CryptoPrefs.GetString(NETWORKHASH, DEFAULTNHASH);
		encryptedPostData = SimpleHash.EncryptRJ256(sKy, sIV, logSendJson.print());
       

    }
    
    /// <summary>
    /// Each log entry maps to short keys, e.g. userId 5, quizId 12, quizType 1, genre 3, result 1
    /// becomes {"i":5,"z":12,"zy":1,"gn":3,"r":1}.
    /// </summary>
    protected JSONObject createQuizLogDataJson(QuizLogData quizLogData) {
        JSONObject quizLogDataJson = new JSONObject (JSONObject.Type.OBJECT);
        quizLogDataJson.AddField("i", quizLogData.userId);
        quizLogDataJson.AddField(POSTDATA_QUIZID, quizLogData.quizId);
        quizLogDataJson.AddField(POSTDATA_QUIZTYPE, quizLogData.quizType);
        quizLogDataJson.AddField(POSTDATA_GENRE, quizLogData.genre);
        quizLogDataJson.AddField ("r", quizLogData.result);
        return quizLogDataJson;
    }

    protected override void doAction(string rawDecryptedData) {
	    JSONObject jsonObject = decrypt2JSON(rawDecryptedData);
        int result = (int)jsonObject.GetField (RESULTDATA).n;
		// A negative result skips parsing, and the receiver gets the code with an empty list
		// rather than null.
		if (result < 0) {
			// リザルトデータ不正
            NetworkRequestManager.GetInstance().recieveAdditionalQuiz(result, new ArrayList());
    		return;
		}
		ArrayList quizDataArray = JsonManager.parseJson("Quiz", jsonObject);
		//サーバーから帰ってきたデータの処理
		NetworkRequestManager.GetInstance().recieveAdditionalQuiz(result, quizDataArray);
    }
    
    protected void setStepId (JSONObject logSendJson) {
        // stid is added only for a positive step id; zero or a negative value leaves the key out.
        if (QuestStepAction.stepId > 0)
        {
            logSendJson.AddField("stid", QuestStepAction.stepId);
        }
    }
}
