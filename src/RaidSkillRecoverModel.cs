public class RaidSkillRecoverModel : RaidSkillModel
{
	/// <summary>
	/// Hides the base data field; Serialize points the base data at this instance before
	/// the base writes the skill type.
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

		base.data = data;
		return base.Serialize(obj);
	}
}
