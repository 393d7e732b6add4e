/*
 * Runs the quest screen as a frame-driven state machine kept in the integer state field. Update
 * hands tournament play to updatePvn and defender play to updateDefender. Normal quests count
 * progress from 0 to 100 percent while UpdateQuestMove scrolls, stacks or rotates the field models
 * that SetQuestData builds. Progress ticks fire step events (battles through SetBattle and
 * SetVortex, treasure quizzes through TresureUpdate), 99 percent starts the boss, and 100 percent
 * shows the clear logo and requests the result. Battles change scene between Suspend and Resume,
 * and connectMode lets the network error dialog reissue a failed request.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// クエスト画面管理クラス
/// </summary>
public class QuestManager : EL_Singleton<QuestManager>
{
    /// <summary>
    /// クエストで使う画像効果のタイプ
    /// </summary>
    public enum TransitionType
    {
        /// <summary>
        /// SetVortex chooses among these values. Vortex and FishEye each get their own camera
        /// component, while WaveV, BlockFade and Tex share EncountEffect and take their shader from
        /// ImageEffect_Common at index 0, 1 and 2.
        /// </summary>
        Vortex,
        FishEye,
        WaveV,
        BlockFade,
        Tex,

        Max
    }

    public SysFontText stageTitle;  // タイトル         
    public SysFontText questTitle;  // クエスト名

    /// <summary>
    /// The text is rebuilt as the number plus "%", for example "37%", and Commit is called each
    /// time progress is shown: in Init, on each Update tick, and at stage clear.
    /// </summary>
    public exSpriteFont progressNumber;   // 進捗数
    /// <summary>
    /// Its X scale is progress / 100, so 37 percent gives 0.37 and 100 gives full width; the Y and
    /// Z scales stay 1.
    /// </summary>
    public GameObject progressBar;  // 進捗バー
    public Shader ImageEffect_Vortex;   // 画像効果（渦）
    public Shader ImageEffect_FishEye;  // 画像効果（レンズ）
    /// <summary>
    /// SetVortex indexes this array at 0 for WaveV, 1 for BlockFade and 2 for Tex, so at least
    /// three shaders must be assigned in the inspector for those transitions to find one.
    /// </summary>
    public Shader[] ImageEffect_Common; // 画像効果（共通）

    /****************** 進捗表示 ********************/
    public GameObject logoClear;            // クリア演出用のクリアロゴ
    public GameObject info;                 // インフォ
    [SerializeField]
    private GameObject obj_bottom_bar;      // 下部バー
    [SerializeField]
    private GameObject obj_menu;            // メニュー

    /// <summary>
    /// Created once in SetQuestData, or by Separate_Cat when absent, as a child of this transform
    /// at local (0, -320, -10). Separate_Cat detaches it from this transform and Combine_Cat
    /// reattaches it, and TresureUpdate hides and shows its children around the quiz.
    /// </summary>
    GameObject cat;                         // ネコいないいないばぁ対策

    /// <summary>
    /// The step whose enemies or treasure are being handled. The transition callbacks,
    /// TresureUpdate and GetDropEnemyId all read it, so it must be assigned before SetBattle,
    /// SetTresure or OnBossEncount start their sequences.
    /// </summary>
    public QuestStep currentQuestStep;
    private GameObject pvn;
    private GameObject pvnResult;
    private GameObject sortQuiz;
    private GameObject bossEncountEffect;
    /// <summary>
    /// Carries the fog setting across a battle: Suspend copies RenderSettings.fog here and turns
    /// fog off, and Resume writes it back. The dungeon and ice fields set it to false together with
    /// the fog itself, so Resume keeps fog off for them.
    /// </summary>
    private bool fogBk;
    private GameObject drop;

    /******************** 進捗 **************************/
    public int progress;
    /// <summary>
    /// Countdown in seconds to the next percent. STATE_START arms it with progressPace, and every
    /// tick that increments progress re-arms it with the same value.
    /// </summary>
    private float progressTime;
    /// <summary>
    /// Seconds per percent, computed in SetQuestData. With five non-boss steps, 100 / 5 = 20 and 2
    /// / 20 = 0.1, so walking from 0 to 99 percent takes about ten seconds of STATE_PROGRESS
    /// frames, not counting time spent in battles or treasure.
    /// </summary>
    private float progressPace;
    /// <summary>
    /// Cleared whenever progress increments and set once the step-event check has run for the new
    /// value, so each percent is tested for an event at most once however many frames it lasts.
    /// </summary>
    private bool encounted;
    /// <summary>
    /// Index into questStepList of the next step to fire. Normal quests increment it after each
    /// step event; tournament play increments it when each interim report closes; defender play
    /// restores it from PlayersStatus.
    /// </summary>
    public int currentStep;
    /// <summary>
    /// Phase of the camera bob. UpdateQuestMove advances it by WALK_TIME_RATE per second and feeds
    /// it to Mathf.Sin to get the vertical offset.
    /// </summary>
    private float walkTimeNow;

    /******************** シーンオブジェクト **************************/
    private const int EVENT_BOSS_BATTLE = 10;
    /// <summary>
    /// Besides feeding the pace formula in SetQuestData, this same value is the delay
    /// SetupStageClear gives the clear logo before STATE_RESULT requests the result.
    /// </summary>
    private const float PROGRESS_TIME = 2f;

    /********************　アニメーション速度 *******************/
    public const float WALK_TIME_RATE = 10f;
    /// <summary>
    /// WALK_TIME_RATE does several jobs: base walk speed is twice it (20 units per second), LONG
    /// maps space sections twelve times it (120), it sets the bob phase rate, and it is the z used
    /// for weather and the boss effect. WALK_RATE_Y is the bob amplitude.
    /// </summary>
    public const float WALK_RATE_Y = 0.06f;

    /******************** ステート ***********************************/
    public const int STATE_INIT = 0;
    /// <summary>
    /// The state field holds one of these values and Update, updatePvn and updateDefender switch on
    /// it. isEventBossState tests the range 14 through 18, so any new event-boss state must keep
    /// those values contiguous.
    /// </summary>
    public const int STATE_START = 1;
    public const int STATE_PROGRESS = 2;
    public const int STATE_ENCOUNT = 3;
    public const int STATE_TRESURE = 4;
    public const int STATE_BOSS = 5;
    public const int STATE_GOAL = 6;
    public const int STATE_RESUME = 7;
    public const int STATE_DESTROY = 8;
    public const int STATE_SUSPEND = 9;
    public const int STATE_RESULT = 10;
    public const int STATE_MENU = 11;
    public const int STATE_PVN_RESULT = 12;
    public const int STATE_BOSS_ENCOUNT = 13;

    public const int STATE_EVENT_BOSS_BEFORE = 14;
    public const int STATE_EVENT_BOSS_CONNECT = 15;
    public const int STATE_EVENT_BOSS_CONNECT2 = 16;
    public const int STATE_EVENT_BOSS_BATTLE = 17;
    public const int STATE_EVENT_BOSS_AFTER = 18;
    
    public const int STATE_RETIRE = 19;
    public const int STATE_TALK_BOSS_AFTER = 20;
    // Names that callers from another version use for these states; the stand-by states (-1) are never entered here.
    public static class State { public const int Battle_Boss = STATE_BOSS, Quest_Event = STATE_EVENT_BOSS_BATTLE, ON_DH_STAND_BY_BATTLE = -1, ON_RAID_STAND_BY_BATTLE = -1; }
    
    /***************** トレジャーステート ******************/
    public const int TRESURE_INIT = 0;
    /// <summary>
    /// subState values for TresureUpdate, which runs only while state is STATE_TRESURE; SetTresure
    /// resets it to TRESURE_INIT. The shown path runs INIT, EFFECT, FALLDOWN, PRE_QUIZ, QUIZ, then
    /// either SUCCESS followed by GET, or FAILD.
    /// </summary>
    public const int TRESURE_EFFECT = 1;
    public const int TRESURE_FALLDOWN = 2;
    public const int TRESURE_QUIZ = 3;
    public const int TRESURE_SUCCESS = 4;
    public const int TRESURE_FAILD = 5;
    public const int TRESURE_CONTINUE = 6;
    public const int TRESURE_PRE_QUIZ = 7;  // クイズの出題直前
    public const int TRESURE_GET = 8;             // 取得
    
    /// <summary>
    /// The HILL field fills only this many of the five fieldModel slots; the rolling branch of
    /// UpdateQuestMove loops to this count, so the remaining slots stay null for that field.
    /// </summary>
    const int ROLLING_FILED_MODEL_NUM = 2;
    /// <summary>
    /// The value 60 serves as several quantities: the X angle between the two rolling hill copies,
    /// the camera field of view in SetDefaultCamera, the Z spacing of normal field sections, and
    /// the background height on stair fields.
    /// </summary>
    const float HILL_FILED_MODEL_ROTATION_X = 60f;
    
    /***************　ステージクリアが発生すると演出画面への遷移が開始されるまでの待ち時間 ************/
    private float timeSpawn;

    /// <summary>
    /// Chosen per field in SetQuestData. UPPER marks the stair fields: the camera takes the upper
    /// pose, effects are placed relative to the camera's rotation, and the bob is skipped. RUN and
    /// JOG multiply walk speed by 3 and 2; ROLLING pairs with MapType.ROLLING.
    /// </summary>
    private enum MoveType
    {
        NORMAL = 0,
        UPPER = 1,

        RUN = 2,
        JOG = 3,
        
        ROLLING = 4,
        MAX = 5,
    }
    /// <summary>
    /// Selects the layout built in SetQuestData and the scroll branch in UpdateQuestMove: LONG
    /// spaces sections 120 apart instead of 60, UPSTAIR stacks them vertically, ROLLING rotates two
    /// copies, and ORLANDI_BRIDGE scrolls like NORMAL with its own middle-ground drift.
    /// </summary>
    private enum MapType
    {
        NORMAL = 0,
        UPSTAIR = 1,
        LONG = 2,
        ROLLING = 3,
        ORLANDI_BRIDGE = 4,
    }
    private MoveType m_moveType;
    private MapType m_mapType;
    /// <summary>
    /// Turned off for stair fields, the tower field and the zero-world field; while false the
    /// camera bob in UpdateQuestMove is skipped even though the field still moves.
    /// </summary>
    private bool m_isCameraWalk = true;

    // フィールド
    private const float STAIR_HEIGHT = 90;
    private const float STAIR_MOVE_ROT = -16;
    /// <summary>
    /// Worked value: 360 / -16 = -22.5 seconds per full turn, 90 / -22.5 = -4, negated to 4 units
    /// per second. So a stair section descends exactly one STAIR_HEIGHT during one full turn of
    /// STAIR_MOVE_ROT.
    /// </summary>
    private const float STAIR_MOVE_SPEED = -(STAIR_HEIGHT / (360 / STAIR_MOVE_ROT));
    /// <summary>
    /// Slot 0 is the loaded field and the other slots are clones of it. OnDestroy, Suspend, Resume
    /// and SetActive_FieldModel skip null slots, which covers HILL, where only two slots are
    /// filled, and tournament or defender play, where none are.
    /// </summary>
    private GameObject[] fieldModel = new GameObject[5];
    private GameObject fieldBg;
    private GameObject m_middleGround;
    /// <summary>
    /// -16 / 4 = -4 degrees per second, so the stair middle ground turns at a quarter of the rate
    /// of the stair sections.
    /// </summary>
    private static readonly float STAIR_MG_MOVE_ROT = -16 / 4;

    /// <summary>
    /// Counter handed to PlayersStatus.SetPvnBattleCnt. SetBattle passes the current value and then
    /// increments it; the tournament and defender INIT states set it to currentStep.
    /// </summary>
    public int battleNum;
    public int state;
    /// <summary>
    /// State to return to when the retire menu is cancelled; OnMenuPressed sets it only while state
    /// is STATE_PROGRESS, so a cancel always resumes walking.
    /// </summary>
    private int state_bk;
    private int subState;           // サブステート
    /// <summary>
    /// Guards the enemy attach inside the transition callbacks so it happens once per transition
    /// even though update callbacks arrive every frame; SetVortex and OnBossEncount reset it to
    /// false.
    /// </summary>
    private bool isChanged;         // 遷移中か        
    /// <summary>
    /// Both BGM fields are reset to the default battle and boss tracks at the start of each field
    /// setup; only SANGOKU replaces them with its own pair.
    /// </summary>
    private SoundManager.BGM m_battleBGM;
    private SoundManager.BGM m_bossBGM;

    /// <summary>
    /// Exists only while state is STATE_MENU; Update polls its RetireMenu component every frame and
    /// destroys it when the menu is cancelled.
    /// </summary>
    private GameObject retireMenu;
    
    /// <summary>
    /// Replaced with a new empty list in Init, then, if the treasure save flag is set, replaced
    /// again by the list rebuilt from the saved JSON.
    /// </summary>
    public System.Collections.ArrayList treasureArrayList;  //取得したトレジャーを保存する用のリスト
    
    /************ クエスト終了時の結果 *******/
    public QuestResult m_questResult;
    public LoseType m_loseType;
    
    public enum QuestResult
    {
        Win = 0,
        Lose = 1,
    }
    /// <summary>
    /// Lets callers write RESULT_TYPE.WIN for QuestResult.Win.
    /// </summary>
    public static class RESULT_TYPE { public const QuestResult WIN = QuestResult.Win; }
    public enum LoseType
    {
        None = 0,
        Retire = 1,     // リタイア
        GameOver = 2,   // 倒される
    }

    /// <summary>クエストリザルト画面遷移時に遷移先に渡すデータを渡す処理</summary>
    /// <param name="list">今回クエストで戦闘に参加した累計データリスト</param>
    public void SetTreasureResultList(System.Collections.ArrayList list)
    {
        // Stores the reference that is passed in; this method does not copy the list.
        treasureArrayList = list;
        Debug.Log("List Updated");
    }
    
    /// <summary>結果画面で必要になる情報をセットする処理
    /// <param name="result">クエスト勝敗結果</param>
    /// <param name="type">敗北の種類</param>
    /// </summary>
    public void SetResultType(QuestResult result, LoseType type = LoseType.None)
    {
        // LoseType defaults to None, so a win needs only the result; RequestLoseResult passes Lose
        // together with the reason.
        m_questResult = result;
        m_loseType = type;
    }

    /// <summary>
    /// Holds whichever Create method ran last. Each of them parents its object to the battle camera
    /// so the effect follows the view; OnDestroy destroys it.
    /// </summary>
    private GameObject weatherEffect;

    /// <summary>
    /// Init resets this, _totalCorrectNum and the battle log at the start of each quest; within
    /// this class that reset is the only write, the properties are the outside access.
    /// </summary>
    int _comboNum;
    /// <summary>スキル連撃ボーナス時のコンボ数</summary>
    public int comboNum { get { return _comboNum; } set { _comboNum = value; } }
    int _totalCorrectNum;
    public int totalCorrectNum { get { return _totalCorrectNum; } set { _totalCorrectNum = value; } }
    string _batteLog = string.Empty;
    /// <summary>ログ送信用</summary>
    public string batteLog { get { return _batteLog; } set { _batteLog = value; } }

    /// <summary>
    /// Inspector colours exposed through properties. The weather creators below write GameManager's
    /// background colours, not these fields.
    /// </summary>
    [SerializeField]
    Color _addBGColor = Color.black;
    Color _defaultAddBGColor = Color.black;
    public Color addBGColor { get { return _addBGColor; } set { _addBGColor = value; } }
    [SerializeField]
    Color _mulBGColor = Color.white;
    Color _defaultMulBGColor = Color.black;
    public Color mulBGColor { get { return _mulBGColor; } set { _mulBGColor = value; } }

    public Color defaultAddBGColor { get { return _defaultAddBGColor; } }
    public Color defaultMulBGColor { get { return _defaultMulBGColor; } }

    /// <summary>
    /// Camera rotation for stair fields. SetUpperCamera applies it, and OnBattleCameraUpdateXRot
    /// uses it as the base rotation before adding the treasure tilt.
    /// </summary>
    readonly Vector3 m_upperCameraEuler = new Vector3(354.4f, 21.3f, 0);
    /// <summary>
    /// Puts the battle camera at local (0, 0, -10) with no rotation and a field of view of 60, the
    /// value of HILL_FILED_MODEL_ROTATION_X. Init calls it for every quest and Resume calls it for
    /// non-stair fields.
    /// </summary>
    void SetDefaultCamera()
    {
        EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.localPosition = new Vector3(0.0f, 0.0f, -10.0f);
        EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.rotation = Quaternion.identity;
        EL_Singleton<GameManager>.GetInstance().BattleCamera.fov = HILL_FILED_MODEL_ROTATION_X;
    }
    /// <summary>
    /// Moves the camera to local (-46.5, 17.5, -10) and turns it to m_upperCameraEuler. Unlike
    /// SetDefaultCamera it leaves the field of view unchanged.
    /// </summary>
    void SetUpperCamera()
    {
        EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.localPosition = new Vector3(-46.5f, 17.5f, -10.0f);
        EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.rotation = Quaternion.Euler(m_upperCameraEuler);
    }

    ArrayList dummyEnemyDataList = new ArrayList ( new EnemyData [] {new EnemyData(), new EnemyData()} );
    ArrayList dummyQuestStepList = new ArrayList(new QuestStep[] { new QuestStep(1, 1, 1, null) });

    private bool IsNekoMessage;

    /******************** トレジャー **************************/
    private GameObject treasureBox;
    private GameObject treasureItem;
    private GameObject effect;
    private float m_treasureRot;

    /******************** 敵データ取得状況 **************************/
    private bool isEnemyDataAttached;
    private bool isEnemyImageAttached;
    private bool isEnemyAttached;
    private CONNECT_MODE connectMode;

    /// <summary>初期化
    /// </summary>
    protected override void Initialize()
    {

    }

    /// <summary>終了
    /// </summary>
    void OnDestroy()
    {
        // Frees every field section, the drop UI, the background, the middle ground, the
        // tournament objects and the weather effect, then removes camera effects and the treasure
        // box, so objects created for the quest do not outlive this manager.
        for (int i = 0; i < fieldModel.Length; i++)
        {
            if (fieldModel[i] != null)
            {
                Destroy(fieldModel[i]);
                fieldModel[i] = null;
            }
        }

        Destroy(drop);
        drop = null;
        Destroy(fieldBg);
        fieldBg = null;
        Utils.SafeDestroy(ref m_middleGround);

        if(pvn!=null){
           Destroy(pvn);
            pvn = null;
        }
        if(pvnResult!=null){
            Destroy(pvnResult);
            pvnResult = null;
        }
        if(weatherEffect!=null)
        {
            Destroy(weatherEffect);
            weatherEffect = null;
        }
        // DestroyScreenEffect returns early when the GameManager instance is null and logs instead
        // when the camera is gone.
        DestroyScreenEffect();
        DestroyTreasureBox();
    }


    /// <summary>クエスト画面初期化
    /// <param name="is_resume">リジューム時 = true、通常起動時 = false</param>
    /// </summary>
    public void Init(bool is_resume)
    {
        // Init resets per-quest counters and UI. state 0 is STATE_INIT, so in a normal quest the
        // next Update moves straight to STATE_START.
        EL_Singleton<PlayersStatus>.GetInstance().SaveCurrentExp();
        SetDefaultCamera();
        progress = 0;
        _comboNum = 0;
        _totalCorrectNum = 0;
        _batteLog = string.Empty;
        state = 0;

        // With progress just reset to 0, the bar gets X scale 0 and the text reads "0%".
        progressBar.transform.localScale = new Vector3(progress / 100f, 1, 1);
        progressNumber.text = progress + "%";
        progressNumber.Commit();
        // Hides the clear logo's children so the clear effect shown by SetupStageClear starts
        // hidden.
        Utils.DeactivateChildren(logoClear, false);

        // Tournament and defender play hide the info panel, bottom bar and menu. Only normal
        // quests play a BGM here, by casting the quest's bgmId to the BGM enum.
        if (EL_Singleton<GameManager>.GetInstance().IsTournament() ||
            EL_Singleton<GameManager>.GetInstance().IsDefender())
        {
    	       info.SetActive(false);
    	       obj_bottom_bar.SetActive(false);
    	       obj_menu.SetActive(false);
        }
        else
        {
            // クエストのBGMを再生
            QuestData questData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData();
            EL_Singleton<SoundManager>.GetInstance().Play((SoundManager.BGM)questData.bgmId);
        }

        // Creates the drop UI once; later calls reuse it because InstantiateDropItemMain checks
        // drop for null.
        InstantiateDropItemMain();
        treasureArrayList = new System.Collections.ArrayList();

        //トレジャーのセーブデータからリストを復旧する
        if(Game.SaveData.GetInt("TREASURE_HAS_SAVE",0) == 1)
        {
            //フラグを下げる
            Game.SaveData.SetInt("TREASURE_HAS_SAVE",0);
            Game.SaveData.Save();

            //リストの復旧
            SetTreasureResultList(EL_Singleton<PlayersStatus>.GetInstance().JsonToTreasureData(Game.SaveData.GetString("TREASURE_DATA",string.Empty)));

            //念のため
            Debug.Log("Treasure List Recovered from save.");
        }

        if (EL_Singleton<GameManager>.GetInstance().IsTournament())
        {
            SetResultType(QuestResult.Win, LoseType.None); // PvNは負けた場合遷移し直してもらうので、連続して値がクリアされない様に開始時と終了時にクリア
            Instantiate_PvnBattleManager(is_resume);

            // 戦闘マネージャが初期化終わるまで待てないので、見えないところに移動させておく
            transform.localPosition = new Vector3(1000, 0, 0);

            int questState = EL_Singleton<PlayersStatus>.GetInstance().GetQuestState();
            // A tournament resumed into STATE_RESULT restores the step and reopens the interim or
            // final report at once. Resuming into STATE_ENCOUNT only restores the step, so
            // updatePvn's INIT case reloads that step's battle on the next frame.
            if (is_resume && questState == STATE_RESULT)
            {
                currentStep = EL_Singleton<PlayersStatus>.GetInstance().GetCurrentStep();
                SetupPvnResult();
            }
            else if (questState == STATE_ENCOUNT)
            {
                // 戦闘から再開するのでステップを復元する。
                currentStep = EL_Singleton<PlayersStatus>.GetInstance().GetCurrentStep();
            }
        }
        else if (EL_Singleton<GameManager>.GetInstance().IsDefender())
        {
            // Defender play always restores the step. When resumed into STATE_RESULT it jumps to
            // STATE_DESTROY and requests the result directly, so updateDefender does nothing
            // further.
            currentStep = EL_Singleton<PlayersStatus>.GetInstance().GetCurrentStep();
            int questState = EL_Singleton<PlayersStatus>.GetInstance().GetQuestState();
            if (is_resume && questState == STATE_RESULT)
            {
                this.state = STATE_DESTROY;
                EL_Singleton<GameManager>.GetInstance().RequestResult(DelegateRequestResult);
            }
        }

        // saversIndex is read from SAVERS_INDEX only when HELPER_HAS_SAVE is 1; otherwise it is
        // -1. The flag is then cleared so a later start does not reuse it.
        bool isHelperSaved = Game.SaveData.GetInt("HELPER_HAS_SAVE", 0) == 1;

        EL_Singleton<PlayersStatus>.GetInstance().saversIndex = isHelperSaved ? Game.SaveData.GetInt("SAVERS_INDEX", -1) : -1;
        // 下げる
        Game.SaveData.SetInt("HELPER_HAS_SAVE", 0);
    }

    public void Instantiate_PvnBattleManager(bool is_resume)
    {
        // The prefab is loaded as a sibling of this object, then the EL_Singleton PvnBattleManager
        // is initialised and given the matched users' data, their textures and the resume flag.
        pvn = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/PvnBattleManager"));
        pvn.transform.parent = transform.parent;
        // 戦闘マネージャが初期化終わるまで待てないので、見えないところに移動させておく
        pvn.transform.localPosition = new Vector3(1000, 0, 0);
        EL_Singleton<PvnBattleManager>.GetInstance().Init();
        EL_Singleton<PvnBattleManager>.GetInstance().SetPlayerData
            (EL_Singleton<GameManager>.GetInstance().GetPvnMatchUserDataList(),
             EL_Singleton<GameManager>.GetInstance().GetPvnMatchUserTexture(),
             is_resume);
    }
    private void Instantiate_DefenderBattleManager(bool is_resume)
    {
    }

    public int GetDropEnemyId()
    {
        // Logs an error and returns 0 when no step has been set; otherwise returns the current
        // step's dropEnemyId.
        if (currentQuestStep == null) { Debug.LogError(currentQuestStep); return 0; }

        return currentQuestStep.dropEnemyId;
    }

    /// <summary>クエストデータの取得
    /// </summary>
    public void SetQuestData()
    {
        // Reads quest and step data from GameManager and sets step count and pace. For normal
        // quests it then builds the field: loads the model, clones it into the layout for the map
        // type, adds background and sub-objects, sets the titles, creates the cat once and picks a
        // weather effect.
        GameManager gameManager = EL_Singleton<GameManager>.GetInstance();

        /// データ取得
        QuestData questData = gameManager.GetCurrentQuestData();
        QuestStepData questStepData = gameManager.GetCurrentQuestStepData();

        // QuestStepの個数から、Step数を更新.
        questData.step = questStepData.questStepList.Count - 1;    // -1 は ボスがクエストステップに含まれているため

        // The int cast truncates: step 3 gives 100 / 3 = 33.3, cast to 33, and then 2 / 33 gives
        // about 0.0606 seconds per percent.
        progressPace = (int)(100f / questData.step);
        progressPace = PROGRESS_TIME / progressPace;

        currentStep = 0;
        // GameManager's default background colours are set before the field switch because
        // CreateThunder and CreateSnowStorm may overwrite them later in this method.
        gameManager.defaultAddBGColor = Color.black;
        gameManager.defaultMulBGColor = Color.white;

        // Tournament and defender quests build no field, so their fieldModel slots stay null and
        // the null checks in Suspend, Resume and SetActive_FieldModel skip them.
        if (gameManager.IsTournament() || gameManager.IsDefender()) return;

        // The switch appends a resource name and may change fog, movement type, map type, camera
        // walk and BGM. Cases that do not set the movement or map type leave them at their current
        // values, NORMAL on a new instance.
        string filePath = "Models/Quest/";
        // When this flag ends false, no weather effect is created below. The dungeon clears it
        // unless the weather is Sparks, and the night stair clears it in every case.
        bool isNightTime = true;
        m_battleBGM = SoundManager.BGM.Battle;
        m_bossBGM = SoundManager.BGM.BossM;

        switch ((QuestData.FIELD_MODEL)questData.d_modelType)
        {
            case QuestData.FIELD_MODEL.DUNGEON:     // ダンジョン
                filePath += "FLD00_danjon";
                // Sets up black fog from 180 to 200 but leaves fog switched off; fogBk is set
                // false as well, so Resume keeps it off after a battle.
                RenderSettings.fogColor = new Color(0, 0, 0, 1f);
                RenderSettings.fog = fogBk = false;
                RenderSettings.fogStartDistance = 180;
                RenderSettings.fogEndDistance = 200;
                if (questData.d_Weather != QuestData.Weather.Sparks)
                    isNightTime = false;
                break;
            case QuestData.FIELD_MODEL.HIGHWAY:     // 高速道路            	
                filePath += "FLD01_kaidou";
                break;
            case QuestData.FIELD_MODEL.GRASS:       //　草原
                filePath += "FLD05_sougen";
                break;
            case QuestData.FIELD_MODEL.DESERT:      //　砂漠
                filePath += "FLD02_sabaku";
                break;
            case QuestData.FIELD_MODEL.NIGHT_DESERT://　砂漠(夜)
                filePath += "FLD02_sabaku_N";
                break;
            case QuestData.FIELD_MODEL.FOREST:      //　森林
                filePath += "FLD03_sinrin";
                break;
            case QuestData.FIELD_MODEL.ICE:         //　氷河                
                filePath += "FLD04_hyouga";
                RenderSettings.fogColor = new Color(1f, 1f, 1f, 1f);
                RenderSettings.fog = fogBk = false;
                RenderSettings.fogStartDistance = 180;
                RenderSettings.fogEndDistance = 200;
                break;
            case QuestData.FIELD_MODEL.WATERSIDE:   //　水辺
                filePath += "FLD06_waterside";
                break;
            case QuestData.FIELD_MODEL.RAID_BATTLE://　ボス戦
                // RAID_BATTLE returns before any model is loaded, so no field, background, title
                // text, cat or weather is set up for it.
                return;
            case QuestData.FIELD_MODEL.STAIR:   //　階段
                filePath += "FLD07_stairs";
                m_isCameraWalk = false;
                m_moveType = MoveType.UPPER;
                m_mapType = MapType.UPSTAIR;
                break;
            case QuestData.FIELD_MODEL.NIGHT_STAIR://　夜階段
                filePath += "FLD07_stairs_N";
                isNightTime = false;
                m_isCameraWalk = false;
                m_moveType = MoveType.UPPER;
                m_mapType = MapType.UPSTAIR;
                break;
            case QuestData.FIELD_MODEL.RUINS:   //　遺跡
                filePath += "FLD08_iseki";
                break;
            case QuestData.FIELD_MODEL.CITY:    //　市街
                filePath += "FLD09_sigai";
                break;
            case QuestData.FIELD_MODEL.FOREST_XMAS: // 森林XMas
                filePath += "FLD03_sinrin_Xmas";
                break;
            case QuestData.FIELD_MODEL.SANGOKU:
                m_battleBGM = SoundManager.BGM.SangokuBattle;
                m_bossBGM = SoundManager.BGM.SangokuBoss;
                filePath += "FLD10_sangoku";
                break;
            case QuestData.FIELD_MODEL.WORLD_ZERO: //  ゼロの世界
                filePath += "FLD11_Zero";
                m_isCameraWalk = false;
                break;
            case QuestData.FIELD_MODEL.TOWER_THUNDER: // 塔雷雨は階段と同じ
                m_isCameraWalk = false;
                m_moveType = MoveType.UPPER;
                m_mapType = MapType.UPSTAIR;
                filePath += "FLD07_02_DG_stairs";
    			break;
    		case QuestData.FIELD_MODEL.SHRINE: // 神社
                filePath += "FLD08_02_shougatu";
                break;
            case QuestData.FIELD_MODEL.BASEBALL_PASSAGE:
                filePath += "FLD12_baseball";
                break;
            case QuestData.FIELD_MODEL.STREET:
                filePath += "FLD13_rorentio_sigai_D";
                break;
            case QuestData.FIELD_MODEL.STREET_FLAMES:
                filePath += "FLD13_02_rorentio_sigai_D";
                break;
            case QuestData.FIELD_MODEL.FOREST_RUINS:
                filePath += "FLD14_forest_iseki_D";
                break;
            case QuestData.FIELD_MODEL.CHURCH:
                filePath += "FLD15_church";
                break;
            case QuestData.FIELD_MODEL.CHURCH_FLAMES:
                filePath += "FLD15_02_church";
                break;
            case QuestData.FIELD_MODEL.SOCCER:
                filePath += "FLD16_soccer";
                break;
            case QuestData.FIELD_MODEL.BEACH:
                filePath += "FLD17_beach";
                m_mapType = MapType.LONG;
                break;
            case QuestData.FIELD_MODEL.RYOKAN:
                filePath += "FLD18_ryokan";
                break;
            case QuestData.FIELD_MODEL.SK_CITY:
                filePath += "FLD19_sk_sigai";
                m_moveType = MoveType.RUN;
                m_mapType = MapType.LONG;
                break;
            case QuestData.FIELD_MODEL.SK_SHINRIN:
                filePath += "FLD20_SK_shinrin";
                m_moveType = MoveType.JOG;
                m_mapType = MapType.LONG;
                break;
            case QuestData.FIELD_MODEL.SK_CITY_02:
                filePath += "FLD19_02_sk_sigai";
                m_moveType = MoveType.RUN;
                m_mapType = MapType.LONG;
                break;

            case QuestData.FIELD_MODEL.HILL:
                filePath += "FLD25_Hill";
                m_moveType = MoveType.ROLLING;
                m_mapType = MapType.ROLLING;
                break;

            case QuestData.FIELD_MODEL.ORLANDI_BRIDGE:
                filePath += "FLD26_orlandi_bridge_loop";
                m_mapType = MapType.ORLANDI_BRIDGE;
                break;


        }

        // The built path is loaded with Resources.Load. dTexture2dList supplies one texture per
        // material in order, each with anisotropic level 3, so the list needs at least as many
        // entries as the model has materials.
        fieldModel[0] = (GameObject)Instantiate(Resources.Load(filePath));
        fieldModel[0].transform.parent = gameManager.transform;
        fieldModel[0].transform.position = Vector3.zero;
        for (int i = 0; i < fieldModel[0].renderer.materials.Length; i++)
        {
            fieldModel[0].renderer.materials[i].mainTexture = questData.dTexture2dList[i];
            fieldModel[0].renderer.materials[i].mainTexture.anisoLevel = 3;
        }

        QuestData.FIELD_MODEL modelType = (QuestData.FIELD_MODEL)questData.d_modelType;
        bool isStairField = modelType == QuestData.FIELD_MODEL.STAIR ||
                            modelType == QuestData.FIELD_MODEL.NIGHT_STAIR ||
                            modelType == QuestData.FIELD_MODEL.TOWER_THUNDER;

        // ダンジョンと階段以外では、上と空に背景を被せる
        if (modelType != QuestData.FIELD_MODEL.DUNGEON && !isStairField)
        {
            // 上と空
            fieldBg = (GameObject)(GameObject.Instantiate(Resources.Load("Models/Quest/FLD_haikei")));
            fieldBg.transform.parent = gameManager.transform;
            fieldBg.renderer.material.mainTexture = questData.dTexture2dList[fieldModel[0].renderer.materials.Length];
        }

        // Stair fields place slot 0 at y = -90 and four clones at y = 0, 90, 180 and 270, a column
        // that UpdateQuestMove lowers and turns. The middle ground takes texture index n + 1.
        if (isStairField)
		{
            SetUpperCamera();
            fieldModel[0].transform.position = new Vector3(0f, -STAIR_HEIGHT, 0f);

            // 上と空
            fieldBg = (GameObject)(GameObject.Instantiate(Resources.Load("Models/Quest/FLD_haikei")));
            fieldBg.transform.parent = gameManager.transform;
            // On stairs the background sits at y 60 and z 135; the 60 reuses
            // HILL_FILED_MODEL_ROTATION_X.
            fieldBg.transform.localPosition = new Vector3(0, HILL_FILED_MODEL_ROTATION_X, 135f);
            fieldBg.renderer.material.mainTexture = questData.dTexture2dList[fieldModel[0].renderer.materials.Length];
            
            // 2013/12/24 階段フィールドテクスチャーアトラス化
            // フィールド画像を繰り返す
            if (modelType == QuestData.FIELD_MODEL.TOWER_THUNDER) {
                // The tower field loads its own middle-ground model; both stair variants place it
                // at local y 22.8.
                m_middleGround = (GameObject)(GameObject.Instantiate(Resources.Load("Models/Quest/FLD07_02_DG_stairs_bg")));
            } else {
                m_middleGround = (GameObject)(GameObject.Instantiate(Resources.Load("Models/Quest/FLD07_stairs_bg")));
            }
            m_middleGround.transform.parent = gameManager.transform;
            m_middleGround.transform.localPosition = new Vector3(0, 22.8f, 0);
            m_middleGround.renderer.material.mainTexture = questData.dTexture2dList[fieldModel[0].renderer.materials.Length + 1];

            // 4つフィールドを描くよ
            for (int i = 1; i < fieldModel.Length; i++)
            {
                fieldModel[i] = (GameObject)(GameObject.Instantiate(fieldModel[0]));
                fieldModel[i].transform.parent = gameManager.transform;
                fieldModel[i].transform.position = new Vector3(0f, STAIR_HEIGHT * (i - 1), 0f);
            }
        }
        else if (modelType == QuestData.FIELD_MODEL.HILL)
        {
            // The hill pivots at y = -255. The second copy gets the same position rotated 60
            // degrees about X, so the pair is 60 degrees apart, and the background is moved to (0,
            // 8, 210).
            fieldModel[0].transform.localPosition = new Vector3(0f, -255f, 0);

            // 回転させるフィールドを複製する
            var parent = gameManager.transform;
            for (int i = 1; i < ROLLING_FILED_MODEL_NUM; i++)
            {
                fieldModel[i] = (GameObject)(GameObject.Instantiate(fieldModel[0]));
                fieldModel[i].transform.parent = parent;
                fieldModel[i].transform.localPosition = new Vector3(0f, -255f, 0);
                fieldModel[i].transform.localRotation = Quaternion.Euler(HILL_FILED_MODEL_ROTATION_X * i, 0f, 0f);
                fieldBg.transform.localPosition = new Vector3(0, 8, 210f);

            }
        }
        else
        {
            // 4つフィールドを描くよ
            for (int i = 1; i < fieldModel.Length; i++)
            {
                fieldModel[i] = (GameObject)(GameObject.Instantiate(fieldModel[0]));
                fieldModel[i].transform.parent = gameManager.transform;
                // LONG maps space clones 120 apart (WALK_TIME_RATE * 12) and other maps 60 apart,
                // so clones 1 to 4 sit at z 120 to 480 or 60 to 240. UpdateQuestMove recycles
                // sections with the same spacing.
                if (m_mapType == MapType.LONG)
                {
                    fieldModel[i].transform.position = new Vector3(0f, 0f, WALK_TIME_RATE * 12 * i);
                }
                else
                {
                    fieldModel[i].transform.position = new Vector3(0f, 0f, HILL_FILED_MODEL_ROTATION_X * i);
                }
            }
        }

        // Only SANGOKU adds sub-objects, and it needs fieldBg, which the background step above
        // creates for it.
        CreateSubObject((QuestData.FIELD_MODEL)questData.d_modelType);
        
        questTitle.Text = questData.title;
        stageTitle.Text = questData.stageTitle;

        //  キャラクター初期化
        if (!IsNekoMessage)
        {
            cat = (GameObject)(Instantiate(Resources.Load("Prefabs/System/Neko/Neko")));
            cat.transform.parent = transform;
            cat.transform.localPosition = new Vector3(0, -320, -10);
            EL_Singleton<PlayersStatus>.GetInstance().SetWizMessageDump(questData.msg1);
            IsNekoMessage = true;
        }

        // Both indices are checked against the table's 6 rows and 15 columns before lookup, so
        // time zones of 6 or more or weather values of 15 or more get no effect instead of an
        // index error.
        if (isNightTime &&
            (int)questData.d_TimeZone < 6 &&
            (int)questData.d_Weather < 15)
        {
            // Rows are indexed by time zone and columns by weather, and a null entry means no
            // effect. Rows 3 to 5 have no sunlight, and rows 4 and 5 also have no effect in column
            // 7.
            System.Action[,] weatherTable = new System.Action[,]{   
                {CreateSunLight,    CreateSunLight,  null,      CreateRain,     CreateThunder,  CreateSnow,     null,           CreateSandStorm,    CreateSnowSmall,    CreateSnowStorm,    CreateSparks, CreateZeroWorld, CreateWind, CreateFireworks, CreateGhost},
                {CreateSunLight,    CreateSunLight,  null,      CreateRain,     CreateThunder,  CreateSnow,     null,           CreateSandStorm,    CreateSnowSmall,    CreateSnowStorm,    CreateSparks, CreateZeroWorld, CreateWind, CreateFireworks, CreateGhost},
                {CreateSunLight,    CreateSunLight,  null,      CreateRain,     CreateThunder,  CreateSnow,     null,           CreateSandStorm,    CreateSnowSmall,    CreateSnowStorm,    CreateSparks, CreateZeroWorld, CreateWind, CreateFireworks, CreateGhost},
                {null,              null,            null,      CreateRain,     CreateThunder,  CreateSnow,     null,           CreateSandStorm,    CreateSnowSmall,    CreateSnowStorm,    CreateSparks, CreateZeroWorld, CreateWind, CreateFireworks, CreateGhost},
                {null,              null,            null,      CreateRain,     CreateThunder,  CreateSnow,     null,           null,               CreateSnowSmall,    CreateSnowStorm,    CreateSparks, CreateZeroWorld, CreateWind, CreateFireworks, CreateGhost},
                {null,              null,            null,      CreateRain,     CreateThunder,  CreateSnow,     null,           null,               CreateSnowSmall,    CreateSnowStorm,    CreateSparks, CreateZeroWorld, CreateWind, CreateFireworks, CreateGhost},

            };

            System.Action createEffect = weatherTable[(int)questData.d_TimeZone, (int)questData.d_Weather];

            if (createEffect != null)
            {
                createEffect();

                // 天候生成
                if (weatherEffect != null && questData.d_Weather != 0 && questData.d_Weather != QuestData.Weather.Fine)
                {
                    weatherEffect.transform.localPosition = new Vector3(0.0f, 0.0f, WALK_TIME_RATE);
                }
            }
        }
    }

    /// <summary>
    /// Adds field decorations. Only SANGOKU has any: four flags parented to fieldBg at fixed
    /// offsets, alternating scale 0.05 and 0.07. Without a background nothing is added.
    /// </summary>
    private void CreateSubObject(QuestData.FIELD_MODEL fieldType)
    {
        switch (fieldType)
        {
            case QuestData.FIELD_MODEL.SANGOKU:
                // 旗を建てる
                if (fieldBg != null)
                {
                    Vector3[] offsetPosList = new Vector3[] {new Vector3(-41.4f, -28.3f, -6),
                                                             new Vector3(-6.7f , -27  , -6),
                                                             new Vector3(16.4f , -28  , -6),
                                                             new Vector3(50.0f , -27  , -6)};
                    Vector3[] offsetScaleList = new Vector3[]{new Vector3(0.05f, 0.05f, 0.05f),
                                                              new Vector3(0.07f, 0.07f, 0.07f),
                                                              new Vector3(0.05f, 0.05f, 0.05f),
                                                              new Vector3(0.07f, 0.07f, 0.07f)};
                    for (int i = 0; i < 4; i++)
                    {
                        GameObject obj = (GameObject)(Instantiate(Resources.Load("Models/Quest/SubObject/SangokuFlag")));
                        obj.transform.parent = fieldBg.transform;
                        obj.transform.localPosition = offsetPosList[i];
                        obj.transform.localScale    = offsetScaleList[i];
                    }
                } 
                break;
        }

    }
    /// <summary>
    /// Sunlight is placed at local (0, 2.5, 5) under the camera; the other creators set only the
    /// parent.
    /// </summary>
    private void CreateSunLight()
    {
        weatherEffect = (GameObject)Instantiate(Resources.Load("Models/Quest/Sunlight"));
        weatherEffect.transform.parent = EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject.transform;
        weatherEffect.transform.localPosition = new Vector3(0.0f, 2.5f, 5.0f);
    }

    private void CreateRain()
    {
        weatherEffect = (GameObject)Instantiate(Resources.Load("Prefabs/Weather/Rain"));
        weatherEffect.transform.parent = EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject.transform;
    }

    /// <summary>
    /// Besides the effect, this sets both GameManager's current and default background colours,
    /// adding black and multiplying by gray, so the darker tint is also what later counts as the
    /// default.
    /// </summary>
    private void CreateThunder()
    {
        weatherEffect = (GameObject)Instantiate(Resources.Load("Prefabs/Weather/Thunder"));
        weatherEffect.transform.parent = EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject.transform;
        EL_Singleton<GameManager>.GetInstance().defaultAddBGColor = EL_Singleton<GameManager>.GetInstance().addBGColor = Color.black;
        EL_Singleton<GameManager>.GetInstance().defaultMulBGColor = EL_Singleton<GameManager>.GetInstance().mulBGColor = Color.gray;
    }

    private void CreateSnow()
    {
        weatherEffect = (GameObject)Instantiate(Resources.Load("Prefabs/Weather/Snow"));
        weatherEffect.transform.parent = EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject.transform;
    }

    private void CreateSandStorm()
    {
        weatherEffect = (GameObject)Instantiate(Resources.Load("Prefabs/Weather/SandStorm"));
        weatherEffect.transform.parent = EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject.transform;        
    }

    private void CreateSnowSmall()
    {
        weatherEffect = (GameObject)Instantiate(Resources.Load("Prefabs/Weather/SnowSmall"));
        weatherEffect.transform.parent = EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject.transform;
    }

    private void CreateSnowStorm()
    {
        // Adds 21/255 gray and multiplies by 135/255 gray, about 0.08 and 0.53 per channel, as
        // both the current and default background colours.
        weatherEffect = (GameObject)Instantiate(Resources.Load("Prefabs/Weather/SnowStorm"));
        weatherEffect.transform.parent = EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject.transform;
        EL_Singleton<GameManager>.GetInstance().defaultAddBGColor = EL_Singleton<GameManager>.GetInstance().addBGColor = new Color(21.0f/255, 21.0f/255, 21.0f/255, 1.0f);
        EL_Singleton<GameManager>.GetInstance().defaultMulBGColor = EL_Singleton<GameManager>.GetInstance().mulBGColor = new Color(135.0f/255, 135.0f/255, 135.0f/255, 1.0f);
    }

    private void CreateSparks()
    {
        weatherEffect = (GameObject)Instantiate(Resources.Load("Prefabs/Weather/Sparks"));
        weatherEffect.transform.parent = EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject.transform;
    }

    private void CreateZeroWorld()
    {
        weatherEffect = (GameObject)Instantiate(Resources.Load("Prefabs/Weather/WorldZero"));
        weatherEffect.transform.parent = EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject.transform;
    }

    private void CreateWind()
    {
        weatherEffect = (GameObject)Instantiate(Resources.Load("Prefabs/Weather/WindGround"));
        weatherEffect.transform.parent = EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject.transform;
    }

    private void CreateFireworks()
    {
        weatherEffect = (GameObject)Instantiate(Resources.Load("Prefabs/Weather/FireworksField"));
        weatherEffect.transform.parent = EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject.transform;
    }

    private void CreateGhost()
    {
        weatherEffect = (GameObject)Instantiate(Resources.Load("Prefabs/Weather/GhostSpirit"));
        weatherEffect.transform.parent = EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject.transform;
    }


    /// <summary>スタート
    /// </summary>
    void Start()
    {

    }

    /// <summary>更新
    /// </summary>
    void updatePvn()
    {
        // Tournament state machine. INIT loads the current step's battle and moves to ENCOUNT,
        // then waits. Resume opens a report through SetupPvnResult; when it closes,
        // OnPvnInterrimReportClosed returns to INIT with the next step, or to PVN_RESULT after the
        // last one.
        QuestStepData questStepData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestStepData();

        switch (state)
        {
            case 0: // INIT
                // The range check leaves INIT idle when currentStep lies outside the list, so no
                // step is loaded past the last entry.
                if (0 <= currentStep && currentStep < questStepData.questStepList.Count)
                {
                    battleNum = currentStep;
                    EL_Singleton<PlayersStatus>.GetInstance().SetPvnBattleCnt(currentStep);
                    EL_Singleton<PvnBattleManager>.GetInstance().PrepareNextQuiz();

                    currentQuestStep = (QuestStep)questStepData.questStepList[currentStep];
                    AttachEnemyDataList(currentQuestStep.battleEnemyData.enemyDataList);
                    PlayBGM_PVN();

                    state = STATE_ENCOUNT;
                }
                break;

            case STATE_ENCOUNT:
                break;
            case STATE_RESULT:
                break;
            case STATE_PVN_RESULT:
                // Final hop: requests the result, whose callback changes scene, and destroys the
                // PvN manager. Setting RESULT first makes this run only once.
                state = STATE_RESULT;
                EL_Singleton<GameManager>.GetInstance().RequestResult(DelegateRequestResult);
                Destroy(pvn);
                pvn = null;
                return;

            default:
                break;
        }
    }
    /// <summary>更新
    /// </summary>
    void updateDefender()
    {
        // Defender state machine: it has no walk or step events and fights the boss entry
        // directly, then requests the result once Resume sets STATE_RESULT.
        QuestStepData questStepData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestStepData();

        switch (state)
        {
            case STATE_INIT:
                if (0 <= currentStep && currentStep < questStepData.questStepList.Count)
                {
                    battleNum = currentStep;

                    // ボスのクエストステップを設定
                    currentQuestStep = (QuestStep)questStepData.questStepList[questStepData.questStepList.Count - 1];
                    AttachEnemyDataList(currentQuestStep.battleEnemyData.enemyDataList);

                    // The boss enemies start loading through AttachEnemyDataList, and STATE_BOSS
                    // then idles here until Resume switches to STATE_RESULT.
                    state = STATE_BOSS;
                }
                break;

            case STATE_ENCOUNT:
                break;
            case STATE_RESULT:
                // Requests the result once and parks in STATE_DESTROY, which does nothing.
                EL_Singleton<GameManager>.GetInstance().RequestResult(DelegateRequestResult);
                state = STATE_DESTROY;
                return;
            case STATE_DESTROY:
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// 個別のBGM再生(ボス戦だなんだ)
    /// </summary>
    public void PlayBGM_PVN()
    {
        QuestStepData questStepData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestStepData();
        // Returns silently when no step data exists. Otherwise it plays the boss track when
        // currentStep is the last index (step 4 of 5 entries) and the battle track for earlier
        // steps.
        if (questStepData == null) return;

        if (currentStep == (questStepData.questStepList.Count - 1))   // 最終戦
            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.BGM.PvNBoss);
        else
            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.BGM.PvNBattle);
    }

    void SetupStageClear()
    {
            //一応演出用
            timeSpawn = PROGRESS_TIME;
            // timeSpawn is a shared countdown: here it delays the result request by PROGRESS_TIME
            // seconds, and TresureUpdate reuses it for each treasure phase.
            Utils.DeactivateChildren(logoClear, true);
            logoClear.animation.Play();

            // STATE_RESULT counts timeSpawn down each frame and then requests the result, so the
            // logo and jingle play for about two seconds first.
            state = STATE_RESULT;

            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.JINGLE.QuestClear);
    }

    bool IsStageClear()
    {
        // Exact equality with 100. In the shown flow progress reaches 100 only through Resume's
        // increment after the boss battle, since walking stops at 99.
        return progress == 100;
    }

    void SetStageClearTalk(QuestData questData)
    {
        // クリア時表示のトーク
        if (questData.talkText3 != null && questData.talkText3.Length > 0)
        {
            EL_Singleton<GameManager>.GetInstance().SetStageClearTalk(questData.talkText3, questData.talkImg3);
        }        
    }

    /// <summary>更新
    /// </summary>
    void Update()
    {
        // Tournament and defender play each have their own machine and skip the normal quest
        // states entirely.
        if (EL_Singleton<GameManager>.GetInstance().IsTournament())
        {
            updatePvn();
            return;
        }
        if (EL_Singleton<GameManager>.GetInstance().IsDefender())
        {
            updateDefender();
            return;
        }

        QuestData questData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData();
        QuestStepData questStepData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestStepData();

        switch (state)
        {


            case STATE_INIT:

                // INIT lasts one frame and only moves to START.
                state = STATE_START;
                break;

            case STATE_START:

                // Arms the first progress tick.
                progressTime = progressPace;

                // クエスト開始時のみイベント・プロローグを確認する
                if (progress == 0)
                {
                    state = STATE_SUSPEND;

                    //　チュートリアルイベントのファイル名をPlayersStatusから取得する
                    Consts.TUTORIAL_ID tutorialId = EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId();
                    int currentAreaId = EL_Singleton<PlayersStatus>.GetInstance().currentAreaId;  // ２章対応

                    // Passes currentAreaId minus one with the tutorial id and the quest id; a null
                    // or empty name means there is no event script.
                    string scriptFileName = EL_Singleton<GameManager>.GetInstance().GetEventFileNameQuestStart(currentAreaId - 1, tutorialId, questData.id);

                    // チュートリアルを終了するか次進行するイベント
                    if (!string.IsNullOrEmpty(scriptFileName))
                    {
                        // 2013/07/17 猫を隠す
                        EL_Singleton<NekoManager>.GetInstance().HideNekoAll();

                        GenTalkObject();
                        EL_Singleton<TalkManager>.GetInstance().Open(scriptFileName, gameObject, delegate
                        {
                            EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress(EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId() + 1, 0, delegate
                            {
                                EL_Singleton<NekoManager>.GetInstance().ShowNekoMessage();
                                if (EL_Singleton<NekoManager>.GetInstance().IsModeNeko())
                                    EL_Singleton<NekoManager>.GetInstance().WizToNeko();
                                else
                                    EL_Singleton<NekoManager>.GetInstance().NekoToWiz();

                                state = STATE_PROGRESS;
                            }, true);
                        }, true, null);
                    }
                    else
                    {
                        // クエスト開始時プロローグ表示
                        if (questData.talkText1 != null && questData.talkText1.Length > 0)
                        {
                            // 猫も非表示
                           EL_Singleton<NekoManager>.GetInstance().HideNekoAll();
                            state = STATE_SUSPEND;
                            ShowPrologue(questData.talkText1, questData.talkImg1, delegate
                            {
                                // メッセージウインドウ表示
                                EL_Singleton<NekoManager>.GetInstance().ShowNekoMessage();
                                state = STATE_PROGRESS;
                                if (EL_Singleton<NekoManager>.GetInstance().IsModeNeko())
                                    EL_Singleton<NekoManager>.GetInstance().WizToNeko();
                                else
                                    EL_Singleton<NekoManager>.GetInstance().NekoToWiz();
                            });
                        }
                        else
                        {
                            state = STATE_PROGRESS;
                        }
                    }
                }
                else
                {
                    state = STATE_PROGRESS;
                }
                break;

            case STATE_PROGRESS:

                // Checked before the tick. When Resume has raised progress to 100, the bar and
                // text are refreshed here because the tick below never ran for that value.
                if (IsStageClear())
                {
                    progressBar.transform.localScale = new Vector3(progress / 100f, 1, 1);
                    progressNumber.text = progress + "%";
                    progressNumber.Commit();

                    SetupStageClear();
                    SetStageClearTalk(questData);
                    break;
                }

                // SetNekoMessage runs every PROGRESS frame; its equality checks mean a message is
                // set on every frame whose progress matches.
                SetNekoMessage();
                progressTime -= Time.deltaTime;

                // One percent per progressPace seconds; clearing encounted lets the event check
                // below run once for the new value.
                if (progressTime < 0f)
                {
                    progress++;
                    progressTime = progressPace;
                    encounted = false;

                    progressBar.transform.localScale = new Vector3(progress / 100f, 1, 1);
                    progressNumber.text = progress + "%";
                    progressNumber.Commit();
                }

                if(!encounted)
                {
                    // At 99 percent the boss sequence starts instead of a step event. The break
                    // skips UpdateQuestMove, so the field stops while the talk, prologue or boss
                    // effect plays.
                    if (progress == 99)
                    {
                        state = STATE_BOSS_ENCOUNT;

                        // 2013-08-02
                        // ボス戦直前トーク.
                        // チュートリアルのトークなのか分岐をいれる
                        Consts.TUTORIAL_ID tutorialId = EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId();

                        int currentAreaId = EL_Singleton<PlayersStatus>.GetInstance().currentAreaId;  // ２章対応

                        // Same lookup as at quest start but for the pre-boss event; the tutorial
                        // path advances the tutorial id before calling OnBossEncount.
                        string scriptFileName = EL_Singleton<GameManager>.GetInstance().GetEventFileNameBossBefore(currentAreaId - 1, tutorialId, questData.id);

                        // 読み込むファイルがある場合のみ
                        if (!string.IsNullOrEmpty(scriptFileName))
                        {
                            GenTalkObject();
                            EL_Singleton<TalkManager>.GetInstance().Open(scriptFileName, gameObject, delegate
                            {
                                EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress(EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId() + 1, 0, delegate
                                {
                                    OnBossEncount();
                                }, true);
                            }, true, null);
                        }
                        // プロローグを表示.
                        else if (questData.talkText2 != null && questData.talkText2.Length > 0)
                        {
                            // 猫も非表示
                            EL_Singleton<NekoManager>.GetInstance().HideNekoAll();

                            ShowPrologue(questData.talkText2, questData.talkImg2, delegate
                            {
                                // メッセージウインドウ表示
                                EL_Singleton<NekoManager>.GetInstance().ShowNekoMessage();

                                // ネコいたらもどす
                                if (EL_Singleton<NekoManager>.GetInstance().IsModeNeko())
                                    EL_Singleton<NekoManager>.GetInstance().WizToNeko();
                                else
                                    EL_Singleton<NekoManager>.GetInstance().NekoToWiz();

                                OnBossEncount();
                            });
                        }
                        // なにもなければそのままボス戦へ.
                        else
                        {
                            OnBossEncount();
                        }
                        break;
                    }
                    else
                    {
                        encounted = true;

                        // Worked interval: with step 5, 95 / 5 = 19, so events fire when progress
                        // is 18, 37, 56, 75 and 94. The currentStep guard stops before the boss
                        // entry, so at most step events fire.
                        if ((progress + 1) % (95 / questData.step) == 0 && currentStep < questStepData.questStepList.Count - 1)
                        {
                            currentQuestStep = (QuestStep)questStepData.questStepList[currentStep];
                            Debug.Log("currentStep:" + currentStep);
                            Debug.Log("Progress:" + progress);
                            // Type 1 is a battle; types 2, 3 and 4 all run the treasure quiz, and
                            // their type value later chooses the drop and the item model. Type 0
                            // fires nothing but still uses up the step.
                            switch (currentQuestStep.type)
                            {
                                case 0:
                                    Debug.Log("Nothing");
                                    break;
                                case 1:
                                    SetBattle();
                                    break;
                                case 2:
                                    Debug.Log("Card!");
                                    SetTresure();
                                    break;
                                case 3:
                                    SetTresure();
                                    Debug.Log("Crystal!");
                                    break;
                                case 4:
                                    SetTresure();
                                    Debug.Log("Money");
                                    break;
                            }
                            currentStep++;
                        }
                    }
                }

                // Field movement happens only in STATE_PROGRESS, so battles, treasure, menus and
                // talks all freeze the field.
                UpdateQuestMove();
                break;




            case STATE_ENCOUNT:
                break;

            case STATE_BOSS_ENCOUNT:
                break;

            case STATE_BOSS:
                // ボス戦ではネコを破棄
                if (IsNekoMessage)
                {
                    IsNekoMessage = false;
                    EL_Singleton<NekoManager>.GetInstance().NekoDestroy();
                }
                break;

            case STATE_RESULT:
                // Counts down the delay set by SetupStageClear, or 0 from Resume's talk paths,
                // which makes the request happen on the next frame.
                timeSpawn -= Time.deltaTime;
                if (timeSpawn < 0f)
                {
                    EL_Singleton<GameManager>.GetInstance().RequestResult(DelegateRequestResult);
                    state = STATE_DESTROY;
                }
                break;

            case STATE_DESTROY:
                break;

            case STATE_SUSPEND:
                break;

            case STATE_TRESURE:
                // The treasure sequence drives itself through subState and sets state back to
                // STATE_PROGRESS when it ends.
                TresureUpdate();
                break;

            case STATE_MENU:
                //  リタイアメニューでの処理
                int result = retireMenu.GetComponent<RetireMenu>().CheckResult();
                // CheckResult is polled every frame: 1 retires and moves to STATE_RETIRE, 0
                // restores the saved state and destroys the menu, and any other value keeps
                // waiting.
                if (result == 1)
                {
                    RetireQuest();
                    state = STATE_RETIRE;
                }
                else if (result == 0)
                {
                    state = state_bk;
                    Destroy(retireMenu);
                    retireMenu = null;
                }
                
                break;
        }
    }

    /// <summary>
    /// クエスト進行中のフィールドの移動
    /// フィールドの種類ごとに判別している
    /// </summary>
    private void UpdateQuestMove()
    {
        // NORMAL movement or a LONG map scrolls sections toward the camera; ROLLING rotates the
        // hill pair; everything else, the UPPER stair fields, lowers and turns the stair column.
        // RUN and JOG reach the first branch through their LONG maps.
        if (m_moveType == MoveType.NORMAL || m_mapType == MapType.LONG)
		{
            // Base speed 20 units per second; RUN makes it 60 and JOG 40.
            float speed = WALK_TIME_RATE * 2;
            if (m_moveType == MoveType.RUN)
            {
                speed *= 3;
            }
            else if (m_moveType == MoveType.JOG)
            {
                speed *= 2;
            }
			
			for (int i = 0; i < fieldModel.Length; i++)
			{
				fieldModel[i].transform.localPosition -= Vector3.forward * Time.deltaTime * speed;
			}
			
            // 後ろに流れたフィールドを一つ前のフィールドの先に回す
            for (int i = 0; i < fieldModel.Length; i++)
			{
                // A section that passes z -50 is moved one spacing beyond the previous slot's
                // section, with slot 0 following slot 4. Example with spacing 60: slot 1 at -50.3
                // and slot 0 at 229.7 puts slot 1 at 289.7, keeping the chain in order.
                if (fieldModel[i].transform.localPosition.z < -50)
				{
					int baseIdx = i - 1;
					if (baseIdx < 0)
					{
						baseIdx = fieldModel.Length - 1;
					}
					
				    if (m_mapType == MapType.LONG)
				    {
				        fieldModel[i].transform.localPosition = new Vector3(0f, 0f, fieldModel[baseIdx].transform.localPosition.z + WALK_TIME_RATE * 12);
				    }
				    else
				    {
				        fieldModel[i].transform.localPosition = new Vector3(0f, 0f, fieldModel[baseIdx].transform.localPosition.z + HILL_FILED_MODEL_ROTATION_X);
				    }
				}
			}

            // The bridge middle ground drifts back 2 units per second, only when such an object
            // exists.
            if (m_mapType == MapType.ORLANDI_BRIDGE && m_middleGround != null)
            {
                m_middleGround.transform.localPosition -= Vector3.forward * Time.deltaTime * 2;
            }
        }
        else if (m_mapType == MapType.ROLLING)
        {
            for (int i = 0; i < ROLLING_FILED_MODEL_NUM; i++)
            {
                // Both hill copies turn about X at 6 degrees per second.
                fieldModel[i].transform.Rotate(-Vector3.right * Time.deltaTime * 6f);
            }

            for (int i = 0; i < ROLLING_FILED_MODEL_NUM; i++)
            {
                Transform localTrans = fieldModel[i].transform;
                // Once a copy's X angle lies between 61 and 300 degrees it is reset to the other
                // copy's angle plus 60, placing it ahead again; with two copies the wrapped index
                // always picks the other one.
                if (localTrans.eulerAngles.x > HILL_FILED_MODEL_ROTATION_X + 1 && localTrans.eulerAngles.x < 360 - HILL_FILED_MODEL_ROTATION_X)
                {
                    int idx = i - 1;
                    if (idx < 0)
                    {
                        idx = ROLLING_FILED_MODEL_NUM - 1;
                    }
                    
                    Vector3 euler = fieldModel[idx].transform.localEulerAngles;
                    euler.x = euler.x + HILL_FILED_MODEL_ROTATION_X;
                    localTrans.localRotation = Quaternion.Euler(euler);
                }
            }
        }
        else
        {
            for (int i = 0; i < fieldModel.Length; i++)
            {
                // Each section sinks 4 units per second and turns -16 degrees per second about Y.
                fieldModel [i].transform.localPosition += Vector3.down * Time.deltaTime * STAIR_MOVE_SPEED;
                Vector3 localTranslate = fieldModel [i].transform.localRotation.eulerAngles;
                fieldModel [i].transform.localRotation = Quaternion.Euler (
                    localTranslate + Vector3.up * STAIR_MOVE_ROT * Time.deltaTime
                    );
            }

            {
                // The middle ground only turns, at a quarter of the rate; stair setup always
                // creates it before this branch can run.
                Vector3 localTranslate = m_middleGround.transform.localRotation.eulerAngles;
                m_middleGround.transform.localRotation = Quaternion.Euler (
                    localTranslate + Vector3.up * STAIR_MG_MOVE_ROT * Time.deltaTime
                );
            }

	        for (int i = 0; i < fieldModel.Length; i++)
	        {
	            // A section below y -180 moves to 90 above the previous slot's section, keeping
	            // the five sections stacked at 90 intervals.
	            if (fieldModel[i].transform.localPosition.y < -(STAIR_HEIGHT * 2))
	            {
                    // 一つ前にあるフィールドの場所を識別する
                    int baseIdx = i - 1;
                    if (baseIdx < 0)
                    {
                        baseIdx = fieldModel.Length - 1;
                    }

	                fieldModel[i].transform.localPosition = new Vector3(0f, fieldModel[baseIdx].transform.localPosition.y + STAIR_HEIGHT, 0f);
	            }
	        }
        }
        
        
        // 進行方向では呼吸っぽいやつを切っておく
        if(m_moveType != MoveType.UPPER && m_isCameraWalk)
        {
            walkTimeNow += Time.deltaTime * WALK_TIME_RATE;
            if (walkTimeNow >= 360)
            {
                walkTimeNow = 360 - walkTimeNow;
            }

            EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject.transform.position += Vector3.up * (WALK_RATE_Y * Mathf.Sin(walkTimeNow));
        }
    }

    /// <summary>ボス戦に移行した時の処理
    /// </summary>
    private void OnBossEncount()
    {
        // Sets the boss step, starts the Tex transition with a 3 second delay, shows the boss
        // effect and plays the boss BGM. The coroutine sets STATE_BOSS after 3 seconds; the
        // transition ends about 1.5 seconds later, attaching the boss enemies and changing to the
        // battle scene.
        Debug.Log("Boss");
        isChanged = false;

        QuestStepData questStepData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestStepData();
        // ボスのクエストステップを設定
        currentQuestStep = (QuestStep)questStepData.questStepList[questStepData.questStepList.Count - 1];
        SetVortex(3f);

        bossEncountEffect = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Quest/boss"));
        bossEncountEffect.transform.parent = transform;
            
            // On stairs the effect sits 5 ahead and 3 below in camera space, is lifted 3 in world
            // y, and copies the camera's rotation at half width and height; other fields put it at
            // (0, -2, 10).
            if(m_moveType == MoveType.UPPER) {
                const float HEIGHT = 5;
                const float OFFSET = 3f;
                Vector3 offsetVector = new Vector3 (0.0f, -OFFSET, HEIGHT);
                // カメラの向きに合わせて配置する
                offsetVector = EL_Singleton<GameManager>.GetInstance ().BattleCamera.transform.localRotation * offsetVector;

                bossEncountEffect.transform.position =
                    EL_Singleton<GameManager>.GetInstance ().BattleCamera.transform.position + offsetVector + new Vector3(0.0f, OFFSET, 0.0f);
                bossEncountEffect.transform.localRotation = EL_Singleton<GameManager>.GetInstance ().BattleCamera.transform.localRotation;
                bossEncountEffect.transform.localScale = new Vector3(0.5f, 0.5f, 1.0f);
            }else{
                bossEncountEffect.transform.position = new Vector3(0f, -2f, WALK_TIME_RATE);
            }
            
            StartCoroutine(WaitTimeSpawn(3.0f, delegate() 
            {
                state = STATE_BOSS;
            }
            ));

        EL_Singleton<SoundManager>.GetInstance().Play(m_bossBGM);
    }
    /// <summary>ボスエンカウントしたときの発光エフェクトを出している間(一定時間)だけ待ち時間
    /// </summary>
    /// <returns>クエストとボスの移動を開始するまで待つ時間</returns>
    /// <param name="sec">Sec.</param>
    /// <param name="onCompleteHandle">On complete handle.</param>
    private IEnumerator WaitTimeSpawn(float sec, System.Action onCompleteHandle)
    {
        // Waits the given seconds, then calls the handler if one was passed.
        yield return new WaitForSeconds(sec);
        if(onCompleteHandle != null) onCompleteHandle();
    }

    /// <summary>ネコの台詞を更新/チュートリアルまで
    /// </summary>
    public void SetNekoMessage()
    {
        QuestData questData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData();

        // Does nothing once the cat has been destroyed for the boss or has not been created.
        if (IsNekoMessage)
        {
            // 2013/07/10 チュートリアル以降のセリフ設定の場合は、個数設定によるセリフ決定で固定化
            // とりあえず大きな条件で場合分け
            if ((int)EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId()
                >= (int)Consts.TUTORIAL_ID.BASIC_REWARD)
            {
                // From the BASIC_REWARD tutorial step onward, msg1 and msg2 are shown when
                // progress equals progressMsg1 or progressMsg2 and are also stored through
                // SetWizMessageDump.
                if (progress == questData.progressMsg1)
                {
                    EL_Singleton<PlayersStatus>.GetInstance().SetWizMessageDump(questData.msg1);
                    EL_Singleton<NekoManager>.GetInstance().setNekoMessage(questData.msg1, 0, 0);
                }
                if (progress == questData.progressMsg2)
                {
                    EL_Singleton<PlayersStatus>.GetInstance().SetWizMessageDump(questData.msg2);
                    EL_Singleton<NekoManager>.GetInstance().setNekoMessage(questData.msg2, 0, 0);
                }
            }
            else   // チュートリアル内の場合でセリフを取得する
            {
                QuestData data = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData();
                // Inside the tutorial it passes empty text together with the current progress and
                // quest id instead of a fixed message.
                EL_Singleton<NekoManager>.GetInstance().setNekoMessage(string.Empty, progress, data.id);
            }

        }
    }


    // Resultを取りに行って、Resultへ移動する処理
    public void RequestLoseResult(LoseType type)
    {
        // Records the loss before requesting, so the result screen receives Lose and the reason.
        SetResultType(QuestResult.Lose, type);
        EL_Singleton<GameManager>.GetInstance().RequestResult(DelegateRequestResult);
    }
    private void DelegateRequestResult(int _result) 
    {
        // The result code is not checked; any completion moves to the result scene.
        EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.RESULT);
    }


    void SetVortex(float delay)
    {
        // 対戦クエストは演出を見せない
        if(EL_Singleton<GameManager>.GetInstance().GetQuestMode() == GameManager.QUEST_MODE.PVN) return;
        
        TransitionType type = TransitionType.Vortex;

        // Within this class only OnBossEncount passes a positive delay, giving Tex. Battles pass 0
        // and get BlockFade in event quests or a random Vortex or WaveV; Random.Range with int
        // arguments excludes the upper bound, giving 0 or 1.
        if(delay > 0) type = TransitionType.Tex;   // 遅延が設定されていたらTexをつかう
        else if(EL_Singleton<GameManager>.GetInstance().GetQuestMode() == GameManager.QUEST_MODE.EVENT)
        {
            type = TransitionType.BlockFade;   // イベントクエストだけ
        }
        else
        {
            switch (UnityEngine.Random.Range(0, 2))
            {
                case 0: type = TransitionType.Vortex; break;
                case 1: type = TransitionType.WaveV; break;
                default: break;
            }
        }

        string method = null;
        string complete = null;
        iTween.EaseType easeType = iTween.EaseType.easeInBack;
        // Tween end value: 400 degrees for the vortex and fish-eye, and 1 for the EncountEffect
        // shaders, where it is used as progress from 0 to 1.
        float rot = 1;

        if (type == TransitionType.Vortex){
            // The vortex is set on the battle camera with angle 0 and radius 0.7 on both axes; the
            // tween then drives its angle from 0 to 400.
            EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject.AddComponent<VortexEffect>();
            VortexEffect vortex  = EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject.GetComponent<VortexEffect>();
            vortex.enabled  =       true;
            vortex.angle    =       0;
            vortex.radius.x =       0.7f;
            vortex.radius.y =       0.7f;
            vortex.shader   =       ImageEffect_Vortex;
            method          =       "OnVortexUpdate";
            complete        =       "OnTwirlComplete";
            rot             =       400;
        }
        else if (type == TransitionType.FishEye){
            EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject.AddComponent<Fisheye>();
            Fisheye fish    =       EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject.GetComponent<Fisheye>();
            fish.fishEyeShader =    ImageEffect_FishEye;
            fish.enabled    =       true;
            method          =       "OnFishEyeUpdate";
            complete        =       "OnTwirlComplete";
            easeType        =       iTween.EaseType.easeInExpo;
            rot             =       400;
        }
        else{
            EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject.AddComponent<EncountEffect>();
            EncountEffect encount   =       EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject.GetComponent<EncountEffect>();
            method  =       "OnEncountUpdate";
            complete =      "OnEncountComplete";
            encount.progress        =       0;
            switch (type)
            {
                case TransitionType.WaveV   :   encount.shader = ImageEffect_Common[0]; easeType        = iTween.EaseType.easeInExpo;   break;
                case TransitionType.BlockFade: encount.shader = ImageEffect_Common[1]; easeType        = iTween.EaseType.easeOutQuart; break;
                // Tex also loads a transition texture from Prefabs/Quest and eases linearly.
                case TransitionType.Tex: encount.shader = ImageEffect_Common[2]; encount.transitionTex = (Texture2D)Resources.Load("Prefabs/Quest/kumo"); Debug.Log(encount.transitionTex.name); easeType = iTween.EaseType.linear; break;
            }
        }
        isChanged = false;

        if(method != null && complete != null)
        {
            // iTween calls the update and complete methods by name on this GameObject, so renaming
            // OnVortexUpdate, OnFishEyeUpdate, OnTwirlComplete, OnEncountUpdate or
            // OnEncountComplete stops the transition callbacks.
            iTween.ValueTo
            (
                gameObject,
                iTween.Hash(
                    "from",         (float)0,
                    "to",           rot,
                    "time"     ,    1.5f,
                    "delay"    ,    delay,
                    "onupdate" ,    method,
                    "oncomplete" ,  complete,
                    "easetype" ,    easeType

                )
            );
        }
    }

    void OnVortexUpdate(float param)
    {
        VortexEffect vortex = EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject.GetComponent<VortexEffect>();
        if (vortex != null)
        {
            vortex.angle = param;
        }
        else
        {
            Debug.LogError("Error!");
        }

        // Enemies are attached once the angle passes 300 of 400, before the twirl ends;
        // OnTwirlComplete itself does nothing.
        if (!isChanged && param > 300)
        {
            isChanged = true;
            AttachEnemyDataList(currentQuestStep.battleEnemyData.enemyDataList);
        }
    }

    void OnFishEyeUpdate(float param)
    {
        // At the tween's end value of 400 the strengths reach 2 on X and 4 on Y.
        EL_Singleton<GameManager>.GetInstance ().BattleCamera.gameObject.GetComponent<Fisheye> ().strengthX = param / 200;
        EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject.GetComponent<Fisheye>().strengthY = param / 100;

        if (!isChanged && param > 300)
        {
            isChanged = true;
            AttachEnemyDataList(currentQuestStep.battleEnemyData.enemyDataList);
        }
    }

    void OnTwirlComplete()
    {
    }

    void OnEncountUpdate(float param)
    {
        EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject.GetComponent<EncountEffect>().progress = param;
    }

    void OnEncountComplete()
    {
        // EncountEffect transitions attach enemies only when the tween completes.
        isChanged = true;
        AttachEnemyDataList(currentQuestStep.battleEnemyData.enemyDataList);
    }

    void SetBattle()
    {
        // Order matters: the transition starts first, then STATE_ENCOUNT stops field movement.
        // SetPvnBattleCnt gets battleNum before the increment, so the first battle passes the
        // starting value.
        SetVortex(0);
        state       =       STATE_ENCOUNT;
        EL_Singleton<PlayersStatus>.GetInstance().SetPvnBattleCnt(battleNum);
        battleNum++;
        EL_Singleton<SoundManager>.GetInstance().Play(m_battleBGM); // ここでバトル
    }

    void TresureUpdate()
    {
        // Treasure sequence, one subState per phase, advanced each frame from Update.
        switch (subState)
        {
            case TRESURE_INIT: // エフェクト発生

                m_treasureRot = 0;
                                
                // The sparkle effect sits 5 ahead of the camera: straight along z on flat fields,
                // or along the camera's rotation on stairs, where it also copies that rotation.
                effect = (GameObject)(GameObject.Instantiate(Resources.Load("Prefabs/Quest/TresureEffect")));
                effect.transform.parent = EL_Singleton<GameManager>.GetInstance().transform;
                if (m_moveType == MoveType.UPPER)
                {
                    Vector3 offsetVec = new Vector3(0.0f, 1.0f, 5.0f);
                    Quaternion cameraRotation = EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.localRotation;
                    offsetVec = cameraRotation * offsetVec;
                    effect.transform.position = EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.position + offsetVec;
                    effect.transform.localRotation = EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.localRotation;
                }
                else
                {
                    effect.transform.position = new Vector3(EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.position.x, EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.position.y, EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.position.z + 5.0f);
                }
            
                // The box appears 0.3 seconds after the effect.
                timeSpawn = 0.3f;
                subState = TRESURE_EFFECT;

            break;

            case TRESURE_EFFECT://エフェクト待ち

                timeSpawn -= Time.deltaTime;

                if(timeSpawn<0)
                {
                    //エフェクト消去はアクションスクリプト
                    float height = -6f;

                    // The box spawns 20 ahead at scale 5, or 28.6 ahead along the camera rotation
                    // at scale 7 on stairs, and drops 6 or 7 units over 0.5 seconds.
                    treasureBox = (GameObject)(GameObject.Instantiate(Resources.Load("Models/Quest/TreasureBox")));
                    treasureBox.transform.parent = EL_Singleton<GameManager>.GetInstance().transform;

                    if (m_moveType == MoveType.UPPER)
                    {
                        Vector3 offsetVec = new Vector3(0.0f, 1.0f,  28.6f);
                        Quaternion cameraRotation = EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.localRotation;
                        treasureBox.transform.localScale = new Vector3(7.0f, 7.0f, 7.0f);
                        offsetVec = cameraRotation * offsetVec;
                        treasureBox.transform.position = EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.position + offsetVec;
                        treasureBox.transform.localRotation = EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.localRotation;
                        height = -7.0f;
                    }
                    else
                    {
                        treasureBox.transform.localScale = new Vector3(5.0f, 5.0f, 5.0f);
                        treasureBox.transform.position = new Vector3(EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.position.x, EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.position.y, EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.position.z + 20.0f);
                    }

                    EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Treasure_Appear ,-1);
                    iTween.MoveBy(treasureBox.gameObject,
                        iTween.Hash(
                                            "y", height,
                                            "time", 0.5f,
                                            "easetype", iTween.EaseType.easeInOutQuart
                        )
                    );

                    // Waits out the 0.5 second drop before starting the quiz.
                    timeSpawn = 0.5f;
                    subState = TRESURE_FALLDOWN;
                }
                break;
            case TRESURE_FALLDOWN: // トレジャー宝箱投下待ち
                timeSpawn -= Time.deltaTime;

                if(timeSpawn<0)
                {
                    subState = TRESURE_PRE_QUIZ;
                }
                break;

            case TRESURE_PRE_QUIZ:

                // Hides the info panel and the cat's children during the quiz; the fail and get
                // phases show them again.
                Utils.DeactivateChildren(info, false);
                Utils.DeactivateChildren(cat, false);

                float angle = 40.0f;
                if (m_moveType == MoveType.UPPER)
                {
                    angle = 34.5f;
                }
                // Tilts the camera to 40 degrees, 34.5 on stairs, starting from the current
                // m_treasureRot so the tween begins where the camera is.
                iTween.ValueTo
                (
                    gameObject,
                    iTween.Hash(
                        "from", m_treasureRot,
                        "to", angle,
                        "time", 0.3f,
                        "onupdate", "OnBattleCameraUpdateXRot"
                    )
                );                

                sortQuiz = (GameObject)(GameObject.Instantiate(Resources.Load("Prefabs/Quest/SortQuiz")));
                sortQuiz.transform.parent = transform;
                sortQuiz.transform.localPosition = Vector3.zero;
                // The quiz manager is initialised after its prefab is created, then given the
                // step's treasureQuizData.
                EL_Singleton<SortQuizManager>.GetInstance().Init();
                EL_Singleton<SortQuizManager>.GetInstance().SetSortQuizInf(currentQuestStep.treasureQuizData);
                subState = TRESURE_QUIZ;

                break;

            case TRESURE_QUIZ: // トレジャーシーケンス1クイズ

                // Waits until SortQuizManager reports state 7, then branches on isCollect.
                if (EL_Singleton<SortQuizManager>.GetInstance().state == 7)
                {
                    if (EL_Singleton<SortQuizManager>.GetInstance().isCollect)
                    {
                        angle = 20.0f;

                        subState = TRESURE_SUCCESS;

                        Destroy(sortQuiz);
                        sortQuiz = null;

                        if (m_moveType == MoveType.UPPER)
                        {                            
                            angle = 10.0f;
                        }
                        // On success the camera eases to 20 degrees, 10 on stairs, while the box
                        // plays OUT for 0.5 seconds.
                        iTween.ValueTo
                        (
                            gameObject,
                            iTween.Hash(
                                "from", m_treasureRot,
                                "to", angle,
                                "time", 0.5f,
                                "onupdate", "OnBattleCameraUpdateXRot"
                            )
                        );
                        
                        timeSpawn = 0.5f;
                        treasureBox.animation.Play ("OUT");
                    }
                    else
                    {
                        subState = TRESURE_FAILD;
                    }
                }
                break;

            case TRESURE_SUCCESS: // トレジャーシーケンス2クール後

                timeSpawn -= Time.deltaTime;
                if (timeSpawn < 0)
                {
                    // After the wait, the drop is registered with the step's type and val, and an
                    // item model of that type appears above the box for 2 seconds.
                    EL_Singleton<DropManager>.GetInstance().SetDropItem(currentQuestStep.type, currentQuestStep.val);
                    subState = TRESURE_GET;
                    timeSpawn = 2f;
                    EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Treasure_Open ,-1);
                    treasureItem = (GameObject)(GameObject.Instantiate(Resources.Load("Models/Quest/TreasureItem")));
                    treasureItem.transform.parent = treasureBox.transform;
                    treasureItem.transform.localPosition = new Vector3(0, 0.5f, 0.0f);
                    treasureItem.transform.localScale = new Vector3(0.08f, 0.08f, 0.08f);
                    treasureItem.GetComponent<TreasureItem>().SetType(currentQuestStep.type);
                }
                break;

            case TRESURE_FAILD: // トレジャーシーケンス1失敗
                
                // The fail path runs in one frame: back to PROGRESS with progress plus one, UI
                // shown, quiz and box destroyed with a death effect, and the camera eased back to
                // 0 over 1 second.
                state = STATE_PROGRESS;
                progress++;

                Utils.DeactivateChildren(info, true);
                Utils.DeactivateChildren(cat, true);

                Destroy(sortQuiz);
                sortQuiz = null;

                GameObject obj = (GameObject)(Instantiate(Resources.Load("Prefabs/Battle/Effect/Death")));
                obj.transform.position = treasureBox.transform.position;
                EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Kill ,-1);
                DestroyTreasureBox();

                iTween.ValueTo
                (
                    gameObject,
                    iTween.Hash(
                        "from", m_treasureRot,
                        "to", (float)0,
                        "time", 1f,
                        "onupdate", "OnBattleCameraUpdateXRot"
                    )
                );
                break;

            case TRESURE_GET:

                timeSpawn -= Time.deltaTime;
                
                if(timeSpawn<0f)
                {
                    iTween.ValueTo
                    (
                        gameObject,
                        iTween.Hash(
                            "from", m_treasureRot,
                            "to", (float)0,
                            "time", 0.5f,
                            "onupdate", "OnBattleCameraUpdateXRot"
                        )
                    );
                    // Same ending as the fail path, but after the 2 second display and with a 0.5
                    // second camera return.
                    state = STATE_PROGRESS;
                    progress++;

                    Utils.DeactivateChildren(info, true);
                    Utils.DeactivateChildren(cat, true);

                    GameObject effectobj = (GameObject)(Instantiate(Resources.Load("Prefabs/Battle/Effect/Death")));
                    effectobj.transform.position = treasureBox.transform.position;
                    EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Kill ,-1);
                    DestroyTreasureBox();
                }
                break;
        }
    }

    /// <summary>
    /// Receives each tween value, stores it as m_treasureRot for the next tween's start, and sets
    /// the camera to the base rotation (upper pose on stairs, identity otherwise) tilted about X by
    /// that many degrees.
    /// </summary>
    private void OnBattleCameraUpdateXRot(float val)
    {
        Quaternion defaultRotation;
        if (m_moveType == MoveType.UPPER)
        {
            defaultRotation = Quaternion.Euler(m_upperCameraEuler);
        }
        else
        {
            defaultRotation = Quaternion.identity;
        }
        Quaternion addRotation = Quaternion.AngleAxis(val, new Vector3(1, 0, 0));
        m_treasureRot = val;
        EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.rotation = defaultRotation * addRotation;

    }

    void OnJumpComplete()
    {
        // Moves the GameManager object to y 0 over 0.25 seconds and names this method as the
        // completion, so each completion starts the same tween again.
        iTween.MoveTo
        (
            EL_Singleton<GameManager>.GetInstance().gameObject,
            iTween.Hash(
                "y",            0,
                "time",         (float)0.25f,
                "easetype",     iTween.EaseType.linear,
                "oncomplete",   "OnJumpComplete",
                "oncompletetarget",     gameObject
            )
        );
    }

    void SetTresure()
    {
        // Update reaches TresureUpdate on the next frame, which starts at TRESURE_INIT.
        state = STATE_TRESURE;
        subState = TRESURE_INIT;
    }

    public void DestroyTreasureBox()
    {
        // Uses Unity's object truth test, so an already destroyed box is also skipped.
        if (treasureBox)
        {
            Destroy(treasureBox);
            treasureBox = null;
        }
    }

    void DestroyScreenEffect()
    {
        // Removes all three transition components from the battle camera.
        if (EL_Singleton<GameManager>.GetInstance() == null)
        {
            return;
        }

        Camera cam = EL_Singleton<GameManager>.GetInstance().BattleCamera;
        if (cam != null)
        {
            Destroy(cam.gameObject.GetComponent<VortexEffect>());
            Destroy(cam.gameObject.GetComponent<Fisheye>());
            Destroy(cam.gameObject.GetComponent<EncountEffect>());
        }
        else
        {
            Debug.Log("Ignore Destroy of ScreenEffect. Because Already Destroyed to Camera.");
        }
    }

    /// <summary>一時停止
    /// </summary>
    public void Suspend()
    {
        // Called before the battle scene. Tournament play only drops the report object and
        // defender play does nothing; normal quests remove camera effects and the boss effect,
        // stop tweens on this object, move field sections 2000 to the right and switch fog off.
        if (EL_Singleton<GameManager>.GetInstance().IsTournament())
        {
            Destroy(pvnResult);
            pvnResult = null;
            return;
        }

        if (EL_Singleton<GameManager>.GetInstance().IsDefender())
        {
            return;
        }

        DestroyScreenEffect();
        if (bossEncountEffect != null)
        {
            Destroy(bossEncountEffect);
            bossEncountEffect = null;
        }

        iTween.Stop(gameObject);

        for (int i = 0; i < fieldModel.Length; i++)
        {
            if (fieldModel[i] != null)
            {
                // The 2000 offset must match the one Resume subtracts, or the sections end up
                // misplaced.
                fieldModel[i].transform.localPosition += Vector3.right * 2000 ;
            }
        }

        fogBk = RenderSettings.fog;
        RenderSettings.fog = false;
    }

    /// <summary>PvN用の中間・最終結果表示.
    /// </summary>
    public void SetupPvnResult()
    {
        QuestStepData questStepData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestStepData();

        // Sets STATE_RESULT first so updatePvn idles while the report is open.
        state = STATE_RESULT;
        pvnResult = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/PvnResult"));
        pvnResult.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
        pvnResult.transform.localPosition = Vector3.zero;

        //  最終戦ならば FINAL、それ以外は INTERRIM で開く
        if (currentStep == questStepData.questStepList.Count - 1)
        {
            pvnResult.GetComponent<PvnResult>().Open(PvnResult.TYPE.FINAL, OnPvnInterrimReportClosed);
        }
        else
        {
            pvnResult.GetComponent<PvnResult>().Open(PvnResult.TYPE.INTERRIM, OnPvnInterrimReportClosed);
        }
        PlayBGM_PVN();
    }

    /// <summary>再開
    /// </summary>
    public void Resume()
    {
        // Called after a battle. It restores tournament and defender play through their own paths,
        // otherwise restores camera, fog and field, and then picks the next state from the one
        // saved before the battle.
        QuestData questData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData();

        if (EL_Singleton<GameManager>.GetInstance().IsTournament())
        {
            EL_Singleton<PvnBattleManager>.GetInstance().AddRivalsScore();
            // Tournament resume updates the PvN manager's scores, state and positions before
            // opening the report.
            EL_Singleton<PvnBattleManager>.GetInstance().SetState(3);
            EL_Singleton<PvnBattleManager>.GetInstance().SetAnsweredAll();
            EL_Singleton<PvnBattleManager>.GetInstance().SetStartPosition();
            SetupPvnResult();
            return;
        }

        if (EL_Singleton<GameManager>.GetInstance().IsDefender())
        {
            // STATE_RESULT makes updateDefender request the result on the next frame.
            state = STATE_RESULT;
            return;
        }

        if (m_moveType == MoveType.UPPER)
        {
            SetUpperCamera();
        }
        else
        {
            SetDefaultCamera();
        }
        
        //  ロゴクリアの非表示化をする
        Utils.DeactivateChildren(logoClear, false);

        RenderSettings.fog = fogBk;
        // Shows each section again and undoes Suspend's 2000 shift.
        for (int i = 0; i < fieldModel.Length; i++)
        {
            if (fieldModel[i] != null)
            {
                fieldModel[i].gameObject.SetActive(true);
                fieldModel [i].transform.localPosition += Vector3.left * 2000 ;
            }
        }
        if (m_mapType == MapType.ORLANDI_BRIDGE && m_middleGround != null)
        {
            m_middleGround.SetActive(true);
        }

        // イベント用のステート
        if (state == STATE_EVENT_BOSS_BATTLE)
        {
            GenTalkObject();
            state = STATE_EVENT_BOSS_AFTER;
            EL_Singleton<TalkManager>.GetInstance().Open("event_boss_after_battle", gameObject, delegate
            {
                EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress(EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId() + 1, 0, delegate
                {
                    state = STATE_RESULT;
                    timeSpawn = 0.0f;
                }, true);
            }, true, null);
        }
        else if (state == STATE_BOSS)
        {            
            Consts.TUTORIAL_ID tutorialId = EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId();
            int currentAreaId = EL_Singleton<PlayersStatus>.GetInstance().currentAreaId;  // ２章対応

            string bossAfterFileName = EL_Singleton<GameManager>.GetInstance().GetEventFileNameBossAfter(currentAreaId - 1, tutorialId, questData.id);

            // The event boss tutorial plays its talk, then requests the tutorial boss enemy;
            // DelegateTutorialBossEnemy continues the chain.
            if (questData.id == EVENT_BOSS_BATTLE && tutorialId == Consts.TUTORIAL_ID.EVENT_BOSS_BATTLE)
            {
                state = STATE_EVENT_BOSS_BEFORE;
                GenTalkObject();
                EL_Singleton<TalkManager>.GetInstance().Open("event_boss_battle", gameObject, delegate
                {
                    state = STATE_EVENT_BOSS_CONNECT;
                    connectMode = CONNECT_MODE.TUTORIAL_BOSS;
                    NetworkRequestManager.GetInstance().requestTutorialBossEnemy(new NetworkRequestManager.TutorialBossEnemyDelegate(DelegateTutorialBossEnemy));
                }, true, null);
            }
            else if (!string.IsNullOrEmpty(bossAfterFileName))
            {
                // A boss-after script, when present, plays, advances the tutorial id, then goes to
                // the result with no delay and no clear logo.
                state = STATE_TALK_BOSS_AFTER;
                GenTalkObject();
                EL_Singleton<TalkManager>.GetInstance().Open(bossAfterFileName, gameObject, delegate
                {
                    EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress(EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId() + 1, 0, delegate
                    {
                        state = STATE_RESULT;
                        timeSpawn = 0.0f;
                    }, true);
                }, true, null);
            }
            else if (questData.talkText4 != null && questData.talkText4.Length > 0)
            {
                // The post-boss prologue raises progress to 100, passes the clear talk, and goes
                // to the result without the logo.
                progress++;
                ShowPrologue(questData.talkText4, questData.talkImg4, delegate
                {
                    SetStageClearTalk(questData);
                    state = STATE_RESULT;
                    timeSpawn = 0.0f;
                });
            }
            else
            {
                // Without any talk, progress becomes 100 and state PROGRESS, so the next Update
                // detects the clear and shows the logo.
                progress++;
                state = STATE_PROGRESS;
                questData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData();
                EL_Singleton<SoundManager>.GetInstance().Play((SoundManager.BGM)questData.bgmId);
            }
        }
        else
        {
            // After an ordinary battle, walking resumes and the quest BGM replaces the battle
            // track.
            state = STATE_PROGRESS;
            questData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData();
            EL_Singleton<SoundManager>.GetInstance().Play((SoundManager.BGM)questData.bgmId);
        }
    }

    // 敵データ設定コールバック
    private void DelegateSetBattleEnemyData(int result, int imageSizeType)
    {
        // Either loading callback can arrive first; whichever completes second calls
        // EnemyAttached. A negative result opens the error dialog instead.
        if (result < 0)
        {
            Debug.LogError("Fatal error:");
            OpenNetworkErrorDialog(result);
            return;
        }
        isEnemyDataAttached = true;
        if (isEnemyImageAttached)
        {
            EnemyAttached();
        }
    }

    public void OnUserDeckImageBigComplete(int result)
    {
        Debug.Log("SMALL_IMAGEDELEGATE HANDLING: " + result);
        if (result < 0)
        {
            Debug.LogError("Fatal error:");
            OpenNetworkErrorDialog(result);
            return;
        }
        // Big images are followed by the small ones; only then does the event boss battle start.
        connectMode = CONNECT_MODE.TEX_SMALL;
        NetworkRequestManager.GetInstance().requestUserDeckImageSmall(EL_Singleton<GameManager>.GetInstance().GetEventUserDeckDataList(), OnEventUserDeckImageSmallComplete);
    }
    public void OnEventUserDeckImageSmallComplete(int result)
    {
        Debug.Log("BIG_IMAGEDELEGATE HANDLING: " + result);
        if (result < 0)
        {
            Debug.LogError("Fatal error:");
            OpenNetworkErrorDialog(result);
            return;
        }
        // STATE_EVENT_BOSS_BATTLE is what Resume looks for to play the after-battle talk.
        EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.BATTLE);
        state = STATE_EVENT_BOSS_BATTLE;
    }

    // イベントのボス戦用の敵取得コールバック
    private void DelegateTutorialBossEnemy(int result, ArrayList userCardDataList, BattleEnemyData battleEnemyData)
    {
        if (result < 0)
        {
            Debug.LogError("Fatal error:");
            OpenNetworkErrorDialog(result);
            return;
        }

        // Stores the event decks before attaching enemies, since the image requests read them back
        // from GameManager.
        EL_Singleton<GameManager>.GetInstance().SetEventUserDeckDataList(userCardDataList);

        state = STATE_EVENT_BOSS_CONNECT2;
        AttachEnemyDataList(battleEnemyData.enemyDataList);
    }
    private void GenTalkObject()
    {
        // The talk object is a child of this transform, placed at z -410.
        GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Talk/Talk"));
        obj.transform.parent = transform;
        obj.transform.position = new Vector3(transform.position.x, transform.position.y, -410);
    }

    private void OnPvnInterrimReportClosed()
    {
        // With 5 entries, closing the report for step 4 makes currentStep 5, which is not below 5,
        // so the state becomes PVN_RESULT.
        QuestStepData questStepData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestStepData();
        
        state = STATE_INIT;
        currentStep++;

        if (currentStep >= questStepData.questStepList.Count)
        {
            state = STATE_PVN_RESULT;
        }
    }

    private void OnMenuPressed(EX2D_Button button)
    {
        // During the quiz the press goes to the quiz manager. Otherwise the retire menu opens only
        // while walking, and the current state is saved for a cancel.
        if (state == STATE_TRESURE && subState == TRESURE_QUIZ)
        {
            EL_Singleton<SortQuizManager>.GetInstance().OnMenuPressed();
        }
        else
        {
            if (state == STATE_PROGRESS)
            {
                state_bk = state;
                state = STATE_MENU;
                retireMenu = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/System/RetireMenu"));
                retireMenu.transform.parent = transform;
                retireMenu.transform.localPosition = new Vector3(0f, 0f, -200f);
                retireMenu.GetComponent<RetireMenu>().Init();
            }
        }
    }

    /// <summary>
    /// Records which request is in flight so DelegateCloseNetworkErrorDialog can reissue the
    /// matching one.
    /// </summary>
    private enum CONNECT_MODE
    {
        NONE = -1,
        TUTORIAL_BOSS = 0,
        TEX_SMALL = 1,
        TEX_BIG = 2,
        RETIRE = 3,
        TEX_ENEMY = 4,
    };
    /// <summary>
    /// Static, so it is shared by all instances and carries over between quests; it returns to zero
    /// only on the fatal branch.
    /// </summary>
    static int nerErrorCount = 0;

    void AttachEnemyDataList(ArrayList _list)
    {
        // Clears the three flags, stores the list in GameManager and starts loading; the callbacks
        // below meet in EnemyAttached.
        isEnemyDataAttached = false;
        isEnemyImageAttached = false;
        isEnemyAttached = false;

        EL_Singleton<GameManager>.GetInstance().SetCurrentEnemyDataList(_list);

        connectMode = CONNECT_MODE.TEX_ENEMY;
        EL_Singleton<BattleDataManager>.GetInstance().setBattleEnemyData(EL_Singleton<GameManager>.GetInstance().GetCurrentEnemyDataList(), DelegateSetBattleEnemyData, DelegateEnemyImage);
    }

    private void DelegateEnemyImage(int result)
    {
        Debug.Log("BIG_IMAGEDELEGATE HANDLING: " + result);
        if (result < 0)
        {
            Debug.LogError("Fatal error:");
            OpenNetworkErrorDialog(result);
            return;
        }
        // Sets the image flag; if the data has already arrived, the battle can start.
        isEnemyImageAttached = true;

        if (isEnemyDataAttached)
        {
            EnemyAttached();
        }
    }

    void EnemyAttached()
    {
        // Runs once per attach even though both callbacks may call it.
        if (isEnemyAttached)
        {
            return;
        }
        isEnemyAttached = true;

        // In the event boss chain, deck images are loaded before the scene change; otherwise the
        // battle scene starts at once.
        if (state == STATE_EVENT_BOSS_CONNECT2)
        {
            connectMode = CONNECT_MODE.TEX_BIG;
            NetworkRequestManager.GetInstance().requestUserDeckImageBig(EL_Singleton<GameManager>.GetInstance().GetEventUserDeckDataList(), OnUserDeckImageBigComplete);
        }
        else
        {
            EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.BATTLE);
        }
    }

    /// <summary>
    /// Shows or hides all existing sections, plus the bridge middle ground when one exists.
    /// </summary>
    public void SetActive_FieldModel(bool is_active)
    {
        for (int i = 0; i < fieldModel.Length; i++)
        {
            if (fieldModel[i] != null)
            {
                fieldModel[i].gameObject.SetActive(is_active);
            }
        }
        if (m_mapType == MapType.ORLANDI_BRIDGE && m_middleGround != null)
        {
            m_middleGround.SetActive(is_active);
        }
    }

    /// <summary>
    /// Ends buffs, clears the stage id to -1, then sends a failed result for the current quest
    /// mode; the callbacks leave the quest.
    /// </summary>
    public void RetireQuest()
    {
        // ここで、バフ系を止める.
        if (EL_Singleton<DeckManager>.GetInstance() != null)
        {
            EL_Singleton<DeckManager>.GetInstance().DestroyBuffAll();
        }
        if (EL_Singleton<EnemyManager>.GetInstance() != null)
        {
            EL_Singleton<EnemyManager>.GetInstance().DestroyBuffAll();

            // 敵スキルによるバフを終了.
            EL_Singleton<PlayersStatus>.GetInstance().ClearEnemyBuffData();
        }

        EL_Singleton<PlayersStatus>.GetInstance().SetStageId(-1);
        connectMode = CONNECT_MODE.RETIRE;
        // クエストモードごとにリタイアの結果を送信
        switch (EL_Singleton<GameManager>.GetInstance().GetQuestMode())
        {

            case GameManager.QUEST_MODE.PVN:
                NetworkRequestManager.GetInstance().requestPvnLogSendResult(false, EL_Singleton<PlayersStatus>.GetInstance().quizLog, string.Empty, string.Empty, new ArrayList(0), DelegatePvnRetire);
                break;
            case GameManager.QUEST_MODE.EVENT:
                NetworkRequestManager.GetInstance().requestEventDungeonLogSendResult(false, EL_Singleton<PlayersStatus>.GetInstance().quizLog, string.Empty, string.Empty, 0, new ArrayList(0), DelegateRetire);
                break;
            default:
                NetworkRequestManager.GetInstance().requestBattleLogSendResult(false, EL_Singleton<PlayersStatus>.GetInstance().quizLog, string.Empty, string.Empty, 0, new ArrayList(0), DelegateRetire);
                break;
        }
    }

    private void DelegateRetire(int result, RewardData _qReward, RewardData _sReward, RewardData _aReward, RewardData _tReward, RewardAdData adData, UserStatusData _user
                , System.Collections.ArrayList levelDataList)
    {
        // On success, marks the move out of game, changes to the guild screen for PvN or the world
        // otherwise, then applies the returned user status.
        if (result < 0)
        {
            Debug.LogError("Fatal error:");
            OpenNetworkErrorDialog(result);
            return;
        }

        EL_Singleton<GameManager>.GetInstance().SetGotoOutGame(true);
        EL_Singleton<GameManager>.GetInstance().ChangeScene(EL_Singleton<GameManager>.GetInstance().GetQuestMode() == GameManager.QUEST_MODE.PVN ? GameManager.SceneState.GUILD_MAIN : GameManager.SceneState.WORLD);
        EL_Singleton<PlayersStatus>.GetInstance().SetUserStatusData(_user, true);
    }

    private void DelegatePvnRetire(int result, RewardData _data, UserStatusData _usd, PvnUserResultData _purd, 
                                   System.Collections.ArrayList _list 
                                   , System.Collections.ArrayList levelDataList
                                   , PvnEvResultData evResultData)
    {
        if (result < 0)
        {
            Debug.LogError("Fatal error:");
            OpenNetworkErrorDialog(result);
            return;
        }
        // PvN retire returns to the guild screen and applies the returned user status.
        EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.GUILD_MAIN);
        EL_Singleton<PlayersStatus>.GetInstance().SetUserStatusData(_usd, true);
    }

    private void OpenNetworkErrorDialog(int result)
    {
        // The one-button dialog reports the code; its close runs the retry logic.
        EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.DialogType.ONE_BUTTON, result, DelegateCloseNetworkErrorDialog);
    }

    private void DelegateCloseNetworkErrorDialog(int _result)
    {
        Debug.Log( string.Format("\n\n!!!QuestManager DelegateCloseNetworkErrorDialog({0})\n\n", connectMode) );

        // Trace: closes 1 to 4 find the counter at 0 to 3, raise it and may retry; close 5 finds
        // 4, which is more than 3, resets it and goes to the fatal scene.
        if (nerErrorCount > 3)
        {
            nerErrorCount = 0;
            EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
            return;
        }
        nerErrorCount++;

        // Only a close result of 1 retries; the request named by connectMode is sent again with
        // the same callback.
        if (_result == 1)
        {
            switch (connectMode)
            {
                case CONNECT_MODE.TUTORIAL_BOSS:
                    NetworkRequestManager.GetInstance().requestTutorialBossEnemy(new NetworkRequestManager.TutorialBossEnemyDelegate(DelegateTutorialBossEnemy));
                    break;
                case CONNECT_MODE.TEX_BIG:
                    NetworkRequestManager.GetInstance().requestUserDeckImageBig(EL_Singleton<GameManager>.GetInstance().GetEventUserDeckDataList(), OnUserDeckImageBigComplete);
                    break;
                case CONNECT_MODE.TEX_SMALL:
                    NetworkRequestManager.GetInstance().requestUserDeckImageSmall(EL_Singleton<GameManager>.GetInstance().GetEventUserDeckDataList(), OnEventUserDeckImageSmallComplete);
                    break;
                case CONNECT_MODE.RETIRE:
                    switch (EL_Singleton<GameManager>.GetInstance().GetQuestMode())
                    {
                        case GameManager.QUEST_MODE.PVN:
                            NetworkRequestManager.GetInstance().requestPvnLogSendResult(false, EL_Singleton<PlayersStatus>.GetInstance().quizLog, string.Empty, string.Empty, new ArrayList(0), DelegatePvnRetire);
                            break;
                        case GameManager.QUEST_MODE.EVENT:
                            NetworkRequestManager.GetInstance().requestEventDungeonLogSendResult(false, EL_Singleton<PlayersStatus>.GetInstance().quizLog, string.Empty, string.Empty, 0, new ArrayList(0), DelegateRetire);
                            break;
                        default:
                            NetworkRequestManager.GetInstance().requestBattleLogSendResult(false, EL_Singleton<PlayersStatus>.GetInstance().quizLog, string.Empty, string.Empty, 0, new ArrayList(0), DelegateRetire);
                            break;
                    } break;
                case CONNECT_MODE.TEX_ENEMY:
                    EL_Singleton<BattleDataManager>.GetInstance().setBattleEnemyData(EL_Singleton<GameManager>.GetInstance().GetCurrentEnemyDataList(), DelegateSetBattleEnemyData, DelegateEnemyImage);
                    break;
            }
        }
    }
    public bool isEventBossState()
    {
        // True for the five states from EVENT_BOSS_BEFORE through EVENT_BOSS_AFTER.
        return (state >= STATE_EVENT_BOSS_BEFORE && state <= STATE_EVENT_BOSS_AFTER);
    }


    public int GetBattleRound()
    {
        int result = 0;
        QuestStepData questStepData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestStepData();
        // Counts battle steps, type 1, among the first currentStep entries, or all of them during
        // the boss. Example with types [1,2,1,1,1]: currentStep 3 gives 2, STATE_BOSS gives 4.
        int loopMax = state == STATE_BOSS ? questStepData.questStepList.Count : Mathf.Min(currentStep, questStepData.questStepList.Count);
        for (int i = 0; i < loopMax; i++)
        {
            QuestStep questStep = (QuestStep)questStepData.questStepList[i];
            if (questStep.type == 1)
            {
                result++;
            }
        }
        return result;
    }
    public int GetTotalBattleRound()
    {
        int result = 0;
        QuestStepData questStepData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestStepData();
        // Counts type 1 steps in the whole list, boss entry included.
        int loopMax = questStepData.questStepList.Count;
        for (int i = 0; i < loopMax; i++)
        {
            QuestStep questStep = (QuestStep)questStepData.questStepList[i];
            if (questStep.type == 1)
            {
                result++;
            }
        }
        return result;
    }

    public void InstantiateDropItemMain()
    {

        // Created once and parented to the GUI manager; defender play keeps it hidden.
        if (drop == null)
        {
            drop = (GameObject)(GameObject.Instantiate(Resources.Load("Prefabs/Quest/DropMain")));
            drop.transform.parent = EL_Singleton<GameManager>.GetInstance ().GuiManager.transform;
            drop.transform.localPosition = Vector3.zero;
            EL_Singleton<DropManager>.GetInstance().Init();
        }

        if (EL_Singleton<GameManager>.GetInstance().IsDefender())
        {
            drop.SetActive(false);
        }
    }

    private void ShowPrologue(string scriptText, string imgList, TalkManager.OnCloseCompleteDelegte onCloseComplete)
    {
        // Each '|' separated name becomes "talk/" plus the name plus ".png", so "a|b" requests
        // talk/a.png and talk/b.png; without names the talk opens at once.
        if (imgList != null && imgList.Length > 0)
        {
            string[] imgs = imgList.Split('|');
            string[] imgPathList = new string[imgs.Length];
            for (int i = 0; i < imgs.Length; ++i)
            {
                imgPathList[i] = "talk/" + imgs[i] + ".png";
            }

            NetworkRequestManager.GetInstance().requestImagesByPath(imgPathList, delegate(int result, Texture2D[] textureArray)
            {
                // If fewer textures come back than names, an error dialog shows and closing it
                // retries the whole prologue.
                if (imgList.Split('|').Length != textureArray.Length)
                {
                    EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.DialogType.ONE_BUTTON, result, delegate(int _result)
                    {
                        ShowPrologue(scriptText, imgList, onCloseComplete);
                    });
                }
                else
                {
                    EL_Singleton<GameManager>.GetInstance().SetCurrentPrologueTexture(textureArray);
                    StartPrologue(scriptText, onCloseComplete);
                }
            }, 0);
        }
        else
        {
            StartPrologue(scriptText, onCloseComplete);
        }
    }

    private void StartPrologue(string scriptText, TalkManager.OnCloseCompleteDelegte onCloseComplete)
    {
        GenTalkObject();

        // Passes an empty file name and the script text, so TalkManager runs the given text.
        EL_Singleton<TalkManager>.GetInstance().Open(string.Empty, gameObject, onCloseComplete, true, scriptText);
    }

    /// <summary>ネコいないいないばぁ対策
    /// </summary>
    public void Separate_Cat()
    {
        // Detaches the cat, creating it first if needed, moves it to z -300, raises the window to
        // y 168, flips the talk 180 degrees, switches to cat mode and sets
        // NekoManager.if_answer_wrong.
        if (cat == null)
        {
            // ネコ召喚            
            cat = (GameObject)(Instantiate(Resources.Load("Prefabs/System/Neko/Neko")));
            cat.transform.parent = transform;
            cat.transform.localPosition = new Vector3(0, -320, -10);
        }

        //　親オブジェクトをなしにする（分離）
        cat.transform.parent = null;
        cat.transform.position = new Vector3(cat.transform.position.x, cat.transform.position.y, -300);
        {
            Vector3 vec = cat.GetComponent<NekoManager>().NekoWindow.transform.localPosition;
            cat.GetComponent<NekoManager>().NekoWindow.transform.localPosition = new Vector3(vec.x, 168, vec.z);
        }
        cat.GetComponent<NekoManager>().CatsTalk.transform.eulerAngles = new Vector3(180, 0, 0);
        cat.GetComponent<NekoManager>().WizToNeko();
        cat.GetComponent<NekoManager>().NekoWindow.gameObject.animation.Play();
        NekoManager.if_answer_wrong = true;
    }

    /// <summary>ネコを元に戻す
    /// </summary>
    public void Combine_Cat()
    {
        // Undoes Separate_Cat only when the cat is detached: reattaches it, makes the window's y
        // scale positive, resets window and talk, clears if_answer_wrong and returns to wiz mode
        // when not in cat mode.
        if(cat != null && cat.transform.parent == null)
        {
            //　親オブジェクトを戻す
            cat.transform.parent = transform;
            cat.transform.localPosition = new Vector3(0, -320, -10);
            {
                Vector3 sca = cat.GetComponent<NekoManager>().NekoWindow.transform.localScale;
                cat.GetComponent<NekoManager>().NekoWindow.transform.localScale = new Vector3(sca.x, Mathf.Abs(sca.y), sca.z);
            }
            cat.GetComponent<NekoManager>().CatsTalk.transform.eulerAngles = new Vector3(0, 0, 0);
            {
                Vector3 vec = cat.GetComponent<NekoManager>().NekoWindow.transform.localPosition;
                cat.GetComponent<NekoManager>().NekoWindow.transform.localPosition = new Vector3(vec.x, 0, vec.z);
            }
            NekoManager.if_answer_wrong = false;

            if(!cat.GetComponent<NekoManager>().IsModeNeko())
                cat.GetComponent<NekoManager>().NekoToWiz();
        }
    }
}
