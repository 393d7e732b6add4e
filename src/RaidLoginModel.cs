/// <summary>
/// JSON用ラッパー
/// </summary>
public class RaidLoginModel : RaidModelBase
{
	public RaidLoginStatusData	data = new RaidLoginStatusData();

	public RaidLoginModel()
	{
	}

	/// <summary>
	/// オブジェクトをJSON文字列にシリアライズして返す
	/// </summary>
	public override string Serialize( JSONObject obj )
	{
		if( obj == null )
		{
			obj = new JSONObject( JSONObject.Type.OBJECT );
		}

		// Status is sent as 1 or 0, and RaidLoginStatusData treats any nonzero integer as logged
		// in.
		obj.AddField( PKT_K_LOGIN_STATUS, data.IsLogin ? 1 : 0 );

		if (data.IsLogin)
		{
			// The time goes out as a decimal string, parsed back by the receiver with
			// long.TryParse; it is omitted when not logged in.
			obj.AddField( PKT_K_LOGIN_TINE,data.loginTime.ToString() );
		}

		return base.Serialize( obj );
	}
}
