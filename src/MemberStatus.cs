/*
 * Opens another user's profile window. BootStatusWindow stores the parent, user id, icon and close
 * callback, then loadUserData requests the friend detail from NetworkRequestManager with
 * loadUserDataComplete as the reply handler. On success the reply is copied into a FriendData and
 * passed, with the fetched records, to ProfileManager.Open. m_windowClosed is the shared exit,
 * reached when the user accepts an error dialog or when the profile closes.
 */
using UnityEngine;
using System.Collections;


public class MemberStatus {

	private GameObject m_parent;
	private int m_userID;
	private Texture2D m_userIcon;
	private System.Action m_windowClosed;

	public void BootStatusWindow( GameObject parent, int userID, Texture2D userIcon, System.Action _closed ){
		m_parent = parent;
		m_userID = userID;
		m_userIcon = userIcon;
		m_windowClosed = _closed;

		loadUserData ();

	}

	void loadUserData(){
		NetworkRequestManager.GetInstance().requestFriendDetail( m_userID,
			                                                    new NetworkRequestManager.FriendDetailDelegate( loadUserDataComplete )
																);
	}

	void loadUserDataComplete(
		                          int result,
		                          UserData userData,
		                          UserStatusData userStatusData,
		                          ArrayList userQuizRecordDataList,
		                          UserBattleRecordData userBattleRecordData,
		                          int friendFollowingNum,
		                          bool isFollowing,
		                          bool isFollower,
		                          ArrayList pvnRecordDataList,
		                          bool messagePossibility,
		                          bool greetingFlag,
		                          int bestGenreId ) 
	{
		// A negative result is a failure: OK ends through the close callback, any other choice
		// calls loadUserData again, so the request can repeat until it succeeds or the user
		// accepts.
		if (result < 0) {
			DialogManager.GetInstance().InvokeNetworkErrorDialog(2, result, (int _result )=>{
				if (_result == DialogUtility.RESULT.OK)
				{
					m_windowClosed();
				}else{
					loadUserData();
				}
			});
			return;
		}


		{
			Texture2D userTexture = m_userIcon;
			FriendData friendData = new FriendData();
			friendData.userId = userData.id;
			friendData.level = userStatusData.level;
			friendData.name = userData.name;
			friendData.appealComment = userData.appealComment;
			friendData.greetingFlag = greetingFlag;
			friendData.leaderCardImg = userData.leaderCardImg;
			friendData.leaderCardAttr = userData.leaderCardAttr;
			friendData.isFollowing = isFollowing;
			friendData.isFollower = isFollower;
			// The unread count is fixed at 0 for this view.
			friendData.noReadNum = 0;
			friendData.banStatus = userData.status;
			
			GameObject profileWindow = GameObject.Instantiate (Resources.Load("Prefabs/System/Profile")) as GameObject;
			
			// Messaging is offered only when the server allows it and the local FriendMask setting
			// is off.
			EL_Singleton<ProfileManager>.GetInstance().Open(
				friendData,
				userTexture,
				userData,
				userStatusData,
				userQuizRecordDataList,
				userBattleRecordData,
				friendFollowingNum,
				isFollowing,
				isFollower,
				pvnRecordDataList,
				messagePossibility && !PlayersStatus.GetInstance().FriendMask,
				bestGenreId,
				OnCheer,
				OnFollowOn,
				OnFollowOff,
				OnClosed
			);
		}



	}


	/// <summary>
	/// Cheer and follow results are received but have no effect here; only OnClosed acts.
	/// </summary>
	private void OnCheer( int result, int pointTotal ) {
	}

	private void OnFollowOn( int result, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData, ArrayList friendFollowStatusDataList ) {
	}

	private void OnFollowOff( int result, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData ) {
	}

	private void OnClosed() {
		// Unlike the error path, this exit tolerates a null close callback.
		if (m_windowClosed != null) {
			m_windowClosed(); // Window Closed. done!
		}
	}
}
