/*
 * Plain holder for a card icon's id, attribute and texture.
 */
using UnityEngine;

//カードアイコン表示用 (カードID、属性、画像)
public class CommonIconData
{
	public int cardID;
	public int attr;
	public Texture2D image;

	public CommonIconData()
	{
	}
}
