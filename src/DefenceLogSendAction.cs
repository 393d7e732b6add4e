/*
 * Sends a defence battle log and reads back the result. It reuses BattleLogSendAction but posts to
 * battlelog/ and reports through ReceiveDefenceResult. Setup subscribes postDataAction to
 * m_postAction; when that fires with the posting object, the handler adds the defender's total
 * damage to it and resets the counter in GameManager. doAction reports a negative result with
 * nulls and an empty level-up list. Otherwise parseAndRecieveResult reads the reward blocks, user
 * status, level-ups and defence result from BattleResult.
 */
using System;
using System.Collections;
using UnityEngine;

public class DefenceLogSendAction : BattleLogSendAction
{
	public const string TOTAL_ENEMY_DAMAGE = "egdted";

	public DefenceLogSendAction()
	{
		// nop
	}

	/// <summary>
	/// Each call adds another subscription, and any later handler runs after the counter has been
	/// reset, so it adds 0.
	/// </summary>
	public void Setup ()
	{
		m_postAction += postDataAction;
	}

	public override void request2Server()
	{
		url = AbstractNetworkAction.HOST + "/battlelog/";
		
		openConnection();
	}

	private void postDataAction (JSONObject obj) {
		// Only a defender posts the total, and the total is set to 0 right after it is read.
		if (EL_Singleton<GameManager>.GetInstance ().IsDefender ()) {
			obj.AddField(TOTAL_ENEMY_DAMAGE, EL_Singleton<GameManager>.GetInstance ().defenderTotalDamageNum);
			EL_Singleton<GameManager>.GetInstance ().defenderTotalDamageNum = 0;
		}
	}

	protected override void doAction(string rawDecryptedData)
	{
        JSONObject jsonObject = decrypt2JSON(rawDecryptedData);
        
        int result = (int)jsonObject.GetField(RESULTDATA).n; // get resultCode

        if (result < 0) {
            NetworkRequestManager.GetInstance().ReceiveDefenceResult(result, null, null, null, null, null, null, new ArrayList(), null);
            return;
        }

        parseAndRecieveResult(jsonObject);
	}
	
	protected override void parseAndRecieveResult(JSONObject jsonObject)
	{
        JSONObject jsonBattleResult = jsonObject.GetField("BattleResult");

		// Culculate result
        RewardData rewardDataQuest = null;
        // The quest, stage and area rewards are created whenever their block exists, but each is
        // filled only when the block has exp or the reward money key; otherwise an empty
        // RewardData is passed instead of null. The treasure reward is always filled when its
        // block exists.
        if (jsonBattleResult.HasField(REWARDDATA_QUEST)) {
            JSONObject jsonRewardQuest = jsonBattleResult.GetField(REWARDDATA_QUEST);
            rewardDataQuest = new RewardData();
            if (jsonRewardQuest.HasField("exp")) {
                rewardDataQuest.jsonToReward(jsonRewardQuest);
            }
        }

        RewardData rewardDataStage = null;
        if (jsonBattleResult.HasField(REWARDDATA_STAGE)) {
            rewardDataStage = new RewardData();
            JSONObject jsonrewardStage = jsonBattleResult.GetField(REWARDDATA_STAGE);
            if (jsonrewardStage.HasField(POSTDATA_REWARDMONEY)) {
                rewardDataStage.jsonToReward(jsonrewardStage);
            }
        }

        RewardData rewardDataArea = null;
        if (jsonBattleResult.HasField(REWARDDATA_AREA)) {
            rewardDataArea = new RewardData();
            JSONObject jsonRewardArea = jsonBattleResult.GetField(REWARDDATA_AREA);
            if (jsonRewardArea.HasField(POSTDATA_REWARDMONEY)) {
                rewardDataArea.jsonToReward(jsonRewardArea);
            }
        }

        RewardData rewardDataTreasure = null;
        if (jsonBattleResult.HasField(REWARDDATA_TREASURE)) {
            rewardDataTreasure = new RewardData();
            JSONObject jsonRewardTreasure = jsonBattleResult.GetField(REWARDDATA_TREASURE);
            rewardDataTreasure.jsonToReward(jsonRewardTreasure);
        }

        RewardAdData rewardAdData = null;
        if (jsonBattleResult.HasField(REWARDDATA_AD)) {
            rewardAdData = new RewardAdData();
            rewardAdData.parseJson(jsonBattleResult.GetField(REWARDDATA_AD));
        }

        UserStatusData statusData = new UserStatusData();
        // BattleResult must contain USERSTATUS_DATA. statusData is always passed on, but it is
        // filled only when that object has USERID.
        JSONObject jsonStatusData = jsonBattleResult.GetField(USERSTATUS_DATA);
        if (jsonStatusData.HasField(USERID)) {
            statusData.json2User(jsonStatusData);
        }

        ArrayList arrLevelUp = new ArrayList();
        if (jsonBattleResult.HasField(RECIEVEDDATA_LEVELUP)) {
            ArrayList levelupArrList = jsonBattleResult.GetField(RECIEVEDDATA_LEVELUP).list;
            for (int i = 0; i < levelupArrList.Count; i++) {
                LevelData data = new LevelData();
                data.json2Data((JSONObject)levelupArrList[i]);
                arrLevelUp.Add(data);
            }
        }

        DefenceBattleRewardData dfresult = new DefenceBattleRewardData ();
        // dfresult is never null when passed on; it stays unfilled if the field is missing.
        if (jsonBattleResult.HasField("dfresult")) {
            JSONObject jsonDfData = jsonBattleResult.GetField("dfresult");
            dfresult.Json2Data(jsonDfData);
        }
        
        // Only a positive result is reported. A result of 0 or a missing field throws.
        if (jsonObject.HasField(RESULTDATA) && (int)jsonObject.GetField(RESULTDATA).n > 0) {
            NetworkRequestManager.GetInstance().ReceiveDefenceResult((int)jsonObject.GetField(RESULTDATA).n, rewardDataQuest, rewardDataStage, rewardDataArea, rewardDataTreasure, rewardAdData, statusData, arrLevelUp, dfresult);
        } else {
            throw new Exception("No result returned!");
        }
	}

}
