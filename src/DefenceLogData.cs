/*
 * Reads a time string and a message from a JSON object into two fields and logs them together on
 * one line.
 */
using UnityEngine;

public class DefenceLogData : AbstractData
{
	public string time;

	public string logText;

	public DefenceLogData()
	{
	}

	public void Json2Data(JSONObject jsonObject)
	{
		time = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "time"));
		// The message is stored under "msg" in the JSON but kept as logText here.
		logText = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "msg"));
	}

	public void PrintData()
	{
		Debug.Log("time: " + time + ", log: " + logText);
	}

	public override bool validateData()
	{
		return true;
	}
}
