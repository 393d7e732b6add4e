/*
 * Loads another user's profile from the server in two chained requests and then opens the shared
 * profile view with it. OpenFriendData stores the target id and a callback, and LoadFriendData
 * asks for the user's details. The completion handler copies those details into a FriendData and a
 * UserDialogData, and LoadLeaderIcon then fetches the leader card image. Only after the image
 * arrives is the profile prefab instantiated and ProfileManager.Open called, so both stored
 * objects must be filled before that step. The open callback gets true when the user gives up
 * after a network error and false once the profile is shown.
 */
using System;
using System.Collections;
using UnityEngine;

public class DefenceUserDialog {

	// 表示に必要なユーザー情報
	private class UserDialogData {
		public UserData userData;
		public UserStatusData userStatusData;
		public ArrayList userQuizRecordDataList;
		public UserBattleRecordData userBattleRecordData;
		public int friendFollowingNum;
		public bool isFollowing;
		public bool isFollower;
		public ArrayList pvnRecordDataList;
		public bool messagePossibility;
		public int bestGenreId;
	}

	//プレイヤーデータ
	private FriendData m_friendData = new FriendData();
	//情報
	private UserDialogData m_dialogData = new UserDialogData();

	//表示に必要なデータ
	private int m_targetUserId;
	private Texture2D m_leaderIcon;
	/// <summary>
	/// Called with true if loading is abandoned from the error dialog and with false after the
	/// profile opens; it may be null.
	/// </summary>
	private Action<bool> m_openAction;
	
	public DefenceUserDialog () {
		
	}

	/// <summary>
	/// ユーザー情報ダイアログを開く
	/// </summary>
	private void OpenFriendData(int userId, Action<bool> _act) {
		m_targetUserId = userId;
		m_openAction = _act;
		LoadFriendData();
	}
	private void LoadFriendData() {
		NetworkRequestManager.GetInstance().requestFriendDetail(m_targetUserId, LoadFriendDataComplete);
	}
	
	private void LoadFriendDataComplete(int result, UserData userData, UserStatusData userStatusData, ArrayList userQuizRecordDataList, UserBattleRecordData userBattleRecordData, int friendFollowingNum, bool isFollowing, bool isFollower, ArrayList pvnRecordDataList, bool messagePossibility, bool greetingFlag, int bestGenreId) {
		// On a negative result the network error dialog decides what happens next: a dialog result
		// of 0 reports abandonment through m_openAction(true), and any other result sends the
		// whole detail request again.
		if ( result < 0 ) {
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(2, result, delegate(int _result) {
				if (_result == 0) {
					if(m_openAction != null) {
						m_openAction(true);
					}
				} else {
					LoadFriendData();
				}
			});
			
			return;
		}
		
		// データをためる
		m_friendData.userId = userData.id;
		m_friendData.level = userStatusData.level;
		m_friendData.name = userData.name;
		m_friendData.appealComment = userData.appealComment;
		m_friendData.greetingFlag = greetingFlag;
		m_friendData.leaderCardImg = userData.leaderCardImg;
		m_friendData.leaderCardAttr = userData.leaderCardAttr;
		m_friendData.isFollowing = isFollowing;
		m_friendData.isFollower = isFollower;
		// The detail response carries no unread count, so it is set to zero here.
		m_friendData.noReadNum = 0;
		m_friendData.banStatus = userData.status;
		
		m_dialogData.userData = userData;
		m_dialogData.userStatusData = userStatusData;
		m_dialogData.userQuizRecordDataList = userQuizRecordDataList;
		m_dialogData.userBattleRecordData = userBattleRecordData;
		m_dialogData.friendFollowingNum = friendFollowingNum;
		m_dialogData.isFollowing = isFollowing;
		m_dialogData.isFollower = isFollower;
		m_dialogData.pvnRecordDataList = pvnRecordDataList;
		m_dialogData.messagePossibility = messagePossibility;
		m_dialogData.bestGenreId = bestGenreId;
		
		// リーダーカードのアイコンを取得
		LoadLeaderIcon();
	}
	
	private void LoadLeaderIcon() {
		// The path is sent as a one-element array, which is why the completion handler reads
		// texture index 0.
		string[] cardImages = new string[] { m_friendData.leaderCardImg };
		NetworkRequestManager.GetInstance().requestImagesByPath(cardImages, LoadLeaderIconComplete, 0);
	}
	
	private void LoadLeaderIconComplete(int result, Texture2D[] texList) {
		m_leaderIcon = texList[0];
		
		UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Profile"));
		// Messaging is offered only when the server allows it and the local FriendMask flag is
		// off; the other values go through unchanged from the detail response.
		EL_Singleton<ProfileManager>.GetInstance().Open(m_friendData, m_leaderIcon, m_dialogData.userData, m_dialogData.userStatusData, m_dialogData.userQuizRecordDataList, m_dialogData.userBattleRecordData, m_dialogData.friendFollowingNum, m_dialogData.isFollowing, m_dialogData.isFollower, m_dialogData.pvnRecordDataList, (m_dialogData.messagePossibility && !EL_Singleton<PlayersStatus>.GetInstance().FriendMask), m_dialogData.bestGenreId, OnCheer, OnFollowOn, OnFollowOff, OnCloseComplete);
		
		if(m_openAction != null) {
			m_openAction(false);
		}
	}
	
	private void OnCheer(int result, int pointTotal) {
		
	}
	
	private void OnFollowOn(int result, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData, ArrayList friendFollowStatusDataList) {
		
	}
	
	private void OnFollowOff(int result, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData) {
		
	}

	private void OnCloseComplete() {

	}
}
