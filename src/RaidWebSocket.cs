/*
 * Carries raid-battle messages between the members of one room over a WebSocket, on top of
 * QuizWebSocketBase. Connect registers this client with a REGISTER packet built from the room ID,
 * DB ID, sender ID and LoginTime, so those setters must run first. Incoming packets enter
 * ReceivedMessage, which drops heartbeats and acks, rejects repeated sequence numbers per sender,
 * and dispatches on the "d" detail code to a Receive method that deserializes a payload and
 * invokes the matching public Action. Send methods stamp a model through PacketInit and send one
 * addressed copy per entry in the member list, which login-status packets keep up to date. Close
 * clears that list and the sequence histories before closing the base socket.
 */
using System;
using System.Collections.Generic;
using Ionic.Zlib;
using UnityEngine;

public class RaidWebSocket : QuizWebSocketBase
{
	/// <summary>
	/// Sender information shared by every received packet; DeserializeCommonData fills it from the
	/// "f" field.
	/// </summary>
	public class CommonData {				// 通信データ共通情報
		public long fromID;					// 送信元ID
	}

	/// <summary>
	/// Copied into the REGISTER model by Connect and into every outgoing packet by PacketInit.
	/// </summary>
	private int							m_dbID;

	/// <summary>
	/// Sequence numbers returned by base.Send for battle-finish and room-close packets, polled by
	/// IsSendRaidFinishComplete; it stays null until SendBattleFinish first runs, which is why
	/// Close checks it.
	/// </summary>
	private List<int>					m_finishRaidBattleSequences;

	/// <summary>
	/// Each callback is invoked by a Receive method after deserialization; when a callback is
	/// unassigned, a warning is logged and the packet's data goes nowhere else.
	/// </summary>
	public Action<CommonData>										OnStartBattle;
	public Action<CommonData, RaidMemberAttackData>					OnAttackDamage;
	public Action<CommonData, RaidEnemyAttackData>					OnEnemyAttack;
	public Action<CommonData, RaidLoginStatusData>					OnLoginStatusChange;
	public Action<CommonData>										OnDied;
	public Action<CommonData, RaidContinueData>						OnContinue;
	public Action<CommonData, RaidQuizStartData>					OnRaidQuizStart;
	public Action<CommonData>										OnRaidQuizReady;
	public Action<CommonData, RaidQuizCompleteData>					OnRaidQuizComplete;
	public Action<CommonData, RaidShoutData>						OnShout;
	public Action<CommonData, RaidMemberQuizData>					OnMemberRaidQuiz;
	public Action<CommonData, RaidEnemySyncData>					OnSyncEnemyData;
	public Action<CommonData, RaidQuizSyncData>						OnSyncRaidQuizData;
	public Action<CommonData>										OnBattleFinish;
	public Action<CommonData>										OnRoomClosed;
	public Action<CommonData, RaidSkillData>						OnSSAction;
	public Action<CommonData, RaidDamagedData>						OnPlayerDamage;
	public Action<CommonData, RaidInitData>							OnInitData;
	public Action<CommonData, RaidGenreSelectData>					OnGenreSelect;
	/// <summary>
	/// Receives two objects deserialized from the same JSON packet: the answer and the attack
	/// damage that came with it.
	/// </summary>
	public Action<CommonData, RaidMemberAnswerData, RaidMemberAttackData>	OnMemberAnswer;
	public Action<CommonData, RaidMemberInfoData>					OnMemberInfo;
	public Action<CommonData, RaidPanelChangeData>					OnPanelChange;

	/// <summary>
	/// Sent as the lt field of the REGISTER packet and shown in DebugDump.
	/// </summary>
	public long LoginTime { get; set; }

	/// <summary>
	/// m_roomId starts at -1, so call this before Connect and before any Send method, because both
	/// read it.
	/// </summary>
	public void SetRoomID( int id )
	{
		m_roomId = id;
	}

	public void SetDBID( int id )
	{
		m_dbID = id;
	}

	public RaidNetworkMember GetMemberList()
	{
		return m_raidNetworkMember;
	}

	public void Initialize()
	{
	}

	public override void Connect( string url )
	{
		if( IsHeartbeatDisconnected )
		{
			return;
		}
		RaidRegisterModel model	= new RaidRegisterModel();
		model.RoomID			= m_roomId;
		model.DBID				= m_dbID;
		model.FromID			= m_fromId;
		model.lt				= LoginTime;
		model.PacketType		= PACKET_TYPE.REGISTER;

		string data				= model.Serialize( null );

		NativeConnect( "ws://" + url, data ); 
	}

	public override void Close()
	{
		// Clearing the histories lets a later session reuse sequence numbers without
		// CheckPacketSequence rejecting them as repeats.
		m_raidNetworkMember.MemberList.Clear();
		m_seqList.Clear();
		m_loginSeqQue.Clear();
		if( m_finishRaidBattleSequences != null )
		{
			m_finishRaidBattleSequences.Clear();
		}
		base.Close();
	}

	/// <summary>
	/// Entry point for every decoded packet; heartbeat and ack packets return early so they never
	/// reach the duplicate check or any callback.
	/// </summary>
	protected override void ReceivedMessage( PACKET_TYPE packetType, int id, JSONObject jsonObj )
	{
		// Hook socket event
		if( packetType == PACKET_TYPE.HEARTBEAT ||
			packetType == PACKET_TYPE.ACK )
		{
			return;
		}
		// A packet without "d" is read as detail code 0.
		PACKET_TYPE_DETAIL packetTypeDetail	= ( PACKET_TYPE_DETAIL )jsonObj.GetInt( "d", 0 );
		// Missing "s" or "f" becomes -1, which turns off the duplicate check below; an "f" that is
		// present but not a decimal number makes Int64.Parse throw.
		int seqNo							= jsonObj.HasField( "s" ) ? jsonObj.GetInt( "s", 0 ) : -1;
		long fromID							= jsonObj.HasField( "f" ) ? Int64.Parse( jsonObj.GetString( "f", string.Empty ) ) : -1;
		// Only packets carrying both a sequence number and a sender, with a detail code below
		// 100000, go through the per-sender window. For example, if sender 5 sends seq 7 and later
		// sends seq 7 again while 7 is still among its last 32 numbers, the second packet is
		// logged and dropped.
		if( seqNo != -1 && fromID != -1 && ( int )packetTypeDetail < 100000 )
		{
			List<int> seqList;
			// Each sender's window list is created on the first packet seen from that sender.
			if( !m_seqList.ContainsKey( fromID ) )
			{
				seqList	= new List<int>();
				m_seqList.Add( fromID, seqList );
			}
			else
			{
				seqList	= m_seqList[ fromID ];
			}
			if( !CheckPacketSequence( seqList, seqNo, PacketSeqListSize ) )
			{
				Debug.Log( "Reject Packet. same seqNo : " + seqNo + ", from : " + fromID + ", PacketType : " + packetTypeDetail );
				// 同シーケンスが存在しているため受信しない
				return;
			}
		}
		Debug.Log( "@@@@@ packetTypeDetail : " + packetTypeDetail );

		switch( packetTypeDetail )
		{
		case PACKET_TYPE_DETAIL.START_BATTLE:
			ReceiveStartBattle( jsonObj );
			break;

		case PACKET_TYPE_DETAIL.ATTACK_DAMAGE:
			ReceiveAttackDamage( jsonObj );
			break;

		case PACKET_TYPE_DETAIL.MEMBER_RAID_QUIZ:
			ReceiveMemberRaidQuiz( jsonObj );
			break;

		case PACKET_TYPE_DETAIL.DIED:
			ReceiveDie( jsonObj );
			break;

		case PACKET_TYPE_DETAIL.CONTINUE:
			ReceiveContinue( jsonObj );
			break;

		case PACKET_TYPE_DETAIL.GROUP_SHOUT:
			ReceiveShout( jsonObj );
			break;

		case PACKET_TYPE_DETAIL.MEMBER_LOGIN_STATUS:
		case PACKET_TYPE_DETAIL.MEMBER_LOGIN_STATUS_LOCAL:
			// Login-status packets also record their sequence number in one queue shared by all
			// senders, separate from the per-sender windows.
			int[] arrLoginSeq	= m_loginSeqQue.ToArray();
			foreach( int seq in arrLoginSeq )
			{
				if( seq == seqNo )
				{
					Debug.Log( "Reject Packet. same seqNo : " + seqNo + ", from : " + fromID + ", PacketType : " + packetTypeDetail );
				}
			}
			m_loginSeqQue.Enqueue( seqNo );
			// Trimming right after Enqueue means the queue holds at most PacketSeqListSize - 1
			// entries, 31 with the current size.
			if( m_loginSeqQue.Count >= PacketSeqListSize )
			{
				m_loginSeqQue.Dequeue();
			}
			// The LOCAL variant marks a reply sent by another client in answer to a login, and
			// ReceiveLoginStatus uses that flag to avoid replying again.
			ReceiveLoginStatus( jsonObj, packetTypeDetail == PACKET_TYPE_DETAIL.MEMBER_LOGIN_STATUS_LOCAL );
			break;

		case PACKET_TYPE_DETAIL.RAID_QUIZ_START:
			ReceiveRaidQuizStart( jsonObj );
			break;

		case PACKET_TYPE_DETAIL.RAID_QUIZ_READY:
			ReceiveRaidQuizReady( jsonObj );
			break;

		case PACKET_TYPE_DETAIL.ANSWER_RAID_QUIZ:
			break;

		case PACKET_TYPE_DETAIL.SPECIAL_SKILL:
			ReceiveSkillAction( jsonObj );
			break;

		case PACKET_TYPE_DETAIL.SYNC_ENEMY:
			ReceiveRaidEnemyInfo( jsonObj );
			break;

		case PACKET_TYPE_DETAIL.SYNC_RAID_GAUGE:
			ReceiveRaidQuizSyncData( jsonObj );
			break;

		case PACKET_TYPE_DETAIL.SYNC_RAID_TOTAL_ANSWER:
			break;

		case PACKET_TYPE_DETAIL.BATTLE_FINISH:
			ReceiveBattleFinish( jsonObj );
			break;

		case PACKET_TYPE_DETAIL.ROOM_CLOSE:
			ReceiveRoomClose( jsonObj );
			break;

		case PACKET_TYPE_DETAIL.PLAYER_DAMAGE:
			ReceivePlayerDamage( jsonObj );
			break;

		case PACKET_TYPE_DETAIL.INIT_DATA:
			ReceiveInitData( jsonObj );
			break;

		case PACKET_TYPE_DETAIL.GENRE_SELECT:
			ReceiveGenreSelect( jsonObj );
			break;

		case PACKET_TYPE_DETAIL.MEMBER_ANSWER:
			ReceiveMemberAnswer( jsonObj );
			break;
			
		case PACKET_TYPE_DETAIL.MEMBER_INFO:
			ReceiveMemberInfo( jsonObj );
			break;

		case PACKET_TYPE_DETAIL.SS_PANEL_CHANGE:
			ReceivePanelChange( jsonObj );
			break;

		// Unlisted detail codes are dropped without any callback.
		default:
			break;
		}
	}

	/// <summary>
	/// Keeps a sliding window of the last size sequence numbers. It returns false on a match
	/// without changing the list; otherwise it appends the number, first evicting the oldest when
	/// the list is full. With size 32, after numbers 1 to 32 arrive, receiving 33 removes 1, so a
	/// later packet numbered 1 is accepted again.
	/// </summary>
	private bool CheckPacketSequence( List<int> _list, int _seqNo, int size )
	{
		foreach( int seq in _list )
		{
			if( seq == _seqNo )
			{
				return false;
			}
		}
		if( _list.Count >= size )
		{
			_list.RemoveAt( 0 );
		}
		_list.Add( _seqNo );
		return true;
	}

	#region < Receive Event Handle >
	/// <summary>
	/// Every Receive handler reads the sender from the same JSON object that its payload is
	/// deserialized from, then forwards both to its callback.
	/// </summary>
	private void ReceiveStartBattle( JSONObject obj )
	{
		CommonData commonData	= DeserializeCommonData( obj );

		if( OnStartBattle != null )
		{
			OnStartBattle( commonData );
		}
		else
		{
			Debug.LogWarning( "OnStartBattle is null!" );
		}
	}

	private void ReceiveAttackDamage( JSONObject jsonObj )
	{
		RaidMemberAttackData data	= new RaidMemberAttackData();
		CommonData commonData		= DeserializeCommonData( jsonObj );
		data.Deserialize( jsonObj );
		if( OnAttackDamage != null )
		{
			OnAttackDamage( commonData, data );
		}
		else
		{
			Debug.LogWarning( "OnAttackDamage is null!" );
		}
	}

	private void ReceiveMemberRaidQuiz( JSONObject jsonObj )
	{
		RaidMemberQuizData data	= new RaidMemberQuizData();
		CommonData commonData	= DeserializeCommonData( jsonObj );
		data.Deserialize( jsonObj );
		if( OnMemberRaidQuiz != null )
		{
			OnMemberRaidQuiz( commonData, data );
		}
		else
		{
			Debug.LogWarning( "OnMemberRaidQuiz is null!" );
		}
	}

	private void ReceiveDie( JSONObject jsonObj )
	{
		CommonData commonData	= DeserializeCommonData( jsonObj );

		if( OnDied != null )
		{
			OnDied( commonData );
		}
		else
		{
			Debug.LogWarning( "OnDied is null!" );
		}
	}

	private void ReceiveContinue( JSONObject jsonObj )
	{
		RaidContinueData data	= new RaidContinueData();
		CommonData commonData	= DeserializeCommonData( jsonObj );
		data.Deserialize( jsonObj );
		if( OnContinue != null )
		{
			OnContinue( commonData, data );
		}
		else
		{
			Debug.LogWarning( "OnContinue is null!" );
		}
	}

	private void ReceiveEnemyAttack( JSONObject jsonObj )
	{
		RaidEnemyAttackData data	= new RaidEnemyAttackData();
		CommonData commonData		= DeserializeCommonData( jsonObj );
		data.Deserialize( jsonObj );
		if( OnEnemyAttack != null )
		{
			OnEnemyAttack( commonData, data );
		}
		else
		{
			Debug.LogWarning( "OnEnemyAttack is null!" );
		}
	}

	private void ReceiveRaidQuizStart( JSONObject jsonObj )
	{
		RaidQuizStartData data	= new RaidQuizStartData();
		CommonData commonData	= DeserializeCommonData( jsonObj );
		data.Deserialize( jsonObj );
		if( OnRaidQuizStart != null )
		{
			OnRaidQuizStart( commonData, data );
		}
		else
		{
			Debug.LogWarning( "OnRaidQuizStart is null!" );
		}
	}

	private void ReceiveRaidQuizReady( JSONObject jsonObj )
	{
		CommonData commonData	= DeserializeCommonData( jsonObj );

		if( OnRaidQuizReady != null )
		{
			OnRaidQuizReady( commonData );
		}
		else
		{
			Debug.LogWarning( "OnRaidQuizReady is null!" );
		}
	}

	private void ReceiveRaidQuizComplete( JSONObject jsonObj )
	{
		RaidQuizCompleteData data	= new RaidQuizCompleteData();
		CommonData commonData		= DeserializeCommonData( jsonObj );
		data.Deserialize( jsonObj );
		if( OnRaidQuizComplete != null )
		{
			OnRaidQuizComplete( commonData, data );
		}
		else
		{
			Debug.LogWarning( "OnRaidQuizComplete is null!" );
		}
	}

	private void ReceiveRaidEnemyInfo( JSONObject obj )
	{
		RaidEnemySyncData info	= new RaidEnemySyncData();
		CommonData commonData	= DeserializeCommonData( obj );
		info.Deserialize( obj );
		if( OnSyncEnemyData != null )
		{
			OnSyncEnemyData( commonData, info );
		}
		else
		{
			Debug.LogWarning( "OnSyncEnemyData is null!" );
		}
	}

	private void ReceiveRaidQuizSyncData( JSONObject obj )
	{
		RaidQuizSyncData info	= new RaidQuizSyncData();
		CommonData commonData	= DeserializeCommonData( obj );
		info.Deserialize( obj );
		if( OnSyncRaidQuizData != null )
		{
			OnSyncRaidQuizData( commonData, info );
		}
		else
		{
			Debug.LogWarning( "OnSyncRaidQuizData is null!" );
		}
	}

	/// <summary>
	/// A login adds the sender to the member list. When AddMember succeeds and the packet came from
	/// a remote announcement, this client replies only to that sender with
	/// MEMBER_LOGIN_STATUS_LOCAL so the newcomer learns about it. Because the reply is LOCAL, the
	/// newcomer handles it with fromClient true and does not answer, which stops an endless
	/// exchange. A logout removes the member and clears its resend queue entries. The callback
	/// fires whether or not the list changed.
	/// </summary>
	private void ReceiveLoginStatus( JSONObject jsonObj, bool fromClient )
	{
		RaidLoginStatusData data	= new RaidLoginStatusData();
		CommonData commonData		= DeserializeCommonData( jsonObj );
		data.Deserialize( jsonObj );
		if( data.IsLogin )
		{
			if( m_raidNetworkMember.AddMember( commonData.fromID, data.loginTime ) )
			{
				if( !fromClient )
				{
					// クライアントから送信したデータはローカルからのデータのため、リモートに対するログインデータは送信しない
					RaidLoginModel model	= new RaidLoginModel();
					PacketInit( model );
					model.PacketDetail	= PACKET_TYPE_DETAIL.MEMBER_LOGIN_STATUS_LOCAL;
					model.ToID.Add( commonData.fromID );
					model.data.IsLogin	= true;
					base.Send<RaidLoginModel>( model, true );
				}
			}
		}
		else
		{
			if( m_raidNetworkMember.DelMember( commonData.fromID ) )
			{
				RemoveResendQueueFromMemberID( commonData.fromID );
			}
		}
		if( OnLoginStatusChange != null )
		{
			OnLoginStatusChange( commonData, data );
		}
		else
		{
			Debug.LogWarning( "OnLoginStatusChange is null!" );
		}
	}

	private void ReceiveShout( JSONObject obj )
	{
		RaidShoutData info			= new RaidShoutData();
		CommonData commonData		= DeserializeCommonData( obj );
		info.Deserialize( obj );
		if( OnShout != null )
		{
			OnShout( commonData, info );
		}
		else
		{
			Debug.LogWarning( "OnShout is null!" );
		}
	}

	private void ReceiveBattleFinish( JSONObject obj )
	{
		CommonData commonData	= DeserializeCommonData( obj );
		if( OnBattleFinish != null )
		{
			OnBattleFinish( commonData );
		}
		else
		{
			Debug.LogWarning( "OnBattleFinish is null!" );
		}
	}

	private void ReceiveRoomClose( JSONObject obj )
	{
		CommonData commonData	= DeserializeCommonData( obj );
		if( OnRoomClosed != null )
		{
			OnRoomClosed( commonData );
		}
		else
		{
			Debug.LogWarning( "OnRoomClosed is null!" );
		}
	}

	private void ReceiveSkillAction( JSONObject obj )
	{
		RaidSkillData info			= new RaidSkillData();
		CommonData commonData		= DeserializeCommonData( obj );
		info.Deserialize( obj );
		if( OnSSAction != null )
		{
			OnSSAction( commonData, info );
		}
		else
		{
			Debug.LogWarning( "OnSSAction is null!" );
		}
	}

	private void ReceivePlayerDamage( JSONObject obj )
	{
		RaidDamagedData info		= new RaidDamagedData();
		CommonData commonData		= DeserializeCommonData( obj );

		info.Deserialize( obj );
		if( OnPlayerDamage != null )
		{
			OnPlayerDamage( commonData, info );
		}
		else
		{
			Debug.LogWarning( "OnPlayerDamage is null!" );
		}
	}

	private void ReceiveInitData( JSONObject obj )
	{
		RaidInitData data			= new RaidInitData();
		CommonData commonData		= DeserializeCommonData( obj );

		data.Deserialize( obj );
		if ( OnInitData != null )
		{
			OnInitData( commonData, data );
		}
		else
		{
			Debug.LogWarning( "OnInitData is null!" );
		}
	}

	private void ReceiveGenreSelect( JSONObject obj )
	{
		RaidGenreSelectData data	= new RaidGenreSelectData();
		CommonData commonData		= DeserializeCommonData( obj );
		
		data.Deserialize( obj );
		if ( OnGenreSelect != null )
		{
			OnGenreSelect( commonData, data );
		}
		else
		{
			Debug.LogWarning( "OnGenreSelect is null!" );
		}
	}

	/// <summary>
	/// The same packet is deserialized twice, once as the answer and once as the attack data that
	/// SendMemberAnswer packs beside it.
	/// </summary>
	private void ReceiveMemberAnswer( JSONObject obj )
	{
		RaidMemberAnswerData data	= new RaidMemberAnswerData();
		RaidMemberAttackData atkData= new RaidMemberAttackData();
		CommonData commonData		= DeserializeCommonData( obj );

		data.Deserialize( obj );
		atkData.Deserialize( obj );
		if ( OnMemberAnswer != null )
		{
			OnMemberAnswer( commonData, data, atkData );
		}
		else
		{
			Debug.LogWarning( "OnMemberAnswer is null!" );
		}
	}

	private void ReceiveMemberInfo( JSONObject obj )
	{
		RaidMemberInfoData data		= new RaidMemberInfoData();
		CommonData commonData		= DeserializeCommonData( obj );

		data.Deserialize( obj );
		if( OnMemberInfo != null )
		{
			OnMemberInfo( commonData, data );
		}
		else
		{
			Debug.LogWarning( "OnMemberInfo is null!" );
		}
	}

	private void ReceivePanelChange( JSONObject obj )
	{
		RaidPanelChangeData data	= new RaidPanelChangeData();
		CommonData commonData		= DeserializeCommonData( obj );

		data.Deserialize( obj );
		if( OnPanelChange != null )
		{
			OnPanelChange( commonData, data );
		}
		else
		{
			Debug.LogWarning( "OnPanelChange is null!" );
		}
	}
	#endregion

	/// <summary>
	/// Unlike ReceivedMessage, this does not check for "f": a packet without it yields the empty
	/// default string, which Int64.Parse rejects with FormatException, so every dispatched packet
	/// must carry a numeric sender.
	/// </summary>
	private CommonData DeserializeCommonData( JSONObject jsonObj )
	{
		CommonData commonData	= new CommonData();
		// 送信元を取得する
		commonData.fromID	= Int64.Parse( jsonObj.GetString( "f", string.Empty ) );

		return commonData;
	}

	#region < Send Event Handle >
	/// <summary>
	/// Every Send method shares this pattern: one model is reused, and ToID is cleared and set to a
	/// single member before each Send, so each member gets its own addressed packet, and an empty
	/// member list sends nothing. The second argument to Send is true everywhere except the two
	/// sync sends.
	/// </summary>
	public void SendStartBattle()
	{
		RaidModelBase model		= new RaidModelBase();
		PacketInit( model );
		model.PacketDetail		= PACKET_TYPE_DETAIL.START_BATTLE;
		foreach( RaidNetworkMember.Info member in m_raidNetworkMember.MemberList )
		{
			model.ToID.Clear();
			model.ToID.Add( member.memberID );
			base.Send<RaidModelBase>( model, true );
		}
	}

	public void SendAttackDamage( List<RaidDamageInfo> damageList )
	{
		// A null or empty damage list is logged and nothing is sent.
		if( damageList == null || damageList.Count <= 0 )
		{
			Debug.Log( "Error damage data send requested..." );
			return;
		}
		RaidAttackModel model	= new RaidAttackModel();
		PacketInit( model );
		model.PacketDetail		= PACKET_TYPE_DETAIL.ATTACK_DAMAGE;
		foreach( RaidDamageInfo damageInfo in damageList )
		{
			model.data.damageList.Add( damageInfo );
		}
		foreach( RaidNetworkMember.Info member in m_raidNetworkMember.MemberList )
		{
			model.ToID.Clear();
			model.ToID.Add( member.memberID );
			base.Send<RaidAttackModel>( model, true );
		}
	}

	public void SendRaidQuizStatus( bool answerStatus )
	{
		RaidMemberQuizModel model	= new RaidMemberQuizModel();
		PacketInit( model );
		model.PacketDetail			= PACKET_TYPE_DETAIL.MEMBER_RAID_QUIZ;
		model.IsAnswer				= answerStatus;
		foreach( RaidNetworkMember.Info member in m_raidNetworkMember.MemberList )
		{
			model.ToID.Clear();
			model.ToID.Add( member.memberID );
			base.Send<RaidMemberQuizModel>( model, true );
		}
	}

	public void SendDied()
	{
		RaidDiedModel model			= new RaidDiedModel();
		PacketInit( model );
		model.PacketDetail			= PACKET_TYPE_DETAIL.DIED;
		foreach( RaidNetworkMember.Info member in m_raidNetworkMember.MemberList )
		{
			model.ToID.Clear();
			model.ToID.Add( member.memberID );
			base.Send<RaidDiedModel>( model, true );
		}
	}

	public void SendContinue( bool isContinue )
	{
		RaidContinueModel model		= new RaidContinueModel();
		PacketInit( model );
		model.PacketDetail			= PACKET_TYPE_DETAIL.CONTINUE;
		model.data.IsContinue		= isContinue;
		foreach( RaidNetworkMember.Info member in m_raidNetworkMember.MemberList )
		{
			model.ToID.Clear();
			model.ToID.Add( member.memberID );
			base.Send<RaidContinueModel>( model, true );
		}
	}

	public void SendRaidQuizAnswer( int no, int collectNum )
	{
		RaidQuizAnswerModel model	= new RaidQuizAnswerModel();
		PacketInit( model );
		model.PacketDetail			= PACKET_TYPE_DETAIL.ANSWER_RAID_QUIZ;
		model.data.no				= no;
		model.data.collectNum		= collectNum;
		foreach( RaidNetworkMember.Info member in m_raidNetworkMember.MemberList )
		{
			model.ToID.Clear();
			model.ToID.Add( member.memberID );
			base.Send<RaidQuizAnswerModel>( model, true );
		}
	}

	public void SendShout( RaidShoutData.Type type )
	{
		RaidShoutModel model		= new RaidShoutModel();
		PacketInit( model );
		model.PacketDetail			= PACKET_TYPE_DETAIL.GROUP_SHOUT;
		model.data.type				= type;
		foreach( RaidNetworkMember.Info member in m_raidNetworkMember.MemberList )
		{
			model.ToID.Clear();
			model.ToID.Add( member.memberID );
			base.Send<RaidShoutModel>( model, true );
		}
	}

	/// <summary>
	/// Replaces the tracking list on each call, so only the latest finish round and any later
	/// room-close sends are checked by IsSendRaidFinishComplete.
	/// </summary>
	public void SendBattleFinish()
	{
		RaidModelBase model			= new RaidModelBase();
		PacketInit( model );
		model.PacketDetail			= PACKET_TYPE_DETAIL.BATTLE_FINISH;
		m_finishRaidBattleSequences	= new List<int>();
		foreach( RaidNetworkMember.Info member in m_raidNetworkMember.MemberList )
		{
			model.ToID.Clear();
			model.ToID.Add( member.memberID );
			m_finishRaidBattleSequences.Add( base.Send<RaidModelBase>( model, true ) );
		}
	}

	/// <summary>
	/// Adds its send sequence numbers to the battle-finish list, so IsSendRaidFinishComplete also
	/// waits for these packets.
	/// </summary>
	public void SendRoomClosed()
	{
		RaidModelBase model			= new RaidModelBase();
		PacketInit( model );
		model.PacketDetail			= PACKET_TYPE_DETAIL.ROOM_CLOSE;
		foreach( RaidNetworkMember.Info member in m_raidNetworkMember.MemberList )
		{
			model.ToID.Clear();
			model.ToID.Add( member.memberID );
			m_finishRaidBattleSequences.Add( base.Send<RaidModelBase>( model, true ) );
		}
	}

	/// <summary>
	/// Only HP and Ailment are copied from the caller's data into the packet.
	/// </summary>
	public void SendSyncEnemyHP( RaidEnemySyncData info )
	{
		RaidSyncEnemyModel model	= new RaidSyncEnemyModel();
		PacketInit( model );
		model.PacketDetail			= PACKET_TYPE_DETAIL.SYNC_ENEMY;
		model.data.HP				= info.HP;
		model.data.Ailment			= info.Ailment;
		foreach( RaidNetworkMember.Info member in m_raidNetworkMember.MemberList )
		{
			model.ToID.Clear();
			model.ToID.Add( member.memberID );
			base.Send<RaidSyncEnemyModel>( model, false );
		}
	}

	public void SendSyncRaidQuizGauge( RaidQuizSyncData data )
	{
		RaidSyncQuizModel model		= new RaidSyncQuizModel();
		PacketInit( model );
		model.PacketDetail			= PACKET_TYPE_DETAIL.SYNC_RAID_GAUGE;
		model.data.gauge			= data.gauge;
		foreach( RaidNetworkMember.Info member in m_raidNetworkMember.MemberList )
		{
			model.ToID.Clear();
			model.ToID.Add( member.memberID );
			base.Send<RaidSyncQuizModel>( model, false );
		}
	}

	/// <summary>
	/// Addresses only the given raid members rather than the whole member list, and puts the same
	/// list in the payload so every recipient sees who takes part.
	/// </summary>
	public void SendRaidQuizStart( int raidQuizID, List<long> raidMember )
	{
		RaidQuizStartModel model	= new RaidQuizStartModel();
		PacketInit( model );
		model.PacketDetail			= PACKET_TYPE_DETAIL.RAID_QUIZ_START;
		model.data.raidQuizID		= raidQuizID;
		model.data.memberList		= raidMember;
		foreach( long memberID in raidMember )
		{
			model.ToID.Clear();
			model.ToID.Add( memberID );
			base.Send<RaidModelBase>( model, true );
		}
	}

	/// <summary>
	/// Like SendRaidQuizStart, the recipients are the passed list, not m_raidNetworkMember.
	/// </summary>
	public void SendRaidQuizReady( List<long> raidMember )
	{
		RaidModelBase model			= new RaidModelBase();
		PacketInit( model );
		model.PacketDetail			= PACKET_TYPE_DETAIL.RAID_QUIZ_READY;
		foreach( long memberID in raidMember )
		{
			model.ToID.Clear();
			model.ToID.Add( memberID );
			base.Send<RaidModelBase>( model, true );
		}
	}

	public void SendSkillAction( RaidSkillData.SkillType _type )
	{
		RaidSkillModel model		= new RaidSkillModel();
		PacketInit( model );
		model.PacketDetail			= PACKET_TYPE_DETAIL.SPECIAL_SKILL;
		model.data.skillType		= _type;
		foreach( RaidNetworkMember.Info member in m_raidNetworkMember.MemberList )
		{
			model.ToID.Clear();
			model.ToID.Add( member.memberID );
			base.Send<RaidSkillModel>( model, true );
		}
	}

	public void SendPlayerDamage( bool isDead )
	{
		RaidDamagedModel model		= new RaidDamagedModel();
		PacketInit( model );
		model.PacketDetail			= PACKET_TYPE_DETAIL.PLAYER_DAMAGE;
		model.data.IsDead			= isDead;
		foreach( RaidNetworkMember.Info member in m_raidNetworkMember.MemberList )
		{
			model.ToID.Clear();
			model.ToID.Add( member.memberID );
			base.Send<RaidDamagedModel>( model, true );
		}
	}

	public void SendInit( List<RaidInitData.Selector> selectList )
	{
		RaidInitModel model			= new RaidInitModel();
		PacketInit( model );
		model.PacketDetail			= PACKET_TYPE_DETAIL.INIT_DATA;
		foreach ( RaidInitData.Selector info in selectList )
		{
			model.data.genreSelectList.Add( info );
		}
		foreach ( RaidNetworkMember.Info member in m_raidNetworkMember.MemberList )
		{
			model.ToID.Clear();
			model.ToID.Add( member.memberID );
			base.Send<RaidInitModel>( model, true );
		}
	}

	public void SendGenreSelect( int no )
	{
		RaidGenreSelectModel model	= new RaidGenreSelectModel();
		PacketInit( model );
		model.PacketDetail			= PACKET_TYPE_DETAIL.GENRE_SELECT;
		model.data.genreNo			= no;
		foreach ( RaidNetworkMember.Info member in m_raidNetworkMember.MemberList )
		{
			model.ToID.Clear();
			model.ToID.Add( member.memberID );
			base.Send<RaidGenreSelectModel>( model, true );
		}
	}

	/// <summary>
	/// A null damage list is allowed and sends the answer with an empty attack list.
	/// </summary>
	public void SendMemberAnswer( int no, List<RaidDamageInfo> damageList )
	{
		RaidMemberAnswerModel model	= new RaidMemberAnswerModel();
		PacketInit( model );
		model.PacketDetail			= PACKET_TYPE_DETAIL.MEMBER_ANSWER;
		model.data.answerNo			= no;
		if( damageList != null )
		{
			foreach( RaidDamageInfo damageInfo in damageList )
			{
				model.atkData.damageList.Add( damageInfo );
			}
		}
		foreach ( RaidNetworkMember.Info member in m_raidNetworkMember.MemberList )
		{
			model.ToID.Clear();
			model.ToID.Add( member.memberID );
			base.Send<RaidMemberAnswerModel>( model, true );
		}
	}

	public void SendMemberInfo()
	{
		RaidMemberInfoModel model	= new RaidMemberInfoModel();
		PacketInit( model );
		model.PacketDetail			= PACKET_TYPE_DETAIL.MEMBER_INFO;
		foreach( RaidNetworkMember.Info member in m_raidNetworkMember.MemberList )
		{
			model.ToID.Clear();
			model.ToID.Add( member.memberID );
			base.Send<RaidMemberInfoModel>( model, true );
		}
	}

	public void SendPanelChange( int _attr1, int _attr2, int _attr3, int _attr4 )
	{
		RaidPanelChangeModel model	= new RaidPanelChangeModel();
		PacketInit( model );
		model.PacketDetail			= PACKET_TYPE_DETAIL.SS_PANEL_CHANGE;
		model.data.attr1			= _attr1;
		model.data.attr2			= _attr2;
		model.data.attr3			= _attr3;
		model.data.attr4			= _attr4;
		foreach( RaidNetworkMember.Info member in m_raidNetworkMember.MemberList )
		{
			model.ToID.Clear();
			model.ToID.Add( member.memberID );
			base.Send<RaidPanelChangeModel>( model, true );
		}
	}

	/// <summary>
	/// Stamps the routing fields that every outgoing packet needs; each Send method calls it before
	/// setting PacketDetail, and every packet built this way goes out as QUIZ_NETWORK with IsHybrid
	/// false.
	/// </summary>
	private void PacketInit( RaidModelBase _model )
	{
		_model.DBID					= m_dbID;
		_model.RoomID				= m_roomId;
		_model.FromID				= m_fromId;
		_model.PacketType			= PACKET_TYPE.QUIZ_NETWORK;
		_model.IsHybrid				= false;
	}


	#endregion

	/// <summary>
	/// Returns true once IsCompleteSend reports every recorded finish or close sequence as
	/// complete, and true at once for an empty list. Call it only after SendBattleFinish has
	/// created the list, because a foreach over null throws.
	/// </summary>
	public bool IsSendRaidFinishComplete()
	{
		foreach( int seq in m_finishRaidBattleSequences )
		{
			if( !IsCompleteSend( seq ) )
			{
				return false;
			}
		}
		return true;
	}

	private DebugCommand	dbgCommand;

	void OnGUI()
	{
	}

	private long				m_logCount;
	private long				m_sendLogCount;
	private int					m_roomId = -1;
	/// <summary>
	/// Window size used for both the per-sender sequence lists and the shared login-status queue.
	/// </summary>
	private readonly int		PacketSeqListSize	= 32;
	private RaidNetworkMember	m_raidNetworkMember	= new RaidNetworkMember();
	/// <summary>
	/// Maps sender ID to that sender's recent sequence numbers, filled lazily by ReceivedMessage
	/// and cleared by Close.
	/// </summary>
	private Dictionary<long, List<int>> m_seqList	= new Dictionary<long, List<int>>();
	private Queue<int>			m_loginSeqQue		= new Queue<int>();
	private Vector2				scrollPos			= Vector2.zero;
	private string				m_logText			= string.Empty;
	private string				m_detailLog			= string.Empty;
	private string				m_loginStatusLog	= string.Empty;
	private string				m_attackLog			= string.Empty;
	private string				m_sendLog			= string.Empty;

	/// <summary>
	/// Draws a 200 by 80 scroll view with buttons that write the simple or detailed receive log to
	/// the console or run DebugDump. It uses Unity's immediate-mode GUILayout, so it must be called
	/// during an OnGUI pass.
	/// </summary>
	private void PrintDebugLog()
	{
		float boxWidth	= 200;
		float boxHeight	= 80;

		GUIStyle style		= new GUIStyle();
		style.fontSize		= 12;

		scrollPos			= GUILayout.BeginScrollView( scrollPos, GUILayout.Width(boxWidth), GUILayout.Height(boxHeight) );
		GUILayout.BeginHorizontal();
		if( GUILayout.Button( "output(Simple)", GUILayout.Width(96), GUILayout.Height(24) ) )
		{
			Debug.Log( m_logText );
		}
		if( GUILayout.Button( "output(Detail)", GUILayout.Width(96), GUILayout.Height(24) ) )
		{
			Debug.Log( m_detailLog );
		}

		GUILayout.Space( 8 );

		if( GUILayout.Button( "Dump", GUILayout.Width(48), GUILayout.Height(24) ) )
		{
			DebugDump();
		}
		GUILayout.EndHorizontal();

		GUILayout.Label( m_logText, style );
		GUILayout.EndScrollView();
	}

	/// <summary>
	/// Appends one numbered line to the simple log and a line with the full JSON to the detailed
	/// log. Login-status and attack packets also go into their own histories for DebugDump.
	/// m_logCount ties each entry across the logs.
	/// </summary>
	private void PutLog( JSONObject obj )
	{
		PACKET_TYPE_DETAIL packetDetail	= ( PACKET_TYPE_DETAIL )obj.GetInt( "d", 0 );
		long fromID						= obj.HasField( "f" ) ? Int64.Parse( obj.GetString( "f", string.Empty ) ) : -1;

		string log		= "wsLog[" + m_logCount + "]={ type: " + packetDetail + ", from: " + fromID;
		m_logText		+= log + " }" + Environment.NewLine;
		m_detailLog		+= log + " json : " + obj + " }" + Environment.NewLine;
		if( packetDetail == PACKET_TYPE_DETAIL.MEMBER_LOGIN_STATUS ||
			packetDetail == PACKET_TYPE_DETAIL.MEMBER_LOGIN_STATUS_LOCAL )
		{
			RaidLoginStatusData data	= new RaidLoginStatusData();
			data.Deserialize( obj );
			if( data.IsLogin )
			{
				m_loginStatusLog	+= "wsLog[" + m_logCount + "] LOGIN  : " + fromID + Environment.NewLine;
			}
			else
			{
				m_loginStatusLog	+= "wsLog[" + m_logCount + "] LOGOUT : " + fromID + Environment.NewLine;
			}
		}
		else if( packetDetail == PACKET_TYPE_DETAIL.ATTACK_DAMAGE )
		{
			string damageInfo						= string.Empty;
			RaidMemberAttackData memberAttackData	= new RaidMemberAttackData();
			memberAttackData.Deserialize( obj );

			foreach( RaidDamageInfo damage in memberAttackData.damageList )
			{
				damageInfo	+= "type : " + damage.type.ToString() + ", attr : " + damage.attr.ToString() + ", damage : " + damage.damage.ToString() + Environment.NewLine;
			}
			m_attackLog			+= "wsLog[" + m_logCount + "] ATTACK : " + fromID + " {" + Environment.NewLine + damageInfo + Environment.NewLine + "}";
		}
		m_logCount++;
	}

	private void PutSendLog( RaidModelBase _model )
	{
		string damageInfo;
		RaidAttackModel mA;
		RaidDamageInfo damage;
		RaidContinueModel mC;
		RaidLoginModel mL;
		RaidSyncEnemyModel mSE;
		RaidSkillModel mSS;
		RaidDamagedModel mD;

		return;
	}

	/// <summary>
	/// Builds a single text block in fixed order (room data, own ID and login time, members
	/// numbered from 1, login history, attack history, send log, detailed receive log) and writes
	/// it with one Debug.Log call.
	/// </summary>
	private void DebugDump()
	{
		string dump		= string.Empty;

		dump			+= "== WebSocket Dump ==" + Environment.NewLine;
		dump			+= "-- ROOM DATA --" + Environment.NewLine;
		dump			+= "roomID : " + m_roomId + Environment.NewLine;
		dump			+= "dbID   : " + m_dbID + Environment.NewLine;
		dump			+= Environment.NewLine + Environment.NewLine;
		dump			+= "-- ownInfo --" + Environment.NewLine;
		dump			+= "ID        : " + GetMyID() + Environment.NewLine;
		dump			+= "LoginTime : " + LoginTime + Environment.NewLine;
		dump			+= Environment.NewLine;
		int count		= 1;
		foreach( RaidNetworkMember.Info member in m_raidNetworkMember.MemberList )
		{
			dump		+= "-- Member[" + count + "] --" + Environment.NewLine;
			dump		+= "ID        : " + member.memberID + Environment.NewLine;
			dump		+= "LoginTime : " + member.time + Environment.NewLine;
			dump		+= Environment.NewLine;
			count++;
		}
		dump		+= "-- Login History --" + Environment.NewLine;
		dump		+= m_loginStatusLog;
		dump		+= Environment.NewLine + Environment.NewLine;
		dump		+= "-- Attack History --" + Environment.NewLine;
		dump		+= m_attackLog;
		dump		+= Environment.NewLine + Environment.NewLine;

		dump		+= "== Send Packet Log ==" + Environment.NewLine;
		dump		+= m_sendLog;
		dump		+= Environment.NewLine + Environment.NewLine;

		dump		+= "== Receive Packet Log ==" + Environment.NewLine;
		dump		+= m_detailLog;
		Debug.Log( dump );
	}
}
