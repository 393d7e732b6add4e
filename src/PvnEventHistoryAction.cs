/*
 * Fetches one page of the PvN event history and reports it through receivePvnEventHistory. PageNo
 * and NumPerPage, 1 and 10 by default, must be set before request2Server, which appends them to
 * the query. doAction turns the history array into PvnEventHistoryData objects.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PvnEventHistoryAction : AbstractNetworkAction
{
	public const string PARAM_PAGE_NUM = "pageNo=";
	public const string PARAM_NUM_PER_PAGE = "numPerPage=";
	
	private int pageNo = 1;
	private int numPerPage = 10;
	
	public int PageNo {
		get {
			return pageNo;
		}
		set {
			pageNo = value;
		}
	}
	
	public int NumPerPage {
		get {
			return numPerPage;
		}
		set {
			numPerPage = value;
		}
	}
	
	/// <summary>
    /// Rs Get request URL from Server
    /// </summary>
    public void request2Server()
    {
        url = HOST + "/pvneventranking/gethistory";

        // Example: the defaults give /pvneventranking/gethistory?pageNo=1&numPerPage=10.
        string postData = "?" + PARAM_PAGE_NUM + pageNo + "&" + PARAM_NUM_PER_PAGE + numPerPage;

        url += postData;

        openConnection();
    }
    
    /// <summary>
    /// Http get message to obj
    /// </summary>
    /// <param name="rawDecryptedData">rawDecryptedData</param>
    protected override void doAction( string rawDecryptedData )
    {
		JSONObject jsonObject = decrypt2JSON (rawDecryptedData);

		int resultStatus = (int)jsonObject.GetField (RESULTDATA).n;

		if (resultStatus < 0) 
		{
			// Errors report isUptodate true, 0 records and a null list.
			NetworkRequestManager.GetInstance().receivePvnEventHistory(resultStatus, true, 0, null);
			return;
		}

		// comSt is required on success; only a value of 0 counts as up to date.
		bool isUptodate = (int)jsonObject.GetField ("comSt").n == 0;
		
		int totalRecords = 0;
		// totalRecords is optional and defaults to 0.
		if( jsonObject.HasField("totalRecords") ) {
			totalRecords = (int)jsonObject.GetField ("totalRecords").n;  
		}  
		          		
		List<PvnEventHistoryData> dataList = new List<PvnEventHistoryData> ();
	
		if( jsonObject.HasField("history") )
		{
			JSONObject datas = jsonObject.GetField ("history");
			
            ArrayList fopListDataList = datas.list;

            for (int i = 0; i < fopListDataList.Count; i++)
            {
                JSONObject jsonData = (JSONObject)fopListDataList[i];
							
                PvnEventHistoryData historyData = new PvnEventHistoryData ();
                historyData.json2Data (jsonData);							
							
                dataList.Add (historyData);
            }
            
            // An empty or missing history array is reported as null, not as an empty list, so the
            // receiver must test for null.
            if( dataList.Count <= 0 )
            {
            	dataList = null;
            }
		}
		else
		{
			dataList = null;
		}

		NetworkRequestManager.GetInstance().receivePvnEventHistory(resultStatus, isUptodate, totalRecords, dataList);
    }
}
