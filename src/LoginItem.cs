/*
 * Spins a reward item and bursts it on contact. On its first `Update` it spawns a `LoginPT` child
 * and starts a y rotation whose completion callback restarts it. On any collision it spawns
 * `LoginPT2` at its position and destroys itself.
 */
using UnityEngine;

public class LoginItem : MonoBehaviour {
	private bool IsRotationStart;

	private GameObject InitPT;
	private GameObject InitPT2;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (!IsRotationStart) {
			IsRotationStart = true;
			// The `IsRotationStart` flag confines this setup to the first frame.
			InitPT = (GameObject)Instantiate (Resources.Load ("Prefabs/LoginBonus/LoginPT"));
			InitPT.transform.parent = gameObject.transform;
			InitPT.transform.position = gameObject.transform.position;

			ItemRotation ();
		}
	}


	private void ItemRotation(){
		Debug.Log ("ItemRotation");
		iTween.RotateTo(gameObject, iTween.Hash (
			"y", -900f,
			"time", 3.0f,
			"easeType", iTween.EaseType.linear,
			"oncomplete","ItemRotation",
			"oncompletetarget", this.gameObject));
	}

	void OnCollisionEnter( Collision collision ){
		// `LoginPT2` is given no parent, so it remains after this object is destroyed.
		InitPT2 = (GameObject)Instantiate (Resources.Load ("Prefabs/LoginBonus/LoginPT2"));
		InitPT2.transform.position = gameObject.transform.position;
		Destroy(gameObject);
    }
}
