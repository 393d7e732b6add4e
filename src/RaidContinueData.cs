/// <summary>
/// Reads the continue flag from a received packet, treating a missing key as false.
/// </summary>
public class RaidContinueData : ReceiveDataBase
{
	public RaidContinueData()
	{
	}

	public bool IsContinue { get; set; }

	public override void Deserialize(JSONObject jsonObj)
	{
		IsContinue = jsonObj.GetBool(WebSocketBase.PKT_K_CONTINUE, false);
	}
}
