/*
 * Fetches the login quiz and reports it through recieveLoginQuizData, always with a LoginQuizData
 * instance, which is an empty one on errors or when loginQuiz is absent.
 */
using UnityEngine;

/// <summary>
/// ログインクイズデータ取得アクション
/// </summary>
public class LoginQuizDataAction : AbstractNetworkAction
{
    /// <summary>
    /// Rs はじめ
    /// </summary>
    public void request2Server()
    {
        url = HOST + "/loginquiz/get";
        openConnection();
    }

    // Http get message to obj
    protected override void doAction(string rawDecryptedData)
    {
		JSONObject jsonObject = decrypt2JSON (rawDecryptedData);

		LoginQuizData quizData = new LoginQuizData();
		int resultStatus = 0;
		// When a secondary status exists, only its sign decides the error path and RESULTDATA is
		// not checked for a negative value; without a secondary status, a negative RESULTDATA is
		// reported.
		if (jsonObject.HasField( SECONDARY_RESULTDATA ))
		{
			int secondaryResultStatus = (int)jsonObject.GetField (SECONDARY_RESULTDATA).n;
			if (secondaryResultStatus < 0) 
			{
				NetworkRequestManager.GetInstance().recieveLoginQuizData(secondaryResultStatus, quizData);
				return;
			}
		}
		else
		{
			resultStatus = (int)jsonObject.GetField (RESULTDATA).n;
			if (resultStatus < 0) 
			{
				NetworkRequestManager.GetInstance().recieveLoginQuizData(resultStatus, quizData);
				return;
			}
		}
		
		// Read again because the secondary-status branch leaves resultStatus at 0.
		resultStatus = (int)jsonObject.GetField (RESULTDATA).n;

		if( jsonObject.HasField("loginQuiz") )
		{
			quizData = new LoginQuizData(jsonObject.GetField("loginQuiz"));
		}
		
		NetworkRequestManager.GetInstance().recieveLoginQuizData(resultStatus, quizData);
    }
}
