using UnityEngine;

public class CardsMovTextMAX : MonoBehaviour {

	private GameObject PT1_obj;
	private bool IsOpen;

	// Use this for initialization
	void Start () {
		Open();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	private void Open()
	{
		// The guard keeps the sound and particle effect to a single spawn for this component.
		if(!IsOpen){
			IsOpen = true;
			//SE
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Atk_W);
			//PT 文字エフェクト
			PT1_obj = (GameObject)Instantiate(Resources.Load("Prefabs/Card/_Hoshi/PT_G1"));
			PT1_obj.transform.parent = gameObject.transform;
			PT1_obj.transform.position = gameObject.transform.position;
		}
	}
}
