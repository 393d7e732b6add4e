/*
 * Fetches the present list and reports the status, total count, page count and the list that
 * JsonManager parses under Present.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// プレゼント一覧取得アクション
/// </summary>
public class PresentListAction : AbstractNetworkAction
{
    /// <summary>
    /// プレゼント一覧リクエスト
    /// </summary>
    public void request2Server()
    {
        url = HOST + "/present/list";
        openConnection();
    }

    /// <summary>
    /// Http get message to obj
    /// </summary>
    /// <param name="rawDecryptedData">rawDecryptedData</param>
    protected override void doAction( string rawDecryptedData )
    {
        JSONObject jsonObject = decrypt2JSON(rawDecryptedData);

        int resultStatus = (int)jsonObject.GetField( RESULTDATA ).n;
		
        if( resultStatus < 0 )
		{
			// Errors send zero counts and a null list.
			NetworkRequestManager.GetInstance().recievePresentDataList(resultStatus, 0, 0, null);
			return;
		}

        ArrayList presentList = JsonManager.parseJson ("Present", jsonObject);

        int maxPage = 0;  
		// pagemax and total are optional and default to 0.
		if( jsonObject.HasField("pagemax") ) {
			maxPage = (int)jsonObject.GetField ("pagemax").n;  
		}          
		
		int total = 0;
		if( jsonObject.HasField("total") ) {
			total = (int)jsonObject.GetField ("total").n;  
		}
		    
        // The receiver order is status, total, maxPage, list, which differs from the order in
        // which the fields are read.
        NetworkRequestManager.GetInstance().recievePresentDataList( resultStatus, total, maxPage, presentList );
    }
}
