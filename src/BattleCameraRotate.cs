using UnityEngine;

public class BattleCameraRotate : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Copies the battle camera's full rotation every frame so this object always faces the
		// same way.
		transform.rotation = EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.rotation;
	}
}
