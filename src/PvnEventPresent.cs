/*
 * Holds a ranked present record read from JSON: the order, whether the present was added, a banner
 * image and the calcDate integer. It is valid only when the order is positive.
 */
using UnityEngine;

public class PvnEventPresent : AbstractData
{
	public int		rank;
	public bool		present;
	public string	bannerImg;
	/// <summary>
	/// Holds the raw integer from "calcDate", stored without any conversion to a date.
	/// </summary>
	public int		date;
	
	public PvnEventPresent()
	{
	}
	
	//derived from Abstract class-----------------------------------------------
	public override void json2Data( JSONObject jsonObject )
	{
		rank		= getJsonIntField( jsonObject, "order" );
		present		= getJsonBoolField( jsonObject, "presentAdded" );
		bannerImg	= convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "bannerImg" ) );
		date		= getJsonIntField( jsonObject, "calcDate" );
	}
	
	public void printData()
	{
		Debug.Log( "**** PvnEventPresent ->" );
		
		Debug.Log( "order: "	+ rank + ", presentAdded: " + present + ", bannerImg: " + bannerImg + ", calcDate: "+ date);
		Debug.Log( "**** PvnEventPresent <-" );
	}
	
	//derived from interface IData----------------------------------------------
	public override bool validateData()
	{
		return rank > 0;
	}
}
