/*
 * Places up to four raid members on fixed field slots. Each joined member gets a local ID popped
 * from a stack, and that ID indexes the position and rotation tables both at spawn and in later
 * lookups. Initialize must run before AddUser so the stack holds IDs, and DelUser returns an ID to
 * the stack only once the member's logout callback runs. The other methods find members by unique
 * ID in the member list and forward battle requests to the matching RaidBattleUserCtrl.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
/// <summary>
/// レイドバトル　パーティポジション管理
/// </summary>
public class RaidBattleParty : MonoBehaviour
{
	//=============================================
	// 変数宣言
	//=============================================
	/// <summary>メンバーオブジェクト生成先</summary>
	[SerializeField]
	private GameObject m_memberRoot;
	/// <summary>生成先</summary>
	private GameObject m_fieldObj;
	/// <summary>メンバー最大数</summary>
	private readonly int MemberMax = 4;
	/// <summary>LocalID 割り当て用スタック</summary>
	private Stack<int> m_localIDStack = new Stack<int>();
	/// <summary>参戦メンバーリスト</summary>
	private List<RaidBattleUserCtrl> m_member = new List<RaidBattleUserCtrl>() ;
	/// <summary>メンバー配置場所</summary>
	private readonly Vector3[] PosTable = {
		new Vector3(-1.39f, -0.15f, -9.43f),
		new Vector3(1.33f, -0.15f, -9f),
		new Vector3(-2.97f, 0f, -6.49f),
		new Vector3(2.97f, 0f, -6.87f),
	};
	/// <summary>メンバー回転位置</summary>
	private readonly Vector3[] RotateTable = {
		new Vector3(0f, 180f, 0f),
		new Vector3(0f, 175f, 0f),
		new Vector3(0f, 190f, 0f),
		new Vector3(0f, 172f, 0f),
	} ;

	//===================================================
	// 関数
	//===================================================
	/// <summary>
	/// メンバーポジション取得(固有IDから)
	/// </summary>
	/// <param name="memberID">メンバーの固有ID</param>
	/// <returns>メンバーの配置位置</returns>
	public Vector3 GetMemberPos(long memberID)
	{
		// Linear search by unique ID; the member's local ID, 0 to 3, selects its slot in PosTable.
		foreach (RaidBattleUserCtrl member in m_member)
		{
			if( member.GetMemberID() == memberID )
			{
				int lID = member.GetLocalID();
				return PosTable[lID];
			}
		}
		//見つからなかった場合はゼロ
		return Vector3.zero;
	}
	/// <summary>
	/// メンバーの方向
	/// </summary>
	/// <param name="memberID"></param>
	/// <returns></returns>
	public Vector3 GetMemberRot(long memberID)
	{
		// Returns Euler angles in degrees from RotateTable, not a Quaternion; AddUser converts the
		// same entry with Quaternion.Euler.
		foreach (RaidBattleUserCtrl member in m_member)
		{
			if( member.GetMemberID() == memberID )
			{
				int lID = member.GetLocalID();
				return RotateTable[lID];
			}
		}
		//見つからなかった場合はゼロ
		return Vector3.zero;
	}
	/// <summary>
	/// 初期化処理
	/// </summary>
	/// <param name="field">呼び出し先</param>
	public void Initialize( GameObject field )
	{
		m_fieldObj = field;
		//スタックにローカルIDを格納
		for (int i = 0; i < MemberMax; i++)
		{
			// IDs are pushed 0 to 3, so they pop in reverse: the first member added gets local ID
			// 3 and stands at PosTable[3], (2.97, 0, -6.87).
			m_localIDStack.Push(i);
		}
	}

	/// <summary>
	/// セットアップ
	/// </summary>
	public void Setup()
	{
	}

	/// <summary>
	/// メンバーの更新(API用)
	/// </summary>
	public bool AddUser( long memberID, long loginTime, int memberNum, Action<RaidDamageInfo> _atkAction, Action _incorrect )
	{
		// 重複チェック
		foreach (RaidBattleUserCtrl member in m_member)
		{
			if( member.GetMemberID() == memberID )
			{
				Debug.Log("Request User is already Playing. ID:" + memberID );
				// A member already present counts as success and changes nothing.
				return true ;
			}
		}
		// 枠空きチェック
		if( m_member.Count >= MemberMax )
		{
			Debug.Log("Member is Full." );
			// A full party is rejected before popping, so a refused add uses up no local ID.
			return false ;
		}
		// ローカルID取得
		int lID = m_localIDStack.Pop();

		//プレハブ読み込み
		RaidBattleUserCtrl rbuc = ((GameObject)Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/RaidMember2"))).GetComponent<RaidBattleUserCtrl>();
		//親を指定
		rbuc.transform.parent = this.transform;
		// Scale is set after parenting, so it is relative to this object.
		rbuc.transform.localScale = new Vector3(1f, 1f, 1f);
		// The same local ID picks both the position and the rotation, which is turned into a
		// Quaternion here.
		rbuc.Initialize( memberID, lID, loginTime, PosTable[lID], memberNum, Quaternion.Euler(RotateTable[lID]), _atkAction, _incorrect );
		m_member.Add(rbuc);

		return true ;
	}

	/// <summary>
	/// メンバーの削除(API用)
	/// </summary>
	/// <param name="memberID">固有ID</param>
	public void DelUser( long memberID )
	{
		foreach (RaidBattleUserCtrl member in m_member)
		{
			if( member.GetMemberID() == memberID )
			{
				// The slot is released only inside the logout callback. Until then the member
				// stays in m_member, still counts toward the four-member limit and still answers
				// lookups.
				member.RequestLogout(() =>
				{
					//ローカルIDを格納
					m_localIDStack.Push(member.GetLocalID());
					m_member.Remove(member);
				});
				// Stops at the first match; the duplicate check in AddUser keeps IDs unique in the
				// list.
				break ;
			}
		}
	}

	/// <summary>
	/// 攻撃開始
	/// </summary>
	/// <param name="memberID">固有メンバーID</param>
	/// <param name="atkData">攻撃データ</param>
	public void SetAttack(long memberID, RaidBattleQueue.CommandDataAttack atkData)
	{
		// Forwards to every member whose ID matches instead of stopping at the first.
		foreach (RaidBattleUserCtrl member in m_member)
		{
			if (member.GetMemberID() == memberID)
			{
				member.RequestAttack(atkData);
			}
		}
	}

	/// <summary>
	/// 死亡
	/// </summary>
	/// <param name="memberID"></param>
	public void SetDie(long memberID)
	{
		foreach (RaidBattleUserCtrl member in m_member)
		{
			if (member.GetMemberID() == memberID)
			{
				member.RequestDie();
			}
		}
	}

	/// <summary>
	/// コンテニュー
	/// </summary>
	/// <param name="memberID"></param>
	/// <returns>対象メンバーあり：true　なし：false</returns>
	public bool SetContinue(long memberID, Action _complete)
	{
		foreach (RaidBattleUserCtrl member in m_member)
		{
			if (member.GetMemberID() == memberID)
			{
				// Unlike the other forwarders, this stops at the first match and reports whether
				// one was found. _complete is only handed to a matching member, so it is never
				// called when none matches.
				member.RequestResurrection(_complete);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// 奥義開始
	/// </summary>
	public void SetCoopStart(long memberID)
	{
		foreach (RaidBattleUserCtrl member in m_member)
		{
			if (member.GetMemberID() == memberID)
			{
			}
		}
	}

	/// <summary>
	/// 奥義終了
	/// </summary>
	public void SetCoopComplete(long memberID)
	{
		foreach (RaidBattleUserCtrl member in m_member)
		{
			if (member.GetMemberID() == memberID)
			{
			}
		}
	}

	/// <summary>
	/// 属性表示の切り替え
	/// </summary>
	/// <param name="memberID">変更対象</param>
	/// <param name="_leaderAttr">変更属性</param>
	public void SetPanelChange(long memberID, int _leaderAttr)
	{
		foreach (RaidBattleUserCtrl member in m_member)
		{
			if (member.GetMemberID() == memberID)
			{
				member.RequestPanelChange(_leaderAttr);
			}
		}
	}

	/// <summary>
	/// エモーション切り替え
	/// </summary>
	/// <param name="memberID">変更対象</param>
	/// <param name="_type">エモーションタイプ</param>
	public void SetShout(long memberID, int _type)
	{
		foreach (RaidBattleUserCtrl member in m_member)
		{
			if (member.GetMemberID() == memberID)
			{
				// The int is cast straight to RaidShoutData.Type.
				member.RequestEmotion((RaidShoutData.Type)_type);
			}
		}
	}

	/// <summary>
	/// メンバー情報取得
	/// </summary>
	/// <returns>メンバー情報のリスト</returns>
	public List<MemberInfo> GetMemberList()
	{
		// Builds a fresh snapshot in list order, so changing the returned list does not affect the
		// party.
		List<MemberInfo> list = new List<MemberInfo>();
		foreach (RaidBattleUserCtrl member in m_member)
		{
			MemberInfo member_info = new MemberInfo();
			member_info.memberID = member.GetMemberID();
			member_info.loginTime = member.GetLoginTime();
			list.Add(member_info);
		}
		return list;
	}
	/// <summary>
	/// メンバー情報
	/// </summary>
	public class MemberInfo
	{
		/// <summary>メンバーID</summary>
		public long memberID;
		/// <summary>ログイン時間</summary>
		public long loginTime;
	}
}
