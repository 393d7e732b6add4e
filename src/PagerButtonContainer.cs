/*
 * Drives the pager strip above the card list. It shows the owned-card count and the page count as
 * text from CardManager, and shows a sort button whose label sprite follows CardManager's sort
 * mode. It also holds buttons that forward page moves, jumps to the first and last page, and list
 * shifts to CardManager, each ignored while touch is locked. Update redraws the sort button every
 * frame and refreshes both counters whenever CardManager raises its list-page flag. Start blinks
 * the card counter red when the owned count exceeds the maximum.
 */
using UnityEngine;

/// <summary>
/// pager用ボタンについての処理をまとめた部品クラス
/// </summary>
/// 
public class PagerButtonContainer : MonoBehaviour {

    [SerializeField] GameObject m_topButton;
    /// <summary>
    /// Sprite and button components of the top and last buttons are fetched lazily from the
    /// serialized GameObjects and cached by the getters below.
    /// </summary>
    exSprite m_topButtonSprite;
    EX2D_Button m_topButtonObj;
    [SerializeField] GameObject m_lastButton;
    exSprite m_lastButtonSprite;
    EX2D_Button m_lastButtonObj;

    // 紐部品
    // カード所持数
    public exSpriteFont cardCount;
    // ページ数
    public exSpriteFont pagerCount;
    // ソート用テキスト
    public exSprite sortText;
    public exSprite sortButton;
    /// <summary>
    /// Sort mode whose label is currently shown, compared each frame so the label sprite is
    /// reloaded only when CardManager's mode actually changes.
    /// </summary>
    private int sortModeDump;
    /// <summary>
    /// ソート変更ボタンの機能をセットします。
    /// なお、テキストは3種類、ボタン部は1種類用意されています。
    /// 具体的には
    /// ソートボタン上にあるものがテキストで、ことなる種類を表示することでごまかしています。
    /// </summary>
    private EX2D_Button sortButtonEx2dButton;

    /// <summary>
    /// m_topButton must be assigned in the inspector; the first call fetches the component and
    /// later calls reuse the cached reference.
    /// </summary>
    exSprite getTopButtonSprite()
    {
        if (m_topButtonSprite == null)
        {
            m_topButtonSprite = (exSprite)m_topButton.GetComponent(typeof(exSprite));
        }
        return m_topButtonSprite;
    }

    EX2D_Button getTopButtonObj()
    {
        if (m_topButtonObj == null)
        {
            m_topButtonObj = (EX2D_Button)m_topButton.GetComponent(typeof(EX2D_Button));
        }
        return m_topButtonObj;
    }

    exSprite getLastButtonSprite()
    {
        if (m_lastButtonSprite == null)
        {
            m_lastButtonSprite = (exSprite)m_lastButton.GetComponent(typeof(exSprite));
        }
        return m_lastButtonSprite;
    }

    EX2D_Button getLastButtonObj()
    {
        if (m_lastButtonObj == null)
        {
            m_lastButtonObj = (EX2D_Button)m_lastButton.GetComponent(typeof(EX2D_Button));
        }
        return m_lastButtonObj;
    }

    void Start()
    {
        // ////////////////////////
        // 紐部品のセット部分
        // ////////////////////////
        // カード数
        cardCount.text = EL_Singleton<CardManager>.GetInstance().GetPagerText_CardsCount();
        cardCount.Commit();

        // pager数
        pagerCount.text = EL_Singleton<CardManager>.GetInstance().GetPagerText_PagerCount();
        pagerCount.Commit();

        // Must be fetched before SortButtonUpdate, whose post-tutorial branch writes ButtonEnable
        // on it.
        sortButtonEx2dButton = sortButton.GetComponent<EX2D_Button>();

        // Recording the mode before drawing its text keeps the first Update from redrawing the
        // same label.
        sortModeDump = getSortMode();
        setSpriteSortText(sortText, getSortText());
        SortButtonUpdate();

        SetAlphaAnimation();
    }

    void SortButtonUpdate(){
        // While tutorial status is 21 or lower, the sort sprites are only hidden and ButtonEnable
        // is not cleared; OnSortButton checks the same threshold to ignore taps.
        if (EL_Singleton<CardTutorial>.GetInstance().getTutorialStatus() <= 21){
            sortText.enabled = false;
            sortText.Commit();
            sortButton.enabled = false;
            sortButton.Commit();
        }
        else {
            sortButtonEx2dButton.ButtonEnable = true;

            sortText.enabled = true;
            sortText.color = Color.white;
            sortText.Commit();
            sortButton.enabled = true;
            sortButton.color = Color.white;
            sortButton.Commit();

            // For example, if the mode goes from 0 to 1, the new label sprite is set once, and
            // later frames see sortModeDump already equal to 1.
            if (sortModeDump != getSortMode())
            {
                setSpriteSortText(sortText, getSortText());
                sortModeDump = getSortMode();                
            }
        }
    }

    /// <summary>
    /// ソートボタンの有効化をUpdate内で行います。
    /// <para>ソートボタンは通常初期状態では無効化</para>
    /// <para>チュートリアル突破後に最初の指から有効化しています。</para>
    /// <para>チュートリアル戦を終えてからのプレイヤー操作が必要なところで使います。</para>
    /// </summary>
    void Update()
    {
        SortButtonUpdate();
        // The flag is cleared right after it is seen, so each raised flag causes exactly one
        // refresh of both counters.
        if (EL_Singleton<CardManager>.GetInstance().getListPageUpdate())
        {
            EL_Singleton<CardManager>.GetInstance().ListPageUpdate_false();
            // カード数
            cardCount.text = EL_Singleton<CardManager>.GetInstance().GetPagerText_CardsCount();
            cardCount.Commit();

            // pager数
            pagerCount.text = EL_Singleton<CardManager>.GetInstance().GetPagerText_PagerCount();
            pagerCount.Commit();
        }
    }

    // ////
    // 変更部分
    // ////
    private int getSortMode()
    {
        int sortMode = EL_Singleton<CardManager>.GetInstance().getSortMode();
        return sortMode;
    }

    private string getSortText()
    {
        string sortText = EL_Singleton<CardManager>.GetInstance().getSortText();
        return sortText;
    }


    /// <summary>
    /// filename is an atlas entry name; CardManager.getSortText supplies it for the current sort
    /// mode.
    /// </summary>
    private void setSpriteSortText(exSprite sprite, string filename)
    {
        sprite.SetSprite(sprite.atlas, sprite.atlas.GetIndexByName(filename));
        sprite.Commit();
    }

    // カードリストを前ページに移動
    void OnButtonLeft(EX2D_Button button)
    {
        if (EL_Singleton<CardManager>.GetInstance().isTouchLocked())
        {
            return;
        }

        Debug.Log("OnButtonLeft");
        EL_Singleton<CardManager>.GetInstance().CardList_BackPage();
    }
    // カードリストを次ページに移動
    void OnButtonRight(EX2D_Button button)
    {
        if (EL_Singleton<CardManager>.GetInstance().isTouchLocked())
        {
            return;
        }

        Debug.Log("OnButtonRight");
        EL_Singleton<CardManager>.GetInstance().CardList_NextPage();
    }

    /// <summary>
    /// ソートボタンで整頓ダイアログを呼び出す
    /// </summary>
    void OnSortButton(EX2D_Button button)
    {
        //ソートボタンの有効獲得がチュートリアルの進行の証明です
        if (EL_Singleton<CardTutorial>.GetInstance().getTutorialStatus() <= 21)
        {
            return;
        }

        if (EL_Singleton<CardManager>.GetInstance().getIsCardStatusView())
        {
            return;
        }

        //送信直後操作不能化
        if (EL_Singleton<CardManager>.GetInstance().GetIsSubmitBack())
        {
            return;
        }

        if (EL_Singleton<CardManager>.GetInstance().isTouchLocked())
        {
            return;
        }

        Debug.Log("getSortMode  ------  :" + getSortMode());
        Debug.Log("OnSortButton");
        if (!EL_Singleton<CardManager>.GetInstance().getIsRendaSafe() )
        {
            Debug.Log("Hit!!!!!!!!!!!!!!!!!");
            EL_Singleton<CardManager>.GetInstance().openSortDialog();
        }
    }

    void OnTopButton(EX2D_Button btn)
    {
        if (EL_Singleton<CardManager>.GetInstance().isTouchLocked())
        {
            return;
        }

        EL_Singleton<CardManager>.GetInstance().setIconPage(0);
    }

    void OnLastButton(EX2D_Button btn)
    {
        if (EL_Singleton<CardManager>.GetInstance().isTouchLocked())
        {
            return;
        }

        // Jumps to the page index returned by GetPagerLimit, the counterpart of page 0 used by the
        // top button.
        EL_Singleton<CardManager>.GetInstance().setIconPage(EL_Singleton<CardManager>.GetInstance().GetPagerLimit());
    }

    /// <summary>
    /// Hides the sprite and turns off button input together, so a hidden top button cannot be
    /// tapped.
    /// </summary>
    public void setTopButton(bool isEnable)
    {
        getTopButtonSprite().enabled = isEnable;
        getTopButtonSprite().Commit();

        getTopButtonObj().ButtonEnable = isEnable;
    }

    /// <summary>
    /// Same pairing for the last-page button: visibility and input are always set from the same
    /// flag.
    /// </summary>
    public void setLastButton(bool isEnable)
    {
        getLastButtonSprite().enabled = isEnable;
        getLastButtonSprite().Commit();

        getLastButtonObj().ButtonEnable = isEnable;
    }

    void OnButtonPressed(Vector3 dest)
    {
        Debug.Log("xx--OnButtonPressed--xx");
    }

    /// <summary>
    /// 所持限界に来た場合、カウンタが明滅する処理
    /// </summary>
    void SetAlphaAnimation()
    {
        //現在の総所持数が最大所持数に達しているかを判定
        if (IsCardLimitOver())
        {
            //iTweenを用いて時間経過でアニメーションさせる
            iTween.ValueTo(gameObject, iTween.Hash(
                "from", 0.9f,
                "to", 0.0f,
                "time", 0.5f,
                "onupdate", "UpdateFontColor",
                "looptype", iTween.LoopType.pingPong
            ));

        }
        else
        {
            //色をリセット
            ResetFontColor(1.0f);
        }



    }

    /// <summary>
    /// Called by iTween by name through onupdate, so renaming this method stops the blink; both
    /// gradient ends are set red with the tweened alpha.
    /// </summary>
    void UpdateFontColor(float param)
    {
        cardCount.topColor = new Color(1.0f, 0.0f, 0.0f, param);
        cardCount.botColor = new Color(1.0f, 0.0f, 0.0f, param);
        cardCount.Commit();
    }

    /// <summary>
    /// フォント色を通常色にリセットさせるAPIです
    /// </summary>
    void ResetFontColor(float param)
    {
        cardCount.topColor = new Color(1.0f, 1.0f, 1.0f, param);
        cardCount.botColor = new Color(1.0f, 1.0f, 1.0f, param);
        cardCount.Commit();
    }

    /// <summary>
    /// カード所持最大数の取得
    /// </summary>
    /// <returns>カード所持最大数</returns>
    int GetCardCountLimitter()
    {
        PlayersStatus ps = EL_Singleton<PlayersStatus>.GetInstance();
        return ps.UserCardLimitNum;
    }

    /// <summary>
    /// 所持カードの総数の取得
    /// </summary>
    /// <returns>所持カードの総数</returns>
    int GetNowCardCount()
    {
        PlayersStatus ps = EL_Singleton<PlayersStatus>.GetInstance();

        return ps.UserNowCard;
    }

    /// <summary>
    /// 所持カードの最大総数を取得
    /// </summary>
    /// <returns>所持カードの最大総数</returns>
    int GetMaxCardCount()
    {
        PlayersStatus ps = EL_Singleton<PlayersStatus>.GetInstance();

        return ps.UserMaxCard;
    }

    /// <summary>
    /// 所持数が最大に達した場合真
    /// </summary>
    bool IsCardLimitOver()
    {
        if (GetNowCardCount() > GetMaxCardCount())
        {
            return true;
        }

        return false;
    }


    /// <summary>
    /// Forwards 2 to cardListMove; OnLHit forwards 1. Both are ignored while touch is locked.
    /// </summary>
    void OnRHit(EX2D_Button button)
    {
        if (EL_Singleton<CardManager>.GetInstance().isTouchLocked())
        {
            return;
        }
        Debug.Log("OnRHit");
        EL_Singleton<CardManager>.GetInstance().cardListMove(2);
    }
    void OnLHit(EX2D_Button button)
    {
        if (EL_Singleton<CardManager>.GetInstance().isTouchLocked())
        {
            return;
        }
        Debug.Log("OnLHit");
        EL_Singleton<CardManager>.GetInstance().cardListMove(1);
    }
}
