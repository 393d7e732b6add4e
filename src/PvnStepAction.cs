/*
 * Fetches the step deck for a PvN quest through QuestStepAction's parsing, changing only the URL
 * and the callback.
 */
using System.Collections;

public class PvnStepAction : QuestStepAction
{
	public override void request2Server ()
	{
		url = HOST + "/quest/getpvnstepdeck";
		openConnection ();
	}

	/// <summary>
	/// Forwards only the result, step, decks, quizzes and user status; helper and defence member
	/// data are dropped.
	/// </summary>
	protected override void recieveQuestStepData(JSONObject obj, int resultu, QuestStepData questStepData, UserCardData helperLeaderCard, ArrayList userDeckDataList, ArrayList quizDataList, UserStatusData userStatusData, UserStatusData helpUserStatusData, bool isHelperFollow, bool isHelperFollower, System.Collections.Generic.List<DefenceQuestMemberData> defMember)
	{
		NetworkRequestManager.GetInstance().recievePvnStep(resultu, questStepData, userDeckDataList, quizDataList, userStatusData);
	}
}
