using UnityEngine;
using System.Collections;
using System.Collections.Generic;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class GachaResult_10Card : MonoBehaviour
{
    [SerializeField]
    private GameObject m_cardListCtrl = null;   // カード選択リスト
    [SerializeField]
    private GameObject m_crystalOneMoreObject = null;   // クリスタルガチャワンモア用
    [SerializeField]
    private GameObject m_eventOneMoreObject = null; // イベントガチャワンモア用
    [SerializeField]
    private GameObject m_tuhaoOneMoreObject = null; // 10連召唤ワンモア用

    public GameObject Lottery_More; //10連召唤引晕按钮

    public bool If_Downima; //10连抽按钮是否为神引
    //--------------------------------------------------------------
    // カード詳細用
    //--------------------------------------------------------------
    private GameObject m_statusObj = null;      // カードステータス
    private GachaUserCardData m_statusCardData = null;      // ステータスの対象
    private bool m_isLock = false;

    private GameObject m_result3D = null;
    private GameObject m_resultHit = null;

    private List<GameObject> m_iconList = new List<GameObject>();

    private enum TextureNo {
        CARD = 0,
        BIG = 1,
        MAX = 2
    }

    private string[] m_texPath = new string[(int)TextureNo.MAX];

    /// <summary>
    /// 初期化
    /// </summary>
    public void initialize()
    {
        if (GachaManager.GetInstance().GetExecGachaId() == Consts.GACHA_ID.EVENT_10)
        {
            // 10連召喚ワンモア表示
            m_tuhaoOneMoreObject.SetActive(true);
            m_crystalOneMoreObject.SetActive(false);
            m_eventOneMoreObject.SetActive(false);
        }
        else if (PlayersStatus.GetInstance().gachaTen > 0)
        {
            // イベントガチャワンモア表示
            m_tuhaoOneMoreObject.SetActive(false);
            m_crystalOneMoreObject.SetActive(false);
            m_eventOneMoreObject.SetActive(true);
        }
        else
        {
            // クリスタルガチャワンモア表示
            m_tuhaoOneMoreObject.SetActive(false);
            m_crystalOneMoreObject.SetActive(true);
            m_eventOneMoreObject.SetActive(false);
        }

        //--------------------------------------------------------------
        // リソースをセットアップ
        //--------------------------------------------------------------

        // リストを作る
        System.Collections.ArrayList list = GachaManager.GetInstance().GetResultList();

        int count = 0;
        bool isRare = false;

        foreach (GachaUserCardData gCardData in list)
        {
            GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Gacha/GachaIcon"));
            obj.transform.parent = m_cardListCtrl.transform;

            if (count == 9)
            {
                // 10枚目は、1行できちゃうので、一個目の位置に置く
                obj.transform.localPosition = new Vector3(0, 167, 0);
            }
            else
            {
                obj.transform.localPosition = new Vector3((count % 3 - 1) * 90, 67 - ((count / 3) * 90), 0);
            }

            obj.transform.localScale = Vector3.one;

            GachaResultIcon icon = (GachaResultIcon)obj.GetComponent(typeof(GachaResultIcon));
            icon.setIconData(gCardData.cardData.cardId, GachaManager.GetInstance().getResultTextureList()[count * 2], (Consts.RARITY)gCardData.cardData.rarity, gCardData.cardData.attr, (gCardData.cardData.race > 0));
            icon.setDelegate(OnPressedIcon);

            m_iconList.Add(obj);

            if (gCardData.present == true)
            {
                isRare = true;
            }
            count++;
        }

        if(isRare ){
            // ここで新規カードゲット演出がそのままイベント実行でリザルト表示に入るので
            // 実行したらダイアログ自動破棄（これをやらないと遷移中ダイアログだけ表示が残る）
            GameObject prefab = Instantiate(Resources.Load("Prefabs/System/Dialog")) as GameObject;
            DialogManager.GetInstance().SetDialogInfo(DialogManager.TYPE_ONE_BUTTON, null, GameString.GetString("GACHA_WARNING_CARD_NUM"));
            DialogManager.GetInstance().SetAutoDestroy(true);
        }
    }

    // Use this for initialization
    void Start()
    {
        // BGM再生:ガチャ
        SoundManager.GetInstance().Play(SoundManager.BGM.Main);

        if (If_Downima &&  Lottery_More.transform.FindChild("Onemore_tuhao")) {
            Lottery_More.transform.FindChild("Onemore_tuhao").gameObject.renderer.material.mainTexture = (Texture)GameManager.m_LotteryTextures[1];
        }

    }

    // Update is called once per frame
    void Update() {

    }

    /// <summary>
    /// 戻るボタンイベントハンドラ
    /// </summary>
    private void OnBackButton()
    {
        if (m_isLock == true){
            return;
        }

        GachaManager.GetInstance().ChangeScene(GachaManager.SCENE.MENU, false);		// ガチャメニューシーンに遷移
    }

    /// <summary>
    /// もう一回召喚イベントハンドラ
    /// </summary>
    private void OnReGacha()
    {
        if (m_isLock == true){
            return;
        }
        GachaManager.GetInstance().Play(GachaManager.GetInstance().GetExecGachaId(),
                                        GachaManager.GetInstance().GetExecGachaToken(), false, false,
                                        new GachaManager.OnPlayCompleteDelegate(OnReGachaComplete));
    }

    /// <summary>
    /// もう一回召喚完了イベントハンドラ
    /// </summary>
    private void OnReGachaComplete(int result)
    {
        if (result > 0)
        {
            // ガチャの実行演出を含める場合
            if( PlayersStatus.GetInstance().GetConfigStatus_SKIP_GACHA_ANIME() == 0 ){
                GachaManager.GetInstance().ChangeScene(GachaManager.SCENE.EVENT, false);
            }

            // ガチャの実行演出をスキップする場合はリザルト画面表示に遷移
            else {
                GachaManager.GetInstance().ChangeScene(GachaManager.SCENE.RESULT, false);
            }
        }
    }

    private void OnPressedIcon(int cardID)
    {
        if (m_isLock == true){
            return;
        }
        m_isLock = true;

        // リストを作る
        System.Collections.ArrayList list = GachaManager.GetInstance().GetResultList();

        foreach (GachaUserCardData gCardData in list)
        {
            if (gCardData.cardData.cardId == cardID)
            {
                m_statusCardData = gCardData;

                // カードテキスチャのロード
                m_texPath[(int)TextureNo.CARD] = "card/middle/" + gCardData.cardData.middleImg + ".png";
                m_texPath[(int)TextureNo.BIG] = "card/big/" + gCardData.cardData.bigImg + ".png";

                loadStatusTexture();

                break;
            }
        }
    }

    private void loadStatusTexture()
    {
        NetworkRequestManager.GetInstance().requestImagesByPath(m_texPath, new NetworkRequestManager.RecievedAllTextures(loadStatusTextureComplete), 0);
    }

    private void loadStatusTextureComplete(int result, Texture2D[] texList)
    {
        if (result < 0)
        {
        }
        else
        {
            bootStatusView(m_statusCardData, texList);
        }

    }

    private void bootStatusView(GachaUserCardData data, Texture2D[] texList)
    {
        UserCardData cardData = data.cardData;

        this.m_statusObj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Card/cardstatusview"));
        this.m_statusObj.transform.parent = this.gameObject.transform;
        this.m_statusObj.transform.localPosition = new Vector3(0, 0, -400);
        this.m_statusObj.transform.localScale = Vector3.one;

        cardStatusView.SetupInfo info = new cardStatusView.SetupInfo();

        info.lv_now = cardData.level;
        info.lv_max = cardData.maxLv;

        info.exp_now = cardData.nowLvExp;
        info.exp_next = cardData.nextExp - cardData.nowLvExp;

        info.hp = (int)cardData.health;
        info.atk = (int)cardData.attack;
        info.cost = cardData.cost;

        info.cardNo = 0;
        info.elem = cardData.attr;

        info.evolNum = cardData.evoNow;
        info.evolMax = cardData.evoMax;

        info.name = cardData.name;

        info.card = texList[(int)TextureNo.CARD];
        info.bigImage = texList[(int)TextureNo.BIG];

        info.breedName = cardData.breedName;

        if (cardData.answerSkillData != null) {
            info.skill_1 = cardData.answerSkillData.name;
            info.skill_1_detail = cardData.answerSkillData.text;
        }
        else {
            info.skill_1 = GameString.GetString("GACHA_SKILL_NONE");
            info.skill_1_detail = string.Empty;
        }

        if (cardData.spSkillData != null) {
            info.skill_2 = cardData.spSkillData.name;
            info.skill_2_detail = cardData.spSkillData.text;
            info.skill_2_timing = (int)cardData.spSkillData.timing;
        }
        else {
            info.skill_2 = GameString.GetString("GACHA_SKILL_NONE");
            info.skill_2_detail = string.Empty;
            info.skill_2_timing = 0;
        }

        info.race = cardData.race;

        this.m_statusObj.GetComponent<cardStatusView>().Setup(info, OnCardStatusViewCloseComplete, cardStatusView.TYPE.GACHA_RESULT, null);

        //----------
        // リソースを解放
        //----------
        Resources.UnloadUnusedAssets();
    }

    private void OnCardStatusViewCloseComplete(int result)
    {
        GameObject.Destroy(this.m_statusObj);
        m_isLock = false;
    }
}
