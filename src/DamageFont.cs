/*
 * Shows a number in the same object's exSpriteFont in one colour for top and bottom, pops it out
 * to scale and then removes the object.
 */
using UnityEngine;

//ダメージの数字 (Prefabs/Battle/Effect/DamageFont): 同じオブジェクトの exSpriteFont に出し、scale まで飛び出してから消える
public class DamageFont : MonoBehaviour
{
	//飛び出した後の大きさ
	public Vector3 scale = Vector3.one;

	public void SetupColor(Color color)
	{
		exSpriteFont font = GetComponent<exSpriteFont>();
		font.topColor = color;
		font.botColor = color;
	}

	public void SetNumber(int number)
	{
		exSpriteFont font = GetComponent<exSpriteFont>();
		font.text = number.ToString();
		font.Commit();
		// The pop is a 0.2 s ease-out-back tween, and the object is destroyed 1 s after each call
		// whether or not the tween has ended.
		iTween.ScaleTo(gameObject, iTween.Hash("scale", scale, "time", 0.2f, "easetype", iTween.EaseType.easeOutBack));
		Destroy(gameObject, 1.0f);
	}
}
