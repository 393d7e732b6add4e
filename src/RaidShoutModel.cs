/// <summary>
/// JSON用ラッパー
/// </summary>
public class RaidShoutModel : RaidModelBase
{
	public RaidShoutData	data = new RaidShoutData();

	public RaidShoutModel()
	{
	}

	public override string Serialize(JSONObject obj)
	{
		if (obj == null)
		{
			obj = new JSONObject(JSONObject.Type.OBJECT);
		}

		// Sent as the enum's integer, for example GO is 3, matching the cast RaidShoutData applies
		// on receipt.
		obj.AddField(PKT_K_SHOUT_TYPE, (int)data.type);

		return base.Serialize(obj);
	}
}
