/*
 * Tracks a damage send with a two-state flag. StartAttack stores the damage, marks the state RUN
 * and asks StartCoroutine to run onSendDamage by name; that copies the value, sets the retry count
 * to 3 and calls SendDamage, which returns the state to IDLE for IsEndAttack to report.
 */
using UnityEngine;
using System.Collections.Generic;

public class DefenceBattleUI : MonoBehaviour 
{
	enum State
	{
		IDLE,
		RUN,
	}
	private State m_state;

	private List<DefencePartyTab> m_partyList = new List<DefencePartyTab>();
	private DefenceWebSocket m_defenderWebSocket;

	private int m_damage;
	private int m_sendRetryCount;

	private DefenceRecvDamageData m_damageData;

	/// <summary>
	/// ダメージ送信終了チェック
	/// </summary>
	public bool IsEndAttack()
	{
		return ( m_state == State.IDLE );
	}
	
	/// <summary>
	/// ダメージ送信開始
	/// </summary>
	/// <param name="damage">Damage.</param>
	public void StartAttack( int damage )
	{
		m_state = State.RUN;
		m_damage = damage;
		StartCoroutine( "onSendDamage" );	
	}
	
	void onSendDamage()
	{
		var damage = m_damage;
		
		m_sendRetryCount = 3;
		SendDamage( damage );
	}
	
	/// <summary>
	/// ダメージ送信
	/// </summary>
	private void SendDamage( int damage )
	{
		m_state = State.IDLE;
	}
}
