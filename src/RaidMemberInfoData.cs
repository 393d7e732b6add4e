/// <summary>
/// Deserialize reads no fields, so an instance carries no packet data.
/// </summary>
public class RaidMemberInfoData : ReceiveDataBase
{
	public RaidMemberInfoData()
	{
	}

	public override void Deserialize(JSONObject jsonObj)
	{
	}
}
