/*
 * Requests the step deck for a co-op raid battle and, when the response carries raid data, parses
 * it before forwarding the step data to NetworkRequestManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class RaidStepAction : QuestStepAction
{

	private readonly string RAID_DATA = "CoopRaid";

	public RaidStepData raidData;

	public RaidStepAction() : base()
	{

	}

	public override void request2Server()
	{
		url	= AbstractNetworkAction.HOST + "/coopraidbattle/getstepdeck";
		
		openConnection();
	}
	
	protected override void recieveQuestStepData( JSONObject obj, int resultu, QuestStepData questStepData, UserCardData helperLeaderCard, ArrayList userDeckDataList, ArrayList quizDataList, UserStatusData userStatusData, UserStatusData helpUserStatusData, bool isHelperFollow, bool isHelperFollower, List<DefenceQuestMemberData> defMember )
	{
		// raidData is only replaced when the field is present, so otherwise it keeps its earlier
		// value, which is null on a fresh instance.
		if(obj.HasField(RAID_DATA))
		{
			raidData = new RaidStepData();
			raidData.json2Data(obj.GetField(RAID_DATA));
		}
		NetworkRequestManager.GetInstance().receiveRaidStepData( resultu, questStepData, userDeckDataList, quizDataList, userStatusData, raidData );
	}
}
