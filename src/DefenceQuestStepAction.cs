/*
 * Reuses QuestStepAction to fetch the defence quest step deck from quest/getdefendersstepdeck. It
 * forwards the parsed step data, including the defence member list, to recieveQuestStepData; the
 * raw JSON object it receives is not used.
 */
using System.Collections;
using System.Collections.Generic;

public class DefenceQuestStepAction : QuestStepAction
{
	public DefenceQuestStepAction() {
	}

	
	public override void request2Server()
	{
		url = AbstractNetworkAction.HOST + "/quest/getdefendersstepdeck";
		
		openConnection();
	}
	
	// override this method to add different contents
	protected override void recieveQuestStepData (JSONObject obj, int resultu, QuestStepData questStepData, UserCardData helperLeaderCard, ArrayList userDeckDataList, ArrayList quizDataList, UserStatusData userStatusData, UserStatusData helpUserStatusData, bool isHelperFollow, bool isHelperFollower, List<DefenceQuestMemberData> defMember)
	{
		NetworkRequestManager.GetInstance ().recieveQuestStepData(
				resultu, 
				questStepData, 
				helperLeaderCard, 
				userDeckDataList, 
				quizDataList, 
				userStatusData, 
				helpUserStatusData, 
				isHelperFollow, 
				isHelperFollower,
				defMember
				);
	}
	
}
