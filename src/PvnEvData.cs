/*
 * Holds event standing data read from JSON: a banner image, a rules URL, points, an order, two
 * messages, the server's current time and an optional personal block parsed by the inner
 * TotalScore class. json2Data maps JSON keys onto differently named fields, so both names must be
 * checked when either side changes. validateData requires a positive order. printData logs the
 * top-level values but not totalData.
 */
using UnityEngine;
using System;

public class PvnEvData : AbstractData
{
	public string		imgName;
	public string		url;
	public int			pt;
	/// <summary>
	/// Filled from the "order" key, not from "rank".
	/// </summary>
	public int			rank;
	public string		msg1;
	public string		msg2;
	/// <summary>
	/// Keeps DateTime's default value when "nowTime" yields no date.
	/// </summary>
	public DateTime		nowTime;
	/// <summary>
	/// True only when "orderSt" reads as 0; any other status, for example 1, makes it false.
	/// </summary>
	public bool			isEnable;
	public TotalScore	totalData;

	public PvnEvData()
	{
	}

	//derived from Abstract class-----------------------------------------------
	public override void json2Data( JSONObject jsonObject )
	{
		imgName		= convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "bannerImg" ) );
		url			= convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "rewardAndRuleUrl" ) );
		pt			= getJsonIntField( jsonObject, "pt" );
		rank		= getJsonIntField( jsonObject, "order" );
		msg1		= convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "gmsg1" ) );
		msg2		= convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "gmsg2" ) );
		DateTime?	time = getJsonDateTime( jsonObject, "nowTime" );
		if( time.HasValue ){
			nowTime	= time.Value;
		}
		isEnable	= getJsonIntField( jsonObject, "orderSt" ) == 0;

		// totalData stays null when "pvnEvntPsnlInfo" is absent.
		if( jsonObject.HasField( "pvnEvntPsnlInfo" )){
			totalData	= new TotalScore();
			totalData.json2Data( jsonObject.GetField( "pvnEvntPsnlInfo" ) );
		}
	}

	public void printData()
	{
		Debug.Log( "**** PvnEvData ->" );

		Debug.Log( "bannerImg: "	+ imgName + ", rewardAndRuleUrl: " + url + ", pt: " + pt + ", order: " + rank + ", gmsg1: " + msg1 + ", gmsg2:" + msg2);
		Debug.Log("nowTime:"+	nowTime.ToString( "yyyy:MM:dd(ddd) HH:mm:ss"));
		
		Debug.Log( "**** PvnEvData <-" );
	}

	//derived from interface IData----------------------------------------------
	public override bool validateData()
	{
		return rank > 0;
	}

	/// <summary>
	/// Nested record for the pvnEvntPsnlInfo block, mapping the keys total, nxtPt, tp and txt to
	/// readable field names; its validateData accepts any content.
	/// </summary>
	public class	TotalScore : AbstractData
	{
		public int		totalScore;
		public int		nextPoint;
		public int		rewardType;
		public string	rewardText;

		public TotalScore()
		{
		}

		//derived from Abstract class-----------------------------------------------
		public override void json2Data( JSONObject jsonObject )
		{
			totalScore	= getJsonIntField( jsonObject, "total" );
			nextPoint	= getJsonIntField( jsonObject, "nxtPt" );
			rewardType	= getJsonIntField( jsonObject, "tp" );
			rewardText	= convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "txt" ) );
		}

		//derived from interface IData----------------------------------------------
		public override bool validateData()
		{
			return true;
		}
	}
}
