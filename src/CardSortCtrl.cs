/*
 * Controls the card sort dialog. initialize reads the current sort style and direction from
 * CardManager and highlights the matching buttons. Each style button maps to a
 * CardManager.SORT_STYLE and goes through executeSort, which ignores presses while CardManager
 * reports a touch lock, disables the style and close buttons, requests the sort and moves the
 * highlight. The ascending and descending buttons change direction only when CardManager accepts
 * it, then re-run the current style. Closing is refused while locked and destroys the dialog after
 * notifying CardManager.
 */
using UnityEngine;

public class CardSortCtrl : MonoBehaviour
{
    [SerializeField]
    private GameObject m_sortNew;
    [SerializeField]
    private GameObject m_sortAtk;
    [SerializeField]
    private GameObject m_sortElem;
    [SerializeField]
    private GameObject m_sortCost;
    [SerializeField]
    private GameObject m_sortHp;
    [SerializeField]
    private GameObject m_sortLv;
    [SerializeField]
    private GameObject m_sortFav;
    [SerializeField]
    private GameObject m_sortRace;
    [SerializeField]
    private GameObject m_sortRarity;
    [SerializeField]
    private GameObject m_sortAscendig;
    [SerializeField]
    private GameObject m_sortDescending;
    [SerializeField]
    private EX2D_Button m_dialogClose;
    [SerializeField]
    private SysFontText m_sortMessage;
    /// <summary>
    /// Sort style as an int, set only in initialize; later changes update m_curObj, not this field.
    /// </summary>
    private int m_curSortMode;
    /// <summary>
    /// Button currently shown as selected; executeSort un-highlights it before moving the highlight
    /// to the new style's button.
    /// </summary>
    private GameObject m_curObj;

    //--------------------------------
    //	初期化処理
    //--------------------------------
    public void initialize()
    {
        //現在のソートモードを取得
        m_curSortMode = EL_Singleton<CardManager>.GetInstance().getSortMode();
        m_curObj = getObjFromMode(m_curSortMode);
        setButtonSprite(m_curObj, true);
        setButtonSprite(m_sortAscendig, EL_Singleton<CardManager>.GetInstance().getSortAscending());
        setButtonSprite(m_sortDescending, !EL_Singleton<CardManager>.GetInstance().getSortAscending());
        m_sortMessage.Text = GameString.GetString("CARD_SORT_MESSAGE");
    }

    //--------------------------------
    //	起動時処理
    //--------------------------------
    void Start()
    {

    }

    //--------------------------------
    //	更新処理
    //--------------------------------
    void Update()
    {

    }

    //--------------------------------
    //	閉じるボタン処理
    //--------------------------------
    private void onButtonClose()
    {
        //ソート中はコントロールできないようにしてますよ
        if (chkSortLock() == false)
        {
            EL_Singleton<CardManager>.GetInstance().closeSortDialog();
            // CardManager is told first, then this dialog's GameObject is destroyed.
            Destroy(this.gameObject);
        }
    }

    //--------------------------------
    //	各型ごとのソート呼び出し処理
    //--------------------------------
    private void onSortNew()
    {
        // The new-arrival button requests SORT_STYLE.NONE.
        executeSort(CardManager.SORT_STYLE.NONE);
    }
    private void onSortAttack()
    {
        executeSort(CardManager.SORT_STYLE.ATK);
    }
    private void onSortElement()
    {
        executeSort(CardManager.SORT_STYLE.ATTR);
    }
    private void onSortCost()
    {
        executeSort(CardManager.SORT_STYLE.COST);
    }
    private void onSortHp()
    {
        executeSort(CardManager.SORT_STYLE.HP);
    }
    private void onSortLevel()
    {
        executeSort(CardManager.SORT_STYLE.LV);
    }
    private void onSortFavorite()
    {
        executeSort(CardManager.SORT_STYLE.FAVORITE);
    }
    private void onSortRace()
    {
        executeSort(CardManager.SORT_STYLE.RACE);
    }
    private void onSortRarity()
    {
        executeSort(CardManager.SORT_STYLE.RARITY);
    }

    //--------------------------------
    //	昇順ソート
    //--------------------------------
    private void onSortAscending()
    {
        // Nothing changes unless setSortAscending returns true.
        if (EL_Singleton<CardManager>.GetInstance().setSortAscending(true) == true)
        {
            //通信中なので操作をロック
            setSortButtons(false);
            // The current style is read back from CardManager and requested again so the list
            // follows the new direction.
            executeSort((CardManager.SORT_STYLE)EL_Singleton<CardManager>.GetInstance().getSortMode());

            //ボタン表示の更新
            setButtonSprite(m_sortAscendig, true);
            setButtonSprite(m_sortDescending, false);
        }
    }

    //--------------------------------
    //	降順ソート
    //--------------------------------
    private void onSortDescending()
    {
        if (EL_Singleton<CardManager>.GetInstance().setSortAscending(false) == true)
        {
            //通信中なので操作をロック
            setSortButtons(false);
            executeSort((CardManager.SORT_STYLE)EL_Singleton<CardManager>.GetInstance().getSortMode());

            //ボタン表示の更新
            setButtonSprite(m_sortAscendig, false);
            setButtonSprite(m_sortDescending, true);
        }
    }

    //--------------------------------
    //	ソート呼び出し処理
    //--------------------------------
    private void executeSort(CardManager.SORT_STYLE mode)
    {
        //ソート中は操作できないようにしてますよ
        if (chkSortLock() == false)
        {
            //通信中なので操作をロック
            setSortButtons(false);
            // The style is requested as an int, and the highlight then moves even if the chosen
            // style is already the current one.
            EL_Singleton<CardManager>.GetInstance().reqSort((int)mode);

            //ボタン表示の更新
            setButtonSprite(m_curObj, false);
            m_curObj = getObjFromMode((int)mode);
            setButtonSprite(m_curObj, true);
        }
    }

    //--------------------------------
    //	ボタン画像の変更
    //--------------------------------
    private void setButtonSprite(GameObject obj, bool isEnable)
    {
        exSprite sprite = (exSprite)obj.GetComponent(typeof(exSprite));
        // The selected state uses the 4_btn_card_ok sprite at height 56, and the unselected state
        // uses 2_btn_sort at height 48.
        if (isEnable == true)
        {
            sprite.SetSprite(sprite.atlas, sprite.atlas.GetIndexByName("4_btn_card_ok"), false);
            //選択中の高さに設定
            sprite.height = 56.0f;
        }
        else
        {
            sprite.SetSprite(sprite.atlas, sprite.atlas.GetIndexByName("2_btn_sort"), false);
            //通常の高さに設定
            sprite.height = 48.0f;
        }
    }

    //--------------------------------
    //	ソートボタンロックチェック
    //--------------------------------
    private bool chkSortLock()
    {
        //通信中は操作をロックしてますよ
        if (EL_Singleton<CardManager>.GetInstance().isTouchLocked())
        {
            return true;
        }
        return false;
    }

    //--------------------------------
    //	モード別GameObject振り分け処理
    //--------------------------------
    private GameObject getObjFromMode(int mode)
    {
        // Any value outside NONE through RARITY, including MAX, falls back to the new-arrival
        // button.
        switch (mode)
        {
            case (int)CardManager.SORT_STYLE.NONE:
                return m_sortNew;
            case (int)CardManager.SORT_STYLE.ATK:
                return m_sortAtk;
            case (int)CardManager.SORT_STYLE.ATTR:
                return m_sortElem;
            case (int)CardManager.SORT_STYLE.COST:
                return m_sortCost;
            case (int)CardManager.SORT_STYLE.HP:
                return m_sortHp;
            case (int)CardManager.SORT_STYLE.LV:
                return m_sortLv;
            case (int)CardManager.SORT_STYLE.FAVORITE:
                return m_sortFav;
            case (int)CardManager.SORT_STYLE.RACE:
                return m_sortRace;
            case (int)CardManager.SORT_STYLE.RARITY:
                return m_sortRarity;
            default:
                return m_sortNew;
        }
    }

    //--------------------------------
    //	ソートボタンの操作ロック
    //--------------------------------
    public void setSortButtons(bool isEnable)
    {
        // Indices 0 to 8 cover NONE through RARITY, each mapping to its own button, so all nine
        // style buttons plus the close button are toggled; the ascending and descending buttons
        // are not.
        for (int i = 0; i < (int)CardManager.SORT_STYLE.MAX; i++)
        {
            EX2D_Button button = (EX2D_Button)getObjFromMode(i).GetComponent(typeof(EX2D_Button));
            button.ButtonEnable = isEnable;
        }
        m_dialogClose.ButtonEnable = isEnable;
    }
}
