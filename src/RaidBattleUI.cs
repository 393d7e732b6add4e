using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Screen-space layer for a shared boss battle. Init must run before the enemy setters do anything,
/// because until then raidEnemyUi is null and those calls are silently ignored.
/// </summary>
public class RaidBattleUI : MonoBehaviour {

	public class PartyInfo
	{
		public string name;
	}
	[SerializeField] private GameObject m_partyRoot = null;
	[SerializeField] private GameObject m_raidGauge = null;
	private List<RaidPartyList> m_partyObjList = new List<RaidPartyList>();

	[SerializeField] private SysFontText m_connectionWarningText = null;
	[SerializeField] private exSpriteFont m_waitMemberText = null;
	[SerializeField] private RaidShoutCtrl m_shoutCtrl = null;

	private bool m_isShowReconnect = false;

	private RaidEmoCtrl	m_raidCom = null;

	private RaidEnemyUI	raidEnemyUi = null;

	/// <summary>
	/// Raids the com ctrl.
	/// </summary>
	/// <returns>The com ctrl.</returns>
	public RaidEmoCtrl GetRaidComCtrl()
	{
		return m_raidCom;
	}

	/// <summary>
	/// Sets the enemy HP gauge.
	/// </summary>
	/// <param name="ratio">Ratio.</param>
	public void SetEnemyHPGauge(float ratio)
	{
		if (raidEnemyUi != null) {
			raidEnemyUi.SetHpGauge (ratio);
		}
	}

	/// <summary>
	/// Sets the enemy stun gauge.
	/// </summary>
	/// <param name="ratio">Ratio.</param>
	public void SetEnemyStunGauge(float ratio)
	{
		if (raidEnemyUi != null) {
			raidEnemyUi.SetStunGauge (ratio);
		}
	}

	/// <summary>
	/// Sets the attack timer.
	/// </summary>
	/// <param name="time">Time.</param>
	public void SetAttackTimer(int time)
	{
		if (raidEnemyUi != null) {
			raidEnemyUi.SetTimer (time);
		}
	}

	public void SetAttr(int attr)
	{
		if (raidEnemyUi != null) {
			raidEnemyUi.SetAttr (attr);
		}
	}
	/// <summary>
	/// Sets the raid gauge.
	/// </summary>
	/// <param name="time">Time.</param>
	public void SetRaidGauge( float time )
	{
		// Negative times are clamped to 0, so an overrun timer shows an empty gauge instead of a
		// reversed one.
		m_raidGauge.renderer.material.SetFloat("_Progress", Mathf.Max(0, time) );
		m_raidGauge.renderer.material.SetFloat("_Vflip", -1f);
	}

	/// <summary>
	/// Party rows are only ever added, never removed. If the list shrinks, rows past its end keep
	/// their old names.
	/// </summary>
	public void UpdatePartyList( List<RaidBattleUI.PartyInfo> partyList )
	{
		for( int i = 0; i < partyList.Count; i++ )
		{
			// A row is created only when this index has none yet, so repeated calls reuse existing
			// rows.
			if( m_partyObjList.Count <= i )
			{
				var obj = ((GameObject)Instantiate( Resources.Load("Prefabs/Battle/RaidBattle/RaidPartyList") )).GetComponent<RaidPartyList>();
				obj.transform.parent = m_partyRoot.transform;
				// Rows stack downward 23 units apart; for example, index 2 sits at y = -46.
				obj.transform.localPosition = new Vector3( 0, -23*i, 0 );
				obj.transform.localScale = Vector3.one;
				m_partyObjList.Add( obj );
			}

			m_partyObjList[i].SetName( partyList[i].name );
		}
	}

	/// <summary>
	/// Moves the party list.
	/// </summary>
	/// <param name="isAppear">If set to <c>true</c> is appear.</param>
	public void MovePartyList( bool isAppear )
	{
		// Finishing the running tween first stops two MoveTo tweens from fighting when the list is
		// toggled quickly.
		iTween.Complete( m_partyRoot );

		Vector3 pos;
		if( isAppear )
		{
			pos = new Vector3( 23, 84, 0 );
		}
		else
		{
			// x = 600 pushes the list off to the side. Only x differs from the shown position, so
			// y stays at 84 both ways.
			pos = new Vector3( 600, 84, 0 );
		}


		iTween.MoveTo( m_partyRoot, iTween.Hash( "position", pos, "islocal", true, "time", 0.5f ));
	}

	/// <summary>
	/// 再接続中の表示.
	/// </summary>
	/// <param name="isShow">If set to <c>true</c> is show.</param>
	public void ShowReconnect( bool isShow )
	{
		m_isShowReconnect = isShow;
		this.m_connectionWarningText.gameObject.renderer.enabled = isShow;
	}

	/// <summary>
	/// Shows the wait member.
	/// </summary>
	/// <param name="isShow">If set to <c>true</c> is show.</param>
	public void ShowWaitMember( bool isShow )
	{
		this.m_waitMemberText.gameObject.SetActive( isShow );
	}

	/// <summary>
	/// Sets the penalty time.
	/// </summary>
	/// <param name="penalty">Penalty.</param>
	public void SetPenaltyTime(int penalty)
	{
		if (raidEnemyUi != null) {
			raidEnemyUi.SetPenaltyTime (penalty);
		}
	}

	/// <summary>
	/// Sets the angry mode.
	/// </summary>
	/// <param name="isAngry">If set to <c>true</c> is angry.</param>
	public void SetAngryMode(bool isAngry)
	{
		if (raidEnemyUi != null) {
			raidEnemyUi.SetAngryMode (isAngry);
		}
	}

	/// <summary>
	/// Update.
	/// </summary>
	private void Update()
	{
		if( m_isShowReconnect )
		{
		}
	}

	/// <summary>
	/// Init the specified _emoAction.
	/// </summary>
	/// <param name="_emoAction">_emo action.</param>
	public void Init( Action<int> _emoAction )
	{
		// Both prefabs are created on every call, so calling Init twice leaves duplicate enemy and
		// emote objects under this transform.
		raidEnemyUi = ((GameObject)Instantiate (Resources.Load ("Prefabs/Battle/RaidBattle/RaidEnemyUI2D") )).GetComponent<RaidEnemyUI> ();
		raidEnemyUi.transform.parent = this.transform;
		raidEnemyUi.transform.localPosition = Vector3.zero;
		raidEnemyUi.transform.localScale = Vector3.one;

		m_raidCom = ((GameObject)Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/RaidEmoCtrl") )).GetComponent<RaidEmoCtrl>();
		m_raidCom.transform.parent = this.transform;
		m_raidCom.transform.localPosition = Vector3.zero;
		m_raidCom.transform.localScale = Vector3.one;
		m_raidCom.Init(_emoAction);
	}


	/// <summary>
	/// Updates the enemy UI position.
	/// </summary>
	/// <param name="emPos">Em position.</param>
	public void UpdateEnemyUIPos(Vector3 emPos)
	{
		if (raidEnemyUi != null) {
			Vector3 vtCal = new Vector3();
			// The boss's world position is projected through the battle camera, then unprojected
			// through the UI camera. Setting z to 0 first makes the UI camera unproject at its own
			// near plane.
			vtCal = EL_Singleton<GameManager>.GetInstance().BattleCamera.WorldToScreenPoint(emPos);
			vtCal.z = 0;
			raidEnemyUi.transform.position = EL_Singleton<GameManager>.GetInstance().UICamera.ScreenToWorldPoint(vtCal);
			// Depth is then forced to 370 so the enemy UI always sits at a fixed layer, whatever
			// the projection returned.
			raidEnemyUi.transform.position = new Vector3(raidEnemyUi.transform.position.x, raidEnemyUi.transform.position.y, 370);
		}
	}

	/// <summary>
	/// Sets the active enemy U.
	/// </summary>
	/// <param name="isEnable">If set to <c>true</c> is enable.</param>
	public void SetActiveEnemyUI(bool isEnable )
	{
		if (raidEnemyUi != null) {
			raidEnemyUi.gameObject.SetActive (isEnable);
		}
	}

	public void StartPenaltyAnimation()
	{
		if (raidEnemyUi != null) {
			raidEnemyUi.StartPenaltyAnimation ();
		}
	}

	public void EndPenaltyAnimation()
	{
		if (raidEnemyUi != null) {
			raidEnemyUi.EndPenaltyAnimation ();
		}
	}

	/// <summary>
	/// Sets the shout.
	/// </summary>
	/// <param name="no">No.</param>
	/// <param name="index">Index.</param>
	public void SetShout( int no, int index )
	{
		m_shoutCtrl.Add( no, index );
	}

}
