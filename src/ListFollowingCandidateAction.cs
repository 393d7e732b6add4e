/*
 * Searches for friend candidates by level, by invite code or by name, and hands a page of
 * FriendData results to the NetworkRequestManager receiver that matches requestType.
 * request2Server picks the endpoint from requestType, and doAction routes the reply with the same
 * three-way choice, so requestType must not change between the two. A negative result, a missing
 * FriendSelectData field and a normal page each lead to one receiver call.
 */
using UnityEngine;
using System.Collections;

public class ListFollowingCandidateAction : AbstractNetworkAction
{
	
	/// <summary>
	/// 1ページに表示するデータ数
	/// </summary>
	public const int DATA_PER_PAGE = 10;
	
	/// <summary>
	/// リクエストのパターン（レベルで一致合致を検索する）
	/// </summary>
	public const int REQUESTTYPE_LEVEL = 0;
	
	/// <summary>
	/// リクエストのパターン（名前で検索する）
	/// </summary>
	public const int REQUESTTYPE_NAME = 1;
	
	/// <summary>
	/// リクエストのパターン（招待コード検索する）
	/// </summary>
	public const int REQUESTTYPE_INVITE_CODE = 2;
	
	/// <summary>
	/// リクエストするページ番号
	/// </summary>
	public int pageNo;
	
	/// <summary>
	/// リクエストするレベルタイプ
	/// </summary>		
	public int lvType;
	
	/// <summary>
	/// リクエストする名前
	/// </summary>
	public string name;
	
	/// <summary>
	/// リクエストタイプ（検索する方法）
	/// </summary>
	public int requestType;
	
	/// <summary>
	/// Rs はじめ
	/// </summary>
	public void request2Server ()
	{
		// Any requestType other than 0 or 2, including REQUESTTYPE_NAME, falls to the name
		// endpoint, which gets no lvType. Example: a level search on page 3 with lvType 2 gives
		// /friend/friendselectlist?pageNo=3&numPerPage=10&lvType=2.
		if( requestType == REQUESTTYPE_LEVEL )
		{
			url = HOST + "/friend/friendselectlist?pageNo=" + pageNo + "&numPerPage=" + DATA_PER_PAGE + "&lvType=" + lvType;
		}
		else if( requestType == REQUESTTYPE_INVITE_CODE )
		{
			url = HOST + "/friend/friendselectlistfrominvitecode?pageNo=" + pageNo + "&numPerPage=" + DATA_PER_PAGE + "&lvType=" + lvType;
		}
		else
		{
			url = HOST + "/friend/friendselectlistfromname?pageNo=" + pageNo + "&numPerPage=" + DATA_PER_PAGE;
		}
		
		openConnection ();
	}
	
	
	/// <summary>
	/// フレンド候補一覧受信処理
	/// </summary>
	/// <param name="rawDecryptedData">rawDecryptedData</param>
	protected override void doAction (string rawDecryptedData)
	{
		JSONObject jsonobject = decrypt2JSON(rawDecryptedData);

        int resultStatus = (int)jsonobject.GetField(RESULTDATA).n;
        
        // Negative results always go to the level receiver, whatever requestType was used.
        if(resultStatus < 0)
        {
            NetworkRequestManager.GetInstance ().recieveFriendCandidateByLevelList ( resultStatus, 0, new ArrayList());
            
            return;
        }

        // A reply without the candidate field is reported as status 1 with maxPage 0 and an empty
        // list, not as an error.
        if( jsonobject.HasField("FriendSelectData") == false )
        {
            if(requestType == REQUESTTYPE_LEVEL)
            {
                NetworkRequestManager.GetInstance().recieveFriendCandidateByLevelList(1, 0, new ArrayList());
            }
            else if(requestType == REQUESTTYPE_INVITE_CODE)
            {
            	NetworkRequestManager.GetInstance().recieveFriendCandidateByInviteCodeList(1, 0, new ArrayList() );
            }
            else
            {
                NetworkRequestManager.GetInstance().recieveFriendCandidateByNameList(1, 0, new ArrayList());
            }
             
            return;
        }

        int maxPage = (int)jsonobject.GetField("pageMax").n;
            
        ArrayList friendDataList = jsonobject.GetField("FriendSelectData").list ;

        ArrayList list = new ArrayList();

        // A FriendSelectData field whose list is null yields an empty list together with the
        // parsed pageMax.
        if( friendDataList != null )
        {
	        for (int i = 0; i < friendDataList.Count; i++)
	        {
	            FriendData friendData = new FriendData();
	            
	            friendData.json2Data ((JSONObject)friendDataList[i]);
	            
	            list.Add( friendData );
	        }
		}
        
        // Same branching as request2Server, so values other than 0 and 2 land in the name
        // receiver.
        if( requestType == REQUESTTYPE_LEVEL )
        {
            NetworkRequestManager.GetInstance().recieveFriendCandidateByLevelList(resultStatus, maxPage, list);
        }
        else if( requestType == REQUESTTYPE_INVITE_CODE )
        {
            NetworkRequestManager.GetInstance ().recieveFriendCandidateByInviteCodeList (resultStatus, maxPage, list);
        }
        else
        {
            NetworkRequestManager.GetInstance().recieveFriendCandidateByNameList(resultStatus, maxPage, list);
        }
    }
	
}
