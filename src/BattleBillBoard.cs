using UnityEngine;

public class BattleBillBoard : MonoBehaviour {
	
	// Update is called once per frame
	void Update () {
		// Without a battle camera the object keeps its last facing.
		if ( EL_Singleton< GameManager >.GetInstance().BattleCamera != null ) {
			transform.LookAt ( EL_Singleton< GameManager >.GetInstance().BattleCamera.transform.position );
		}
	}
}
