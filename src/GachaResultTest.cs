/*
 * Places ten copies of a card prefab in a ring around this object, and casts rays from a 3D camera
 * through a screen point.
 */
using UnityEngine;
using System.Collections.Generic;

public class GachaResultTest : MonoBehaviour
{
    [SerializeField]
    private Camera m_camera3D = null;
    [SerializeField]
    private GameObject m_cardObject = null;

    private List<GameObject> m_cardList = new List<GameObject>();

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void initialize()
    {

        for (int i = 0; i < 10; i++)
        {
            // Card i sits at i×36 degrees on a radius-2 circle at height 1; for i=1 the position
            // is about (1.18, 1, 1.62), rotated 36−180 = −144 degrees about Y.
            float rad = Mathf.Deg2Rad * (i * 36);
            GameObject obj = (GameObject)GameObject.Instantiate(m_cardObject);

            obj.transform.parent = this.gameObject.transform;
            obj.transform.localPosition = new Vector3(Mathf.Sin(rad) * 2, 1, Mathf.Cos(rad) * 2);
            obj.transform.localScale = Vector3.one;
            obj.transform.localRotation = Quaternion.AngleAxis((i * 36) - 180.0f, new Vector3(0, 1, 0));

            obj.name = "board" + i;
            m_cardList.Add(obj);
        }

    }

    //CameraからRayCastでヒットチェック
    public void checkHit(Vector2 pos)
    {
        LayerMask layer = new LayerMask();
        // Assigning −1 sets every bit of the mask, so the ray tests all layers.
        layer = -1;
        RaycastHit hit;
        Ray ray = m_camera3D.ScreenPointToRay(new Vector3(pos.x, pos.y, 0f));

        // The ray reaches at most 1000 units from the camera.
        if (Physics.Raycast(ray, out hit, 1000f, layer.value))
        {
            GameObject obj = hit.collider.gameObject;
        }

    }
}
