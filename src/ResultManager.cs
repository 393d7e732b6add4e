/*
 * Runs the post-battle reward screen as a chain of animated steps: money slides in and counts up,
 * experience counts up with level-up pauses, level-up bonus dialogs show, then reward cards,
 * random presents and the OK button slide in. SetRewardData must run before Update sees STATE_INIT
 * finish fading, since it builds the reward objects and the experience baseline. Each step ends in
 * an iTween completion callback that calls ChangeState and starts the next tween, and a background
 * press skips the step named by the current state. After OK, the flow branches by quest mode
 * through present, follow and ad dialogs to a scene change.
 */
using UnityEngine;
using System;
using System.Collections;

// リザルト画面を管理するスクリプト

// Singletonパターンで実装
public class ResultManager : EL_Singleton<ResultManager>
{
    /// <summary>
    /// State codes stored in state; ChangeState sets them and both Update and OnBGPressed switch on
    /// them to decide what to do next.
    /// </summary>
    public const int STATE_INIT = 0;
    public const int STATE_MOVE_MONEY = 1;
    public const int STATE_COUNT_MONEY = 2;
    public const int STATE_MOVE_EXP = 3;
    public const int STATE_COUNT_EXP = 4;
    public const int STATE_MOVE_CARD = 5;
    public const int STATE_COUNT_CARD = 6;
    public const int STATE_CARD_MOVE_OK = 7;
    public const int STATE_IDLE = 8;
    public const int STATE_TUTORIAL = 9;
    public const int STATE_FOLLOW_DIALOG = 10;
    public const int STATE_EXIT = 11;
    public const int STATE_LEVEL_UP = 12;
    public const int STATE_DIALOG = 13;
    public const int STATE_MOVE_PRESENT = 14;
    public const int STATE_COUNT_PRESENT = 15;
    public const int STATE_PRESENT_MOVE_OK = 16;

    /// <summary>
    /// Stagger in seconds between card reveal animations; card i starts after i * 0.2 s, so six
    /// cards give a 1.2 s timer.
    /// </summary>
    private const float CARD_RAG = 0.2f;
    /// <summary>
    /// Same stagger for present reveals; the wait timer lasts randomPresent.Length times this
    /// value.
    /// </summary>
    private const float RANDOM_PRESENT_RAG = 0.2f;

    /// <summary>
    /// Panels parked at x = 550 by SetRewardData and slid to x = 0 by the step tweens.
    /// </summary>
    [SerializeField] GameObject Money;    // お金
    [SerializeField] GameObject Exp;		// 経験値
    [SerializeField] GameObject Card;     // カード
    [SerializeField] GameObject RandomPresent; // おたから
    [SerializeField] SysFontText questTitle;  // クエスト概要
    [SerializeField] SysFontText stageTitle;  // クエストステージ
    /// <summary>
    /// Reward being shown; replaced with an empty RewardData when SetRewardData receives null.
    /// </summary>
    RewardData data;  // 報酬情報
    RewardCard[] card;     // カード
    RewardRandomPresent[] randomPresent;     // おたから
    /// <summary>
    /// Card data passed to SetTresureCards; each entry's smallTexture is put on the matching object
    /// in cardObj.
    /// </summary>
    UserDeckData[] cards;    // 獲得カード
    GameObject[] cardObj;      // お宝獲得時のカード
    [SerializeField] exSpriteFont exp;  // 経験値
    [SerializeField] exSpriteBorder expBar;     // 経験値バー
    [SerializeField] exSpriteFont expNext_Head; // 次の経験値
    [SerializeField] exSpriteFont expNext; // 次の経験値
    [SerializeField] GameObject bg;       // バトル背景
    [SerializeField] exSpriteFont money;    // お金
    [SerializeField] GameObject m_bannerImage;    // バナー画像

    /// <summary>
    /// LevelData entries, one per level gained; level_count counts how many have been played so
    /// far.
    /// </summary>
    System.Collections.ArrayList levelUpList;
    GameObject levelUp;
    /// <summary>
    /// exp_old is the experience at the start of the screen and never changes; exp_tmp is the
    /// amount gained so far, exp_now is exp_old + exp_tmp, and exp_min..exp_max is the current
    /// level's range for the bar.
    /// </summary>
    int exp_old;
    int exp_now;
    int exp_add;
    int exp_min;
    int exp_max;
    int exp_tmp;
    /// <summary>
    /// True when the stored next-level threshold is zero or less; then counting and the level-up
    /// steps are skipped.
    /// </summary>
    bool m_IsMaxLevel;
    bool _isExistClearPresent = false;
    int _clearNumForPresent = -1;
    int money_add;
    /// <summary>
    /// Current step; public so other code can read it, but it should only be changed through
    /// ChangeState so the buttons follow it.
    /// </summary>
    public int state;
    int level_count;
    /// <summary>
    /// Full width of the experience bar, captured once so widths can be scaled from it.
    /// </summary>
    float expGaugeWidthX;
    GameObject pvnResult;									// PVNリザルト
    GameObject guildEvResult;							// ギルドイベントリザルト
    GameObject m_defResult;								// 防衛クエスト結果画面
    [SerializeField] EX2D_Button button_bg;     // ボタン
    [SerializeField] EX2D_Button button_ok;     // ボタン

    protected override void Initialize()
    {
        // Recorded before any Commit changes the bar, so later fractions are taken of the original
        // width.
        expGaugeWidthX = expBar.width;
    }

    /// <summary>
    /// Entry point that resets to STATE_INIT, which makes Update start the money step once the
    /// master fade ends.
    /// </summary>
    public void Init()
    {
        ChangeState(STATE_INIT);

        // A pending cheat count is posted once as count followed by its string, then both are
        // reset so it is not sent again.
        if (EL_Singleton<GameManager>.GetInstance().m_quizCheatCount > 0)
        {
            EL_Singleton<AsyncManager>.GetInstance().PostSubData(AsyncManager.PostType.CHEAT_USER, EL_Singleton<GameManager>.GetInstance().m_quizCheatCount + EL_Singleton<GameManager>.GetInstance().m_quizCheatStr);
            EL_Singleton<GameManager>.GetInstance().m_quizCheatCount = 0;
            EL_Singleton<GameManager>.GetInstance().m_quizCheatStr = string.Empty;
        }
    }

    /// <summary>
    /// Builds all reward state before the sequence runs; every step is inside try blocks so a bad
    /// entry is logged rather than stopping the screen.
    /// </summary>
    public void SetRewardData(RewardData _reward, RewardAdData _adData, System.Collections.ArrayList _list)
    {
        data = _reward;
        levelUpList = _list;

        try
        {
            // A null reward or level list is replaced with empty ones so the later counting and
            // loops see zero items.
            if (data == null)
            {
                data = new RewardData();
                data.cardDataList = new System.Collections.ArrayList();
            }
            if (levelUpList == null)
            {
                levelUpList = new System.Collections.ArrayList();
            }

            // お金、経験値設定
            PlayersStatus status = EL_Singleton<PlayersStatus>.GetInstance();
            // Baseline is taken from the player's stored previous values; UpdateExpParam(0) then
            // draws the labels and bar for zero gain.
            level_count = 0;
            exp_old = status.Last_Exp;
            exp_now = exp_old;
            exp_min = status.Last_NowLevelStartExp;
            exp_max = status.Last_MaxExp;
            exp_add = data.exp;
            exp_tmp = 0;
            UpdateExpParam(0);
            money_add = data.money;
            money.text = 0.ToString();
            money.Commit();

            // カード設定
            Texture2D[] cardTextures = EL_Singleton<GameManager>.GetInstance().GetResultCardTextures();
            // Arrays are sized from the lists; a null entry breaks its loop and leaves the rest of
            // the slots null, which later loops check for.
            card = new RewardCard[data.cardDataList.Count];
            randomPresent = new RewardRandomPresent[data.randomPresentDataList.Count];
            for (int i = 0; i < card.Length; i++)
            {
                try
                {
                    CardData cardData = (CardData)data.cardDataList[i];
                    if (cardData == null)
                    {
                        break;
                    }
                    card[i] = ((GameObject)Instantiate(Resources.Load("Prefabs/Result/RewardCard")))
                        .GetComponent<RewardCard>();
                    cardData.smallTexture = cardTextures[i];
                    card[i].SetCardData(cardData);
                    card[i].transform.parent = bg.transform;
                    // Five per row, 75 apart, rows 60 down; card 7 has i % 5 = 2 and i / 5 = 1,
                    // giving x = -150 + 150 = 0 and y = -80 - 60 = -140.
                    card[i].transform.localPosition = new Vector3(-150 + (i % 5) * 75, -80 - (i / 5) * 60, -10);
                    // Children start hidden; the reveal happens later through SetAnim.
                    Utils.DeactivateChildren(card[i].gameObject, true);
                }
                catch (Exception e)
                {
                    Debug.LogError("Result Manager Exception1:" + e.ToString());
                }
            }

            // おたから情報設定
            for (int i = 0; i < randomPresent.Length; i++)
            {
                try
                {
                    RandomPresentData randomPresentData = (RandomPresentData)data.randomPresentDataList[i];
                    if (randomPresentData == null)
                    {
                        break;
                    }
                    randomPresent[i] = ((GameObject)Instantiate(Resources.Load("Prefabs/Result/RewardRandomPresent")))
                        .GetComponent<RewardRandomPresent>();
                    randomPresent[i].SetPresentData(randomPresentData);
                    randomPresent[i].transform.parent = bg.transform;
                    // Same grid as the cards but starting 100 units lower at y = -180.
                    randomPresent[i].transform.localPosition = new Vector3(-150 + (i % 5) * 75, -180 - (i / 5) * 60, -10);
                    Utils.DeactivateChildren(randomPresent[i].gameObject, true);
                }
                catch (Exception e)
                {
                    Debug.LogError("Result Manager Exception2:" + e.ToString());
                }
            }

            // 各オブジェクトを画面外へ移動
            Money.transform.localPosition = new Vector3(550, Money.transform.localPosition.y, Money.transform.localPosition.z);
            Exp.transform.localPosition = new Vector3(550, Exp.transform.localPosition.y, Exp.transform.localPosition.z);
            Card.transform.localPosition = new Vector3(550, Card.transform.localPosition.y, Card.transform.localPosition.z);
            RandomPresent.transform.localPosition = new Vector3(550, RandomPresent.transform.localPosition.y, RandomPresent.transform.localPosition.z);
            button_ok.gameObject.transform.localPosition = new Vector3(550, button_ok.gameObject.transform.localPosition.y, button_ok.gameObject.transform.localPosition.z);

            // At max level the labels show the gained amount and a max-level string, the
            // next-value heading is hidden, and the bar is drawn full.
            m_IsMaxLevel = (exp_max <= 0);
            if (m_IsMaxLevel)
            {
                exp.text = exp_add.ToString();
                exp.Commit();
                expNext_Head.gameObject.SetActive(false);
                expNext.text = GameString.GetString("RESULT_MAX_LEVEL");
                expNext.Commit();
                expBar.width = expGaugeWidthX;
                expBar.Commit();
            }

            // Copied out so OnOKPressed can decide on the clear-present dialog and put the clear
            // count in its message.
            _isExistClearPresent = data.isExistClearPresent;
            _clearNumForPresent = data.clearNum;

            // Banner is hidden here; OnOKMoveComplete only enables its button when ad data exists.
            m_bannerImage.SetActive(false);
        }
        catch (Exception e)
        {
            Debug.LogError("Result Manager Exception1:" + e.ToString());
        }
    }

    // お宝獲得カード設定
    public void SetTresureCards(UserDeckData[] _cards)
    {
        cards = _cards;
        cardObj = new GameObject[cards.Length];
        for (int i = 0; i < cardObj.Length; i++)
        {
            try
            {
                cardObj[i] = (GameObject)Instantiate(Resources.Load("Prefabs/Models/ita"));
                cardObj[i].transform.parent = transform;
                // Five per column group, 30 apart, rows going up; i = 6 gives x = -100 + 30 = -70
                // and y = -100 + 30 = -70.
                cardObj[i].transform.localPosition = new Vector3(-100 + (i % 5) * 30, -100 + (i / 5) * 30, -10);
                cardObj[i].transform.localScale = new Vector3(1, 1, 1);
                cardObj[i].renderer.material.mainTexture = cards[i].smallTexture;
            }
            catch (Exception e)
            {
                Debug.LogError("Result Manager Exception1:" + e.ToString());
            }
        }
    }

    // リザルト概要設定
    public void SetResultInfo(string _qTitle, string _sTitle)
    {
        questTitle.Text = _qTitle;

        // A null stage title shows as empty text.
        if (_sTitle == null)
        {
            stageTitle.Text = string.Empty;
        }
        else
        {
            stageTitle.Text = _sTitle;
        }
    }

    // 毎フレーム更新
    void Update()
    {
        switch (state)
        {
            case STATE_INIT:			// 初期状態
                // Waiting for the master fade keeps the money slide from starting behind the fade.
                if (!EL_Singleton<FaderManager>.GetInstance().isFading(FaderManager.TYPE.MASTER))
                {
                    MoneyMove();
                }
                break;
        }
    }

    void MoneyMove()
    {
        // Step 1: slide the money panel to x = 0 and count when it arrives.
        ChangeState(STATE_MOVE_MONEY);

        iTween.MoveTo(Money.gameObject, iTween.Hash("x", 0, "time", 0.5f, "oncomplete", "OnMoneyMoveComplete", "oncompletetarget", gameObject));
        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.UI_Move);
    }

    void OnMoneyMoveComplete()
    {
        ChangeState(STATE_COUNT_MONEY);
        // Count time is 0.003 s per unit, capped at 5 s: 1000 takes 3 s and 2000 is capped at 5 s.
        iTween.ValueTo(Money.gameObject, iTween.Hash("from", 0, "to", money_add, "time", Mathf.Min(money_add * 0.003f, 5),
            "onupdate", "OnMoneyCountUpdate", "onupdatetarget", gameObject, "oncomplete", "OnMoneyCountComplete", "oncompletetarget", gameObject));
    }

    void OnMoneyCountUpdate(float _val)
    {
        // The float tween value is truncated to an integer for display.
        money.text = ((int)_val) + string.Empty;
        money.Commit();
    }

    void OnMoneyCountComplete()
    {
        // Step 2: slide the experience panel in.
        ChangeState(STATE_MOVE_EXP);
        iTween.MoveTo(Exp.gameObject, iTween.Hash("x", 0, "time", 0.5f, "oncomplete", "OnExpMoveComplete", "oncompletetarget", gameObject));
        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.UI_Move);
    }

    void OnExpMoveComplete()
    {
        // At max level there is nothing to count, so it goes straight to the level-up dialog step.
        if (m_IsMaxLevel)
        {
            OnExpComplete();
        }
        else
        {
            ResumeExpCount();
        }
    }

    /// <summary>
    /// Counts from exp_tmp rather than zero, so after a level-up pause the count continues where it
    /// stopped; the time is always taken from the full exp_add, 0.01 s per point capped at 5 s.
    /// </summary>
    void ResumeExpCount()
    {
        ChangeState(STATE_COUNT_EXP);
        iTween.ValueTo(Exp.gameObject, iTween.Hash("from", exp_tmp, "to", exp_add, "time", Mathf.Min(exp_add * 0.01f, 5),
            "onupdate", "OnExpUpdate", "onupdatetarget", gameObject, "oncomplete", "OnExpComplete", "oncompletetarget", gameObject));
    }

    void OnExpUpdate(float _val)
    {
        UpdateExpParam(_val);
    }

    /// <summary>
    /// Applies a gain value to the labels and bar and reports whether it set off a level-up; the
    /// first gain that reaches exp_max starts LevelUp, which stops the count tween.
    /// </summary>
    bool UpdateExpParam(float _val)
    {
        exp_tmp = (int)_val;
        // The gain is capped at the current threshold, so the count stops at the level boundary
        // until OnLevelUpComplete raises exp_max; e.g. exp_old 90, exp_max 100, value 30 gives
        // exp_tmp 10 and exp_now 100.
        exp_tmp = Mathf.Min(exp_tmp, exp_max - exp_old);
        exp_now = exp_old + exp_tmp;

        bool bLevelUp = false;

        // A level-up is taken only while unplayed LevelData entries remain, so reaching the final
        // threshold with none left just stops at the cap.
        if (exp_now >= exp_max && level_count < levelUpList.Count)
        {
            bLevelUp = true;

            level_count++;
            LevelUp();
        }
        // The big label shows the total gained this screen and expNext the amount still needed for
        // exp_max.
        exp.text = exp_tmp.ToString();
        exp.Commit();
        expNext.text = ((exp_max - exp_now)).ToString();
        expNext.Commit();

        float w = (float)(exp_now - exp_min);
        // Max(1, ...) keeps the division from reaching zero; with exp_min 50, exp_now 100 and
        // exp_max 100 the bar is full width.
        float wmax = (float)(Mathf.Max(1, exp_max - exp_min));
        expBar.width = expGaugeWidthX * w / wmax;
        expBar.Commit();

        return bLevelUp;
    }

    void OnExpComplete()
    {
        ShowLevelUpDialog();
    }

    /// <summary>
    /// Pauses counting, replaces any previous level-up effect with a new one, plays the jingle and
    /// refills stamina to its maximum.
    /// </summary>
    void LevelUp()
    {
        ChangeState(STATE_LEVEL_UP);

        iTween.Stop(Exp.gameObject);
        Destroy(levelUp);
        levelUp = ((GameObject)Instantiate(Resources.Load("Prefabs/Result/LevelUp")));
        levelUp.transform.parent = transform;
        levelUp.transform.localPosition = new Vector3(0, 0, -100);
        levelUp.animation.Play();
        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.JINGLE.LevelUp);

        EL_Singleton<PlayersStatus>.GetInstance().Stamina = EL_Singleton<PlayersStatus>.GetInstance().MaxStamina;

        // A two-second value tween on this object only acts as a timer before OnLevelUpComplete.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", 2, "onupdate", "dummy", "oncomplete", "OnLevelUpComplete"));
    }

    void OnLevelUpComplete()
    {
        // The old threshold becomes the new bar start; the next threshold comes from the next
        // LevelData entry, or from the player's MaxExp once all entries are used, e.g. with two
        // entries the second level-up uses MaxExp.
        exp_min = exp_max;
        exp_max = (level_count < levelUpList.Count) ? ((LevelData)levelUpList[level_count]).exp : EL_Singleton<PlayersStatus>.GetInstance().MaxExp;

        ResumeExpCount();
    }

    /// <summary>
    /// Sums the stat gains over all levels gained and queues one dialog per non-zero total, then a
    /// final dialog that carries the completion callback.
    /// </summary>
    void ShowLevelUpDialog()
    {
        ChangeState(STATE_DIALOG);
        int stamina = 0, deck_cost = 0, follow = 0;
        for (int i = 0; i < levelUpList.Count; i++)
        {
            LevelData data = (LevelData)levelUpList[i];
            stamina += data.addBaseAction;
            deck_cost += data.addDeckCostMax;
            follow += data.addFollowMax;
        }
        if (stamina > 0)
        {
            string str = string.Format(GameString.GetString("RESULT_LVUP_STAMINA"), stamina);
            StartCoroutine(ShowDialog(str));
        }
        if (deck_cost > 0)
        {
            string str = string.Format(GameString.GetString("RESULT_LVUP_DECK_COST"), deck_cost);
            StartCoroutine(ShowDialog(str));
        }
        if (follow > 0)
        {
            string str = string.Format(GameString.GetString("RESULT_LVUP_FOLLOW"), follow);
            StartCoroutine(ShowDialog(str));
        }
        // Only the last dialog moves the sequence on to the cards; with no level-ups the card step
        // starts at once.
        if (levelUpList.Count > 0)
        {
            StartCoroutine(ShowDialog(GameString.GetString("RESULT_LVUP_CHARGE"), OnShowLevelUpDialogComplete));
        }
        else
        {
            OnShowLevelUpDialogComplete();
        }
    }

    public delegate void OnShowDialogComplete();
    /// <summary>
    /// Coroutine that polls every frame until the DialogManager reports no open dialog, opens a
    /// one-button dialog with the message, then waits until it is closed.
    /// </summary>
    IEnumerator ShowDialog(string iMessage, OnShowDialogComplete oncomplete = null)
    {
        bool onClicked = false;
        while (true){
            if(EL_Singleton<DialogManager>.GetInstance().GetDialog() == null){ break; }
            yield return new WaitForSeconds(0);
        }
        Instantiate(Resources.Load("Prefabs/System/Dialog"));
        EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(1, null, iMessage);
        EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
        EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int result) =>
        {
            onClicked = true;
            if(oncomplete != null){
                oncomplete();
                // Cleared after the call so the completion runs only once even if the close
                // callback fires again.
                oncomplete = null;
            }
        });

        while (true){
            if (onClicked) { break; }
            yield return new WaitForSeconds(0);
        }
        yield return 0;
    }

    void OnShowLevelUpDialogComplete()
    {
        // Step 3: slide the card panel in.
        ChangeState(STATE_MOVE_CARD);
        iTween.MoveTo(Card.gameObject, iTween.Hash("x", 0, "time", 0.5f, "oncomplete", "OnCardMoveComplete", "oncompletetarget", gameObject));
        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.UI_Move);
    }

    void OnCardMoveComplete()
    {
        // Starts each card's reveal i * CARD_RAG seconds late, then a timer of card.Length *
        // CARD_RAG seconds ends the step.
        ChangeState(STATE_COUNT_CARD);

        for (int i = 0; i < card.Length; i++)
        {
            if (card[i] != null)
            {
                card[i].SetAnim(i * CARD_RAG);
            }
        }
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", card.Length * CARD_RAG,
            "onupdate", "dummy", "oncomplete", "OnCardCountComplete"));
    }

    void OnCardCountComplete()
    {
        // With no presents the present panel is skipped and the OK button slides in directly.
        if (randomPresent.Length == 0)
        {
            ChangeState(STATE_PRESENT_MOVE_OK);
            iTween.MoveTo(button_ok.gameObject, iTween.Hash("x", 0, "time", 0.5f, "oncomplete", "OnOKMoveComplete", "oncompletetarget", gameObject));
        }
        else
        {
            ChangeState(STATE_MOVE_PRESENT);
            iTween.MoveTo(RandomPresent.gameObject, iTween.Hash("x", 0, "time", 0.5f, "oncomplete", "OnPresentMoveComplete", "oncompletetarget", gameObject));
            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.UI_Move);
        }
    }

    /// <summary>
    /// Reached only from the STATE_CARD_MOVE_OK skip; starts staggered present animations and waits
    /// out a timer sized by the present count before OnPresentMoveComplete.
    /// </summary>
    void OnPresentMove()
    {
        ChangeState(STATE_MOVE_PRESENT);

        for (int i = 0; i < card.Length; i++)
        {
            randomPresent[i].SetAnim(i * RANDOM_PRESENT_RAG);
        }
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", randomPresent.Length * RANDOM_PRESENT_RAG,
            "onupdate", "dummy", "oncomplete", "OnPresentMoveComplete"));
    }

    void OnPresentMoveComplete()
    {
        // Reveals each present with the same stagger as the cards and times the step with a dummy
        // tween.
        ChangeState(STATE_COUNT_PRESENT);

        for (int i = 0; i < randomPresent.Length; i++)
        {
            if (randomPresent[i] != null)
            {
                randomPresent[i].SetAnim(i * RANDOM_PRESENT_RAG);
            }
        }
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", randomPresent.Length * RANDOM_PRESENT_RAG,
            "onupdate", "dummy", "oncomplete", "OnPresentCountComplete"));
    }

    /// <summary>
    /// Last slide: the OK button moves in and STATE_IDLE follows when it arrives.
    /// </summary>
    void OnPresentCountComplete()
    {
        ChangeState(STATE_PRESENT_MOVE_OK);
        iTween.MoveTo(button_ok.gameObject, iTween.Hash("x", 0, "time", 0.5f, "oncomplete", "OnOKMoveComplete", "oncompletetarget", gameObject));
    }

    void OnOKMoveComplete()
    {
        // The banner button becomes usable only when result ad data exists.
        if (EL_Singleton<GameManager>.GetInstance().GetResultAdData() != null)
        {
            m_bannerImage.GetComponent<EX2D_Button>().ButtonEnable = true;
        }

        ChangeState(STATE_IDLE);
    }

    /// <summary>
    /// Skips the current step: stops its tween, snaps the object to its final x, and calls the
    /// step's completion by hand so the chain goes on.
    /// </summary>
    void OnBGPressed(EX2D_Button button)
    {
        // スキップする
        switch (state)
        {
            case STATE_MOVE_MONEY:
                iTween.Stop(Money.gameObject);
                var moneyPos = Money.gameObject.transform.localPosition;
                moneyPos.x = 0;
                Money.gameObject.transform.localPosition = moneyPos;
                OnMoneyMoveComplete();
                break;
            case STATE_COUNT_MONEY:
                iTween.Stop(Money.gameObject);
                // Counting jumps straight to the full amount before moving on.
                OnMoneyCountUpdate(money_add);
                OnMoneyCountComplete();
                break;
            case STATE_MOVE_EXP:
                iTween.Stop(Exp.gameObject);
                var expPos = Exp.gameObject.transform.localPosition;
                expPos.x = 0;
                Exp.gameObject.transform.localPosition = expPos;
                OnExpMoveComplete();
                break;
            case STATE_COUNT_EXP:
                // Applying the full gain may set off a level-up, which stops the tween itself and
                // continues after its timer; only when it does not is the count finished here.
                bool bLevelUp = UpdateExpParam(exp_add);
                if (!bLevelUp)
                {
                    iTween.Stop(Exp.gameObject);
                    OnExpComplete();
                }
                break;
            case STATE_MOVE_CARD:
                iTween.Stop(Card.gameObject);
                var cardPos = Card.gameObject.transform.localPosition;
                cardPos.x = 0;
                Card.gameObject.transform.localPosition = cardPos;
                OnCardMoveComplete();
                break;
            case STATE_COUNT_CARD:
                // SetFix is called on each card, then the stagger timer on this object is stopped.
                for (int i = 0; i < card.Length; i++)
                {
                    if (card[i] != null)
                    {
                        card[i].SetFix();
                    }
                }
                iTween.Stop(gameObject);
                OnCardCountComplete();
                break;
            case STATE_CARD_MOVE_OK:
                iTween.Stop(Card.gameObject);
                var cardOkPos = Card.gameObject.transform.localPosition;
                cardOkPos.x = 0;
                Card.gameObject.transform.localPosition = cardOkPos;
                OnPresentMove();
                break;
            case STATE_MOVE_PRESENT:
                iTween.Stop(RandomPresent.gameObject);
                var presentPos = RandomPresent.gameObject.transform.localPosition;
                presentPos.x = 0;
                RandomPresent.gameObject.transform.localPosition = presentPos;
                OnPresentMoveComplete();
                break;
            case STATE_COUNT_PRESENT:
                for (int i = 0; i < randomPresent.Length; i++)
                {
                    if (randomPresent[i] != null)
                    {
                        randomPresent[i].SetFix();
                    }
                }
                iTween.Stop(gameObject);
                OnPresentCountComplete();
                break;
            case STATE_PRESENT_MOVE_OK:
                iTween.Stop(button_ok.gameObject);
                var okPos = button_ok.gameObject.transform.localPosition;
                okPos.x = 0;
                button_ok.gameObject.transform.localPosition = okPos;
                OnOKMoveComplete();
                break;
        }
    }

    /// <summary>
    /// Sets STATE_EXIT so no skip case matches, removes any level-up effect, then branches: PVN
    /// opens its final result, other modes run the present, follow and close chain.
    /// </summary>
    void OnOKPressed(EX2D_Button button)
    {
        ChangeState(STATE_EXIT);
        if (levelUp != null)
        {
            Destroy(levelUp);
            levelUp = null;
        }
        GameManager.QUEST_MODE mode = EL_Singleton<GameManager>.GetInstance().GetQuestMode();
        switch (mode)
        {
            case GameManager.QUEST_MODE.PVN:
                bg.SetActive(false);

                pvnResult = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/PvnResultFinal"));
                pvnResult.transform.parent = transform;
                pvnResult.transform.localPosition = Vector3.zero;
                pvnResult.GetComponent<PvnResultFinal>().Open(
                    EL_Singleton<GameManager>.GetInstance().GetPvnUserResultData(),
                    EL_Singleton<GameManager>.GetInstance().GetPvnData(),
                    EL_Singleton<GameManager>.GetInstance().GetPvnUserResultData().pvnData,
                    EL_Singleton<PlayersStatus>.GetInstance().GuildRankPoint,
                    EL_Singleton<QuestManager>.GetInstance().m_questResult,
                    EL_Singleton<QuestManager>.GetInstance().m_loseType,
                    OnPvnFinalResultClosed);
                break;

            default:

                // Order is clear-present dialog, then the follow question, then leaving; each
                // dialog's close callback goes on to the next check.
                if (_isExistClearPresent)
                {
                    SetupClearPresentDialog();
                }
                else if (IsFollowQuestion())
                {
                    AddFollowUserRequest();
                }
                else
                {
                    OnQuestResultClosed();
                }
                break;
        }
    }

    /// <summary>
    /// True when a helper was used and is not already followed.
    /// </summary>
    private bool IsFollowQuestion()
    {
        return EL_Singleton<PlayersStatus>.GetInstance().saversIndex != -1
            && EL_Singleton<PlayersStatus>.GetInstance().isSaverFollow == 0;
    }

    private void SetupClearPresentDialog()
    {
        var dialog = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
        // The message is formatted with the clear count taken from the reward data.
        EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(1, questTitle.Text, string.Format(GameString.GetString("QUEST_CLEAR_PRESENT"), _clearNumForPresent));
        EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
        EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int result) =>
        {
            if (IsFollowQuestion())
            {
                AddFollowUserRequest();
            }
            else
            {
                OnQuestResultClosed();
            }
        });
        var clear_eff = (GameObject)Instantiate(Resources.Load("Prefabs/Quest/QuestClearPresentParticle"));
        // The effect is placed at a fixed world position and is not parented to this object.
        clear_eff.transform.position = new Vector3(0, 2000, -580);
        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.JINGLE.GuildRankUp);
    }

    private void AddFollowUserRequest()
    {
        // A helper with userId 0 cannot be followed, so the screen closes.
        if (EL_Singleton<GameManager>.GetInstance().currentHelper.userId == 0)
        {
            OnQuestResultClosed();
            return;
        }

        Instantiate(Resources.Load("Prefabs/System/Dialog"));
        EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(2, string.Empty,
                                string.Format(GameString.GetString("HELPER_FOLLOW"), EL_Singleton<GameManager>.GetInstance().currentHelpUserStatusData.name));
        EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
        EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int result) =>
        {
            // Result 1 sends a follow request for just the helper; any other result closes the
            // screen.
            if (result == 1)
            {
                ArrayList list = new ArrayList(1);
                list.Add(EL_Singleton<GameManager>.GetInstance().currentHelper.userId);
                NetworkRequestManager.GetInstance().requestAddFollowUser(list, AddFollowUserSuccessDelegte, AddFollowUserErrorDelegate);
            }
            else
            {
                OnQuestResultClosed();
            }
        });
    }

    private void AddFollowUserErrorDelegate(int status)
    {
        // Errors reuse the success handler with null payloads so one status branch covers both
        // paths.
        AddFollowUserSuccessDelegte(status, null, null, null);
    }

    private void AddFollowUserSuccessDelegte(int status, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData, ArrayList friendFollowStatusDataList)
    {
        // Returned status and friend totals are applied before the status is checked.
        if (userStatusData != null)
        {
            EL_Singleton<PlayersStatus>.GetInstance().SetUserStatusData(userStatusData, true);
        }
        if (friendTotalNumData != null)
        {
            EL_Singleton<GameManager>.GetInstance().SetFriendTotalNumData(friendTotalNumData);
        }
        // Each listed negative status shows its own message dialog, and closing it leaves the
        // screen.
        if (status == -1)
        {
            Instantiate(Resources.Load("Prefabs/System/Dialog"));
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(1, null, GameString.GetString("FRIEND_FOLLOW_ERROR_NUM"));
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int _result) =>
            {
                OnQuestResultClosed();
            });
        }
        else if (status == -2)
        {
            Instantiate(Resources.Load("Prefabs/System/Dialog"));
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(1, null, GameString.GetString("FRIEND_FOLLOW_ERROR_OVER"));
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int _result) =>
            {
                OnQuestResultClosed();
            });
        }
        else if(status == -101)
        {
            Instantiate(Resources.Load("Prefabs/System/Dialog"));
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(1, null, GameString.GetString("FRIEND_BAN"));
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int _result) =>
            {
                OnQuestResultClosed();
            });
        }
        else if (status == -3 || status == -4)
        {
            Instantiate(Resources.Load("Prefabs/System/Dialog"));
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(1, null, GameString.GetString("FRIEND_FOLLOW_ERROR"));
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int _result) =>
            {
                OnQuestResultClosed();
            });
        }
        else if (status < 0)
        {
            // Other negative statuses show the network error dialog; result 0 leaves and any other
            // result sends the same request again with the same handlers.
            Debug.LogError("Fatal error:" + status);
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(2, status,
            (int _result) =>
            {
                if (_result == 0)
                {
                    OnQuestResultClosed();
                }
                else
                {
                    ArrayList list = new ArrayList(1);
                    list.Add(EL_Singleton<GameManager>.GetInstance().currentHelper.userId);
                    NetworkRequestManager.GetInstance().requestAddFollowUser(list, AddFollowUserSuccessDelegte, AddFollowUserErrorDelegate);
                }
            });
        }
        else
        {
            // Zero or positive status counts as success and shows a message with the helper's
            // name.
            string string_tmp = string.Format(GameString.GetString("FRIEND_FOLLOW_SUCCESS"), EL_Singleton<GameManager>.GetInstance().currentHelpUserStatusData.name);
            Instantiate(Resources.Load("Prefabs/System/Dialog"));
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(1, null, string_tmp);
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int _result) =>
            {
                OnQuestResultClosed();
            });
            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Good);
        }
    }

    /// <summary>
    /// Runs after the fade-out that OnPvnFinalResultClosed starts: the PVN result is replaced by
    /// the guild event result and the fade is lifted.
    /// </summary>
    private void OnGuildEventResultOpen()
    {
        // PVNリザルトを破棄
        Destroy(pvnResult);
        pvnResult = null;

        // フェードアウト解除
        EL_Singleton<FaderManager>.GetInstance().FadeIn_Master(OnGuildEventResultStart);

        // ギルドイベントリザルト生成
        guildEvResult = (GameObject)Instantiate(Resources.Load("Prefabs/Guild/GuildEventResult"));
        guildEvResult.transform.parent = transform;
        guildEvResult.transform.localPosition = Vector3.zero;

        // 初期化
        guildEvResult.GetComponent<GuildEventResult>().Initialize();
    }

    /// <summary>
    /// ギルドイベントリザルトスタート処理
    /// </summary>
    private void OnGuildEventResultStart()
    {
    }

    /// <summary>
    /// PVNリザルト終了時処理
    /// </summary>
    private void OnPvnFinalResultClosed()
    {
        // With PVN result data the guild event result follows; without it the scene goes straight
        // to the guild main screen.
        if (EL_Singleton<GameManager>.GetInstance().GetPvnResultData() != null)
        {
            EL_Singleton<FaderManager>.GetInstance().FadeOut_Master(OnGuildEventResultOpen);
        }
        else
        {
            EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.GUILD_MAIN);
        }
    }

    private void OnQuestResultClosed()
    {
        // Defender quests return to the raid battle scene with the change-result flag set and all
        // works released.
        if (EL_Singleton<GameManager>.GetInstance().IsDefender())
        {
            EL_Singleton<GameManager>.GetInstance().IsChangeResult = true;
            EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.RAID_BATTLE);
            EL_Singleton<WorkManager>.GetInstance().ReleaseAllWorks();
        }
        else if (EL_Singleton<GameManager>.GetInstance().GetResultAdData() != null
                  && EL_Singleton<GameManager>.GetInstance().GetResultAdData().subData != null
                  && EL_Singleton<GameManager>.GetInstance().GetResultAdData().clearNum == 1)
        {
            OnAdDialog(true);
        }
        else
        {
            ChangeAreaScene();
        }
    }

    /// <summary>
    /// isSceneChange is true from the quest close path and false from the banner; in both cases the
    /// banner button is enabled again when the dialog closes.
    /// </summary>
    private void OnAdDialog(bool isSceneChange)
    {
        var result_ad_dialog = (GameObject)Instantiate(Resources.Load("Prefabs/Result/ResultAdDialog"));
        result_ad_dialog.transform.parent = transform;
        result_ad_dialog.transform.localPosition = new Vector3(0, 0, -300);
        result_ad_dialog.GetComponent<ResultAdDialog>().Initialize(
                                                        EL_Singleton<GameManager>.GetInstance().GetResultAdImage().m_dialogImg,
                                                        EL_Singleton<GameManager>.GetInstance().GetResultAdImage().m_buttonImg,
                                                        EL_Singleton<GameManager>.GetInstance().GetResultAdImage().m_closeImg,
                                                        EL_Singleton<GameManager>.GetInstance().GetResultAdData().marketStr,
                                                        EL_Singleton<GameManager>.GetInstance().GetResultAdData().isSendGA,
                                                        EL_Singleton<GameManager>.GetInstance().GetResultAdData().ID,
                                                        delegate() { m_bannerImage.GetComponent<EX2D_Button>().ButtonEnable = true;
                                                                     if (isSceneChange) { ChangeAreaScene(); } }
                                                       );
    }

    private void ChangeAreaScene()
    {
        EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.AREA);
    }

    private void OnTouchBanner()
    {
        // Disabled while the ad dialog is open so the banner cannot open a second one.
        m_bannerImage.GetComponent<EX2D_Button>().ButtonEnable = false;

        OnAdDialog(false);
    }

    /// <summary>
    /// Besides storing the state, sets the buttons: only STATE_IDLE enables OK and disables the
    /// background skip button; every other state does the reverse.
    /// </summary>
    void ChangeState(int _state)
    {
        state = _state;
        switch (state)
        {
            case STATE_IDLE:
                button_bg.ButtonEnable = false;
                button_ok.ButtonEnable = true;
                break;
            default:
                button_bg.ButtonEnable = true;
                button_ok.ButtonEnable = false;
                break;
        }
    }
}
