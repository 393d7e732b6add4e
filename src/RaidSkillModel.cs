/// <summary>
/// Writes the skill type held in data as its integer value, then the base adds room and routing
/// fields.
/// </summary>
public class RaidSkillModel : RaidModelBase
{
	public RaidSkillData data = new RaidSkillData();

	public RaidSkillModel()
	{
	}

	public override string Serialize(JSONObject obj)
	{
		if (obj == null)
		{
			obj = new JSONObject(JSONObject.Type.OBJECT);
		}

		obj.AddField(PKT_K_SS_TYPE, (int)data.skillType);

		return base.Serialize(obj);
	}
}
