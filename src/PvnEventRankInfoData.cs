/*
 * Holds summary information about a ranked event read from JSON: the id, the title, two banner
 * images, a rules URL, the calculation type and the entry count. ToString lists the fields for
 * logging, and validateData accepts any content.
 */
using UnityEngine;

public class PvnEventRankInfoData : AbstractData
{
	public int			id;
	public string		title = string.Empty;
	public string		bannerImg = string.Empty;
	public string		rankbannerImg = string.Empty;
	public int			startDate;
	public int			endDate;
	public string		rewardAndRuleUrl = string.Empty;
	/// <summary>
	/// Kept as a raw integer here, whereas PvnEventHistoryData casts its own "calculationType" key
	/// to the EvType enum.
	/// </summary>
	public int			calculationType;
	public int			entryCount;
	
	public PvnEventRankInfoData()
	{
	}

	//derived from Abstract class-----------------------------------------------
	public override void json2Data( JSONObject jsonObject )
	{
		id					= getJsonIntField( jsonObject, "id" );
		title				= convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "title" ) );
		bannerImg			= convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "bannerImg" ) );
		rankbannerImg		= convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "rankbannerImg" ) );
		rewardAndRuleUrl	= convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "rewardAndRuleUrl" ) );
		calculationType		= getJsonIntField( jsonObject, "calculationType" );
		// The count comes from the "entryUsers" key.
		entryCount			= getJsonIntField( jsonObject, "entryUsers" );
	}

	//derived from interface IData----------------------------------------------
	public override bool validateData()
	{
		return true;
	}
	
	public override string ToString()
	{
		string retStr = " id:" + id + " title:" + title + " bannerImg:" + bannerImg + " rankbannerImg" + rankbannerImg + " startDate:" + startDate + " endDate:" + endDate
						+ " rewardAndRuleUrl:" + rewardAndRuleUrl + " calculationType" + calculationType + " entryUsers" + entryCount;
		
		return retStr;
	}
}
