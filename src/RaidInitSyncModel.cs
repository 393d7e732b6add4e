/// <summary>
/// Writes enemy HP, ailment, quiz number and quiz gauge under the same keys RaidInitSyncData reads,
/// then the base appends the room and routing fields.
/// </summary>
public class RaidInitSyncModel : RaidModelBase
{
	public RaidInitSyncData data = new RaidInitSyncData();

	public RaidInitSyncModel()
	{
	}

	public override string Serialize(JSONObject obj)
	{
		if (obj == null)
		{
			obj = new JSONObject(JSONObject.Type.OBJECT);
		}

		obj.AddField(PKT_K_ENEMY_HP, data.enemyHP);
		obj.AddField(PKT_K_ENEMY_AILMENT, data.enemyAilment);
		obj.AddField(PKT_K_RAID_QUIZ_NO, data.raidQuizNo);
		obj.AddField(PKT_K_RAID_QUIZ_GAUGE, data.raidQuizGauge);

		return base.Serialize(obj);
	}
}
