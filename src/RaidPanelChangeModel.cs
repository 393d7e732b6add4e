/// <summary>
/// Writes the four panel attributes under their own keys; attributes never set go out as -1, their
/// field default, then the base appends routing fields.
/// </summary>
public class RaidPanelChangeModel : RaidModelBase
{
	public RaidPanelChangeData data = new RaidPanelChangeData();

	public RaidPanelChangeModel()
	{
	}

	public override string Serialize(JSONObject obj)
	{
		if (obj == null)
		{
			obj = new JSONObject(JSONObject.Type.OBJECT);
		}

		obj.AddField(PKT_K_SS_PANEL_ATTR1, data.attr1);
		obj.AddField(PKT_K_SS_PANEL_ATTR2, data.attr2);
		obj.AddField(PKT_K_SS_PANEL_ATTR3, data.attr3);
		obj.AddField(PKT_K_SS_PANEL_ATTR4, data.attr4);

		return base.Serialize(obj);
	}
}
