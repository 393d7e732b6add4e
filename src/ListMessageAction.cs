/*
 * Fetches the messages sent by friends and converts the UserMessage array into FriendMessageData
 * objects for recieveListMessage. The URL carries no paging parameters, and the reply's pageMax is
 * forwarded as the page count.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// メッセージ一覧取得アクション
/// </summary>
public class ListMessageAction : AbstractNetworkAction
{
	/// <summary>
	/// ポストデータ：ページNo
	/// </summary>
	public const string POSTDATA_PAGENO = "pageNo";
	
	/// <summary>
	/// ポストデータ：1ページ当たり表示個数
	/// </summary>
	public const string POSTDATA_NUMPERPAGE = "numPerPage";
	
	/// <summary>
	/// １ページ当たり表示個数
	/// </summary>
	public const int DATA_PER_PAGE = 10;
	
	/// <summary>
	/// Rs はじめ
	/// </summary>
	public void request2Server()
	{
		url = HOST + "/Userboard/getusermessagefromfriend";
		
		openConnection();
	}
	
	
	/// <summary>
	/// Http get message to obj
	/// </summary>
	/// <param name="rawDecryptedData">rawDecryptedData</param>
	protected override void doAction(string rawDecryptedData)
	{
		JSONObject jsonObject = decrypt2JSON (rawDecryptedData);

        int resultStatus = (int)jsonObject.GetField(RESULTDATA).n;
        
        // A negative primary or secondary status ends parsing and reports that code with an empty
        // list and maxPage 0, so the receiver never gets a null list.
        if (resultStatus < 0) 
		{
			NetworkRequestManager.GetInstance().recieveListMessage(resultStatus, new ArrayList(), 0);
			return;
		}
		
        // The secondary status is consulted only once the primary one is non-negative, so a
        // negative primary code takes precedence.
        if (jsonObject.HasField(SECONDARY_RESULTDATA)) {
            int secondaryResultStatus = (int)jsonObject.GetField (SECONDARY_RESULTDATA).n;

            if (secondaryResultStatus < 0) 
			{
				NetworkRequestManager.GetInstance().recieveListMessage(secondaryResultStatus, new ArrayList(), 0);
				return;
			}
		}
        
        ArrayList friendMessageDataList = new ArrayList();
        ArrayList friendMessageList = jsonObject.GetField("UserMessage").list;
		
		for (int i = 0; i < friendMessageList.Count; i++)
        {
            JSONObject data = (JSONObject)friendMessageList[i];
            FriendMessageData friendMessageData = new FriendMessageData();
            friendMessageData.json2Data(data);
            
            friendMessageDataList.Add(friendMessageData);
        }
        
        int maxPage = (int)jsonObject.GetField("pageMax").n;
		
		// Arguments go in status, list, page-count order.
		NetworkRequestManager.GetInstance().recieveListMessage(resultStatus, friendMessageDataList, maxPage);
	}
}
