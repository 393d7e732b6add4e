/// <summary>
/// Sends the login time lt as a decimal string under the login-time key, ahead of the base fields.
/// </summary>
public class RaidRegisterModel : RaidModelBase
{
	public long lt;

	public RaidRegisterModel()
	{
	}

	public override string Serialize(JSONObject obj)
	{
		if (obj == null)
		{
			obj = new JSONObject(JSONObject.Type.OBJECT);
		}

		obj.AddField(PKT_K_LOGIN_TINE, lt.ToString());

		return base.Serialize(obj);
	}
}
