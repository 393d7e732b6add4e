/*
 * Carries a single entry count, which PrintData writes to the Unity log; validateData always
 * returns true.
 */
using UnityEngine;

public class DefenceHistoryInfoData : AbstractData
{
	public int entryCount;

	public DefenceHistoryInfoData()
	{
	}

	public void Json2Data(JSONObject jsonObject)
	{
	}

	public void PrintData()
	{
		Debug.Log("entryCount: " + entryCount.ToString());
	}

	public override bool validateData()
	{
		return true;
	}
}
