/*
 * Writes the given text to the same object's exSpriteFont and commits it; Effect has only NONE.
 */
using UnityEngine;

//演出付きで文字を出すラベル (同じオブジェクトの exSpriteFont に出す)
public class EffectableLabel : MonoBehaviour
{
	public enum Effect
	{
		NONE,
	}

	public void SetText(string text, Effect effect)
	{
		exSpriteFont font = GetComponent<exSpriteFont>();
		font.text = text;
		font.Commit();
	}
}
