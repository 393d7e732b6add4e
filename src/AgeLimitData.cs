//購入前の年齢制限状態 (CheckPurchaseActionの"PurchaseStatus")。読み手が値を使わないのでjson2Dataは基底のまま
public class AgeLimitData : AbstractData
{
	/// <summary>
	/// Nothing to set up: the class declares no fields of its own.
	/// </summary>
	public AgeLimitData()
	{
	}
}
