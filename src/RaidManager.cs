/*
 * Singleton that owns the raid room's WebSocket and the data shared while in a room: the room
 * data, the member list and the genre selector list. Connect wires socket events to handlers here,
 * sends the member and room identifiers to the socket, and opens the socket. Incoming events
 * refresh the room members, store the server's selector list, start the battle, or fall back to
 * the room list on heartbeat loss. Member lookups and ready flags all operate on the list set by
 * SetMemberDataList, which must be set before they are used.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class RaidManager : EL_Singleton<RaidManager> {

	[SerializeField]
	RaidWebSocket m_webSocket;

	RaidRoomData roomData;
	List<RaidRoomInfoData.RoomMemberData> m_memberDataList;
	List<RaidInitData.Selector> m_genreSelecterList;
	Boolean m_isAllReadyToBattle;

	public List<RaidInitData.Selector> GetGenreSelectList()
	{
		return m_genreSelecterList;
	}

	public void SetGenreSelectList(List<RaidInitData.Selector> _list)
	{
		m_genreSelecterList = _list;
	}

	public RaidWebSocket GetWebSocket()
	{
		return m_webSocket;
	}

	protected override void Initialize()
	{
	}


	public void Init()
	{
		m_webSocket.Initialize();
	}


	public void Connect(RaidRoomData data)
	{
		roomData = data;
		Init();
		

		// These three handlers are assigned with =, so each Connect replaces them; the heartbeat
		// handler is added with += and removed by UnlinkDisconnectEvent.
		m_webSocket.OnLoginStatusChange = OnLoginStatusChange;
		m_webSocket.OnStartBattle = OnStartBattle;
		m_webSocket.OnInitData = OnRecvInitData;
		m_webSocket.HeartbeatDisconnected += OnHeartbeatDisconnect;
		
		m_webSocket.SetMyID(data.memberID);
		m_webSocket.LoginTime = data.loginTime;
		m_webSocket.SetDBID(data.dbID);
		m_webSocket.SetRoomID(data.roomID);
		m_webSocket.Connect(data.hostAddr);
		// Clears the cached all-ready result so readiness is rechecked for the new room.
		m_isAllReadyToBattle = false;


	}

	public void SetMemberDataList(List<RaidRoomInfoData.RoomMemberData> data)
	{
		m_memberDataList = data;
	}

	public List<RaidRoomInfoData.RoomMemberData> GetMemberDataList()
	{
		return m_memberDataList;
	}

	public string GetMemberName(long memberId)
	{
		// This is a linear scan that returns the first matching name, or an empty string if none
		// matches; a null member list throws here.
		foreach (RaidRoomInfoData.RoomMemberData member in m_memberDataList)
		{
			if (member.memberID == memberId)
			{
				return member.name;
			}
		}

		return string.Empty;
	}

	public void SendQuizSelectList()
	{
		List<RaidInitData.Selector> list = new List<RaidInitData.Selector>();
		List<RaidRoomInfoData.RoomMemberData> tmp = new List<RaidRoomInfoData.RoomMemberData>();
		foreach (RaidRoomInfoData.RoomMemberData member in m_memberDataList)
		{
			// Member slots with a zero ID or zero login time are left out of the order.
			if (member.memberID != 0 && member.loginTime != 0)
			{
				tmp.Add(member);
			}
		}

		// Sorts by ascending login time. For example, login times 300, 100, 0 and 200 give the
		// order 100, 200, 300, and the 0 entry was already dropped.
		tmp.Sort(delegate(RaidRoomInfoData.RoomMemberData x, RaidRoomInfoData.RoomMemberData y)
		{
			if (x.loginTime < y.loginTime) return -1;
			else if (x.loginTime > y.loginTime) return 1;
			else return 0;
		});

		foreach(RaidRoomInfoData.RoomMemberData member in tmp)
		{
			RaidInitData.Selector sel = new RaidInitData.Selector();
			sel.memberID = member.memberID;
			list.Add(sel);
		}

		m_webSocket.SendInit(list);
		// The same order that was sent is kept locally as the genre selector list.
		EL_Singleton<RaidManager>.GetInstance().SetGenreSelectList(list);
	}

	public void sendStartBattle()
	{
		Debug.Log("## __SOCK__SEND__ ## sendStartBattle");
		m_webSocket.SendStartBattle();
	}

	/// <summary>
	/// メンバー入室
	/// </summary>
	/// <param name="commonData"></param>
	/// <param name="raidLoginStatusData"></param>
	private void OnLoginStatusChange(RaidWebSocket.CommonData commonData, RaidLoginStatusData raidLoginStatusData)
	{
		Debug.Log("## __SOCK__RECEIVE__ ## OnLoginStatusChange");
		EL_Singleton<RaidRoomManager>.GetInstance().UpdateMember();
	}

	void OnStartBattle(RaidWebSocket.CommonData commonData)
	{
		Debug.Log("## __SOCK__RECEIVE__ ## OnStartBattle");
		// The heartbeat handler is detached before the battle starts, so a later heartbeat loss no
		// longer closes the socket or changes scene through OnHeartbeatDisconnect.
		UnlinkDisconnectEvent();
		EL_Singleton<RaidSceneManager>.GetInstance().startRaidBattle(); 
	}

	void OnHeartbeatDisconnect(object sender, System.Object e)
	{
		Debug.Log("## OnHeartbeatDisconnect ## OnStartBattle");

		RaidSceneManager sceneManager = EL_Singleton<RaidSceneManager>.GetInstance();
		sceneManager.CloseWebSocket();
		// The socket is always closed, but the scene changes to the room list only if the player
		// is still in the room scene.
		if (sceneManager.GetCurrentScene() == RaidSceneManager.SCENE.ROOM) 
		{
			sceneManager.ChangeScene(RaidSceneManager.SCENE.ROOM_LIST, false);
		}
	}

	void OnRecvInitData(RaidWebSocket.CommonData commonData, RaidInitData initData)
	{
		Debug.Log("OnInitData()");
		EL_Singleton<RaidManager>.GetInstance().SetGenreSelectList(initData.genreSelectList);
	}

	public void UnlinkDisconnectEvent()
	{
		m_webSocket.HeartbeatDisconnected -= OnHeartbeatDisconnect;
	}

	public int GetRaidMemberNumber(long id)
	{
		// Counts only non-null members with a nonzero ID. For example, in [A, empty slot, B], B
		// gets 1. Returns -1 if the ID is not found.
		int x = 0;
		foreach (RaidRoomInfoData.RoomMemberData member in m_memberDataList)
		{
			if (member == null || member.memberID == 0)
			{
				continue;
			}

			if (member.memberID == id)
			{
				return x;
			}
			x++;
		}
		return -1;
	}

	public void Close()
	{
		Debug.Log("@@ __SOCK__CLOSE__ @@");
		m_webSocket.Close();
	}

	public void SetReadyToBattleFlag(long memberId)
	{
		for (int i = 0, imax = m_memberDataList.Count; i < imax; i++)
		{
			// Only the first member with this ID is marked.
			if (m_memberDataList[i].memberID == memberId)
			{
				m_memberDataList[i].isReadyToBattle = true;
				break;
			}
		}
	}

	public Boolean isAllReadyToBattle()
	{
		// Once every member has been found ready, the result stays true until Connect clears it.
		if (m_isAllReadyToBattle) { return true; }

		Boolean isAll = true;
		for (int i = 0, imax = m_memberDataList.Count; i < imax; i++)
		{
			// 自分自身は「真」とする
			if (m_memberDataList[i].isMe)
			{
				m_memberDataList[i].isReadyToBattle = true;
				continue;
			}

			// A slot with ID 0 is treated as empty and never blocks readiness.
			if (!m_memberDataList[i].isReadyToBattle && m_memberDataList[i].memberID != 0)
			{
				isAll = false;
				break;
			}
		}

		m_isAllReadyToBattle = isAll;
		return m_isAllReadyToBattle;
	}
}
