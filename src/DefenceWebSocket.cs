/*
 * Sends this player's damage to the server and polls until the combined team damage is ready.
 * SendDamage resends with the same value after any negative result, with no limit.
 * RequestReceiveTeamDamage stores one callback and starts a coroutine that requests about once a
 * second. It hands the result, or null once the retries run out, to that callback a single time.
 */
using UnityEngine;
using System;
using System.Collections;


public class DefenceWebSocket : MonoBehaviour {
	private Action<DefenceRecvDamageData> m_receiveTeamDamage;	// 各グループ・チームが与えたダメージを受信後の処理
	
	public void SendDamage(int damage) {
		NetworkRequestManager.GetInstance().RequestDefenceSendDamage(damage, (int result) => {
			// もし回線がうまくいかなかったら、再度送信する
			if( result < 0 ) {
				SendDamage(damage);
			}
		});
	}
	
	public void RequestReceiveTeamDamage(Action<DefenceRecvDamageData> onReceive) {
		m_receiveTeamDamage = onReceive;
		StartCoroutine("ReceiveTeamDamage");
	}
	
	IEnumerator ReceiveTeamDamage() {
		bool isLoop = true;
		bool isConnect = false;
		float timer = 0f;
		// Up to three requests are made; after the third, the loop ends once its one-second wait
		// has run down, even if no reply arrived.
		int retryCount = 3;
		DefenceRecvDamageData damageData = null;
		
		while (isLoop) {
			
			if( isConnect ) {
				yield return new WaitForEndOfFrame();
				
				// リトライカウントは切らさない
				timer = 1f;
			}
			else {
				
				if( retryCount <= 0 && timer <= 0f ) {
					break;
				}
				
				if( timer > 0f ) {
					timer -= Time.deltaTime;
				}
				else {
					retryCount--;
					timer = 1f;
					
					NetworkRequestManager.GetInstance().RequestDefenceRecvDamage((int result, DefenceRecvDamageData damage) => {
						// ダメージ精算完了
						if( result == 1 ) {
							damageData = damage;
							isLoop = false;
						}
						// まだどのチームもダメージを精算しておらず、全データが揃っていない
						else if( result >= 0 ) {
							isConnect = false;
						}
						// 通信自体がうまく行かなかった
						else {
							
						}
					});
				}
				
				yield return new WaitForEndOfFrame();
			}
		}
		
		// damageData is still null when the loop ended through the break; the callback is cleared
		// after one use, so another result needs another RequestReceiveTeamDamage call.
		if( m_receiveTeamDamage != null ) {
			m_receiveTeamDamage(damageData);
			m_receiveTeamDamage = null;
		}
	}
}
