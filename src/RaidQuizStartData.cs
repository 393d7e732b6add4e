/*
 * Decodes a quiz start: the quiz number plus the ids of the members listed for that quiz.
 */
using System.Collections;
using System.Collections.Generic;

public class RaidQuizStartData : ReceiveDataBase
{
	public int raidQuizID;          //!< 敵の正解ID
	public List<long> memberList = new List<long>();

	public RaidQuizStartData()
	{
	}

	public override void Deserialize(JSONObject jsonObj)
	{
		raidQuizID = jsonObj.GetInt(WebSocketBase.PKT_K_RAID_QUIZ_NO, 0);

		// Clearing first means each packet replaces the list; without the member-list key the list
		// ends up empty.
		memberList.Clear();
		if (jsonObj.HasField(WebSocketBase.PKT_K_RAID_QUIZ_MEMBER_LIST))
		{
			ArrayList list = jsonObj.GetField(WebSocketBase.PKT_K_RAID_QUIZ_MEMBER_LIST).list;
			// Each entry must hold a number, bare or quoted; long.Parse throws otherwise.
			foreach (object val in list)
			{
				memberList.Add(long.Parse(val.ToString().Trim('"')));
			}
		}
	}
}
