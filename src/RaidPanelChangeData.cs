/// <summary>
/// Holds four panel attributes. Fields start at -1 when built locally, but Deserialize stores 0 for
/// any missing key, so a received packet never yields -1 for an absent attribute.
/// </summary>
public class RaidPanelChangeData : ReceiveDataBase
{
	public int attr1 = -1;
	public int attr2 = -1;
	public int attr3 = -1;
	public int attr4 = -1;

	public RaidPanelChangeData()
	{
	}

	public override void Deserialize(JSONObject jsonObj)
	{
		attr1 = jsonObj.GetInt(WebSocketBase.PKT_K_SS_PANEL_ATTR1, 0);
		attr2 = jsonObj.GetInt(WebSocketBase.PKT_K_SS_PANEL_ATTR2, 0);
		attr3 = jsonObj.GetInt(WebSocketBase.PKT_K_SS_PANEL_ATTR3, 0);
		attr4 = jsonObj.GetInt(WebSocketBase.PKT_K_SS_PANEL_ATTR4, 0);
	}
}
