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
		// Each long member is cast to int here, so IDs above int range throw.
		foreach (int i in data.memberList)
		{
			memberObj.AddField(i);
		}
		obj.AddField(PKT_K_RAID_QUIZ_MEMBER_LIST, memberObj);

		return base.Serialize(obj);
	}
}
