/// <summary>
/// Defines no fields of its own, and validateData always returns true.
/// </summary>
public class DefenceSendDamageData : AbstractData
{
	public DefenceSendDamageData()
	{
	}

	public override void json2Data(JSONObject obj)
	{
	}

	public override bool validateData()
	{
		return true;
	}
}
