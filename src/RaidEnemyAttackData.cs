/// <summary>
/// レイド敵のアタックデータ
/// </summary>
public class RaidEnemyAttackData : ReceiveDataBase
{
	public RaidEnemyAttackData()
	{
	}

	public int PoisonDamage { get; private set; }

	/// <summary>
	/// Reads nothing, so PoisonDamage stays at its default of zero after deserializing.
	/// </summary>
	public override void Deserialize(JSONObject jsonObj)
	{
	}
}
