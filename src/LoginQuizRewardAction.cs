/*
 * Fetches the login quiz reward list and the total of correct answers, reporting them through
 * receiveLoginQuizReward as LoginQuizRewardData objects.
 */
using UnityEngine;
using System.Collections.Generic;

public class LoginQuizRewardAction : AbstractNetworkAction
{
	private readonly string REWARD_LIST = "loginQuizRewards";
	private readonly string CORRECT_TOTAL = "correctAnswerTotal";

    // Rs はじめ
    public void request2Server()
    {
        url = HOST + "/loginquiz/rewardlist";
        openConnection();
    }

    // Http get message to obj
    protected override void doAction(string rawDecryptedData)
    {
		JSONObject jsonObject = decrypt2JSON (rawDecryptedData);

		int resultStatus = (int)jsonObject.GetField (RESULTDATA).n;
		// Errors report a total of 0 and an empty list, never null.
		if (resultStatus < 0) 
		{
			NetworkRequestManager.GetInstance().receiveLoginQuizReward(resultStatus, 0, new List<LoginQuizRewardData>());
			return;
		}
        // loginQuizRewards is required on success, since it is read without a HasField check.
        JSONObject rewardField = jsonObject.GetField(REWARD_LIST);
        List<LoginQuizRewardData> rewardList = new List<LoginQuizRewardData>();
        foreach (JSONObject rewardJson in rewardField.list)
        {
			LoginQuizRewardData reward = new LoginQuizRewardData();
			reward.json2Data(rewardJson);
			rewardList.Add(reward);
		}
		// GetInt is given -1 as its second argument here, while the error path above reports a
		// total of 0.
		int correctTotal = jsonObject.GetInt(CORRECT_TOTAL, -1);
		
		NetworkRequestManager.GetInstance().receiveLoginQuizReward(resultStatus, correctTotal, rewardList);
    }
}
