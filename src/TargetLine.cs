/*
 * Sends this object along a two-point iTween path from a start point to just below an end point,
 * and destroys it 0.2 seconds after it arrives.
 */
using UnityEngine;
using System.Collections;

public class TargetLine : MonoBehaviour {
	// Use this for initialization
	void Start () {
	}

	//開始位置、終了位置をセットアップ
	public void Setup(Vector3 start, Vector3 end) {

		transform.position = start;

		// With the start at the origin and an end of (10,5,0), the end becomes (10,4,0.25). The
		// waypoint, 80% of the way there and dropped by 0.5, is (8,2.7,0.2).
		end = end + (Vector3.up * -1.0f) + (Vector3.forward * 0.25f);
		Vector3 add = (end - start) * 0.8f + start;
		Vector3[] vec = new Vector3[] {add + Vector3.up * -0.5f, end};

		iTween.MoveTo(this.gameObject, iTween.Hash("path", vec,
			"movetopath", true,
			"oncomplete", "OnComplete"));
	}

	void OnComplete() {
		StartCoroutine("OnLineArrived", 0.2f);
	}

	IEnumerator OnLineArrived(float wait_time) {
		yield return new WaitForSeconds(wait_time);
		GameObject.Destroy(this.gameObject);
	}

	// Update is called once per frame
	void Update () {
	}
}
