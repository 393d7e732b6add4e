/*
 * Fetches the deck and quiz data for a quest step and hands them to a virtual callback that
 * subclasses override. doAction checks the secondary result, or the primary one if there is none.
 * It then parses quizzes, step, decks, user status, helper card, helper status, follow flags, step
 * id and defence members. After calling recieveQuestStepData it saves the QuizAnswer count.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class QuestStepAction : AbstractNetworkAction
{
	public const string		HELPERLEADERCARD	= "HelpUserCard";

	public const string STEPID = "stid";	// ステップ番号の取得

	public int stageId;
	/// <summary>
	/// Static, so the last step id received is shared by every instance; it changes only when the
	/// reply carries stid.
	/// </summary>
	public static int stepId;
	
	public virtual void request2Server ()
	{
		url = HOST + "/quest/getstepdeck";
		openConnection ();
	}

	protected override void doAction (string rawDecryptedData)
	{
		JSONObject jsonObject = decrypt2JSON (rawDecryptedData);
		// Stays 1 when there is no secondary result, because the primary result is then only
		// checked for a negative value; a primary result of 3 is reported as 1.
		int resultu = 1;
		if (jsonObject.HasField (SECONDARY_RESULTDATA)) {
			resultu = (int)jsonObject.GetField (SECONDARY_RESULTDATA).n; 
			// if result is negative, finish receiving.
			if (resultu < 0) {
				UnityEngine.Debug.LogError("resultu:" + resultu);
				recieveQuestStepData (jsonObject, resultu, null, null, new ArrayList (), new ArrayList (), null, null, false, false, null);
				return;
			}
		} else {
			int resultR = (int)jsonObject.GetField (RESULTDATA).n; 
			// if result is negative, finish receiving.
			if (resultR < 0) {
				recieveQuestStepData (jsonObject, resultR, null, null, new ArrayList (), new ArrayList (), null, null, false, false, null);
				return;
			}
		}
		
		ArrayList quizDataList = JsonManager.parseJson ("Quiz", jsonObject);
		ArrayList questStepDataList = JsonManager.parseJson ("QuestStep", jsonObject);

		// 助っ人情報
		UserCardData helperLeaderCard = null;
		if (jsonObject.HasField (HELPERLEADERCARD)) {
			helperLeaderCard = new UserCardData ();
			helperLeaderCard.json2UserCard (jsonObject.GetField (HELPERLEADERCARD));
		}

		ArrayList userDeckDataList = JsonManager.parseJson ("UserDeck", jsonObject);
		ArrayList userStatusDataList = JsonManager.parseJson ("UserStatus", jsonObject);
		UserStatusData helpUserStatusData = null;
		if (jsonObject.HasField ("HelpUserStatus")) {
			JSONObject helpUserStatusJsonObject = jsonObject.GetField ("HelpUserStatus");
			helpUserStatusData = new UserStatusData ();
			helpUserStatusData.json2User (helpUserStatusJsonObject);
		}

		bool isHelperFollow = false;
		bool isHelperFollower = false;
		// Both follow flags default to false when HelpUserOption or either flag is missing.
		if(jsonObject.HasField("HelpUserOption") ) {
			JSONObject helpUserOptionJsonObject = jsonObject.GetField ("HelpUserOption");
			if(helpUserOptionJsonObject.HasField("isFollow")) {
				isHelperFollow = helpUserOptionJsonObject.GetField("isFollow").b;
			}

			if(helpUserOptionJsonObject.HasField("isFollower")) {
				isHelperFollower = helpUserOptionJsonObject.GetField("isFollower").b;
			}
		}

		if (jsonObject.HasField (STEPID)) {
			stepId = (int)jsonObject.GetField (STEPID).n;
		}

		List<DefenceQuestMemberData> questMemberList = null;
		if(jsonObject.HasField("defmember"))
		{
			questMemberList = new List<DefenceQuestMemberData>();

			ArrayList defMemberList = jsonObject.GetField("defmember").list;
			foreach (JSONObject json in defMemberList)
			{
				DefenceQuestMemberData data = new DefenceQuestMemberData();
				data.Json2Data(json);

				questMemberList.Add(data);
			}
		}

		// QuestStep and UserStatus must each parse to at least one entry, since index 0 is read
		// from both.
		recieveQuestStepData (jsonObject, resultu, (QuestStepData)questStepDataList [0], helperLeaderCard, userDeckDataList, quizDataList, 
		                      (UserStatusData)userStatusDataList [0], helpUserStatusData, isHelperFollow, isHelperFollower, questMemberList);

		// Saved only after the callback has run; a missing field stores 0.
		int rejectCnt = getJsonIntField (jsonObject, "QuizAnswer");
		Game.SaveData.SetInt ("if_reject_answer", rejectCnt);
	}

	/// <summary>
	/// The base version forwards every value except the defence member list, in whose place it
	/// passes null.
	/// </summary>
	protected virtual void recieveQuestStepData(JSONObject obj, int resultu, QuestStepData questStepData, UserCardData helperLeaderCard, ArrayList userDeckDataList, ArrayList quizDataList, UserStatusData userStatusData, UserStatusData helpUserStatusData, bool isHelperFollow, bool isHelperFollower, List<DefenceQuestMemberData> defMember) 
	{
		NetworkRequestManager.GetInstance ().recieveQuestStepData (resultu, questStepData, helperLeaderCard, userDeckDataList, quizDataList, 
		                                                           userStatusData, helpUserStatusData, isHelperFollow, isHelperFollower, null);
	}

	// stid などが取れてくる
	protected int getJsonIntField (JSONObject jsonObject, string name)
	{
		// A number field is truncated to int, so 7.9 gives 7. A string field such as "12" goes
		// through Convert.ToInt32, which throws on non-numeric text. An absent or empty field
		// gives 0.
		if (jsonObject.HasField (name)) {
			if (jsonObject.GetField (name).type == JSONObject.Type.NUMBER) {
				return (int)jsonObject.GetField (name).n;
			} else {
				string str = getJsonStrField (jsonObject, name);
				if (str != null && str != string.Empty) {
					return System.Convert.ToInt32 (str);
				} 
			}
		}
		return 0;
	}
	
	// スペースで区切られた数字文字列などが取れてくる
	protected string getJsonStrField (JSONObject jsonObject, string name)
	{
		// A missing field or a JSON null gives an empty string, not null.
		if (jsonObject.HasField (name) && jsonObject.GetField (name).type != JSONObject.Type.NULL) {
			return jsonObject.GetField (name).str;
		}
		return string.Empty;
	}
}
