/// <summary>
/// Holder for three strings that printData logs. validateData returns true for any values, even
/// when all three are null.
/// </summary>
public class UserFromAttributeData : AbstractData
{
	public string fromCode;
	public string fromParam;
	public string fromAffiliate;
	
	public UserFromAttributeData ()
	{
	}
	
	public void printData ()
	{
		UnityEngine.Debug.Log ("fromCode: " + fromCode + ", fromParam: " + fromParam + ", fromAffiliate: " + fromAffiliate);
	}
	
	public override bool validateData ()
	{
		return true;
	}
}
