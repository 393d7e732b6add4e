/*
 * Holds room settings read from JSON: a long room id and two intervals taken from "intervalAi" and
 * "intervalSh".
 */
using System.Collections.Generic;
using UnityEngine;

public class DefenceRoomInfoData : AbstractData
{
	public long roomID;

	/// <summary>
	/// Json2Data sets neither createTime nor fieldTextures, and fieldTextures starts as null.
	/// </summary>
	public long createTime;

	public List<string> fieldTextures;

	public int autoInterval;

	public int shoutInterval;

	public DefenceRoomInfoData()
	{
	}

	public void Json2Data(JSONObject jsonObject)
	{
		roomID = getJsonLongField(jsonObject, "roomId");
		autoInterval = getJsonIntField(jsonObject, "intervalAi");
		shoutInterval = getJsonIntField(jsonObject, "intervalSh");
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
