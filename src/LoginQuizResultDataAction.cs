/*
 * Sends whether the login quiz was answered correctly, together with its quiz id, and reports the
 * parsed LoginQuizResultData through recieveLoginQuizResultData.
 */
using UnityEngine;

/// <summary>
/// ログインクイズ結果送信アクション
/// </summary>
public class LoginQuizResultDataAction : AbstractNetworkAction
{
    /// <summary>
    /// Rs はじめ
    /// </summary>
    public void request2Server(LoginQuizData.ResultRequestParam requestParam)
    {
        url = HOST + string.Format("/loginquiz/result?correct={0}&quizid={1}", requestParam.IsCorrect, requestParam.QuizId);
        openConnection();
    }

    // Http get message to obj
    protected override void doAction(string rawDecryptedData)
    {
		JSONObject jsonObject = decrypt2JSON (rawDecryptedData);

		LoginQuizResultData resultData = null;
		int resultStatus = 0;
		// Error paths send a fresh empty LoginQuizResultData rather than null; a present secondary
		// status decides the error on its own, otherwise a negative RESULTDATA does.
		if (jsonObject.HasField( SECONDARY_RESULTDATA ))
		{
			int secondaryResultStatus = (int)jsonObject.GetField (SECONDARY_RESULTDATA).n;
			if (secondaryResultStatus < 0) 
			{
				NetworkRequestManager.GetInstance().recieveLoginQuizResultData(secondaryResultStatus, new LoginQuizResultData());
				return;
			}
		}
		else
		{
			resultStatus = (int)jsonObject.GetField (RESULTDATA).n;
			if (resultStatus < 0) 
			{
				NetworkRequestManager.GetInstance().recieveLoginQuizResultData(resultStatus, new LoginQuizResultData());
				return;
			}
		}
		
		// Read again since the secondary-status branch leaves resultStatus at 0; the whole reply,
		// not a sub-field, feeds the result object.
		resultStatus = (int)jsonObject.GetField (RESULTDATA).n;

		resultData = new LoginQuizResultData(jsonObject);
		
		NetworkRequestManager.GetInstance().recieveLoginQuizResultData(resultStatus, resultData);
    }
}
