/*
 * Holds an enemy's behaviour as two GambitData arrays, a normal set and an optional angry set,
 * plus the switch rule in toAngryType and toAngryValue and an isAngryMode flag. ToJson writes the
 * same keys that json2EnemyAIData reads, so an instance can be written out and read back.
 * validateData requires at least one normal gambit.
 */
using System.Collections.Generic;

public class EnemyAIData : AbstractData
{
	public enum ToAngryType
	{
		None,
		LessHP
	}

	public int id;

	public int toAngryType;

	public int toAngryValue;

	public GambitData[] gambits;

	public GambitData[] angryGambits;

	public bool isAngryMode;

	public string comment = string.Empty;

	public EnemyAIData()
	{
	}

	public override bool validateData()
	{
		if (gambits != null && gambits.Length > 0)
		{
			return true;
		}
		return false;
	}

	public void json2EnemyAIData(JSONObject json)
	{
		JSONObject field = json.GetField("Gambits");
		gambits = JsonToGambits(field);
		if (json.HasField("AngryGambits"))
		{
			JSONObject field2 = json.GetField("AngryGambits");
			angryGambits = JsonToGambits(field2);
			toAngryType = json.GetInt("ToAngryType", 0);
			toAngryValue = json.GetInt("ToAngryValue", 0);
			isAngryMode = json.GetBool("IsAngryMode", false);
		}
		else
		{
			// With no angry set, the switch values are reset to 0 (ToAngryType.None), but
			// angryGambits and isAngryMode keep any values they had before.
			toAngryType = 0;
			toAngryValue = 0;
		}
		id = json.GetInt("ID", 0);
		comment = json.GetString("Comment", string.Empty);
	}

	public JSONObject ToJson()
	{
		JSONObject jSONObject = new JSONObject(JSONObject.Type.OBJECT);
		jSONObject.AddField("Gambits", GambitsToJson(gambits));
		// The angry fields are written only when an angry set exists, mirroring the HasField check
		// on read.
		if (angryGambits != null)
		{
			jSONObject.AddField("AngryGambits", GambitsToJson(angryGambits));
			jSONObject.AddField("ToAngryType", toAngryType);
			jSONObject.AddField("ToAngryValue", toAngryValue);
			jSONObject.AddField("IsAngryMode", isAngryMode);
		}
		jSONObject.AddField("ID", id);
		jSONObject.AddField("Comment", comment);
		return jSONObject;
	}

	private GambitData[] JsonToGambits(JSONObject arrayJson)
	{
		List<GambitData> list = new List<GambitData>();
		foreach (JSONObject item in arrayJson.list)
		{
			GambitData gambitData = new GambitData();
			gambitData.json2GambitData(item);
			list.Add(gambitData);
		}
		return list.ToArray();
	}

	private JSONObject GambitsToJson(GambitData[] gambits)
	{
		// Builds a JSON array in array order, the inverse of JsonToGambits, with each element
		// serialised by GambitData.ToJson.
		JSONObject jSONObject = new JSONObject(JSONObject.Type.ARRAY);
		foreach (GambitData gambitData in gambits)
		{
			JSONObject jSONObject2 = gambitData.ToJson();
			jSONObject.Add(jSONObject2);
		}
		return jSONObject;
	}
}
