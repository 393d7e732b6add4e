using UnityEngine;

/// <summary>
/// Has no behavior; it only marks an object.
/// </summary>
public class LoginIniter : MonoBehaviour {

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
