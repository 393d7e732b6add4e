/*
 * Holds an event result read from JSON, mapping the server keys getPt, order, upOrder and
 * rankbannerImg onto shorter field names. isEnable is true only when orderSt is 0, and endDate is
 * kept as text rather than parsed into a date. validateData requires a positive rank, and
 * printData logs the values.
 */
using UnityEngine;
using System;

public class PvnEvResultData : AbstractData
{
	public string	title;
	public int		pt;
	public int		totalPt;
	public int		rank;
	public int		upRank;
	public bool		isEnable;
	public string	bannerName;
	public DateTime	nowTime;
	public string	endDate;
	
	public PvnEvResultData()
	{
	}
	
	//derived from Abstract class-----------------------------------------------
	public override void json2Data( JSONObject jsonObject )
	{
		title			= convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "title" ) );
		bannerName		= convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "rankbannerImg" ) );
		pt				= getJsonIntField( jsonObject, "getPt" );
		totalPt			= getJsonIntField( jsonObject, "totalPt" );
		rank			= getJsonIntField( jsonObject, "order" );
		upRank			= getJsonIntField( jsonObject, "upOrder" );
		isEnable		= getJsonIntField( jsonObject, "orderSt" ) == 0;
		// When no date comes back, nowTime keeps its previous value, which is DateTime's default
		// on a fresh object.
		DateTime?		time = getJsonDateTime( jsonObject, "nowTime" );
		if( time.HasValue ){
			nowTime		= time.Value;
		}
		endDate			= convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "endDate" ) );
	}
	
	public void printData()
	{
		Debug.Log( "**** PvnEvResultData ->" );
		
		Debug.Log( "title:" + title + ", getPt: " + pt + ", totalPt: " + totalPt + ", order: " + rank + ", upOrder: "+upRank );
		Debug.Log("nowTime: "+ nowTime.ToString( "yyyy:MM:dd(ddd) HH:mm:ss") + ", endTime: "+ endDate);
		Debug.Log( "**** PvnEvResultData <-" );
	}
	
	//derived from interface IData----------------------------------------------
	public override bool validateData()
	{
		return rank > 0;
	}
}
