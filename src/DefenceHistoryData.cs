/*
 * Public fields for one history row: team order and name, personal order, event point and date;
 * validateData accepts any instance.
 */
using UnityEngine;

public class DefenceHistoryData : AbstractData
{
	public int teamOrder;

	public string teamName;

	public int personalOrder;

	public int eventPoint;

	public string date;

	public DefenceHistoryData()
	{
	}

	public void Json2Data(JSONObject jsonObject)
	{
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
