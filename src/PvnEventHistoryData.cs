/*
 * Describes one past event read from JSON: its id, name, banner, calculation type, date text, rank
 * and points. Instances sort by pvnEventId through CompareTo, so a sorted list is in id order.
 * validateData needs a non-zero id and a non-empty name, banner and date. ToString joins every
 * field for logging.
 */
using UnityEngine;
using System;

public class PvnEventHistoryData : AbstractData, IComparable<PvnEventHistoryData>
{
	public int			pvnEventId;
	/// <summary>
	/// Starts empty, so validateData and ToString see a string even before json2Data runs.
	/// </summary>
	public string		pvnEventName = string.Empty;
	public string		bannerImg	= string.Empty;

	public EvType		calculationType;
	public string		pvnEventDate = string.Empty;

	public int			rank;
	public int			point;

	public PvnEventHistoryData()
	{

	}

	//derived from Abstract class-----------------------------------------------
	public override void json2Data( JSONObject jsonObject )
	{
		pvnEventId		= getJsonIntField( jsonObject, "pvnEventId" );
		pvnEventName	= convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "pvnEventName" ) );
		bannerImg		= convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "bannerImg" ) );
		// The integer is cast straight to EvType: 0 becomes DAILY, 1 becomes INTERVAL, and any
		// other value is kept as an unnamed enum value.
		calculationType = (EvType)getJsonIntField( jsonObject, "calculationType" );
		pvnEventDate		= convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "pvnEventDate" ) );
		
		rank			= getJsonIntField( jsonObject, "rank" );
		point			= getJsonIntField( jsonObject, "point" );
	}

	//derived from interface IData----------------------------------------------
	public override bool validateData()
	{
		return ( pvnEventId != 0 &&
				 !string.IsNullOrEmpty( pvnEventName ) &&
				 !string.IsNullOrEmpty( bannerImg ) &&
				 !string.IsNullOrEmpty( pvnEventDate ) );
	}

	public override string ToString()
	{
		string retStr = " pvnEventId:" + pvnEventId + " pvnEventName:" + pvnEventName + " bannerImg:" + bannerImg + " calculationType:" + calculationType
						+ " pvnEventDate:" + pvnEventDate + " rank:" + rank + " point:" + point;
		
		return retStr;
	}

	public int CompareTo( PvnEventHistoryData other )
	{
		// Only the ids are compared, so two entries with the same id compare as equal whatever
		// their other fields hold.
		return pvnEventId.CompareTo( other.pvnEventId );
	}

	public enum EvType
	{
		DAILY,
		INTERVAL
	}
}
