using UnityEngine;

public class CardsMovEventControll : MonoBehaviour {
    private GameObject last_gui;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Called by name from outside, for example as an animation event, to attach the fusion result
    /// UI under this object.
    /// </summary>
    private void On3DGUI()
    {
        last_gui = (GameObject)Instantiate(Resources.Load("Prefabs/Card/_Hoshi/Gousei_3DUI"));
        last_gui.transform.parent = gameObject.transform;

    }


}
