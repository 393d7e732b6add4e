using UnityEngine;

public class OptionContainer : EL_Singleton<OptionContainer>
{
    protected override void Initialize()
	{}
    public void Init () {}

    // Use this for initialization
    void Start () {}

    // Update is called once per frame
    void Update () {}
    /// <summary>
    /// Destroys this GameObject; in_pos is not used.
    /// </summary>
    public void  OnButtonPressed_Close (Vector3 in_pos)
	{
		Debug.Log ("OnButtonPressed_Close");
		Destroy (this.gameObject);
	}
}
