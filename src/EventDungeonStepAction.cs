/*
 * Reuses QuestStepAction to fetch an event dungeon step deck from dungeon/getstepdeck. It forwards
 * the parsed data to recieveEventDungeonStep, which takes the helper leader card after the status
 * data. Neither the raw object nor the defence member list is passed on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EventDungeonStepAction : QuestStepAction
{
	// post data
	public const string POSTDATA_QUESTDUNGEONID  = "qdi";

	public EventDungeonStepAction()
	{
	}

	public override void request2Server()
	{
		url = AbstractNetworkAction.HOST + "/dungeon/getstepdeck";
		
		openConnection();
	}
	

	// override this method to add different contents
	protected override void recieveQuestStepData (JSONObject obj, int resultu, QuestStepData questStepData, UserCardData helperLeaderCard, ArrayList userDeckDataList, ArrayList quizDataList, UserStatusData userStatusData, UserStatusData helpUserStatusData, bool isHelperFollow, bool isHelperFollower, List<DefenceQuestMemberData> defMember)
	{
		NetworkRequestManager.GetInstance().recieveEventDungeonStep(
						resultu, questStepData, userDeckDataList, quizDataList, 
						userStatusData, helpUserStatusData, 
						helperLeaderCard, isHelperFollow, isHelperFollower);
	}
}
