using UnityEngine;

public class Line : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    public void Setup(Vector3 start_pos, Vector3 end_pos)
    {
        // The tween moves the object to end_pos over half a second, starting from start_pos.
        iTween.MoveTo(this.gameObject, iTween.Hash("position", end_pos, "time", 0.5f));

        this.transform.position = start_pos;
    }

    // Update is called once per frame
    void Update()
    {

    }
}
