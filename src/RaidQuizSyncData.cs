/*
 * Decodes quiz progress in one of two shapes chosen by the start flag: a started quiz carries
 * answer state and the member list, otherwise only the gauge arrives.
 */
using System.Collections;
using System.Collections.Generic;

public class RaidQuizSyncData : ReceiveDataBase
{
	public int id;                  //!< 敵の正解ID
	public bool isStart;            //!< 開始フラグ
	public bool isAnswered;         //!< 回答フラグ
	public int answerNum;           //!< 回答回数
	public int gauge;               //!< クイズゲージ(0-100)
	public List<long> memberList = new List<long>();

	public RaidQuizSyncData()
	{
	}

	public override void Deserialize(JSONObject jsonObj)
	{
		id = jsonObj.GetInt(WebSocketBase.PKT_K_RAID_QUIZ_NO, 0);
		isStart = jsonObj.GetBool(WebSocketBase.PKT_K_RAID_QUIZ_IS_START, false);
		// Fields of the branch not taken keep their earlier values: a not-started packet leaves
		// isAnswered, answerNum and memberList as they were, and a started one leaves gauge
		// unchanged.
		if (isStart)
		{
			isAnswered = jsonObj.GetBool(WebSocketBase.PKT_K_RAID_QUIZ_IS_ANSWER, false);
			answerNum = jsonObj.GetInt(WebSocketBase.PKT_K_RAID_QUIZ_COLLECT_NUM, 0);

			memberList.Clear();
			if (jsonObj.HasField(WebSocketBase.PKT_K_RAID_QUIZ_MEMBER_LIST))
			{
				ArrayList list = jsonObj.GetField(WebSocketBase.PKT_K_RAID_QUIZ_MEMBER_LIST).list;
				// Entries are the numbers RaidSyncQuizModel writes.
				foreach (JSONObject val in list)
				{
					memberList.Add(long.Parse(val.ToString()));
				}
			}
		}
		else
		{
			gauge = jsonObj.GetInt(WebSocketBase.PKT_K_RAID_QUIZ_GAUGE, 0);
		}
	}
}
