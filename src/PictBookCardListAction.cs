/*
 * Fetches the user's card collection and received rewards, forwarding the collected count, the
 * PictBookCardData list and the PictBookRewardData list to receivePictBookCardList.
 */
using UnityEngine;
using System.Collections.Generic;

public class PictBookCardListAction : AbstractNetworkAction
{
	private readonly string CARD_LIST = "cardCollection";
	private readonly string REWARD_LIST = "recievedReward";

    // Rs はじめ
    public void request2Server()
    {
        url = HOST + "/cardcollect/usercardcollectlist";
        openConnection();
    }

    // Http get message to obj
    protected override void doAction(string rawDecryptedData)
    {
		JSONObject jsonObject = decrypt2JSON (rawDecryptedData);

		int resultStatus = (int)jsonObject.GetField (RESULTDATA).n;
		// Errors report a count of 0 and two empty lists, never null.
		if (resultStatus < 0) 
		{
			NetworkRequestManager.GetInstance().receivePictBookCardList(resultStatus, 0, new List<PictBookCardData>(), new List<PictBookRewardData>());
			return;
		}

		PictBookInfo pictBookInfo = new PictBookInfo();
		List<PictBookCardData> cardList = new List<PictBookCardData>();
		List<PictBookRewardData> rewardList = new List<PictBookRewardData>();

		// The whole reply is parsed into PictBookInfo, but only its collectCount is passed on.
		pictBookInfo.json2PictBookInfo(jsonObject);
		
		// cardCollection and recievedReward are each optional; a missing one yields an empty list.
		if (jsonObject.HasField(CARD_LIST))
		{
			JSONObject cardField = jsonObject.GetField(CARD_LIST);
			foreach( JSONObject cardJson in cardField.list )
			{
				PictBookCardData card = new PictBookCardData();
				card.json2PictBookCardData(cardJson);
				cardList.Add(card);
			}
		}
		
		if( jsonObject.HasField(REWARD_LIST) )
		{
			JSONObject rewardField = jsonObject.GetField(REWARD_LIST);
			foreach( JSONObject rewardJson in rewardField.list )
			{
				PictBookRewardData reward = new PictBookRewardData();
				reward.json2Data(rewardJson);
				rewardList.Add(reward);
			}
		}
		
		// Argument order is status, count, cards, rewards.
		NetworkRequestManager.GetInstance().receivePictBookCardList(resultStatus, pictBookInfo.collectCount, cardList, rewardList);
    }
}
