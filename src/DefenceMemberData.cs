/*
 * Maps one member's JSON record onto flat public fields: numbers come through getJsonIntField, and
 * text comes through getJsonStrField followed by convertJSONUnicode2UTF8WithoutEncoding.
 */
using UnityEngine;

public class DefenceMemberData : AbstractData
{
	public int userID;

	public int level;

	public int point;

	public string name;

	public string comment;

	public string cardIconImage;

	public int cardIconAttr;

	public DefenceMemberData()
	{
	}

	public void Json2Data(JSONObject jsonObject)
	{
		userID = getJsonIntField(jsonObject, "userId");
		level = getJsonIntField(jsonObject, "level");
		// point is filled from the "dayEventPoint" key, not from a key named "point".
		point = getJsonIntField(jsonObject, "dayEventPoint");
		name = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "name"));
		// The JSON's "appealComment" becomes comment, and the leader card's image and attribute
		// follow as cardIconImage and cardIconAttr.
		comment = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "appealComment"));
		cardIconImage = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "leaderCardImg"));
		cardIconAttr = getJsonIntField(jsonObject, "leaderCardAttr");
	}

	public void PrintData()
	{
		// cardIconAttr is not part of this log line.
		Debug.Log("userID: " + userID.ToString() + ", level: " + level.ToString() + ", point: " + point.ToString() + ", name: " + name + ", comment: " + comment + ", iconImage: " + cardIconImage);
	}

	public override bool validateData()
	{
		return true;
	}
}
