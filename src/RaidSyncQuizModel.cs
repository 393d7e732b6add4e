/// <summary>
/// JSON用ラッパー
/// </summary>
public class RaidSyncQuizModel : RaidModelBase
{
	public RaidQuizSyncData data = new RaidQuizSyncData();

	public RaidSyncQuizModel()
	{
	}

	public override string Serialize(JSONObject obj)
	{
		if (obj == null)
		{
			obj = new JSONObject(JSONObject.Type.OBJECT);
		}

		obj.AddField(PKT_K_RAID_QUIZ_NO, data.id);
		obj.AddField(PKT_K_RAID_QUIZ_IS_START, data.isStart);
		// Mirrors the two shapes RaidQuizSyncData reads: a started quiz sends the answer flag,
		// correct count and member array, otherwise only the gauge.
		if (data.isStart)
		{
			obj.AddField(PKT_K_RAID_QUIZ_IS_ANSWER, data.isAnswered);
			obj.AddField(PKT_K_RAID_QUIZ_COLLECT_NUM, data.answerNum);

			JSONObject memberObj = new JSONObject();
			// Each member id is written whole, as a long.
			foreach (long member in data.memberList)
			{
				memberObj.Add(member);
			}
			obj.AddField(PKT_K_RAID_QUIZ_MEMBER_LIST, memberObj);
		}
		else
		{
			// Only the gauge accompanies a not-started quiz, so the receiver keeps its earlier
			// answer state and member list.
			obj.AddField(PKT_K_RAID_QUIZ_GAUGE, data.gauge);
		}

		return base.Serialize(obj);
	}
}
