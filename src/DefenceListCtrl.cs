/*
 * Builds a vertical list of prefab rows under a swipe-controlled container and slides the rows
 * sideways in a staggered animation. Initialize must run first, since it stores the prefab and the
 * container's base position, which becomes the swipe minimum. MoveList enters MOVE and disables
 * swiping; the last row's tween completion restores IDLE, re-enables swiping and runs the
 * callback. A MoveList call during MOVE is ignored.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DefenceListCtrl : MonoBehaviour {

	enum State {
		IDLE,
		MOVE,
		MAX
	};
	State m_state;

	private List<GameObject> m_objList = new List<GameObject>();
	private float m_moveTarget;
	private System.Action m_action;


	private GameObject m_listPrefab;

    [SerializeField]
	private GameObject m_swipeCtrl;
	private Vector3 m_swipeBasePos;


	public List<GameObject> GetObjList() {
		return m_objList;
	}



	public void Initialize( GameObject prefab ) {
		m_state = State.IDLE;
		m_listPrefab = prefab;
		m_swipeBasePos = m_swipeCtrl.transform.localPosition;
	}


	/// <summary>
	/// Rows go down from the origin, offset apart. The swipe range is e.g. 50 + (6 - 4) * 120 = 290
	/// for six rows; four rows or fewer give 0, so there is no scrolling.
	/// </summary>
	public void CreateList( int num, float offset = 120f, float swipeOffset = 50f, int swipeStartCount = 4 ) {
		Vector3 pos = Vector3.zero;

		for( int i = 0; i < num; ++i ) {
			GameObject container = (GameObject)GameObject.Instantiate( m_listPrefab );
			container.transform.parent = m_swipeCtrl.transform;
			container.transform.localPosition = pos;
			pos -= new Vector3( 0f, offset, 0f );

			m_objList.Add( container );
		}

		setSwipeHeight( num > swipeStartCount ? swipeOffset + ( num - swipeStartCount ) * offset : 0f );
		EX2D_SwipeController.SetEnable( true, gameObject );
	}


	/// <summary>
	/// Destroy takes effect at the end of the frame, so old rows may still exist briefly beside the
	/// new ones.
	/// </summary>
	public void ResetListObject( int num, float offset = 120f, float swipeOffset = 50f, int swipeStartCount = 4 ) {
		foreach( var i in m_objList ) {
			GameObject.Destroy( i );
		}
		m_objList.Clear();

		CreateList( num, offset, swipeOffset, swipeStartCount );
	}


	private void DestroyList() {
		foreach( var i in m_objList ) {
			GameObject.Destroy( i );
		}
		m_objList.Clear();
	}

	public void ResetSwipePosition() {
		m_swipeCtrl.transform.localPosition = m_swipeBasePos;
	}

	private void setSwipeHeight( float height ) {
		// Mathf.Max keeps the maximum at or above the base even for a negative height.
		EX2D_SwipeController.SetSwipeInfo( new EX2D_SwipeController.SwipeInfo {
			  target		= m_swipeCtrl
			, pos_min		= new Vector2( 0f, m_swipeBasePos.y )
			, pos_max		= new Vector2( 0f, Mathf.Max( m_swipeBasePos.y, m_swipeBasePos.y + height ) )
		} );
	}



#region ページ移動
	/// <summary>
	/// Rows snap to startX and then tween to endX; timer is the delay between starting successive
	/// rows.
	/// </summary>
	public void MoveList( float startX, float endX, System.Action _act, float timer = 0.2f ) {
		if( m_state == State.MOVE ) {
			return;
		}
		m_state = State.MOVE;
		EX2D_SwipeController.SetEnable( false, gameObject );

		m_moveTarget = endX;
		m_action = _act;
		foreach( var i in m_objList ) {
			Vector3 pos = i.transform.localPosition;
			i.transform.localPosition = new Vector3( startX, pos.y, pos.z );
		}

		StartCoroutine( "MoveListObject", timer );
	}

	IEnumerator MoveListObject( float timer ) {

		// An empty list completes at once so the state does not stay stuck in MOVE.
		if( m_objList.Count <= 0 ) {
			MoveListComplete();
			yield break;
		}

		// Each tween lasts 0.5s whatever the timer; only the last row carries oncomplete, so with
		// three rows and timer 0.2 the callback fires at 0.4 + 0.5 = 0.9s.
		Hashtable moveHash = iTween.Hash( "x", m_moveTarget, "islocal", true, "time", 0.5f );

		for( int i=0; i<m_objList.Count; ++i ) {
			if( i == m_objList.Count - 1 ) {
				iTween.MoveTo( m_objList[i], iTween.Hash( "x", m_moveTarget, "islocal", true, "time", 0.5f, "oncomplete", "MoveListComplete", "oncompletetarget", gameObject ) );
			} else {
				iTween.MoveTo( m_objList[i], moveHash );
				yield return new WaitForSeconds(timer);
			}
		}
	}

	private void MoveListComplete() {
		m_state = State.IDLE;
		EX2D_SwipeController.SetEnable( true, gameObject );
		if( m_action != null ) {
			m_action();
		}
	}





	#endregion


}
