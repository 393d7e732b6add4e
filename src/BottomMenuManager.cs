/*
 * Runs the bottom navigation bar. It highlights the button for the current menu and greys out and
 * disables buttons according to how far the player is in the tutorial. It adds count badges to the
 * gacha and friend buttons, shows the tournament and shop badges, and places a tutorial finger on
 * the button the tutorial points to. Init sets the menu and runs every refresh step, Refresh
 * repeats them without the finger, and OnMenuPressed changes scene and restyles the buttons. The
 * badge code reads the enable flags that ChangeButtonState writes, so ChangeButtonState has to run
 * first. Player state is read from the PlayersStatus singleton.
 */
using UnityEngine;

public class BottomMenuManager : EL_Singleton<BottomMenuManager>
{

    /// <summary>
    /// Each value is also an index into Button and ButtonName, so the button objects must be
    /// assigned in this order; NONE lies past the last button and means no button.
    /// </summary>
    public enum ID
    {
        QUEST,
        TOURNAMENT,
        CARD,
        GACHA,
        FRIEND,
        SHOP,

        NONE,
    }
	
	/// <summary>
	/// Values index the Badge array, and MAX sets its length.
	/// </summary>
	public enum BADGE_TYPE
    {
        GACHA,  // ガチャ
        FRIEND, // フレンド
		
        MAX,
    }
    /// <summary>
    /// Sprite name stems indexed by ID; ChangeButtonState appends "_on" or "_off" to pick the atlas
    /// entry, so Button must not be longer than this array.
    /// </summary>
    private string[] ButtonName = { "btn_quest", "btn_tournament", "btn_card", "btn_gacha", "btn_friend", "btn_shop" };
    /// <summary>
    /// Assigned in the inspector, one per ID in enum order, so SHOP is element 5.
    /// </summary>
    public GameObject[] Button;
    /// <summary>
    /// Badge objects instantiated by RefreshBottomMenuBadge; each refresh destroys them and builds
    /// them again.
    /// </summary>
    private GameObject[] Badge;
    /// <summary>
    /// The one tutorial finger instance; InvokeFinger destroys it before it creates another.
    /// </summary>
    private GameObject finger;
    //ネットワーク処理中は操作できないようにする為のボタンを押せなくするマスク
    [SerializeField]
    private GameObject obj_mask;
    //トーナメント用バッジ
    [SerializeField]
    private exSprite m_TournamentBadge;
    //ショップ用バッジ
    [SerializeField]
    private exSprite[] shopBadge;

    //ガチャスキップボタンを移動させる
    [SerializeField]
    private GameObject Button_SKIP_GACHA_ANIME = null;
    /// <summary>
    /// Decides which button gets its "_on" sprite, whether the gacha skip button is shown, and
    /// which button never receives the finger.
    /// </summary>
    private ID CurrentMenu;

    /// <summary>
    /// Default until Init or a menu press sets the real menu.
    /// </summary>
    protected override void Initialize()
    {
        CurrentMenu = ID.QUEST;
    }

    /// <summary>
    /// The order matters: ChangeButtonState sets the ButtonEnable flags, and RefreshBottomMenuBadge
    /// then reads them to decide which badges to show.
    /// </summary>
    public void Init(ID _CurrentMenu)
    {
        CurrentMenu = _CurrentMenu;
        ChangeButtonState();
        SetSkipGachaButtonState();
        RefreshBottomMenuBadge();
        RefreshTutorialFinger();
    }

    void Start()
    {
        PlayersStatus status = EL_Singleton<PlayersStatus>.GetInstance();
        if (status.newUI >= 1)
        {
            Camera cam = EL_Singleton<GameManager>.GetInstance().UICamera;
            Vector3 incPos = new Vector3();

            incPos.x = this.transform.localPosition.x;
            // Puts the bar 40 units above the bottom edge of the UI camera's orthographic view,
            // but never below -362; for example, size 320 gives -280, and size 480 gives -440,
            // which is clamped to -362.
            incPos.y = -cam.orthographicSize + 40;
            incPos.y = Mathf.Max(-362.0f, incPos.y);
            incPos.z = this.transform.localPosition.z;
            this.transform.localPosition = incPos;
        }
    }

    //ガチャのスキップ
    bool willMoveOut = false;
    /// <summary>
    /// Two-phase slide state for the skip button, set by OnSkipButtonPressed and cleared by Update
    /// once the button is back.
    /// </summary>
    bool willMoveIn = false;

    void Update()
    {
        //ネットワーク処理中なら操作できないようにする
        bool isConnecting = NetworkRequestManager.GetInstance().isConnecting();
        obj_mask.SetActive(isConnecting);

        // Update dereferences this every frame, so Button_SKIP_GACHA_ANIME must be assigned even
        // when the gacha menu is not shown.
        exSprite skipButtonSprite = Button_SKIP_GACHA_ANIME.GetComponent<exSprite>();

        if (willMoveOut)
        {
            // With t = 1, Lerp returns the target itself, so the button moves 10 world units right
            // per frame; from x = 200 it takes 11 frames to reach 310, and then the move-in phase
            // begins.
            if (skipButtonSprite.transform.position.x < 310.0f)
            {
                skipButtonSprite.transform.position = Vector3.Lerp(skipButtonSprite.transform.position,
                                                              new Vector3(skipButtonSprite.transform.position.x + 10.0f,
                                                                          skipButtonSprite.transform.position.y,
                                                                          skipButtonSprite.transform.position.z),
                                                              1.0f);
            }
            else
            {
                willMoveOut = false;
                willMoveIn = true;
            }
        }
        if (willMoveIn)
        {
            // This runs only while the button is still at or beyond 310, which is normally the
            // first move-in frame, so the button comes back showing the newly toggled on/off
            // sprite.
            if (skipButtonSprite.transform.position.x >= 310.0f)
            {
                SetSkipGachaButtonState();
            }
            // Moves 10 units left per frame until x is 200 or less, then clears both flags.
            if (skipButtonSprite.transform.position.x > 200.0f)
            {
                skipButtonSprite.transform.position = Vector3.Lerp(skipButtonSprite.transform.position,
                                                              new Vector3(skipButtonSprite.transform.position.x - 10.0f,
                                                                          skipButtonSprite.transform.position.y,
                                                                          skipButtonSprite.transform.position.z),
                                                              1.0f);
            }
            else
            {
                willMoveOut = false;
                willMoveIn = false;
            }           
        }        
    }

    /// <summary>
    /// Same as Init but keeps CurrentMenu and leaves the tutorial finger as it is.
    /// </summary>
    public void Refresh()
    {
        ChangeButtonState();
        SetSkipGachaButtonState();
        RefreshBottomMenuBadge();
    }

    //バッジをリフレッシュ
    public void RefreshBottomMenuBadge()
    {
        //生成済みのバッジ破棄
        if (Badge != null)
        {
            for (int i = 0; i < Badge.Length; i++)
            {
                Object.Destroy(Badge[i]);
                this.Badge[i] = null;
            }
        }

        // A fresh array each time, so a badge whose condition no longer holds is simply not
        // recreated.
        this.Badge = new GameObject[(int)BADGE_TYPE.MAX];

        //フレンドポイントに応じてバッジの数字を変化させる
        // - 変える場所 1 -
        int fpoint_standard = 200;// 増やすFCの値でアイコンを変化する時に変更する
        // Integer division gives one badge count per 200 friend points: 450 points give 2, and 199
        // give 0, which shows no badge.
        int fpoint_badge = EL_Singleton<PlayersStatus>.GetInstance().FriendPoint / fpoint_standard;
        
        // The badge appears only while the gacha button is enabled, which depends on
        // ChangeButtonState having just run.
        if (fpoint_badge > 0 && Button[(int)ID.GACHA].GetComponent<EX2D_Button>().ButtonEnable)
        {
            this.Badge[(int)BADGE_TYPE.GACHA] = (GameObject)Object.Instantiate(Resources.Load("Prefabs/System/Badge"));
            this.Badge[(int)BADGE_TYPE.GACHA].transform.parent = this.Button[(int)ID.GACHA].transform;
            // Sits 40 units above the button centre and 10 units toward the camera on z, so it
            // draws over the button.
            this.Badge[(int)BADGE_TYPE.GACHA].transform.localPosition = new Vector3(0.0f, 40.0f, -10.0f);
            this.Badge[(int)BADGE_TYPE.GACHA].GetComponent<Badge>().SetNumber(fpoint_badge, 99);
            // Commit is needed for the sprite font to show the new number.
            this.Badge[(int)BADGE_TYPE.GACHA].GetComponentInChildren<exSpriteFont>().Commit();
        }
        /// - 変える場所 1 ここまで-

        // - 変える場所 2 -
        //未配布のギフトの数に応じてバッジの数字を変化させる
        int taskCount = EL_Singleton<PlayersStatus>.GetInstance().MessageTotalNum;

        // Uses the same rule as the gacha badge: a positive count and an enabled button.
        if (taskCount > 0 && Button[(int)ID.FRIEND].GetComponent<EX2D_Button>().ButtonEnable)
        {
            this.Badge[(int)BADGE_TYPE.FRIEND] = (GameObject)Object.Instantiate(Resources.Load("Prefabs/System/Badge"));
            this.Badge[(int)BADGE_TYPE.FRIEND].transform.parent = this.Button[(int)ID.FRIEND].transform;
            this.Badge[(int)BADGE_TYPE.FRIEND].transform.localPosition = new Vector3(0.0f, 40.0f, -10.0f);
            this.Badge[(int)BADGE_TYPE.FRIEND].GetComponent<Badge>().SetNumber(taskCount, 99);
            this.Badge[(int)BADGE_TYPE.FRIEND].GetComponentInChildren<exSpriteFont>().Commit();
        }

        var playerStatus = EL_Singleton<PlayersStatus>.GetInstance();
        //大会イベント中かどうか
        bool isTrnmt = playerStatus.isTournamentEvent;
        //ボタンが有効かどうか
        bool buttonEnabled = Button[(int)ID.TOURNAMENT].GetComponent<EX2D_Button>().ButtonEnable;
        //フラグと共に描画の切り替えを行う
        m_TournamentBadge.gameObject.SetActive(isTrnmt && buttonEnabled);
        /// - 変える場所 2 ここまで-
        if (shopBadge != null &&
            shopBadge.Length > 0)
        {
            //ショップバッジ
            int shopStatus = playerStatus.shopStatus;
            // shopStatus is 1-based. A value n enables only shopBadge[n-1], and 0 or any value
            // above the array length hides all of them; for example, 2 with three badges enables
            // index 1 only.
            if (shopStatus > 0 &&
                shopStatus <= shopBadge.Length)
            {
                for (int i = 0; i < shopBadge.Length; i++)
                {
                    int currentShopStatus = shopStatus - 1;
                    if (i == currentShopStatus)
                    {
                        shopBadge[i].enabled = true;
                    }
                    else
                    {
                        shopBadge[i].enabled = false;
                    }
                }
            }
            else
            {
                for (int i = 0; i < shopBadge.Length; i++)
                {
                    shopBadge[i].enabled = false;
                }
            }
        }
    }
    
    private void RefreshTutorialFinger()
    {      
        // Clears the old finger before working out the target; InvokeFinger clears it again, which
        // is harmless because finger is already null.
        Object.Destroy(finger);
        finger = null;
        ID next_id = ID.NONE;
        // Maps the tutorial step to the menu button it directs the player to; steps not listed
        // leave NONE, which means no finger.
        Consts.TUTORIAL_ID t_id = (Consts.TUTORIAL_ID)EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId();
        int sub_id = EL_Singleton<PlayersStatus>.GetInstance().GetTutorialIdSub();       
        switch (t_id)
        {
            case Consts.TUTORIAL_ID.AREA_OPEN:
            case Consts.TUTORIAL_ID.AREA:
            case Consts.TUTORIAL_ID.BATTLE_1:
            case Consts.TUTORIAL_ID.EVENT_WIZ_CAT:
            case Consts.TUTORIAL_ID.EVENT_BOSS_BATTLE: {
                next_id = ID.QUEST;
                break;
            }
            case Consts.TUTORIAL_ID.CARD_1:
            case Consts.TUTORIAL_ID.CARD_2:
            case Consts.TUTORIAL_ID.CARD_DECK:
            case Consts.TUTORIAL_ID.CARD_POWERUP:
            case Consts.TUTORIAL_ID.CARD_SALE:
            case Consts.TUTORIAL_ID.CARD_EVOL_1:
            case Consts.TUTORIAL_ID.CARD_EVOL_2: {
                next_id = ID.CARD;
                break;
            }
            case Consts.TUTORIAL_ID.FRIEND: {
                next_id = ID.FRIEND;
                break;
            }
            case Consts.TUTORIAL_ID.TOURNAMENT: {
                next_id = ID.TOURNAMENT;
                break;
            }
            case Consts.TUTORIAL_ID.TOURNAMENT_CLEAR: {
                // At sub-step 0 the finger points to the tournament button, and at later sub-steps
                // it points to gacha, matching CheckButtonEnableTournament disabling that button
                // once sub_id is not 0.
                if (sub_id == 0) {
                    next_id = ID.TOURNAMENT;
                }
                else {
                    next_id = ID.GACHA;
                }
                break;
            }
        }
        // While the card editor is on the Decks category, the finger is hidden whatever the
        // tutorial step.
        if(EL_Singleton<EditCardManager>.GetInstance() != null && 
            EL_Singleton<EditCardManager>.GetInstance().CurrentCategory == EditCardBase.Category.Decks)
        {
            next_id = ID.NONE;
        }
        InvokeFinger(next_id);
    }

    /// <summary>
    /// Public entry that replaces the finger: it is not recreated for NONE or for the menu already
    /// open, so GetButton never receives NONE.
    /// </summary>
    public void InvokeFinger(ID _id)
    {
        Object.Destroy(finger);
        finger = null;

        if (_id == ID.NONE)
        {
            return;
        }
        if (_id == CurrentMenu)
        {
            return;
        }

        finger = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Tutorial/Finger"));

        GameObject Obj = GetButton(_id);
        finger.transform.parent = Obj.transform;
        // Parented to the button at its centre, 5 units toward the camera.
        finger.transform.localPosition = new Vector3(0.0f, 0.0f, -5.0f);
    }

    void ChangeButtonState()
    {
        // Assumes every Button element has an exSprite whose atlas holds both the "_on" and "_off"
        // names.
        for (int i = 0; i < Button.Length; i++)
        {
            exSprite sprite = Button[i].GetComponent<exSprite>();

            if (i == (int)CurrentMenu)
            {
                sprite.SetSprite(sprite.atlas, sprite.atlas.GetIndexByName(ButtonName[i] + "_on"), false);
                sprite.Commit();
            }
            else
            {
                sprite.SetSprite(sprite.atlas, sprite.atlas.GetIndexByName(ButtonName[i] + "_off"), false);
                sprite.Commit();
            }
        }

        // Only these five buttons are re-evaluated; the SHOP button keeps whatever enable state it
        // already has.
        SetButtonEnable(ID.QUEST, CheckButtonEnableQuest());
        SetButtonEnable(ID.TOURNAMENT, CheckButtonEnableTournament());
        SetButtonEnable(ID.CARD, CheckButtonEnableCard());
        SetButtonEnable(ID.GACHA, CheckButtonEnableGacha());
        SetButtonEnable(ID.FRIEND, CheckButtonEnableFriend());
    }

    public bool CheckButtonEnableQuest()
    {
        Consts.TUTORIAL_ID id = (Consts.TUTORIAL_ID)EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId();
        // These checks compare TUTORIAL_ID values by order, so the enum's order defines tutorial
        // progress. Quest is locked during the first-deck range and during the friend and
        // tournament steps.
        if (id >= Consts.TUTORIAL_ID.FIRST_DECK_SETTING && id <= Consts.TUTORIAL_ID.FIRST_DECK_SETTING_END)
        {
            return false;
        }
        if (id == Consts.TUTORIAL_ID.FRIEND)
        {
            return false;
        }
        if(id == Consts.TUTORIAL_ID.TOURNAMENT)
        {
            return false;
        }
        if(id == Consts.TUTORIAL_ID.TOURNAMENT_CLEAR)
        {
            return false;
        }
        return true;
    }

    public bool CheckButtonEnableTournament()
    {
        Consts.TUTORIAL_ID id = (Consts.TUTORIAL_ID)EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId();
        int sub_id = EL_Singleton<PlayersStatus>.GetInstance().GetTutorialIdSub();
        // The tournament stays locked until the tutorial id is past END.
        if (id <= Consts.TUTORIAL_ID.END)
        {
            return false;
        }
        if (id >= Consts.TUTORIAL_ID.FIRST_DECK_SETTING && id <= Consts.TUTORIAL_ID.FIRST_DECK_SETTING_END)
        {
            return false;
        }
        if (id == Consts.TUTORIAL_ID.FRIEND)
        {
            return false;
        }
        if (id == Consts.TUTORIAL_ID.TOURNAMENT_CLEAR && sub_id != 0)
        {
            return false;
        }
        return true;
    }

    public bool CheckButtonEnableCard()
    {
        Consts.TUTORIAL_ID id = (Consts.TUTORIAL_ID)EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId();
        // Card stays locked up to and including AREA.
        if (id <= Consts.TUTORIAL_ID.AREA)
        {
            return false;
        }
        if (id == Consts.TUTORIAL_ID.FRIEND)
        {
            return false;
        }
        return true;
    }

    public bool CheckButtonEnableGacha()
    {
        Consts.TUTORIAL_ID id = (Consts.TUTORIAL_ID)EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId();
        // Gacha stays locked up to and including CARD_DECK.
        if (id <= Consts.TUTORIAL_ID.CARD_DECK)
        {
            return false;
        }
        return true;
    }

    public bool CheckButtonEnableFriend()
    {
        Consts.TUTORIAL_ID id = (Consts.TUTORIAL_ID)EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId();
        // Friend stays locked up to and including FRIEND_TUTORIAL.
        if (id <= Consts.TUTORIAL_ID.FRIEND_TUTORIAL)
        {
            return false;
        }
        if (id >= Consts.TUTORIAL_ID.FIRST_DECK_SETTING && id <= Consts.TUTORIAL_ID.FIRST_DECK_SETTING_END)
        {
            return false;
        }
        return true;
    }

    public void SetButtonEnable(ID id, bool isEnable)
    {
        // Sets both the input flag and the grey tint; Commit is needed for the colour change to
        // render.
        Button[(int)id].GetComponent<EX2D_Button>().ButtonEnable = isEnable;
        Button[(int)id].GetComponent<exSprite>().color = (isEnable) ? Color.white : Color.gray;
        Button[(int)id].GetComponent<exSprite>().Commit();
    }

    //ガチャ画面に表示するスキップボタン
    private void SetSkipGachaButtonState()
    {
        // The skip button is visible and clickable only in the gacha menu; everywhere else it is
        // hidden and disabled.
        bool inGacha = (CurrentMenu == ID.GACHA) ? true : false;

        Button_SKIP_GACHA_ANIME.SetActive(inGacha);
        Button_SKIP_GACHA_ANIME.GetComponent<EX2D_Button>().ButtonEnable = inGacha;

        if (inGacha)
        {
            // A setting of 0 shows the off sprite, and any other value shows the on sprite.
            if (EL_Singleton<PlayersStatus>.GetInstance().GetConfigStatus_SKIP_GACHA_ANIME() == 0)
            {
                exSprite sprite = Button_SKIP_GACHA_ANIME.GetComponent<exSprite>();
                sprite.SetSprite(sprite.atlas, sprite.atlas.GetIndexByName("skip_btn_off"), false);
                sprite.Commit();
            }
            else
            {
                exSprite sprite = Button_SKIP_GACHA_ANIME.GetComponent<exSprite>();
                sprite.SetSprite(sprite.atlas, sprite.atlas.GetIndexByName("skip_btn_on"), false);
                sprite.Commit();
            }
        }
    }    

    /// <summary>
    /// Toggles the setting between 1 and 0 and leaves any other value unchanged. It then starts the
    /// slide-out, and the sprite is updated only when the slide back in begins.
    /// </summary>
    private void OnSkipButtonPressed(EX2D_Button button)
    {
        //トグル
        if (EL_Singleton<PlayersStatus>.GetInstance().GetConfigStatus_SKIP_GACHA_ANIME() == 1)
        {
            EL_Singleton<PlayersStatus>.GetInstance().SetConfigStatus_SKIP_GACHA_ANIME(0);
        }
        else if (EL_Singleton<PlayersStatus>.GetInstance().GetConfigStatus_SKIP_GACHA_ANIME() == 0)
        {
            EL_Singleton<PlayersStatus>.GetInstance().SetConfigStatus_SKIP_GACHA_ANIME(1);
        }

        willMoveOut = true;
        willMoveIn = false;
    }

    private void OnMenuPressed(EX2D_Button button)
    {
        // Chooses by the pressed button's GameObject name, so the scene object names must match
        // these labels exactly; an unknown name changes nothing but still restyles.
        switch (button.name)
        {
            case "Quest":
                {
                    CurrentMenu = ID.QUEST;
                    EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.WORLD);
                    // If the forced guide is at step 5, pressing Quest removes its finger, found
                    // by the clone name, and moves the guide to step 6.
                    if (Force_Guid.gift_step == 5)
                    {
                        Object.Destroy(GameObject.Find("Finger(Clone)"));
                        Force_Guid.destroy_finger();
                        Force_Guid.gift_step = 6;
                    }
                }
                break;
            case "Tournament":
                {
                    CurrentMenu = ID.TOURNAMENT;
                    EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.GUILD_MAIN);
                }
                break;
            case "Card":
                {
                    CurrentMenu = ID.CARD;
                    EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.CARD_MAIN);
                }
                break;
            case "Gacha":
                {
                    CurrentMenu = ID.GACHA;
                    EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.GACHA_MAIN);
                }
                break;
            case "Friend":
                {
                    CurrentMenu = ID.FRIEND;
                    EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FRIEND_MAIN);
                }
                break;
            case "Shop":
                {
                    CurrentMenu = ID.SHOP;
                    EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.SHOP_MAIN);
                }
                break;
            default:
                {
                    break;
                }
        }

        // Restyles for the new CurrentMenu; badges, the skip button and the tutorial finger are
        // not refreshed here.
        ChangeButtonState();
    }

    GameObject GetButton(ID id)
    {
        return Button[(int)id];
    }
}
