/*
 * Hands out up to four local slot IDs (0 to 3) to members who join and takes them back when
 * members leave.
 */
using System.Collections.Generic;
using UnityEngine;

public class RaidMemberData : MonoBehaviour {

	/// <summary>
	/// Sets both the member cap and how many local IDs Initialize pushes.
	/// </summary>
	private readonly int MEMBER_MAX = 4;

	private Stack<int> m_localIDStack = new Stack<int>();

	public class MemberData
	{
		public long memberID;
		public long loginTime;
		public int localID;
	}
	private List<MemberData> m_memberManager = new List<MemberData>();

	public List <MemberData> GetMemberList()
	{
		return m_memberManager;
	}

	/// <summary>
	/// Must run before AddMember, because Pop on an empty stack throws. The IDs are pushed 0 to 3,
	/// so the first member gets 3.
	/// </summary>
	public void Initialize()
	{
		for (int i = 0; i < MEMBER_MAX; i++)
		{
			m_localIDStack.Push(i);
		}
	}

	public bool AddMember(long _id, long _time)
	{
		foreach(MemberData tmp in m_memberManager)
		{
			if (tmp.memberID == _id)
			{
				Debug.Log("Request User is already Playing. ID:" + _id);
				// A member already in the list counts as a success and takes no new slot.
				return true;
			}
		}

		// 制限数以上で入れない
		if (m_memberManager.Count >= MEMBER_MAX)
		{
			Debug.Log("Member is Full.");
			return false;
		}

		MemberData data = new MemberData();
		data.memberID = _id;
		data.loginTime = _time ;
		// Cannot run out of IDs here, because the count check above keeps members at or below the
		// number of pushed IDs.
		data.localID = m_localIDStack.Pop();

		m_memberManager.Add(data);

		return true;
	}

	public void DelMember(long _id)
	{
		foreach (MemberData tmp in m_memberManager)
		{
			if (tmp.memberID == _id)
			{
				// The freed ID goes back on the stack, so the next member to join reuses it first.
				m_localIDStack.Push(tmp.localID);
				m_memberManager.Remove(tmp);
				// Leaving the loop right after Remove avoids continuing a foreach over a list that
				// has just changed, which would throw.
				break;
			}
		}
	}
}
