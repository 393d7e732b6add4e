/// <summary>
/// Writes the continue flag from its data object, then lets the base add room, sender, recipient
/// and packet-type fields.
/// </summary>
public class RaidContinueModel : RaidModelBase
{
	public RaidContinueData data = new RaidContinueData();

	public RaidContinueModel()
	{
	}

	public override string Serialize(JSONObject obj)
	{
		if (obj == null)
		{
			obj = new JSONObject(JSONObject.Type.OBJECT);
		}

		obj.AddField(PKT_K_CONTINUE, data.IsContinue);

		return base.Serialize(obj);
	}
}
