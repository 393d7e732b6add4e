/*
 * Holds one rank record parsed from JSON by json2Data: the scalar fields are read first, then an
 * optional nested "Quest" object becomes a QuestDataForPvn, and an optional "PvnReward" array
 * becomes PvnRewardData entries. Text fields pass through convertJSONUnicode2UTF8WithoutEncoding
 * before they are stored. validateData accepts the record only when rank is positive. printData
 * logs the whole tree, including the quest and each reward.
 */
using UnityEngine;
using System.Collections;

public class PvnData : AbstractData
{
	public int		rank;
	public string	title;
	public string	text;
	public string	name;
	public int		upBattlePoint;
	public int		downBattlePoint;
	public int		maxPlayerNum;
	public string	bannerImg;

	/// <summary>
	/// Filled from the "nextBattlePoint" key in json2Data, and stays 0 until then.
	/// </summary>
	public int nextBattlePoint = 0;		// Next Rank Battle Point

	public QuestDataForPvn	questDataForPvn;
	/// <summary>
	/// Created empty for each instance and only ever appended to, since json2Data does not clear
	/// it, so a second json2Data call keeps the earlier rewards as well.
	/// </summary>
	public ArrayList		pvnRewardList	= new ArrayList();

	public PvnData()
	{
	}

	//derived from Abstract class-----------------------------------------------
	public override void json2Data( JSONObject jsonObject )
	{
		rank				= getJsonIntField( jsonObject, "rank" );
		title 				= convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "title" ) );
		text				= convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "text" ) );
		name				= convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "name" ) );
		upBattlePoint		= getJsonIntField( jsonObject, "upBattlePoint" );
		downBattlePoint		= getJsonIntField( jsonObject, "downBattlePoint" );
		maxPlayerNum		= getJsonIntField( jsonObject, "maxPlayerNum" );
		nextBattlePoint		= getJsonIntField(jsonObject, "nextBattlePoint");
		bannerImg 			= convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "bannerImg" ) );

		// questDataForPvn stays null when the key is absent, which is why printData null-checks
		// it.
		if( jsonObject.HasField( "Quest" )){
			questDataForPvn	= new QuestDataForPvn();
			questDataForPvn.json2Data( jsonObject.GetField( "Quest" ) );
		}

		// Each array element is parsed as a reward and kept only if its validateData returns true;
		// PvnRewardData's override always returns true, so every element is added.
		if( jsonObject.HasField( "PvnReward" )){
			ArrayList	jsonList = jsonObject.GetField( "PvnReward" ).list;
			for( int i = 0; i < jsonList.Count; i++ ){
				PvnRewardData	pvnReward = new PvnRewardData();
				pvnReward.jsonToReward( (JSONObject)jsonList[i] );
				if( pvnReward.validateData() ){
					pvnRewardList.Add( pvnReward );
				}
			}
		}
	}

	public void printData()
	{
		Debug.Log( "**** PvnData ->" );

		Debug.Log( "rank: "	+ rank + ", title: " + title + ", name: " + name + ", text: " + text + ", bannerImg: " + bannerImg + ",nextBattlePoint:"+nextBattlePoint );
		if( questDataForPvn != null ){
			questDataForPvn.printQuest();
		}

		for( int i = 0; i < pvnRewardList.Count; i++ ){
			((PvnRewardData)pvnRewardList[i]).printReward();
		}
		

		Debug.Log( "**** PvnData <-" );
	}

	//derived from interface IData----------------------------------------------
	public override bool validateData()
	{
		// A rank of zero or below marks the record invalid.
		if( rank > 0 ){
			return true;
		}else{
			return false;
		}
	}

}
