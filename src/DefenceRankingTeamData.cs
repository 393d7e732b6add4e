/*
 * One team's ranking row: team number, name, rank and points.
 */
using UnityEngine;

public class DefenceRankingTeamData : AbstractData
{
	public int teamNo;

	public string teamName = string.Empty;

	public int teamRank;

	public int point;

	public DefenceRankingTeamData()
	{
	}

	public void Json2Data(JSONObject jsonObject)
	{
		teamNo = getJsonIntField(jsonObject, "tNo");
		teamName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "tName"));
		// teamRank is read from "order" and point from "eventPoint", the keys DefenceRankingData
		// uses for a player row.
		teamRank = getJsonIntField(jsonObject, "order");
		point = getJsonIntField(jsonObject, "eventPoint");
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
