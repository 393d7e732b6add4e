using UnityEngine;
using System.Collections;

/// <summary>
/// Plays a voice when the lit board appears.
/// </summary>
public class LoginLight : MonoBehaviour {

	// Use this for initialization
	void Start () {
		EL_Singleton<SoundManager>.GetInstance().PlayPitch(SoundManager.SE.CatVoice1, 1.2f , -1);
		
		StartCoroutine("AutoDestroy");
	}
	
	// Update is called once per frame
	void Update () {
	}

	IEnumerator AutoDestroy(){
		yield return new WaitForSeconds(0.5f);
		
		//クラス削除
		Destroy(this);
		
	}
}
