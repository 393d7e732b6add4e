/// <summary>
/// レイド死亡データ
/// </summary>
public class RaidDiedModel : RaidModelBase
{
	public RaidDiedModel()
	{
	}

	public override string Serialize(JSONObject obj)
	{
		if (obj == null)
		{
			obj = new JSONObject(JSONObject.Type.OBJECT);
		}

		// Adds no fields of its own, so the packet carries only the base room, routing and type
		// fields.
		return base.Serialize(obj);
	}
}
