/// <summary>
/// Holds one user's public profile, filled from a JSON object by json2Data through the base class's
/// typed field readers. The name and the appeal comment pass through a Unicode-to-UTF-8 conversion,
/// and the other values are copied as read. validateData accepts the record only when id is
/// positive, so a zero or missing id marks the profile as unusable.
/// </summary>
public class UserData : AbstractData
{
	public int id;
	public int status;
	public string name;
	public string appealComment;
	public string leaderCardImg;
	public bool greetingFlag;
	public int leaderCardAttr;
	public int leaderCardHealth;
	public int leaderCardAttack;
	public int leaderCardRarity;
	
	public UserData ()
	{
	}
	
	public override void json2Data (JSONObject jsonObject)
	{
		id = getJsonIntField (jsonObject, "id");
		status = getJsonIntField (jsonObject, "status");
		// Only the two free-text fields are converted; the image key on the next lines is kept
		// exactly as received.
		name = convertJSONUnicode2UTF8(getJsonStrField (jsonObject, "name"));
		appealComment = convertJSONUnicode2UTF8(getJsonStrField (jsonObject, "appealComment"));
		leaderCardImg = getJsonStrField (jsonObject, "leaderCardImg");
		greetingFlag = getJsonBoolField (jsonObject, "greetingFlag");
		leaderCardAttr = getJsonIntField (jsonObject, "leaderCardAttr");
		leaderCardHealth = getJsonIntField (jsonObject, "leaderCardHealth");
		leaderCardAttack = getJsonIntField (jsonObject, "leaderCardAttack");
		leaderCardRarity = getJsonIntField (jsonObject, "leaderCardRarity");
	}
	
	
	public void printData ()
	{
		// leaderCardRarity is parsed but does not appear in this log line.
		UnityEngine.Debug.Log ("id: " + id + ", status: " + status + ", name: " + name + ", appealComment: " + appealComment + ", greetingFlag: " + greetingFlag + ", leaderCardImg: " + leaderCardImg + ", leaderCardAttr: " + leaderCardAttr + ", leaderCardHealth: " + leaderCardHealth + ", leaderCardAttack: " + leaderCardAttack);
	}
	
	public override bool validateData ()
	{
		// Example: an id of 0 or -1 returns false, and any id of 1 or more returns true.
		if (id > 0) {
			return true;
		} else {
			return false;
		}
	}
}
