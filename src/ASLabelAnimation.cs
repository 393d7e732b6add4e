using UnityEngine;

public class ASLabelAnimation : MonoBehaviour
{

	// Use this for initialization
	void Start ()
    {
        // Slides the label to local y 61.3, z -1 over one second and leaves it there.
        iTween.MoveTo(this.gameObject, iTween.Hash("y", 61.3f, "z", -1.0f, "islocal", true, "time", 1.0f));
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}
}
