/// <summary>
/// Sends a quiz start with the quiz number and a JSON array of member ids, which RaidQuizStartData
/// parses back into longs.
/// </summary>
public class RaidQuizStartModel : RaidModelBase
{
	public RaidQuizStartData	data = new RaidQuizStartData();

	public RaidQuizStartModel()
	{
	}

	public override string Serialize(JSONObject obj)
	{
		if (obj == null)
		{
			obj = new JSONObject(JSONObject.Type.OBJECT);
		}

		obj.AddField(PKT_K_RAID_QUIZ_NO, data.raidQuizID);
		JSONObject memberObj = new JSONObject();
		// Each member id is written whole, as a long.
		foreach (long member in data.memberList)
		{
			memberObj.Add(member);
		}
		obj.AddField(PKT_K_RAID_QUIZ_MEMBER_LIST, memberObj);

		return base.Serialize(obj);
	}
}
