/*
 * Runs one quiz battle as a per-frame state machine: Update switches on the state field, and each
 * branch waits on timers, tweens or other managers before moving on, while iTween, talk and dialog
 * callbacks also set the next state. A normal turn runs from TurnStart through genre entry and
 * selection, the quiz and its result, attack and enemy damage, defence, regeneration and poison to
 * TurnEnd. When GameManager.IsDefender is true, websocket handlers fill a RaidBattleQueue and
 * flags that Update drains, and members take turns choosing the genre. Dialogs and menus park the
 * interrupted step in state_backup. Questions come from quizStack, fronted by goodGenreQuizStack
 * when set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuizManager : EL_Singleton<QuizManager>
{
	/// <summary>
	/// Base size of the one-colour attribute deck; InitSingleColorStack splits it into thirds, so
	/// 12 gives four each of attributes 0, 1 and 2 before any extra colours from DeckManager are
	/// added.
	/// </summary>
	private const int defaultSingleColorStackSize = 12;
	public SysFontText sysFontText;
	public SysFontText timeText, GenreText, DifficultyText;
	/// <summary>
	/// Holds the quest's QuizData pool by reference, since SetQuizDataList stores the caller's list
	/// rather than a copy. DecideGenre removes the chosen quiz, DelegateAddionalQuiz appends
	/// fetched ones, and SetupGenreEntry requests more once four or fewer remain.
	/// </summary>
	private System.Collections.ArrayList quizStack;
	/// <summary>
	/// Optional second pool that GetQuizData places ahead of quizStack, so its quizzes are offered
	/// first; filled by RequestGoodGenreQuizData, LoadGoodGenreQuizData or SetGoodGenreQuizData and
	/// null otherwise.
	/// </summary>
	private System.Collections.ArrayList goodGenreQuizStack;
	public GameObject Panel;
	
	public GameObject  	Collect;
	public GameObject  	InCollect;
	public GameObject 	Victory;
	/// <summary>
	/// Seconds left on the current quiz: set to kDefaultQuizTime by NextQuestion and
	/// RaidQuizMoveIn, lowered by timeControl and SetBootDeltaTime (both stop at zero), and read
	/// for the timer gauge and the answer-time logs.
	/// </summary>
	public float		time;
	/// <summary>
	/// Time band last chosen by UpdateTimerGauge; it picks the timer sprite, the correct-answer
	/// sound and message, and whether the Excellent answer skill plays or raid damage counts as a
	/// valid answer skill.
	/// </summary>
	private TimeState 	timeState;
	public GameObject[] AnswerMessage;
	
	/// <summary>
	/// Shared timer whose meaning depends on state: Correct and Incorrect store the Time.time of
	/// the answer, with 0 meaning not stamped yet; AnswerSkill, CameraIn, Deffence, Poison and
	/// Regeneration count elapsed seconds up; Win, Resurrection and EnemyTreasure count a set delay
	/// down.
	/// </summary>
	private float effectTime;

	/// <summary>
	/// Set when the Correct or Incorrect state finishes its 1.5 s delay; AnswerSkill and CameraIn
	/// read it to choose between the attack path and the defence path.
	/// </summary>
	public bool isCorrect;
	/// <summary>
	/// Becomes true in Correct or Incorrect and is reset only by Init; FinishBattle logs an extra
	/// PvN answer while it is still false.
	/// </summary>
	public bool isAnswered;
	/// <summary>
	/// Set when the quiz clock reached zero; the Incorrect state reads it to choose the TimeOver
	/// hide motion for the deck.
	/// </summary>
	public bool isTimeOver;
	/// <summary>
	/// Full quiz time in seconds; UpdateTimerGauge also divides it into quarters to set the time
	/// bands.
	/// </summary>
	public static readonly float kDefaultQuizTime = 20.0f;


	/// <summary>
	/// Number of question characters currently shown by OnUpdate.
	/// </summary>
	private int cnt;
	/// <summary>
	/// Set by DecideGenre only on stages 1 to 10, from the chosen panel's attribute: 2 for
	/// attributes 0–2, 3 for 3–5 and 4 otherwise; elsewhere it keeps its last value.
	/// </summary>
	public static int  answer_count = 4;
	#region フィールド	
	public GameObject 	timeBar;
	public GameObject 	AnswerWindow;

	[SerializeField]
	private GameObject m_genreSelect;
	
	[SerializeField]
	private GameObject[] m_genrePanel;
	/// <summary>
	/// Active quiz component built by SetupQuestion under AnswerWindow; SetupTurnStart and
	/// SetupGenreEntry destroy its GameObject and null it, so Quiz-state code relies on it only
	/// between NextQuestion and the next turn.
	/// </summary>
	private Quiz.Base m_question;
	/// <summary>
	/// Index of the current quiz, starting at -1 in Init; DecideGenre increments it before
	/// NextQuestion shows QuizNum + 1, so the first quiz is numbered 1.
	/// </summary>
	public int QuizNum;
	/// <summary>
	/// Delay before TurnStart calls SetupGenreEntry: SetupTurnStart sets 0.5 s while the answer
	/// window slides back, otherwise 0.
	/// </summary>
	private float _counter;
    private RaidBattleUI m_raidUI;
    /// <summary>
    /// Returns how many times DelegateAddionalQuiz has appended fetched quizzes; RaidInitialize
    /// resets the count to zero.
    /// </summary>
    public int GetRaidAdditionalQuizNum()
    {
        return m_raidAddQuizNum;
    }
    /// <summary>
    /// Enemy HP recorded at each raid TurnEnd, before the next turn starts.
    /// </summary>
    public int DefenceLastHP
    {
        get { return m_defTurnHP; }
    }
    int m_sendCount;

    private int m_defTurnHP;

    /// <summary>
    /// Wait between replays of queued party attacks in RaidBattlePartyAttack; set to 0 when the
    /// queue is merged so the first queued attack plays at once.
    /// </summary>
    private float m_raidAtkTime;
    
    // カードのようにscaleをアニメーションさせるゲームオブジェクト
    private GameObject m_raidEmoIcon;
    /// <summary>
    /// Seconds until the raid enemy's next timed attack, counted down by EnemyAttackCtrl and
    /// shortened by RaidBattlePenalty; the default below is replaced by the enemy's raidAtkSec in
    /// RaidInitialize.
    /// </summary>
    private float m_enemyAttackTimer;
    private float m_enemyAttackDefaultTime = 15.0f;
    /// <summary>
    /// Multiplier on the enemy countdown, set by RaidSlowly; 1 is normal speed.
    /// </summary>
    private float m_enemyAttackTimerSpeed = 1.0f;

    /// <summary>
    /// While true EnemyAttackCtrl stops counting. Set after an enemy attack is queued, on heartbeat
    /// loss, game over and enemy death; cleared when Deffence starts the attack, on continue, and
    /// by the two stun callbacks.
    /// </summary>
    private bool m_enemyAttackPause;
    /// <summary>
    /// Damage this client's cards, special skills and poison dealt this turn, collected by the
    /// callbacks hooked in RaidInitialize; sent to the room and cleared in Poison and
    /// _FinishSSkill, and cleared when a new quiz starts in Pre.
    /// </summary>
    private List<RaidDamageInfo> m_localTurnDamage = new List<RaidDamageInfo>();
    /// <summary>
    /// Seconds RaidBattlePenalty takes off the enemy timer; it also divides that coroutine's step
    /// delay.
    /// </summary>
    private int m_raidBattlePenaltyTime;
    
    private GameObject raidAnswerGlowLeft;
    private GameObject raidAnswerGlowRight;

    /// <summary>
    /// Raid quiz clock, reset in NextQuestion and lowered each frame in Quiz and
    /// RaidWaitMemberAnswer.
    /// </summary>
    private float raidQuizTime;
    /// <summary>
    /// Set by OnRoomClosed; a non-leader in RaidWaitCloseRoom finishes the battle once it is true.
    /// </summary>
    private bool m_isRaidRoomClose = false;
    private RaidCameraCtrl m_raidCamCtrl;
    /// <summary>
    /// Set by the defence camera callback, or at once when the camera already shows the attack
    /// view; RaidDefenceCameraWait waits on it.
    /// </summary>
    private bool m_isRaidDefCameraMoved = false;

    /// <summary>
    /// Defaults replaced by InitRaidData when step data is given; the getters expose the first and
    /// third, and raidTimeSlowly scales RaidSlowly.
    /// </summary>
    private int raidPercentageAttackBaseValue = 1000;
    private float raidTimeSlowly = 0.1f;
    private int raidAbsorptionMaxValue = 10;
    
    private RaidBattleQueue m_raidQue;
    private RaidBattleParty m_partyManager;
    
    /// <summary>
    /// State of a cooperative raid quiz: gauge runs from 0 to gaugeMax and GetRaidQuizGauge turns
    /// it into a ratio, count is the rounds left in OnRaidQuiz, isAnswer stays true while those
    /// rounds run, syncData is what is exchanged with other members, and the join and ready lists
    /// are filled by socket callbacks.
    /// </summary>
    private class RaidQuizInfo
    {
        public int gauge = 0;
        public int gaugeMax = 1000;
        public bool isAnswer = false;
        public int count = 0;
        public Quiz.Base quiz = null;
        public RaidQuizSyncData syncData = new RaidQuizSyncData();
        public bool isJoinWait = false;
        public bool isSendReady = false;
        public long tempLeaderID;
        public List<long> m_joinList = null;
        public List<long> m_readyList = new List<long>();
    }
    /// <summary>
    /// Turn order of members who choose the genre; m_genreSelectNo indexes it, NextGenreSelecter
    /// advances it after each answer, and LogoutMember keeps it pointing at the same member when an
    /// entry is removed.
    /// </summary>
    private List<RaidInitData.Selector> m_raidGenreSelector;
    private RaidQuizInfo m_raidQuizInfo = new RaidQuizInfo();
    private int m_genreSelectNo = 0;
    /// <summary>
    /// Genre index chosen by another member, set by OnGenreSelect; -1 means none pending, and
    /// GenreSelect resets it after applying it.
    /// </summary>
    private int m_raidGenreNo = -1;
    private RaidBattleTurnList m_raidBattleTurnList;
    private int m_raidAddQuizNum = 0;
    /// <summary>
    /// Both flags are set by callbacks started in RaidEnemyDie; RaidEnemyDieWait needs both before
    /// sending BattleFinish.
    /// </summary>
    private bool m_isRaidDieAnimEnd = false;
    private bool m_isRaidDieCamEnd = false;

    /// <summary>
    /// Whether each member, keyed by member ID, has reported BattleFinish; this player and every
    /// known member start at false in RaidInitialize, logins add entries, and IsFinishSyncEnd waits
    /// for every entry but the leader's.
    /// </summary>
    private Dictionary<long, bool> m_raidFinishList = new Dictionary<long, bool>();

    /// <summary>
    /// One member's latest answer; answerNo -1 means that member has not answered the current quiz.
    /// </summary>
    private class RaidAnswerData
    {
        public int answerNo = -1;
        public RaidMemberAttackData atkData = new RaidMemberAttackData();
    }
    /// <summary>
    /// Answers keyed by the member ID's decimal string, including this player's own entry;
    /// pollingMemberAnswer waits until no entry is -1, and RaidWaitMemberAnswer parses the keys
    /// back to long IDs.
    /// </summary>
    private Dictionary<string, RaidAnswerData> m_raidAnswerList = new Dictionary<string, RaidAnswerData>();
    /// <summary>
    /// Cursor objects drawn on each answer slot 0–3; a slot's list length sets where its next
    /// cursor lands.
    /// </summary>
    private Dictionary<int, List<GameObject>> m_raidAnswerCursorList = new Dictionary<int, List<GameObject>>();

    private class RaidAnswerBufferData
    {
        public long memberID;
        public int answerNo;
    }
    /// <summary>
    /// Received answers not yet drawn; ShowRaidMemberAnswers draws and clears them only during Quiz
    /// or RaidWaitMemberAnswer unless forced.
    /// </summary>
    private List<RaidAnswerBufferData> raidAnswerBuffer = new List<RaidAnswerBufferData>();

    private class PanelChangeData
    {
        public long memberID;
        public RaidPanelChangeData data;
    }
    /// <summary>
    /// First-in first-out panel-change requests from other members; GenreSelect switches to
    /// RaidPanelChange while it is non-empty, the coroutine plays the head, and RaidPanelChangeWait
    /// removes it.
    /// </summary>
    private List<PanelChangeData> m_raidPanelChange = new List<PanelChangeData>();


    private bool m_isRaidPanelChangeEnd = false;

    /// <summary>
    /// Stun added per card hit, indexed by the current quiz's attribute 0–6, which is why it has
    /// seven entries.
    /// </summary>
    private int[] m_stunUpPoint = new int[] { 1, 1, 1, 1, 1, 1, 1 };
    private bool m_socketLog = true;

    /// <summary>
    /// Returns gauge as a fraction of gaugeMax; for example 250 of 1000 gives 0.25.
    /// </summary>
    public float GetRaidQuizGauge()
    {
        return (float)m_raidQuizInfo.gauge / (float)m_raidQuizInfo.gaugeMax;
    }

    public int GetRaidPercentageAttackBaseValue()
    {
        return raidPercentageAttackBaseValue;
    }

    public int GetRaidAbsorptionMaxValue()
    {
        return raidAbsorptionMaxValue;
    }

	
	#endregion
	
	#region プロパティ
	/// <summary>
	/// Current step of the machine Update runs; callbacks, dialogs and tweens also write it.
	/// </summary>
	public QuizManager.State state;
	/// <summary>
	/// Step interrupted by a dialog, menu or shuffle prompt, restored when that closes.
	/// </summary>
	private QuizManager.State state_backup;
	public QuizData currentQuiz;
	/// <summary>
	/// Attribute of the panel chosen in DecideGenre, used for raid damage simulation.
	/// </summary>
	private int currentAttr;
	private int currentGenre;
	
	/// <summary>
	/// One genre panel's quiz: stackId -1 marks the slot as free so SetupGenreEntry refills it, and
	/// attr is the colour shown on the panel.
	/// </summary>
	public class QuizInfo
	{
		public QuizData		data;
		public int			stackId = -1;
		public int			attr = -1;
	}
	
	/// <summary>
	/// Four slots, one per genre panel; loops such as those in SetupGenreEntry index quiz and
	/// m_genrePanel with the same i.
	/// </summary>
	public QuizInfo[] quiz = new QuizInfo[ 4 ] {
		new QuizInfo(), 
		new QuizInfo(), 
		new QuizInfo(),
		new QuizInfo()
	};
	
	/// <summary>
	/// Sprite name suffixes for the genre sphere and circle, indexed by attribute 0–6.
	/// </summary>
	private string[] ATTRIBUTE_FILENAME = new string[]{
		"3",
		"1",
		"2",
		"4",
		"5",
		"6",
		"7",
	};
	
	/// <summary>
	/// Genre name sprites indexed by (int)QuizData.Genre; the order must match genreStr in Init.
	/// </summary>
	private string[] GENRE_NAME_FILENAME = new string[]{
		"genre_entertainment",
		"genre_animation",
		"genre_humanities",
		"genre_science",
		"genre_general-knowledge",
		"genre_sport",
		"genre_event",
	};
	
	
	public string[] sampleText;
	public string[] sampleAnswer;
	public int[] sampleGenre;
	
	private string[] genreStr;
	
	public string[] genreLvStr;
	
	/// <summary>
	/// Shuffled deck of one-colour attributes 0–2 that GetQuizAttribute deals from, with
	/// singleColorStackIndex as the next card; both are saved and restored through the JSON methods
	/// further down.
	/// </summary>
	private int[] singleColorStack = new int[ defaultSingleColorStackSize ];
	private int singleColorStackIndex;
	
	/// <summary>
	/// Full text of the current question, revealed a character at a time.
	/// </summary>
	private string QuestionText = string.Empty;
	/// <summary>
	/// Local position given to every dialog opened here.
	/// </summary>
	private readonly Vector3 DialogPosition = new Vector3( 0f, 0f, -300f );
	
	private StateBase _state;
	private bool m_initFlag;
	public GameObject finger;
	private GameObject cat;
	private Card sSkillCard;
	private bool isSpSkillAvailable;
	private GameObject flasher;
	private GameObject retireMenu;
	private GameObject shuffleMenu;
	private CONNECT_MODE connectMode;
	/// <summary>
	/// Counts closes of the network error dialog across all instances;
	/// DelegateCloseNetworkErrorDialog resets it and goes to the fatal scene once it passes 3.
	/// </summary>
	private static int nerErrorCount;
	private GameObject goodGenreFlashObject;
	private Ball m_raidPanelChangeBall;
	private GameObject Border;
	private LineRenderer lineRenderer;
	/// <summary>
	/// Seconds the Pre state waits before the question text starts; NextQuestion resets it.
	/// </summary>
	private float pretime = 1.5f;
	/// <summary>
	/// Vertex count for the tutorial line renderer; Show_Line writes its last two vertices.
	/// </summary>
	private int line_count = 1;
	
	#endregion
	
	public exSpriteFont[] GenreLv;
	public exSpriteFont[] GenreHead;
	public exSprite[] GenreName;
	
	#region タイプ定義
	protected override void Initialize()
	{
		// 初期化
	}
	
	
	/// <summary>
	/// Steps of the battle machine; Update's switch handles them, and Menu, SpecialSkillDialog,
	/// EnemyInfoDialog and Shuffle keep the interrupted step in state_backup.
	/// </summary>
	public enum State
	{
		Init,
		Pre,
		Quiz,
		Correct,
		Incorrect,
		TurnStart,
		GenreSelect,
		AnswerSkill,
		Attack,
		EnemyDamage,
		Deffence,
		CameraIn,
		CameraOut,
		Win,
		Wait,
		SpecialSkill,
		Encount,
		SpecialSkillDialog,
		EnemyInfoDialog,
		Menu,
		Shuffle,
		MenuWait,
		GameOver,
		GameOverWait,
		GetQuiz,
		Tutorial,
		Resurrection, // 全員復活

        EnemyTreasure,
        GenreMove,
        GenreEntry,
        PoisonWait,
        Poison,
        TurnEnd,
        Regeneration,

        RaidAttackSend,
        RaidAttackSendWait,
        RaidCoopQuiz,
        RaidCoopQuizWait,
        RaidCoopAttack,
        RaidCoopAttackWait,
        RaidDefenceCamera,
        RaidDefenceCameraWait,
        RaidEnemyDie,
        RaidEnemyDieWait,
        RaidFinishWait,
        RaidFinish,
        RaidWaitCloseRoom,
        RaidCloseRoom,
        RaidWaitMemberAnswer,
        RaidPanelChange,
        RaidPanelChangeWait,
		Max,
	}
	
	/// <summary>
	/// Remaining-time bands from most to least time; AnswerCollect uses values below 3 as indexes
	/// into AnswerMessage, so Normal shows no message.
	/// </summary>
	public enum TimeState
	{
		Excellent,
		Great,
		Good,
		Normal,
		Max,
	}

	/// <summary>
	/// Which request DelegateCloseNetworkErrorDialog resends when the player chooses YES.
	/// </summary>
	private enum CONNECT_MODE
	{
		NONE = -1,
		QUIZ = 0,
		RETIRE = 1,
	}

	private abstract class StateBase
	{
		public abstract StateBase Update();
	}

	private class StateEncount : StateBase
	{
		public override StateBase Update()
		{
			return this;
		}
	}

	private class StateInit : StateBase
	{
		public override StateBase Update()
		{
			return this;
		}
	}

	private class StateGenreSelect : StateBase
	{
		public override StateBase Update()
		{
			return this;
		}
	}

	private class StatePre : StateBase
	{
		public override StateBase Update()
		{
			return this;
		}
	}

	private class StateQuiz : StateBase
	{
		public override StateBase Update()
		{
			return this;
		}
	}

	private class StateCorrect : StateBase
	{
		public override StateBase Update()
		{
			return this;
		}
	}

	private class StateIncorrect : StateBase
	{
		public override StateBase Update()
		{
			return this;
		}
	}
	#endregion
	#region 初期化
	
	/// <summary>
	/// Rebuilds the deck: with 12 entries colorNum is 4, so indexes 0–3 get 0, 4–7 get 1 and 8–11
	/// get 2. Extra one-colour entries from DeckManager go in front, and the whole deck is then
	/// shuffled so their position does not matter.
	/// </summary>
	private void InitSingleColorStack()
	{
		singleColorStackIndex = 0;
		singleColorStack = new int[ defaultSingleColorStackSize ];
		int 	stackSize = singleColorStack.Length;
		int		colorNum = stackSize / 3;
		for( int i = 0; i < stackSize; i++ )
		{
			if( i < colorNum )
			{
				singleColorStack[ i ] = 0;
			}
			else if( i < (colorNum * 2) )
			{
				singleColorStack[ i ] = 1;
			}
			else
			{
				singleColorStack[ i ] = 2;
			}
		}

		int[] additionalStack = EL_Singleton<DeckManager>.GetInstance().GetAdditionSingleColor();
		if (0 < additionalStack.Length) {
			List<int> list = new List<int>();
			list.AddRange(additionalStack);
			list.AddRange(singleColorStack);
			singleColorStack = list.ToArray();
		}

		ShuffleSingleColorStack();
	}
	
	/// <summary>
	/// Fisher–Yates shuffle: Random.Range with int bounds excludes the upper bound, so j runs over
	/// 0..i and each position swaps with an equally likely index at or before it.
	/// </summary>
	private void ShuffleSingleColorStack() {
		for( int i = singleColorStack.Length - 1; i > 0; i-- )
		{
			int j = UnityEngine.Random.Range( 0, i + 1 );
			int tmp = singleColorStack[ i ];
			singleColorStack[ i ] = singleColorStack[ j ];
			singleColorStack[ j ] = tmp;
		}
	}
	
	// QuizManagerの初期設定
	public void Init()
	{
		// Resets quiz counters and hides all result effects; state stays Encount until the
		// encounter camera finishes and OnEncountCameraMoved calls SetupTurnStart.
		cnt = 0;
		QuizNum = -1;
		QuestionText = sysFontText.Text;
		isAnswered = false;
		currentQuiz = null;
		// Saved so SetupTurnStart and _FinishSSkill can bring the answer window back to this spot
		// after it is moved off screen.
		pos_AnswerWindow = AnswerWindow.transform.localPosition;
		
		Utils.DeactivateChildren( Panel, false );
		Utils.DeactivateChildren( Collect, false );
		Utils.DeactivateChildren( InCollect, false );
		Utils.DeactivateChildren( Victory, false );
		
		for( int i = 0; i < AnswerMessage.Length; i++ )
		{
			Utils.DeactivateChildren( AnswerMessage[ i ], false );
		}
		
		state = State.Encount;

		// Raid uses RaidCameraCtrl, which must exist before PlayEncountCameraRaid, and delays the
		// cards by 5 s; other modes tween the camera and show the cards at once.
		if (EL_Singleton<GameManager>.GetInstance().IsDefender())
		{
		    m_raidCamCtrl = new RaidCameraCtrl();
		    PlayEncountCameraRaid();
		    EL_Singleton<DeckManager>.GetInstance().CardApear(5f);
		}
		else
		{
		    PlayEncountCamera();
		    EL_Singleton<DeckManager>.GetInstance().CardApear(0f);
		}
		
		for( int i = 0; i < m_genrePanel.Length; i++ )
		{
			Utils.DeactivateChildren( m_genrePanel[ i ], false );
		}

		if( EL_Singleton<GameManager>.GetInstance().IsTournament() )
		{
			EL_Singleton<PvnBattleManager>.GetInstance().transform.localPosition = Vector3.zero;
			EL_Singleton<PvnBattleManager>.GetInstance().SetState( PvnBattleManager.State.SetUp1 );
		}
		
		// Order must match the QuizData.Genre values, since SetupQuestion indexes this with
		// (int)currentQuiz.genre.
		genreStr = new string[]{ GameString.GetString("GENRE_GEINOU"), GameString.GetString("GENRE_ANIME"), GameString.GetString("GENRE_BUNKEI"), GameString.GetString("GENRE_RIKEI"), GameString.GetString("GENRE_SEIKATU"), GameString.GetString("GENRE_SPORTS"), GameString.GetString("GENRE_EVENT"), };

		// Emptying every slot makes the next SetupGenreEntry take its first-entry path.
		for( int i = 0; i < quiz.Length; i++ )
		{
			quiz[ i ].stackId = -1;
			quiz[ i ].data = null;
			quiz[ i ].attr = -1;
		}

		// Raid setup runs last, after the slots are cleared.
		if (EL_Singleton<GameManager>.GetInstance().IsDefender()) {
		    RaidInitialize();
		}
	}


    private RaidWebSocket m_webSocket;
	/// <summary>
	/// Sets up the raid layer: reads attack seconds and stun settings from the first enemy of the
	/// first quest step, hooks the socket, creates the party, queue, UI and turn list, and seeds
	/// the finish and answer lists. InitRaidSocket must run before anything here that calls
	/// m_webSocket.
	/// </summary>
	private void RaidInitialize() {
	    m_initFlag = false;
	    m_raidAddQuizNum = 0;

	    // Enemy Status Setup
        EnemyData enemyData = (EnemyData)((QuestStep)EL_Singleton<GameManager>.GetInstance().GetCurrentQuestStepData().questStepList[0]).battleEnemyData.enemyDataList[0];
        m_enemyAttackDefaultTime = enemyData.raidAtkSec;
        EL_Singleton<EnemyManager>.GetInstance().enemys[0].InitStunParam(enemyData);

        // Member Setup
        InitRaidSocket();
        EL_Singleton<EnemyManager>.GetInstance().SetRaidPos();

        foreach (Enemy enemy in EL_Singleton<EnemyManager>.GetInstance().enemys)
        {
            // Special-skill and poison damage on each enemy is gathered for sending to the other
            // members later in the turn.
            enemy.SetSSDamageAction((RaidDamageInfo damage) =>
            {
                m_localTurnDamage.Add(damage);
            });
            enemy.SetPoisonDamageAction(
                (RaidDamageInfo damage) =>
                {
                    m_localTurnDamage.Add(damage);
                });
	    }

        m_partyManager = ((GameObject)Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/RaidParty"))).GetComponent<RaidBattleParty>();
        m_partyManager.transform.parent = EL_Singleton<GameManager>.GetInstance().GetBattleField().transform;
	    m_partyManager.Initialize(EL_Singleton<GameManager>.GetInstance().GetBattleField());

        // Queue Initialize
        m_raidQue = ((GameObject)Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/RaidBattleQue"))).GetComponent<RaidBattleQueue>();
        m_raidQue.transform.parent = transform;
        m_raidQue.Initialize();
        
        // UI Initialize
        Transform menu = transform.FindChild("Menu");
        if (menu != null)
        {
            menu.gameObject.SetActive(false);
        }
        // Any earlier RaidBattleUI component is destroyed before a new one is built.
        Destroy(m_raidUI);
        m_raidUI = ((GameObject)Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/RaidUI"))).GetComponent<RaidBattleUI>();
        m_raidUI.transform.parent = EL_Singleton<GameManager>.GetInstance().battleUI.transform;
        m_raidUI.transform.localPosition = new Vector3(0, 0, -220);
        m_raidUI.transform.localScale = Vector3.one;
        // The shout button both sends the shout to the room and draws it at this player's own
        // slot.
        m_raidUI.Init((type) =>
        {
            // 叫び送信
            m_webSocket.SendShout((RaidShoutData.Type)type);
            // 叫び描画
            m_raidUI.SetShout(GetPlayerNoFromMemberID(m_webSocket.GetMyID()), type);
        });
        m_raidUI.SetEnemyHPGauge(1.0f);
        m_raidUI.SetEnemyStunGauge(0.0f);

	    List<Card> cardList = EL_Singleton<DeckManager>.GetInstance().GetCardList();
	    foreach( Card card in cardList )
	    {
	        // Each card hit takes its stun from the current quiz's attribute, so currentQuiz must
	        // be set whenever a card deals damage in a raid.
	        card.SetDamageAction(
                 (RaidDamageInfo damage) =>
                 {
                     damage.stun = m_stunUpPoint[currentQuiz.attr];
                    m_localTurnDamage.Add(damage);
                 }
                 );
	    }
        
        // 終了処理リストの初期化	    
	    m_raidFinishList.Clear();
        m_raidAnswerList.Clear();
        
        // This player's own entry goes in first; Dictionary.Add throws on a repeated key, so the
        // socket's member list must not contain this player's ID or repeat an ID.
        m_raidFinishList.Add(m_webSocket.GetMyID(), false);
        m_raidAnswerList.Add(m_webSocket.GetMyID().ToString(), new RaidAnswerData());

        m_raidGenreNo = -1;
        m_raidGenreSelector = EL_Singleton<RaidManager>.GetInstance().GetGenreSelectList();
        m_genreSelectNo = 0;

        RaidNetworkMember memberList = m_webSocket.GetMemberList();
        foreach (RaidNetworkMember.Info info in memberList.MemberList)
        {
            // Damage a member reports is replayed on enemy 0 as constant damage with effect type
            // L; the second callback does nothing.
            m_partyManager.AddUser(info.memberID, info.time, memberList.MemberList.Count, (damage) =>
            {
                Enemy.Damage d = new Enemy.Damage();
                d.effectType = Enemy.Damage.EffectType.L;
                d.attr = damage.attr;
                d.card = null;
                d.val = damage.damage;

                EL_Singleton<EnemyManager>.GetInstance().enemys[0].AddExternalConstDamage(d);
            }, () =>
            {
            }
            );
                
            m_raidFinishList.Add(info.memberID, false);
            m_raidAnswerList.Add(info.memberID.ToString(), new RaidAnswerData());
        }

	    GameObject obj = (GameObject) Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/RaidBattleTurnList"));
	    obj.transform.parent = transform;
	    Utils.InitTransform(obj.transform);
	    m_raidBattleTurnList = obj.GetComponent<RaidBattleTurnList>();
	    m_raidBattleTurnList.Initialize();

        // 回答を見えるようにするために回答マネージャ初期化
        raidAnswerBuffer.Clear();
        // One cursor list per answer slot 0–3, used by ShowRaidAnswer.
        for (int i = 0; i < 4; i++) {
            m_raidAnswerCursorList.Add(i, new List<GameObject>());
        }
	}

    /// <summary>
    /// Null step data keeps the defaults set on the fields.
    /// </summary>
    public void InitRaidData(RaidStepData _stepData)
    {
        if (_stepData != null)
        {
            raidPercentageAttackBaseValue = _stepData.divide;
            raidTimeSlowly = _stepData.slow;
            raidAbsorptionMaxValue = _stepData.absorb;
        }
    }

    /// <summary>
    /// Ignored until RaidInitialize has created the raid UI.
    /// </summary>
    public void SetRaidEnemyAttr(int attr)
    {
        if (m_raidUI != null)
        {
            m_raidUI.SetAttr(attr);
        }        
    }

    /// <summary>
    /// Returns a constant false, so the Debug.Log calls in the socket handlers are skipped.
    /// </summary>
    private bool SocketLog
    {
        get { return false; }
    }
    
	/// <summary>
	/// Hooks the socket events. Handlers mostly enqueue RaidBattleQueue commands or set fields
	/// instead of changing the battle directly, and Update drains them in the states that can act
	/// on them.
	/// </summary>
	private void InitRaidSocket()
	{
        m_webSocket = EL_Singleton<RaidManager>.GetInstance().GetWebSocket();
        // 遷移までは破棄しないので対応
	    m_webSocket.transform.parent = transform;
	    if (m_webSocket != null)
	    {
            m_webSocket.OnAttackDamage = (commonData, atkData) =>
            {
            };

            // 敵攻撃
            m_webSocket.OnEnemyAttack = (commonData, emData) =>
            {
                if (SocketLog)
                {
                    Debug.Log("OnEnemyAttack()");
                }

                // EnemyAttack commands are what GenreSelect and RaidAttackSendWait test with
                // HasEnemyAttackCommand before moving to RaidDefenceCamera.
                RaidBattleQueue.CommandData commandData = new RaidBattleQueue.CommandData();
                commandData.type = RaidBattleQueue.Command.EnemyAttack;
                m_raidQue.EnqueEnemyAttack(commandData);
            };

            // ログイン状態変化
            m_webSocket.OnLoginStatusChange = (commonData, loginData) =>
            {
                if (SocketLog)
                {
                    Debug.Log("OnLoginStatusChange()");
                }

                // Logins and logouts go to the async queue with the login time, which GetLeaderID
                // later compares to pick the leader.
                RaidBattleQueue.CommandDataLogin commandData = new RaidBattleQueue.CommandDataLogin();
                commandData.type = loginData.IsLogin ? RaidBattleQueue.Command.Login : RaidBattleQueue.Command.Logout;
                commandData.memberID = commonData.fromID;
                commandData.loginTime = loginData.loginTime;
                m_raidQue.EnqueAsync(commandData);
            };

            // 参加者ダウン
            m_webSocket.OnDied = (commonData) =>
            {
                if (SocketLog)
                {
                    Debug.Log("OnDied()");
                }

                RaidBattleQueue.CommandData commandData = new RaidBattleQueue.CommandData();
                commandData.type = RaidBattleQueue.Command.PartyDie;
                commandData.memberID = commonData.fromID;
                m_raidQue.EnquePartyDie(commandData);
            };

            // 戦闘続行か
            m_webSocket.OnContinue = (commonData, contData) =>
            {
                if (SocketLog)
                {
                    Debug.Log("OnContinue()");
                }

                RaidBattleQueue.CommandData commandData = new RaidBattleQueue.CommandData();
                
                // A reply that does not continue is ignored.
                if (contData.IsContinue)
                {
                    commandData.type = RaidBattleQueue.Command.Continue;
                    commandData.memberID = commonData.fromID;
                    m_raidQue.EnqueAsync(commandData);
                }
            };

            // ジョイントクイズの開始コマンド
            m_webSocket.OnRaidQuizStart = (commonData, quizData) =>
            {
                if (SocketLog)
                {
                    Debug.Log("OnRaidQuizStart()");
                }

                // The server's join list replaces any local one; SetupRaidQuizMember builds one
                // from the party only while this is null.
                m_raidQuizInfo.m_joinList = quizData.memberList;
                m_raidQuizInfo.isSendReady = false;
            };

            // ジョイントクイズ準備完了
            m_webSocket.OnRaidQuizReady = (commonData) =>
            {
                if (SocketLog)
                {
                    Debug.Log("OnRaidQuizReady()");
                }

                // Ready senders accumulate until RaidCoopAttackWait clears the list.
                m_raidQuizInfo.m_readyList.Add(commonData.fromID);
            };

            // ジョイントクイズ攻撃
            m_webSocket.OnRaidQuizComplete = (commonData, quizCompData) =>
            {
                if (SocketLog)
                {
                    Debug.Log("OnRaidQuizComplete()");
                }

                RaidBattleQueue.CommandDataCoopAttack data = new RaidBattleQueue.CommandDataCoopAttack();
                data.type = RaidBattleQueue.Command.CoopAttack;
                data.damage = quizCompData.TotalDamage;
                data.mode = 0;

                m_raidQue.EnqueCoopAttackData(data);
            };

            // フキダシ
            m_webSocket.OnShout = (commonData, shoutData) =>
            {
                if (SocketLog)
                {
                    Debug.Log("OnShout()");
                }

                RaidBattleQueue.CommandDataShout commandData = new RaidBattleQueue.CommandDataShout();
                commandData.type = RaidBattleQueue.Command.Shout;
                commandData.memberID = commonData.fromID;
                commandData.emoType = (int) shoutData.type;
                m_raidQue.EnqueShout(commandData);
            };

            // 参加者のクイズ回答
            m_webSocket.OnMemberRaidQuiz = (commonData, memberData) =>
            {
                if (SocketLog)
                {
                    Debug.Log("OnMemberRaidQuiz()");
                }

                RaidBattleQueue.CommandData commandData = new RaidBattleQueue.CommandData();
                commandData.type = (memberData.IsAnswer) ? RaidBattleQueue.Command.MemberAnswer : RaidBattleQueue.Command.MemberCutIn;
                commandData.memberID = commonData.fromID;
                m_raidQue.EnqueAsync(commandData);
            };

            
            // 同期
            m_webSocket.OnSyncEnemyData = (commonData, enemyData) =>
            {
                if (SocketLog)
                {
                    Debug.Log("OnSyncEnemyData()");
                }

                // Every sender is marked ready; HP is only reconciled while no cooperative quiz is
                // running.
                EL_Singleton<RaidManager>.GetInstance().SetReadyToBattleFlag(commonData.fromID);
                
                if (!m_raidQuizInfo.syncData.isStart)
                {
                    SyncRaidEnemyData(enemyData);
                }
            };


            // ジョイントクイズ同期
            m_webSocket.OnSyncRaidQuizData = (commonData, rqData) =>
            {
                if (SocketLog)
                {
                    Debug.Log("OnSyncRaidQuizData()");
                }

                SyncRaidQuizData(rqData);
            };

            m_webSocket.OnBattleFinish = (commonData) =>
            {
                if (SocketLog)
                {
                    Debug.Log("OnBattleFinish()");
                }

                // Reports from members not in the list are ignored.
                if (m_raidFinishList.ContainsKey(commonData.fromID))
                {
                    m_raidFinishList[commonData.fromID] = true;
                }
            };

            // リーダーが部屋を閉じた
            m_webSocket.OnRoomClosed = (data) =>
            {
                if (SocketLog)
                {
                    Debug.Log("OnRoomClosed()");
                }

                m_isRaidRoomClose = true;
            };

            // ダメージ
            m_webSocket.OnPlayerDamage = (commonData, damagedData) =>
            {
                if (SocketLog)
                {
                    Debug.Log("OnDamaged()");
                }
            };

            m_webSocket.OnInitData = (commonData, initData) =>
            {
                if (SocketLog)
                {
                    Debug.Log("OnInitData()");
                }

                EL_Singleton<RaidManager>.GetInstance().SetGenreSelectList(initData.genreSelectList);
            };

            m_webSocket.OnGenreSelect = (commonData, genreData) =>
            {
                if (SocketLog)
                {
                    Debug.Log("OnGenreSelect()");
                }

                // Polled and reset by the GenreSelect state.
                m_raidGenreNo = genreData.genreNo;
            };
            
            m_webSocket.OnMemberAnswer = (commonData, answerData, atkData) =>
            {
                if (SocketLog)
                {
                    Debug.Log("OnMemberAnswer()");
                }

                // 回答ステータスの記録
                if (m_raidAnswerList.ContainsKey(commonData.fromID.ToString()))
                {
                    m_raidAnswerList[commonData.fromID.ToString()].answerNo = answerData.answerNo;
                    m_raidAnswerList[commonData.fromID.ToString()].atkData = atkData;

                    RaidAnswerBufferData buffer = new RaidAnswerBufferData();
                    buffer.memberID = commonData.fromID;
                    buffer.answerNo = answerData.answerNo;
                    raidAnswerBuffer.Add(buffer);
                }
	        };

	        m_webSocket.OnMemberInfo = (commonData, memberData) =>
	        {
                if (SocketLog)
                {
                    Debug.Log("OnMemberInfo()");
                }
	        };

	        m_webSocket.OnPanelChange = (commonData, panelData) =>
	        {
                if (SocketLog)
                {
                    Debug.Log("OnPanelChange()");
                }

	            var member = new PanelChangeData();
	            member.memberID = commonData.fromID;
	            member.data = panelData;

                // Queued; GenreSelect plays them one at a time.
                m_raidPanelChange.Add(member);
	        };

	        // On heartbeat loss the enemy timer stops, Update returns early every frame, and
	        // closing the dialog moves to GameOverWait and retires the quest.
	        m_webSocket.HeartbeatDisconnected += (sender, e) =>
	        {
	            m_enemyAttackPause = true;
	            EL_Singleton<FaderManager>.GetInstance().FadeOut(FaderManager.TYPE.MASTER, 0.5f, Color.black, () => { });
	            Instantiate(Resources.Load("Prefabs/System/Dialog"));
	            DialogManager.GetInstance().SetOnCloseCompleteDelegate((int _ret) =>
	            {
	                state = State.GameOverWait;
	                RetireQuest();
	            });
	            DialogManager.GetInstance().SetAutoDestroy(true);
	            DialogManager.GetInstance().SetDialogInfo(1, GameString.GetString("NETWORK_ERROR_H"), GameString.GetString("EV_RAID_NETWORK_ERROR"));
	        };
	    }
	}

	Vector3 pos_AnswerWindow;
	Vector3 pos_Deck;
	
	/// <summary>
	/// Non-boss battles start the camera high on a random side looking at the origin; boss battles
	/// start close and tilted, then rotate level over 3 s after 0.5 s. Both then move to (0, 0,
	/// -10), calling OnEncountCameraMove on each update and OnEncountCameraMoved at the end.
	/// </summary>
	private void PlayEncountCamera()
	{
		float time = 1.0f, delay = 0.5f;
		
		if(EL_Singleton<QuestManager>.GetInstance().state == QuestManager.State.Battle_Boss)
		{
			time = 3.0f;
			delay = 0.5f;
			EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.position = new Vector3( 0, -1.35f, -6.4f );
			EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.rotation = Quaternion.Euler( 355,0,0);
			iTween.RotateTo( EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject, iTween.Hash( "x", 0, "time", time, "delay", delay, "easetype", iTween.EaseType.easeInQuad ) );
		}
		else
		{
			time = 1.0f;
			// Random.Range(0, 2) returns 0 or 1, so the factor is -1 or 1 and x starts at -15 or
			// 15.
			EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.position = new Vector3( 15 * ( UnityEngine.Random.Range( 0, 2 ) * 2 - 1 ), 15.0f, -3.0f );
			EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.LookAt( Vector3.zero );
		}
		iTween.MoveTo( EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject, iTween.Hash( "x", 0, "y", 0, "z", -10, "time", time, "delay", delay, "onupdate", "OnEncountCameraMove", "onupdatetarget", gameObject, "oncomplete", "OnEncountCameraMoved", "oncompletetarget", gameObject, "easetype", iTween.EaseType.easeInOutQuad ) );
	}

    private void PlayEncountCameraRaid()
    {
        EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.position = new Vector3(-3.7f, 1.2f, 3.3f);
        EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.localRotation = Quaternion.Euler(new Vector3(-14, 120, 0));
        EL_Singleton<GameManager>.GetInstance().BattleCamera.fieldOfView = 70;
        EL_Singleton<GameManager>.GetInstance().BattleCamera.farClipPlane = 2000;

        // The camera callback starts the first turn, as in the non-raid path.
        m_raidCamCtrl.PlayAnim(RaidCameraCtrl.CameraType.Encount, Vector3.zero, Vector3.zero, (num => OnEncountCameraMoved()));
    }

    public ArrayList GetGoodGenreQuizData()
    {
        return goodGenreQuizStack;
    }

    public void SetGoodGenreQuizData(ArrayList quizData)
    {
        goodGenreQuizStack = quizData;
    }

    
    /// <summary>
    /// Keeps a non-boss camera aimed at the origin while it moves, and lets a tap skip the
    /// encounter.
    /// </summary>
    void OnEncountCameraMove()
    {
        if(EL_Singleton<QuestManager>.GetInstance().state != QuestManager.State.Battle_Boss)
        {
            EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.LookAt( Vector3.zero );
        
        }
        if( Input.GetMouseButtonDown(0) )
            SkipEncount();
    }
    
    /// <summary>
    /// Forces the camera tweens, card appearance and enemy entry to their end states at once.
    /// </summary>
    public void SkipEncount()
    {
        iTween.Complete(EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject);
        EL_Singleton<DeckManager>.GetInstance().ApearComplete();
        EL_Singleton<EnemyManager>.GetInstance().CompleteEnemyEntry();
	}
	
	private void OnEncountCameraMoved()
	{
	    // Raid keeps the camera pose set by RaidCameraCtrl; other modes level the camera and
	    // shorten its far clip plane.
	    if (!EL_Singleton<GameManager>.GetInstance().IsDefender())
	    {
		    EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.rotation = Quaternion.Euler( Vector3.zero );
		    EL_Singleton<GameManager>.GetInstance().BattleCamera.farClipPlane = 230;
	    }
		SetupTurnStart();

		// In the first battle tutorial, rounds 1 and 2 replace the TurnStart just set with
		// Tutorial until the talk closes; talk_battle 1 tells OnCompleteGenreEntry to show the
		// genre guide in round 1.
		Consts.TUTORIAL_ID tutorialId = EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId();
		if( tutorialId == Consts.TUTORIAL_ID.BATTLE_1 )
		{
			int battleRound = EL_Singleton<QuestManager>.GetInstance().GetBattleRound();
			if( battleRound == 1 )
			{
				GenTalkObject();
				EL_Singleton<TalkManager>.GetInstance().Open("battle_1",gameObject,OnClosedTutorial,true);
				state = State.Tutorial;
				talk_battle = 1;
			}
			else if( battleRound == 2 )
			{
				GenTalkObject();
				EL_Singleton<TalkManager>.GetInstance().Open("battle_boss",gameObject,OnClosedTutorial,true);
				state = State.Tutorial;
			}
		}
	}
	void GenTalkObject(){
		GameObject TalkObj = (GameObject)Instantiate(Resources.Load("Prefabs/Talk/Talk"));
		TalkObj.transform.parent = transform ;
		TalkObj.transform.position = new Vector3(transform.position.x,transform.position.y,-410.0f);		
	}
	/// <summary>
	/// Event quests jump to the enemy's attack; in tutorial round 2 the player gets 100 collect and
	/// a finger on the first card, and battle_2_first makes OnCompleteGenreEntry lock the other
	/// panels and cards.
	/// </summary>
	void OnClosedTutorial(){
		effectTime = 0.0f;
		if (EL_Singleton<QuestManager>.GetInstance().state == QuestManager.State.Quest_Event) {
			state = QuizManager.State.Deffence;
			return;
		}
		if(EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId() == Consts.TUTORIAL_ID.BATTLE_1 && (EL_Singleton<QuestManager>.GetInstance().GetBattleRound() == 2)){
			EL_Singleton<DeckManager>.GetInstance().AddCollect(100);
			battle_2_first = 1;
			finger = (GameObject)Instantiate(Resources.Load("Prefabs/Tutorial/Finger"));
			finger.transform.parent = EL_Singleton<DeckManager>.GetInstance().cards[0].transform;	
			finger.transform.localPosition = new Vector3 (0,0,-250);
		}
		state = QuizManager.State.TurnStart;
	}
	/// <summary>
	/// Step of the first-battle tutorial guide, -1 when idle. Steps 0, 3, 6 and 8 wait for a tap;
	/// step 1 and 4 open genre talks, and the taps at 6 and 8 open quiz talks. Talk callbacks
	/// advance 2, 5, 7 and 9, and the last returns it to -1; step 5 stays until Pre sets 6 while
	/// talk_battle is 2.
	/// </summary>
	int border_state = -1;
	/// <summary>
	/// After the first genre talk it shows the second border and waits for a tap; after the second
	/// it returns to GenreSelect, points at the panel to choose and removes the border.
	/// </summary>
	void OnClosedGenreTutorial(){
		if (border_state == 2) {
			border_state = 3;
			state = State.Tutorial;
			Show_Border (2);
		}
		if (border_state == 5) {
			state = State.GenreSelect;
			OnBattle1Force ();
			Destroy (Border);
		}
	}
	/// <summary>
	/// After the first quiz talk it shows the next border; after the second it enters Quiz and ends
	/// the guide.
	/// </summary>
	void OnClosedPre(){
		if (border_state == 7) {
			Show_Border(4);
			border_state = 8;
		}
		else if(border_state == 9){
			state = State.Quiz;
			Destroy(Border);
			border_state = -1;
		}
	}
	void OnSentTutorialPregress(){
		SetupTurnStart();

	}
	int battle_2_first;
	/// <summary>
	/// Stores the given list itself, so later removals and additions also change the caller's list.
	/// </summary>
	public void SetQuizDataList( ArrayList quizDataList, bool is_resume )
	{
		quizStack = quizDataList;
		
		InitQuizDataList(quizStack, is_resume, false);
	}
	
	/// <summary>
	/// Turns "@@" into newlines. On a fresh start each quiz is marked not yet shown and, outside
	/// raid, its attribute is cleared so one is dealt later. Raid stops there; otherwise a fresh
	/// start shuffles quizStack, which is the stored pool and not always the list passed in, and
	/// only the first load rebuilds the colour deck. A resume keeps order, states and deck.
	/// </summary>
	private void InitQuizDataList(ArrayList _quizData, bool is_resume, bool is_additional_quiz)
	{
		QuizData	qdata = null;
		for( int i = 0; i < _quizData.Count; i++ )
		{
			qdata = (QuizData)_quizData[ i ];
			qdata.text = qdata.text.Replace( "@@", "\n" );
			
			if (!is_resume)
			{
			    qdata.state = QuizData.State.NotAppear;
                if( !EL_Singleton<GameManager>.GetInstance().IsDefender() )
			    {
			        qdata.attr = -1;
			    }
			}
		}

		if (EL_Singleton<GameManager>.GetInstance().IsDefender())
		{
		    return;
		}
		
		if( !is_resume )
		{
			ShuffleQuizStack();
		}
		
		if( !is_resume && !is_additional_quiz )
		{
			InitSingleColorStack();
		}
	}
	
	/// <summary>
	/// Deals a panel attribute from difficulty: below 2 draws the next one-colour card, 2 picks 3,
	/// 4 or 5 because the upper bound is exclusive, and higher gives 6. For a 12-card deck, drawing
	/// index 11 moves the index to 12, so the deck is reshuffled and the index returns to 0.
	/// </summary>
	public int GetQuizAttribute( QuizData _qdata )
	{
		if( _qdata.difficulty < 2 )
		{
			// 1色
			int ret_color = singleColorStack[ singleColorStackIndex ];
			singleColorStackIndex++;
			if( singleColorStackIndex >= singleColorStack.Length )
			{
				ShuffleSingleColorStack();
				singleColorStackIndex = 0;
			}
			return ret_color;
		}
		else if( _qdata.difficulty < 3 )
		{
			// 2色
			return UnityEngine.Random.Range( 3, 6 );
		}
		else // 3色
		{
			return 6;
		}
	}
	
	/// <summary>
	/// For each position in turn, every later quiz swaps into it with a one-in-two chance, so the
	/// last swap made for a position decides what stays there.
	/// </summary>
	public void ShuffleQuizStack()
	{
		int	n = quizStack.Count;
		QuizData	data;
		for( int lp = 0; lp < n - 1; lp++ )
		{
			for( int i = lp + 1; i < n; i++ )
			{
				if( UnityEngine.Random.Range( 0, 2 ) == 0 )
				{
					data = quizStack[ i ] as QuizData;
					quizStack[ i ] = quizStack[ lp ];
					quizStack[ lp ] = data;
				}
			}
		}
	}

	#endregion
	/// <summary>
	/// Takes time that passed outside the frame loop off the quiz clock, stopping at zero.
	/// </summary>
	public void SetBootDeltaTime(float aDeltaTime)
	{
		Debug.Log(aDeltaTime);
		time -= aDeltaTime;
		time = Mathf.Max(0f, time);
	}
	#region 更新
	/// <summary>
	/// Runs the battle machine once per frame: the current state's branch first, then raid UI and
	/// shout updates, then the first-battle tutorial guide, which can override state.
	/// </summary>
	void Update()
	{
	    // While the raid heartbeat is lost nothing advances; the disconnect dialog's close
	    // callback moves on.
	    if (EL_Singleton<GameManager>.GetInstance().IsDefender() && m_webSocket.IsHeartbeatDisconnected)
	    {
            return;
	    }
		
		if( _state != null )
		{
			_state = _state.Update();
		}

		switch (state)
		{
			case State.Encount:
				break;
			case State.Init:
		         NextQuestion();
		         break;
			case State.TurnStart:
			    if (EL_Singleton<GameManager>.GetInstance().IsDefender())
			    {
			        if (!m_initFlag)
			        {
			            // 通信待ち
						if (!m_webSocket.IsConnect()) { return; }
			            // The first raid TurnStart waits for the socket (the return above), then
			            // starts HP sync; m_initFlag keeps it from starting twice.
			            SetupRaidSync();

			            m_raidUI.SetAttackTimer(EL_Singleton<EnemyManager>.GetInstance().enemys[0].param.currentTurn);
			            m_initFlag = true;
			        }

                    // Clears answer cursors on every TurnStart frame so the next quiz starts
                    // without them.
                    ResetRaidMemberAnswers();
			    }

				// Game over is checked before victory, so a turn that ends both ways counts as
				// lost.
				if(EL_Singleton<DeckManager>.GetInstance().IsGameOver())
				{
					ChangeGameOver();
					return;
				}
				if( EL_Singleton<EnemyManager>.GetInstance().IsFinish() )
				{
					FinishBattle();
					return;
				}

                if (EL_Singleton<GameManager>.GetInstance().IsDefender())
                {
                    if (EL_Singleton<EnemyManager>.GetInstance().enemys[0].IsRaidEnemyDead())
                    {
                        state = State.RaidEnemyDie;
                        break;
                    }

                    // Shows whose turn it is to choose the genre.
                    m_raidBattleTurnList.show(m_raidGenreSelector[m_genreSelectNo].memberID);
                    if (CheckRaidQuizStart())
                    {
                        effectTime = 0f;
                        state = State.RaidCoopQuiz;
                        break;
                    }

                    if (CheckRaidQuizAttack())
                    {
                        effectTime = 0f;
                        state = State.RaidCoopAttack;
                        break;
                    }

                    CheckRaidAsyncCommand();
                }

				// Genre entry begins after the delay set by SetupTurnStart.
				_counter -= Time.deltaTime;
			     if (_counter <= 0.0f)
			     {
			         SetupGenreEntry();
			     }
			     break;
			case State.GenreEntry:
				// Moves on to GenreSelect on a frame where no genre panel button is enabled.
				bool b_W = true;
				foreach(GameObject genrePanel in m_genrePanel)
				{
					if(genrePanel.GetComponent<EX2D_Button>().ButtonEnable==true)
					{
						b_W = false;
					}
				}
				if(b_W ==true){
			    if (EL_Singleton<GameManager>.GetInstance().IsDefender())
			    {
					// Raid: queued party attacks are merged and played from the start, and the
					// party list slides in.
					m_raidQue.MergePartyAttackQue();
                    m_raidAtkTime = 0.0f;

                    m_raidUI.MovePartyList(true);

			    }
			        EL_Singleton<DeckManager>.GetInstance().SetEnableAllCardButton(true);
				state = State.GenreSelect;
				}
				break;
			case State.GenreSelect:
			    // A tap closes the tournament overlays.
			    if (EL_Singleton<GameManager>.GetInstance().IsTournament() && Input.GetMouseButtonDown( 0 ) ) {
					EL_Singleton<PvnBattleManager>.GetInstance().CloseClearWindow();
					EL_Singleton<PvnBattleManager>.GetInstance().DestroyFlactalWindow();
				}
				
				if(EL_Singleton<DeckManager>.GetInstance().IsGameOver())
				{
					// Game over is entered here only while no GameOverManager exists or it is not
					// yet initialised.
					bool waitFlag = false;
					if(GameOverManager.GetInstance() != null)
					{
						if(GameOverManager.GetInstance().isInitialized == false)
						{
							waitFlag = true;
						}
					}
					else
					{
						waitFlag = true;
					}

					if(waitFlag == true)
					{
						ChangeGameOver();
						return;
					}
				}
				// Waits while DeckManager reports IsSaverArrive.
				if(EL_Singleton<DeckManager>.GetInstance().IsSaverArrive())
					return;
				if( EL_Singleton<EnemyManager>.GetInstance().IsFinish() )
				{
					FinishBattle();
					return;
				}

			    // Raid checks in priority order: enemy death, cooperative quiz and attack, async
			    // member commands, queued party attacks and deaths, then panel changes, a genre
			    // chosen by another member, stun, and a queued enemy attack. The first that
			    // changes state ends this branch.
			    if (EL_Singleton<GameManager>.GetInstance().IsDefender())
			    {
			        if (EL_Singleton<EnemyManager>.GetInstance().enemys[0].IsRaidEnemyDead())
			        {
			            state = State.RaidEnemyDie;
			            break;
			        }

			        if (CheckRaidQuizStart())
			        {
                        m_raidUI.MovePartyList(false);
			            effectTime = 0f;
			            state = State.RaidCoopQuiz;
			            break;
			        }

			        if (CheckRaidQuizAttack())
			        {
                        m_raidUI.MovePartyList(false);
			            effectTime = 0f;
			            state = State.RaidCoopAttack;
			            break;
			        }

                    // メンバーの取りうるコマンド
			        CheckRaidAsyncCommand();

                    // 攻撃
			        RaidBattlePartyAttack();

                    // ダウン
			        RaidBattlePartyDie();

			        // パネルチェンジ
			        if( m_raidPanelChange.Count > 0 )
			        {
			            state = State.RaidPanelChange;
			            break;
			        }

                    // Another member's pick is applied as if pressed here; DecideGenre sends it on
                    // to the room only when this player is the selector.
                    int raidGenreNo = pollingGenreSelect();
			        if (raidGenreNo != -1)
			        {
			            DecideGenre(raidGenreNo);
			            m_raidGenreNo = -1;
			            break;
			        }
			        
			        // A stunned enemy holds back its attack, so the queued command waits.
			        if (EL_Singleton<EnemyManager>.GetInstance().enemys[0].IsRaidEnemyStun())
			        {
			            break;
			        }

			        if(m_raidQue.HasEnemyAttackCommand())
			        {
			            m_raidUI.MovePartyList(false);
			           effectTime = 0f;
			           state = State.RaidDefenceCamera;
			           break;
			        }
			    }

                // Tap handling runs in every mode.
                EnemyTapCheck();
			    PartyMemberTapCheck();
			    break;
			case State.GenreMove:
			    // GenreMove waits for OnGenreMoved2 to set Init.
			    if (EL_Singleton<GameManager>.GetInstance().IsDefender())
			    {
			        m_raidBattleTurnList.close();
			    }
			        break;
			case State.Pre:
				if( EL_Singleton<EnemyManager>.GetInstance().IsFinish() )
				{
					FinishBattle();
					return;
				}
				// Counts down the 1.5 s set by NextQuestion.
				pretime -= Time.deltaTime;
				
				if( pretime < 0 )
				{
					Utils.DeactivateChildren(num.gameObject, false );
					
					// Reveals the question at 0.05 s per character through OnUpdate; a
					// 40-character question takes 2 s.
					iTween.ValueTo( this.gameObject, iTween.Hash( "from", 0, "to", QuestionText.Length, "time", QuestionText.Length * 0.05f, "easetype", iTween.EaseType.linear, "onupdate", "OnUpdate" ) );
					state = State.Quiz;

					if( EL_Singleton<GameManager>.GetInstance().IsTournament() ) {
						EL_Singleton<PvnBattleManager>.GetInstance().SetState( PvnBattleManager.State.Quiz1 );
					}
                    
			        if (EL_Singleton<GameManager>.GetInstance().IsDefender())
			        {
			            // Raid: the turn's local damage starts empty for this quiz.
			            m_raidQue.MergePartyAttackQue();
			            m_raidAtkTime = 0.0f;
			            m_localTurnDamage.Clear();
			        }

					EL_Singleton<DeckManager>.GetInstance().InitAttack(1f);

			        m_question.OnEntry();
					
			
					if( talk_battle == 2 ){
						border_state = 6;
						talk_battle = -1;
						Show_Border(3);
					}
		         }
				break;
			case State.Quiz:
             // Lowers the clock; at zero timeControl settles the quiz as incorrect.
             timeControl(); // 制限時間-1;

                ShowRaidMemberAnswers();

             if( EL_Singleton<EnemyManager>.GetInstance().IsFinish() )
             {
                 FinishBattle();
                 return;
             }

                if (EL_Singleton<GameManager>.GetInstance().IsDefender())
                {
                    if (EL_Singleton<EnemyManager>.GetInstance().enemys[0].IsRaidEnemyDead())
                    {
                        state = State.RaidEnemyDie;
                        break;
                    }
                    
                    RaidBattlePartyAttack();
                    raidQuizTime -= Time.deltaTime;
                }

                // Once the question is settled: raid sends this player's answer and, only if
                // correct, its damage, stores it under its own ID, passes the genre choice to the
                // next member and waits for the others; other modes react at once.
                if ((m_question != null) && (m_question.GetCorrectState() != Quiz.CorrectState.Unsettled))
                {
                    if (EL_Singleton<GameManager>.GetInstance().IsDefender())
                    {
                        // Raid quizzes are handled as four-answer quizzes here.
                        int answerNo = ((Quiz.Answers4)m_question).GetSelectNo();
                        RaidAnswerData atkData = new RaidAnswerData();
                        atkData.answerNo = answerNo;
                        if (m_question.GetCorrectState() == Quiz.CorrectState.Correct)
                        {
                            atkData.atkData.damageList = RaidGetAttackDamages();
                            Debug.Log("###### CORRECT : " + atkData.atkData.damageList.Count);
                        }

                        m_webSocket.SendMemberAnswer(atkData.answerNo, atkData.atkData.damageList);
                        m_raidAnswerList[m_webSocket.GetMyID().ToString()] = atkData;

                        NextGenreSelecter();
                        ShowRaidSelectedAnswer(answerNo);
                        state = State.RaidWaitMemberAnswer;
                    }
                    else
                    {
                        OnAnswerReaction(m_question.GetCorrectState() == Quiz.CorrectState.Correct);
                    }
		        }
				break;
			case State.Correct:
				// Waits until AnswerCollect stamps effectTime, then 1.5 s more for the result
				// effect before answer skills.
				isAnswered = true;
				if( effectTime == 0 )
					break;
					
				if( Time.time - effectTime > 1.5f )
				{
		            state = State.AnswerSkill;
		            EL_Singleton<DeckManager>.GetInstance().HideMove( DeckManager.DeckHideType.Collect_QuestionOut );
		            EL_Singleton<DeckManager>.GetInstance().AddCollect( 1 );
					isCorrect = true;
					effectTime = 0;

                    if (EL_Singleton<GameManager>.GetInstance().IsTournament()) {
                        EL_Singleton<PvnBattleManager>.GetInstance().MoveAllAway();
					}
				}
				break;
		   	case State.Incorrect:
				// Same wait for the incorrect effect stamped by AnswerIncorrect.
				isAnswered = true;
				if( effectTime == 0 )
					break;
					
				if( Time.time - effectTime > 1.5f )
				{
					effectTime = 0;
					isCorrect = false;
		            state = State.AnswerSkill;
		            EL_Singleton<DeckManager>.GetInstance().HideMove( isTimeOver ? DeckManager.DeckHideType.TimeOver_QuestionOut : DeckManager.DeckHideType.Incollect_QuestionOut );
					
					if( EL_Singleton<GameManager>.GetInstance().IsTournament() ) {
						EL_Singleton<PvnBattleManager>.GetInstance().MoveAllAway();
					}
				}
				break;
			case State.AnswerSkill:
		       // The Out animation plays while effectTime is still 0 on entry.
		       if (effectTime == 0)
		       {
                   Panel.animation.Play("Out");
		       }

				if( EL_Singleton<GameManager>.GetInstance().IsTournament() ) {
					EL_Singleton<PvnBattleManager>.GetInstance().SetState( PvnBattleManager.State.Attack1 );
				}

		         // A correct answer goes to CameraIn when the deck or an enemy attacks; otherwise,
		         // as after a wrong answer with no attacking enemy, it waits 0.5 s, lets the
		         // enemies act directly and moves to regeneration.
		         if( isCorrect )
		         {
					if( timeState == TimeState.Excellent )
					{
						EL_Singleton<GameManager>.GetInstance().battleUI.GetComponent<BattleUI>().PlayAnswerSkill(false);
					}
		
		            if( EL_Singleton<DeckManager>.GetInstance().IsAttacker() || EL_Singleton<EnemyManager>.GetInstance().IsAttacker() )
		            {
		                state = State.CameraIn;
		            }
		            else
		            {
		                if( effectTime >= 0.5f )
		                {
		                    Panel.gameObject.SetActive( false );
		                    EL_Singleton<EnemyManager>.GetInstance().EnemyAttack();
		                    SetupRegenerationState();
		                }
		                else
		                {
		                    effectTime += Time.deltaTime;
		                }
		            }
		         }
		         else
		         {
					
		         	EL_Singleton<DeckManager>.GetInstance().SetAllIdle();
		            if( EL_Singleton<EnemyManager>.GetInstance().IsAttacker() )
		            {
		                state = State.CameraIn;
		            }
		            else
		            {
		                if( effectTime >= 0.5f )
		                {
		                    Panel.gameObject.SetActive( false );
		                    EL_Singleton<EnemyManager>.GetInstance().EnemyAttack();
		                
		                    SetupRegenerationState();
		                }
		                else
		                {
		                    effectTime += Time.deltaTime;
		                }
		            }
		         }
			   break;
			   case State.CameraIn:
					// First CameraIn frame: a correct answer computes card damage and summons;
					// raid plays its attack camera and replays every queued party attack at once,
					// while other modes tween the camera. After 0.7 s the branch goes to Attack or
					// Deffence.
					if( effectTime == 0 )
					{
						if( isCorrect )
						{
							EL_Singleton<DeckManager>.GetInstance().CalculateContructDamages();
						    EL_Singleton<DeckManager>.GetInstance().Summon();
						}

                        if (EL_Singleton<GameManager>.GetInstance().IsDefender())
                        {
                            m_raidCamCtrl.PlayAnim(RaidCameraCtrl.CameraType.Attack, Vector3.zero, Vector3.zero, null);

                            // パーティメンバーのコマンドを実行
                            RaidBattleQueue.CommandData[] list = m_raidQue.GetPartyAttackList();
                            for (int i = 0; i < list.Length; i++)
                            {
                                RaidBattleQueue.CommandDataAttack data = (RaidBattleQueue.CommandDataAttack)list[i];
                                if (data != null)
                                {
                                    RequestMemberAttack(data);
                                }
                            }
                            m_raidQue.ClearPartyAttackQue();
                        }
                        else
                        {
							iTween.MoveTo( EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject, iTween.Hash( "y", 4, "z", -11, "time", 0.7f, "easetype", iTween.EaseType.easeInOutQuart ) );
							
							iTween.RotateTo( EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject, iTween.Hash( "x", 23, "time", 0.7f, "easetype", iTween.EaseType.easeInOutQuart ) );
                        }
					}
					
					effectTime += Time.deltaTime;
					if( effectTime > 0.7f )
					{
						effectTime = 0;
						if( isCorrect )
						{
							state = State.Attack;
						}
						else
						{
							state = State.Deffence;
						}
					}
			   break;
			   case State.Attack:
					// Waits for the deck's attacks to finish.
					if(EL_Singleton<DeckManager>.GetInstance().IsAttackFinished() == true){
						state = State.EnemyDamage;
					}

					break;
			   case State.EnemyDamage:
			   	// b stays true only when damage display is done, any dropped treasure is idle, no
			   	// counter is pending or running, and the enemy is not entering angry mode this
			   	// frame.
			   	bool b = EL_Singleton<EnemyManager>.GetInstance().IsFinishEnemyDamage();
			   	if(b){

					if(EL_Singleton<EnemyManager>.GetInstance().isDropped && EL_Singleton<EnemyManager>.GetInstance().treasureState != EnemyManager.TreasureState.ApperedIdle)
					{
						b = false;
					}
					if(EL_Singleton<EnemyManager>.GetInstance().HasCounter() && !EL_Singleton<EnemyManager>.GetInstance().IsCountering())
					{

						EL_Singleton<EnemyManager>.GetInstance().DoCounter();
						b = false;

					}else if(EL_Singleton<EnemyManager>.GetInstance().IsCountering() == true)
					{
						b = false;
					}

                    if (EL_Singleton<EnemyManager>.GetInstance().CheckAngryModeTiming())
                    {
                        b = false;
                        if (EL_Singleton<GameManager>.GetInstance().IsDefender())
                        {
                            m_raidUI.SetAngryMode(true);
                            EL_Singleton<EnemyManager>.GetInstance().enemys[0].RaidEnemyCtrl.AddAngryEffect();
                        }
                    }
			   	}
			   	
			   	// An event boss left at 1 HP starts a tutorial talk instead of defence.
			   	if(b)
			   	{
					effectTime = 0;
                    state = State.Deffence;

					if(EL_Singleton<QuestManager>.GetInstance().state == QuestManager.State.Quest_Event && EL_Singleton<EnemyManager>.GetInstance().GetEventEnemyHp() == 1) {
						state = State.Tutorial;
						GenTalkObject();
						EL_Singleton<TalkManager>.GetInstance().Open("event_boss_surprise",gameObject,OnClosedTutorial,true);
					}
			   	}
				// Combine_Cat is called on every frame of this state.
				EL_Singleton<QuestManager>.GetInstance().Combine_Cat();
				break;
        case State.Deffence:
			// First Deffence frame: enemies attack unless the player has lost; raid consumes the
			// queued enemy attack and restarts the attack timer.
			if(effectTime == 0 && !EL_Singleton<DeckManager>.GetInstance().IsGameOver()){
				EL_Singleton<EnemyManager>.GetInstance().EnemyAttack();
				
                if (EL_Singleton<GameManager>.GetInstance().IsDefender())
                {
                    m_raidQue.DequeEnemyAttackData();
                    m_enemyAttackPause = false;
                }
			}
			
			effectTime += Time.deltaTime;
			// Defence ends after at least 0.2 s, once enemies are idle or disabled and not
			// attacking and all cards are idle.
			bool b_d = true;

			if(effectTime<0.2f){
				b_d = false;
			}

			if(EL_Singleton<EnemyManager>.GetInstance().IsAttacking()==true){
				b_d = false;
			}

			if(EL_Singleton<EnemyManager>.GetInstance().IsIdleOrDisableAll() == false){
				b_d = false;
			}

			if(EL_Singleton<DeckManager>.GetInstance().IsAllIdle()==false){
				b_d = false;
			}	

		   if(b_d) {
                if (EL_Singleton<GameManager>.GetInstance().IsDefender())
                {
                    RaidBattlePartyDie();
                }

                SetupRegenerationState();
             }
             break;
            case State.Win:
             // Win ends after the 2 s from FinishBattle or on a tap, clears buffs, changes scene
             // once and parks in Wait.
             effectTime -= Time.deltaTime;
             if( effectTime < 0 || Input.GetMouseButtonDown( 0 ) )
             {
                if(QuestManager.GetInstance().state == QuestManager.State.Battle_Boss && DeckManager.GetInstance() != null)
                {
                    DeckManager.GetInstance().DestroyBuffAll();
                }
                if(EnemyManager.GetInstance() != null)
                {
                    EnemyManager.GetInstance().DestroyBuffAll();
                    PlayersStatus.GetInstance().ClearEnemyBuffData();
                }

                GameManager.GetInstance().ChangeScene(GameManager.SceneState.QUEST);
                state = State.Wait;
             }
             break;
            case State.Wait:
                break;
            case State.SpecialSkill:
                if(finger != null)
                    Destroy(finger);

                break;
            case State.SpecialSkillDialog:
                // A special-skill dialog opened during a quiz keeps the clock running; if time
                // runs out, timeControl has already settled the quiz and the dialog is removed.
                if (state_backup == State.Quiz)
                {
                    timeControl(); // 制限時間-1;

                    if (time <= 0)
                    {
                        DialogManager.GetInstance().Destroy();
                        break;
                    }

                    if (EL_Singleton<GameManager>.GetInstance().IsDefender())
                    {
                        RaidBattlePartyAttack();
                    }
                }
                else if (state_backup == State.GenreSelect)
                {
                    // During genre selection the raid keeps processing; a queued enemy attack
                    // force-closes the dialog and starts defence.
                    if (EL_Singleton<GameManager>.GetInstance().IsDefender())
                    {
                        CheckRaidAsyncCommand();
                        RaidBattlePartyAttack();
                        RaidBattlePartyDie();

                        if (EL_Singleton<EnemyManager>.GetInstance().enemys[0].IsRaidEnemyStun())
                        {
                            break;
                        }

                        if (m_raidQue.HasEnemyAttackCommand())
                        {
                            effectTime = 0f;
                            state = State.RaidDefenceCamera;

                            if (DialogManager.GetInstance().GetDialog())
                            {
                                DialogManager.GetInstance().GetDialog().ForceClose();
                            }

                            break;
                        }
                    }
                }
                break;
            case State.Menu:
                if (state_backup == State.Quiz)
                {
                    timeControl(); // 制限時間-1;


                    if (EL_Singleton<GameManager>.GetInstance().IsDefender())
                    {
                        RaidBattlePartyAttack();
                    }
                }
                else if (state_backup == State.GenreSelect)
                {
                    if (EL_Singleton<GameManager>.GetInstance().IsDefender())
                    {
                        CheckRaidAsyncCommand();
                        RaidBattlePartyAttack();
                        RaidBattlePartyDie();

                        if (EL_Singleton<EnemyManager>.GetInstance().enemys[0].IsRaidEnemyStun())
                        {
                            break;
                        }

                        if (m_raidQue.HasEnemyAttackCommand())
                        {
                            effectTime = 0f;
                            state = State.RaidDefenceCamera;

                            if (DialogManager.GetInstance().GetDialog())
                            {
                                DialogManager.GetInstance().GetDialog().ForceClose();
                            }

                            break;
                        }
                    }
                }

                // The retire menu returns 1 to retire and 0 to go back; other values keep the menu
                // open.
                int retVal = retireMenu.GetComponent<RetireMenu>().CheckResult();
                if(retVal == 1)
                {
                    state = State.GameOverWait;
                    RetireQuest();
                }
                else if(retVal == 0)
                {
                    state = state_backup;
                    
                    Destroy(retireMenu);
                    retireMenu = null;
                }
                break;
            case State.EnemyInfoDialog:
                if (state_backup == State.GenreSelect)
                {
                    if (EL_Singleton<GameManager>.GetInstance().IsDefender())
                    {
                        CheckRaidAsyncCommand();
                        RaidBattlePartyAttack();
                        RaidBattlePartyDie();

                        if (EL_Singleton<EnemyManager>.GetInstance().enemys[0].IsRaidEnemyStun())
                        {
                            break;
                        }

                        if (m_raidQue.HasEnemyAttackCommand())
                        {
                            effectTime = 0f;
                            state = State.RaidDefenceCamera;

                            if (DialogManager.GetInstance().GetDialog())
                            {
                                DialogManager.GetInstance().GetDialog().ForceClose();
                            }

                            break;
                        }
                    }
                }
                break;
            case State.Shuffle:
                break;
            case State.GameOverWait:
                break;
            case State.Resurrection:
                // Counts down the 1 s set by SetResurrectionAll, then restores the BGM for the
                // mode and starts a new turn.
                effectTime -= Time.deltaTime;
                if(effectTime < 0)
                {
					if(EL_Singleton<PvnBattleManager>.GetInstance())
					{
						SoundManager.GetInstance().Play( SoundManager.BGM.PvNBattle );
					}
                    else if(EL_Singleton<GameManager>.GetInstance().IsDefender())
                    {
                        SoundManager.GetInstance().Play( (SoundManager.BGM)EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData().bgmId );
                    }
                    else if(QuestManager.GetInstance().state == QuestManager.State.Battle_Boss)
                    {
                        SoundManager.GetInstance().Play( SoundManager.BGM.BossM );
                    }
                    else
                    {
                        SoundManager.GetInstance().Play( SoundManager.BGM.Battle );
                    }
                    SoundManager.GetInstance().SetBGMVolume( 1.0f );
                    SetupTurnStart();
                }


				break;

            case State.EnemyTreasure:
                // Gives the treasure box 2.6 s before FinishBattle runs again.
                effectTime -= Time.deltaTime;
                if (effectTime < 0)
                {
                    FinishBattle();
                }
                break;
            case State.PoisonWait:
                break;

            case State.Poison:

                // After 1 s of poison damage, raid sends the turn's damage and counts down buffs
                // tied to enemy attacks, then the turn ends.
                if (effectTime > 1.0f)
                {
                    // メンバーにダメージを送信
                    if (EL_Singleton<GameManager>.GetInstance().IsDefender() && m_localTurnDamage.Count > 0)
                    {
                        m_webSocket.SendAttackDamage(m_localTurnDamage);
                        m_localTurnDamage.Clear();
                    }

                    if (EL_Singleton<GameManager>.GetInstance().IsDefender())
                    {
                        EL_Singleton<DeckManager>.GetInstance().RaidBuffCountEnemyAttacked();
                    }
                    state = State.TurnEnd;

                }
                effectTime += Time.deltaTime;
                break;
            case State.Regeneration:
                // After 1 s of regeneration the poison step follows.
                if (effectTime > 1.0f)
                {
                    SetupPoisonState();
                }
                effectTime += Time.deltaTime;
                break;

            case State.TurnEnd:
                // Waits while treasure dropped by a dead or disabled enemy has not reached its
                // idle state, then checks game over, saver, victory and raid enemy death in that
                // order before starting the next turn.
                bool isFinishItemDrop = true;
                if (EL_Singleton<EnemyManager>.GetInstance().treasureDroppedEnemyIndex != -1)
                {
                    Enemy ss = EL_Singleton<EnemyManager>.GetInstance().enemys[EL_Singleton<EnemyManager>.GetInstance().treasureDroppedEnemyIndex];
                    if (ss.GetState() == Enemy.State.Dead || ss.GetState() == Enemy.State.Disable)
                    {
                        if (EL_Singleton<EnemyManager>.GetInstance().treasureState != EnemyManager.TreasureState.ApperedIdle)
                        {
                            isFinishItemDrop = false;
                        }
                    }
                }
                
                if (isFinishItemDrop)
                {
                    if(EL_Singleton<DeckManager>.GetInstance().IsGameOver())
                    {
                        ChangeGameOver();
                        return;
                    }
                    if(EL_Singleton<DeckManager>.GetInstance().IsSaverArrive())
                        return;

                    if(EL_Singleton<EnemyManager>.GetInstance().IsFinish())
                    {
                        FinishBattle();
                        return;
                    }
                    if(EL_Singleton<GameManager>.GetInstance().IsDefender())
                    {
                        if (EL_Singleton<EnemyManager>.GetInstance().enemys[0].IsRaidEnemyDead())
                        {
                            state = State.RaidEnemyDie;
                            break;
                        }

                        // Kept for DefenceLastHP.
                        m_defTurnHP = EL_Singleton<EnemyManager>.GetInstance().enemys[0].GetHP();
                    }

                    EL_Singleton<DeckManager>.GetInstance().CompleteAllITween();
                    SetupTurnStart();
                }
                break;

            case State.RaidAttackSend:
                // Sends the turn's local damage; RaidAttackSendWait then decides between defence
                // and turn end.
                m_webSocket.SendAttackDamage(m_localTurnDamage);
                state = State.RaidAttackSendWait;
                break;
            case State.RaidAttackSendWait:
                // A stunned enemy cannot attack, so the turn just ends.
                if (EL_Singleton<GameManager>.GetInstance().IsDefender() && EL_Singleton<EnemyManager>.GetInstance().enemys[0].IsRaidEnemyStun())
                {
                    state = State.TurnEnd;
                    break;
                }

                if (m_raidQue.HasEnemyAttackCommand())
                {
                    effectTime = 0f;
                    state = State.RaidDefenceCamera;
                }
                else
                {
                   state = State.TurnEnd;
                }

                break;

            case State.RaidCoopQuiz:
                {
                    // The sync member list starts with this player, then every party member; three
                    // quiz rounds run in the OnRaidQuiz coroutine.
                    List<RaidBattleParty.MemberInfo> list = m_partyManager.GetMemberList();
                    m_raidQuizInfo.syncData.isStart = true;
                    m_raidQuizInfo.syncData.isAnswered = false;
                    m_raidQuizInfo.syncData.answerNum = 0;
                    m_raidQuizInfo.syncData.memberList.Clear();
                    m_raidQuizInfo.syncData.memberList.Add(m_webSocket.GetMyID());
                    foreach (RaidBattleParty.MemberInfo info in list)
                    {
                        m_raidQuizInfo.syncData.memberList.Add(info.memberID);
                    }

                    m_raidQuizInfo.isAnswer = true;
                    m_raidQuizInfo.count = 3;
                    StartCoroutine("OnRaidQuiz", true);
                    state = State.RaidCoopQuizWait;
                }
                break;
            case State.RaidCoopQuizWait:
                // isAnswer turns false when OnRaidQuiz finishes its last round.
                if (!m_raidQuizInfo.isAnswer)
                {
                    state = State.TurnEnd;
                }
                break;
            case State.RaidCoopAttack:
                state = State.RaidCoopAttackWait;
                break;
            case State.RaidCoopAttackWait:
                // Closes the cooperative quiz: a new sync id for the next one, gauge back to zero
                // and both member lists cleared.
                m_raidQuizInfo.syncData.id++;
                m_raidQuizInfo.syncData.isStart = false;
                m_raidQuizInfo.gauge = 0;
                m_raidQuizInfo.m_joinList = null;
                m_raidQuizInfo.m_readyList.Clear();
                state = State.TurnEnd;
                break;

            case State.RaidDefenceCamera:
                // A camera already in the attack view counts as in place; otherwise the defence
                // animation's callback sets the flag. Deck, answer window and genre panels move
                // away meanwhile.
                if (EL_Singleton<GameManager>.GetInstance().IsDefender())
                {
                    m_isRaidDefCameraMoved = false;
                    if (m_raidCamCtrl.GetCurType() != RaidCameraCtrl.CameraType.Attack)
                    {
                        m_raidCamCtrl.PlayAnim(RaidCameraCtrl.CameraType.Deffence, Vector3.zero, Vector3.zero, (num) => { m_isRaidDefCameraMoved = true; });
                    }
                    else
                    {
                        m_isRaidDefCameraMoved = true;
                    }
                    EL_Singleton<DeckManager>.GetInstance().HideMove(DeckManager.DeckHideType.TimeOver_QuestionOut);
                    iTween.MoveTo(AnswerWindow, iTween.Hash("y", -450.0f, "time", 0.4f, "isLocal", true, "easetype", iTween.EaseType.easeInOutQuart));
                    DisappearGenrePanel();
                    state = State.RaidDefenceCameraWait;
                }
				break;
			case State.RaidDefenceCameraWait:
				if (m_isRaidDefCameraMoved)
				{
					state = State.Deffence;
				}
				break;
			case State.RaidEnemyDie:
			    // Stops the enemy timer and starts the death camera and animation; each callback
			    // sets its own flag.
			    m_enemyAttackPause = true;
			    m_isRaidDieAnimEnd = false;
                m_isRaidDieCamEnd = false;

                m_raidBattleTurnList.close();
				EL_Singleton<DeckManager>.GetInstance().HideMove(DeckManager.DeckHideType.TimeOver_QuestionOut);
                iTween.MoveTo(AnswerWindow, iTween.Hash("y", -450.0f, "time", 0.4f, "isLocal", true, "easetype", iTween.EaseType.easeInOutQuart));
				DisappearGenrePanel();
				
			    m_raidUI.SetActiveEnemyUI(false);
			    m_raidCamCtrl.PlayAnim(RaidCameraCtrl.CameraType.EnemyDie, Vector3.zero, Vector3.zero, (_num) => m_isRaidDieCamEnd = true);
			    EL_Singleton<EnemyManager>.GetInstance().enemys[0].RequestRaidEnemyDie(() => m_isRaidDieAnimEnd = true);
			    state = State.RaidEnemyDieWait;
			    break;
			case State.RaidEnemyDieWait:
			    if (m_isRaidDieAnimEnd && m_isRaidDieCamEnd)
			    {
			        // Both must finish before this player reports the end of the battle.
			        m_webSocket.SendBattleFinish();
			        state = State.RaidFinishWait;
			    }
			    break;
			case State.RaidFinishWait:
			    // Async commands keep running so logouts can change the leader. The leader, the
			    // earliest login among this player and the party, waits for all others to report
			    // and then closes the room; others wait until their report is sent and then for
			    // the room-closed message.
			    CheckRaidAsyncCommand();

			    // リーダーが終わりのコマンドを送る
			    if (m_webSocket.GetMyID() == GetLeaderID())
			    {
			        m_raidUI.ShowWaitMember(true);
			        if (IsFinishSyncEnd())
			        {
			            m_raidUI.ShowWaitMember(false);
			            state = State.RaidCloseRoom;
			        }
			    }
			        // リーダーの準備が終わるまで待つ
			    else if (m_webSocket.IsSendRaidFinishComplete())
			    {
			        state = State.RaidWaitCloseRoom;
			    }
			    break;
			case State.RaidFinish:
			    break;
			case State.RaidWaitCloseRoom:
			    CheckRaidAsyncCommand();
			    m_raidUI.ShowWaitMember(true);
			    // If the leader logged out and this player became leader, it goes back to doing
			    // the leader's work.
			    if (m_webSocket.GetMyID() == GetLeaderID())
			    {
			        state = State.RaidFinishWait;
			    }
			    else if (m_isRaidRoomClose)
			    {
			        m_raidUI.ShowWaitMember(false);
			        FinishRaidBattle();
			        state = State.Win;
			    }
			    break;
            case State.RaidCloseRoom:
                // The state changes before the request so the request is made once;
                // OnRoomCloseComplete moves to Win.
                state = State.RaidFinish;
                NetworkRequestManager.GetInstance().RequestRaidCloseRoom(OnRoomCloseComplete);
			    break;

            case State.RaidWaitMemberAnswer:
                raidQuizTime -= Time.deltaTime;
			    ShowRaidMemberAnswers();
			    // 1 means every entry in m_raidAnswerList, this player's included, has an answer.
			    int reaction = pollingMemberAnswer();
			    if (reaction == 1)
			    {
                    var keyList = new List<string>();
                    foreach (string memberKey in m_raidAnswerList.Keys)
                    {
                        keyList.Add(memberKey);
                    }

                    // Each member's answer becomes a queued party attack, counted as correct when
                    // it carries damage; the entry is then reset to -1 with an empty damage list
                    // for the next quiz.
                    foreach (string memberKey in keyList)
                    {
                        RaidBattleQueue.CommandDataAttack atkData = new RaidBattleQueue.CommandDataAttack();
                        atkData.memberID = long.Parse(memberKey);
                        atkData.damage = new List<RaidDamageInfo>();
                        atkData.damage.AddRange(m_raidAnswerList[memberKey].atkData.damageList);
                        atkData.type = RaidBattleQueue.Command.Attack;
                        atkData.isCollect = (m_raidAnswerList[memberKey].atkData.damageList.Count > 0) ? true : false;
                        Debug.Log("#### EnquePartyAttack damageList.Count : " + m_raidAnswerList[memberKey].atkData.damageList.Count);
                        m_raidQue.EnquePartyAttack(atkData);
                        m_raidAnswerList[memberKey].answerNo = -1;
                        m_raidAnswerList[memberKey].atkData.damageList.Clear();
                    }
                    // The local answer's reaction runs only after all members have answered.
                    OnAnswerReaction(m_question.GetCorrectState() == Quiz.CorrectState.Correct);
			    }
			    break;

			case State.RaidPanelChange:
			    // Plays the oldest request; its completion callback sets m_isRaidPanelChangeEnd.
			    m_isRaidPanelChangeEnd = false;
			    PlayRaidPanelChangeAnim();
			    state = State.RaidPanelChangeWait;
			    break;
            case State.RaidPanelChangeWait:
			    if (m_isRaidPanelChangeEnd)
			    {
			        m_isRaidPanelChangeEnd = false;
			        // The played request is removed only now, so the coroutine can read it at
			        // index 0 throughout.
			        m_raidPanelChange.RemoveAt(0);
			        state = State.GenreSelect;
			    }
			    break;
		}

	    if (EL_Singleton<GameManager>.GetInstance().IsDefender())
	    {
            // Raid UI follows the enemy on every frame whatever the state; at most one shout is
            // drawn per frame.
            if (m_raidUI != null)
            {
                m_raidUI.SetEnemyHPGauge((float)EL_Singleton<EnemyManager>.GetInstance().enemys[0].GetHP() / (float)EL_Singleton<EnemyManager>.GetInstance().enemys[0].GetMaxHP());
                m_raidUI.UpdateEnemyUIPos(EL_Singleton<EnemyManager>.GetInstance().enemys[0].RaidEnemyCtrl.transform.position);
                m_raidUI.SetEnemyStunGauge(EL_Singleton<EnemyManager>.GetInstance().enemys[0].GetStunRatio());
            }

            // 表情の表示
            RaidBattleQueue.CommandDataShout shoutData = (RaidBattleQueue.CommandDataShout)m_raidQue.DequeShoutData();
            if (shoutData != null)
            {
                BootEmotion(shoutData);
            }
	    }

		// First-battle tutorial guide steps: waiting steps force Tutorial each frame, and a tap or
		// the next step opens the following talk; see border_state.
		if( border_state == 0 ){
			state = State.Tutorial;
			if(Input.GetMouseButtonDown( 0 )){
				border_state = 1;
				
			}
			
		}
		else if(border_state == 1){
			border_state = 2;
			GenTalkObject();
			EL_Singleton<TalkManager>.GetInstance().Open("battle_1_1",gameObject,OnClosedGenreTutorial,true);
		}else if(border_state == 3 ){
			if( Input.GetMouseButtonDown( 0 )){
				border_state = 4;
			}
		}else if(border_state == 4){
			state = State.Tutorial;
			border_state = 5;
			GenTalkObject();
			EL_Singleton<TalkManager>.GetInstance().Open("battle_1_1_2",gameObject,OnClosedGenreTutorial,true);
		}
		else if(border_state == 6){
			state = State.Tutorial;
			if(Input.GetMouseButtonDown( 0 )){
				border_state  = 7;
				GenTalkObject();
				EL_Singleton<TalkManager>.GetInstance().Open("battle_1_2",gameObject,OnClosedPre,true);
				state = State.Tutorial;
			}
		}else if(border_state == 8){
			state = State.Tutorial;	
			if( Input.GetMouseButtonDown( 0 )){
			   border_state = 9;
			   GenTalkObject();
			   EL_Singleton<TalkManager>.GetInstance().Open("battle_1_2_2",gameObject,OnClosedPre,true);
			   state = State.Tutorial;
			}
		}
	}
	#endregion
	#region パブリックメソッド
	/// <summary>
	/// Adds a correct or wrong entry for the current quiz to quizLog, which is sent with
	/// additional-quiz and result requests.
	/// </summary>
	public void UpdateQuizLog( bool is_correct )
	{
		if( currentQuiz != null )
		{
			QuizLogData	qlog = new QuizLogData( AbstractNetworkAction.userId, currentQuiz.id, currentQuiz.type, (int)currentQuiz.genre, is_correct ? 1 : 0 );
			EL_Singleton<PlayersStatus>.GetInstance().quizLog.Add( qlog );
		}
	}
	
	/// <summary>
	/// Adds one PvN answer entry with its answer time.
	/// </summary>
	public void UpdatePvnLog( bool is_correct, float time )
	{
		EL_Singleton<PlayersStatus>.GetInstance().AddUserPvnLog( 1, is_correct ? 1 : 0, time );
	}
	#endregion

	/// <summary>
	/// Enters game over: event quests return to the quest scene, and tutorial battles resurrect the
	/// party after a talk. Otherwise the game-over screen is created and its result decides: CLOSE
	/// reports the loss by mode, CONTINUE tells the room and restarts the enemy timer, RAID_TIMEUP
	/// closes the socket.
	/// </summary>
	private void ChangeGameOver()
	{
        if (EL_Singleton<GameManager>.GetInstance().IsDefender())
        {
            m_enemyAttackPause = true;
        }

		if(QuestManager.GetInstance().state == QuestManager.State.Quest_Event) {
			GameManager.GetInstance().ChangeScene(GameManager.SceneState.QUEST);
		    GameManager.GetInstance().RecoverLeaderSmallTexture();
			state = State.Wait;
		    return;
		}
		else if(Consts.TUTORIAL_ID.BATTLE_1 <= EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId() && EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId() < Consts.TUTORIAL_ID.CARD_OPEN){
			state = State.Tutorial;
			GenTalkObject();
			EL_Singleton<TalkManager>.GetInstance().Open("quest",gameObject,SetResurrectionAll,true);
			return;
		}
		
		state = State.GameOver;
		
		GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/GameOver"));	
		obj.transform.parent = transform.parent;
		obj.transform.localPosition = Vector3.zero;

	    GameOverManager.GetInstance().Init(_result =>
	    {
	        if (_result == GameOverManager.RESULT.CLOSE)
	        {
	            if (EL_Singleton<GameManager>.GetInstance().IsDefender())
	            {
	                NetworkRequestManager.GetInstance().requestBattleLogSendResult(false, PlayersStatus.GetInstance().quizLog, string.Empty, string.Empty, 0, new ArrayList(), OnCompleteGameOverBattleSend);
	            }
	            else if(EL_Singleton<GameManager>.GetInstance().GetQuestMode() == GameManager.QUEST_MODE.PVN)
	            {
	                QuestManager.GetInstance().RequestLoseResult(QuestManager.LoseType.GameOver);
	            }
	            else
	            {
	                // Calling with result 0 takes the handler's success path.
	                OnCompleteGameOverBattleSend(0, null, null, null, null, null, null, null);
	            }
	            state = State.GameOverWait;
	        }
	        else if (_result == GameOverManager.RESULT.CONTINUE)
	        {
                if (EL_Singleton<GameManager>.GetInstance().IsDefender())
	            {
	                m_webSocket.SendContinue(true);
	                m_enemyAttackPause = false;
	            }
	        }
            else if (_result == GameOverManager.RESULT.RAID_TIMEUP)
            {
                if (EL_Singleton<GameManager>.GetInstance().IsDefender())
                {
                    m_webSocket.Close();
                }
            }
	    });
	    
		if (EL_Singleton<GameManager>.GetInstance().IsDefender())
		{
		    // The room hears of the death while the game-over screen is shown.
		    m_webSocket.SendDied();
		}

		SoundManager.GetInstance().Play( SoundManager.JINGLE.BattleLose );
		SoundManager.GetInstance().SetBGMVolume(0);
		SoundManager.GetInstance().setJingleCallback( () => {
			SoundManager.GetInstance().SetBGMVolume(0);
		} );

	    if (EL_Singleton<GameManager>.GetInstance().IsTournament())
        {
            EL_Singleton<PvnBattleManager>.GetInstance().CloseClearWindow();
            EL_Singleton<PvnBattleManager>.GetInstance().DestroyFlactalWindow();
        }
	}

	/// <summary>
	/// Handles the loss report. A negative result in raid offers a retry, with NO going to the
	/// fatal scene; elsewhere it shows an OK error dialog. Success closes any raid socket and
	/// leaves for the guild, raid battle or area scene.
	/// </summary>
	private void OnCompleteGameOverBattleSend(int result, RewardData _qReward, RewardData _sReward, RewardData _aReward, RewardData _tReward, RewardAdData _adData, UserStatusData _user, ArrayList levelDataList)
	{
		if(result < 0 )
		{
		    if (EL_Singleton<GameManager>.GetInstance().IsDefender())
            {
                DialogManager.GetInstance().InvokeNetworkErrorDialog(
                DialogManager.Type.YESNO,
                result,
                (_ret) =>
                {
                    if (_ret == (int)DialogManager.Result.YES)
                    {
                        NetworkRequestManager.GetInstance().requestBattleLogSendResult(false, PlayersStatus.GetInstance().quizLog, string.Empty, string.Empty, 0, new ArrayList(), OnCompleteGameOverBattleSend);
                    }
                    else
                    {
                        GameManager.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                    }
                });

                DialogManager.GetInstance().GetDialog().gameObject.transform.localPosition = DialogPosition;
            }
            else
            {
                Debug.LogError("Fatal error:");
                OpenNetworkErrorDialog(result);
            }
		}
		else
		{
            // 切断
            if (EL_Singleton<GameManager>.GetInstance().IsDefender())
            {
                m_webSocket.Close();
            }
			GameManager.GetInstance().SetGotoOutGame(true);
			if( EL_Singleton<GameManager>.GetInstance().IsTournament() ) {
				GameManager.GetInstance().ChangeScene(GameManager.SceneState.GUILD_MAIN);
			}
		    else if (EL_Singleton<GameManager>.GetInstance().IsDefender())
		    {
		        GameManager.GetInstance().IsChangeResult = true;
		        GameManager.GetInstance().ChangeScene(GameManager.SceneState.RAID_BATTLE);
		        WorkManager.GetInstance().ReleaseAllWorks();
            }
		    else
		    {
		        GameManager.GetInstance().ChangeScene(GameManager.SceneState.AREA);
		    }
		}
	}
	
    void SetEnableGenrePanelButton( int index, bool is_enable )
    {
        // ジャンルの出現タイミング等の問題より、1つ1つ指定できるようにしました。開始時が遅いほうからEnable
        m_genrePanel[ index ].GetComponent<EX2D_Button>().ButtonEnable = is_enable;

    }
	
	/// <summary>
	/// Ends a won battle. A dropped treasure is opened first and this returns; EnemyTreasure calls
	/// it again after 2.6 s. Otherwise panels lock, an unanswered quiz is logged for PvN, the
	/// victory effects play and Win starts with a 2 s timer.
	/// </summary>
	private void FinishBattle()
	{
        for( int i = 0; i < m_genrePanel.Length; i++ )
        {
			SetEnableGenrePanelButton( i, false );
        }

		if( EL_Singleton<EnemyManager>.GetInstance().isDropped == true )
		{
			EL_Singleton<EnemyManager>.GetInstance().OpenTreasureBox();
			state = State.EnemyTreasure;
			effectTime = 2.6f;
			return;
		}

		Debug.Log("PVNSTATE:" + state.ToString()); 
		if(state == State.TurnStart)
		{
			Debug.Log("Resume or Normal Finished.");
		}
		// A battle ended during selection, the quiz or a special skill, or before any answer, is
		// logged as a correct PvN answer with time 0.
		if(state == State.GenreSelect || state == State.Quiz || state == State.SpecialSkill)
		{
			Debug.Log("SpecialSkill Finished.");
			UpdatePvnLog(true, 0);
		}
		else if(isAnswered == false)
		{
			Debug.Log("SpecialSkill Finished.");
			UpdatePvnLog(true, 0);
		}

		if( EL_Singleton<GameManager>.GetInstance().IsTournament() ) 
		{
			// An answer given was recorded by AnswerCollect; the one that ended the battle unanswered is recorded here, as in the log above.
			if(state == State.GenreSelect || state == State.Quiz || state == State.SpecialSkill || isAnswered == false)
				EL_Singleton<PvnBattleManager>.GetInstance().SetCollect( true, time );
			EL_Singleton<PvnBattleManager>.GetInstance().CloseClearWindow();
			EL_Singleton<PvnBattleManager>.GetInstance().DestroyFlactalWindow();
		}

		state = State.Win;
		effectTime = 2;
		
		Utils.DeactivateChildren( Victory, true );
		Victory.animation.Play();
		
		EL_Singleton<DeckManager>.GetInstance().DestroyASLabelAnimation();

		SoundManager.GetInstance().Play( SoundManager.JINGLE.BattleWin );
		
		EL_Singleton<EnemyManager>.GetInstance().FinishBattle();
    }

    /// <summary>
    /// Raid version without the win effects; both callers set state to Win after it returns.
    /// </summary>
    void FinishRaidBattle()
    {
        for (int i = 0; i < m_genrePanel.Length; ++i)
        {
            SetEnableGenrePanelButton(i, false);
        }

        Debug.Log("PVNSTATE:" + state.ToString());
        if (state == State.TurnStart)
        {
            Debug.Log("Resume or Normal Finished.");
        }
        if (state == State.GenreSelect || state == State.Quiz || state == State.SpecialSkill)
        {
            Debug.Log("SpecialSkill Finished.");
            UpdatePvnLog(true, 0);
        }
        else if (isAnswered == false)
        {
            Debug.Log("SpecialSkill Finished.");
            UpdatePvnLog(true, 0);
        }

        EL_Singleton<DeckManager>.GetInstance().DestroyASLabelAnimation();
        Debug.Log("FinishRaidBattle : " + EL_Singleton<EnemyManager>.GetInstance().isDropped);
        if (EL_Singleton<EnemyManager>.GetInstance().isDropped == true)
        {
            EL_Singleton<EnemyManager>.GetInstance().OpenTreasureBox();
            state = State.EnemyTreasure;
            effectTime = 2.6f;
            return;
        }
    }
    
    /// <summary>
    /// Opens a dropped treasure first, otherwise starts Win with its effects as FinishBattle does.
    /// </summary>
    void WinRaidBattle()
    {
        if (EL_Singleton<EnemyManager>.GetInstance().isDropped == true)
        {
            EL_Singleton<EnemyManager>.GetInstance().OpenTreasureBox();
            state = State.EnemyTreasure;
            effectTime = 2.6f;
            return;
        }

        state = State.Win;
        effectTime = 2;

        Utils.DeactivateChildren(Victory, true);
        Victory.animation.Play();

        SoundManager.GetInstance().Play(SoundManager.JINGLE.BattleWin);

        EL_Singleton<EnemyManager>.GetInstance().FinishBattle();
    }

    /// <summary>
    /// Lowers the clock; at zero raid forces an incorrect pick on the four-answer quiz and the Quiz
    /// state reacts once it is settled. Other modes slide the windows away, mark time-over and
    /// settle as incorrect at once.
    /// </summary>
    void timeControl(){
		time -= Time.deltaTime;
		if( time < 0.0f )
		{
			time = 0.0f;
			timeText.Text = time.ToString( "f2" );
            if (EL_Singleton<GameManager>.GetInstance().IsDefender())
            {
                ((Quiz.Answers4) m_question).SelectIncorrectID();
            }
            else
            {
                iTween.MoveTo( AnswerWindow, iTween.Hash( "isLocal", true, "y", -450, "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuart ) );
                iTween.MoveTo( Panel, iTween.Hash( "isLocal", true, "y", -190, "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuart ) );
                EL_Singleton<DeckManager>.GetInstance().HideMove( DeckManager.DeckHideType.TimeOver );
                isTimeOver = true;
                m_question.OnTimeUp();
                
                AnswerIncorrect( 120.0f, 0.0f );
            }
		}
		else
		{
			UpdateTimerGauge();
		}
    }
	
	/// <summary>
	/// Picks the band from time left: with 20 s, below 5 is Normal, below 10 Good, below 15 Great,
	/// and above that the band NextQuestion set stays. The sprite is swapped only when the band
	/// changes.
	/// </summary>
	private void UpdateTimerGauge()
	{
		const	float	WIDTH_BASE = 16f;
		float	_width_base = WIDTH_BASE;
        if ( this.time < kDefaultQuizTime / 4 )
		{
			if(timeState != TimeState.Normal)
			{
				timeState = TimeState.Normal;
				exSprite	_spr = timeBar.GetComponent<exSprite>();
				_spr.SetSprite( _spr.atlas, _spr.atlas.GetIndexByName( "quiz_time4" ), false );
				_spr.Commit();
			}
		}
		else if( this.time < kDefaultQuizTime / 2)
		{
			if(timeState != TimeState.Good)
			{
				timeState = TimeState.Good;
				exSprite	_spr = timeBar.GetComponent<exSprite>();
				_spr.SetSprite( _spr.atlas, _spr.atlas.GetIndexByName( "quiz_time3" ), false );
				_spr.Commit();
			}
		}
		else if( this.time < kDefaultQuizTime / 4 * 3 )
		{
			if(timeState != TimeState.Great)
			{
				timeState = TimeState.Great;
				exSprite	_spr = timeBar.GetComponent<exSprite>();
				_spr.SetSprite( _spr.atlas, _spr.atlas.GetIndexByName( "quiz_time2" ), false );
				_spr.Commit();
			}
		}
		else
		{
			_width_base = WIDTH_BASE;
		}
		
        timeText.Text = this.time.ToString( "f2" );
        // Bar width is time/20 × 300/16: 20 s gives 18.75, the value NextQuestion sets, and 10 s
        // gives 9.375.
        timeBar.transform.localScale = new Vector3( ( this.time / kDefaultQuizTime ) * ( 300 / _width_base), 1.0f, 1.0f ) ;
	}

    void DelegatePvnBattleLogSent( RewardData _data, UserStatusData _usd, PvnUserResultData _purd, ArrayList _list )
	{
	}

	void DelegateBattleLogSent( RewardData questRewardData, RewardData stageRewardData, RewardData areaRewardData, RewardData treasureRewardData, UserStatusData userStatuasData )
	{
	}
	
	/// <summary>
	/// Starts a turn: when the saved answer-window y differs from this object's local y, the window
	/// slides back and genre entry waits 0.5 s. The camera returns, the deck hides for genre
	/// selection and the previous question is destroyed.
	/// </summary>
	private void SetupTurnStart()
	{
		if( pos_AnswerWindow.y != transform.localPosition.y )
		{
			iTween.MoveTo( AnswerWindow, iTween.Hash( "y", pos_AnswerWindow.y, "time", 0.5f, "isLocal", true, "easetype", iTween.EaseType.easeInOutQuart ) );
			_counter = 0.5f;
		}
		else
		{
			_counter = 0;
		}

        if (EL_Singleton<GameManager>.GetInstance().IsDefender())
        {
            PlayCameraToDefaultRaid();
        }
		else
		{
            PlayCameraToDefault();
		}
		
	    EL_Singleton<DeckManager>.GetInstance().HideDeck(DeckManager.DeckHideType.GenreSelect);

        if (m_question != null)
        {
            Destroy(m_question.gameObject);
            m_question = null;
        }
		state = State.TurnStart;
	}
	
	private void PlayCameraToDefault()
	{
		iTween.MoveTo( EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject, iTween.Hash( "x", 0, "y", 0, "z", -10f, "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuart ) );
		iTween.RotateTo( EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject, iTween.Hash( "x", 0f, "y", 0f, "z", 0f, "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuart ) );
	}

	private void PlayCameraToDefaultRaid()
	{
	    m_raidCamCtrl.PlayAnim(RaidCameraCtrl.CameraType.Default, Vector3.zero, Vector3.zero, null);
	}

	/// <summary>
	/// Starts genre entry. With four or fewer quizzes left it fetches more and stays in GetQuiz
	/// until DelegateAddionalQuiz restarts the turn. Otherwise the four panels fly in from x ±805
	/// to ±105 on two rows in 0.25 s, each tween calling OnCompleteGenreEntry with its index, and
	/// free slots are filled.
	/// </summary>
	private void SetupGenreEntry()
	{
        EL_Singleton<EnemyManager>.GetInstance().ResetSameAttack();
		EL_Singleton<EnemyManager>.GetInstance().ResetContractDamage();

	    state = State.GenreEntry;
	    int qstackSize = quizStack.Count;
	    if (qstackSize <= 4)
	    {
	        state = State.GetQuiz;
	        connectMode = CONNECT_MODE.QUIZ;
	        NetworkRequestManager.GetInstance().requestAdditionalQuiz(EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData().id, PlayersStatus.GetInstance().quizLog, DelegateAddionalQuiz);
	        EL_Singleton<FaderManager>.GetInstance().OpenConnectNeco();
	        return;
	    }

	    if (m_question != null)
	    {
	        Destroy(m_question.gameObject);
	        m_question = null;
	    }

	    if( EL_Singleton<GameManager>.GetInstance().GetQuestMode() == GameManager.QUEST_MODE.PVN ) {
			EL_Singleton<PvnBattleManager>.GetInstance().CheckClearPlayer();
		}
		
		Utils.DeactivateChildren(m_genreSelect, true);

		Vector3[] startPos		= new Vector3[] { new Vector3( -805, 1842.5f, 80 ), new Vector3( 805, 1842.5f, 80 ),
                                                new Vector3( -805, 1702.5f, 80 ), new Vector3( 805, 1702.5f, 80 ) };
		
		Vector3[] move_point	= new Vector3[] { new Vector3( -105, 1842.5f, 80 ), new Vector3( 105, 1842.5f, 80 ),
                                                new Vector3( -105, 1702.5f, 80 ), new Vector3( 105, 1702.5f, 80 ) };

		float	move_time = 0.25f;
		for(int i = 0; i < 4; i++)
		{
			m_genrePanel[i].transform.position = startPos[i];
			iTween.Stop(m_genrePanel[i].gameObject);
			iTween.MoveTo( m_genrePanel[i].gameObject, iTween.Hash(	"islocal", false, 
																	"delay", 0,
		       														"position", move_point[ i ],
		       														"time", move_time,
		       														"easetype", iTween.EaseType.easeInOutQuart,
																	"oncompletetarget", gameObject,
			  														"oncompleteparams", i,
																	"oncomplete", "OnCompleteGenreEntry" ) );
			PlayRotationGenreSphere(i);

			iTween.RotateAdd( m_genrePanel[ i ].transform.FindChild( "GenreCircle" ).gameObject, iTween.Hash( "z", -360f, "looptype", iTween.LoopType.loop, "time", 6, "easetype", iTween.EaseType.linear ) );

			m_genrePanel[ i ].GetComponent<EX2D_Button>().ButtonEnable = false;

		}
		// All slots empty means a fresh or resumed entry: slots first take quizzes already marked
		// Appeared, in stack order, and the player status is saved.
		bool isFirst = true;
		for( int i = 0; i < quiz.Length; i++ )
		{
			if( quiz[ i ].data != null ) 
			{
				isFirst = false;
				break;
			}
		}

		QuizData	qdata = null;
		ArrayList	qdata_stack = GetQuizData();
		int			quiz_index = 0;
		if( isFirst )
		{
			for( int i = 0; i < qdata_stack.Count; i++ )
			{
				qdata = (QuizData)qdata_stack[ i ];
				if (qdata.state == QuizData.State.Appeared) {
					quiz[ quiz_index ].data = qdata;
					quiz[ quiz_index ].stackId = i;
					
					if( qdata.attr == -1 )
					{
						qdata.attr = GetQuizAttribute( qdata );
						quiz[ quiz_index ].attr = qdata.attr;
					}
					else
						quiz[ quiz_index ].attr = quiz[ quiz_index ].data.attr; 
					
					SetupGenrePanel( quiz_index, qdata.genre, qdata.attr );

					quiz_index++;
					if( quiz_index >= 4 )	break;
				}
			}

			EL_Singleton<PlayersStatus>.GetInstance().SaveAllPlayerStatus( false );
		}

		// Any slot still free takes the next quiz not yet shown and marks it Appeared; after the
		// first entry that panel's tween is delayed by 0.6 − 0.1 × i s, so slot 0 waits 0.6 s and
		// slot 3 waits 0.3 s.
		for( int i = 0; i < m_genrePanel.Length; i++ )
		{
			m_genrePanel[ i ].transform.localScale = Vector3.one;
			if( quiz[ i ].stackId == -1 )
			{
				quiz[ i ].data = null;
				for( int j = 0; j < qdata_stack.Count; j++ )
				{
					qdata = qdata_stack[ j ] as QuizData;
					if( qdata.state == QuizData.State.NotAppear )
					{
						qdata.state = QuizData.State.Appeared;
						
						if( qdata.attr == -1 )
						{
							qdata.attr = GetQuizAttribute( qdata );
						}
						quiz[ i ].attr = qdata.attr; 
						quiz[ i ].data = qdata;
						quiz[ i ].stackId = j;
							
						SetupGenrePanel( i, qdata.genre, qdata.attr );
						
						if( !isFirst )
							m_genrePanel[ i ].GetComponent<iTween>().delay += ( 0.6f - i * 0.1f );
						break;
					}
				}
			}
		}
		
		EL_Singleton<DeckManager>.GetInstance().DestroyASLabelAnimation();
		
		if( !isFirst )
		{
			EL_Singleton<DeckManager>.GetInstance().FirstUpdateByTurn();
			EL_Singleton<EnemyManager>.GetInstance().FirstUpdateByTurn();
		}
		// Boss and tutorial rules may then repaint panel colours.
		Randowm_GenreLevel(qdata.genre);
	}
	/// <summary>
	/// Counts finished entry tweens; at 4 the tutorial rules run and it resets.
	/// </summary>
	int CompletedGenreCount;

	public int talk_battle = -1;
	/// <summary>
	/// Enables each panel as its tween ends, except in the first battle tutorial, where the round
	/// decides which panel may be pressed.
	/// </summary>
	void OnCompleteGenreEntry( int index )
	{
		if(EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId() != Consts.TUTORIAL_ID.BATTLE_1)
			m_genrePanel[ index ].GetComponent<EX2D_Button>().ButtonEnable = true;
		CompletedGenreCount++;
		if(CompletedGenreCount == 4)
		{
			if(EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId() == Consts.TUTORIAL_ID.BATTLE_1)
			{
				if((EL_Singleton<QuestManager>.GetInstance().GetBattleRound() == 1) && (talk_battle == 1))
				{
					border_state = 0;
					talk_battle = 2;
					Show_Border(1);
				}
				else if(EL_Singleton<QuestManager>.GetInstance().GetBattleRound() == 1){
					OnBattle1Force();
				}
				else if( EL_Singleton<QuestManager>.GetInstance().GetBattleRound() == 2 )
				{
					if(battle_2_first == 1)
					{
						for(int i =0; i<m_genrePanel.Length;i++){
							m_genrePanel[i].GetComponent<EX2D_Button>().ButtonEnable = false;
						}
						for(int i=0;i<EL_Singleton<DeckManager>.GetInstance().cards.Count;i++){
							if(i != 0){
								(EL_Singleton<DeckManager>.GetInstance().cards[i].CardBody).GetComponent<EX2D_Button>().ButtonEnable = false;
							}
						}
						battle_2_first = 0; // タッチ可
					}
				}else if( EL_Singleton<QuestManager>.GetInstance().GetBattleRound() == 3 ){
					Destroy(finger);
					EL_Singleton<DeckManager>.GetInstance().SetEnableAllCardButton_Click(false);
					for(int i=0; i<quiz.Length;i++){
						if(quiz[i].data.attr == 6){
							finger = (GameObject)Instantiate(Resources.Load("Prefabs/Tutorial/Finger"));
							finger.transform.parent = m_genrePanel[i].gameObject.transform;	
							finger.transform.localPosition = new Vector3 (0,0,-250);
							m_genrePanel[i].GetComponent<EX2D_Button>().ButtonEnable = true;
						}else{
							m_genrePanel[i].GetComponent<EX2D_Button>().ButtonEnable = false;
						}
					}						
				}
			}
			CompletedGenreCount = 0;
		}


	}
	
	public Number num;
	
	/// <summary>
	/// Paints a panel: sphere and circle sprites from the attribute suffix, name sprite from the
	/// genre.
	/// </summary>
	private void SetupGenrePanel( int index, QuizData.Genre genre_, int attr)
	{
		exSprite		spr = null;
		spr = m_genrePanel[ index ].transform.FindChild( "GenreSphere" ).GetComponent<exSprite>();
		spr.SetSprite( spr.atlas, spr.atlas.GetIndexByName( "genre_Sphere" + ATTRIBUTE_FILENAME[ attr ] ), false );
		spr.Commit();
		
		spr = m_genrePanel[ index ].transform.FindChild( "GenreCircle" ).GetComponent<exSprite>();
		spr.SetSprite( spr.atlas, spr.atlas.GetIndexByName( "genre_Circle" + ATTRIBUTE_FILENAME[ attr ] ), false );
		spr.Commit();
		
		GenreName[ index ].SetSprite( GenreName[ index ].atlas, GenreName[ index ].atlas.GetIndexByName( GENRE_NAME_FILENAME[ (int)genre_ ] ), false);
		GenreName[ index ].Commit();
	}
	
	void PlayRotationGenreSphere( int index )
	{
		iTween.RotateAdd( m_genrePanel[ index ].transform.FindChild( "GenreSphere" ).gameObject, iTween.Hash( "z", -360f, "time", 1, "easetype", iTween.EaseType.easeInOutQuart ) );

	}

    #region SPECIAL_SKILL
    /// <summary>
    /// YES with the skill usable starts it and locks the cards; raid also closes the command UI
    /// and, for ChangeAttribute, sends the same attribute for all four panels. YES when unusable,
    /// or NO, restores the interrupted state; other results leave SpecialSkillDialog in place.
    /// </summary>
    private void DelegateClosedSSkillDialog(int _result)
    {
        if (_result == (int)DialogManager.Result.YES)
        {
            if (isSpSkillAvailable)
            {
                sSkillCard.SetupSpecialSkill();
                EL_Singleton<DeckManager>.GetInstance().SetEnableAllCardButton(false);
                state = State.SpecialSkill;

                if (EL_Singleton<GameManager>.GetInstance().IsDefender())
                {
                    m_raidUI.GetRaidComCtrl().ForceClose();

                    if (sSkillCard.GetSpecialSkillType() == SkillData.Type.ChangeAttribute)
                    {
                        int attr, attr1, attr2, attr3;
                        attr = attr1 = attr2 = attr3 = sSkillCard.GetPanelChangeAttr();
                        m_webSocket.SendPanelChange(attr, attr1, attr2, attr3);
                    }
                }
            }
            else
            {
                state = state_backup;
            }
        }
        else if (_result == (int)DialogManager.Result.NO)
        {
            state = state_backup;
        }
    }

    private void DelegateClosedSSkillInfoDialog(int _result)
    {
        state = state_backup;
    }
    #endregion
	
	/// <summary>
	/// On error a YES/NO dialog retries through connectMode QUIZ. On success the new quizzes are
	/// prepared and appended, the already-sent quiz log is cleared and the turn restarts.
	/// </summary>
	private void DelegateAddionalQuiz( int _result, ArrayList _list )
	{		
		if(_result < 0)
		{
		    OpenNetworkErrorDialogYesNo(_result);
			return;
		}

		DialogManager.GetInstance().Destroy();

		
		InitQuizDataList( _list, false, true );
		for( int i = 0; i < _list.Count; i++ )
		{
			quizStack.Add( (QuizData)_list[ i ] );
		}
		
		_list.Clear();
		PlayersStatus.GetInstance().quizLog.Clear();
        m_raidAddQuizNum++;
		SetupTurnStart();
	}
	
	
	/// <summary>
	/// Builds the next question: clock to 20 s, Excellent sprite, bar at 18.75 (20/20 × 300/16),
	/// quiz component, camera, question panel and number; Pre then waits 1.5 s before the text
	/// appears.
	/// </summary>
	private void NextQuestion()
	{
		Utils.DeactivateChildren( m_genreSelect, false );

        time = kDefaultQuizTime;
		exSprite	_spr = timeBar.GetComponent<exSprite>();
		if(timeState != TimeState.Excellent)
		{
			timeState = TimeState.Excellent;
			_spr.SetSprite( _spr.atlas, _spr.atlas.GetIndexByName( "quiz_time1" ), false );
			_spr.Commit();
		}
		_spr.width = 16;
		timeBar.transform.localScale = new Vector3( 18.75f, 1.0f, 1.0f );
		
		effectTime = 0;   
		isCorrect = false;
        isTimeOver = false;
        Utils.DeactivateChildren( timeBar, true );
		SetupQuestion();

        m_question.EnterAnswers();
        
        if (EL_Singleton<GameManager>.GetInstance().IsDefender())
        {
            raidQuizTime = kDefaultQuizTime;

            m_raidUI.MovePartyList(false);
            PlayQuizCameraRaid();
        }
        else
        {
            PlayQuizCamera();
        }
		
		iTween.Stop( Panel );
		Panel.transform.localPosition = Vector3.zero;
		Utils.DeactivateChildren( Panel, true );
		Panel.animation.Play("In");

		Utils.DeactivateChildren( num.gameObject, true );
		num.SetNumber( QuizNum + 1 );
		timeText.Text = kDefaultQuizTime.ToString( "f2" );
		iTween.MoveTo( EL_Singleton<DeckManager>.GetInstance().gameObject, iTween.Hash( "y", 130, "islocal", true, "time", 0.3f, "easetype", iTween.EaseType.easeInOutQuad ) );

		state = State.Pre;
		
		sysFontText.Text = string.Empty;
		pretime = 1.5f;
	}

	private void PlayQuizCamera()
	{
		iTween.MoveTo( EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject, iTween.Hash( "y", 0, "z", -16.5f, "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuart ) );
		iTween.RotateTo( EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject, iTween.Hash( "x", 12.5f, "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuart ) );
	}

    private void PlayQuizCameraRaid()
    {
        m_raidCamCtrl.PlayAnim(RaidCameraCtrl.CameraType.Quiz, Vector3.zero, Vector3.zero, null);
    }

	/// <summary>
	/// Builds the quiz component for currentQuiz, which must be set. quizType is written to
	/// currentQuiz.type and selects the prefab; a value matching no case leaves m_question
	/// unchanged.
	/// </summary>
	public void SetupQuestion( int quizType  = 0 )
	{
		if( currentQuiz != null )
			QuestionText = currentQuiz.text;

		currentQuiz.type = quizType;
		
		switch( (Quiz.Type)currentQuiz.type )
		{
		case Quiz.Type.Answers4:
			m_question = ((GameObject)Instantiate(Resources.Load("Prefabs/Battle/Quiz_Answers4"))).GetComponent<Quiz.Answers4>();
			break;
		case Quiz.Type.MaruBatu:
			m_question = ((GameObject)Instantiate(Resources.Load("Prefabs/Battle/Quiz_MaruBatu"))).GetComponent<Quiz.MaruBatu>();
			break;
		case Quiz.Type.Multi:
			m_question = ((GameObject)Instantiate(Resources.Load("Prefabs/Battle/Quiz_MultiAnswers"))).GetComponent<Quiz.MultiAnswers>();
			break;
		}

        m_question.transform.parent = AnswerWindow.transform;
        m_question.transform.localPosition = Vector3.zero;
        m_question.Setup( currentQuiz );
		
		if( currentQuiz != null )
		{
            EL_Singleton<DeckManager>.GetInstance().SetAttr(currentQuiz.attr);
			
			GenreText.Text = genreStr[ (int)currentQuiz.genre ];
			// answerRatio is shown as a percentage after the localized label.
			DifficultyText.Text = GameString.GetString( "QUIZ_DIFFCULTY" ) + ":" + currentQuiz.answerRatio.ToString() + "%";
		}
	}
	
	/// <summary>
	/// Reacts to the local answer: raid clears its own highlight and shows all buffered answers. A
	/// correct answer sets up answer skills and runs AnswerCollect; a wrong one runs
	/// AnswerIncorrect. The windows then slide to positions that depend on the result.
	/// </summary>
	public void OnAnswerReaction( bool is_collect )
	{
        if (EL_Singleton<GameManager>.GetInstance().IsDefender())
        {
            ResetRaidSelectedAnswer();
            ShowRaidMemberAnswers(true);
        }

        m_question.OnAnswer( is_collect );
		float y = -450, collect_y = -192;
		if(is_collect)
        {
            if (EL_Singleton<GameManager>.GetInstance().IsDefender())
            {
                // comboNum + 1 counts this answer, because AnswerCollect increments comboNum only
                // afterwards.
                SendRaidDamages(timeState == TimeState.Excellent, EL_Singleton<QuestManager>.GetInstance().comboNum + 1, currentAttr);
            }

			EL_Singleton<DeckManager>.GetInstance().InitAnswerSkill();
			EL_Singleton<DeckManager>.GetInstance().HideDeck( DeckManager.DeckHideType.Collect );
			AnswerCollect( true );
			EL_Singleton<DeckManager>.GetInstance().SetupAnswerSkill( timeState );
			
			if( EL_Singleton<DeckManager>.GetInstance().answerSkillList.Count > 0 )
			{
				EL_Singleton<GameManager>.GetInstance().battleUI.GetComponent<BattleUI>().PlayAnswerSkill(true);
			}
        }
        else
        {
			EL_Singleton<DeckManager>.GetInstance().HideDeck( DeckManager.DeckHideType.Incollect );
            AnswerIncorrect( 41.9f, 0.2f );
            
            y = -372;
            collect_y = -128;
            
		    switch(EL_Singleton<GameManager>.GetInstance().GetQuestMode())
	        {
	            case GameManager.QUEST_MODE.NORMAL:
					int stage_id = 0;
					if(GameManager.GetInstance().GetCurrentStageData() != null)
					{
						stage_id = GameManager.GetInstance().GetCurrentStageData().id;
					}
					else
					{
						stage_id = Game.SaveData.GetInt("stage_id", 0);
					}
					// On normal-mode stages 1–3 a wrong answer still runs the attack setup and
					// AnswerCollect(false), which replaces the Incorrect state with Correct, so
					// the turn continues as after a correct answer.
					if(stage_id == 1 || stage_id == 2 || stage_id == 3)
					{
						EL_Singleton<DeckManager>.GetInstance().InitAttack(0.2f);
						
						EL_Singleton<DeckManager>.GetInstance().InitAnswerSkill();
						EL_Singleton<DeckManager>.GetInstance().HideDeck( DeckManager.DeckHideType.Collect );
						AnswerCollect( false );
						EL_Singleton<DeckManager>.GetInstance().SetupAnswerSkill( timeState );
						
						if( EL_Singleton<DeckManager>.GetInstance().answerSkillList.Count > 0 )
						{
							EL_Singleton<GameManager>.GetInstance().battleUI.GetComponent<BattleUI>().PlayAnswerSkill(true);
						}
						EL_Singleton<QuestManager>.GetInstance().Separate_Cat();
					}
	                break;
            	default:
                	break;
	         }
        }
        
        iTween.MoveTo( AnswerWindow, iTween.Hash( "isLocal", true, "y", y, "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuart ) );

        iTween.MoveTo( Panel, iTween.Hash( "isLocal", true, "y", collect_y, "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuart ) );
        
        
    }

    /// <summary>
    /// Takes m_raidBattlePenaltyTime seconds off the enemy timer in steps of 1, never below 0. With
    /// a penalty of 5 and a timer of 12.3, endTime is 7 and five steps run 0.1 s apart.
    /// EnemyAttackCtrl calls StopCoroutine with this name when its timer reaches 0.
    /// </summary>
    private IEnumerator RaidBattlePenalty()
    {
        int endTime = (int)(m_enemyAttackTimer - m_raidBattlePenaltyTime);
        if(endTime < 0)
        {
            endTime = 0;
        }
        while (m_enemyAttackTimer > endTime)
        {
            m_enemyAttackTimer -= 1.0f;
            if (m_enemyAttackTimer < 0)
            {
                m_enemyAttackTimer = 0;
            }
            yield return new WaitForSeconds(0.5f / m_raidBattlePenaltyTime);
        }

        m_raidUI.EndPenaltyAnimation();
    }
    
	/// <summary>
	/// Records a correct result: state Correct stamped with Time.time, the bar shrinks over time/20
	/// s, sound and message follow the time band, counters and the battle log string advance, the
	/// combo display updates and both logs are written.
	/// </summary>
	private void AnswerCollect( bool if_correct )
	{
		if( EL_Singleton<GameManager>.GetInstance().IsTournament() ) {
		    EL_Singleton<PvnBattleManager>.GetInstance().SetCollect( true, time );
		}
		state = State.Correct;
		effectTime = Time.time;
		
		iTween.ScaleTo( timeBar, iTween.Hash( "x", 0, "time", time / 20, "easetype", iTween.EaseType.linear ) );
		
		if( if_correct )
		{
			Utils.DeactivateChildren( Collect, true );
			Collect.animation.Play();
		}
		else if( !if_correct )
		{
			Utils.DeactivateChildren( InCollect, true );
			Collect.animation.Play();
		}
		
        if ( this.timeState == TimeState.Excellent )
        {
            SoundManager.GetInstance().Play( SoundManager.SE.OK_1, -1 );
        }
        else if ( this.timeState == TimeState.Great )
        {
            SoundManager.GetInstance().Play( SoundManager.SE.OK_2, -1 );
        }
        else if ( this.timeState == TimeState.Good )
        {
            SoundManager.GetInstance().Play( SoundManager.SE.OK_3, -1 );
        }
        else
        {
            SoundManager.GetInstance().Play( SoundManager.SE.OK_4, -1 );
        }
		
        if ( (int)this.timeState < 3 )
        {
            Utils.DeactivateChildren( AnswerMessage[ (int)this.timeState ], true );
            AnswerMessage[ (int)this.timeState ].animation.Play();
        }
        
        EL_Singleton<QuestManager>.GetInstance().totalCorrectNum += 1;
		// The first correct answer starts the log with "{"; later ones turn a trailing "&" into
		// "|".
		if(EL_Singleton<QuestManager>.GetInstance().totalCorrectNum == 1)
            EL_Singleton<QuestManager>.GetInstance().batteLog = "{";
		else
		{
			string temp_batteLog =  EL_Singleton<QuestManager>.GetInstance().batteLog;
			if(temp_batteLog.Substring(temp_batteLog.Length-1 ) == "&")
			{
				temp_batteLog = temp_batteLog.Remove( temp_batteLog.Length-1 ); //末尾の"&"を削除して 
				EL_Singleton<QuestManager>.GetInstance().batteLog = temp_batteLog +"|"; // "|"に置き換えていく
			}
		}
		Debug.attact = "";   
		Debug.skill = "";
		Debug.demage = "" ;
		EL_Singleton<QuestManager>.GetInstance().comboNum += 1;
		
		GameObject combo = Collect.transform.FindChild("renzoku").gameObject;
        // The combo shows from 2 upward, capped at 99 for display: 27 shows "q7" in the ones place
        // and "q2" in the tens, and below 10 the tens digit is hidden.
        if (EL_Singleton<QuestManager>.GetInstance().comboNum > 1)
        {
			combo.SetActive(true);
			combo.transform.localScale = Vector3.zero;
			iTween.ScaleTo( combo, iTween.Hash(
    			"scale", Vector3.one,
    			"islocal", true,
		        "time", 0.5000000));
        	iTween.ScaleTo( combo, iTween.Hash(
    			"scale", Vector3.zero,
    			"islocal", true,
		        "delay", 1.0f,
		        "time", 0.5000000,
		        "oncomplete", "OnComboInvisible",
		        "oncompletetarget", this.gameObject));
        	
			int comboNum = EL_Singleton<QuestManager>.GetInstance().comboNum;
			if (comboNum > 99)
			{
				comboNum = 99;
			}
			GameObject comboNumber = combo.transform.FindChild("1").gameObject;
			exSprite exComboNumberSpr = comboNumber.GetComponent<exSprite>();
            exComboNumberSpr.SetSprite(exComboNumberSpr.atlas, exComboNumberSpr.atlas.GetIndexByName("q" + comboNum % 10), false);
            exComboNumberSpr.Commit();
			
			comboNumber = combo.transform.FindChild("10").gameObject;
			if (comboNum >= 10)
			{
				int num = (comboNum / 10) % 10;
				exComboNumberSpr = comboNumber.GetComponent<exSprite>();
            	exComboNumberSpr.SetSprite(exComboNumberSpr.atlas, exComboNumberSpr.atlas.GetIndexByName("q" + num), false);
            	exComboNumberSpr.Commit();
			}
			else
			{
				comboNumber.SetActive(false);
			}
        }
        else
		{
			combo.SetActive(false);
		}
	  	
	  	UpdateQuizLog( true );
      	// Answer time is 20 minus time left: 13.5 s left logs 6.5 s.
      	UpdatePvnLog( true, kDefaultQuizTime - time );

		EL_Singleton<DeckManager>.GetInstance().ForceReversePosition();
		EL_Singleton<EnemyManager>.GetInstance().DeleteTargetEffect();
	}
	
	/// <summary>
	/// Called when the combo shrink tween ends; hides the combo and both digits.
	/// </summary>
	private void OnComboInvisible()
	{
		GameObject combo = Collect.transform.FindChild("renzoku").gameObject;
    	combo.SetActive(false);
    	combo.transform.FindChild("1").gameObject.SetActive(false);
    	combo.transform.FindChild("10").gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Records a wrong result: state Incorrect stamped with Time.time, any open dialog
	/// force-closed, target marks cleared, combo reset to 0 and both logs written.
	/// </summary>
	private void AnswerIncorrect( float collect_y, float maru_delay )
	{
		if( EL_Singleton<GameManager>.GetInstance().IsTournament() )
		{
            EL_Singleton<PvnBattleManager>.GetInstance().SetCollect( false, time );
		}
        state = State.Incorrect;
        
		if(DialogManager.GetInstance() && DialogManager.GetInstance().GetDialog())
		{
			DialogManager.GetInstance().GetDialog().ForceClose();
		}
		
		EL_Singleton<DeckManager>.GetInstance().ForceReversePosition();
		
        Enemy[] enemys = EL_Singleton<EnemyManager>.GetInstance().GetAllEnemy();
        foreach( Enemy enemy in enemys )
        {
            enemy.DeleteTargetEffect();
        }
        effectTime = Time.time;
        Utils.DeactivateChildren( InCollect, true );
        InCollect.animation.Play();
        
        SoundManager.GetInstance().Play( SoundManager.SE.NG, -1 );
        
        EL_Singleton<QuestManager>.GetInstance().comboNum = 0;
        UpdateQuizLog( false );
      	UpdatePvnLog( false, kDefaultQuizTime - time );
    }
	
    /// <summary>
    /// Ignored unless in GenreSelect with the saver gone and all enemies and cards idle; in raid
    /// only the current selector may pick. A button name other than Genre1 to Genre4 picks index 0.
    /// </summary>
    private void OnGenrePressed( EX2D_Button button )
    {
    	if( state != State.GenreSelect || EL_Singleton<DeckManager>.GetInstance().IsSaverArrive() || EL_Singleton<EnemyManager>.GetInstance().IsAttacking() ||
			!EL_Singleton<EnemyManager>.GetInstance().IsIdleOrDisableAll() || !EL_Singleton<DeckManager>.GetInstance().IsAllIdle() )
   		{
   			return;
   		}

		if(EL_Singleton<GameManager>.GetInstance().IsDefender())
        {
            if (!CheckSelectorMyself())
            {
                return;
            }
		}
   		
   		int index = 0;
   		switch( button.name )
   		{
   		case "Genre1":
   			index = 0;
   			break;
   		case "Genre2":
			index = 1;
   			break;
   		case "Genre3":
			index = 2;
   			break;
   		case "Genre4":
			index = 3;
   			break;   			
   		}
		DecideGenre(index);

		Destroy(finger);	
		EL_Singleton<DeckManager>.GetInstance().SetEnableAllCardButton_Click (true);
		lineRenderer.renderer.enabled = false;
	}
	/// <summary>
	/// Returns -1 for an empty slot.
	/// </summary>
	public int GetGenreAttr(int index)
	{
		if(quiz[index] == null)
			return -1;
		if(quiz[index].data == null)
			return -1;
		
		return quiz[index].data.attr;
	}
	
	/// <summary>
	/// Commits the chosen panel, doing nothing once the battle is over or the raid enemy is dead.
	/// In raid the selector sends the choice to the room. The quiz becomes current and leaves
	/// quizStack, its slot is freed for refill, the chosen panel flies to the centre and continues
	/// in OnGenreMoved, and the others leave on their own side.
	/// </summary>
	public void DecideGenre(int index)
	{
		if( EL_Singleton<EnemyManager>.GetInstance().IsFinish() )
		{
			return;
		}

		if (EL_Singleton<GameManager>.GetInstance().IsDefender())
		{
		    if(EL_Singleton<EnemyManager>.GetInstance().enemys[0].IsRaidEnemyDead())
		    {
		        return;
		    }

            if (CheckSelectorMyself()) {
                m_webSocket.SendGenreSelect(index);
            }
        }

		state = State.GenreMove;
		quiz[ index ].data.state = QuizData.State.Selected;
		
		currentQuiz = quiz[ index ].data;
		currentAttr = quiz[index].attr;
		if (quiz[index].data == null)
		{
		    Debug.LogError("tmpQ[ index ] == null!");
		}
		// Only quizStack is searched here; RemoveQuizData also covers goodGenreQuizStack.
		quizStack.Remove( currentQuiz );

		
		quiz[ index ].stackId = -1;
		QuizNum++;
		
		// 選んだパネルを移動
		iTween.Stop( m_genrePanel[ index ].gameObject );
		iTween.MoveTo( m_genrePanel[ index ].gameObject, iTween.Hash( "islocal", true, "position", Vector3.zero, 
		"time", 0.3f, "oncomplete", "OnGenreMoved", "oncompletetarget", gameObject, "oncompleteparams", m_genrePanel[ index ].gameObject, "easetype", iTween.EaseType.easeInOutQuart ) );
		
		// 他のパネルを移動
		for( int i = 0; i < m_genrePanel.Length; i++ )
		{
			m_genrePanel[ i ].GetComponent<EX2D_Button>().ButtonEnable = false;
			if( i == index )	continue;
			
			float vx;
			if( m_genrePanel[ i ].transform.localPosition.x < 0 )
				vx = -1000;
			else
				vx = 1000;
			
			iTween.Stop( m_genrePanel[ i ].gameObject );
			iTween.MoveTo( m_genrePanel[ i ].gameObject, iTween.Hash( "x", vx, "time", 0.3f, "easetype", iTween.EaseType.easeInOutQuart ) );
		}
		Utils.DeactivateChildren( Collect, false );
		Utils.DeactivateChildren( InCollect, false );
		for( int i = 0; i < AnswerMessage.Length; i++ )
		{
			Utils.DeactivateChildren( AnswerMessage[ i ], false );
		}
		
		SoundManager.GetInstance().Play( SoundManager.SE.Power, -1 );
		
		if( EL_Singleton<GameManager>.GetInstance().IsTournament() )
		{
			EL_Singleton<PvnBattleManager>.GetInstance().CloseClearWindow();
		}
		
		PlaySphereFlash( index );
		// Animation suffix indexed by attribute 0–6.
		string[] attr = new string[]{"R", "B", "Y", "RB", "RY", "BY", "RBY",};
		AnswerWindow.transform.FindChild("Magic").GetComponent<Animation>().Play("MagicColor"+attr[currentQuiz.attr]);
		EL_Singleton<DeckManager>.GetInstance().ForceReversePosition();
		EL_Singleton<EnemyManager>.GetInstance().DeleteTargetEffect();

		int stage_id = 0;
		if(GameManager.GetInstance().GetCurrentStageData() != null)
		{
			stage_id = GameManager.GetInstance().GetCurrentStageData().id;
		}
		else
		{
			stage_id = Game.SaveData.GetInt("stage_id", 0);
		}
		// On stages 1–10 the number of answers follows the panel's colour count; see answer_count.
		if(stage_id == 1 || stage_id == 2 || stage_id == 3 || stage_id == 4 || stage_id == 5 || stage_id == 6 || stage_id == 7 || stage_id == 8 || stage_id == 9 || stage_id == 10)
		{
			int atr = quiz[index].data.attr;
			if(atr <= 2)// 単色　青赤黄
			{
					answer_count = 2;
			}
			else if(atr >= 3 && atr <= 5) // 二色　紫緑橙
			{
					answer_count = 3;
			}
			else // 三色
			{
					answer_count = 4;
			}
		}

	}
	
	private void PlaySphereFlash( int index )
	{
		GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/PanelSweep"));
		obj.transform.parent = m_genrePanel[ index ].gameObject.transform;
		obj.transform.localPosition = new Vector3( -52.75f, 0, -10);
	}
	
	/// <summary>
	/// Draws the genre line from the panel to the deck, then shrinks the panel; OnGenreMoved2
	/// follows.
	/// </summary>
	private void OnGenreMoved( GameObject obj )
	{
        if (currentQuiz != null)
        {
            EL_Singleton<DeckManager>.GetInstance().SetGenreLine(currentQuiz.attr, obj.transform.position + new Vector3(-60f, 0f, 0f));
        }
        
		iTween.ScaleTo( obj.gameObject, iTween.Hash( "islocal", true, "scale", Vector3.zero, "time", 0.5f, 
							"oncomplete", "OnGenreMoved2", "oncompletetarget", gameObject, 
							"easetype", iTween.EaseType.easeInOutQuart ) );
	}
	
	/// <summary>
	/// Init makes Update build the next question, unless the game ended meanwhile.
	/// </summary>
	private void OnGenreMoved2()
	{
		if (state != State.GameOver) {
        	state = State.Init;
		}
	}

    /// <summary>
    /// Receives the iTween value; 12.7 shows the first 12 characters.
    /// </summary>
    private void OnUpdate( float val )
    {
        cnt = (int)val;
        sysFontText.Text = QuestionText.Substring( 0, cnt );
    }
    
	#region 特殊技
    /// <summary>
    /// Opens the confirm or info dialog for a special skill. During a quiz an Answer skill is
    /// usable only when more answers are active than correct, and skills other than ChangeAttribute
    /// and ShufflePanel are usable; during genre selection any but Answer is. Slowly and
    /// Resurrection replace this with their own checks in every state. Raid blocks non-selectors
    /// during genre selection.
    /// </summary>
    public void OpenSpecialSkillDialog(Card _card)
    {
        // 回答者かどうか
        if (EL_Singleton<GameManager>.GetInstance().IsDefender())
        {
            if(state == State.GenreSelect && !CheckSelectorMyself())
            {
                return;
            }
        }

        sSkillCard = _card;

        state_backup = state;
        state = State.SpecialSkillDialog;

        GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
        obj.transform.parent = GameManager.GetInstance().GuiManager.transform;
        obj.transform.localPosition = DialogPosition;
        DialogManager.GetInstance().SetOnCloseCompleteDelegate(DelegateClosedSSkillDialog);
        DialogManager.GetInstance().SetAutoDestroy(true);

        bool flag = false;

        isSpSkillAvailable = false;
        bool spSkillAnsNotAvailable = false;
        var type = sSkillCard.GetSpecialSkillType();
        if (state_backup == State.Quiz)
        {
            if (type == SkillData.Type.Answer)
            {
                if (IsValidSpecialSkillAnswer())
                {
                    isSpSkillAvailable = true;
                }
                else
                {
                    spSkillAnsNotAvailable = true;
                }
            }
            else if (type != SkillData.Type.ChangeAttribute && type != SkillData.Type.ShufflePanel)
            {
                isSpSkillAvailable = true;
            }
        }
        else if (state_backup == State.GenreSelect)
        {
            if (sSkillCard.GetSpecialSkillType() != SkillData.Type.Answer)
            {
                isSpSkillAvailable = true;
            }
        }


        if (type == SkillData.Type.Slowly)
        {
            isSpSkillAvailable = EL_Singleton<EnemyManager>.GetInstance().IsValidSlowly();
        }
        else if (type == SkillData.Type.Resurrection)
        {
            isSpSkillAvailable = sSkillCard.IsValidResurrection();
        }
        

		if( isSpSkillAvailable )
		{
			// 2 is passed as first argument when the skill can be used, 1 for the info-only
			// messages below.
			DialogManager.GetInstance().SetDialogInfo( 2, sSkillCard.param.spSkillData.name, sSkillCard.param.spSkillData.text + "\n" + GameString.GetString( "SPECIAL_SKILL_USE" ) );
			flag = true;
		}
		else
		{
            switch (type)
            {
                case SkillData.Type.ChangeAttribute:
                case SkillData.Type.ShufflePanel:
                    DialogManager.GetInstance().SetDialogInfo(1, sSkillCard.param.spSkillData.name, GameString.GetString("SPECIAL_SKILL_DISABLE_GENRE"));
                    flag = true;
                    break;
                case SkillData.Type.Answer:
                    if (spSkillAnsNotAvailable)
                    {
                        DialogManager.GetInstance().SetDialogInfo(1, sSkillCard.param.spSkillData.name, GameString.GetString("SPECIAL_SKILL_DISABLE_QUIZ_ANSWER"));
                    }
                    else
                    {
                        DialogManager.GetInstance().SetDialogInfo(1, sSkillCard.param.spSkillData.name, GameString.GetString("SPECIAL_SKILL_DISABLE_QUIZ"));
                    }
                    flag = true;
                    break;

                case SkillData.Type.Slowly:
                        DialogManager.GetInstance().SetDialogInfo(1, sSkillCard.param.spSkillData.name, GameString.GetString("SPECIAL_SKILL_DISABLE_SLOWLY"));
                        flag = true;
                    break;
                case SkillData.Type.Resurrection:
                        DialogManager.GetInstance().SetDialogInfo(1, sSkillCard.param.spSkillData.name, GameString.GetString("SPECIAL_SKILL_DISABLE_RESURRECTION"));
                    flag = true;
                    break;
                
            }
		}
		
		if( flag )
		{
			SoundManager.GetInstance().Play( SoundManager.SE.Decide, -1 );
		}
	}

    /// <summary>
    /// Shows a skill's text with the turns still needed: timing 5 and currentSPTurn 3 show 2.
    /// </summary>
    public void CallSSInfoDialog(Card card)
    {
        if (card.param.spSkillData == null)
        {
            return;
        }

        sSkillCard = card;

        state_backup = state;
        state = State.SpecialSkillDialog;

        int num = (int)card.param.spSkillData.timing - (int)card.param.currentSPTurn;

        GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
        obj.transform.parent = GameManager.GetInstance().GuiManager.transform;
        obj.transform.localPosition = DialogPosition;
        DialogManager.GetInstance().SetOnCloseCompleteDelegate(DelegateClosedSSkillInfoDialog);
        DialogManager.GetInstance().SetAutoDestroy(true);
        DialogManager.GetInstance().SetDialogInfo(1, sSkillCard.param.spSkillData.name, 
            sSkillCard.param.spSkillData.text + "\n\n" + string.Format(GameString.GetString("SPECIAL_SKILL_DISABLE_ANSWER_NUM"), num));
    }

    /// <summary>
    /// Shows how many stun turns remain; closing restores the interrupted state.
    /// </summary>
    public void CallStunSSDialog(int turn)
    {
        state_backup = state;
        state = State.SpecialSkillDialog;

        GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
        obj.transform.parent = GameManager.GetInstance().GuiManager.transform;
        obj.transform.localPosition = DialogPosition;
        DialogManager.GetInstance().SetOnCloseCompleteDelegate(DelegateClosedSSkillInfoDialog);
        DialogManager.GetInstance().SetAutoDestroy(true);
        DialogManager.GetInstance().SetDialogInfo(1, GameString.GetString("BATTLE_STUN_TITLE"), string.Format(GameString.GetString("BATTLE_SKILL_STUN_TITLE"), turn));
    }

    /// <summary>
    /// Moves the deck and answer window away for an attacking skill; for other skills only a quiz
    /// in progress hides its panel and drops the deck.
    /// </summary>
    public void MoveWindowForSpecialSkill(bool is_attack)
    {
        if (is_attack)
        {
            if (state_backup == State.Quiz)
            {
                Panel.animation.Play("Out");
            }
            iTween.MoveTo(EL_Singleton<DeckManager>.GetInstance().gameObject, iTween.Hash("y", -300, "islocal", true, "time", 0.5f));
		    iTween.MoveTo( AnswerWindow.gameObject, iTween.Hash( "y", -800, "islocal", true, "time", 0.5f ) );
        }
		else
		{
			if(state_backup == State.Quiz)
			{
				Panel.animation.Play("Out");
				iTween.MoveTo( EL_Singleton<DeckManager>.GetInstance().gameObject, iTween.Hash( "y", 0, "islocal", true, "time", 0.3f, "easetype", iTween.EaseType.easeInOutQuad ) );
			}
		}
    }
    
    public void FinishSSkill(bool isNeedFixCameraPosition)
    {
        StartCoroutine(_FinishSSkill(isNeedFixCameraPosition));
    }

    /// <summary>
    /// Restores the interrupted state at once, then waits for damage to finish, counters to resolve
    /// and the saver to leave before sliding windows and camera back, taking 0.5 s for Attack
    /// skills and 0.3 s otherwise. Raid then sends the skill's damage and checks angry mode.
    /// </summary>
    private IEnumerator _FinishSSkill(bool isNeedFixCameraPosition)
    {
        state = state_backup;

        // スペシャルスキルが完全に終わるのを待ってWindowを戻す
        while (!EL_Singleton<EnemyManager>.GetInstance().IsFinishEnemyDamage())
        {
            yield return null;
        }
        
        // Counterカードがあった場合にカメラ位置をデフォルトのGenreSelectの位置に戻す
        bool hasCounter = false;
        foreach (Enemy enemy in EL_Singleton<EnemyManager>.GetInstance().enemys)
        {
            if (enemy.HasCounter())
            {
                hasCounter = true;
            }
        }

        if (hasCounter && isNeedFixCameraPosition)
        {
            iTween.MoveTo(EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject, iTween.Hash("position", new  Vector3( 0f,0f,-13.5f ) , "islocal", true, "time", 0.5f));
            iTween.RotateTo(EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject, iTween.Hash("rotation", new Vector3(0f, 0f, 0f), "islocal", true, "time", 0.5f));
            // Waits for the camera before the counters play.
            yield return new WaitForSeconds(0.5f);
        }

        if (hasCounter)
        {
            while (!EL_Singleton<DeckManager>.GetInstance().IsAllIdle())
            {
                yield return null;
            }

            foreach (Enemy enemy in EL_Singleton<EnemyManager>.GetInstance().enemys)
            {
                if (enemy.HasCounter())
                {
                    enemy.DoCounter();
                    // Counters start 0.3 s apart.
                    yield return new WaitForSeconds(0.3f);
                }
            }

            foreach (Enemy enemy in EL_Singleton<EnemyManager>.GetInstance().enemys)
            {
                while (!enemy.IsCounterFinish())
                {
                    yield return null;
                }
            }
        }

        // The saver wait applies only while the player is still alive.
        if(EL_Singleton<DeckManager>.GetInstance().IsGameOver() == false)
        {
            while (EL_Singleton<DeckManager>.GetInstance().IsSaverArrive())
            {
                yield return null;
            }
		}
		

        // Windowを戻す
        float time = 0.3f;
        if (sSkillCard.GetSpecialSkillType() == SkillData.Type.Attack)
        {
            time = 0.5f;
        }

        if (state == State.Quiz)
        {
            Panel.transform.localPosition = Vector3.zero;
            Panel.animation.Play("In");
            iTween.MoveTo(EL_Singleton<DeckManager>.GetInstance().gameObject, iTween.Hash("y", 130, "islocal", true, "time", time, "easetype", iTween.EaseType.easeInOutQuad, "oncomplete", "OnCompleteReturnFromSpecialSkill"));

            if (EL_Singleton<GameManager>.GetInstance().IsDefender())
            {
                m_raidCamCtrl.PlayAnim(RaidCameraCtrl.CameraType.Quiz, Vector3.zero, Vector3.zero, null);
            }
            else
            {
                iTween.MoveTo(EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject, iTween.Hash("position", new Vector3(0, 0, -16.5f), "islocal", true, "time", time));
                iTween.RotateTo(EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject, iTween.Hash("rotation", new Vector3(12.5f, 0, 0), "islocal", true, "time", time));
            }
        }
        else if (state == State.GenreSelect)
        {
            iTween.MoveTo(EL_Singleton<DeckManager>.GetInstance().gameObject, iTween.Hash("y", -35, "islocal", true, "time", time, "easetype", iTween.EaseType.easeInOutQuad, "oncomplete", "OnCompleteReturnFromSpecialSkill"));

            if (EL_Singleton<GameManager>.GetInstance().IsDefender())
            {
                m_raidCamCtrl.PlayAnim(RaidCameraCtrl.CameraType.Default, Vector3.zero, Vector3.zero, null);
            }
            else
            {
                PlayCameraToDefault();
            }
        }
        iTween.MoveTo(AnswerWindow.gameObject, iTween.Hash("position", pos_AnswerWindow, "islocal", true, "time", time));

		EL_Singleton<EnemyManager>.GetInstance().RotateEnemy( 0, time, iTween.EaseType.easeInOutQuad);
        
        if(EL_Singleton<QuestManager>.GetInstance().state == QuestManager.State.Quest_Event && EL_Singleton<EnemyManager>.GetInstance().GetEventEnemyHp() == 1) {
			state = State.Tutorial;
			GenTalkObject();
			EL_Singleton<TalkManager>.GetInstance().Open("event_boss_surprise",gameObject,OnClosedTutorial,true);
		}
        
        // ダメージを送信
        if (EL_Singleton<GameManager>.GetInstance().IsDefender() && m_localTurnDamage.Count > 0)
        {
            m_webSocket.SendAttackDamage(m_localTurnDamage);
            m_localTurnDamage.Clear();

            // 怒り敵ならここで判定
            RaidCheckAngryModeTiming();
        }
    }

    /// <summary>
    /// Turns on the angry-mode UI and effect when the enemy manager reports the timing.
    /// </summary>
    public void  RaidCheckAngryModeTiming()
    {
        if (EL_Singleton<EnemyManager>.GetInstance().CheckAngryModeTiming())
        {
            m_raidUI.SetAngryMode(true);
            EL_Singleton<EnemyManager>.GetInstance().enemys[0].RaidEnemyCtrl.AddAngryEffect();
        }
    }

    /// <summary>
    /// Called by the deck's return tween.
    /// </summary>
    private void OnCompleteReturnFromSpecialSkill()
	{
		EL_Singleton<DeckManager>.GetInstance().SetEnableAllCardButton(true);
	}
    #endregion
	
	public List<GameObject> GetSSAnswerTargetList()
	{
		// Null when no quiz is active.
		return (m_question != null) ? m_question.GetSSAnswerTargetList() : null;
	}
	
	public void Correct()
	{
		if( m_question != null )
		{
			m_question.Correct();
		}
	}
	
	/// <summary>
	/// Recolours all panels behind a flash. With _attr below 0 each panel rolls 0–99: below
	/// rand_3color gives 6, below rand_3color + rand_2color gives 3–5, otherwise 0–2; with 10 and
	/// 30, a roll of 25 gives two colours. Otherwise every panel gets _attr. OnFlashed repaints
	/// after the 0.1 s flash.
	/// </summary>
	public void ChangeQuizAttr( int _attr, int rand_2color, int rand_3color )
	{
		flasher = (GameObject)Instantiate( Resources.Load( "Prefabs/Battle/Effect/SS_Flasher" ) );
		flasher.transform.parent = AnswerWindow.transform;
		flasher.transform.localPosition = new Vector3( 0, 0, -100 );
		flasher.transform.localScale = new Vector3( 0, 0, 0 );
		iTween.ScaleTo( flasher.gameObject, iTween.Hash(	"scale", new Vector3( 5, 3, 1 ), "islocal", true, "time", 0.1, 
														"oncomplete", "OnFlashed", "oncompletetarget", gameObject ) );
		
		if( _attr < 0 )
		{
			for( int i = 0; i < m_genrePanel.Length; i++ )
			{
				int rand = UnityEngine.Random.Range( 0, 100 );
				if( rand < rand_3color )	// 三色
				{
					quiz[ i ].data.attr = 6;
				}
				else if( rand < ( rand_3color + rand_2color ) )	// 二色
				{
					quiz[ i ].data.attr = UnityEngine.Random.Range( 0, 3 ) + 3;
				}
				else	// 一色
				{
					quiz[ i ].data.attr = UnityEngine.Random.Range( 0, 3 );
				}
			}
		}
		else
		{
			for( int i = 0; i < m_genrePanel.Length; i++ )
			{
				quiz[ i ].data.attr = _attr;
			}
		}
	}
	
	/// <summary>
	/// Repaints each panel from its quiz attribute and gives it a flash, a spin and a small bounce
	/// back to its position.
	/// </summary>
	private void OnFlashed()
	{
		for( int i = 0; i < m_genrePanel.Length; i++ )
		{
            exSprite spr = m_genrePanel[i].transform.FindChild("GenreSphere").GetComponent<exSprite>();
			exAtlas atlas = spr.atlas;
			spr.SetSprite( atlas, atlas.GetIndexByName( "genre_Sphere" + ATTRIBUTE_FILENAME[ quiz[ i ].data.attr ] ), false );
			spr.Commit();
			
			spr = m_genrePanel[ i ].transform.FindChild( "GenreCircle" ).GetComponent<exSprite>();
			spr.SetSprite( spr.atlas, spr.atlas.GetIndexByName( "genre_Circle" + ATTRIBUTE_FILENAME[ quiz[ i ].data.attr ] ), false );
			spr.Commit();
			
			PlaySphereFlash( i );
			PlayRotationGenreSphere( i );
			
			Vector3 pressPos = m_genrePanel[ i ].transform.position;
			m_genrePanel[ i ].transform.position += new Vector3( 0, -10, 0 );
			iTween.MoveTo( m_genrePanel[ i ].gameObject, iTween.Hash( "position", pressPos, "looptype", iTween.LoopType.none, "time", 0.25, 
			"easetype", iTween.EaseType.easeOutBack ) );
		}
		Destroy( flasher );
        flasher = null;
    }

    /// <summary>
    /// Runs the poison step: enemy poison outside defence first tilts the camera and waits for it;
    /// from defence the camera is already tilted, so only 0.7 s is waited; card poison alone
    /// applies at once; no poison ends the turn.
    /// </summary>
    private void SetupPoisonState()
    {
        bool playCamera = false;
        bool hasPoison = false;
        
        if (EL_Singleton<EnemyManager>.GetInstance().PoisonEnemyExists())
        {
            hasPoison = true;
            if (state != State.Deffence)
            {
                playCamera = true;
            }
            
        }

        if (EL_Singleton<DeckManager>.GetInstance().PoisonCardExists())
        {
            hasPoison = true;
        }

        if (playCamera)
        {
            iTween.MoveTo(EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject, iTween.Hash("y", 4, "z", -11, "time", 0.7f, "easetype", iTween.EaseType.easeInOutQuart, "oncomplete", "OnCompletePoisonCamera", "oncompletetarget", gameObject ));
            iTween.RotateTo(EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject, iTween.Hash("x", 23, "time", 0.7f, "easetype", iTween.EaseType.easeInOutQuart));
            state = State.PoisonWait;
        }
        else if(hasPoison)
        {
            if (state == State.Deffence)
            {
                StartCoroutine(Utils.WaitForSecondsCallback(0.7f, ()=> OnCompletePoisonCamera()));
                state = State.PoisonWait;
                
            }
            else
            {
                OnCompletePoisonCamera();
            }

        }
        else
        {
		    if (EL_Singleton<GameManager>.GetInstance().IsDefender())
		    {
                EL_Singleton<DeckManager>.GetInstance().RaidBuffCountEnemyAttacked();
		    }
            state = State.TurnEnd;
        }
    }

    /// <summary>
    /// Applies poison to both sides and gives the Poison state 1 s.
    /// </summary>
    private void OnCompletePoisonCamera()
    {
        EL_Singleton<EnemyManager>.GetInstance().PoisonDamage();
        EL_Singleton<DeckManager>.GetInstance().PoisonDamage();
        SoundManager.GetInstance().Play(SoundManager.SE.Damage, -1);

        effectTime = 0;
        state = State.Poison;

    }

    /// <summary>
    /// Regeneration cards heal and get 1 s; otherwise straight to poison.
    /// </summary>
    private void SetupRegenerationState()
    {
        if (EL_Singleton<DeckManager>.GetInstance().RegenerationCardExists())
        {
            EL_Singleton<DeckManager>.GetInstance().DoRegeneration();
            SoundManager.GetInstance().Play(SoundManager.SE.Recovery, -1);

            effectTime = 0;
            state = State.Regeneration;
        }
        else
        {
            SetupPoisonState();
        }
    }

    #region ポーズメニュー
    /// <summary>
    /// Only during a quiz or genre selection; the Menu state keeps the quiz clock running.
    /// </summary>
    private void OnMenuPressed( EX2D_Button button )
    {
        if (state != State.Quiz && state != State.GenreSelect)
        {
            return;
        }

        state_backup = state;
        state = State.Menu;

        cnt = 0;

        retireMenu = (GameObject)Instantiate(Resources.Load("Prefabs/System/RetireMenu"));
        retireMenu.transform.parent = transform;
        retireMenu.transform.localPosition = new Vector3(0, 0, -200);
        retireMenu.GetComponent<RetireMenu>().Init();
    }

    /// <summary>
    /// Confirms with a YES/NO dialog built from the INVALID_OPERATION_SHUFFLEMENU code.
    /// </summary>
    private void OnShufflePressed(EX2D_Button button)
    {
        if (state != State.GenreSelect)
        {
            return;
        }

        state_backup = state;
        state = State.Shuffle;
        DialogManager.GetInstance().InvokeNetworkErrorDialog(
            DialogManager.Type.YESNO, 
            (int)Game.Error.Code.INVALID_OPERATION_SHUFFLEMENU, 
            OnClosedShuffleDialog
        );
        if (EL_Singleton<GameManager>.GetInstance().IsDefender())
        {
            DialogManager.GetInstance().GetDialog().gameObject.transform.localPosition = DialogPosition;
        }

    }

    /// <summary>
    /// YES gives up the selection and goes straight to the enemy's attack.
    /// </summary>
    private void OnClosedShuffleDialog(int _result)
    {
        if (_result == (int)DialogManager.Result.YES)
        {
            state = State.Deffence;
            effectTime = 0f;
        }
        else if (_result == (int)DialogManager.Result.NO)
        {
            state = state_backup;
        }
    }
    #endregion

	/// <summary>
	/// Revives everyone and gives Resurrection 1 s before a new turn.
	/// </summary>
	public void SetResurrectionAll()
	{
		state = State.Resurrection;
		EL_Singleton<DeckManager>.GetInstance().SetResurrectionAll();
		effectTime = 1f;
		PlayersStatus.GetInstance().SaveAllPlayerStatus(false);
	}

	/// <summary>
	/// Clears buffs and reports the retire for the quest mode; connectMode RETIRE lets the error
	/// dialog resend it.
	/// </summary>
	public void RetireQuest()
	{
		// バフ・デバフの消滅
		EL_Singleton<DeckManager>.GetInstance().DestroyBuffAll();
		EL_Singleton<EnemyManager>.GetInstance().DestroyBuffAll();
		PlayersStatus.GetInstance().ClearEnemyBuffData();

		connectMode = CONNECT_MODE.RETIRE;
        switch(GameManager.GetInstance().GetQuestMode())
        {
            default:
            	NetworkRequestManager.GetInstance().requestBattleLogSendResult( false, PlayersStatus.GetInstance().quizLog, string.Empty, string.Empty, 0, new ArrayList(), DelegateRetire );
                break;
            
            case GameManager.QUEST_MODE.PVN:
				QuestManager.GetInstance().RequestLoseResult(QuestManager.LoseType.Retire);
                break;

        	case GameManager.QUEST_MODE.EVENT:
				NetworkRequestManager.GetInstance().requestEventDungeonLogSendResult( false, PlayersStatus.GetInstance().quizLog, string.Empty, string.Empty, 0, new ArrayList(), DelegateRetire );
                break;
        }
	}

	/// <summary>
	/// On success leaves for the raid battle, guild or area scene; errors show an OK dialog.
	/// </summary>
	private void DelegateRetire( int result, RewardData _qReward, RewardData _sReward, RewardData _aReward, RewardData _tReward, RewardAdData _adData, UserStatusData _user, ArrayList levelDataList )
	{
	    if (result < 0)
	    {
            Debug.LogError("Fatal error:");
	        OpenNetworkErrorDialog(result);
            return;
	    }
		
		GameManager.GetInstance().SetGotoOutGame(true);
        if (EL_Singleton<GameManager>.GetInstance().IsDefender())
        {
            EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.RAID_BATTLE);
            WorkManager.GetInstance().ReleaseAllWorks();
        }
        else
        {
            EL_Singleton<GameManager>.GetInstance().ChangeScene(EL_Singleton<GameManager>.GetInstance().GetQuestMode() == GameManager.QUEST_MODE.PVN ? GameManager.SceneState.GUILD_MAIN : GameManager.SceneState.AREA);
        }
	}

    /// <summary>
    /// Raid dialogs are moved to DialogPosition.
    /// </summary>
    private void OpenNetworkErrorDialog(int result)
    {
        DialogManager.GetInstance().InvokeNetworkErrorDialog(DialogManager.Type.OK,
            result,
            DelegateCloseNetworkErrorDialog
        );
        if (EL_Singleton<GameManager>.GetInstance().IsDefender())
        {
            DialogManager.GetInstance().GetDialog().gameObject.transform.localPosition = DialogPosition;
        }
    }

	private void OpenNetworkErrorDialogYesNo(int result)
	{
		DialogManager.GetInstance().InvokeNetworkErrorDialog(DialogManager.Type.YESNO,
			result,
			DelegateCloseNetworkErrorDialog
		);
        if (EL_Singleton<GameManager>.GetInstance().IsDefender())
        {
            DialogManager.GetInstance().GetDialog().gameObject.transform.localPosition = DialogPosition;
        }
	}
	
    /// <summary>
    /// Counts closes since the last reset: the fifth one (count 4, over 3) resets and goes to the
    /// fatal scene. Otherwise YES resends the request named by connectMode and NO goes to the fatal
    /// scene.
    /// </summary>
    private void DelegateCloseNetworkErrorDialog( int _result )
    {
		Debug.Log( string.Format( "\n\n!!! QuizManager DelegateCloseNetworkErrorDialog({0})\n\n", connectMode ) );
		if(nerErrorCount > 3)
		{
			nerErrorCount = 0;
            GameManager.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
			return;
		}
		nerErrorCount++;
		
        if (_result == (int)DialogManager.Result.YES)
		{
			switch( connectMode )
			{
			case CONNECT_MODE.QUIZ:
			    NetworkRequestManager.GetInstance().requestAdditionalQuiz(EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData().id, PlayersStatus.GetInstance().quizLog, DelegateAddionalQuiz);
				break;
			case CONNECT_MODE.RETIRE:
                switch(EL_Singleton<GameManager>.GetInstance().GetQuestMode())
                {
                    default:
                	    NetworkRequestManager.GetInstance().requestBattleLogSendResult( false, PlayersStatus.GetInstance().quizLog, string.Empty, string.Empty, 0, new ArrayList(), DelegateRetire );
                        break;
                    
                    case GameManager.QUEST_MODE.PVN:
                        QuestManager.GetInstance().RequestLoseResult(QuestManager.LoseType.Retire);
                        break;

                    case GameManager.QUEST_MODE.EVENT:
                	    NetworkRequestManager.GetInstance().requestEventDungeonLogSendResult( false, PlayersStatus.GetInstance().quizLog, string.Empty, string.Empty, 0, new ArrayList(), DelegateRetire );
					    break;
					}
				break;
			}
		}
		else if( _result == (int)DialogManager.Result.NO )
		{
		    GameManager.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                
		}
    }
    
    public int GetActiveAnswersNum()
    {
        return ( m_question != null ) ? m_question.GetActiveAnswersNum() : 0;
    }
    
    /// <summary>
    /// An Answer skill needs some active answer that is not correct.
    /// </summary>
    public bool IsValidSpecialSkillAnswer()
    {
        return ( m_question != null ) ? ( m_question.GetActiveAnswersNum() > m_question.GetCorrectAnswersNum() ) : false;
    }
    
    /// <summary>
    /// Fetches good-genre quizzes; errors offer a retry, with NO going fatal. The list is prepared
    /// as InitQuizDataList does, replaces goodGenreQuizStack, the sent log is cleared and callback
    /// runs.
    /// </summary>
    public void RequestGoodGenreQuizData(Action callback)
    {
		NetworkRequestManager.GoodGenreQuizDelegate callbackDelegate = (int _result, ArrayList _list) =>
		{
	        if (_result < 0)
	        {
				DialogManager.GetInstance().InvokeNetworkErrorDialog( DialogManager.Type.YESNO, _result,
					(int __result) =>
					{
	                    if (__result == (int)DialogManager.Result.NO)
						{
							GameManager.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
						}
						else
						{
		    				RequestGoodGenreQuizData(callback);
	                    }
					}
				);

                if (EL_Singleton<GameManager>.GetInstance().IsDefender())
                {
                    DialogManager.GetInstance().GetDialog().gameObject.transform.localPosition = DialogPosition;
                }
	            return;
	        }

	        foreach (QuizData quizData in _list)
	        {
	            quizData.text = quizData.text.Replace("@@", "\n");
	            quizData.state = QuizData.State.NotAppear;
	            if (!EL_Singleton<GameManager>.GetInstance().IsDefender())
	            {
	                quizData.attr = -1;
	            }
	        }
	        
	        goodGenreQuizStack = _list;
			PlayersStatus.GetInstance().quizLog.Clear();
			callback();
		};

		NetworkRequestManager.GetInstance().requestGoodGenreQuiz(EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData().id, PlayersStatus.GetInstance().quizLog, callbackDelegate);
    }
    
    /// <summary>
    /// Plays the flash, then rebuilds the panels after 0.6667 s.
    /// </summary>
    public void ApplyGoodGenreQuiz()
    {
        goodGenreFlashObject = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/SS_GoodGenreFlash"));
        goodGenreFlashObject.transform.parent = AnswerWindow.transform;
        goodGenreFlashObject.transform.localPosition = new Vector3(0, 0, -100);
        goodGenreFlashObject.transform.localScale = Vector3.one;
        
		StartCoroutine( Utils.WaitForSecondsCallback( 0.6667f, OnGoodGenreFlashed ) );
    }
    
    /// <summary>
    /// Clearing every slot and marking every quiz not shown makes SetupGenreEntry refill all four
    /// from GetQuizData, which lists good-genre quizzes first.
    /// </summary>
    private void OnGoodGenreFlashed()
    {
        for (int i = 0; i < quiz.Length; i++)
        {
            quiz[i].data = null;
            quiz[i].stackId = -1;
        }
        
        foreach(QuizData data in GetQuizData())
		{
			data.state = QuizData.State.NotAppear;
		}
		
        SetupGenreEntry();
        Destroy(goodGenreFlashObject);
    }
    
    /// <summary>
    /// Builds a new list on each call, good-genre quizzes first; changes to the list itself do not
    /// reach the pools, but the QuizData objects are shared.
    /// </summary>
    private ArrayList GetQuizData()
    {
        ArrayList data = new ArrayList();

        if (goodGenreQuizStack != null)
        {
            data.AddRange(goodGenreQuizStack);
        }
        
        data.AddRange(quizStack);
        return data;
    }
    
    /// <summary>
    /// Removes the quiz from both pools.
    /// </summary>
    private void RemoveQuizData(QuizData quiz)
    {
        if (goodGenreQuizStack != null)
        {
            goodGenreQuizStack.Remove( quiz );
        }
        
        quizStack.Remove(quiz);
    }
    
    /// <summary>
    /// Restores the good-genre pool from the saved JSON array; an empty or missing value leaves it
    /// as it was.
    /// </summary>
    public void LoadGoodGenreQuizData()
    {
        string json = Game.SaveData.GetString("GOOD_GENRE_QUIZ_DATA", string.Empty);
        if(string.IsNullOrEmpty(json) == false)
        {
        	JSONObject decryptedObject = new JSONObject(json);
            if (decryptedObject != null)
            {
                ArrayList result = new ArrayList();
                foreach(JSONObject obj in decryptedObject.list)
                {
                    QuizData quizData = new QuizData();
                    quizData.JsonToQuizData(obj);
                    result.Add(quizData);
                }
                goodGenreQuizStack = result;
            }
        }
    }

    /// <summary>
    /// Saves the colour deck as {"index": n, "stack": [...]} for LoadSingleColorStackFromJson.
    /// </summary>
    public JSONObject SingleColorStackToJson()
    {
        JSONObject jsonObject = new JSONObject(JSONObject.Type.OBJECT);

        jsonObject.AddField("index", singleColorStackIndex);

        JSONObject stackArray = new JSONObject( JSONObject.Type.ARRAY );
        foreach ( int stackColor in singleColorStack )
        {
            stackArray.AddField(stackColor);
        }
        jsonObject.AddField("stack", stackArray);

        return jsonObject;
    }

    /// <summary>
    /// Restores the colour deck, building a fresh one when data is missing, the index is at or past
    /// the end of the stack, or any entry is not 0, 1 or 2. For a 12-entry stack, index 12 is
    /// rejected.
    /// </summary>
    public void LoadSingleColorStackFromJson(JSONObject json)
    {
        if (json == null || json.type == JSONObject.Type.NULL)
        {
            Debug.LogWarning("SingleColorQuizStack Load Failed. No Data");
            InitSingleColorStack();
            return;
        }
        JSONObject stackArray = json.GetField("stack");
        singleColorStackIndex = json.GetInt("index", 0);

        if (stackArray.list.Count <= singleColorStackIndex)
        {
            Debug.LogWarning("SingleColorQuizStack Load Failed. stackArray.list.Count <= singleColorStackIndex");
            InitSingleColorStack();
            return;
        }

        singleColorStack = new int[stackArray.list.Count];

        for ( int i = 0; i < singleColorStack.Length; ++i )
        {
            JSONObject obj = (JSONObject)stackArray.list[ i ];
            var stack = (int)obj.n;

            if (stack != 0 && stack != 1 && stack != 2)
            {
                Debug.LogWarning("SingleColorQuizStack Load Failed. Color is unusal.");
                InitSingleColorStack();
                return;
            }

            singleColorStack[i] = stack;
        }
    }

    /// <summary>
    /// Raid only: a tap on a party member shows its name.
    /// </summary>
    private void PartyMemberTapCheck()
    {
        if (!EL_Singleton<GameManager>.GetInstance().IsDefender())
        {
            return;
        }

        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                RaidBattleUserCtrl member = hit.transform.GetComponent<RaidBattleUserCtrl>();
                if (member != null)
                {
                    member.showName();
                }
            }
        }
    }
    
	bool enemyPushed = false;
	/// <summary>
	/// Opens enemy info only when both the press and the release hit an enemy; enemyPushed keeps
	/// the press result until release.
	/// </summary>
	void EnemyTapCheck()
	{
		if( Input.GetMouseButtonDown( 0 ) )
		{
			enemyPushed = false;
	        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
	        RaycastHit hit;
	        if(Physics.Raycast(ray, out hit)){
	        	Enemy enemy = hit.transform.GetComponent<Enemy>();
	        	if(enemy != null){
	        		enemyPushed = true;
	        	}
	        }
		}
        if( Input.GetMouseButtonUp( 0 ) && enemyPushed  )
        {
	        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
	        RaycastHit hit;
	        if(Physics.Raycast(ray, out hit)){
	        	Enemy enemy = hit.transform.GetComponent<Enemy>();
	        	if(enemy != null){
	                OpenEnemyInfoDialog(enemy);
	        	}
	        }
	    }
	}
	
	/// <summary>
	/// Opens a dialog with the enemy's name, breed and attribute; closing restores the interrupted
	/// state.
	/// </summary>
	public void OpenEnemyInfoDialog(Enemy enemy)
	{

        state_backup = state;
        state = State.EnemyInfoDialog;

        GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
        obj.transform.parent = GameManager.GetInstance().GuiManager.transform;
        obj.transform.localPosition = DialogPosition;
        DialogManager.GetInstance().SetOnCloseCompleteDelegate(DelegateClosedEnemyInfoDialog);
        DialogManager.GetInstance().SetAutoDestroy(true);

		string attr = Utils.AttributeToText(enemy.param.attr);
		string text = string.Format(GameString.GetString("ENEMY_INFO_FORMAT"), enemy.param.breedName, attr);
		DialogManager.GetInstance().SetDialogInfo(1, enemy.param.name, text);
		SoundManager.GetInstance().Play( SoundManager.SE.Decide, -1 );
	}
	
    private void DelegateClosedEnemyInfoDialog(int _result)
    {
            state = state_backup;
    }


    #region RAID_BATTLE
    /// <summary>
    /// Plays at most one queued party attack every 0.5 s: a frame that plays one, or finds none,
    /// rearms the wait.
    /// </summary>
    private void RaidBattlePartyAttack()
    {
        if (m_raidAtkTime > 0.0f)
        {
            m_raidAtkTime -= Time.deltaTime;
        }
        else
        {
            RaidBattleQueue.CommandDataAttack commandData = (RaidBattleQueue.CommandDataAttack)m_raidQue.DequePartyAttackData();
            if (commandData != null)
            {
                RequestMemberAttack(commandData);
            }
            m_raidAtkTime = 0.5f;
        }
    }

    /// <summary>
    /// Stun is taken from the first damage entry only.
    /// </summary>
    private void RequestMemberAttack(RaidBattleQueue.CommandDataAttack data)
    {
        m_partyManager.SetAttack(data.memberID, data);
        Debug.Log("#### Data Member Damage count : " + data.damage.Count);
        if (data.damage.Count > 0)
        {
            EL_Singleton<EnemyManager>.GetInstance().enemys[0].AddStunValue(data.damage[0].stun);
        }
    }

    /// <summary>
    /// Members still in the party attack queue keep their death queued until their attack plays;
    /// the others die now.
    /// </summary>
    private void RaidBattlePartyDie()
    {
        Queue<RaidBattleQueue.CommandData> deathDataList = new Queue<RaidBattleQueue.CommandData>();
        RaidBattleQueue.CommandData[] attackData = m_raidQue.GetPartyAttackList();

        // 死亡ユーザーを集める
        RaidBattleQueue.CommandData dieData = null;
        while ((dieData = m_raidQue.DequePartyDieData()) != null)
        {
            bool hasAttackBefore = false;

            // アタックモーションをしているなら
            for (int i = 0; i < attackData.Length; ++i)
            {
                if (dieData.memberID == attackData[i].memberID)
                {
                    hasAttackBefore = true;
                    break;
                }
            }

            // モーションから戻すならリストに入れたものをあとからエンキューする
            if (hasAttackBefore)
            {
                deathDataList.Enqueue(dieData);
            }
            // モーションさせてない場合は死亡処理
            else
            {
                m_partyManager.SetDie(dieData.memberID);
            }
        }

        // 残しておいた死亡シーケンスをキューに再登録
        foreach (RaidBattleQueue.CommandData data in deathDataList)
        {
            m_raidQue.EnquePartyDie(data);
        }
    }

    /// <summary>
    /// Drains the async queue; a login or logout for a member with an attack still queued, or a
    /// login whose AddUser call returns false, goes back into the queue for a later call.
    /// </summary>
    private void CheckRaidAsyncCommand()
    {
        Queue<RaidBattleQueue.CommandData> retryList = new Queue<RaidBattleQueue.CommandData>();
        RaidBattleQueue.CommandData asyncData = null;
        while ((asyncData = m_raidQue.DequeAsyncData()) != null)
        {
            bool isLatencyPenalty = true;
            switch (asyncData.type)
            {
                case RaidBattleQueue.Command.Login:
                    // 攻撃レイテンシ待ち
                    if (CheckAttackLatency(asyncData.memberID))
                    {
                        isLatencyPenalty = false;
                        break;
                    }

                    RaidBattleQueue.CommandDataLogin loginData = (RaidBattleQueue.CommandDataLogin)asyncData;
                    // AddUser's return value decides whether the login is consumed or retried
                    // later. The finish and answer lists get an entry only for a member ID that
                    // is not yet a key, so a repeated login keeps what was recorded.
                    isLatencyPenalty = m_partyManager.AddUser(loginData.memberID, loginData.loginTime, m_webSocket.GetMemberList().MemberList.Count, (damage) =>
                    {
                        Enemy.Damage d = new Enemy.Damage();
                        
                        if (damage.type == 3)
                        {
                            d.effectType = Enemy.Damage.EffectType.AttrNone;
                        }
                        else if(damage.type == 4)
                        {
                            d.effectType = Enemy.Damage.EffectType.AttrNone;
                        }
                        else if( damage.type == 2 )
                        {
							d.effectType = Enemy.Damage.EffectType.Poison;
                        }
                        else
                        {
                        	d.effectType = Enemy.Damage.EffectType.L;
                        }
                        		
                        d.attr = damage.attr;
                        d.card = null;
                        d.val = damage.damage;

                        EL_Singleton<EnemyManager>.GetInstance().enemys[0].AddExternalConstDamage(d);
                    }, () =>
                    {
                    }
                    );
                    
                    if (!m_raidFinishList.ContainsKey(asyncData.memberID))
                    {
                        m_raidFinishList.Add(asyncData.memberID, false);
                        m_raidAnswerList.Add(asyncData.memberID.ToString(), new RaidAnswerData());
                    }
                    
                    break;
                case RaidBattleQueue.Command.Logout:
                    // 攻撃レイテンシ待ち
                    if (CheckAttackLatency(asyncData.memberID))
                    {
                        isLatencyPenalty = false;
                        break;
                    }

                    LogoutMember(asyncData.memberID);
                    break;
                case RaidBattleQueue.Command.Continue:
                    m_partyManager.SetContinue(asyncData.memberID, () =>
                    {
                        EL_Singleton<DeckManager>.GetInstance().SetRaidMemberContinue();
                    });
                    break;
            }
            if (!isLatencyPenalty)
            {
                retryList.Enqueue(asyncData);
            }
        }

        foreach (RaidBattleQueue.CommandData data in retryList)
        {
            m_raidQue.EnqueAsync(data);
        }
    }

    /// <summary>
    /// True when the member has a queued party attack.
    /// </summary>
    private bool CheckAttackLatency(long memberID)
    {
        RaidBattleQueue.CommandData[] list = m_raidQue.GetPartyAttackList();
        for (int i = 0; i < list.Length; i++)
        {
            RaidBattleQueue.CommandDataAttack data = (RaidBattleQueue.CommandDataAttack)list[i];
            if (data.memberID == memberID)
            {
                return true;
            }
        }
        return false;
    }
    
    // 部屋を閉じた完了
    private void OnRoomCloseComplete(int _result, RaidCloseRoomData _data)
    {
        // Errors retry after the OK dialog; success tells the room, finishes the raid and starts
        // Win.
        if (_result < 0)
        {
            DialogManager.GetInstance().InvokeNetworkErrorDialog(DialogManager.Type.OK,
                _result,
                (_ret) =>
                {
                    NetworkRequestManager.GetInstance().RequestRaidCloseRoom(OnRoomCloseComplete);

                }
            );
            if (EL_Singleton<GameManager>.GetInstance().IsDefender())
            {
                DialogManager.GetInstance().GetDialog().gameObject.transform.localPosition = DialogPosition;
            }
        }
        else
        {
            m_webSocket.SendRoomClosed();
            FinishRaidBattle();
            state = State.Win;
        }

    }

    private void BootEmotion(RaidBattleQueue.CommandDataShout _shoutData)
    {
        m_raidUI.SetShout(GetPlayerNoFromMemberID(_shoutData.memberID), _shoutData.emoType);
    }

    /// <summary>
    /// Wraps round: with 3 selectors, index 2 goes to 0.
    /// </summary>
    private void NextGenreSelecter()
    {
        m_genreSelectNo = (m_genreSelectNo + 1) % m_raidGenreSelector.Count;
    }

    /// <summary>
    /// Member's place in the selector list, or 0 when unknown.
    /// </summary>
    private int GetPlayerNoFromMemberID(long _memberID)
    {
        for (int i = 0; i < m_raidGenreSelector.Count; i++)
        {
            if (m_raidGenreSelector[i].memberID == _memberID)
            {
                return i;
            }
        }

        Debug.Log("Unknown Player No... : " + _memberID);
        return 0;
    }

    private int pollingGenreSelect()
    {
        return m_raidGenreNo;
    }

    /// <summary>
    /// -1 while any member, this player included, has not answered; 1 once all have.
    /// </summary>
    private int pollingMemberAnswer()
    {
        foreach (RaidAnswerData data in m_raidAnswerList.Values)
        {
            if (data.answerNo == -1)
            {
                return -1;
            }
        }

        return 1;
    }

    /// <summary>
    /// Removes a member everywhere. If the removed selector came before the current one, the index
    /// steps back so it still points at the same member: [A, B, C] with C current at 2 loses B and
    /// the index becomes 1. Removing the last entry while it was current wraps to 0.
    /// </summary>
    private void LogoutMember(long _memberID)
    {
        m_partyManager.DelUser(_memberID);
        m_raidFinishList.Remove(_memberID);
        m_raidAnswerList.Remove(_memberID.ToString());

        for (int i = 0; i < m_raidGenreSelector.Count; ++i)
        {
            if (m_raidGenreSelector[i].memberID == _memberID)
            {
                m_raidGenreSelector.RemoveAt(i);
                if (m_genreSelectNo > i)
                {
                    m_genreSelectNo--;
                }

                if (m_genreSelectNo >= m_raidGenreSelector.Count)
                {
                    m_genreSelectNo = 0;
                }
            }
        }
    }

	// 回答者が自分か問う
	private bool CheckSelectorMyself()
	{
        // True when this player must choose the genre.
        return m_raidGenreSelector[m_genreSelectNo].memberID == m_webSocket.GetMyID();
	}

    #endregion

    /// <summary>
    /// Simulates this player's damage for the room, each hit with stun 1 and type 1; comboNum + 1
    /// counts this answer.
    /// </summary>
    private List<RaidDamageInfo> RaidGetAttackDamages()
    {
        List<RaidDamageInfo> attackDamageList = new List<RaidDamageInfo>();
            
        RaidDamageSimulator sim = new RaidDamageSimulator();
        RaidDamageSimulator.Damage[] damageList = sim.SimulateAttack((timeState == TimeState.Excellent), EL_Singleton<QuestManager>.GetInstance().comboNum + 1, currentAttr);

        Debug.Log("##### Raid damage : " + damageList.Length);
        foreach (RaidDamageSimulator.Damage tmpDamage in damageList)
        {
            RaidDamageInfo info = new RaidDamageInfo();
            info.attr = tmpDamage.attr;
            info.damage = tmpDamage.damage;
            info.stun = 1;
            info.type = 1;

            attackDamageList.Add(info);
        }

        return attackDamageList;
    }

    #region Raid Panel Change

    private void PlayRaidPanelChangeAnim()
    {
        StartCoroutine("RaidPanelChangeCtrl");
    }

    /// <summary>
    /// Timeline: fade out 0.2 s and back in on the member's camera, wait 0.9 s, launch the ball,
    /// wait 1 s, fade out 0.2 s, restore the default camera and fade back in.
    /// </summary>
    private IEnumerator RaidPanelChangeCtrl()
    {
            // フェードアウト
            FaderManager.GetInstance().FadeOut(FaderManager.TYPE.MASKING_MENU, 0.2f, Color.black, null );
            yield return new WaitForSeconds(0.2f);
            // フェードイン
            FaderManager.GetInstance().FadeIn(FaderManager.TYPE.MASKING_MENU, 0.2f, Color.black, null);
            m_raidUI.SetActiveEnemyUI(false);
            
            // メンバーのカメラに固定
            m_partyManager.SetPanelChange(m_raidPanelChange[0].memberID, 0);
            m_raidCamCtrl.PlayMatCameraSS(m_partyManager.GetMemberPos(m_raidPanelChange[0].memberID), m_partyManager.GetMemberRot(m_raidPanelChange[0].memberID), null);

            yield return new WaitForSeconds(0.4f + 0.5f);
            // 中間時点

            // パネル演算
            ChangePanelAnimation();
            
            yield return new WaitForSeconds(0.5f + 0.5f);
            // フェードアウト
            FaderManager.GetInstance().FadeOut(FaderManager.TYPE.MASKING_MENU, 0.2f, Color.black, null );
            yield return new WaitForSeconds(0.2f);

            // 元々のカメラに再固定
            EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.localPosition = new Vector3(0f, 1.2f, -16.08f);
            EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.localRotation = Quaternion.Euler(new Vector3(13f, 0f, 0f));
                m_raidUI.SetActiveEnemyUI(true);
            // フェードイン
            FaderManager.GetInstance().FadeIn(FaderManager.TYPE.MASKING_MENU, 0.2f, Color.black, null);
            yield return new WaitForSeconds(0.2f);
    }
    
	/// <summary>
	/// Sends a ball from the GUI manager's screen point to just in front of the answer window; its
	/// completion calls OnRaidPanelChangeComplete.
	/// </summary>
	private void ChangePanelAnimation() {
		GameObject answerWindowObj = EL_Singleton<QuizManager>.GetInstance().AnswerWindow;
		m_raidPanelChangeBall = ((GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/Ball"))).GetComponent<Ball>();
		Vector3 sWorldPos = EL_Singleton<GameManager>.GetInstance().GuiManager.transform.position;
		sWorldPos = new Vector3(sWorldPos.x, sWorldPos.y, 0.0f);
		sWorldPos = EL_Singleton<GameManager>.GetInstance().UICamera.ScreenToWorldPoint(sWorldPos);
		Vector3[] _points = new Vector3[]{
			sWorldPos,
			answerWindowObj.transform.position + new Vector3(0,0,-1)
		};
        m_raidPanelChangeBall.Setup(4, _points, 0.3f, "OnRaidPanelChangeComplete", gameObject, gameObject, true, 0);
	}

	/// <summary>
	/// Recolours all panels with the request's attr1, then signals RaidPanelChangeWait.
	/// </summary>
	private void OnRaidPanelChangeComplete()
	{
        EL_Singleton<QuizManager>.GetInstance().ChangeQuizAttr(m_raidPanelChange[0].data.attr1, -1, -1);
        Destroy(m_raidPanelChangeBall.gameObject);
        m_raidPanelChangeBall = null;
        m_isRaidPanelChangeEnd = true;
    }
    #endregion


    #region RAID_CO_OP_QUIZ

    /// <summary>
    /// Runs one cooperative quiz round: panels leave on the first round, the quiz appears, one
    /// character is revealed per frame while the clock runs until the quiz is settled, the result
    /// plays and the quiz is removed. Later rounds restart this coroutine until count reaches 0,
    /// which ends isAnswer.
    /// </summary>
    IEnumerator OnRaidQuiz(bool isGenreOut)
    {
        if (isGenreOut)
        {
            float time = 0.25f;
            GenreMoveOut(time);
            yield return new WaitForSeconds(time);
        }

        RaidQuizMoveIn();
        SetupRaidQuiz();

        m_raidQuizInfo.quiz.EnterAnswers();
        yield return new WaitForSeconds(0.5f);

        float textDraw = 0;
        while (true)
        {
            sysFontText.Text = QuestionText.Substring(0, (int)textDraw);
            textDraw = Mathf.Min(QuestionText.Length, textDraw + 1.0f);

            if (m_raidQuizInfo.quiz.GetCorrectState() != Quiz.CorrectState.Unsettled)
            {
                if (m_raidQuizInfo.quiz.GetCorrectState() == Quiz.CorrectState.Correct)
                {
                    m_raidQuizInfo.quiz.OnAnswer(true);
                    RaidQuizCorrectAnimation();
                    m_raidQuizInfo.syncData.answerNum++;
                }
                else
                {
                    if (!isTimeOver)
                    {
                        m_raidQuizInfo.quiz.OnAnswer(false);
                    }
                    RaidQuizIncorrectAnimation();
                }
                sysFontText.Text = QuestionText.Substring(0, QuestionText.Length);
                break;
            }

            this.time -= Time.deltaTime;
            if (this.time <= 0)
            {
                m_raidQuizInfo.quiz.Incorrect();
                isTimeOver = true;
            }
            else
            {
                UpdateTimerGauge();
            }
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForSeconds(1.5f);

        Panel.animation.Play("Out");

        m_raidQuizInfo.quiz.EscapeAnswers();
        yield return new WaitForSeconds(0.5f);
        Destroy(m_raidQuizInfo.quiz);

        m_raidQuizInfo.count--;
        if (m_raidQuizInfo.count > 0)
        {
            StartCoroutine("OnRaidQuiz", false);
        }
        else
        {
            m_raidQuizInfo.isAnswer = false;
            m_raidQuizInfo.syncData.isAnswered = true;
        }
    }
    
    /// <summary>
    /// Sends panels to x ±805 by column and disables them.
    /// </summary>
    private void GenreMoveOut(float time)
    {
		Vector3 out_point_L = new Vector3( -805, 0, 0);
		Vector3 out_point_R = new Vector3( 805, 0, 0 );
		
		Vector3[] out_point	= new Vector3[] { out_point_L, out_point_R, out_point_L, out_point_R};
        
		for(int i = 0; i < 4; i++)
		{
			iTween.MoveTo( m_genrePanel[i].gameObject, 
                iTween.Hash("position", out_point[i], "islocal", true, "time", time, "easetype", iTween.EaseType.easeInOutQuart));
			m_genrePanel[ i ].GetComponent<EX2D_Button>().ButtonEnable = false;
		}
    }
    
    /// <summary>
    /// Resets clock, bar and question panel for a cooperative round, without showing the quiz
    /// number.
    /// </summary>
    private void RaidQuizMoveIn()
    {
		Utils.DeactivateChildren( m_genreSelect, false );

        isCorrect = false;
        isTimeOver = false;
        
        time = kDefaultQuizTime;
        exSprite _spr = timeBar.GetComponent<exSprite>();
		if(timeState != TimeState.Excellent)
		{
			timeState = TimeState.Excellent;
			_spr.SetSprite( _spr.atlas, _spr.atlas.GetIndexByName( "quiz_time1" ), false );
			_spr.Commit();
		}
        _spr.width = 16;
        timeBar.transform.localScale = new Vector3(18.75f, 1.0f, 1.0f);

        Utils.DeactivateChildren( timeBar, true );

        PlayQuizCameraRaid();

        iTween.Stop( Panel );
        Panel.transform.localPosition = Vector3.zero;
        Utils.DeactivateChildren( Panel, true );
        Panel.animation.Play("In");

        Utils.DeactivateChildren( num.gameObject, false);
        timeText.Text = kDefaultQuizTime.ToString( "f2" );
        iTween.MoveTo( EL_Singleton<DeckManager>.GetInstance().gameObject, iTween.Hash( "y", 130, "islocal", true, "time", 0.3f, "easetype", iTween.EaseType.easeInOutQuad ) );
        
		sysFontText.Text = string.Empty;
    }

    private void SetupRaidQuiz()
    {
        QuizData currentQuizData = null;
        if (currentQuizData != null)
        {
            QuestionText = currentQuizData.text;
        }

        switch ((Quiz.Type)currentQuizData.type)
        {
            case Quiz.Type.Answers4:
                m_raidQuizInfo.quiz = ((GameObject)Instantiate(Resources.Load("Prefabs/Battle/Quiz_Answers4"))).GetComponent<Quiz.Answers4>();
                break;
            case Quiz.Type.MaruBatu:
                m_raidQuizInfo.quiz = ((GameObject)Instantiate(Resources.Load("Prefabs/Battle/Quiz_MaruBatu"))).GetComponent<Quiz.MaruBatu>();
                break;
            case Quiz.Type.Multi:
                m_raidQuizInfo.quiz = ((GameObject)Instantiate(Resources.Load("Prefabs/Battle/Quiz_MultiAnswers"))).GetComponent<Quiz.MultiAnswers>();
                break;
        }

        m_raidQuizInfo.quiz.transform.parent = AnswerWindow.transform;
        m_raidQuizInfo.quiz.transform.localPosition = Vector3.zero;
        m_raidQuizInfo.quiz.Setup(currentQuiz);

        if (currentQuizData != null)
        {
            GenreText.Text = genreStr[(int)currentQuizData.genre];
            DifficultyText.Text = GameString.GetString("QUIZ_DIFFCULTY") + ":" + currentQuizData.answerRatio.ToString() + "%";
        }
    }

    /// <summary>
    /// Correct-answer effects as in AnswerCollect, without counters or logs.
    /// </summary>
    private void RaidQuizCorrectAnimation()
    {
        iTween.ScaleTo(timeBar, iTween.Hash("x", 0, "time", time / 20, "easetype", iTween.EaseType.linear));
        Utils.DeactivateChildren(Collect, true);
        Collect.animation.Play();
        OnComboInvisible();

        if (this.timeState == TimeState.Excellent)
        {
            SoundManager.GetInstance().Play(SoundManager.SE.OK_1, -1);
        }
        else if (this.timeState == TimeState.Great)
        {
            SoundManager.GetInstance().Play(SoundManager.SE.OK_2, -1);
        }
        else if (this.timeState == TimeState.Good)
        {
            SoundManager.GetInstance().Play(SoundManager.SE.OK_3, -1);
        }
        else
        {
            SoundManager.GetInstance().Play(SoundManager.SE.OK_4, -1);
        }

        if ((int)this.timeState < 3)
        {
            Utils.DeactivateChildren(AnswerMessage[(int)this.timeState], true);
            AnswerMessage[(int)this.timeState].animation.Play();
        }
    }

    /// <summary>
    /// Wrong-answer effects as in AnswerIncorrect, without combo reset or logs.
    /// </summary>
    private void RaidQuizIncorrectAnimation()
    {
        if(DialogManager.GetInstance() && DialogManager.GetInstance().GetDialog())
		{
			DialogManager.GetInstance().GetDialog().ForceClose();
		}
		
		EL_Singleton<DeckManager>.GetInstance().ForceReversePosition();
		
        Enemy[] enemys = EL_Singleton<EnemyManager>.GetInstance().GetAllEnemy();
        foreach( Enemy enemy in enemys )
        {
            enemy.DeleteTargetEffect();
        }
        Utils.DeactivateChildren( InCollect, true );
        InCollect.animation.Play();
        
        SoundManager.GetInstance().Play( SoundManager.SE.NG, -1 );
    }

    #endregion

    #region RAID_BATTLE_MAIN
    /// <summary>
    /// Raid enemy timer: starts at the default plus Random.Range(-5, 5), which yields -5 to 4, so
    /// 15 gives 10 to 19 s. Counting stops while paused or stunned; at 0 an EnemyAttack command is
    /// queued, the timer resets and pauses until Deffence restarts it, and the penalty animation
    /// ends.
    /// </summary>
    private IEnumerator EnemyAttackCtrl()
    {
        m_enemyAttackTimer = m_enemyAttackDefaultTime + UnityEngine.Random.Range(-5, 5);
        while (!EL_Singleton<EnemyManager>.GetInstance().IsFinish())
        {
            if (m_enemyAttackPause || EL_Singleton<EnemyManager>.GetInstance().enemys[0].IsRaidEnemyStun())
            {
                yield return new WaitForEndOfFrame();
            }
            else
            {
                m_enemyAttackTimer = Mathf.Max(0, m_enemyAttackTimer - (Time.deltaTime * m_enemyAttackTimerSpeed));
                int timeInt = (m_enemyAttackTimer <= 0) ? 0 : Mathf.CeilToInt(m_enemyAttackTimer);
                
                m_raidUI.SetAttackTimer(timeInt);

                if (m_enemyAttackTimer <= 0)
                {
                    RaidBattleQueue.CommandData data = new RaidBattleQueue.CommandData();
                    data.type = RaidBattleQueue.Command.EnemyAttack;
                    m_raidQue.EnqueEnemyAttack(data);

                    m_enemyAttackTimer = m_enemyAttackDefaultTime + UnityEngine.Random.Range(-5, 5);
                    m_enemyAttackPause = true;
                    StopCoroutine("RaidBattlePenalty");
                    m_raidUI.EndPenaltyAnimation();
                }
                yield return new WaitForSeconds(Time.deltaTime);
            }
        }
    }

    /// <summary>
    /// Slows the enemy timer: slow 0.1 for 3 turns gives speed 0.7.
    /// </summary>
    public void RaidSlowly(int turn)
    {
        m_enemyAttackTimerSpeed = 1.0f - (raidTimeSlowly * turn);
    }

    #endregion

    #region RAID_SYNC
    private bool CheckRaidQuizStart()
    {
        return false;
    }

    private bool CheckRaidQuizAttack()
    {
        return false;
    }

	/// <summary>
	/// Drains the whole async queue, acting only on logouts, and reports whether the leader left.
	/// </summary>
	private bool IsLogoutLeader()
	{
	    bool ret = false;
	    
		RaidBattleQueue.CommandData asyncData = null;
		while ((asyncData = m_raidQue.DequeAsyncData()) != null)
		{
			if (asyncData.type == RaidBattleQueue.Command.Logout)
			{
			    if (asyncData.memberID == GetLeaderID())
			    {
			        ret = true;
			    }
				LogoutMember(asyncData.memberID);
			}
		}
		
		return ret;
	}

    // 生存がいればリーダーはそっち
    private long GetLeaderID()
    {
        // Leader is the earliest login time among this player and the party; ties keep the earlier
        // candidate, this player first.
        List<RaidBattleParty.MemberInfo> memberList = m_partyManager.GetMemberList();
        long master = m_webSocket.LoginTime;
        long leaderID = m_webSocket.GetMyID();
        foreach (RaidBattleParty.MemberInfo m in memberList)
        {
            if (m.loginTime < master)
            {
                master = m.loginTime;
                leaderID = m.memberID;
            }
        }
        return leaderID;
    }


    /// <summary>
    /// Sends the cooperative quiz members: the party when the server gave none, otherwise the
    /// server's list kept only for IDs still in the party.
    /// </summary>
    void SetupRaidQuizMember()
    {
        // 取得できなかった
        if (m_raidQuizInfo.m_joinList == null)
        {
            List<RaidBattleParty.MemberInfo> memberList = m_partyManager.GetMemberList();
            m_raidQuizInfo.m_joinList = new List<long>();
            foreach (RaidBattleParty.MemberInfo info in memberList)
            {
                m_raidQuizInfo.m_joinList.Add(info.memberID);
            }
        }
        // サーバーにあるリストから生存者にデータを絞った新リストを作る
        else
        {
            List<RaidBattleParty.MemberInfo> list = m_partyManager.GetMemberList();
            foreach (long oldID in new List<long>(m_raidQuizInfo.m_joinList))
            {
                long tempData = oldID;
                foreach (RaidBattleParty.MemberInfo info in list)
                {
                    if (info.memberID == oldID)
                    {
                        tempData = -1;
                        break;
                    }
                }

                if (tempData != -1)
                {
                    m_raidQuizInfo.m_joinList.Remove(tempData);
                }
            }
        }

        // サーバーに送る
        m_webSocket.SendRaidQuizStart(m_raidQuizInfo.syncData.id, m_raidQuizInfo.m_joinList);
    }

    /// <summary>
    /// Sends every panel to x ±1000 by side and disables them.
    /// </summary>
    private void DisappearGenrePanel()
    {
        for (int i = 0; i < m_genrePanel.Length; i++)
        {
            float vx = 1000;
            m_genrePanel[i].GetComponent<EX2D_Button>().ButtonEnable = false;
            if (m_genrePanel[i].transform.localPosition.x < 0)
                vx = -1000;

            iTween.Stop(m_genrePanel[i].gameObject);
            iTween.MoveTo(m_genrePanel[i].gameObject, iTween.Hash("x", vx, "time", 0.3f, "easetype", iTween.EaseType.easeInOutQuart));
        }
    }

    /// <summary>
    /// On stun queued enemy attacks are dropped and the timer restarts.
    /// </summary>
    public void RaidEnemyStatusStun()
    {
        if (EL_Singleton<GameManager>.GetInstance().IsDefender())
        {
            m_raidQue.ClearEnemyAttackData();
            m_enemyAttackTimer = m_enemyAttackDefaultTime + UnityEngine.Random.Range(-5, 5);
            m_enemyAttackPause = false;
        }
    }

    public void RaidEnemyStunFinish()
    {
        if (EL_Singleton<GameManager>.GetInstance().IsDefender())
        {
            m_enemyAttackPause = false;
        }
    }

    private void SetupRaidSync()
    {
        StartCoroutine("SyncEnemyHP");
    }

    private float m_syncEnemyHPTime = 5.0f;
    private float m_syncRaidQuizGaugeTime = 5.0f;
    /// <summary>
    /// Every 5 s sends enemy HP, skipping while damage is animating, until the socket is gone.
    /// </summary>
    private IEnumerator SyncEnemyHP()
    {
        RaidEnemySyncData sendData = new RaidEnemySyncData();

        while (true)
        {
            yield return new WaitForSeconds(m_syncEnemyHPTime);
            if (m_webSocket == null || !m_webSocket.IsConnect())
            {
                break;
            }

            if (state == State.Attack || state == State.EnemyDamage)
            {
                continue;
            }
            sendData.HP = EL_Singleton<EnemyManager>.GetInstance().enemys[0].GetHP();
            sendData.Ailment = 0;

            m_webSocket.SendSyncEnemyHP(sendData);
        }
    }

    /// <summary>
    /// Every 5 s sends the quiz gauge until the socket is gone.
    /// </summary>
    private IEnumerator SyncRaidQuizGauge()
    {
        while (true)
        {
            yield return new WaitForSeconds(m_syncRaidQuizGaugeTime);
            if (m_webSocket == null || !m_webSocket.IsConnect())
            {
                break;
            }

            m_raidQuizInfo.syncData.gauge = m_raidQuizInfo.gauge;
            m_webSocket.SendSyncRaidQuizGauge(m_raidQuizInfo.syncData);
        }
    }

    /// <summary>
    /// Adopts a lower HP from another member without counting queued damage twice: local 1000 minus
    /// 100 queued is 900; a remote 800 is lower, so HP becomes 900 and the queued 100 then takes it
    /// to 800.
    /// </summary>
    private void SyncRaidEnemyData(RaidEnemySyncData enemyData)
    {
        int hp = enemyData.HP;
        int currentHP = EL_Singleton<EnemyManager>.GetInstance().enemys[0].GetHP();
        RaidBattleQueue.CommandData[] attackData = m_raidQue.GetPartyAttackList();

        foreach (RaidBattleQueue.CommandData data in attackData)
        {
            foreach (RaidDamageInfo damageInfo in ((RaidBattleQueue.CommandDataAttack)data).damage)
            {
                currentHP -= damageInfo.damage;
            }
        }

        if (hp < currentHP)
        {
            foreach (RaidBattleQueue.CommandDataAttack data in attackData)
            {
                foreach (RaidDamageInfo damageInfo in data.damage)
                {
                    hp += damageInfo.damage;
                }
            }
            Debug.Log("Enemy HP Synchronize. From:" + EL_Singleton<EnemyManager>.GetInstance().enemys[0].GetHP() + ", To:" + enemyData.HP);

            EL_Singleton<EnemyManager>.GetInstance().enemys[0].SetHP(hp);
        }
    }

    /// <summary>
    /// Skipped when both sides already run the quiz; otherwise the gauge moves up to the remote
    /// value minus queued attacks when that is higher: local 100, 2 queued, remote 150 gives 148.
    /// </summary>
    private void SyncRaidQuizData(RaidQuizSyncData syncData)
    {
        // 自分とシステムが開始しているなら同期は必要ない
        if (syncData.isStart && m_raidQuizInfo.syncData.isStart)
        {
        }
        // シンクロがされてないなら同期
        else
        {
            // クイズゲージの同期
            int count = m_raidQue.GetPartyAttackList().Length;
            if (syncData.gauge > (m_raidQuizInfo.gauge + count))
            {
                m_raidQuizInfo.gauge = syncData.gauge - count;
            }
        }
    }

    /// <summary>
    /// True when every member except the leader has reported finish.
    /// </summary>
    private bool IsFinishSyncEnd()
    {
        foreach (KeyValuePair<long, bool> pair in m_raidFinishList)
        {
            if (pair.Key == EL_Singleton<QuizManager>.GetInstance().GetLeaderID())
            {
                continue;
            }

            if (!pair.Value)
            {
                return false;
            }
        }
        return true;
    }
    #endregion

    #region Raid Damage
    public void SendRaidDamages(bool isValidAnswerSkill, int comboNum, int attr)
    {
        RaidDamageSimulator sim = new RaidDamageSimulator();
        RaidDamageSimulator.Damage[] damageList = sim.SimulateAttack(isValidAnswerSkill, comboNum, attr);

        foreach (RaidDamageSimulator.Damage tmpDamage in damageList)
        {
            string attrStr = string.Empty;
            switch (tmpDamage.attr)
            {
                case 0:
                    attrStr = "F";
                    break;
                case 1:
                    attrStr = "W";
                    break;
                case 2:
                    attrStr = "T";
                    break;
            }

            Debug.LogWarning("Damage " + attrStr + ":" + tmpDamage.damage);
        }
    }
    #endregion

    #region Raid Turn Select

    /// <summary>
    /// Shows the enemy's turn count on the attack timer.
    /// </summary>
    public void UpdateRaidEnemyTurn()
    {
        m_raidUI.SetAttackTimer(
            EL_Singleton<EnemyManager>.GetInstance().enemys[0].param.currentTurn);
    }

    /// <summary>
    /// Highlights this player's answer 0–3, dims the other number plates and adds this player's own
    /// cursor.
    /// </summary>
    private void ShowRaidSelectedAnswer(int answerNo)
    {
        string[] answerObjectName = {
                                "Answer1",
                                "Answer2",
                                "Answer3",
                                "Answer4",};

        string[] answerNumberObjectName = {
                                "AnswerNumber1",
                                "AnswerNumber2",
                                "AnswerNumber3",
                                "AnswerNumber4",};

        // 選択された回答を光らせる
        Transform srcNumberObj = Utils.TransformFind(AnswerWindow.transform, answerNumberObjectName[answerNo]);
        raidAnswerGlowLeft = ((GameObject)Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/RaidSelectedAnswerLeft")));
        raidAnswerGlowLeft.transform.parent = srcNumberObj;
        Utils.InitTransform(raidAnswerGlowLeft.transform);
        raidAnswerGlowLeft.transform.localScale = Vector3.one * 1.4f;


        Transform srcObj = Utils.TransformFind(AnswerWindow.transform, answerObjectName[answerNo]);
        raidAnswerGlowRight = ((GameObject)Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/RaidSelectedAnswerRight")));
        raidAnswerGlowRight.transform.parent = srcObj;
        Utils.InitTransform(raidAnswerGlowRight.transform);
        raidAnswerGlowRight.transform.localPosition = new Vector3(10, 0, -1);

        // 選択された回答以外は見にくくする
        for (int i = 0; i < 4; i++)
        {
            Transform answerBG = Utils.TransformFind(AnswerWindow.transform, answerNumberObjectName[i]);
            if (i != answerNo)
            {
                exSprite spr = answerBG.GetComponent<exSprite>();
                spr.color = new Color(0.4f, 0.4f, 0.4f);
                spr.Commit();
            }
        }

        iTween.ScaleTo(srcNumberObj.gameObject, iTween.Hash("x", 1.0f, "y", 1.0f, "islocal", true, "time", 0.2f, "easetype", iTween.EaseType.easeOutQuad));

        ShowRaidAnswer(m_webSocket.GetMyID(), answerNo);
    }

    /// <summary>
    /// Restores all four number plates to white and destroys both highlight objects.
    /// </summary>
    private void ResetRaidSelectedAnswer()
    {
        string[] answerNumberObjectName = {
                                "AnswerNumber1",
                                "AnswerNumber2",
                                "AnswerNumber3",
                                "AnswerNumber4",};

        for (int i = 0; i < 4; i++)
        {
            Transform answerObj = Utils.TransformFind(AnswerWindow.transform, answerNumberObjectName[i]);
            exSprite spr = answerObj.GetComponent<exSprite>();
            spr.color = Color.white;
            spr.Commit();
        }

        Destroy(raidAnswerGlowLeft);
        Destroy(raidAnswerGlowRight);
    }

    /// <summary>
    /// forceShow lets the answer reaction draw answers outside the two answering states.
    /// </summary>
    private void ShowRaidMemberAnswers(bool forceShow = false)
    {
        if (!forceShow && state != State.Quiz && state != State.RaidWaitMemberAnswer)
        {
            return;
        }

        foreach (RaidAnswerBufferData buffer in raidAnswerBuffer)
        {
            ShowRaidAnswer(buffer.memberID, buffer.answerNo);
        }
        raidAnswerBuffer.Clear();
    }

    /// <summary>
    /// Cursors start off to the right and slide into a row: the n-th cursor on a slot starts at x
    /// 600 + 55n and lands at -140 + 55n, so the third (n = 2) lands at -30. Members unknown to
    /// RaidManager get none.
    /// </summary>
    void ShowRaidAnswer(long memberID, int answerNo)
    {
        int raidMemberNumber = EL_Singleton<RaidManager>.GetInstance().GetRaidMemberNumber(memberID);
        if (raidMemberNumber >= 0)
        {
            string[] answerObjectName = {
                                "Answer1",
                                "Answer2",
                                "Answer3",
                                "Answer4",};

            Transform srcNumberObj = Utils.TransformFind(AnswerWindow.transform, answerObjectName[answerNo]);
            GameObject cursor = ((GameObject)Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/RaidMemberCursor")));
            cursor.transform.parent = srcNumberObj;
            Utils.InitTransform(cursor.transform);
            int count = m_raidAnswerCursorList[answerNo].Count;


            float xTemp = -140 + (55 * count);
            cursor.transform.localPosition = new Vector3(600 + (55 * count), 40, -50);
            iTween.MoveTo(cursor, iTween.Hash("x", xTemp, "y", 40, "time", 0.75f, "islocal", true));
            RaidMemberCursor raidCursor = cursor.GetComponent<RaidMemberCursor>();
            raidCursor.SetInfo(raidMemberNumber);
            m_raidAnswerCursorList[answerNo].Add(cursor);
        }
    }

    /// <summary>
    /// Destroys every cursor and drops buffered answers.
    /// </summary>
    private void ResetRaidMemberAnswers()
    {
        foreach (List<GameObject> list in m_raidAnswerCursorList.Values)
        {
            foreach (GameObject c in list)
            {
                Destroy(c);
            }
            list.Clear();
        }

        raidAnswerBuffer.Clear();
    }
    #endregion
    #region ジャンルレベル付け
    /// <summary>
    /// Adjusts panel colours after entry. On normal stages 1–10, a boss battle makes a random panel
    /// three-colour unless one already is, and the second-to-last round makes one two-colour unless
    /// one already is; finding one returns from the whole method. In round 1 of the first battle
    /// tutorial, panels 0–2 get attributes 0–2 and panel 3 the first active enemy's attribute.
    /// </summary>
    public void Randowm_GenreLevel (QuizData.Genre genre) {
		
		if(GameManager.GetInstance().GetQuestMode() == GameManager.QUEST_MODE.NORMAL) {
			// BOSS
			int stage_id = 0;
			if(GameManager.GetInstance().GetCurrentStageData() != null)
			{
				stage_id = GameManager.GetInstance().GetCurrentStageData().id;
			}
			else
			{
				stage_id = Game.SaveData.GetInt("stage_id", 0);
			}
			if(stage_id == 1 || stage_id == 2 || stage_id == 3 || stage_id == 4 || stage_id == 5 || stage_id == 6 || stage_id == 7 || stage_id == 8 || stage_id == 9 || stage_id == 10)
			{

				
			if(EL_Singleton<QuestManager>.GetInstance().state == QuestManager.State.Battle_Boss) {
					bool f = true;
					//まだ3色でないならランダムに変更する
					for(int i = 0; i < quiz.Length;++i) {
						if(quiz[i].data.attr == 6)
						{ f = false; return;}
					}
					if(f) {
						int rand = UnityEngine.Random.Range(0, 4);
						quiz[rand].data.attr = 6;
						SetupGenrePanel(rand, quiz[rand].data.genre, 6);
					}
				}
				else
				{
					// 最後から2番目
					int current_battle_round = EL_Singleton<QuestManager>.GetInstance().GetBattleRound();
					int total_battle_round = EL_Singleton<QuestManager>.GetInstance().GetTotalBattleRound();
					if(current_battle_round == (total_battle_round - 1))
					{
						bool f = true;
						//まだ2色でないならランダムに変更する
						for(int i = 0; i < quiz.Length; ++i) {
							if(quiz[i].data.attr == 3 || quiz[i].data.attr == 4 || quiz[i].data.attr == 5)
							{ f = false; return;}
						}
						if(f) {
							int rand = UnityEngine.Random.Range(0, 4);
							int num = UnityEngine.Random.Range(3, 6);
							quiz[rand].data.attr = num;
							SetupGenrePanel(rand, quiz[rand].data.genre, num);
						}
				}
				}
				
			}
		}
		Consts.TUTORIAL_ID TutorialID;
		TutorialID = EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId();
		if(TutorialID ==  Consts.TUTORIAL_ID.BATTLE_1)	
		{
				int current_battle_round = EL_Singleton<QuestManager>.GetInstance().GetBattleRound();
		if( current_battle_round == 1)			
		{
		 int temp_attr = 0;
		  for( int i =0; i < EL_Singleton<EnemyManager>.GetInstance().enemys.Length;++i)
		  {
		  	if(EL_Singleton<EnemyManager>.GetInstance().enemys[i].gameObject.activeSelf == true)
		  	{
		  		temp_attr = EL_Singleton<EnemyManager>.GetInstance().enemys[i].param.attr;
		  		break;
		  	}
		  }
		
			for( int i=0;i<this.quiz.Length;i++)
			{
				if(i != 3)
				{
					quiz[i].data.attr = i;	
					SetupGenrePanel(i,quiz[i].data.genre,i);
				}
				else{
					int temp = temp_attr;
					
						quiz[i].data.attr  = temp;	
						SetupGenrePanel(i,quiz[i].data.genre,temp);
				}
			}
			}// 1回目終了
		}
	} 
    #endregion
    
    #region チュートリアル
    
	/// <summary>
	/// Moves the attribute icon into view and plays its animation during a talk, then advances the
	/// talk.
	/// </summary>
	private void OnEventAttributeAnimationShow( TalkManager manager )
	{
		Vector3 save = transform.parent.GetComponent<BattleUI>().AttributeIcon.transform.localPosition;
		transform.parent.GetComponent<BattleUI>().AttributeIcon.transform.localPosition = new Vector3(0, 225, -416.0542f);
		transform.parent.GetComponent<BattleUI>().AttributeIcon.animation.Play("AttributeIcon_Animation");

		manager.Next();
	}

	/// <summary>
	/// Plays the icon's hide animation, then advances the talk.
	/// </summary>
	private void OnEventAttributeAnimationHide( TalkManager manager )
	{
		transform.parent.GetComponent<BattleUI>().AttributeIcon.animation.Play("AttributeIcon_Animation_Hide");

		manager.Next();
	}

	/// <summary>
	/// Puts the icon back at its corner position and scale, then advances the talk.
	/// </summary>
	private void OnEventAttributeAnimationEnd( TalkManager manager )
	{
		Vector3 save = transform.parent.GetComponent<BattleUI>().AttributeIcon.transform.localPosition;
		transform.parent.GetComponent<BattleUI>().AttributeIcon.transform.localPosition = new Vector3(190, 360, -200);
		transform.parent.GetComponent<BattleUI>().AttributeIcon.animation.Stop();
		transform.parent.GetComponent<BattleUI>().AttributeIcon.transform.localScale = new Vector3(1, 1, 1);

		manager.Next();
	}
    
    /// <summary>
    /// Points at the genre to choose in tutorial round 1: the wanted attribute follows the first
    /// active enemy's (0 to 1, 1 to 2, 2 to 0). Only matching panels are enabled and get a finger;
    /// line_count is reset to 1 after the card scan.
    /// </summary>
    private void OnBattle1Force()
    {
		Destroy(finger);
		EL_Singleton<DeckManager>.GetInstance().SetEnableAllCardButton_Click (false);
		int temp_attr = 0;
		for( int i=0; i<EL_Singleton<EnemyManager>.GetInstance().enemys.Length;i++){
			if(EL_Singleton<EnemyManager>.GetInstance().enemys[i].gameObject.activeSelf == true){
				temp_attr = EL_Singleton<EnemyManager>.GetInstance().enemys[i].param.attr;
				break;
			}
		}
		
		int temp_attr2 =0 ;
		if(temp_attr == 0)
			temp_attr2 = 1; // 敵属性が赤　→　矢印は緑
		else if(temp_attr == 1)
			temp_attr2 = 2; // 敵属性が緑　→　矢印は青
		else if(temp_attr == 2)
			temp_attr2 = 0; // 敵属性が青　→　矢印は赤
			
		for(int i=0; i<quiz.Length;i++){
			if(quiz[i].data.attr == temp_attr2){
				finger = (GameObject)Instantiate(Resources.Load("Prefabs/Tutorial/Finger"));
				finger.transform.parent = m_genrePanel[i].gameObject.transform;	
				finger.transform.localPosition = new Vector3 (0,0,-250);
				
				for( int j =0; j<EL_Singleton<DeckManager>.GetInstance().cards.Count;j++){
					if(EL_Singleton<DeckManager>.GetInstance().cards[j].param.attr == temp_attr2){
						line_count = line_count * 2;
						Vector3 start = m_genrePanel[i].gameObject.transform.position;
						Vector3 end = EL_Singleton<DeckManager>.GetInstance().cards[j].transform.position;
					}
				}
				line_count = 1;
				m_genrePanel[i].GetComponent<EX2D_Button>().ButtonEnable = true;
			}else{
				m_genrePanel[i].GetComponent<EX2D_Button>().ButtonEnable = false;
			}
		}//どの属性のカードを触ればいいか指で指してあげるという奴・1-1-1
    }
	
	
	/// <summary>
	/// Replaces any guide border with prefab Border plus id.
	/// </summary>
	void Show_Border(int id){
		Destroy(Border);
		Border = (GameObject)Instantiate(Resources.Load("Prefabs/Guides/Border"+id));
		Border.animation.Play();
	}
    #endregion
    
    #region Finger_Line
    // チュートリアル指示線
    
    void Start(){
    		// Tutorial line renderer, hidden until Show_Line; OnGenrePressed hides it again.
    		lineRenderer = gameObject.AddComponent<LineRenderer>();
    		lineRenderer.material = new Material(Shader.Find("Particles/Additive"));
    		lineRenderer.SetColors(Color.red,Color.red);
    		lineRenderer.SetWidth(15,15);
    		lineRenderer.SetVertexCount(line_count);
    		lineRenderer.renderer.enabled = false;
    }
    
    /// <summary>
    /// Writes the last two vertices, so line_count must be at least 2.
    /// </summary>
    void Show_Line(Vector3 po_1, Vector3 po_2){
    		lineRenderer.renderer.enabled = true;
			lineRenderer.SetVertexCount(line_count);
			lineRenderer.SetPosition(line_count-2, new Vector3(po_1.x,po_1.y,-140));
			lineRenderer.SetPosition(line_count-1,new Vector3(po_2.x,po_2.y,-140));
    	
    }
    #endregion
}
