/// <summary>
/// JSON用ラッパー
/// </summary>
public class RaidSyncEnemyModel : RaidModelBase
{
	public RaidEnemySyncData	data = new RaidEnemySyncData();

	public RaidSyncEnemyModel()
	{
	}

	public override string Serialize(JSONObject obj)
	{
		if (obj == null)
		{
			obj = new JSONObject(JSONObject.Type.OBJECT);
		}

		// HP and ailment use the same keys RaidEnemySyncData reads, so both values round trip; the
		// base then appends routing fields.
		obj.AddField(PKT_K_ENEMY_HP, data.HP);
		obj.AddField(PKT_K_ENEMY_AILMENT, data.Ailment);

		return base.Serialize(obj);
	}
}
