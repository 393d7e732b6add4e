/*
 * Requests one page of the friend list of a given type and turns the reply into FriendData
 * objects. request2Server builds the query from GET_FRIEND_TYPE, pageNo and the fixed page size of
 * 10, and the decrypted reply arrives in doAction. doAction first filters two error cases, a
 * -50000 result and a secondary status of -1. Each of these marks the fetch as failed through
 * onErrorStatus and reports the code through listFriendErrorDelegate. Otherwise doAction parses
 * the page and hands it to recieveFriendList. Both hooks are virtual, so a subclass can send
 * results somewhere other than NetworkRequestManager.
 */
using System;
using UnityEngine;
using System.Collections;

/// <summary>
/// フレンド一覧取得アクション
/// </summary>
public class ListFollowingAction : AbstractNetworkAction
{
    /** フレンド一覧 */
	public string FRIEND_LIST = "Following";
    /** 最大ページ数 */
    public string MAXPAGE = "maxPage";

	/** 取得するフレンド種別 */
	public int GET_FRIEND_TYPE;

	/**
	 * エラー：フレンドがいません
	 */
	public const int RESULT2_ERROR_LIST_NO_FRIENDS = -1;

	/** 1ページに表示するデータ数 */
	public const int DATA_PER_PAGE = 10;
	
	/** リクエストするページ番号 */
	public int pageNo;
	
	/// <summary>
	/// Called with the error code (-50000 or -1) and set to null right after, so it fires at most
	/// once per assignment; the caller must set it again before the next request.
	/// </summary>
	public NetworkRequestManager.ListFriendErrorDelegate listFriendErrorDelegate;
	
	/// <summary>
	/// Rs はじめ
	/// </summary>
	public void request2Server ()
	{
		// Example: GET_FRIEND_TYPE 1 and pageNo 2 give
		// /friend/friendlist?type=1&pageNo=2&numPerPage=10.
		url = HOST + "/friend/friendlist?type=" + GET_FRIEND_TYPE + "&pageNo=" + pageNo + "&numPerPage=" + DATA_PER_PAGE;
		
		openConnection ();
	}
	
	
	/// <summary>
	/// Http get message to obj
	/// </summary>
	/// <param name="rawDecryptedData">
	/// A <see cref="System.String"/>
	/// </param>
	protected override void doAction (string rawDecryptedData)
	{
		JSONObject jsonObject = decrypt2JSON(rawDecryptedData);
        if (jsonObject.HasField(RESULTDATA))
        {
            int postStatus = (int)jsonObject.GetField(RESULTDATA).n;
            // Checked before errorHandling so this code is handled even without a secondary
            // status; here onErrorStatus runs before the delegate, whereas in the no-friends path
            // the delegate runs first.
            if (postStatus == -50000)
            {
                onErrorStatus();
                if (listFriendErrorDelegate != null) {
                    listFriendErrorDelegate (-50000);
                    listFriendErrorDelegate = null;
                }
                return;
            }
        }
		bool isError = errorHandling(jsonObject);
		if(isError == false)
		{
            ArrayList friendDataList = new ArrayList();
            ArrayList friendList = jsonObject.GetField(FRIEND_LIST).list;
            for (int i = 0; i < friendList.Count; i++)
            {
                JSONObject data = (JSONObject)friendList[i];
                FriendData friendData = new FriendData();
                friendData.json2Data(data);
                
                friendDataList.Add(friendData);
            }
            
            int maxPage = (int)jsonObject.GetField(MAXPAGE).n;
            
            FriendTotalNumData friendTotalNumData = null; 
            // FriendTopData is optional; without it the receiver gets null for the totals.
            if (jsonObject.HasField("FriendTopData")) {
           		friendTotalNumData = new FriendTotalNumData();
           		friendTotalNumData.json2Data(jsonObject.GetField("FriendTopData"));
            }
			
			recieveFriendList(maxPage, friendDataList, friendTotalNumData);
		}
		else
		{
			onErrorStatus();
		}
	}

    /// <summary>
    /// フレンド一覧受信実行
    /// </summary>
    public virtual void recieveFriendList(int maxPage, ArrayList friendDataList, FriendTotalNumData friendTotalNumData)
    {
        NetworkRequestManager.GetInstance().recieveListFollowing(maxPage, friendDataList , friendTotalNumData);
    }

    /// <summary>
    /// 通信エラーハンドリング
    /// </summary>
    public virtual void onErrorStatus()
    {
        NetworkRequestManager.requestListFollowingStatus = 2;
    }

	/// <summary>
	/// エラーハンドリング
	/// </summary>
	/// <returns>
	/// A <see cref="System.Boolean"/>
	/// </returns>
	protected bool errorHandling(JSONObject jsonObject)
	{
		// Only a secondary status of -1 counts as an error; any other value, or no secondary
		// status at all, returns false and lets doAction parse the list.
		if ( jsonObject.HasField(SECONDARY_RESULTDATA) ) {
						int postSecondaryStatus = (int)jsonObject.GetField (SECONDARY_RESULTDATA).n;
						
						switch (postSecondaryStatus) {
								//フレンドがいません
				case RESULT2_ERROR_LIST_NO_FRIENDS:					
						if(listFriendErrorDelegate != null) {						
							listFriendErrorDelegate(RESULT2_ERROR_LIST_NO_FRIENDS);
							listFriendErrorDelegate = null;
						}
							return true;
						}
						
		}
		
		return false;
	}

		
}
