using UnityEngine;
using System.Collections;

/**
 * @file LoopAnimCtrl.cs
 * @brief ループアニメーション制御
 * @par 説明
 *  オーバーシュート部分のループアニメーション制御
 *  
 * @bug 
 * なし
 */
public class LoopAnimCtrl : MonoBehaviour 
{
	[SerializeField] exSpriteAnimation m_anim;   //操作するアニメ
	[SerializeField] string            m_animName;   //アニメーション名
	public float m_startTime; // 開始時間(暫定仕様)
	public float m_perTime = 3f; // 表示間隔(暫定仕様)
	
	// 開始時間設定
	public void setStartTime( float time )
	{
		m_startTime = time;
	}   
	// 表示間隔時間設定
	public void setPerTime( float time )
	{
		m_perTime = time;
	}
	
	// Use this for initialization
	void Start () 
	{
		// The interval is read once at Start, so setPerTime after Start has no effect on the
		// running loop, while setStartTime only counts if it runs before the coroutine's first
		// step.
		StartCoroutine( "animationCtrl", m_perTime );
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	private IEnumerator animationCtrl( float time ) 
	{
		// Start間遅延
		yield return new WaitForSeconds( m_startTime );
		// The animation replays every interval for as long as the object lives; the loop never
		// ends on its own.
		while(true)
		{
			m_anim.Play( m_animName );
			yield return new WaitForSeconds( time );
		}
	}
}
