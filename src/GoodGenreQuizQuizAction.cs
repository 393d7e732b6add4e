/*
 * Posts the quiz log of a quest and receives more quizzes for a genre. preparePostData builds a
 * JSON body from the quest id, the answered quizzes and the current step id, and encrypts it into
 * encryptedPostData. request2Server only sets the URL and opens the connection. The reply's quiz
 * list goes to the manager, or an empty list on a negative result.
 */
using System.Collections;

public class GoodGenreQuizQuizAction : AbstractNetworkAction
{
    public const string POSTDATA_QUIZRESULT = "QuizResult";
    public const string POSTDATA_QUIZID = "z";
    public const string POSTDATA_QUIZTYPE = "zy";
    public const string POSTDATA_GENRE = "gn";
    
    public virtual void request2Server()
    {
        this.url = HOST + "/battlelog/additionalgoodgenrequiz";
        this.openConnection();
    }
    
    /// <summary>
    /// Builds a body such as {"q": 12, "QuizResult": [{...}, {...}]} for two logs; an empty log
    /// list leaves out QuizResult. Entries keep the list's order.
    /// </summary>
    public virtual void preparePostData(int questId, ArrayList quizLogDataList)
    {
        JSONObject quizLogJson = new JSONObject(JSONObject.Type.ARRAY);
        for (int i = 0; i < quizLogDataList.Count; i++)
        {
            JSONObject quizLogDataJson = this.createQuizLogDataJson((QuizLogData)quizLogDataList[i]);
            quizLogJson.Add(quizLogDataJson);
        }
        
        JSONObject logSendJson = new JSONObject(JSONObject.Type.OBJECT);
        logSendJson.AddField("q", questId);
        if (quizLogDataList.Count > 0)
        {
            logSendJson.AddField(POSTDATA_QUIZRESULT, quizLogJson);
        }

		// Adds the step id only when one is active; see setStepId.
		this.setStepId(logSendJson);

        // The key is read from CryptoPrefs each time, falling back to the default hash when none
        // is stored.
        this.sKy = CryptoPrefs.GetString(NETWORKHASH, DEFAULTNHASH);   

        // Encrypts the printed JSON with the key just read and the instance's IV; the result is
        // kept in encryptedPostData.
        this.encryptedPostData = SimpleHash.EncryptRJ256(this.sKy, this.sIV, logSendJson.print());
    }
    
    /// <summary>
    /// Maps one log to short keys: user id to "i", quiz id to "z", type to "zy", genre to "gn" and
    /// result to "r".
    /// </summary>
    protected JSONObject createQuizLogDataJson(QuizLogData quizLogData)
    {
        JSONObject quizLogClosedJson = new JSONObject(JSONObject.Type.OBJECT);
        quizLogClosedJson.AddField("i", quizLogData.userId);
        quizLogClosedJson.AddField("z", quizLogData.quizId);
        quizLogClosedJson.AddField(POSTDATA_QUIZTYPE, quizLogData.quizType);
        quizLogClosedJson.AddField(POSTDATA_GENRE, quizLogData.genre);
        quizLogClosedJson.AddField("r", quizLogData.result);
        return quizLogClosedJson;
    }
    
    protected override void doAction(string rawDecryptedData)
    {
        JSONObject jo = this.decrypt2JSON(rawDecryptedData);
                
        int result = (int)jo.GetField(RESULTDATA).n;
        
        if (result < 0)
        {
            NetworkRequestManager.GetInstance().recieveGoodGenreQuiz(result, new ArrayList());
        }
        else
        {
            ArrayList quizList = JsonManager.parseJson("Quiz", jo);
            NetworkRequestManager.GetInstance().recieveGoodGenreQuiz(result, quizList);
        }
    }
    
    protected void setStepId(JSONObject logSendJson) {
        // A step id of 0 or below leaves stid out of the body.
        if(QuestStepAction.stepId > 0) {
            logSendJson.AddField("stid", QuestStepAction.stepId);
        }
    }
}
