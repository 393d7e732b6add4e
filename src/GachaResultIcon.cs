/*
 * Shows one card icon in the result list. setIconData stores the card id, applies the texture,
 * picks the rarity and attribute sprites from the name tables and toggles the evolution mark. A
 * callback registered with setDelegate receives the stored id when the button calls OnPressed, so
 * that id stays 0 until setIconData has run.
 */
using UnityEngine;

public class GachaResultIcon : MonoBehaviour
{

    //==============================================================
    // インスペクタからの設定項目
    //==============================================================
    [SerializeField]
    private GameObject m_icon = null;
    [SerializeField]
    private exSprite   m_attr = null;
    [SerializeField]
    private exSprite   m_rarity = null;
    [SerializeField]
    private GameObject m_evolMark = null;

    private System.Action<int> m_onPressed;

    private int m_cardID = 0;

    /// <summary>
    /// Indexed by the integer value of Consts.RARITY, so entry order must match the enum; slot 0
    /// holds null and has no sprite name.
    /// </summary>
    private static readonly string[] RareTexNameTable = {
                                                          null
                                                          ,"rare_C"
                                                          ,"rare_Cplus"
                                                          ,"rare_B"
                                                          ,"rare_Bplus"
                                                          ,"rare_A"
                                                          ,"rare_Aplus"
                                                          ,"rare_S"
                                                          ,"rare_SS"
                                                        };

    /// <summary>
    /// Indexed directly by the attribute number, so only 0, 1 and 2 are valid; any other value
    /// throws IndexOutOfRangeException.
    /// </summary>
    private static readonly string[] AttrTexNameTable = {
                                                          "own_frame3"
                                                          ,"own_frame1"
                                                          ,"own_frame2"
                                                        };

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// アイコンのデータを設定する
    /// </summary>
    /// <param name="cardID">カードＩＤ</param>
    /// <param name="tex">テクスチャ</param>
    /// <param name="rare">レア</param>
    /// <param name="attr">属性</param>
    /// <param name="isEvol">進化フラグ</param>
    public void setIconData(int cardID, Texture2D tex, Consts.RARITY rare, int attr, bool isEvol)
    {
        m_cardID = cardID;
        m_icon.renderer.material.mainTexture = tex;
        setRarity(rare);
        setAttribute(attr);
        m_evolMark.SetActive(isEvol);
    }

    /// <summary>
    /// 決定時のイベントの登録
    /// </summary>
    /// <param name="_onPressed">デリゲート</param>
    public void setDelegate(System.Action<int> _onPressed)
    {
        m_onPressed = _onPressed;
    }

    /// <summary>
    /// レアリティの設定
    /// </summary>
    /// <param name="rarity">レアリティ</param>
    void setRarity(Consts.RARITY rarity)
    {
        // Looks the sprite name up by rarity, resolves it to an index in the sprite's own atlas,
        // then swaps the sprite within that same atlas.
        m_rarity.SetSprite(m_rarity.atlas, m_rarity.atlas.GetIndexByName(RareTexNameTable[(int)rarity]), false);
    }

    /// <summary>
    /// 属性の設定
    /// </summary>
    /// <param name="attr">属性</param>
    void setAttribute(int attr)
    {
        m_attr.SetSprite(m_attr.atlas, m_attr.atlas.GetIndexByName(AttrTexNameTable[attr]), false);
    }

    /// <summary>
    /// Presses are ignored until a callback has been registered, so no null call is made.
    /// </summary>
    private void OnPressed(EX2D_Button button)
    {
        if (m_onPressed != null)
        {
            m_onPressed(m_cardID);
        }
    }
}
