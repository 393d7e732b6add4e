/*
 * Holds a personal present record read from JSON: the "acp" score, the presentAdded flag and a
 * banner image name.
 */
using UnityEngine;

public class PvnEventPresentPersonalData : AbstractData
{
	public int		score;
	public bool		present;
	public string	bannerImg;
	
	public PvnEventPresentPersonalData()
	{
	}
	
	//derived from Abstract class-----------------------------------------------
	public override void json2Data( JSONObject jsonObject )
	{
		score		= getJsonIntField( jsonObject, "acp" );
		present		= getJsonBoolField( jsonObject, "presentAdded" );
		bannerImg	= convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "bannerImg" ) );
	}
	
	public void printData()
	{
		Debug.Log( "**** PvnEventPresentPersonalData ->" );
		
		Debug.Log( "acp: "	+ score + ", presentAdded: " + present + ", bannerImg: " + bannerImg);
		Debug.Log( "**** PvnEventPresentPersonalData <-" );
	}
	
	//derived from interface IData----------------------------------------------
	public override bool validateData()
	{
		// Unlike the order-based present records, this accepts zero; only a negative score is
		// invalid.
		return score >= 0;
	}
}
