/*
 * Extends RewardData with a battlePoint value, which is read from the same JSON object after the
 * base fields.
 */
using UnityEngine;

public class PvnRewardData : RewardData
{
	public int	battlePoint;

	public PvnRewardData()
	{
	}

	//derived from RewardData
	public override void jsonToReward( JSONObject jsonObject )
	{
		base.jsonToReward( jsonObject );
		
		battlePoint		= getJsonIntField( jsonObject, "battlePoint" );
	}

	//derived from interface IDAta----------------------------------------------
	public override bool validateData()
	{
		// Always returns true, so PvnData keeps every reward element it parses.
		return true;
	}

	public override void printReward()
	{
		Debug.Log("****** PvnRewardData ->");
		base.printReward();
		Debug.Log("battlePoint: " + battlePoint );
		Debug.Log("****** PvnRewardData <-");
	}
}
