using UnityEngine;

/// <summary>
/// Bounces 30 units up over 0.5 s, then destroys itself.
/// </summary>
public class RecoverFont : MonoBehaviour {

	// Use this for initialization
	void Start () {
		iTween.MoveTo(gameObject, iTween.Hash("y", this.transform.position.y + 30.0f,
			"time", 0.5f,
			"oncomplete", "OnComplete", "easeType", iTween.EaseType.easeOutBounce));
	}
	
	// Update is called once per frame
	void Update () {
	}

	void OnComplete() {
		// Called by iTween through "oncomplete" when the move ends.
		Destroy(this.gameObject);
	}
}
