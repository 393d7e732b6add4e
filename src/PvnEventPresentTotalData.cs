/*
 * Holds a present record read from JSON with an order, a presentAdded flag and a banner image. It
 * matches PvnEventPresent except that it has no calcDate field.
 */
using UnityEngine;

public class PvnEventPresentTotalData : AbstractData
{
	public int		rank;
	public bool		present;
	public string	bannerImg;
	
	public PvnEventPresentTotalData()
	{
	}
	
	//derived from Abstract class-----------------------------------------------
	public override void json2Data( JSONObject jsonObject )
	{
		rank		= getJsonIntField( jsonObject, "order" );
		present		= getJsonBoolField( jsonObject, "presentAdded" );
		bannerImg	= convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "bannerImg" ) );
	}
	
	public void printData()
	{
		Debug.Log( "**** PvnEventPresentTotalData ->" );
		
		Debug.Log( "order: "	+ rank + ", presentAdded: " + present + ", bannerImg: " + bannerImg);
		Debug.Log( "**** PvnEventPresentTotalData <-" );
	}
	
	//derived from interface IData----------------------------------------------
	public override bool validateData()
	{
		// The order must be positive; zero or below fails validation.
		return rank > 0;
	}
}
