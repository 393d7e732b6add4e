/*
 * Reads a day string, a team name and a team number from JSON using the short keys "day", "tName"
 * and "tNo".
 */
using UnityEngine;

public class DefenceMemberInfoData : AbstractData
{
	public string date;

	public string teamName;

	public int teamNo;

	public DefenceMemberInfoData()
	{
	}

	public void Json2Data(JSONObject jsonObject)
	{
		date = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "day"));
		teamName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "tName"));
		teamNo = getJsonIntField(jsonObject, "tNo");
	}

	public void PrintData()
	{
		// teamNo is not included in this log line.
		Debug.Log("date: " + date + ", teamName: " + teamName);
	}

	public override bool validateData()
	{
		return true;
	}
}
