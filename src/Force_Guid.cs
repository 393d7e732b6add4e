/*
 * Holds tutorial guide and gift flags in static fields, backed by Game.SaveData. Start builds a
 * per-user key for the gift flag, stores 1 there, and sets the guide step to -10. Get_If_Gift_Step
 * normalizes the stored gift flag and writes the normalized value back. Update copies the static
 * guide step into the instance field steps each frame.
 */
using UnityEngine;

public class Force_Guid : MonoBehaviour {
	public int steps;
	public static GameObject finger;
	public static GameObject guide;
	public static int guid_step = 0;
	public static int gift_step=0;//0.未领取 1.已领取 2.已首次派送 3.已第二次派送;
	public static int if_gift_step=0;//0.没看过 1.看过
	public static string name;
	// Use this for initialization
	void Start () {
		// The static name key is set only here, so the gift-flag methods depend on a Force_Guid
		// having started.
		name = EL_Singleton<PlayersStatus>.GetInstance ().UserId+"/if_gift_step";	
		Set_If_Gift_Step (1);
		Set_Guid_Step (-10);
	}
	public static void Set_If_Gift_Step(int if_first){
		Game.SaveData.SetInt (name, if_first);
	}
	public static int Get_If_Gift_Step(){
		// A stored 0 or -1 becomes -1; anything else becomes 1, including a missing key read as
		// -10.
		if (Game.SaveData.GetInt (name, -10) == 0||Game.SaveData.GetInt (name, -10) == -1) {
			Set_If_Gift_Step (-1);
			return -1;
		} else {
			Set_If_Gift_Step (1);
			return 1;
		}
	}
	public static void Set_Guid_Step(int i){
		Game.SaveData.SetInt ("guid_step", i);
		// Reads the value back from storage so the static mirror matches what was saved.
		guid_step = Game.SaveData.GetInt ("guid_step", -10);//读本地
	}
	public static void load_finger(Transform parent,Vector3 finger_position,Vector3 finger_rotation,int guide_id,Vector3 guid_position){
		destroy_finger ();
	}
	public static void destroy_finger(){
		Destroy (finger);
		Destroy (guide);
	}
	// Update is called once per frame
	void Update () {
		steps = guid_step;
	}
}
