/*
 * Ticker that shows log texts one at a time in an endless loop. SetLog replaces the list and
 * refills the queue, starting LogAppear only when idle and the list is not empty. Each text slides
 * from x 400 to -235 in one second, waits 1.4 seconds, then leaves at speed 200; that move's
 * completion starts the next text. The queue refills from the list when empty, and an empty list
 * returns the state to IDLE.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DefenceLogCtrl : MonoBehaviour {
	public class LogData {
		public enum DispType {
			ONCE,
			LOOP,
			MAX
		};
		public enum FrameType {
			NORMAL,
			MAX
		};

		public DispType		m_dispType;
		public FrameType	m_frameType;
		public string		m_logText;

	};


	#region SerializeField
	[SerializeField]
	private SysFontText m_text;

	#endregion

	private enum State {
		IDLE,
		APPEAR_TEXT,
		SLIDE_TEXT,
		NEXT_TEXT
	};

	private State m_state = State.IDLE;

	/// <summary>
	/// Source list the queue is refilled from on each cycle.
	/// </summary>
	List<LogData> m_logList;

	Queue<LogData> m_logQueue = new Queue<LogData>();


	/// <summary>
	/// When already running, pending texts are dropped and the loop picks up the new list at the
	/// next text without restarting.
	/// </summary>
	public void SetLog( List<LogData> list ) {
		m_logList = list;
		m_logQueue.Clear();
		SetLogQueue();

		if( m_state == State.IDLE && m_logList.Count > 0 ) {
			m_state = State.APPEAR_TEXT;
			StartCoroutine( "LogAppear" );
		}
	}



	private void SetLogQueue() {
		foreach( LogData i in m_logList ) {
			m_logQueue.Enqueue( i );
		}
	}





	private void LogAppear() {
		// Refills the queue from the list when it runs dry, so the ticker loops; an empty list
		// returns the ticker to idle.
		if( m_logQueue.Count <= 0 ) {
			SetLogQueue();
		}
		if( m_logQueue.Count <= 0 ) {
			m_state = State.IDLE;
			return;
		}
		m_text.Text = m_logQueue.Dequeue().m_logText;

		// 初期位置
		m_text.transform.localPosition = new Vector3( 400, m_text.transform.localPosition.y, m_text.transform.localPosition.z );

		// 終了位置
		iTween.MoveTo( m_text.gameObject, iTween.Hash(
			"x", -235f,
			"islocal", true,
			"time", 1.0f,
			"easetype", iTween.EaseType.linear,
			"oncomplete", "OnLogAppearComplete",
			"oncompletetarget", gameObject
		 ) );
	}

	private IEnumerator LogSlide( float time ) {

		yield return new WaitForSeconds( time );
	}

	private IEnumerator LogNext( float time ) {
		yield return new WaitForSeconds( time );

		iTween.MoveTo( m_text.gameObject, iTween.Hash(
              "x", -235 - ( m_text.transform.localScale.x + 128 )
			, "islocal", true
			, "speed", 200f
			, "easetype", iTween.EaseType.linear
			, "oncomplete", "OnLogNextComplete"
			, "oncompletetarget", gameObject
		) );
	}





	private void OnLogAppearComplete() {
		// Each shown text holds for 1.4 seconds before LogNext moves it off.
		m_state = State.NEXT_TEXT;
		StartCoroutine( "LogNext", 1.4f );
	}

	private void OnLogSlideComplete() {

	}

	private void OnLogNextComplete() {
		// Closes the cycle: the next text appears as soon as the previous one has left.
		m_state = State.APPEAR_TEXT;
		StartCoroutine( "LogAppear" );
	}

}
