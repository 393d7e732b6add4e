/*
 * Reads room state from JSON: a server time, a room id held as a long, two limit strings from
 * "lmt" and "elmt", and a quest message.
 */
using System;
using UnityEngine;

public class DefenceRoomData : AbstractData
{
	public DateTime nowTime;

	public long roomID;

	public string dayLimit;

	public string evLimit;

	public string questMsg;

	public DefenceRoomData()
	{
	}

	public void Json2Data(JSONObject jsonObject)
	{
		// nowTime is overwritten only when getJsonDateTime returns a value. Otherwise it keeps its
		// previous value, which is default(DateTime) on a fresh instance.
		DateTime? jsonDateTime = getJsonDateTime(jsonObject, "nowTime");
		if (jsonDateTime.HasValue)
		{
			nowTime = jsonDateTime.Value;
		}
		roomID = getJsonLongField(jsonObject, "roomId");
		dayLimit = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "lmt"));
		evLimit = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "elmt"));
		questMsg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "questMsg"));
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
