/*
 * Shows a single-digit day count on a sprite animation, and moves its viewport anchor on request.
 */
using UnityEngine;

public class LoginBonusDays : MonoBehaviour {
	[SerializeField]
	private exSpriteAnimation	animation_count;
	
	private exViewportPosition viewportPosition;
	
	void Awake(){
		viewportPosition = gameObject.GetComponent<exViewportPosition>();
	}
	
	/// <summary>
	/// Counts outside 0 to 9 are clamped, so 12 shows frame 9 and -1 shows frame 0.
	/// </summary>
	public void Open(int count) {
		// 丸めこみ
		count = Mathf.Clamp(count,0,9);
		
		animation_count.SetFrame( "dailyBonusDays", count );
	}

	/// <summary>
	/// This relies on `viewportPosition` being cached in `Awake`, so it must not be called before
	/// `Awake` has run.
	/// </summary>
	public void UpdatePosition( Vector2 _position ){
		viewportPosition.x = _position.x;
		viewportPosition.y = _position.y;
	}

}
