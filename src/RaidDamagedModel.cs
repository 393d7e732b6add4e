/// <summary>
/// レイドダメージデータ
/// </summary>
public class RaidDamagedModel : RaidModelBase
{
	public RaidDamagedData data = new RaidDamagedData();

	public RaidDamagedModel()
	{
	}

	public override string Serialize(JSONObject obj)
	{
		if (obj == null)
		{
			obj = new JSONObject(JSONObject.Type.OBJECT);
		}

		// Written as a bool under the same key RaidDamagedData reads, so the flag survives a
		// serialize and deserialize round trip.
		obj.AddField(PKT_K_IS_DEAD, data.IsDead);

		return base.Serialize(obj);
	}
}
