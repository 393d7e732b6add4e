/*
 * One second after starting, spawns a smoke effect two units below this object's parent and
 * parents it under the EnemyManager instance. Nothing is spawned if that manager does not exist by
 * then.
 */
using UnityEngine;
using System.Collections;

public class SSAttackFireBig : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        // The string form of StartCoroutine passes 1f as wait_second.
        StartCoroutine("CreateSmoke", 1f);
    }

    // Update is called once per frame
    void Update()
    {

    }

    IEnumerator CreateSmoke(float wait_second)
    {
        yield return new WaitForSeconds(wait_second);

        if (EnemyManager.GetInstance() != null)
        {
            GameObject smoke = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/SSAttackFireSmoke"));
            // Position is set before reparenting, and Unity keeps world position on a parent
            // change. Scale and rotation are then reset relative to the EnemyManager transform.
            smoke.transform.position = this.transform.parent.position + new Vector3(0, -2, 0);
            smoke.transform.parent = EnemyManager.GetInstance().transform;
            smoke.transform.localScale = Vector3.one;
            smoke.transform.localRotation = Quaternion.identity;
        }
    }
}
