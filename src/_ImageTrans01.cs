/*
 * Makes the object's exSprite pulse. On Start an iTween value tween ping-pongs the alpha between
 * 0.8 and 0.6 over 0.5 s per leg, and UpdateFader applies each value while keeping RGB.
 */
using UnityEngine;

public class _ImageTrans01 : MonoBehaviour {

	private exSprite sprite;
	
	void Awake () {
		// Cached in Awake, so it is set before Start begins the tween.
		sprite = gameObject.GetComponent<exSprite>();
	}
	
	// Use this for initialization
	void Start () {
		SetAlphaPingPong();
	}

	//画像アルファ点滅
	void SetAlphaPingPong()
	{
		iTween.ValueTo(gameObject, 
			iTween.Hash("from", 0.8f, 
			"to", 0.6f, 
			"time", 0.5f, 
			"onupdate", "UpdateFader", 
			"looptype", iTween.LoopType.pingPong));
	}

	void UpdateFader(float param)
	{
		sprite.color = new Color(sprite.color.r,
							sprite.color.g,
							sprite.color.b,
						    param);	
		sprite.Commit();
	}
}
