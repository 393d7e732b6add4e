/*
 * Holds a matched user's data read from JSON: ids, rank, quiz result and quiz time strings, name,
 * level, comment and a leader card. Unlike the other records here, name and comment go through
 * convertJSONUnicode2UTF8 rather than the WithoutEncoding variant, and the quiz strings are stored
 * as read. validateData requires a positive id.
 */
using UnityEngine;

public class PvnMatchUserData : AbstractData
{
	public int			id;
	public int			pvnRank;
	public int			userId;
	public string 		quizResult;
	public string 		quizTime;
	public string		name;
	public int			lv;
	public string		comment;

	public UserCardData	leaderCard;

	public PvnMatchUserData()
	{
	}

	//derived from Abstract class-----------------------------------------------
	public override void json2Data( JSONObject jsonObject )
	{
		id				= getJsonIntField( jsonObject, "id" );
		pvnRank			= getJsonIntField( jsonObject, "pvnRank" );
		userId			= getJsonIntField( jsonObject, "userId" );
		quizResult		= getJsonStrField( jsonObject, "quizResult" );
		quizTime		= getJsonStrField( jsonObject, "quizTime" );

		name			= convertJSONUnicode2UTF8( getJsonStrField( jsonObject, "name" ) );
		lv				= getJsonIntField( jsonObject, "lv" );
		comment			= convertJSONUnicode2UTF8( getJsonStrField( jsonObject, "comment" ) );

		// A new UserCardData is created and filled from "leaderCard" through json2UserCard on
		// every call, so this field is always set by json2Data.
		leaderCard		= new UserCardData();
		leaderCard.json2UserCard( jsonObject.GetField( "leaderCard" ) );
	}

	public void printStageData()
	{
		Debug.Log( "id: " + id + ", pvnRank: " + pvnRank + ", userId: " + userId + ", quizResult: " + quizResult + ", quizTime: " + quizTime
					+ ", name: " + name );
	}

	//derived from interface IData----------------------------------------------
	public override bool validateData()
	{
		if( id > 0 ){
			return true;
		}else{
			return false;
		}
	}
		
}
