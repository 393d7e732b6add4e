/*
 * Plays a one-shot pop-up effect. On Start it plays a sound and grows the object from zero to 1.3
 * times its scene scale over 0.4 s. When that tween completes, SecondAction moves it up 50 units
 * over 0.4 s while fading the sprite's alpha from 1 to 0 over 0.3 s. A coroutine destroys the
 * object 0.8 s after Start, which matches the grow plus the rise.
 */
using UnityEngine;
using System.Collections;
public class CardsMov_LvUpText : MonoBehaviour {
	Vector3 defaultscale;
	public exSprite lvuptext;
	// Use this for initialization
	void Start () {
		FirstAction();
		StartCoroutine("AutoDestroy");
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	IEnumerator AutoDestroy()
	{
		yield return new WaitForSeconds(0.8f);
		Destroy(gameObject);
		
	}
	void FirstAction() {
		SoundManager.GetInstance().Play(SoundManager.SE.ItemGet2);
		
		// The scale is read before it is zeroed, so the tween targets 1.3 times the scene scale;
		// for example, a scale of 2 grows to 2.6.
		defaultscale = gameObject.transform.localScale;
		gameObject.transform.localScale = Vector3.zero;
		iTween.ScaleTo(gameObject, iTween.Hash("x", defaultscale.x * 1.3f, "y", defaultscale.y * 1.3f, "time", 0.4f, "easeType", iTween.EaseType.easeOutCirc, "oncomplete", "SecondAction", "oncompletetarget", gameObject));
		
		
	}
	void SecondAction() {
		AlphaChangeFadeOut();
		iTween.MoveTo(gameObject, iTween.Hash("y", gameObject.transform.position.y + 50, "time", 0.4f, "easeType", iTween.EaseType.linear));
	}
	void AlphaChangeFadeOut() {
		iTween.ValueTo(gameObject, iTween.Hash("from", 1.0f, "to", 0.0f, "time", 0.3f, "onupdate", "UpdateFontColor", "oncompletetarget", gameObject));
	}
	/// <summary>
	/// Receives each value of the fade tween. It keeps RGB at white and sets only the alpha, and
	/// Commit follows so the sprite shows the new color.
	/// </summary>
	void UpdateFontColor(float param) {
		lvuptext.GetComponentInChildren<exSprite>().color = new Color(1f,1f,1f,param);
		lvuptext.GetComponentInChildren<exSprite>().Commit();
	}
}
