/*
 * Moves its object along a point path at constant speed over the given time with iTween, then runs
 * the completion callback once and destroys the object; the callback is cleared after invoking so
 * it cannot fire again.
 */
using UnityEngine;

public class DefenceEnemyShell : MonoBehaviour {


	#region Property

	#endregion

	#region PrivateVariable

	System.Action m_onComplete;

	#endregion

	#region Method

	public void Initialize( Vector3[] path, float time, System.Action _onComplete ) {
		m_onComplete = _onComplete;
		iTween.MoveTo(
			  gameObject
			, iTween.Hash(
					  "path", path
					, "movetopath", true
					, "time", time
					, "easetype", iTween.EaseType.linear
					, "onupdate", "OnUpdate"
					, "onupdatetarget", gameObject
					, "oncomplete", "OnComplete"
					, "oncompletetarget", gameObject
				)
			);
	}



	void OnDestroy() {
		Destroy( gameObject );
	}
	
	void OnUpdate() {
	}


	void OnComplete() {
		if( m_onComplete != null ) {
			m_onComplete.Invoke();
			m_onComplete = null;
		}
		OnDestroy();
	}



	#endregion
}
