/*
 * One row of a defence ranking: rank order, player id, name and level, event points, appeal
 * comment, leader card image and attribute, and team number and name. Json2Data copies all of them
 * from one JSON object.
 */
using UnityEngine;

public class DefenceRankingData : AbstractData
{
	public int order;

	public int userId;

	/// <summary>
	/// String fields start as empty strings, so they are non-null before Json2Data runs.
	/// </summary>
	public string name = string.Empty;

	public int eventPoint;

	public int lv;

	public string comment = string.Empty;

	public string leaderCardImg = string.Empty;

	public int leaderCardAttr;

	public int teamNo;

	public string teamName = string.Empty;

	public DefenceRankingData()
	{
	}

	public void Json2Data(JSONObject jsonObject)
	{
		// Keys follow the server's names: "lv" for level, "appealComment" for comment, and "tNo"
		// and "tName" for the team.
		order = getJsonIntField(jsonObject, "order");
		userId = getJsonIntField(jsonObject, "userId");
		name = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "name"));
		eventPoint = getJsonIntField(jsonObject, "eventPoint");
		lv = getJsonIntField(jsonObject, "lv");
		comment = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "appealComment"));
		leaderCardImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "leaderCardImg"));
		leaderCardAttr = getJsonIntField(jsonObject, "leaderCardAttr");
		teamNo = getJsonIntField(jsonObject, "tNo");
		teamName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "tName"));
	}

	public void PrintData()
	{
		Debug.Log(string.Empty);
	}

	public override bool validateData()
	{
		return true;
	}
}
