/*
 * Holds one user's match result read from JSON: ids, rank, quiz result and quiz time strings,
 * qScore, tScore and a placing. The quiz strings are kept as read, without Unicode conversion.
 * validateData requires a positive id, and printData logs every field.
 */
using UnityEngine;

public class PvnMatchUserResultData : AbstractData
{
	public int	id;
	public int	pvnRank;
	public int	userId;
	public string quizResult;
	public string quizTime;
	public int qScore;
	public int tScore;
	public int order;
	
	public PvnMatchUserResultData()
	{
	}
	
	//derived from Abstract class-----------------------------------------------
	public override void json2Data( JSONObject jsonObject )
	{
		id			= getJsonIntField( jsonObject, "id" );
		pvnRank		= getJsonIntField( jsonObject, "pvnRank" );
		userId		= getJsonIntField( jsonObject, "userId" );
		quizResult	= getJsonStrField( jsonObject, "quizResult" );
		quizTime	= getJsonStrField( jsonObject, "quizTime" );
		qScore		= getJsonIntField( jsonObject, "qScore" );
		tScore		= getJsonIntField( jsonObject, "tScore" );
		// The JSON "rank" key is stored as order, while pvnRank holds a separate value from
		// "pvnRank".
		order		= getJsonIntField( jsonObject, "rank" );
	}

	public void printData()
	{
		Debug.Log( "id: " + id + ", pvnRank: " + pvnRank + ", userId: " + userId + ", quizResult: " + quizResult + ", quizTime: " + quizTime
		          + ", qScore: " + qScore + ", tScore: " +tScore+ ", order: "+order);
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
