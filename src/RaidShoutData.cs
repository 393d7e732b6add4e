/// <summary>
/// Reads the shout type integer and casts it to Type without a range check; a missing key gives
/// NONE.
/// </summary>
public class RaidShoutData : ReceiveDataBase
{
	public enum Type : int
	{
		NONE = 0,

		SWEAT,	//!< 汗
		BYE,	//!< バイバイ
		GO,		//!< ゴーだ！
		GOOD,	//!< いい感じ
		NOTE,

		MAX
	}

	public Type type;

	public RaidShoutData()
	{
	}

	public override void Deserialize(JSONObject jsonObj)
	{
		type = (Type)jsonObj.GetInt(WebSocketBase.PKT_K_SHOUT_TYPE, (int)Type.NONE);
	}
}
