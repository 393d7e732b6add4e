/*
 * Keeps the top status bar in step with PlayersStatus. Update calls RefreshParams every frame: the
 * stamina gauge and the experience gauge (only when experience changes) are redrawn each time,
 * while labels, the present badge, the VIP panel and the monthly items are rebuilt only after
 * RefreshTopMenu sets IsRefresh. Update also disables the menu buttons while a network request is
 * running, and bobs MenuMagic while dayReAction is positive. Initialize must cache the button
 * components before Update runs. Init captures the recovery-time prefix before RefreshParams
 * overwrites that label.
 */
using UnityEngine;

public class TopMenuManager : EL_Singleton<TopMenuManager>
{
    [SerializeField]
    private UnityEngine.GameObject m_normalMenuRoot;

#region const
    public enum EventUIType {
        PERSONAL,
        TEAM,
        MAX,
    }
    private static readonly string[] m_evUISpriteName = {
        "txt_individualrank3", //暫定
        "txt_teamrank1", //暫定
    };
#endregion

    #region value
    public SysFontText Name;
    public exSpriteFont Money;
    public exSpriteFont Stamina;
    public exSpriteFont Crystal;
    public exSpriteFont Level;
    public SysFontText GuildRank;
    public exSpriteFont RecoveryTime;
    public GameObject StaminaGauge;

    public GameObject ExpGauge;
    /// <summary>
    /// Last experience value drawn. The gauge rotation is recomputed only when PlayersStatus.Exp
    /// differs from this.
    /// </summary>
    private int exp_bk;    


    public string[] RankName;

    [SerializeField]
    private exSpriteFont m_evStaminaHead;
    [SerializeField]
    private exSpriteFont m_evStamina;
    [SerializeField]
    private exSpriteFont m_evCrystal;
    [SerializeField]
    private exSpriteFont m_evRecoveryTime;
    [SerializeField]
    private GameObject m_evStaminaGauge;
    [SerializeField]
    private GuildEventRankCtrl m_evRankCtrl;
    [SerializeField]
    private exSpriteFont m_evRankPoint;
    [SerializeField]
    private exSprite m_evRankHead;
    [SerializeField]
    private exSpriteFont m_evRankText;

    private EventUIType m_uiType;
    private int m_evRank;
    private int m_evOldRank;
    private int m_evPoint;
    private int m_evOldPoint;

    public GameObject Menu;
    
    private GameObject obj_badge;      
    private bool IsRefresh;
    private EX2D_Button menuButton;
    public GameObject MenuMi;//牛肉
    private EX2D_Button menuButtonMi;
    public GameObject MenuMagic;//魔法
    private EX2D_Button menuButtonMagic;
    /// <summary>
    /// One object per VIP level 0–4. RefreshParams activates exactly one and takes menuButtonVip
    /// from it.
    /// </summary>
    public GameObject[] MenuVip = new GameObject[5];    
    private EX2D_Button menuButtonVip;
    [SerializeField]
    private EX2D_Button m_monthlyButton;
    [SerializeField]
    private GameObject[] m_monthlyItem = new GameObject[3];
    [SerializeField]
    private GameObject m_ticketWindow;
    [SerializeField]
    private exSpriteFont m_ticketText;

    /// <summary>
    /// Direction MenuMagic moves each frame: +1 up, −1 down. Update flips it at the bounds.
    /// </summary>
    private int lookat = 1;
    private bool m_isNormalMenu = true;
    /// <summary>
    /// The label's original text, saved by Init and used as the prefix for the remaining-time
    /// string.
    /// </summary>
    private string recoverytimetitle = string.Empty;
    
    #endregion

    /// <summary>
    /// Requests a full label rebuild on the next RefreshParams call, which happens on the next
    /// Update.
    /// </summary>
    public void RefreshTopMenu()
    {
        IsRefresh = true;
    }

    // Use this for initialization
    protected override void Initialize()
    {
        // Starting with IsRefresh true makes the first RefreshParams fill the labels and assign
        // menuButtonVip, which Update dereferences right after.
        IsRefresh = true;
        menuButton = Menu.GetComponent<EX2D_Button>();
        Debug.Log("Platform.Instance.getPlatformId() = " + Singleton<Platform>.Instance.getPlatformId());
        menuButtonMi = MenuMi.GetComponent<EX2D_Button>();
        // MenuMi stays active only when the platform id is 17. MenuMagic always starts hidden
        // until Update sees dayReAction > 0.
        if (Singleton<Platform>.Instance.getPlatformId()!=17)
        {
            MenuMi.SetActive(false);
        }
        menuButtonMagic = MenuMagic.GetComponent<EX2D_Button>();
        MenuMagic.SetActive(false);
    }

    public void Init(bool isNormalMenu)
    {
        recoverytimetitle = RecoveryTime.text;
        resetMenu(isNormalMenu);
    }
    private void resetMenu(bool isNormalMenu)
    {
        m_isNormalMenu = isNormalMenu;
        m_normalMenuRoot.SetActive(m_isNormalMenu);
        RefreshParams();
    }

    //通常時とイベント時の切り替え
    public void ChangeMenuType(bool isNormalMenu)
    {
        // Returns early when the mode is unchanged, so only a real switch toggles the root and
        // re-runs RefreshParams.
        if (m_isNormalMenu == isNormalMenu) return;

        resetMenu(isNormalMenu);
    }

    // Use this for initialization
    void Start()
    {
    }

    #region Update
    // Update is called once per frame
    void Update()
    {
        RefreshParams();
        // While a request is in flight, every top button is disabled so no second request can
        // start.
        bool btn = NetworkRequestManager.GetInstance().isConnecting();
        menuButton.ButtonEnable = !btn;
        menuButtonMi.ButtonEnable = !btn;

        
        if (EL_Singleton<PlayersStatus>.GetInstance().dayReAction > 0)
        {
            MenuMagic.SetActive(true);
            menuButtonMagic.ButtonEnable = !btn;
            // Bobs between 43 and 63 on Y, one unit per frame. For example, at 63 lookat becomes
            // −1, so the next position is 62, and so on down to 43.
            if (MenuMagic.transform.localPosition.y >= (12 + 51))
            {
                lookat = -1;
            }
            else if (MenuMagic.transform.localPosition.y <= (126 - 83))
            {
                lookat = 1;
            }
            Vector3 v3 = new Vector3(MenuMagic.transform.localPosition.x, MenuMagic.transform.localPosition.y + lookat, MenuMagic.transform.localPosition.z);
            MenuMagic.transform.localPosition = v3;
        }
        else
        {
            MenuMagic.SetActive(false);
        }
        
        // menuButtonVip is reassigned by RefreshParams earlier in the same call whenever the VIP
        // level is re-read.
        menuButtonVip.ButtonEnable = !btn;
    }
    #endregion

    private void RefreshParams()
    {
        PlayersStatus player_status = EL_Singleton<PlayersStatus>.GetInstance();

        // The gauge spans 138 degrees across the current level. For example, start 100, max 200
        // and exp 150 give 138 × 50 / 100 = 69 degrees.
        if (exp_bk != player_status.Exp)
        {
            Debug.Log("-------------Exp:" + player_status.Exp);
            Debug.Log("----------MaxExp:" + player_status.MaxExp);
            Debug.Log("NowLevelStartExp:" + player_status.NowLevelStartExp);
            ExpGauge.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, (138f * (player_status.Exp - player_status.NowLevelStartExp) / (player_status.MaxExp - player_status.NowLevelStartExp))));
            exp_bk = player_status.Exp;
        }

        //ステータス情報の更新
        if (IsRefresh)
        {
            IsRefresh = false;
            Debug.Log("-------------refresh!");
            GuildRank.Text = player_status.UserRankName;
            Name.Text = player_status.UserName;

            // "#,0" adds group separators with no decimals, so 1234567 shows as 1,234,567.
            Money.text = player_status.Money.ToString("#,0");
            Money.Commit();

            Crystal.text = player_status.Crystal.ToString("#,0");
            Crystal.Commit();

            Level.text = player_status.Level.ToString();
            Level.Commit();



            // The badge is destroyed and rebuilt on each refresh. It is recreated only when
            // PresentNum > 0, so a zero count leaves no badge.
            Destroy(obj_badge);

            if (player_status.PresentNum > 0)
            {
                obj_badge = (GameObject)Instantiate(Resources.Load("Prefabs/System/Badge"));
                obj_badge.transform.parent = Menu.transform;
                obj_badge.transform.localPosition = new Vector3(0, -45, -1);
                obj_badge.GetComponent<Badge>().SetNumber(player_status.PresentNum, 99);
            }

            int vipLevel = EL_Singleton<PlayersStatus>.GetInstance().VipLevel;

            //VIP PANEL
            if (vipLevel >= 0 && vipLevel < 5) {

            } else {
                vipLevel = 0;
            }
            for (int i = 0; i < 5; ++i) {
                if (i == vipLevel) {
                    MenuVip[i].SetActive(true);
                } else {
                    MenuVip[i].SetActive(false);
                }
            }
            menuButtonVip = MenuVip[vipLevel].GetComponent<EX2D_Button>();
            // The monthly button is enabled if a claim is available today and any of the three
            // passes is owned. Each item icon shows only for its own pass.
            m_monthlyButton.ButtonEnable = EL_Singleton<PlayersStatus>.GetInstance().CanGetVipCrystalToday && (
                                                    EL_Singleton<PlayersStatus>.GetInstance().HasMOON ||
                                                    EL_Singleton<PlayersStatus>.GetInstance().HasGOLD ||
                                                    EL_Singleton<PlayersStatus>.GetInstance().HasDIAMOND);
            m_monthlyItem[0].SetActive(EL_Singleton<PlayersStatus>.GetInstance().CanGetVipCrystalToday && EL_Singleton<PlayersStatus>.GetInstance().HasMOON);
            m_monthlyItem[1].SetActive(EL_Singleton<PlayersStatus>.GetInstance().CanGetVipCrystalToday && EL_Singleton<PlayersStatus>.GetInstance().HasGOLD);
            m_monthlyItem[2].SetActive(EL_Singleton<PlayersStatus>.GetInstance().CanGetVipCrystalToday && EL_Singleton<PlayersStatus>.GetInstance().HasDIAMOND);
        }


        //体力に関する動きは常時表示する
        if (player_status.StaminaView <= player_status.MaxStamina)
        {
            Vector3 vStamina = new Vector3((player_status.MaxStamina <= 0) ? 0 : (float)player_status.StaminaView / player_status.MaxStamina, 1f, 1f);
            StaminaGauge.transform.localScale = vStamina;

            string stamina = player_status.StaminaView + "/" + player_status.MaxStamina;
            Stamina.text = stamina;
            Stamina.Commit();

            string recoveryTime = string.Empty;

            // At full stamina the recovery label is cleared.
            if (player_status.StaminaView != player_status.MaxStamina)
            {
                recoveryTime = recoverytimetitle + player_status.FullHealingTimeStr;
            }
            RecoveryTime.text = recoveryTime;
            RecoveryTime.Commit();
        }

        if (!m_isNormalMenu)
        {
        }
      
    }

    #region TopMenu

    public void SetTitketWindow(bool isShow)
    {
        if (isShow)
        {
            m_ticketWindow.SetActive(true);
            // Shows the current GachaBoxPoint, for example "x 3".
            m_ticketText.text = string.Format("x {0}", EL_Singleton<PlayersStatus>.GetInstance().GachaBoxPoint);
            m_ticketText.Commit();
        }
        else
        {
            m_ticketWindow.SetActive(false);
        }
    }
	#endregion //TopMenu
}
