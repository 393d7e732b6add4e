using UnityEngine;

/// <summary>
/// Base of the event field objects that react when a touch hits their collider.
/// </summary>
public abstract class DefenceHitCollider : MonoBehaviour {
	public abstract void OnHit( Vector3 pos );
}
