using UnityEngine;

public class BattleCameraRotateXY : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// Follows the camera's pitch and yaw but drops roll, keeping the object upright.
		Vector3 rot = EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.rotation.eulerAngles;
		transform.rotation = Quaternion.Euler(rot.x, rot.y, 0.0f);
	}
}
