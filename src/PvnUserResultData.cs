/*
 * Holds a user's result read from JSON: the placing, the scores, the ranks before and after, a
 * nested PvnData from the "pvninfo" key and an optional PvnRewardData from "reward". The two key
 * names are public constants. printData logs the values, then the nested PvnData, then the reward
 * when one is present.
 */
using UnityEngine;

public class PvnUserResultData : AbstractData
{
	public int		order;
	public int		qScore;
	public int		tScore;
	public int		bfPvnRank;
	public int		afPvnRank;

	public const string	PVNINFO = "pvninfo";
	public PvnData		pvnData;

	public const string PVNREWARD_DATA = "reward";
	public PvnRewardData	rewardData;

	public PvnUserResultData()
	{
	}

	//derived from Abstract class-----------------------------------------------
	public override void json2Data( JSONObject jsonObject )
	{
		order		= getJsonIntField( jsonObject, "rank" );
		qScore		= getJsonIntField( jsonObject, "qScore" );
		tScore		= getJsonIntField( jsonObject, "tScore" );
		bfPvnRank	= getJsonIntField( jsonObject, "bfPvnRank" );
		afPvnRank	= getJsonIntField( jsonObject, "afPvnRank" );

		pvnData		= new PvnData();
		// Unlike reward, pvninfo is not checked with HasField first, and pvnData is created on
		// every call, so printData calls it without a null check.
		pvnData.json2Data( jsonObject.GetField( PVNINFO ) );

		// rewardData stays null when there is no "reward" key, and printData checks for that.
		if( jsonObject.HasField( PVNREWARD_DATA ) ){
			rewardData	= new PvnRewardData();
			rewardData.jsonToReward( jsonObject.GetField( PVNREWARD_DATA ) );
		}
	}
	
	//derived from interface IData----------------------------------------------
	public override bool validateData()
	{
		return true;
	}

	public void printData()
	{
		Debug.Log( "***************PvnUserResultData ->" );

		Debug.Log( "order: "+ order + ", qScore: " + qScore + ", tScore: " + tScore + ", bgPvnRank: " + bfPvnRank + ", afPvnRank: " + afPvnRank );
		pvnData.printData();

		if( rewardData != null ){
			rewardData.printReward();
		}

		Debug.Log( "***************PvnUserResultData <-" );
	}
}
