public class RaidSkillRecoverModel : RaidSkillModel
{
	/// <summary>
	/// Hides the base data field; the base Serialize writes the skill type from its own data
	/// instance, not this one.
	/// </summary>
	public RaidSkillRecoverData data = new RaidSkillRecoverData();

	public RaidSkillRecoverModel()
	{
	}

	public override string Serialize(JSONObject obj)
	{
		if (obj == null)
		{
			obj = new JSONObject(JSONObject.Type.OBJECT);
		}

		// The parameter is added, then the base adds the skill type and header.
		obj.AddField(PKT_K_SS_PARAM_1, data.recoverParam);

		return base.Serialize(obj);
	}
}
