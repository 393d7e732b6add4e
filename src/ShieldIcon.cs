/*
 * Loads the shield texture for a set of attribute bit flags onto this object's exSprite, if it has
 * one. Each set flag appends a letter in fire, water, wood order, so FIRE plus WOOD gives
 * "up_shieldft".
 */
using UnityEngine;

public class ShieldIcon : MonoBehaviour {

	public void SetAttribute(int attr) {
		string path = "up_shield";
		if((attr & (int)Cards.CardAttribute.FIRE) > 0) path += "f";
		if((attr & (int)Cards.CardAttribute.WATER) > 0) path += "w";
		if((attr & (int)Cards.CardAttribute.WOOD) > 0) path += "t";

		//	通常テクスチャ
		exSprite _exSprite = GetComponent<exSprite>();
		if(_exSprite != null) {
			_exSprite.renderer.material.mainTexture = (Texture2D)Resources.Load("Textures/Battle/shield/" + path);
		}
	}
}
