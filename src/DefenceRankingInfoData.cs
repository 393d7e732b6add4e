/*
 * Overrides json2Data to read a ranking summary from two optional nested objects. "eventInfo"
 * supplies the event id, title and entry count, and "userRank" supplies the player's own rank,
 * name, points, leader card and team. comSt is the only value read from the top level. A missing
 * nested object leaves its fields at their defaults, which are zero or the empty string.
 */
using UnityEngine;

public class DefenceRankingInfoData : AbstractData
{
	public int id;

	public string title = string.Empty;

	public int entryCount;

	public int comSt;

	public int ownRank;

	public string ownName = string.Empty;

	public string ownLeaderImg = string.Empty;

	public int ownLeaderAttr;

	public int ownLeaderRarity;

	public string ownTeamName = string.Empty;

	public int ownTeamNo;

	public int ownPoint;

	public DefenceRankingInfoData()
	{
	}

	public override void json2Data(JSONObject jsonObject)
	{
		comSt = getJsonIntField(jsonObject, "comSt");
		if (jsonObject.HasField("eventInfo"))
		{
			JSONObject field = jsonObject.GetField("eventInfo");
			id = getJsonIntField(field, "id");
			title = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(field, "title"));
			// entryCount is read from the "entryUsers" key inside eventInfo.
			entryCount = getJsonIntField(field, "entryUsers");
		}
		if (jsonObject.HasField("userRank"))
		{
			JSONObject field2 = jsonObject.GetField("userRank");
			// ownRank is the "order" value inside userRank, the same key DefenceRankingData reads
			// for a row's rank.
			ownRank = getJsonIntField(field2, "order");
			ownName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(field2, "name"));
			ownPoint = getJsonIntField(field2, "eventPoint");
			ownLeaderImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(field2, "leaderCardImg"));
			ownLeaderAttr = getJsonIntField(field2, "leaderCardAttr");
			ownLeaderRarity = getJsonIntField(field2, "leaderCardRarity");
			ownTeamNo = getJsonIntField(field2, "tNo");
			ownTeamName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(field2, "tName"));
		}
	}

	public void PrintData()
	{
	}

	public override bool validateData()
	{
		return true;
	}
}
