/// <summary>
/// Builds an attack packet: each damage entry in data is serialized into one JSON container under
/// the attack-damage key, then the base appends the shared room and routing fields.
/// </summary>
public class RaidAttackModel : RaidModelBase
{
	public RaidMemberAttackData data = new RaidMemberAttackData();

	public RaidAttackModel()
	{
	}

	public override string Serialize(JSONObject obj)
	{
		if (obj == null)
		{
			obj = new JSONObject(JSONObject.Type.OBJECT);
		}

		JSONObject dmgList = new JSONObject(JSONObject.Type.OBJECT);
		foreach (RaidDamageInfo info in data.damageList)
		{
			dmgList.Add(info.Serialize());
		}
		obj.AddField(PKT_K_ATK_DMG, dmgList);

		return base.Serialize(obj);
	}
}
