/*
 * Sends the client's raid and evil-defence requests to the server, one request type at a time.
 * Each one hands its results back through a callback. Every Request method sets its own status
 * field to STATUS_PREPARE, stores the caller's callback in a field, builds a new action object
 * with its post data and calls request2Server. It then starts a coroutine that waits on the
 * connection. If that wait fails, the task's completion handler records the status from
 * ExceptionHandler and calls the stored callback with null or empty data. On success the matching
 * Receive method is called with the parsed result; it calls the callback once, clears it and sets
 * the status to STATUS_DONE.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public partial class NetworkRequestManager {
    /// <summary>
    /// Delivers the gacha box book card list to the stored delegate, then clears it so a second
    /// call with the same data cannot reach the same caller again.
    /// </summary>
    public void receiveGachaBoxBookCardList(int result, int count, List<GachaBoxBookCardData> gachaBoxBookCardData) {
        if(gachaBoxBookCardListDelegate != null) {
            gachaBoxBookCardListDelegate(result, count, gachaBoxBookCardData);
            gachaBoxBookCardListDelegate = null;
        }
        // The status becomes STATUS_DONE even when no delegate was stored, so status polling ends
        // either way.
        requestGachaBoxBookCardListStatus = STATUS_DONE;
    }

	// RAID活動に入る
	public void RequestRaidPortal(Action<int, UserStatusData, RaidPortalData> _act)
	{
		// Only one callback per request type is kept: a second call before the first answer
		// replaces OnRaidPortal, and only the newer caller is notified.
		requestRaidPortalStatus = STATUS_PREPARE;
		OnRaidPortal = _act;
		// A new action object is created for each call, replacing the field, so state from an
		// earlier request is not reused.
		m_raidPortalAction = new RaidPortalAction();
		
		// This request carries no post data, so request2Server is called without preparePostData.
		m_raidPortalAction.request2Server();
		Func<Action<WWW>, IEnumerator> _curFunc0 = m_raidPortalAction.WaitForNetworkConnection;
		// The completion handler acts only when the task ended with an error; a successful reply
		// is passed on through ReceiveRaidPortal instead.
		IteratorTasks.Task _committedTask2 = (new IteratorTasks.Task<WWW>(_curFunc0)).OnComplete(delegate (IteratorTasks.Task<WWW> t) {
				if (t.Error != null) {
					// ExceptionHandler turns the error into the status code that the callback
					// receives in place of a server result.
					requestRaidPortalStatus = ExceptionHandler(t.Error);
					if (OnRaidPortal != null) {
						// On failure both data arguments are null, so callbacks must check the
						// result code before reading them.
						OnRaidPortal(requestRaidPortalStatus, null, null);
						OnRaidPortal = null;
					}
				}
			});
		// STATUS_DOING is set before the coroutine is started, so a status written by the error
		// handler while the coroutine runs is not overwritten afterwards.
		requestRaidPortalStatus = STATUS_DOING;
		gameObject.StartCoroutine(_committedTask2);
	}
	/// <summary>
	/// Success path for the portal request: it passes the server's result code and data to the
	/// stored callback, clears the callback and marks the request done.
	/// </summary>
	public void ReceiveRaidPortal(int result, UserStatusData userData, RaidPortalData data)
	{
		if(OnRaidPortal != null){
			OnRaidPortal(result, userData, data);
			// The field is cleared and the status is set to STATUS_DONE only after the callback
			// has returned.
			OnRaidPortal = null;
		}
		requestRaidPortalStatus = STATUS_DONE;
	}

	// RAIDチケットチェック
	public void RequestRaidChecker(Action<int, UserStatusData> _act, int _difficulty, int _deckNo)
	{
		// Sends the difficulty and the chosen deck so the server can check the raid ticket; on
		// success the returned user status is also stored globally in ReceiveRaidChecker.
		requestRaidCheckerStatus = STATUS_PREPARE;
		OnRaidChecker = _act;
		m_raidCheckerAction = new RaidCheckerAction();
		
		ArrayList postDataList = new ArrayList();
		postDataList.Add(new PostData(m_raidCheckerAction.POST_DATA_DIFFICULTY, _difficulty));
		// Callers pass a zero-based deck index and the server gets it one-based, so deck 0 is
		// posted as "deck" = 1.
		postDataList.Add(new PostData("deck", _deckNo + 1));	// _deckNo(開始 0)
		m_raidCheckerAction.preparePostData(postDataList);
		m_raidCheckerAction.request2Server();
		Func<Action<WWW>, IEnumerator> _curFunc0 = m_raidCheckerAction.WaitForNetworkConnection;
		IteratorTasks.Task _committedTask2 = (new IteratorTasks.Task<WWW>(_curFunc0)).OnComplete(delegate (IteratorTasks.Task<WWW> t) {
				if (t.Error != null) {
					requestRaidCheckerStatus = ExceptionHandler(t.Error);
					if (OnRaidChecker != null) {
						// Only the user status argument exists here, and on failure it is null.
						OnRaidChecker(requestRaidCheckerStatus, null);
						OnRaidChecker = null;
					}
				}
			});
		requestRaidCheckerStatus = STATUS_DOING;
		gameObject.StartCoroutine(_committedTask2);
	}
	/// <summary>
	/// Unlike the other raid receivers, this one also updates the player status singleton.
	/// </summary>
	public void ReceiveRaidChecker(int result, UserStatusData data)
	{
		// The singleton is updated before the callback runs, so code in the callback that reads
		// PlayersStatus already sees the new data; the error path in RequestRaidChecker skips this
		// update.
		EL_Singleton<PlayersStatus>.GetInstance().SetUserStatusData(data, true);
		if(OnRaidChecker != null){
			OnRaidChecker(result, data);
			OnRaidChecker = null;
		}
		requestRaidCheckerStatus = STATUS_DONE;
	}

	// RAID　ルーム作成
	public void RequestRaidCreateRoom(Action<int, RaidRoomData> _act, int _difficulty)
	{
		// Creates a raid room for the given difficulty; the room data comes back through
		// ReceiveRaidCreateRoom.
		requestRaidCreateRoomStatus = STATUS_PREPARE;
		OnRaidCreateRoom = _act;
		m_raidCreateRoomAction = new RaidCreateRoomAction();
		
		ArrayList postDataList = new ArrayList();
		postDataList.Add(new PostData(m_raidCreateRoomAction.POST_DATA_DIFFICULTY, _difficulty));
		m_raidCreateRoomAction.preparePostData(postDataList);
		m_raidCreateRoomAction.request2Server();
		Func<Action<WWW>, IEnumerator> _curFunc0 = m_raidCreateRoomAction.WaitForNetworkConnection;
		IteratorTasks.Task _committedTask2 = (new IteratorTasks.Task<WWW>(_curFunc0)).OnComplete(delegate (IteratorTasks.Task<WWW> t) {
				if (t.Error != null) {
					requestRaidCreateRoomStatus = ExceptionHandler(t.Error);
					if (OnRaidCreateRoom != null) {
						// The failure callback gets a typed null room, so callers cannot tell a
						// failed room creation from the data alone, only from the result code.
						OnRaidCreateRoom(requestRaidCreateRoomStatus, (RaidRoomData)null);
						OnRaidCreateRoom = null;
					}
				}
			});
		requestRaidCreateRoomStatus = STATUS_DOING;
		gameObject.StartCoroutine(_committedTask2);
	}
	public void ReceiveRaidCreateRoom(int result, RaidRoomData data)
	{
		if(OnRaidCreateRoom != null){
			OnRaidCreateRoom(result, data);
			OnRaidCreateRoom = null;
		}
		requestRaidCreateRoomStatus = STATUS_DONE;
	}


	// RAIDルーム入室
	public void RequestRaidJoinRoom(Action<int, RaidRoomData> _act, int _roomID, int _dbID)
	{
		// Joins a room named by both a room id and a db id; both values are posted unchanged,
		// without the +1 applied to deck numbers.
		requestRaidJoinRoomStatus = STATUS_PREPARE;
		OnRaidJoinRoom = _act;
		m_raidJoinRoomAction = new RaidJoinRoomAction();
		
		ArrayList postDataList = new ArrayList();
		postDataList.Add(new PostData(m_raidJoinRoomAction.POST_DATA_ROOM_ID, _roomID));
		postDataList.Add(new PostData(m_raidJoinRoomAction.POST_DATA_DB_ID, _dbID));
		m_raidJoinRoomAction.preparePostData(postDataList);
		m_raidJoinRoomAction.request2Server();
		Func<Action<WWW>, IEnumerator> _curFunc0 = m_raidJoinRoomAction.WaitForNetworkConnection;
		IteratorTasks.Task _committedTask2 = (new IteratorTasks.Task<WWW>(_curFunc0)).OnComplete(delegate (IteratorTasks.Task<WWW> t) {
				if (t.Error != null) {
					requestRaidJoinRoomStatus = ExceptionHandler(t.Error);
					if (OnRaidJoinRoom != null) {
						OnRaidJoinRoom(requestRaidJoinRoomStatus, (RaidRoomData)null);
						OnRaidJoinRoom = null;
					}
				}
			});
		requestRaidJoinRoomStatus = STATUS_DOING;
		gameObject.StartCoroutine(_committedTask2);
	}
	public void ReceiveRaidJoinRoom(int result, RaidRoomData data)
	{
		// Delivers the joined room data once, then releases the callback.
		if(OnRaidJoinRoom != null){
			OnRaidJoinRoom(result, data);
			OnRaidJoinRoom = null;
		}
		requestRaidJoinRoomStatus = STATUS_DONE;
	}



	// RAIDルーム一覧
	public void RequestRaidGetRoomList(Action<int, RaidRoomListData> _act, int _difficulty)
	{
		// Asks for the room list of one difficulty; the list or null arrives through
		// ReceiveRaidGetRoomList.
		requestRaidRoomListStatus = STATUS_PREPARE;
		OnRaidRoomList = _act;
		m_raidRoomListAction = new RaidRoomListAction();
		
		ArrayList postDataList = new ArrayList();
		postDataList.Add(new PostData(m_raidRoomListAction.POST_DATA_DIFFICULTY, _difficulty));
		m_raidRoomListAction.preparePostData(postDataList);
		m_raidRoomListAction.request2Server();
		Func<Action<WWW>, IEnumerator> _curFunc0 = m_raidRoomListAction.WaitForNetworkConnection;
		IteratorTasks.Task _committedTask2 = (new IteratorTasks.Task<WWW>(_curFunc0)).OnComplete(delegate (IteratorTasks.Task<WWW> t) {
				if (t.Error != null) {
					requestRaidRoomListStatus = ExceptionHandler(t.Error);
					if (OnRaidRoomList != null) {
						OnRaidRoomList(requestRaidRoomListStatus, (RaidRoomListData)null);
						OnRaidRoomList = null;
					}
				}
			});
		requestRaidRoomListStatus = STATUS_DOING;
		gameObject.StartCoroutine(_committedTask2);
	}
	public void ReceiveRaidGetRoomList(int result, RaidRoomListData data)
	{
		if(OnRaidRoomList != null){
			OnRaidRoomList(result, data);
			OnRaidRoomList = null;
		}
		requestRaidRoomListStatus = STATUS_DONE;
	}


	// RAIDルーム詳細
	public void RequestRaidGetRoomInfo(Action<int, RaidRoomInfoData> _act, int _roomID, int _dbID)
	{
		// Fetches one room's details using the same room id and db id pair as RequestRaidJoinRoom.
		requestRaidRoomInfoStatus = STATUS_PREPARE;
		OnRaidRoomInfo = _act;
		m_raidRoomInfoAction = new RaidRoomInfoAction();
		
		ArrayList postDataList = new ArrayList();
		postDataList.Add(new PostData(m_raidRoomInfoAction.POST_DATA_ROOM_ID, _roomID));
		postDataList.Add(new PostData(m_raidRoomInfoAction.POST_DATA_DB_ID, _dbID));
		m_raidRoomInfoAction.preparePostData(postDataList);
		m_raidRoomInfoAction.request2Server();
		Func<Action<WWW>, IEnumerator> _curFunc0 = m_raidRoomInfoAction.WaitForNetworkConnection;
		IteratorTasks.Task _committedTask2 = (new IteratorTasks.Task<WWW>(_curFunc0)).OnComplete(delegate (IteratorTasks.Task<WWW> t) {
				if (t.Error != null) {
					requestRaidRoomInfoStatus = ExceptionHandler(t.Error);
					if (OnRaidRoomInfo != null) {
						OnRaidRoomInfo(requestRaidRoomInfoStatus, (RaidRoomInfoData)null);
						OnRaidRoomInfo = null;
					}
				}
			});
		requestRaidRoomInfoStatus = STATUS_DOING;
		gameObject.StartCoroutine(_committedTask2);
	}
	public void ReceiveRaidGetRoomInfo(int result, RaidRoomInfoData data)
	{
		if(OnRaidRoomInfo != null){
			OnRaidRoomInfo(result, data);
			OnRaidRoomInfo = null;
		}
		requestRaidRoomInfoStatus = STATUS_DONE;
	}


	// RAIDルームロック
	public void RequestRaidLockRoom(Action<int, RaidLockRoomData> _act)
	{
		// Locks the room with no post data, so the action itself must decide which room is meant.
		requestRaidLockRoomStatus = STATUS_PREPARE;
		OnRaidLockRoom = _act;
		m_raidLockRoomAction = new RaidLockRoomAction();
		
		m_raidLockRoomAction.request2Server();
		Func<Action<WWW>, IEnumerator> _curFunc0 = m_raidLockRoomAction.WaitForNetworkConnection;
		IteratorTasks.Task _committedTask2 = (new IteratorTasks.Task<WWW>(_curFunc0)).OnComplete(delegate (IteratorTasks.Task<WWW> t) {
				if (t.Error != null) {
					requestRaidLockRoomStatus = ExceptionHandler(t.Error);
					if (OnRaidLockRoom != null) {
						OnRaidLockRoom(requestRaidLockRoomStatus, (RaidLockRoomData)null);
						OnRaidLockRoom = null;
					}
				}
			});
		requestRaidLockRoomStatus = STATUS_DOING;
		gameObject.StartCoroutine(_committedTask2);
	}
	public void ReceiveRaidLockRoom(int result, RaidLockRoomData data)
	{
		if(OnRaidLockRoom != null){
			OnRaidLockRoom(result, data);
			OnRaidLockRoom = null;
		}
		requestRaidLockRoomStatus = STATUS_DONE;
	}


	// RAIDクエスト受注
	public void RequestRaidStepData(int userId, int deckNo, DelegateRaidStep _delegate, bool retry = false)
	{
		// Orders a raid quest step. Unlike the other requests it takes a retry flag, and it sends
		// a request timestamp and retry counter that carry over between retries.
		requestRaidStepStatus = STATUS_PREPARE;
		OnRaidStep = _delegate;
		if( !retry ){
			// リトライじゃない通常のリクエストならば、TimeStampを保存
			qsdReqTimeStamp = ( ulong )(( DateTime.Now - new DateTime( 1970, 1, 1 )).TotalMilliseconds );
			// A new request restarts the retry counter, so the first attempt always posts "rcnt" =
			// 0.
			qsdRetryCount	= 0;
		}
		else
		{
			// Each retry adds one without a new timestamp: a first call and two retries post rcnt
			// 0, 1 and 2 with one shared tms.
			qsdRetryCount++;
		}

		// Logs the timestamp, retry count and current time of each attempt for tracing.
		Debug.Log("TimeStamp=" + qsdReqTimeStamp.ToString() + "   retry=" + qsdRetryCount.ToString() + "   " + DateTime.Now );

		ArrayList postDataList = new ArrayList();
		// Same zero-based to one-based deck conversion as in RequestRaidChecker.
		postDataList.Add(new PostData("deck", deckNo+1));
		// The timestamp and the retry count are sent as strings made by Convert.ToString, not as
		// numbers.
		postDataList.Add(new PostData("tms",   System.Convert.ToString( qsdReqTimeStamp )));
		postDataList.Add(new PostData("rcnt",  System.Convert.ToString( qsdRetryCount )));
		// The two notification settings are read from PlayersStatus at send time, so a change made
		// before a retry is sent with that retry.
		postDataList.Add(new PostData("notifGrimore", EL_Singleton<PlayersStatus>.GetInstance().GetConfigStatus_NOTIFGRIMORE()));
		postDataList.Add(new PostData("notifRecover", EL_Singleton<PlayersStatus>.GetInstance().GetConfigStatus_NOTIFACTIONFULL()));
		// Here the action is created after the post list is built, but it is still created anew on
		// every call, including retries.
		m_raidStepAction = new RaidStepAction();
		m_raidStepAction.preparePostData(postDataList);
		m_raidStepAction.request2Server();
		Func<Action<WWW>, IEnumerator> _curFunc0 = m_raidStepAction.WaitForNetworkConnection;
		IteratorTasks.Task _committedTask2 = (new IteratorTasks.Task<WWW>(_curFunc0)).OnComplete(delegate (IteratorTasks.Task<WWW> t) {
			if (t.Error != null) {
				requestRaidStepStatus = ExceptionHandler(t.Error);
				if (OnRaidStep != null) {
					// On failure the step data, user status and raid data are null, but the deck
					// and quiz lists are empty ArrayLists, so callbacks can loop over them without
					// a null check.
					OnRaidStep(requestRaidStepStatus, null, new ArrayList(), new ArrayList(), null, null);
					OnRaidStep = null;
				}
			}
		});
		requestRaidStepStatus = STATUS_DOING;
		gameObject.StartCoroutine(_committedTask2);
	}
	/// <summary>
	/// Success path for the quest step; it forwards all six values to the delegate unchanged.
	/// </summary>
	public void receiveRaidStepData(int resultu, QuestStepData questStepData, ArrayList userDeckDataList, ArrayList quizDataList, UserStatusData userStatusData, RaidStepData raidData)
	{
		if(OnRaidStep != null) {
			OnRaidStep(resultu, questStepData, userDeckDataList, quizDataList, userStatusData, raidData);
			OnRaidStep = null;
		}
		requestRaidStepStatus = STATUS_DONE;
	}


	// RAIDルーム解散
	public void RequestRaidCloseRoom(Action<int, RaidCloseRoomData> _act)
	{
		// Disbands the current room; like the lock request it posts nothing.
		requestRaidCloseRoomStatus = STATUS_PREPARE;
		OnRaidCloseRoom = _act;
		m_raidCloseRoomAction = new RaidCloseRoomAction();
		
		m_raidCloseRoomAction.request2Server();
		Func<Action<WWW>, IEnumerator> _curFunc0 = m_raidCloseRoomAction.WaitForNetworkConnection;
		IteratorTasks.Task _committedTask2 = (new IteratorTasks.Task<WWW>(_curFunc0)).OnComplete(delegate (IteratorTasks.Task<WWW> t) {
				if (t.Error != null) {
					requestRaidCloseRoomStatus = ExceptionHandler(t.Error);
					if (OnRaidCloseRoom != null) {
						OnRaidCloseRoom(requestRaidCloseRoomStatus, (RaidCloseRoomData)null);
						OnRaidCloseRoom = null;
					}
				}
			});
		requestRaidCloseRoomStatus = STATUS_DOING;
		gameObject.StartCoroutine(_committedTask2);
	}
	/// <summary>
	/// Receives the disband result and ends the request the same way as the other receivers.
	/// </summary>
	public void receiveRaidCloseRoom(int result, RaidCloseRoomData _data)
	{
		if(OnRaidCloseRoom != null){
			OnRaidCloseRoom(result, _data);
			OnRaidCloseRoom = null;
		}
		requestRaidCloseRoomStatus = STATUS_DONE;
	}



	//==============================================================================
	// イビル討伐戦.
	//==============================================================================
	//*------------------------------------------------------------------------------
	//|			Manager.
	//*--------------------------------------------------------------------------*
	// 通信中かチェック.
	public bool IsConnectEvDefence()
	{
		// Reports true while any of the ten evil-defence request types is in STATUS_DOING; raid
		// request statuses are not included. DisposeDefenceMain can end the main-data entry's part
		// of this early.
		return ( requestDefenceRoomInfoStatus == STATUS_DOING
			 ||  requestDefenceMainDataAutoStatus == STATUS_DOING
			 ||  requestDefenceRankingStatus == STATUS_DOING
			 ||  requestDefenceTotalRankingStatus == STATUS_DOING
			 ||  requestDefenceTeamRankingStatus == STATUS_DOING
			 ||  requestDefenceHistoryStatus == STATUS_DOING
			 ||  requestDefenceMemberDataStatus == STATUS_DOING
			 ||  requestDefenceResultStatus == STATUS_DOING
			 ||  requestDefenceSendDamageStatus == STATUS_DOING
			 ||  requestDefenceRecvDamageStatus == STATUS_DOING);
	}

	//*------------------------------------------------------------------------------
	//|			EvDefenceRoomInfo.
	//*--------------------------------------------------------------------------*
	// リクエスト.
	public void requestDefenceRoomInfo(Action<int,DefenceRoomInfoData> _act)
	{
		// Evil-defence requests follow the same pattern as the raid ones, but keep their callbacks
		// in m_delegate fields.
		requestDefenceRoomInfoStatus = STATUS_PREPARE;
		m_delegateDefenceRoomInfo = _act;
		m_defenceRoomInfoAction = new DefenceRoomInfoAction();
		
		m_defenceRoomInfoAction.request2Server();
		Func<Action<WWW>, IEnumerator> _curFunc0 = m_defenceRoomInfoAction.WaitForNetworkConnection;
		IteratorTasks.Task _committedTask2 = (new IteratorTasks.Task<WWW>(_curFunc0)).OnComplete(delegate (IteratorTasks.Task<WWW> t) {
			if (t.Error != null) {
				requestDefenceRoomInfoStatus = ExceptionHandler(t.Error);
				if (m_delegateDefenceRoomInfo != null) {
					// The room info is null on failure, and the error status is passed as the
					// result.
					m_delegateDefenceRoomInfo(requestDefenceRoomInfoStatus, null);
					m_delegateDefenceRoomInfo = null;
				}
			}
		});
		requestDefenceRoomInfoStatus = STATUS_DOING;
		gameObject.StartCoroutine(_committedTask2);
	}
	// 応答.
	public void ReceiveDefenceRoomInfo(int result, DefenceRoomInfoData data)
	{
		if(m_delegateDefenceRoomInfo != null){
			m_delegateDefenceRoomInfo(result, data);
			m_delegateDefenceRoomInfo = null;
		}
		requestDefenceRoomInfoStatus = STATUS_DONE;
	}

	//*------------------------------------------------------------------------------
	//|			DefenceMainDataAuto.
	//*--------------------------------------------------------------------------*
	// リクエスト.
	public void requestDefenceMainAuto(Action<int,DefenceRoomData,List<DefenceEnemyData>,List<DefenceLogData>> _act)
	{
		// Fetches the main defence data: room data plus enemy and log lists.
		requestDefenceMainDataAutoStatus = STATUS_PREPARE;
		m_delegateDefenceRoomAuto = _act;
		m_defenceMainAutoAction = new DefenceMainDataAutoAction();
		
		m_defenceMainAutoAction.request2Server();
		Func<Action<WWW>, IEnumerator> _curFunc0 = m_defenceMainAutoAction.WaitForNetworkConnection;
		IteratorTasks.Task _committedTask2 = (new IteratorTasks.Task<WWW>(_curFunc0)).OnComplete(delegate (IteratorTasks.Task<WWW> t) {
			if (t.Error != null) {
				requestDefenceMainDataAutoStatus = ExceptionHandler(t.Error);
				if (m_delegateDefenceRoomAuto != null) {
					// On failure the room data is null but both lists are empty, so callers can
					// still iterate them safely.
					m_delegateDefenceRoomAuto(requestDefenceMainDataAutoStatus, null, new List<DefenceEnemyData>(), new List<DefenceLogData>());
					m_delegateDefenceRoomAuto = null;
				}
			}
		});
		requestDefenceMainDataAutoStatus = STATUS_DOING;
		gameObject.StartCoroutine(_committedTask2);
	}
	// 応答.
	public void ReceiveDefenceMainAuto(int result, DefenceRoomData data, List<DefenceEnemyData> enemyList, List<DefenceLogData> logList)
	{
		// The lists from the server are handed over as they are, without being copied or checked.
		if(m_delegateDefenceRoomAuto != null){
			m_delegateDefenceRoomAuto(result, data, enemyList, logList);
			m_delegateDefenceRoomAuto = null;
		}
		requestDefenceMainDataAutoStatus = STATUS_DONE;
	}
	//*------------------------------------------------------------------------*
	//* イビル討伐戦メインページ処理終了
	//*------------------------------------------------------------------------*
	public void DisposeDefenceMain(){
		// 通信中なら通信完了扱いにする
		if( requestDefenceMainDataAutoStatus == STATUS_DOING ){
			// Only the status changes: the stored callback is kept, so a reply that still arrives
			// will call it. IsConnectEvDefence stops counting this request as busy at once.
			requestDefenceMainDataAutoStatus = STATUS_DONE;
		}
	}

	//*------------------------------------------------------------------------------
	//|			DefenceRanking.
	//*--------------------------------------------------------------------------*
	// リクエスト.
	public void requestDefenceRanking(int pageNo, Action<int,DefenceRankingInfoData,List<DefenceRankingData>> _act)
	{
		// Requests one page of the defence ranking; pageNo is zero-based.
		requestDefenceRankingStatus = STATUS_PREPARE;
		m_delegateDefenceRanking = _act;
		m_defenceRankingAction = new DefenceRankingAction();
		
		// The page number is converted to one-based and passed straight to request2Server instead
		// of through post data, so pageNo 0 asks for page 1.
		m_defenceRankingAction.request2Server(pageNo+1);
		Func<Action<WWW>, IEnumerator> _curFunc0 = m_defenceRankingAction.WaitForNetworkConnection;
		IteratorTasks.Task _committedTask2 = (new IteratorTasks.Task<WWW>(_curFunc0)).OnComplete(delegate (IteratorTasks.Task<WWW> t) {
				if (t.Error != null) {
					requestDefenceRankingStatus = ExceptionHandler(t.Error);
					if (m_delegateDefenceRanking != null) {
						// The ranking info is null on failure, and the ranking list is an empty
						// list.
						m_delegateDefenceRanking(requestDefenceRankingStatus, null, new List<DefenceRankingData>());
						m_delegateDefenceRanking = null;
					}
				}
			});
		requestDefenceRankingStatus = STATUS_DOING;
		gameObject.StartCoroutine(_committedTask2);
	}
	// 応答.
	public void ReceiveDefenceRanking(int result, DefenceRankingInfoData info, List<DefenceRankingData> dataList)
	{
		if(m_delegateDefenceRanking != null){
			m_delegateDefenceRanking(result, info, dataList);
			m_delegateDefenceRanking = null;
		}
		requestDefenceRankingStatus = STATUS_DONE;
	}

	//*------------------------------------------------------------------------------
	//|			DefenceTotalRanking.
	//*--------------------------------------------------------------------------*
	// リクエスト.
	public void requestDefenceTotalRanking(int pageNo, Action<int,DefenceRankingInfoData,List<DefenceRankingData>> _act)
	{
		// The total ranking uses the same paging and error shape as requestDefenceRanking, with
		// its own status and callback fields, so both can be pending at once.
		requestDefenceTotalRankingStatus = STATUS_PREPARE;
		m_delegateDefenceTotalRanking = _act;
		m_defenceTotalRankingAction = new DefenceTotalRankingAction();
		
		// Same zero-based to one-based page conversion as the ranking request.
		m_defenceTotalRankingAction.request2Server(pageNo+1);
		Func<Action<WWW>, IEnumerator> _curFunc0 = m_defenceTotalRankingAction.WaitForNetworkConnection;
		IteratorTasks.Task _committedTask2 = (new IteratorTasks.Task<WWW>(_curFunc0)).OnComplete(delegate (IteratorTasks.Task<WWW> t) {
				if (t.Error != null) {
					requestDefenceTotalRankingStatus = ExceptionHandler(t.Error);
					if (m_delegateDefenceTotalRanking != null) {
						m_delegateDefenceTotalRanking(requestDefenceTotalRankingStatus, null, new List<DefenceRankingData>());
						m_delegateDefenceTotalRanking = null;
					}
				}
			});
		requestDefenceTotalRankingStatus = STATUS_DOING;
		gameObject.StartCoroutine(_committedTask2);
	}
	// 応答.
	public void ReceiveDefenceTotalRanking(int result, DefenceRankingInfoData info, List<DefenceRankingData> dataList)
	{
		if(m_delegateDefenceTotalRanking != null){
			m_delegateDefenceTotalRanking(result, info, dataList);
			m_delegateDefenceTotalRanking = null;
		}
		requestDefenceTotalRankingStatus = STATUS_DONE;
	}

	//*------------------------------------------------------------------------------
	//|			DefenceTeamRanking.
	//*--------------------------------------------------------------------------*
	// リクエスト.
	public void requestDefenceTeamRanking(Action<int,DefenceRankingInfoData,List<DefenceRankingTeamData>> _act)
	{
		// The team ranking takes no page number and returns team entries rather than player
		// entries.
		requestDefenceTeamRankingStatus = STATUS_PREPARE;
		m_delegateDefenceTeamRanking = _act;
		m_defenceTeamRankingAction = new DefenceTeamRankingAction();
		
		m_defenceTeamRankingAction.request2Server();
		Func<Action<WWW>, IEnumerator> _curFunc0 = m_defenceTeamRankingAction.WaitForNetworkConnection;
		IteratorTasks.Task _committedTask2 = (new IteratorTasks.Task<WWW>(_curFunc0)).OnComplete(delegate (IteratorTasks.Task<WWW> t) {
				if (t.Error != null) {
					requestDefenceTeamRankingStatus = ExceptionHandler(t.Error);
					if (m_delegateDefenceTeamRanking != null) {
						m_delegateDefenceTeamRanking(requestDefenceTeamRankingStatus, null, new List<DefenceRankingTeamData>());
						m_delegateDefenceTeamRanking = null;
					}
				}
			});
		requestDefenceTeamRankingStatus = STATUS_DOING;
		gameObject.StartCoroutine(_committedTask2);
	}
	// 応答.
	public void ReceiveDefenceTeamRanking(int result, DefenceRankingInfoData info, List<DefenceRankingTeamData> dataList)
	{
		if(m_delegateDefenceTeamRanking != null){
			m_delegateDefenceTeamRanking(result, info, dataList);
			m_delegateDefenceTeamRanking = null;
		}
		requestDefenceTeamRankingStatus = STATUS_DONE;
	}

	//*------------------------------------------------------------------------------
	//|			DefenceHistory.
	//*--------------------------------------------------------------------------*
	// リクエスト.
	public void requestDefenceHistory(Action<int,DefenceHistoryInfoData,List<DefenceHistoryData>> _act)
	{
		// Fetches the defence history; on failure it gives a null info object and an empty history
		// list.
		requestDefenceHistoryStatus = STATUS_PREPARE;
		m_delegateDefenceHistory = _act;
		m_defenceHistoryAction = new DefenceHistoryAction();
		
		m_defenceHistoryAction.request2Server();
		Func<Action<WWW>, IEnumerator> _curFunc0 = m_defenceHistoryAction.WaitForNetworkConnection;
		IteratorTasks.Task _committedTask2 = (new IteratorTasks.Task<WWW>(_curFunc0)).OnComplete(delegate (IteratorTasks.Task<WWW> t) {
				if (t.Error != null) {
					requestDefenceHistoryStatus = ExceptionHandler(t.Error);
					if (m_delegateDefenceHistory != null) {
						m_delegateDefenceHistory(requestDefenceHistoryStatus, null, new List<DefenceHistoryData>());
						m_delegateDefenceHistory = null;
					}
				}
			});
		requestDefenceHistoryStatus = STATUS_DOING;
		gameObject.StartCoroutine(_committedTask2);
	}
	// 応答.
	public void ReceiveDefenceHistory(int result, DefenceHistoryInfoData info, List<DefenceHistoryData> dataList)
	{
		if(m_delegateDefenceHistory != null){
			m_delegateDefenceHistory(result, info, dataList);
			m_delegateDefenceHistory = null;
		}
		requestDefenceHistoryStatus = STATUS_DONE;
	}

	//*------------------------------------------------------------------------------
	//|			DefenceMemberData.
	//*--------------------------------------------------------------------------*
	// リクエスト.
	public void requestDefenceMember(Action<int,DefenceMemberInfoData,List<DefenceMemberData>> _act)
	{
		// Fetches member info and the member list, using the same shape as the history request.
		requestDefenceMemberDataStatus = STATUS_PREPARE;
		m_delegateDefenceMember = _act;
		m_defenceMemberAction = new DefenceMemberDataAction();
		
		m_defenceMemberAction.request2Server();
		Func<Action<WWW>, IEnumerator> _curFunc0 = m_defenceMemberAction.WaitForNetworkConnection;
		IteratorTasks.Task _committedTask2 = (new IteratorTasks.Task<WWW>(_curFunc0)).OnComplete(delegate (IteratorTasks.Task<WWW> t) {
				if (t.Error != null) {
					requestDefenceMemberDataStatus = ExceptionHandler(t.Error);
					if (m_delegateDefenceMember != null) {
						m_delegateDefenceMember(requestDefenceMemberDataStatus, null, new List<DefenceMemberData>());
						m_delegateDefenceMember = null;
					}
				}
			});
		requestDefenceMemberDataStatus = STATUS_DOING;
		gameObject.StartCoroutine(_committedTask2);
	}
	// 応答.
	public void ReceiveDefenceMember(int result, DefenceMemberInfoData info, List<DefenceMemberData> memberList)
	{
		if(m_delegateDefenceMember != null){
			m_delegateDefenceMember(result, info, memberList);
			m_delegateDefenceMember = null;
		}
		requestDefenceMemberDataStatus = STATUS_DONE;
	}

	//* クエストステップリザルト Ver.02 *-----------------------------------------*
	public void requestDefenceResult(bool questFinished, ArrayList quizLogDataList, string quizResultListStr, string quizTimeListStr, int helperUserId, ArrayList treasureResultDataList, DelegateLogSend _battleLogSendDelegate)
	{
		// Sends the defence battle result and logs; the rewards come back through
		// ReceiveDefenceResult.
		requestDefenceResultStatus = STATUS_PREPARE;
		m_delegateLogSend = _battleLogSendDelegate;
		
		m_defenceLogSendAction = new DefenceLogSendAction();
		// Setup is called on the new action before preparePostData, and preparePostData takes the
		// result values directly instead of a PostData list.
		m_defenceLogSendAction.Setup();
		m_defenceLogSendAction.preparePostData(questFinished, quizLogDataList, quizResultListStr, quizTimeListStr, helperUserId, treasureResultDataList);
		m_defenceLogSendAction.request2Server();
		Func<Action<WWW>, IEnumerator> _curFunc0 = m_defenceLogSendAction.WaitForNetworkConnection;
		IteratorTasks.Task _committedTask2 = (new IteratorTasks.Task<WWW>(_curFunc0)).OnComplete(delegate (IteratorTasks.Task<WWW> t) {
				if (t.Error != null) {
					requestDefenceResultStatus = ExceptionHandler(t.Error);
					if (m_delegateLogSend != null) {
						// On failure every reward, ad, status and battle-reward argument is null,
						// while the level data list is an empty ArrayList.
						m_delegateLogSend(requestDefenceResultStatus, null, null, null, null, null, null, new ArrayList(), null);
						m_delegateLogSend = null;
					}
				}
			});
		requestDefenceResultStatus = STATUS_DOING;
		gameObject.StartCoroutine(_committedTask2);
	}
	/// <summary>
	/// Passes all reward pieces, the ad data, user status, level list and battle reward to the
	/// stored delegate once, then marks the result request done.
	/// </summary>
	public void ReceiveDefenceResult(int result, RewardData questRewardData, RewardData stageRewardData, RewardData worldRewardData, RewardData treasureRewardData, RewardAdData adData, UserStatusData userStatuasData, ArrayList levelDataList, DefenceBattleRewardData battleRewardData) 
	{
		if(m_delegateLogSend != null){
			m_delegateLogSend(result, questRewardData, stageRewardData, worldRewardData, treasureRewardData, adData, userStatuasData, levelDataList, battleRewardData);
			m_delegateLogSend = null;
		}
		requestDefenceResultStatus = STATUS_DONE;
	}
	//*------------------------------------------------------------------------------
}
