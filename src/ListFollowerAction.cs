/*
 * Reuses the following-list action for followers. The constructor replaces the friend type and
 * list field name after the base constructor has run. The overrides send results to the follower
 * receiver and mark the follower request status as 2 on error.
 */
using System.Collections;
using UnityEngine;

public class ListFollowerAction : ListFollowingAction
{
	public ListFollowerAction() : base()
	{
		// Set after base() runs, so these values replace the ones the base constructor assigns.
		GET_FRIEND_TYPE = 1;
		FRIEND_LIST = "Follower";
	}
	
	public override void recieveFriendList(int maxPage, ArrayList friendDataList, FriendTotalNumData friendTotalNumData)
	{
		NetworkRequestManager.GetInstance().recieveListFollower(maxPage, friendDataList, friendTotalNumData);
	}
	
	public override void onErrorStatus()
	{
		NetworkRequestManager.requestListFollowerStatus = 2;
	}
}
