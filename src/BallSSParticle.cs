using UnityEngine;

public class BallSSParticle : MonoBehaviour
{
    public GameObject parent;
    private bool isEnd = false;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (isEnd == true)
        {
            //NOTE:終わってたら何もしない
            return;
        }


        // Once the followed object is gone, emission stops and this object is destroyed 2 seconds
        // later so live particles can fade; isEnd keeps Destroy from being requested again.
        if (parent == null)
        {
            particleSystem.emissionRate = 0;

            //NOTE:親がなくなったら終了させる
            Destroy(this.gameObject, 2);
            isEnd = true;
        }
        else
        {
            //NOTE:それ以外は追尾させる
            this.transform.position = parent.transform.position;
        }
    }
}
