/*
 * Fetches one page of an event ranking and hands it to NetworkRequestManager. The caller sets the
 * paging fields and a ranking target, then calls request2Server, which appends them to the URL as
 * a query string. doAction later parses the reply into event info, the user's own rank and a
 * sorted list of rows, passing null for any section the reply lacks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PvnEventRankingAction : AbstractNetworkAction
{
	public enum RankingTarget
	{
		DAILY,
		TOTAL,
		MAX,
	};

	public const string PARAM_START_ORDER = "startOrder=";
	public const string PARAM_PAGE_NUM = "pageNo=";
	public const string PARAM_NUM_PER_PAGE = "numPerPage=";
	public const string PARAM_RANKING_TARGET = "rankType=";

	/// <summary>
	/// Holds the RankingTarget as its int value, which is what goes into rankType: DAILY is 0,
	/// TOTAL 1 and MAX 2.
	/// </summary>
	private int m_rankTarget;

	private int	startOrder = 1;
	public int StartOrder {get{ return startOrder; } set{ startOrder = value; }}
	private int	pageNo = 1;
	public int PageNo {get{ return pageNo; } set{ pageNo = value; }}
	
	private int	numPerPage = 10;
	public int NumPerPage {get{ return numPerPage; } set{ numPerPage = value; }}

	public void setRankTarget(RankingTarget target)
	{
		m_rankTarget = (int)target;
	}

	public RankingTarget getRankTarget()
	{
		return (RankingTarget)m_rankTarget;
	}

	/// <summary>
	/// With the default paging values and TOTAL, the URL ends in
	/// ?startOrder=1&amp;pageNo=1&amp;numPerPage=10&amp;rankType=1. Each value is appended as it
	/// is, so zero or negative paging values are sent unchanged.
	/// </summary>
	public void request2Server()
	{
		url = HOST + "/pvneventranking/getranking";
		
		// param
		string param = "?" + PARAM_START_ORDER + startOrder + "&" + PARAM_PAGE_NUM + pageNo + "&" + PARAM_NUM_PER_PAGE + numPerPage
			+ "&" + PARAM_RANKING_TARGET + m_rankTarget;
		
		url += param;
		openConnection();
	}
	
	protected override void doAction (string rawDecryptedData)
	{
		JSONObject resultJson = decrypt2JSON(rawDecryptedData);
		int resultu = (int)resultJson.GetField(RESULTDATA).n; 
		// if result is negative, finish receiving.
		if (resultu < 0) {
			NetworkRequestManager.GetInstance().receivePvnEventRanking(resultu, true, null, null, null);
			return;
		}

		// A comSt of 0 marks the ranking as complete; a failed result above is always reported as
		// complete.
		bool isComplete = (int)resultJson.GetField("comSt").n == 0;

		PvnEventRankInfoData infoData = new PvnEventRankInfoData();
		if(resultJson.HasField("eventInfo")){
			JSONObject infoJson = resultJson.GetField("eventInfo");
			infoData.json2Data( infoJson );
			Debug.Log( infoData.ToString() );
		}else{
			infoData = null;
		}

		PvnEventRankData ownRankData = new PvnEventRankData();
		if(resultJson.HasField("userRank")){
			JSONObject ownJson = resultJson.GetField("userRank");
			ownRankData.json2Data( ownJson );
			Debug.Log( ownRankData.ToString() );
		}else{
			ownRankData = null;
		}
		
		// Rows are sorted with PvnEventRankData's default comparison, and an absent rankings field
		// yields null rather than an empty list.
		List<PvnEventRankData> rankDatas = new List<PvnEventRankData>();
		string rankTableJson = "rankings";
		if(resultJson.HasField(rankTableJson)){
			JSONObject rankJson = resultJson.GetField(rankTableJson);
			ArrayList rankList = rankJson.list;
			for(int index = 0; index < rankList.Count; ++index){
				JSONObject json = (JSONObject) rankList[index];
				PvnEventRankData rankData = new PvnEventRankData();
				rankData.json2Data( json );
				Debug.Log( rankData.ToString() );
				rankDatas.Add( rankData );
			}
			if(rankDatas.Count > 0){
				rankDatas.Sort();
			}
		}else{
			rankDatas = null;
		}

		NetworkRequestManager.GetInstance().receivePvnEventRanking (resultu, isComplete, infoData, ownRankData, rankDatas);
	}
}
