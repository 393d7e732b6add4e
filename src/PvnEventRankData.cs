/*
 * Holds one ranking row read from JSON: the position, the user id and name, the event id and
 * points, the level, the rank and its name, and the leader card's image, attribute and rarity.
 * CompareTo orders rows by rankOrder ascending, so sorting a list puts position 1 first.
 * validateData accepts every row, and ToString builds a log line.
 */
using UnityEngine;
using System;

public class PvnEventRankData : AbstractData, IComparable<PvnEventRankData>
{
	public int			rankOrder;
	public int			userId;
	public string		name = string.Empty;
	public int			pvnEventId;
	public int			pvnEventPoint;
	public int			lv;
	public int			pvnRank;

	public string		pvnRankName = string.Empty;
	public string		leaderCardImg = string.Empty;
	public int			leaderCardAttr;
	/// <summary>
	/// Starts at 1, but json2Data overwrites it with whatever the "leaderCardRarity" key reads as.
	/// </summary>
	public int			leaderCardRarity = 1;
	
	public PvnEventRankData()
	{
	}
	
	//derived from Abstract class-----------------------------------------------
	public override void json2Data( JSONObject jsonObject )
	{
		rankOrder		= getJsonIntField( jsonObject, "rankOrder" );
		userId			= getJsonIntField( jsonObject, "userId" );
		name			= convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "name" ) );
		pvnEventId		= getJsonIntField( jsonObject, "pvnEventId" );
		pvnEventPoint	= getJsonIntField( jsonObject, "pvnEventPoint" );
		lv				= getJsonIntField( jsonObject, "lv" );
		pvnRank			= getJsonIntField( jsonObject, "pvnRank" );
		
		pvnRankName		= convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "pvnRankName" ) );
		leaderCardImg	= convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "leaderCardImg" ) );
		leaderCardAttr	= getJsonIntField( jsonObject, "leaderCardAttr" );
		leaderCardRarity = getJsonIntField( jsonObject, "leaderCardRarity" );
	}
	
	//derived from interface IData----------------------------------------------
	public override bool validateData()
	{
		return true;
	}	

	public override string ToString()
	{
		string retStr = " rankOrder:" + rankOrder + " userId:" + userId + " name:" + name + " pvnEventId:" + pvnEventId + " pvnEventPoint:" + pvnEventPoint + " lv:" + lv
						+ " pvnRank:" + pvnRank + " pvnRankName:" + pvnRankName + " leaderCardImg:" + leaderCardImg + " leaderCardAttr" + leaderCardAttr;
		
		return retStr;
	}

	public int CompareTo( PvnEventRankData	other )
	{
		// Ascending by rankOrder, so a row with 3 sorts before one with 10; rows with equal
		// positions compare as equal.
		return rankOrder.CompareTo( other.rankOrder );
	}
}
