/*
 * Shows one card slot in a picture-book grid. setCard fills the slot with an icon, attribute
 * frame, rarity badge, evolution stamp and number, while setUnknownCard shows a placeholder and
 * turns off tapping. Callers register press and release callbacks and a touch check with
 * setTouchAction, and a status viewer with setViewStatus. OnPressed and OnReleased record the
 * touch position; a release that passes the check on an enabled icon plays a sound and passes the
 * card ID to the viewer.
 */
using UnityEngine;

public class PictBookCardIcon : MonoBehaviour {

    [SerializeField]
    private GameObject m_icon;
    [SerializeField]
    private exSprite m_frame;
    [SerializeField]
    private GameObject m_gray;
    [SerializeField]
    private GameObject m_ssCardEffect;
    [SerializeField]
    private exSprite m_evolStamp;
    [SerializeField]
    private exSprite m_rarity;
    [SerializeField]
    private exSpriteFont m_cardIDText;
    [SerializeField]
    private EX2D_Button m_viewStatusButton;
    [SerializeField]
    private exSprite m_iconGray;

    private Vector3 m_touchPos;
    private int m_cardID;
    private System.Action<int> m_viewStatus;
    private System.Action<PictBookCardIcon> m_touchPressAction;
    private System.Action<PictBookCardIcon> m_touchReleaseAction;
    private System.Func<bool> m_checkTouch;

    /// <summary>
    /// Indexed by the integer value of Consts.RARITY; slot 0 is null, so a rarity value of 0 has no
    /// sprite name, and value 9 maps to "rare_SS".
    /// </summary>
    private static readonly string[] RareTexNameTable =
    {
        null, "rare_C", "rare_Cplus", "rare_B", "rare_Bplus",
        "rare_A", "rare_Aplus", "rare_S", "rare_Splus", "rare_SS"
    };

    /// <summary>
    /// Indexed directly by attr, so attr must be 0, 1 or 2; for example attr 1 selects
    /// "own_frame1".
    /// </summary>
    private static readonly string[] AttrTexNameTable = {
        "own_frame3", "own_frame1", "own_frame2"
    };

    /// <summary>
    /// Cleared by setUnknownCard so that releases on a placeholder never reach the status viewer;
    /// setCard sets it again.
    /// </summary>
    private bool isIconEnable = true;

    public Vector3 GetTouchPos()
    {
        return m_touchPos;
    }

    public int GetCardID()
    {
        return m_cardID;
    }

    public void setCard(int index, int cardID, Texture2D icon, int attr, bool isRace, Consts.RARITY rare)
    {
        m_evolStamp.gameObject.SetActive(true);
        m_rarity.gameObject.SetActive(true);
        // A null icon falls back to a generic background texture loaded from Resources, so the
        // slot is never left without a texture.
        if (icon == null)
        {
            m_icon.SetActive(true);
            m_icon.renderer.material.mainTexture = (Texture2D)Resources.Load("Textures/PictBook/own_frame4bg2");
        }
        else
        {
            m_icon.SetActive(true);
            m_icon.renderer.material.mainTexture = icon;
        }
        setAttrTex(attr);
        setRace(isRace);
        setRareTex(rare);
        // The effect shows only for SS and higher, by comparing enum values.
        m_ssCardEffect.SetActive(rare >= Consts.RARITY.SS);
        m_cardID = cardID;
        // D4 pads the index to four digits, so 7 becomes "No.0007".
        m_cardIDText.text = string.Format("No.{0:D4}", index);
        isIconEnable = true;
    }

    /// <summary>
    /// Behaves like the six-argument overload but always blanks the number text; when isShow is
    /// false it also creates a gray overlay prefab under the icon, offset 2 up and 10 back in z
    /// from the icon's local position, and stores it in m_gray.
    /// </summary>
    public void setCard(int index, int cardID, Texture2D icon, int attr, bool isRace, Consts.RARITY rare,bool isShow)
    {
        setCard(index, cardID, icon, attr, isRace, rare);
        m_cardIDText.text = string.Empty;
        if (!isShow)
        {
            GameObject giftCard = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Gacha/GachaBoxBookCardGray"));
            giftCard.transform.parent = m_icon.transform;
            giftCard.transform.localPosition = new Vector3(m_icon.transform.localPosition.x, m_icon.transform.localPosition.y + 2f, m_icon.transform.localPosition.z - 10f);
            m_gray = giftCard;
        }
    }

    public void setUnknownCard(int index)
    {
        m_evolStamp.gameObject.SetActive(false);
        m_rarity.gameObject.SetActive(false);
        m_icon.SetActive(true);
        m_icon.renderer.material.mainTexture = (Texture2D)Resources.Load("Textures/PictBook/own_frame4bg");
        // The frame must be reset here because setAttrTex is not called for unknown cards.
        m_frame.SetSprite(m_frame.atlas, m_frame.atlas.GetIndexByName("own_frame4"));
        m_ssCardEffect.SetActive(false);
        m_cardID = 0;
        m_cardIDText.text = string.Format("No.{0:D4}",index);
        isIconEnable = false;
    }

    public void setViewStatus(System.Action<int> _action )
    {
        m_viewStatus = _action;
    }
    public void setTouchAction(System.Action<PictBookCardIcon> pressAct, System.Action<PictBookCardIcon> releaseAct,
                                System.Func<bool> chkTouch)
    {
        m_touchPressAction = pressAct;
        m_touchReleaseAction = releaseAct;
        m_checkTouch = chkTouch;
    }

    void Start () {

    }
    
    void Update () {
    }

    private void setAttrTex(int attr)
    {
        m_frame.SetSprite(m_frame.atlas, m_frame.atlas.GetIndexByName(AttrTexNameTable[attr]));
    }

    private void setRace(bool isRace)
    {
        m_evolStamp.gameObject.SetActive(isRace);
    }

    private void setRareTex(Consts.RARITY rare)
    {
        m_rarity.SetSprite(m_rarity.atlas, m_rarity.atlas.GetIndexByName(RareTexNameTable[(int)rare]));
    }

 
    void OnPressed(Vector3 pos)
    {
        m_touchPos = pos;
        if (m_touchPressAction != null)
            m_touchPressAction(this);
    }

    void OnReleased(Vector3 pos)
    {
        m_touchPos = pos;
        // Both the release callback and the touch check must be set; if either is null, a release
        // does nothing at all.
        if (m_touchReleaseAction != null && m_checkTouch != null)
        {
            m_touchReleaseAction(this);
            // The release callback runs before m_checkTouch, so the check sees whatever state that
            // callback leaves.
            if (m_checkTouch() && isIconEnable)
            {
                EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Decide);
                if (m_viewStatus != null)
                {
                    m_viewStatus(m_cardID);
                }
            }
        }
    }
}
