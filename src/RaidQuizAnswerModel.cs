/// <summary>
/// Writes the quiz number and correct-answer count under the keys RaidQuizAnswerData reads,
/// followed by the base room and routing fields.
/// </summary>
public class RaidQuizAnswerModel : RaidModelBase
{
	public RaidQuizAnswerData	data = new RaidQuizAnswerData();

	public RaidQuizAnswerModel()
	{
	}

	public override string Serialize(JSONObject obj)
	{
		if (obj == null)
		{
			obj = new JSONObject(JSONObject.Type.OBJECT);
		}

		obj.AddField(PKT_K_RAID_QUIZ_NO, data.no);
		obj.AddField(PKT_K_RAID_QUIZ_COLLECT_NUM, data.collectNum);

		return base.Serialize(obj);
	}
}
