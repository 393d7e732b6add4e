/*
 * Sets this object's sprite to one of five numbered member icons from its own atlas; num must be 0
 * to 4, or the array index throws.
 */
using UnityEngine;

public class RaidMemberCursor : MonoBehaviour {
	public void SetInfo(int num)
	{
		string[] cursorSprite = { "gd_icon_1", "gd_icon_2", "gd_icon_3", "gd_icon_4", "gd_icon_5" };
		var sprite = GetComponent<exSprite>();

		var id2 = sprite.atlas.GetIndexByName(cursorSprite[num]);
		sprite.SetSprite(sprite.atlas, id2, false);
		sprite.Commit();
	}
}
