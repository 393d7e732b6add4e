using UnityEngine;



/// <summary>
/// A singleton that spawns press effects. Each OnPressed method loads a prefab from Resources,
/// parents the clone under this object and places it at the given x and y.
/// </summary>
public class ex2dptContainer : EL_Singleton<ex2dptContainer> {

    /// <summary>
    /// This field holds only the most recently spawned clone, and each press overwrites it.
    /// </summary>
    private GameObject pressedPT_obj;

    //-------------------
    protected override void Initialize() {
    }
    //-------------------
    private void Start() {
    }
    //-------------------
    private void Update() {
    }

    //------------------------------------------------
    public void OnPressed_PtOn2(Vector3  in_pos)
    {
        pressedPT_obj = (GameObject)Instantiate(Resources.Load("Prefabs/ex2DButton/_PT/ex2dpt2"));
        pressedPT_obj.transform.parent = gameObject.transform;
        // The input's z is discarded and replaced by a fixed depth of -598.
        pressedPT_obj.transform.position =new Vector3(in_pos.x, in_pos.y, -598);
    }
    //------------------------------------------------
    public void OnPressed_PtOn(Vector3 in_pos)  {
        pressedPT_obj = (GameObject)Instantiate(Resources.Load("Prefabs/ex2DButton/_PT/ex2dpt1"));
        pressedPT_obj.transform.parent = gameObject.transform;
        // This method does the same as OnPressed_PtOn2, but with the ex2dpt1 prefab.
        pressedPT_obj.transform.position = new Vector3(in_pos.x, in_pos.y, -598);
    }
}
