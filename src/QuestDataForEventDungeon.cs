/*
 * Extends QuestData for event dungeons. It takes id4StepGen from "qdi" instead of "qsi", adds a
 * subTitle, and reads requiredRating again after the base parse.
 */
using UnityEngine;


public class QuestDataForEventDungeon : QuestData 
{
	public string	subTitle;

	public QuestDataForEventDungeon(){}
	
	//derived from QuestData class-----------------------------------------------
	public override void json2Data( JSONObject jsonObject )
	{
		base.json2Data( jsonObject );
		
		subTitle			= convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "subTitle" ) );
		requiredRating		= getJsonIntField( jsonObject, "requiredRating" );
	}
	
	public override void setId( JSONObject jsonObject )
	{
		// Called from inside the base json2Data, so it runs before subTitle is read.
		id4StepGen 			= getJsonIntField( jsonObject, "qdi" );
	}

	// from QuestData
	public override void printQuest()
	{
		base.printQuest();
		Debug.Log( "subTitle: " + subTitle + ", requiredRating: " + requiredRating );
	}
}
