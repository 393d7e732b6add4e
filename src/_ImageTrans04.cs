/*
 * Makes the object's exSprite blink. On Start an iTween value tween ping-pongs the alpha between
 * fully opaque (1.0) and 0.2 over 0.5 s per leg.
 */
using UnityEngine;

public class _ImageTrans04 : MonoBehaviour {
	
	private exSprite sprite;
	
	void Awake () {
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
		               iTween.Hash("from", 1.0f, 
		            "to", 0.2f, 
		            "time", 0.5f,
		            "onupdate", "UpdateFader", 
		            "looptype", iTween.LoopType.pingPong));
	}
	
	void UpdateFader(float param)
	{
		// The current RGB is copied back in, so only the alpha changes and any tint stays; Commit
		// follows so the sprite shows the change.
		sprite.color = new Color(sprite.color.r,
		                         sprite.color.g,
		                         sprite.color.b,
		                         param);	
		sprite.Commit();
	}
}
