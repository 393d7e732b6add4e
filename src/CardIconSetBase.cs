using UnityEngine;

/// <summary>
/// Base of the card icons: sets a sprite by its atlas name; an empty name hides the sprite.
/// </summary>
public class CardIconSetBase : MonoBehaviour
{
	protected void CommitSprite( exSprite sprite, string spriteName )
	{
		sprite.enabled = !string.IsNullOrEmpty( spriteName );
		if( sprite.enabled )
		{
			sprite.SetSprite( sprite.atlas, sprite.atlas.GetIndexByName( spriteName ), false );
		}
		sprite.Commit();
	}
}
