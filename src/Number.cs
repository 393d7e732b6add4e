using UnityEngine;

/// <summary>
/// Shows a number (the quiz count in battle) on the sprite font of its object.
/// </summary>
public class Number : MonoBehaviour
{
	public void SetNumber(int number)
	{
		exSpriteFont font = GetComponent<exSpriteFont>();
		font.text = number.ToString();
		font.Commit();
	}
}
