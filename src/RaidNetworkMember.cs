using System.Collections.Generic;

/// <summary>
/// The other members connected to the raid socket, in the order they logged in.
/// </summary>
public class RaidNetworkMember
{
	public class Info
	{
		public long memberID;	//!< メンバーID
		public long time;		//!< ログイン時間
	}

	private List<Info> m_memberList = new List<Info>();

	public List<Info> MemberList
	{
		get { return m_memberList; }
	}

	/// <summary>
	/// Returns false when the member is already in the list, which is then left as it is.
	/// </summary>
	public bool AddMember( long memberID, long time )
	{
		if( m_memberList.Exists( m => m.memberID == memberID ) )
		{
			return false;
		}
		Info info		= new Info();
		info.memberID	= memberID;
		info.time		= time;
		m_memberList.Add( info );
		return true;
	}

	/// <summary>
	/// Returns true when the member was in the list and has been removed.
	/// </summary>
	public bool DelMember( long memberID )
	{
		return m_memberList.RemoveAll( m => m.memberID == memberID ) > 0;
	}
}
