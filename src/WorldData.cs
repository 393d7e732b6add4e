/// <summary>
/// Holds one map entry: its ids, display name and text, icon type, float x and y position, crown
/// level and state. json2Data reads each one with the base readers. Name and text use the
/// conversion without encoding, and the positions use the float reader. validateData requires a
/// positive id.
/// </summary>
public class WorldData : AbstractData
{
	public int id;
	public int worldId;
	public int areaId;
	public string name;
	public string text;
	public int iconType;
	public float x;
	public float y;
	public int crystal;//冠レベル
	public int state;
	
	
	public WorldData ()
	{
	}
	
	public override void json2Data (JSONObject jsonObject)
	{
		id = getJsonIntField (jsonObject, "id");
		worldId = getJsonIntField (jsonObject, "worldId");
		areaId = getJsonIntField (jsonObject, "areaId");
		name = convertJSONUnicode2UTF8WithoutEncoding (getJsonStrField (jsonObject, "name"));
		text = convertJSONUnicode2UTF8WithoutEncoding (getJsonStrField (jsonObject, "text"));
		iconType = getJsonIntField (jsonObject, "iconType");
		// x and y are read as floats, so fractional positions such as 12.5 are kept.
		x = getJsonFloatField (jsonObject, "x");
		y = getJsonFloatField (jsonObject, "y");
		crystal = getJsonIntField (jsonObject, "crystal");//冠レベル
		state = getJsonIntField (jsonObject, "state");
	}
	
	public void printWorldData ()
	{
		// Logs only the ids, name and text; position, icon, crown level and state are left out.
		UnityEngine.Debug.Log ("id: " + id + ", worldId: " + worldId + ", areaId: " + areaId + ", name: " + name + ", text: " + text);
	}
	
	public override bool validateData ()
	{
		// Example: an id of 0 fails, so an entry whose id key is missing or zero is rejected.
		if (id > 0) {
			return true;
		} else {
			return false;
		}
	}
}
