/// <summary>
/// Holds catch-up state for a sync: enemy HP and ailment plus the current quiz number and gauge,
/// each read as zero when its key is missing.
/// </summary>
public class RaidInitSyncData : ReceiveDataBase
{
	public int enemyHP;
	public int enemyAilment;
	public int raidQuizGauge;
	public int raidQuizNo;

	public RaidInitSyncData()
	{
	}

	public override void Deserialize(JSONObject jsonObj)
	{
		enemyHP			= jsonObj.GetInt(WebSocketBase.PKT_K_ENEMY_HP, 0);
		enemyAilment	= jsonObj.GetInt(WebSocketBase.PKT_K_ENEMY_AILMENT, 0);
		raidQuizNo		= jsonObj.GetInt(WebSocketBase.PKT_K_RAID_QUIZ_NO, 0);
		raidQuizGauge	= jsonObj.GetInt(WebSocketBase.PKT_K_RAID_QUIZ_GAUGE, 0);
	}
}
