/*
 * Animates one attack projectile along a path and reports when it arrives. Setup places the ball
 * at the first path point and picks its sprite animation from the attribute and the card rarity.
 * It then starts an iTween path move that calls OnUpdate every step and OnComplete at the end,
 * both on this object. OnUpdate drags a LineRenderer trail behind the ball using a history buffer.
 * OnComplete detaches any particle effect, sends the stored message, and sets isEnd so callers can
 * poll IsEnd.
 */
using UnityEngine;
using System.Collections;

public class Ball : MonoBehaviour
{
    public GameObject ball;
    public LineRenderer line;
    public Card card;
    /// <summary>
    /// Number of trail vertices; Setup overwrites it, and posOld holds one slot fewer, because the
    /// last vertex always tracks the live ball position.
    /// </summary>
    public int lineVertexNum = 4;

    protected Object completeParam;
    private string completeCardMessage = string.Empty;
    private GameObject completeTarget;


    /// <summary>
    /// カードのダメージ保存用
    /// </summary>
    public int _contructDamage = -1;
    public int contructDamage
    {
        get { return _contructDamage; }
        set { _contructDamage = value; }
    }

    public int damageAttr = -1;

    private GameObject addEffect;

    /// <summary>
    /// Ring of earlier ball positions, newest at index 0, sized lineVertexNum - 1 by Setup.
    /// </summary>
    private Vector3[] posOld;
    public bool isEnd;
    public Object _target;

    void Start()
    {
    }

    void Update()
    {
    }

    public void Setup(int vertex_num, Vector3[] path, float time, string onComplete, Object onCompleteParams, GameObject onCompleteTarget, bool disableSSEffect = false,int attr = -1)
    {
        // Without a card, rarity stays 1 and the attribute comes from the attr argument, so only a
        // card with rarity 9 or more can take the SS branch below.
        int rarity = 1;
        int i = 0;
        //ballスプライトないobjectを非アクティブに
        Utils.DeactivateChildren(this.gameObject, true);
        ball.transform.localPosition = Vector3.zero;
        ball.transform.localRotation = Quaternion.Euler(0, 0, 0);
        ball.transform.localScale = new Vector3(32f, 32f, 32f);

        //位置セット
        ball.transform.position = path[0];
        // Forward is +Z and up is +Y, which resets the facing after reuse.
        ball.transform.rotation = Quaternion.LookRotation(new Vector3(0, 0, 1f), new Vector3(0f, 1f, 0f));

        if (card != null)
        {
            // A card's own attribute overrides the attr argument.
            attr = card.param.attr;
            rarity = card.param.rarity;
        }

        switch (attr)
        {
            case (int)CardData.Attr.WATER: //NOTE: Water
                ball.gameObject.GetComponent<exSpriteAnimation>().Play("ball_water");
                break;
            case (int)CardData.Attr.THUNDER: //NOTE: Thunder
                ball.gameObject.GetComponent<exSpriteAnimation>().Play("ball_thunder");
                break;
            default: break;
        }

        completeParam = onCompleteParams;
        completeCardMessage = onComplete;
        completeTarget = onCompleteTarget;

        // The ball child moves, while the callbacks target this object, so OnUpdate and OnComplete
        // below are invoked by name.
        Hashtable param = iTween.Hash("path", path, "movetopath", true, "time", time,
            "easetype", iTween.EaseType.easeInOutQuad, "onupdate", "OnUpdate", "onupdatetarget", gameObject,
            "oncomplete", "OnComplete", "oncompletetarget", gameObject);
        iTween.MoveTo(ball.gameObject, param);

        line.SetWidth(65f, 65f);
        lineVertexNum = vertex_num;
        // Every vertex and history slot starts at path[0], so the trail begins collapsed at the
        // launch point and stretches out as the ball moves.
        if (lineVertexNum > 0)
        {
            line.SetVertexCount(lineVertexNum);
            for (i = 0; i < lineVertexNum; ++i)
            {
                line.SetPosition(i, path[0]);
            }

            posOld = new Vector3[lineVertexNum - 1];
            for (i = 0; i < lineVertexNum - 1; ++i)
            {
                posOld[i] = path[0];
            }
        }



        //レア度によるエフェクト出し分け
        if (rarity >= 9 && !disableSSEffect)
        {
            // SS rarity swaps in the SS animation and parents a particle prefab to the ball so it
            // follows the flight. FIRE gets visuals only here; an attribute outside the three
            // cases leaves addEffect null.
            addEffect = null;
            switch (attr)
            {
                case (int)CardData.Attr.FIRE: //NOTE: Fire
                    ball.gameObject.GetComponent<exSpriteAnimation>().Play("attack_tama_ss_fire");
                    addEffect = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Battle/Effect/Particle fire"));
                    break;
                case (int)CardData.Attr.WATER: //NOTE: Water
                    ball.gameObject.GetComponent<exSpriteAnimation>().Play("attack_tama_ss_water");
                    addEffect = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Battle/Effect/Particle water"));
                    break;
                case (int)CardData.Attr.THUNDER: //NOTE: Thunder
                    ball.gameObject.GetComponent<exSpriteAnimation>().Play("attack_tama_ss_thunder");
                    addEffect = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Battle/Effect/particle thunder"));
                    break;
            }

            if (addEffect != null)
            {
                addEffect.transform.parent = ball.transform;
                addEffect.transform.localPosition = Vector3.zero;
                addEffect.transform.localScale = Vector3.one;
            }
        }
        else
        {
            switch (attr)
            {
                case (int)CardData.Attr.WATER: //NOTE: Water
                    ball.gameObject.GetComponent<exSpriteAnimation>().Play("ball_water");
                    break;
                case (int)CardData.Attr.THUNDER: //NOTE: Thunder
                    ball.gameObject.GetComponent<exSpriteAnimation>().Play("ball_thunder");
                    break;
                default: break;
            }
        }
        isEnd = false;
    }

    public void OnUpdate()
    {
        int i = 0;

        // With lineVertexNum 4, vertices 0 to 2 get posOld[2], posOld[1] and posOld[0] (oldest to
        // newest) and vertex 3 gets the live position. The history then shifts down one slot and
        // the live position is stored at index 0, so the tail lags up to three updates behind.
        for (i = 0; i < lineVertexNum - 1; ++i)
        {
            line.SetPosition(i, posOld[lineVertexNum - 2 - i]);
        }
        line.SetPosition(lineVertexNum - 1, ball.transform.position);

        for (i = (lineVertexNum - 2); i > 0; i--)
        {
            posOld[i] = posOld[i - 1];
        }
        posOld[0] = ball.transform.position;
    }

    private void OnComplete()
    {
        // Unparenting lets the particle effect outlive the ball being deactivated or destroyed.
        if (addEffect != null)
        {
            addEffect.transform.parent = null;
        }

        Utils.DeactivateChildren(this.gameObject, false);

        // An empty message means no callback. The card is preferred as receiver, so completeTarget
        // is used only when card is null.
        if (completeCardMessage != string.Empty)
        {
            if (card != null)
            {
                card.SendMessage(completeCardMessage, completeParam);
            }
            else
            {
                completeTarget.SendMessage(completeCardMessage, completeParam);
            }
        }

        // Set after the message is sent, so anything polling IsEnd sees completion only after the
        // receiver has handled it.
        isEnd = true;
    }

    public void Cleanup()
    {
        // References are nulled after destroying, so the call from OnDestroy after an explicit
        // Cleanup does nothing.
        if (ball != null)
        {
            Destroy(ball);
            ball = null;
        }
        if (line != null)
        {
            Destroy(line.gameObject);
            line = null;
        }
    }

    public bool IsEnd
    {
        get { return this.isEnd; }
        set { this.isEnd = value; }
    }

    void OnDestroy()
    {
        Cleanup();
    }
}
