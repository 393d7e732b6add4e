/// <summary>
/// Holds enemy HP and status ailment read from a sync packet; each missing key defaults to zero.
/// </summary>
public class RaidEnemySyncData : ReceiveDataBase
{
	public RaidEnemySyncData()
	{
	}

	public int HP { get; set; }
	public int Ailment {get; set; }

	public override void Deserialize(JSONObject jsonObj)
	{
		HP = jsonObj.GetInt(WebSocketBase.PKT_K_ENEMY_HP, 0);
		Ailment = jsonObj.GetInt(WebSocketBase.PKT_K_ENEMY_AILMENT, 0);
    }
}
