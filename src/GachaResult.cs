using UnityEngine;
using System;

#if UNITY_EDITOR
using UnityEditor;
#endif

/// <summary>
/// ガチャ結果表示制御
/// </summary>
public class GachaResult : MonoBehaviour
{
    //==============================================================
    // インナークラス
    //==============================================================

    /// <summary>
    /// ステータス列挙型
    /// </summary>
    private enum STATE
    {
        MAIN,
        PLAY,
        TUTORIAL,
        TUTORIAL_EXEC,
    };
    //==============================================================
    // プライベートメンバ変数
    //==============================================================

    // 内部ステータス
    private STATE state;


    //==============================================================
    // インスペクタからの設定項目
    //==============================================================
    [SerializeField]
    private GameObject obj_card = null;

    [SerializeField]
    private GameObject obj_evolution_mark = null;

    [SerializeField]
    private SysFontText text_name = null;

    [SerializeField]
    private exSpriteFont text_hp = null;

    [SerializeField]
    private exSpriteFont text_atk = null;

    [SerializeField]
    private SysFontText text_skill_s = null;

    [SerializeField]
    private SysFontText text_skill_a = null;

    [SerializeField]
    private GameObject      obj_onemore_mate = null;    // フレンドガチャワンモア用
    [SerializeField]
    private GameObject      obj_onemore_crystal = null; // クリスタルガチャワンモア用
    [SerializeField]
    private GameObject      obj_onemore_event = null; // イベントガチャワンモア用
    [SerializeField]
    private GameObject      obj_onemore_ticket = null;  // チケットガチャワンモア用
    [SerializeField]
    private EX2D_Button     obj_onemore_ticket_lock = null;  // チケットガチャワンモア用
    [SerializeField]
    private GameObject      obj_onemore_premium_mate = null;    // プレミアムチケットガチャワンモア用

    // カードテクスチャコピー用
    private Texture2D   texture_card;

    [SerializeField]
    private GameObject m_evolParent;
    [SerializeField]
    private exSpriteBorder m_evolBG;
    [SerializeField]
    private GameObject m_evolText;
    [SerializeField]
    private EX2D_Button m_ButtonAnswerSkill;
    [SerializeField]
    private EX2D_Button m_ButtonSpecialSkill;
    [SerializeField]
    private exSpriteFont breedText;

    /// <summary>
    /// 終了処理
    /// </summary>
    private void OnDestroy()
    {
        Utils.DestroyTexture(ref texture_card);
    }

    //==============================================================
    // イベントハンドラ
    //==============================================================

    /// <summary>
    /// スタートイベント
    /// </summary>
    private void Start()
    {
        GachaUserCardData gCardData = (GachaUserCardData)GachaManager.GetInstance().GetResultList()[0];

        //--------------------------------------------------------------
        // データ表示
        //--------------------------------------------------------------
        text_name.Text = gCardData.cardData.name;

        text_hp.text = string.Format(GameString.GetString("GACHA_HP"), gCardData.cardData.health);
        text_hp.Commit();

        text_atk.text = string.Format(GameString.GetString("GACHA_ATK"), gCardData.cardData.attack);
        text_atk.Commit();

        text_skill_s.Text = (gCardData.cardData.spSkillData == null)? GameString.GetString("GACHA_SKILL_NONE") : gCardData.cardData.spSkillData.name;
        text_skill_a.Text = (gCardData.cardData.answerSkillData == null)? GameString.GetString("GACHA_SKILL_NONE") : gCardData.cardData.answerSkillData.name;

        m_ButtonSpecialSkill.ButtonEnable = (gCardData.cardData.spSkillData != null);
        m_ButtonAnswerSkill.ButtonEnable = (gCardData.cardData.answerSkillData != null);

        // 「もう一回出来るよ」初期表示
        obj_onemore_mate.SetActive(GachaManager.GetInstance().GetExecGachaId() == Consts.GACHA_ID.FRIEND);
        obj_onemore_crystal.SetActive(GachaManager.GetInstance().GetExecGachaId() == Consts.GACHA_ID.CRYSTAL);
        obj_onemore_event.SetActive(GachaManager.GetInstance().GetExecGachaId() == Consts.GACHA_ID.EVENT);

        // ガチャボックスは制限がキツイので分岐を入れる(表示だけ無効にするようにする)
        if ( GachaManager.GetInstance().GetExecGachaId() == Consts.GACHA_ID.BOX ) {

            GachaBoxData p_data = GameManager.GetInstance().GetBoxGachaData();

            // 引けるボックスがなくビンゴに成っていないボックスがひけない
            if ((p_data.inboxTotalNum - p_data.inboxGetNum) < 1 ||
                PlayersStatus.GetInstance().GachaBoxPoint < GachaManager.GetInstance().GachaBoxCost())
            {
                obj_onemore_ticket.gameObject.SetActive(false);
                obj_onemore_ticket_lock.gameObject.SetActive(true);
                obj_onemore_ticket_lock.ButtonEnable = false;
            }
            else {
                obj_onemore_ticket.gameObject.SetActive(true);
                obj_onemore_ticket_lock.gameObject.SetActive(false);
            }
        }
        else {
            // それ以外は無効に
            obj_onemore_ticket.gameObject.SetActive(false);
            obj_onemore_ticket_lock.gameObject.SetActive(false);
        }

        obj_onemore_premium_mate.SetActive(GachaManager.GetInstance().GetExecGachaId() == Consts.GACHA_ID.PREMIUM_FRIEND);

        // 進化マーク表示
        obj_evolution_mark.SetActive(gCardData.cardData.isEvolutionCard());

        // 進化片表示
        createEvol(gCardData.cardData.attr, gCardData.cardData.evoMax, gCardData.cardData.evoNow);

        //--------------------------------------------------------------
        // リソースをセットアップ
        //--------------------------------------------------------------

        // カードテクスチャ設定
        Utils.DestroyTexture(ref texture_card);

        texture_card = (Texture2D)Instantiate(GachaManager.GetInstance().GetResultTexture(0, GachaManager.IMG_KIND.MIDDLE));

        obj_card.renderer.material.mainTexture = this.texture_card;

        // 種族設定
        breedText.text = gCardData.cardData.breedName;
        breedText.Commit();

        ChangeScene();

        // BGM再生:ガチャ
        SoundManager.GetInstance().Play(SoundManager.BGM.Main);
    }

    /// <summary>
    /// 進化玉を生成・設置
    /// </summary>
    /// <param name="type">属性</param>
    /// <param name="evolMax">進化たまの最大数</param>
    /// <param name="evolNum">現在の進化段階(0スタート)</param>
    private void createEvol(int type, int evolMax, int evolNum) {

        float center = -(24 + evolMax * 32);

        m_evolBG.width = 48 + 32 * evolMax;
        m_evolText.transform.localPosition = new Vector3(center, 0, -1);

        for (int i = 0; i < evolMax; i++) {
            GameObject o = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Card/CardEvolBall"));
            CardEvolBall temp = (CardEvolBall)o.GetComponent(typeof(CardEvolBall));

            temp.transform.parent = m_evolParent.transform;

            temp.transform.localPosition = new Vector3(center + (i + 1) * 32, 0, -1);

            if (i < evolNum) {
                temp.setElement(type);
            }
            else {
                temp.setBlack();
            }
        }
    }

    /// <summary>
    /// シーン遷移を行う
    /// </summary>
    private void ChangeScene()
    {
        state = STATE.MAIN;

        // ガチャ結果のカードデータを取得する
        GachaUserCardData gCardData = (GachaUserCardData)GachaManager.GetInstance().GetResultList()[0];

        // 当ガチャのチュートリアル結果表示中ならチュートリアル状態へ遷移する
        bool p_tutorial = GachaManager.GetInstance().IsTutorialResult();

        // スペシャルとフレンドカードの持ち数報告
        if (gCardData.present == true) {

            gCardData.present = false;

            // 生成して表示
            GameObject prefab = Instantiate(Resources.Load("Prefabs/System/Dialog")) as GameObject;

            DialogManager.GetInstance().SetDialogInfo(DialogManager.TYPE_ONE_BUTTON, null,
                              GameString.GetString("GACHA_WARNING_CARD_NUM"));
            DialogManager.GetInstance().SetAutoDestroy(true);
            DialogManager.GetInstance().SetOnCloseCompleteDelegate((o) =>
                   {
                       ChangeScene();
                   });
        }
        // チュートリアル遷移チェック
        else if ( p_tutorial ){
            GachaManager.GetInstance().SetTutorialResult( false );
            state = STATE.TUTORIAL;
        }

    }

    //--------------------------------------------------------------
    // 更新処理
    //--------------------------------------------------------------

    /// <summary>
    /// 更新イベント
    /// </summary>
    private void Update()
    {
        switch ( state )
        {
        case STATE.TUTORIAL:
            if ( FaderManager.GetInstance().isFading( FaderManager.TYPE.MASTER ) ){
                break;
            }

            state = STATE.TUTORIAL_EXEC;

            GameObject prefab = Instantiate( Resources.Load("Prefabs/Talk/Talk") ) as GameObject;
            prefab.transform.parent = this.gameObject.transform;
            prefab.transform.localPosition = new Vector3(0,0,-410);

            TalkManager.GetInstance().Open("gacha_result", this.gameObject, delegate()
                                           {
                                               state = STATE.MAIN;
                                           }, true, null);
            break;
        }
    }

    //==============================================================
    // UI通知イベントハンドラ
    //==============================================================

    /// <summary>
    /// ワンモアボタン押下時のイベントハンドラ
    /// </summary>
    private void OnPressedOnemore(EX2D_Button button)
    {
        // MAIN以外の状態だったら押下を無視
        if (this.state != STATE.MAIN){
            return;
        }
        this.state = STATE.PLAY;

        // ガチャをもう一回おこなう
        GachaManager.GetInstance().Play(GachaManager.GetInstance().GetExecGachaId(),
                                        GachaManager.GetInstance().GetExecGachaToken(), false, false,
                                        new GachaManager.OnPlayCompleteDelegate(OnPlayComplete));
    }

    /// <summary>
    /// ガチャ実行完了
    /// </summary>
    private void OnPlayComplete(int result)
    {
        if (result > 0){
            // ガチャ演出を含めて再生の場合イベント動画再生
            if( PlayersStatus.GetInstance().GetConfigStatus_SKIP_GACHA_ANIME() == 0 ){
                GachaManager.GetInstance().ChangeScene(GachaManager.SCENE.EVENT, false);
            }
            // ガチャ演出スキップのはリザルト画面に遷移
            else {
                GachaManager.GetInstance().ChangeScene(GachaManager.SCENE.RESULT, false);
            }

            // ボックスガチャの場合はワンモア表示を更新する
            if ( GachaManager.GetInstance().GetExecGachaId() == Consts.GACHA_ID.BOX ) {
                GachaBoxData p_data = GameManager.GetInstance().GetBoxGachaData();

                // 引けるボックスがなくビンゴに成っていないボックスがひけない
                if ((p_data.inboxTotalNum - p_data.inboxGetNum) < 1 ||
                    PlayersStatus.GetInstance().GachaBoxPoint < GachaManager.GetInstance().GachaBoxCost())
                {
                    obj_onemore_ticket.gameObject.SetActive(false);
                    obj_onemore_ticket_lock.gameObject.SetActive(true);
                    obj_onemore_ticket_lock.ButtonEnable = false;
                }
                else {
                    obj_onemore_ticket.gameObject.SetActive(true);
                    obj_onemore_ticket_lock.gameObject.SetActive(false);
                }
            }
            else {
                // それ以外は無効に
                obj_onemore_ticket.gameObject.SetActive(false);
                obj_onemore_ticket_lock.gameObject.SetActive(false);
            }

        }
        else {
            this.state = STATE.MAIN;
        }
    }

    /// <summary>
    /// 戻るボタン押下時のイベントハンドラ
    /// </summary>
    private void OnBackButton(EX2D_Button button)
    {
        // MAIN以外の状態だったら押下を無視
        if (this.state != STATE.MAIN){
            return;
        }

        if (GachaManager.GetInstance().GetExecGachaId() == Consts.GACHA_ID.BOX) {
            GameManager.GetInstance().ChangeScene(GameManager.SceneState.GACHA_MAIN);	// ガチャトップへ戻る
        } else {
            GachaManager.GetInstance().ChangeScene(GachaManager.SCENE.MENU, false);		// ガチャメニューシーンに遷移
        }
    }

    private void OnPressedAnswerSkill(EX2D_Button button) {
        GachaUserCardData gCardData = (GachaUserCardData)GachaManager.GetInstance().GetResultList()[0];

        string skill_name = (gCardData.cardData.answerSkillData == null)? GameString.GetString("GACHA_SKILL_NONE") : gCardData.cardData.answerSkillData.name;
        string skill_text = (gCardData.cardData.answerSkillData == null)? GameString.GetString("GACHA_SKILL_NONE") : gCardData.cardData.answerSkillData.text;

        GameObject prefab = Instantiate(Resources.Load("Prefabs/System/Dialog")) as GameObject;
        DialogManager.GetInstance().SetDialogInfo(DialogManager.TYPE_ONE_BUTTON, skill_name, skill_text);
    }

    private void OnPressedSpecialSkill(EX2D_Button button) {
        GachaUserCardData gCardData = (GachaUserCardData)GachaManager.GetInstance().GetResultList()[0];

        int timing = (gCardData.cardData.spSkillData == null) ? 0 : (int)gCardData.cardData.spSkillData.timing;

        string skill_name = (gCardData.cardData.spSkillData == null) ? GameString.GetString("GACHA_SKILL_NONE") : gCardData.cardData.spSkillData.name;
        string skill_text = (gCardData.cardData.spSkillData == null) ? GameString.GetString("GACHA_SKILL_NONE") : gCardData.cardData.spSkillData.text;

        string skill_text2 = (timing > 0) ? String.Format(GameString.GetString("CARD_SKILL_DESCRIPTION"), skill_text, timing) : skill_text;

        GameObject prefab = Instantiate(Resources.Load("Prefabs/System/Dialog")) as GameObject;
        DialogManager.GetInstance().SetDialogInfo(DialogManager.TYPE_ONE_BUTTON, skill_name, skill_text2);
    }
};
