/// <summary>
/// レイドダメージデータ
/// </summary>
public class RaidDamagedData : ReceiveDataBase
{
	public RaidDamagedData()
	{
	}

	public bool IsDead { get; set; }

	public override void Deserialize(JSONObject jsonObj)
	{
		// A packet without the dead-flag key yields false, so a missing field reads as not dead.
		IsDead = jsonObj.GetBool(WebSocketBase.PKT_K_IS_DEAD, false);
	}
}
