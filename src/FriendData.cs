/*
 * Parses a friend entry from JSON: id, level, name and appeal comment, a greeting flag, leader
 * card data, follow relations in both directions, an unread count and a status. An entry is valid
 * when userId is above zero, and isBAN reports whether the status is 3.
 */
using UnityEngine;

public class FriendData : AbstractData
{
	public int userId;

	public int level;

	public string name;

	public string appealComment;

	public bool greetingFlag;

	public string leaderCardImg;

	public int leaderCardAttr;

	public int leaderCardRarity;

	public bool isFollowing;

	public bool isFollower;

	public int noReadNum;

	public int banStatus;

	public FriendData()
	{
	}

	public override void json2Data(JSONObject jsonObject)
	{
		userId = getJsonIntField(jsonObject, "userId");
		level = getJsonIntField(jsonObject, "level");
		// Name and comment go through convertJSONUnicode2UTF8 rather than the WithoutEncoding
		// variant, and leaderCardImg is stored without conversion.
		name = convertJSONUnicode2UTF8(getJsonStrField(jsonObject, "name"));
		appealComment = convertJSONUnicode2UTF8(getJsonStrField(jsonObject, "appealComment"));
		greetingFlag = getJsonBoolField(jsonObject, "greetingFlag");
		leaderCardImg = getJsonStrField(jsonObject, "leaderCardImg");
		leaderCardAttr = getJsonIntField(jsonObject, "leaderCardAttr");
		leaderCardRarity = getJsonIntField(jsonObject, "leaderCardRarity");
		isFollowing = getJsonBoolField(jsonObject, "isFollowing");
		isFollower = getJsonBoolField(jsonObject, "isFollower");
		if (jsonObject.HasField("noReadNum"))
		{
			// noReadNum may arrive as a string or a number. A string goes through Convert.ToInt32,
			// which throws FormatException on non-numeric text, and any other JSON type leaves
			// noReadNum unchanged.
			if (jsonObject.GetField("noReadNum").type == JSONObject.Type.STRING)
			{
				noReadNum = System.Convert.ToInt32(getJsonStrField(jsonObject, "noReadNum"));
			}
			else if (jsonObject.GetField("noReadNum").type == JSONObject.Type.NUMBER)
			{
				noReadNum = getJsonIntField(jsonObject, "noReadNum");
			}
		}
		banStatus = getJsonIntField(jsonObject, "status");
	}

	public void printData()
	{
		Debug.Log("userId: " + userId + ", level: " + level + ", name: " + name + ", appealComment: " + appealComment + ", leaderCardImg: " + leaderCardImg + ", greetingFlag: " + greetingFlag + ", leaderCardAttr: " + leaderCardAttr + ", isFollowing: " + isFollowing + ", isFollower: " + isFollower + ", noReadNum: " + noReadNum + ", banStatus: " + banStatus);
	}

	public override bool validateData()
	{
		if (userId > 0)
		{
			return true;
		}
		return false;
	}

	public bool isBAN()
	{
		// Only status 3 counts as banned, and every other value, 0 included, returns false.
		return banStatus == 3;
	}
}
