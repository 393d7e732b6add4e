/// <summary>
/// Reads no fields, so TotalDamage, settable only inside the class, stays zero.
/// </summary>
public class RaidQuizCompleteData : ReceiveDataBase
{
	public RaidQuizCompleteData()
	{
	}

	/// <summary>
	/// 与えたダメージ数
	/// </summary>
	public int TotalDamage { get; private set; }

	public override void Deserialize(JSONObject jsonObj)
	{
	}
}
