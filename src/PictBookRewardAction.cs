/*
 * Fetches the collection completion rewards and reports them through receivePictBookReward as
 * PictBookRewardData objects.
 */
using UnityEngine;
using System.Collections.Generic;

public class PictBookRewardAction : AbstractNetworkAction
{
	private readonly string REWARD_LIST = "CollectionRewards";

    // Rs はじめ
    public void request2Server()
    {
        url = HOST + "/cardcollect/usercompleterewardlist";
        openConnection();
    }

    // Http get message to obj
    protected override void doAction(string rawDecryptedData)
    {
		JSONObject jsonObject = decrypt2JSON (rawDecryptedData);

		int resultStatus = (int)jsonObject.GetField (RESULTDATA).n;
		// A negative status sends an empty list, not null.
		if (resultStatus < 0) 
		{
			NetworkRequestManager.GetInstance().receivePictBookReward(resultStatus, new List<PictBookRewardData>());
			return;
		}

		List<PictBookRewardData> rewardList = new List<PictBookRewardData>();
		
		// CollectionRewards is required on success; unlike in the card list action, it is read
		// without a HasField check.
		JSONObject rewardField = jsonObject.GetField(REWARD_LIST);
		foreach( JSONObject rewardJson in rewardField.list )
		{
			PictBookRewardData reward = new PictBookRewardData();
			reward.json2Data(rewardJson);
			rewardList.Add(reward);
		}
		
		NetworkRequestManager.GetInstance().receivePictBookReward(resultStatus, rewardList);
    }
}
