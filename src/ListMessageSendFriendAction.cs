/*
 * Fetches one page of the users that messages were exchanged with, parsing UserMessageTargetList
 * into FriendData objects for recieveListMessageSendFriend. Paging comes from pageNo and the fixed
 * DATA_PER_PAGE of 10.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// メッセージ送信相手一覧取得アクション
/// </summary>
public class ListMessageSendFriendAction : AbstractNetworkAction
{
	/// <summary>
	/// 1ページに表示するデータ数
	/// </summary>
	public const int DATA_PER_PAGE = 10;
	
	/// <summary>
	/// リクエストするページ番号
	/// </summary>
	public int pageNo;
	
	/// <summary>
	/// Rs はじめ
	/// </summary>
	public void request2Server()
	{
		// Example: pageNo 1 gives /Userboard/getusermessagelist?pageNo=1&numPerPage=10.
		url = HOST + "/Userboard/getusermessagelist" + "?pageNo=" + pageNo + "&numPerPage=" + DATA_PER_PAGE;
		openConnection();
	}
	
	
	/// <summary>
	/// Http get message to obj
	/// </summary>
	/// <param name="rawDecryptedData">rawDecryptedData</param>
	protected override void doAction(string rawDecryptedData)
	{
        JSONObject jsonObject = decrypt2JSON(rawDecryptedData);
        int resultStatus = (int)jsonObject.GetField(RESULTDATA).n;
        // The primary status is checked first, then the optional secondary status; either negative
        // code is forwarded with an empty list and maxPage 0.
        if (resultStatus<0) 
		{
			NetworkRequestManager.GetInstance().recieveListMessageSendFriend(resultStatus, new ArrayList(), 0);
			return;
		}
		
        if (jsonObject.HasField(SECONDARY_RESULTDATA)) {
            int secondaryResultStatus = (int)jsonObject.GetField (SECONDARY_RESULTDATA).n;

            if (secondaryResultStatus<0) 
			{
				NetworkRequestManager.GetInstance().recieveListMessageSendFriend(secondaryResultStatus, new ArrayList(), 0);
				return;
			}
		}
        
        ArrayList friendDataList = new ArrayList();
        // On success the reply must contain UserMessageTargetList and pageMax, since both are read
        // without a HasField check.
        ArrayList friendList = jsonObject.GetField("UserMessageTargetList").list;
		
		for (int i = 0; i < friendList.Count; i++)
        {
            JSONObject data = (JSONObject)friendList[i];
            
            FriendData friendData = new FriendData();
            friendData.json2Data(data);
            
            friendDataList.Add(friendData);
        }
        
        int maxPage = (int)jsonObject.GetField("pageMax").n;
		
		NetworkRequestManager.GetInstance().recieveListMessageSendFriend(resultStatus, friendDataList, maxPage);
	}
}
