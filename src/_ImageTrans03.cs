/*
 * Makes the object's exSprite blink fully out and back. On Start an iTween value tween ping-pongs
 * the alpha between 0.9 and 0.0 over 0.5 s per leg.
 */
using UnityEngine;

public class _ImageTrans03 : MonoBehaviour {
	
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
		               iTween.Hash("from", 0.9f, 
		            "to", 0.0f, 
		            "time", 0.5f,
		            "onupdate", "UpdateFader", 
		            "looptype", iTween.LoopType.pingPong));
	}
	
	void UpdateFader(float param)
	{
		// The current RGB is copied back in, so only the alpha changes; at the 0.0 end the sprite
		// is fully transparent.
		sprite.color = new Color(sprite.color.r,
		                         sprite.color.g,
		                         sprite.color.b,
		                         param);	
		sprite.Commit();
	}
}
