/*
 * A singleton MonoBehaviour that runs the screen flow of a quiz card game and holds the data those
 * screens share: decks, quest and area data, gacha, guild, present and result data, and their
 * downloaded textures. A move starts with ChangeScene. It records nextScene, starts a fade-out and
 * calls SetNetworkRequest, which either sets m_state to CHANGE_SCENE at once or starts a chain of
 * network callbacks whose last successful step sets it. Update then waits for the master fade,
 * tears down the current screen's objects, and on the next frame builds the next screen and makes
 * it current. At startup StateInit reads the saved play state. After an interrupted quest, battle
 * or guild session it routes through REBOOT_* states, whose callbacks reload decks and images and
 * call ResumeScene directly instead of using the invoke step. Quest results go out through
 * RequestResult, and the caller's delegate is called once the reward, banner and ad images have
 * loaded.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Game;
using Game.Story;

#pragma warning disable 168

/// <summary>
/// Reached everywhere through EL_Singleton&lt;GameManager&gt;.GetInstance() or Instance, including
/// from inside its own methods. Initialize overrides the singleton base. Start, Update and
/// OnApplicationFocus are Unity callbacks on the single instance, so all fields here act as global
/// state shared by every screen.
/// </summary>
public class GameManager : EL_Singleton<GameManager>
{
	// state
	public enum SceneState
	{
		/// <summary>
		/// Every value except NONE names a target for ChangeScene. Update's teardown and invoke
		/// switches each handle a subset of these values; a value missing from a switch is passed
		/// over in that step.
		/// </summary>
		NONE = 0,
		BATTLE = 1,
		AREA = 2,
		QUEST = 3,
		WORLD = 4,
		CARD_MAIN = 5,
		SHOP_MAIN = 6,
		GACHA_MAIN = 7,
		FRIEND_MAIN = 8,
		RESULT = 9,
		GUILD_MAIN = 10,
		PRESENT_MAIN = 11,
		/// <summary>
		/// The REBOOT_* entries, SOFTWARE_RESET and FATAL are transitions, not screens.
		/// SetNetworkRequest maps them onto crash-restore chains, a delayed return to the title, or
		/// a fatal error dialog. The REBOOT_* values have no case in the invoke switch; their
		/// callbacks resume through ResumeScene or call ChangeScene again instead.
		/// </summary>
		REBOOT_QUEST = 12,
		REBOOT_BATTLE = 13,
		REBOOT_PVN = 14,
		REBOOT_PVN_GUILD = 15,
		REBOOT_GATEDEFFENDERS = 16,
		SERIAL_CODE = 17,
		TITLE_MAIN = 18,
		PROLOGUE = 19,
		SOFTWARE_RESET = 20,
		FATAL = 21,
		EVENT_DEFENCE = 22,   //ディフェンスイベント
		RAID_BATTLE = 23,     //レイドバトル
		MONEYTREE = 24,		  //マネーツリー
	}

	/// <summary>
	/// Update reads this every frame. INIT runs StateInit once. NETWORKREQUEST waits until a
	/// callback sets CHANGE_SCENE. CHANGE_SCENE tears down the current screen, CHANGE_SCENE_INVOKE
	/// builds the next one, and IDLE does nothing. NETWORK_DIALOG, REBOOT and DEBUG_SELECT_SERVER
	/// have no case in Update's switch, so while set they behave like IDLE.
	/// </summary>
	public enum State
	{
		INIT = 0,
		NETWORKREQUEST = 1,
		CHANGE_SCENE = 2,
		CHANGE_SCENE_INVOKE = 3,
		NETWORK_DIALOG = 4,
		IDLE = 5,
		REBOOT = 6,
		DEBUG_SELECT_SERVER = 7,
	}

	/// <summary>
	/// The values are distinct powers of two, so CheckDeckParamMightCheatUser can OR several into
	/// one field. For example, an attack mismatch and a max HP mismatch together give 1 | 2 = 3,
	/// and all three checked kinds give 7.
	/// </summary>
	public enum CheatPattern
	{
		None = 0,
		AttackFalsification = 1,
		MaxHPFalsification = 2,
		SpecialSkillTurnFalsification = 4,
		SpecialSkillTurnFocusChangeParamMismatch = 8,
	}

	/// <summary>
	/// Records which request the quest-entry chain or the result send issued last. When the user
	/// picks retry in the error dialog, DelegateCloseNetworkErrorDialog switches on it to resend
	/// that same request. TEX_DUNGEON is set in SetNetworkRequest, TEX_BIG in RequestDeckImg,
	/// TEX_SMALL in imageBigDelegate and RESULT in RequestResult.
	/// </summary>
	private enum QUEST_CONNECT
	{
		NONE = -1,
		TEX_DUNGEON = 0,
		TEX_BIG = 1,
		TEX_SMALL = 2,
		RESULT = 3,
	}

	/// <summary>
	/// Receives the server result code after RequestResult's chain has stored the rewards and
	/// fetched every image it needs. On a failed response the error dialog takes over, and this
	/// delegate is not called for that attempt.
	/// </summary>
	public delegate void OnResultConnectionCompleteDelegate(int result);

	public bool	m_bChangeAccountFor32 = false;

	// camera

	public Camera BattleCamera;
	/// <summary>
	/// Both BattleCamera and UICamera get their targetTexture cleared after every scene invoke and
	/// in ResumeScene, so they render to the screen again even if a screen redirected them into a
	/// texture.
	/// </summary>
	public Camera UICamera;
	public Camera UICameraDialog;

	// manager

	public UnityEngine.GameObject GuiManager;

	/// <summary>
	/// Serialized, so it can be set in the Inspector. InvokeBattle overwrites both addBGColor and
	/// mulBGColor with the default pair at every battle start, so values set before a battle do not
	/// carry into it.
	/// </summary>
	[SerializeField]
	private Color _addBGColor = Color.black;
	public Color addBGColor
	{
		get { return this._addBGColor; }
		set { _addBGColor = value; }
	}

	[SerializeField]
	private Color _mulBGColor = Color.white;
	public Color mulBGColor
	{
		get { return this._mulBGColor; }
		set { _mulBGColor = value; }
	}

	/// <summary>
	/// Neither default is serialized, and both start as black. InvokeBattle copies them into
	/// addBGColor and mulBGColor, so until a setter changes them a battle starts with both
	/// background colors black.
	/// </summary>
	private Color _defaultAddBGColor = Color.black;
	public Color defaultAddBGColor
	{
		get { return this._defaultAddBGColor; }
		set { _defaultAddBGColor = value; }
	}

	private Color _defaultMulBGColor = Color.black;
	public Color defaultMulBGColor
	{
		get { return this._defaultMulBGColor; }
		set { _defaultMulBGColor = value; }
	}

	// loading lottery
	public static UnityEngine.Texture2D[] m_LotteryTextures = new UnityEngine.Texture2D[2];

	// attack mode
	public const int ATTACK_MODE_NORMAL = 0;
	public const int ATTACK_MODE_AUTO = 1;
	public const int ATTACK_MODE_MOPUP = 2;

	/// <summary>
	/// Read from and written to SaveData under ATTACK_MODE on every access instead of being cached,
	/// so the chosen mode survives restarts. FuncAutoNextStep reads it every frame and acts only
	/// when it equals ATTACK_MODE_AUTO (1).
	/// </summary>
	public int attmode
	{
		get { return SaveData.GetInt( "ATTACK_MODE", ATTACK_MODE_NORMAL); }
		set { SaveData.SetInt( "ATTACK_MODE", value); }
	}

	// const
	
	public const int ERROR_SERIAL_LIST_NOTHING = -1;

	// system window

	private PresentData randomPresentData = null;

	public PresentData GetRecevicedPresentData()
	{
		return randomPresentData;
	}

	public void SetRecevicedPresentData(PresentData _randomPresentData)
	{
		randomPresentData = _randomPresentData;
	}

	private PresentMenu nowPresentMenu = null;

	public PresentMenu GetNowPresentMenu()
	{
		return nowPresentMenu;
	}

	public void SetNowPresentMenu(PresentMenu _nowPresentMenu)
	{
		nowPresentMenu = _nowPresentMenu;
	}

	private Texture2D randomPresentTexture = null;

	public Texture2D GetRandomPresentTexture()
	{
		return randomPresentTexture;
	}

	public void SetRandomPresentTexture(Texture2D _randomPresentTexture)
	{
		randomPresentTexture = _randomPresentTexture;
	}

	private QuizWebSocketBase m_webSocket = null;
	public QuizWebSocketBase WebSocket { get { return m_webSocket; } }

	// battle UI

	private UnityEngine.GameObject m_battleField;

	public UnityEngine.GameObject GetBattleField()
	{
		return m_battleField;
	}

	/// <summary>
	/// InvokeBattle creates this UI under GuiManager, while the battle field goes under this
	/// object's own transform. DestroyBattle destroys both and nulls both references.
	/// </summary>
	private UnityEngine.GameObject _battleUI;

	public UnityEngine.GameObject battleUI
	{
		get { return this._battleUI; }
	}

	// current enemy data
	private ArrayList currentEnemyDataList;

	public ArrayList GetCurrentEnemyDataList()
	{
		return currentEnemyDataList;
	}

	/// <summary>
	/// InvokeBattle passes this list to EnemyManager.InitEnemyDataList. The battle reboot path sets
	/// it from the saved step's enemy list before resuming, so the restored battle uses that step's
	/// enemies.
	/// </summary>
	public void SetCurrentEnemyDataList(ArrayList _list)
	{
		currentEnemyDataList = _list;
	}

	//current quiz data
	private ArrayList currentQuizDataList;

	public ArrayList GetCurrentQuizDataList()
	{
		return currentQuizDataList;
	}

	/// <summary>
	/// InvokeBattle hands this list to QuizManager.SetQuizDataList together with the resume flag;
	/// this class does not read it otherwise.
	/// </summary>
	public void SetCurrentQuizDataList(ArrayList _list)
	{
		currentQuizDataList = _list;
	}

	//チートカウント
	public int m_quizCheatCount = 0;
	public string m_quizCheatStr = String.Empty;

	// world UI

	private UnityEngine.GameObject topMenu;
	/// <summary>
	/// topMenu and bottomMenu are created on demand by InvokeTopMenu and InvokeBottomMenu and are
	/// not torn down by the scene-change switch, so they persist across screens. Only
	/// DestroyTopMenu and DestroyBottomMenu remove them, which happens on quest entry, software
	/// reset and the fatal screen.
	/// </summary>
	private UnityEngine.GameObject bottomMenu;
	private UnityEngine.GameObject world;
	private WorldData currentWorldData;
	/// <summary>
	/// Replaced by DelegateAreaDataList on each WORLD load. InvokeWorld gives it to
	/// WorldManager.SetAreaData.
	/// </summary>
	private ArrayList areaDataList;
	private List<DungeonData> dungeonDataList;
	private List<BannerData> bannerDataList;
	/// <summary>
	/// Holds the world banner images. OnWorldBannerImageComplete destroys the old array before
	/// storing the new one.
	/// </summary>
	private Texture2D[] bannerTextureArray;

	//ネットワーク通信のみによるイベントダンジョンのオープン: 成功後は閉じられたイベントならLOCKER開く．オープンに成功したイベントならDP開く．
	public int immediateOpenEventDungeonId = -1;

	public ArrayList GetAreaDataList()
	{
		return areaDataList;
	}

	public List<DungeonData> GetDungeonDataList()
	{
		return dungeonDataList;
	}

	public void SetDungeonDataList(List<DungeonData> list)
	{
		dungeonDataList = list;
	}
		
	public List<BannerData> GetEventBannerList()
	{
		return bannerDataList;
	}

	public Texture2D[] GetEventBannerTexture()
	{
		return bannerTextureArray;
	}
		
	// area UI

	private UnityEngine.GameObject area;
	/// <summary>
	/// SetNetworkRequest copies nextAreaData into currentAreaData when AREA is requested. Callers
	/// therefore set the next area with SetNextAreaData before calling ChangeScene(AREA).
	/// </summary>
	[SerializeField]
	private AreaData nextAreaData;
	[SerializeField]
	private AreaData currentAreaData;
	/// <summary>
	/// Filled by DelegateStageDataList by copying the server list into an array in the same order.
	/// </summary>
	private StageData[] stageDataList;
	/// <summary>
	/// After DelegateCatMessageDataList this array always has at least one element, because a
	/// missing or empty server list is replaced with one blank message set. InvokeArea reads only
	/// element 0.
	/// </summary>
	private CatMessageData[] catMessageData;
	/// <summary>
	/// Advances by one on every InvokeArea and wraps to 0 once it reaches the count of leading
	/// non-empty messages, so repeated visits rotate through them.
	/// </summary>
	private int catMessageIndex;
	/// <summary>
	/// -1 when no stage in the last loaded list has state 3. Otherwise it is the index of the first
	/// stage with that state, as found by DelegateStageDataList.
	/// </summary>
	private int stageClearIndex;
	private Texture2D[] stageClearTexture;
	private StageData currentStageData;

	public void SetCurrentAreaData(AreaData area_data)
	{
		this.currentAreaData = area_data;
	}

	public void SetNextAreaData(AreaData area_data)
	{
		this.nextAreaData = area_data;
	}

	public AreaData GetCurrentAreaData()
	{
		return currentAreaData;
	}

	public AreaData GetNextAreaData()
	{
		return nextAreaData;
	}

	public StageData[] GetStageDataList()
	{
		return stageDataList;
	}

	public int GetStageClearIndex()
	{
		return stageClearIndex;
	}

	public void SetStageClearIndex(int index)
	{
		stageClearIndex = index;
	}

	public Texture2D[] GetStageClearTexture()
	{
		return stageClearTexture;
	}

	public StageData GetCurrentStageData()
	{
		return currentStageData;
	}

	public void SetCurrentStageData(StageData data)
	{
		currentStageData = data;
		// The stage id is also written through SaveData under stage_id. A null argument would
		// throw here, because its id is read.
		SaveData.SetInt("stage_id", data.id);
	}
		
	// quest

	private ArrayList questDataList;

	public void SetQuestDataList(ArrayList list)
	{
		questDataList = list;
	}

	public ArrayList GetQuestDataList()
	{
		return questDataList;
	}

	// stage npc

	private Texture2D[] currentStageNpcTexture;

	public Texture2D[] GetCurrentStageNpcTexture()
	{
		return currentStageNpcTexture;
	}

	/// <summary>
	/// The previous array is destroyed before the new one is stored, so the caller hands over
	/// ownership and must not keep using textures it passed earlier.
	/// </summary>
	public void SetCurrentStageNpcTexture(Texture2D[] _currentStageNpcTexture)
	{
		Utils.DestroyTexture(ref this.currentStageNpcTexture);
		currentStageNpcTexture = _currentStageNpcTexture;
	}

	// prologue

	private Texture2D[] currentPrologueTexutre;

	/// <summary>
	/// Indices are 1-based. With three textures loaded, the check passes for 1 through 3, and
	/// GetCurrentPrologueTexture maps those to elements 0 through 2.
	/// </summary>
	public bool HasCurrentPrologueTexture(int index)
	{
		return currentPrologueTexutre.Length >= index;
	}

	public Texture GetCurrentPrologueTexture(int index)
	{
		return currentPrologueTexutre[index - 1];
	}

	/// <summary>
	/// Takes ownership in the same way as the NPC setter: the textures held so far are destroyed
	/// before the new array is stored.
	/// </summary>
	public void SetCurrentPrologueTexture(Texture2D[] _currentPrologueTexture)
	{
		Utils.DestroyTexture(ref this.currentPrologueTexutre);
		currentPrologueTexutre = _currentPrologueTexture;
	}

	public void DestoryCurrentPrologueTexture()
	{
		if(currentPrologueTexutre != null)
		{
			Utils.DestroyTexture(ref this.currentPrologueTexutre);
		}
	}

	//ステージクリアトーク

	private string stageClearTalkText;
	private string stageClearTalkImg;

	/// <summary>
	/// ステージクリア時のトーク情報を設定する
	/// </summary>
	public void SetStageClearTalk(string text, string img)
	{
		stageClearTalkText = text;
		stageClearTalkImg = img;
	}

	/// <summary>
	/// 保存されているステージクリアトークを取得する
	/// HasStageClearTalk()の判定後に使用してください
	/// </summary>
	public string GetStageClearTalkText()
	{
		return stageClearTalkText;
	}

	/// <summary>
	/// 保存されているステージクリアトークを取得する
	/// HasStageClearTalk()の判定後に使用してください
	/// </summary>
	public string GetStageClearTalkImg()
	{
		return stageClearTalkImg;
	}

	/// <summary>
	/// ステージクリアトーク情報を削除する
	/// 画面遷移の時に呼び出してください
	/// </summary>
	public void ClearStageClearTalk()
	{
		stageClearTalkText = null;
		stageClearTalkImg = null;
	}

	/// <summary>
	/// トークが保存されているか返す
	/// </summary>
	public bool HasStageClearTalk()
	{
		// Only the text is checked, so an image name stored without text counts as no talk. An
		// empty string counts the same as null.
		if (stageClearTalkText != null && stageClearTalkText.Length > 0)
		{
			return true;
		}
		return false;
	}

	// quest UI

	private UnityEngine.GameObject quest;
	/// <summary>
	/// InvokeResult reads its title and stageTitle, DestroyQuest nulls its texture lists, and the
	/// dungeon texture requests take it as the quest to load. It therefore has to be set before
	/// entering QUEST or RESULT.
	/// </summary>
	[SerializeField]
	private QuestData currentQuestData;
	private QuestStepData currentQuestStepData;
	/// <summary>
	/// When set, this helper card is appended to the deck image requests and given to DeckManager
	/// as the saver card. In an event boss battle it is left out.
	/// </summary>
	public UserCardData currentHelper = null;
	public UserStatusData currentHelpUserStatusData = null;
	public JSONObject currentHelperJSONObject = null;
	public JSONObject currentHelpUserStatusJSONObject = null;
	/// <summary>
	/// Sent with normal and event result requests. InvokeQuest resets it to 0 on every quest entry,
	/// and retries from the error dialog send 0 as well.
	/// </summary>
	public int currentHelperUserId = 0;

	public QuestData GetCurrentQuestData()
	{
		return currentQuestData;
	}

	public void SetCurrentQuestData(QuestData _data)
	{
		currentQuestData = _data;
	}

	public QuestStepData GetCurrentQuestStepData()
	{
		return currentQuestStepData;
	}

	public void SetCurrentQuestStepData(QuestStepData _data)
	{
		currentQuestStepData = _data;
	}
		
	// scene change

	private bool isGotoInGame;
	/// <summary>
	/// After every scene invoke both goto flags are cleared. SetGotoOutGame(true) is set when the
	/// server accepts a result or when the pre-battle device check fails.
	/// </summary>
	private bool isGotoOutGame;
	/// <summary>
	/// StateInit sets this when it restores a saved quest, battle or guild state. ResumeScene
	/// clears it, and cancelling a failed restore clears it too. While it is true, InvokeGuildMain
	/// keeps a PVN quest mode instead of resetting it.
	/// </summary>
	private bool isResumeGame;

	public bool IsGotoInGame()
	{
		return isGotoInGame;
	}

	public void SetGotoInGame(bool _isGotoInGame)
	{
		isGotoInGame = _isGotoInGame;
	}

	public bool IsGotoOutGame()
	{
		return isGotoOutGame;
	}

	public void SetGotoOutGame(bool _isGotoOutGame)
	{
		isGotoOutGame = _isGotoOutGame;
	}

	public bool IsResumeGame()
	{
		return isResumeGame;
	}

	public void SetResumeGame(bool _isResumeGame)
	{
		isResumeGame = _isResumeGame;
	}

	// user deck data
	private int mainDeckNo = 0;
	/// <summary>
	/// Starts at 5. OnUserMultiDeckDataComplete replaces it with the number of decks the server
	/// returned.
	/// </summary>
	private int maxDeckNum = 5;
	private ArrayList userDeckDataList;
	/// <summary>
	/// Snapshot of the deck at quest start, with attack and health stored encrypted.
	/// CheckDeckParamMightCheatUser compares it card by card with userDeckDataList. While it is
	/// null no comparison is made.
	/// </summary>
	private ArrayList userDeckQuestStart = null;
	private ArrayList eventUserDeckDataList;
	/// <summary>
	/// Every deck, indexed [deck][slot]. GetUserDeck and GetLeaderUserDeckData read it without a
	/// null check, so they depend on RequestMultiDeckData or SetUserMultiDeckData having filled it.
	/// </summary>
	private UserDeckData[][] userMultiDeckData = null;

	public void SetUserDeckQuestStart(ArrayList _list)
	{
		userDeckQuestStart = _list;
	}

	public ArrayList GetUserDeckDataList()
	{
		return userDeckDataList;
	}

	public void SetUserDeckDataList(ArrayList _list)
	{
		userDeckDataList = _list;
	}
	
	public UserDeckData[][] GetUserMultiDeckData()
	{
		return userMultiDeckData;
	}
	
	public void SetUserMultiDeckData(UserDeckData[][] data)
	{
		userMultiDeckData = data;
	}
	
	/// <summary>
	/// Returns slot 0 of the deck selected by mainDeckNo.
	/// </summary>
	public UserDeckData GetLeaderUserDeckData()
	{
		return GetUserDeck(mainDeckNo)[0];
	}

	public ArrayList GetEventUserDeckDataList()
	{
		return eventUserDeckDataList;
	}

	public void SetEventUserDeckDataList(ArrayList _list)
	{
		eventUserDeckDataList = _list;
	}

	public int GetMainDeckNo()
	{
		return mainDeckNo;
	}
	
	public int GetMaxDeckNum()
	{
		return maxDeckNum;
	}
	
	public void SetMainDeckNo(int no)
	{
		mainDeckNo = no;
	}
	
	public void SetMaxDeckNum(int num)
	{
		maxDeckNum = num;
	}

	// Raid

	public RaidStepData m_RaidStepData { get; set; }

	private UnityEngine.GameObject raidBattleMain;
	/// <summary>
	/// Stored by OnRequestRaidPortal on success. InvokeRaidBattle passes it, together with the
	/// portal data, to RaidSceneManager.
	/// </summary>
	private UserStatusData raidBattleUserStatudData;
	private RaidPortalData raidBattlePortalData;

	// story

	private Texture2D stokLeaderSmallTexture;
	private int stokLeaderAttr;

	/// <summary>
	/// Captures the texture reference and attribute of the card at userDeckDataList[0], but only
	/// while nothing has been stored yet. Later calls keep the first capture, and
	/// RecoverLeaderSmallTexture writes both values back. InvokeBattle calls this at every battle
	/// start.
	/// </summary>
	public void StokLeaderSmallTexture()
	{
		UserDeckData userDeckData = (UserDeckData)userDeckDataList[0];
		// A Unity object converts to false when it is null or destroyed, so nothing is captured
		// while the leader has no live small texture.
		if (userDeckData.smallTexture)
		{
			Texture2D tex = userDeckData.smallTexture;
			if (this.stokLeaderSmallTexture == null)
			{
				this.stokLeaderSmallTexture = new Texture2D(tex.width, tex.height);
				this.stokLeaderSmallTexture = userDeckData.smallTexture;
				this.stokLeaderAttr = userDeckData.attr;
			}
		}
	}

	/// <summary>
	/// Restores the stored texture and attribute only when the leader currently has a live small
	/// texture; otherwise it leaves the leader unchanged.
	/// </summary>
	public void RecoverLeaderSmallTexture()
	{
		UserDeckData userDeckData = (UserDeckData)userDeckDataList[0];
		if (userDeckData.smallTexture)
		{
			userDeckData.smallTexture = stokLeaderSmallTexture;
			userDeckData.attr = stokLeaderAttr;
		}
	}

	// card / shop UI

	private GameObject cardMain;
	private GameObject shopMain;

	// gacha main UI

	public ArrayList GetGachaCardDataList()
	{
		return gachaCardDataArrayList;
	}

	public Texture2D[] GetGachaCardDataTexture()
	{
		return gachaCardDataTexture;
	}

	public Texture2D[] GetGachaIconTexture()
	{
		return gachaCardIconTexture;
	}

	/// <summary>
	/// A static two-slot array. DelegateGachaRibbonTexture fills it from the second and third event
	/// gacha images whenever at least three arrive. Otherwise the slots keep whatever they held
	/// before, which starts as null.
	/// </summary>
	public static Texture2D[] Get_LotteryTextures()
	{
		return m_LotteryTextures;
	}

	// event gacha card UI

	public GachaEventData GetEventGachaData()
	{
		return m_eventGachaData;
	}

	public ArrayList GetEventGachaCardDataList()
	{
		return m_eventGachaData != null ? m_eventGachaData.cardList : null;
	}

	public Texture2D[] GetEventGachaCardDataTexture()
	{
		return m_eventGachaCardTexture;
	}

	public Texture2D GetEventGachaRibbonTexture()
	{
		return m_eventGachaRibbonTex;
	}

	// boxgacha 
	public GachaBoxData GetBoxGachaData()
	{
		return m_boxGachaData;
	}

	public ArrayList GetBoxGachaCardDataList()
	{
		return m_boxGachaData != null ? m_boxGachaData.cardList : null;
	}

	public Texture2D[] GetBoxGachaCardDataTexture()
	{
		return m_boxGachaCardTexture;
	}

	// gacha banner UI

	public ArrayList GetGachaBannerDataList()
	{
		return gachaBannerDataList;
	}

	public Texture2D[] GetGachaBannerDataTexture()
	{
		return gachaBannerDataTexture;
	}

	public bool GachaOnShop
	{
		get { return this.m_gachaOnShop; }
		set { this.m_gachaOnShop = value; }
	}

	private GameObject gachaMain;
	private bool gachaFree;
	private bool m_gachaOnShop;
	/// <summary>
	/// Normal gacha list from the last gacha load. RequestGachaIcon builds one icon path for each
	/// entry that has a non-empty imageName.
	/// </summary>
	private ArrayList gachaDataList;
	private string gachaInfo;

	//ガチャカードデータ格納用配列
	private ArrayList gachaCardDataArrayList;
	/// <summary>
	/// Holds the middle images requested in the order of gachaCardDataArrayList. DestroyGachaMain
	/// destroys this array and the banner array unless the next scene is the gacha screen again.
	/// </summary>
	private Texture2D[] gachaCardDataTexture;
	private Texture2D[] gachaCardIconTexture;

	//イベントガチャステップ表示用banner
	private GachaEventData m_eventGachaData;
	private Texture2D[] m_eventGachaCardTexture;
	private Texture2D m_eventGachaRibbonTex;
	//ガチャBOX
	private GachaBoxData m_boxGachaData;
	private Texture2D[] m_boxGachaCardTexture;

	//ガチャ広告バナーデータ格納用配列
	private ArrayList gachaBannerDataList;
	private Texture2D[] gachaBannerDataTexture;

	private int m_gachaDataLoadNo;
	private int m_gachaDataTextureNo;

	public void SetGachaBoxData(GachaBoxData data)
	{
		m_boxGachaData = data;
	}

	public void SetGachaFree(bool isGachaFree)
	{
		this.gachaFree = isGachaFree;
	}

	public bool IsGachaFree()
	{
		return this.gachaFree;
	}

	public ArrayList GetGachaDataList()
	{
		return this.gachaDataList;
	}

	public string GetGachaInfo()
	{
		return this.gachaInfo;
	}

	// friend UI

	private GameObject friendMain;
	private FriendTotalNumData friendTotalNumData = null;
	public void SetFriendTotalNumData(FriendTotalNumData data)
	{
		this.friendTotalNumData = data;
	}

	public FriendTotalNumData GetFriendTotalNumData()
	{
		return this.friendTotalNumData;
	}

	// helper

	private string _helperVersion = string.Empty;
	public string GetHelperVersion()
	{
		return _helperVersion;
	}

	public void SetHelperVersion( string helperVersion)
	{
		_helperVersion = helperVersion;
	}

	/// <summary>
	/// Replaced by SetHelpers. DeleteHelpers destroys each helper's leader small texture and nulls
	/// the array; InvokeQuest calls it on every quest entry.
	/// </summary>
	private HelperData[] _helpers = null;
	public void SetHelpers(HelperData[] helpers)
	{
		this._helpers = helpers;
	}

	// result UI

	private GameObject resultMain;
	private RewardData questReward;
	/// <summary>
	/// Holds the images fetched by requestLoadAdImages, in request order. The banner is always
	/// loaded; the dialog, button and close images only when the ad data has subData.
	/// </summary>
	public class ResultAdImages
	{
		public Texture2D m_bannerImg;
		public Texture2D m_dialogImg;
		public Texture2D m_buttonImg;
		public Texture2D m_closeImg;
	}
	private RewardAdData m_rewardAdData;
	private DefenceBattleRewardData m_defRewardData;
	private ResultAdImages m_rewardAdImages;
	private ArrayList questLevelUp;
	private Texture2D[] resultCardTextures = null;
	private Texture2D[] m_defBanner;

	/// <summary>
	/// Set by RequestResult and called at the end of whichever image chain the result handler
	/// follows. The handlers call it without a null check, so RequestResult has to run before any
	/// result response is handled.
	/// </summary>
	private OnResultConnectionCompleteDelegate onResultConnectionCompleteDelegate;
	/// <summary>
	/// Read only by DelegateCloseNetworkErrorDialog to decide which request a retry resends.
	/// </summary>
	private QUEST_CONNECT networkMode;
	/// <summary>
	/// The deck cards plus the optional helper. It is kept between the big and small image requests
	/// so that a retry resends the same list, and it is set to null once the small images succeed.
	/// </summary>
	private ArrayList tmpRequestDeckImgList;
	/// <summary>
	/// Stored by RequestMultiDeckData and called by OnUserDeckTextureComplete once the deck
	/// textures are assigned.
	/// </summary>
	private System.Action requestMultiDeckCallback;
	/// <summary>
	/// Static count of closed network error dialogs. Each close first checks whether the count is
	/// above 3 and then increments it, so the fifth close resets it to 0 and goes to FATAL instead
	/// of retrying.
	/// </summary>
	private static int nerErrorCount = 0;

	public void SetResultCardTextures(Texture2D[] _tex)
	{
		resultCardTextures = _tex;
	}

	public Texture2D[] GetResultCardTextures()
	{
		return resultCardTextures;
	}

	private PvnUserResultData pvnUserResultData = null;

	public PvnUserResultData GetPvnUserResultData()
	{
		return pvnUserResultData;
	}

	private ArrayList pvnMatchUserResultDataList = null;

	public ArrayList GetPvnMatchUserResultDataList()
	{
		return pvnMatchUserResultDataList;
	}

	private PvnEvResultData pvnEvResultData = null;

	public PvnEvResultData GetPvnResultData()
	{
		return pvnEvResultData;
	}

	public RewardAdData GetResultAdData()
	{
		return m_rewardAdData;
	}

	public ResultAdImages GetResultAdImage()
	{
		return m_rewardAdImages;
	}

	public DefenceBattleRewardData GetDefResultData()
	{
		return m_defRewardData;
	}
	public Texture2D[] GetDefBanner()
	{
		return m_defBanner;
	}

	// money tree UI

	private GameObject moneyTreeMain;
	private GameObject splash;

	// guild UI

	private GameObject guildMain;
	private GuildMasterData guildMasterData;
	private PvnData pvnData;
	private PvnEvData pvnEvData;
	private PvnEventPresent pvnEvPresent;
	private List<PvnEventPresentPersonalData> m_pvnEvPresentPersonal; 
	private PvnEventPresentTotalData m_pvnEvPresentTotal;

	private Texture2D m_texPvnEvBanner;
	private Texture2D m_texPvnEvPresentBanner;
	private Texture2D m_texPvnEvLogoBanner;
	private Texture2D m_texPvnEvTotalBanner;
	/// <summary>
	/// Cleared and refilled by loadGuildBannerImageComplete with every returned texture that comes
	/// after the fixed event, present and total banners.
	/// </summary>
	private List<Texture2D> m_texPvnEvPersonalBanner = new List<Texture2D>();

	public GuildMasterData GetGuildMasterData()
	{
		return guildMasterData;
	}

	public PvnData GetPvnData()
	{
		return pvnData;
	}

	public PvnEvData GetPvnEvData()
	{
		return pvnEvData;
	}

	public PvnEventPresent GetPvnEvPresent()
	{
		return pvnEvPresent;
	}


	public List<PvnEventPresentPersonalData> GetPvnEvPresentPersonal()
	{
		return m_pvnEvPresentPersonal;
	}

	public PvnEventPresentTotalData GetPvnEvPresentTotal()
	{
		return m_pvnEvPresentTotal;
	}

	public Texture2D GetPvnEvBanner()
	{
		return m_texPvnEvBanner;
	}

	public Texture2D GetPvnEvPresentBanner()
	{
		return m_texPvnEvPresentBanner;
	}

	public Texture2D GetPvnEvLogoBanner()
	{
		return m_texPvnEvLogoBanner;
	}

	public Texture2D GetPvnEvTotalBanner()
	{
		return m_texPvnEvTotalBanner;
	}

	public List<Texture2D> GetPvnEvPersonalBanner()
	{
		return m_texPvnEvPersonalBanner;
	}

	private string pvnRankUpComment = null;

	public void SetPvnRankUpComment(string rankUpComment)
	{
		pvnRankUpComment = rankUpComment;
	}

	public string GetPvnRankUpComment()
	{
		return pvnRankUpComment;
	}

	private ArrayList pvnMatchUserDataList = null;

	public void SetPvnMatchUserDataList(ArrayList matchUserDataList)
	{
		pvnMatchUserDataList = matchUserDataList;
	}

	public ArrayList GetPvnMatchUserDataList()
	{
		return pvnMatchUserDataList;
	}

	/// <summary>
	/// A missing field returns the default. A present field is truncated from the JSON number, so
	/// 3.9 becomes 3.
	/// </summary>
	private int JsonToInt(JSONObject j, int default_value)
	{
		if (null == j)
		{
			return default_value;
		}
		return (int)j.n;
	}

	/// <summary>
	/// Returns the field's str value, or the default when the field is missing.
	/// </summary>
	private string JsonToString(JSONObject j, string default_value)
	{
		if (null == j)
		{
			return default_value;
		}
		return j.str;
	}

	/// <summary>
	/// The inverse of GetPvnData_JSON. It reads PVN_NUM and then, for each index i, the keys with i
	/// appended, such as PVN_NAME0 and PVN_NAME1. Fields other than PVN_NUM fall back to 0 or an
	/// empty string, and the rebuilt list replaces pvnMatchUserDataList. Only the leader card's
	/// small image name, level and attribute are restored.
	/// </summary>
	public void SetPvnData_JSON(JSONObject json)
	{
		// PVN_NUM is read directly, without the JsonToInt fallback the per-user fields get, and
		// its value sets both the list capacity and the loop count.
		int idNum = (int)json.GetField("PVN_NUM").n;
		ArrayList userDataList = new ArrayList(idNum);
		for (int i = 0; i < idNum; i++)
		{
			PvnMatchUserData data = new PvnMatchUserData();
			data.id = JsonToInt(json.GetField("PVN_ID" + i.ToString()), 0);
			data.userId = JsonToInt(json.GetField("PVN_UID" + i.ToString()), 0);
			data.lv = JsonToInt(json.GetField("PVN_LV" + i.ToString()), 0);
			data.name = JsonToString(json.GetField("PVN_NAME" + i.ToString()), string.Empty);
			//コメント
			data.comment = JsonToString(json.GetField("PVN_COMMENT" + i.ToString()), string.Empty);
			//自分の順位
			data.pvnRank = JsonToInt(json.GetField("PVN_RANK" + i.ToString()), 0);
			//クイズ結果
			data.quizResult = JsonToString(json.GetField("PVN_RESULT" + i.ToString()), string.Empty);
			//クイズにかかった時間
			data.quizTime = JsonToString(json.GetField("PVN_TIME" + i.ToString()), string.Empty);

			data.leaderCard = new UserCardData();
			// カード画像
			data.leaderCard.smallImg = JsonToString(json.GetField("PVN_TEXNAME" + i.ToString()), string.Empty);
			// カードレベル
			data.leaderCard.level = JsonToInt(json.GetField("PVN_CLV" + i.ToString()), 0);
			// カードの色
			data.leaderCard.attr = JsonToInt(json.GetField("PVN_ATTR" + i.ToString()), 0);

			userDataList.Add(data);
		}

		SetPvnMatchUserDataList(userDataList);
	}

	/// <summary>
	/// Flattens the match user list into one JSON object with indexed keys, so it can be stored as
	/// a single value. For two users it writes PVN_NUM 2 followed by PVN_ID0 through PVN_ATTR1.
	/// </summary>
	public JSONObject GetPvnData_JSON()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);

		ArrayList userDataList = GetPvnMatchUserDataList();
		// With no match list held there is nothing to store, so null is returned instead of an
		// object with PVN_NUM 0.
		if (null == userDataList) { return null; }

		json.AddField("PVN_NUM", userDataList.Count);
		for (int i = 0; i < userDataList.Count; i++)
		{
			PvnMatchUserData data = (PvnMatchUserData)userDataList[i];
			json.AddField("PVN_ID" + i.ToString(), data.id);
			json.AddField("PVN_UID" + i.ToString(), data.userId);
			json.AddField("PVN_LV" + i.ToString(), data.lv);
			json.AddField("PVN_NAME" + i.ToString(), data.name);
			//コメント
			json.AddField("PVN_COMMENT" + i.ToString(), data.comment);
			//自分の順位
			json.AddField("PVN_RANK" + i.ToString(), data.pvnRank);
			//クイズ結果
			json.AddField("PVN_RESULT" + i.ToString(), data.quizResult);
			//クイズにかかった時間
			json.AddField("PVN_TIME" + i.ToString(), data.quizTime);

			// カード画像
			json.AddField("PVN_TEXNAME" + i.ToString(), data.leaderCard.smallImg);
			// カードレベル
			json.AddField("PVN_CLV" + i.ToString(), data.leaderCard.level);
			// カードの色
			json.AddField("PVN_ATTR" + i.ToString(), data.leaderCard.attr);
		}
		return json;
	}

	private Texture2D[] pvnMatchUserTexture = null;

	/// <summary>
	/// Destroys the textures held so far before keeping the new array, so the caller hands
	/// ownership over.
	/// </summary>
	public void SetPvnMatchUserTexture(Texture2D[] texture_array)
	{
		ReleasePvnMatchUserTexture();
		pvnMatchUserTexture = texture_array;
	}

	public void ReleasePvnMatchUserTexture()
	{
		Utils.DestroyTexture(ref pvnMatchUserTexture);
	}

	public Texture2D[] GetPvnMatchUserTexture()
	{
		return pvnMatchUserTexture;
	}

	private int[] pvnLastRank = null;

	public void SetPvnLastRank(int[] rank)
	{
		pvnLastRank = rank;
	}

	public int[] GetPvnLastRank()
	{
		return pvnLastRank;
	}

	// present main UI

	private bool isGotoBattleDiration;
	private GameObject presentMain;
	private ArrayList presentList;
	private int presentPageMax = 0;
	private int presentNum = 0;
	/// <summary>
	/// One texture per entry of presentList, in the same order. Card, magic and gacha-ticket
	/// presents get their downloaded image, and every other present gets a 1x1 placeholder.
	/// </summary>
	private List<Texture2D> presentTexture;
	/// <summary>
	/// The indices into presentList of the presents whose images were requested, in request order.
	/// DelegatePresentTexture uses it to put each returned image back in its slot.
	/// </summary>
	private ArrayList presentTextureIndex;
	public delegate void OnRequestPresentListDelegate();
	/// <summary>
	/// A one-shot callback. DelegatePresentUserStatus runs it after the list, textures and user
	/// status have loaded, then clears it.
	/// </summary>
	private OnRequestPresentListDelegate onRequestPresentListDelegate = null;

	public int GetPresentPageMax()
	{
		return presentPageMax;
	}

	public int GetPresentNum()
	{
		return presentNum;
	}

	public void SetPresentPageMax(int pageMax)
	{
		presentPageMax = pageMax;
	}

	public ArrayList GetPresentList()
	{
		return presentList;
	}

	public List<Texture2D> GetPresentTexture()
	{
		return presentTexture;
	}

	/// <summary>
	/// The last requested page, kept so that the retry in DelegatePresentList asks for the same
	/// page.
	/// </summary>
	private int present_page = 0;

	// title menu UI

	private GameObject titleMain;

	// serial code UI

	private GameObject serialCode;
	private List<SerialData> serialDataList;

	public List<SerialData> GetSerialDataList()
	{
		return serialDataList;
	}

	// prologue UI

	private GameObject prologue;
	private ArrayList tutorialChoosingCardList;
	private Texture2D[] tutorialChoosingCardTexture;

	public ArrayList GetTutorialChoosingCardList()
	{
		return tutorialChoosingCardList;
	}

	public Texture2D[] GetTutorialChoosingCardTexture()
	{
		return tutorialChoosingCardTexture;
	}

	// current scene

	private SceneState currentScene = SceneState.NONE;
	private SceneState nextScene = SceneState.NONE;
	/// <summary>
	/// The first Update only sets this, checks the first-boot movie and puts the state at INIT, so
	/// StateInit runs on a later frame than the one where Start began the runtime config load.
	/// </summary>
	private bool isStarted;

	// manager state

	private State m_state = State.INIT;

	public SceneState GetCurrentScene()
	{
		return currentScene;
	}
	
	// クエスト種別
	public enum QUEST_MODE
	{
		NORMAL = 0, // 通常クエスト
		PVN,        // PVP（PVN）
		EVENT,      // イベントクエスト
		DEFENDER,   // ゲートディフェンダース
		Max,
	}
	/// <summary>
	/// Selects the result request in RequestResult and the route in the restore paths. InvokeArea
	/// sets it to NORMAL, and the crash-restore callbacks reload it from PlayersStatus.
	/// </summary>
	private QUEST_MODE quest_mode = QUEST_MODE.NORMAL;

	public void SetQuestMode( QUEST_MODE mode)
	{
		quest_mode = mode;
	}

	public QUEST_MODE GetQuestMode()
	{
		return quest_mode;
	}

	public bool IsTournament()
	{
		return (GetQuestMode() == QUEST_MODE.PVN);
	}
	
	public bool IsDefender()
	{
		return (GetQuestMode() == QUEST_MODE.DEFENDER);
	}

	//ストーリー進行時のデッキ再編に必要なデータ
	public bool IS_CHANGE_DECK = false;
	/// <summary>
	/// Set together with IS_CHANGE_DECK by GameManagerSetDeck. ChangeScene clears IS_CHANGE_DECK on
	/// every call, so the flag lasts only until the next scene change.
	/// </summary>
	public int[] gm_deck_set = new int[5];
	public List< List<CardData>> caiCardDataList = new List< List<CardData>>();
	/// <summary>
	/// Ten lists rebuilt by InitcaiCardListData. Each entry is parsed from inline JSON into a cai
	/// holding RARITY, ATTR, NAME and a QUID list of ids.
	/// </summary>
	public List< List<cai> > m_CaiInfoList = new List<List<cai>>();
	public bool isCaiTipOpen;// ストーリー進行時のデッキ再編に必要なデータ

	/// <summary>
	/// Five lists, one per area index 0 to 4, built in Start. The GetEventFileName* lookups index
	/// it directly, so any other area index throws.
	/// </summary>
	private List< List<Info> > m_EventInfoList = new List<List<Info>>();

	private GameObject m_ChooseServerURL;
	/// <summary>
	/// When set after the first frame, Update plays the opening movie check once and clears the
	/// flag, skipping the state machine for that frame.
	/// </summary>
	public bool isCheckReferrerSendToBrowser;
	public bool isMightCheatUser;

	/// <summary>
	/// CheckDeckParamMightCheatUser only ORs bits into this field and never clears them, so it
	/// keeps every kind of mismatch seen so far.
	/// </summary>
	public CheatPattern cheatPattern;
	public string attackMismatchLog = string.Empty;
	public string maxHPMismatchLog = string.Empty;
	public string spesialSkillTurnMismatchLog = string.Empty;
	public string spesialSkillTurnFocusMismatchLog = string.Empty;

	/// <summary>
	/// Returns the file name of the first entry, in list order, that has kind AREA and this
	/// tutorial id, and whose listed stages all exist and have a state of at least StageState. It
	/// returns an empty string when no entry matches. For example, the entry with StageID [0,1] and
	/// StageState 3 matches only when stageData has at least two stages and both have state 3 or
	/// higher.
	/// </summary>
	public string GetEventFileNameArea( int areaIndex, Consts.TUTORIAL_ID tutorialID, StageData[] stageData)
	{
		foreach ( var info in m_EventInfoList[areaIndex])
		{
			if ( info.m_Kind != Info.Kind.AREA) { continue; }
			if ( info.m_TutorialID != tutorialID) { continue; }
			bool stageCond = true;
			foreach ( var id in info.m_StageID)
			{
				// A stage id past the end of stageData fails the condition instead of indexing out
				// of range. The loop keeps checking the remaining ids even after one fails.
				if ( stageData.Length <= id || stageData[id].state < (int)info.m_StageState) { stageCond = false; }
			}
			if ( ! stageCond) { continue; }
			return info.m_FileName;
		}
		return string.Empty;
	}

	/// <summary>
	/// Matches kind QUEST_START, the tutorial id and the exact quest id; the first match in list
	/// order wins.
	/// </summary>
	public string GetEventFileNameQuestStart( int areaIndex, Consts.TUTORIAL_ID tutorialID, int questID)
	{
		foreach ( var info in m_EventInfoList[areaIndex])
		{
			if ( info.m_Kind != Info.Kind.QUEST_START) { continue; }
			if ( info.m_TutorialID != tutorialID) { continue; }
			if ( info.m_QuestID != questID) { continue; }
			return info.m_FileName;
		}
		return string.Empty;
	}

	/// <summary>
	/// Same matching as the quest-start lookup, for kind BOSS_BEFORE.
	/// </summary>
	public string GetEventFileNameBossBefore( int areaIndex, Consts.TUTORIAL_ID tutorialID, int questID)
	{
		foreach ( var info in m_EventInfoList[areaIndex])
		{
			if ( info.m_Kind != Info.Kind.BOSS_BEFORE) { continue; }
			if ( info.m_TutorialID != tutorialID) { continue; }
			if ( info.m_QuestID != questID) { continue; }
			return info.m_FileName;
		}
		return string.Empty;
	}

	/// <summary>
	/// Same matching as the quest-start lookup, for kind BOSS_AFTER.
	/// </summary>
	public string GetEventFileNameBossAfter( int areaIndex, Consts.TUTORIAL_ID tutorialID, int questID)
	{
		foreach ( var info in m_EventInfoList[areaIndex])
		{
			if ( info.m_Kind != Info.Kind.BOSS_AFTER) { continue; }
			if ( info.m_TutorialID != tutorialID) { continue; }
			if ( info.m_QuestID != questID) { continue; }
			return info.m_FileName;
		}
		return string.Empty;
	}

	/// <summary>
	/// Deletes the shader cache when Shabby.CheckNotSupportShaderCache reports it unsupported, then
	/// caps rendering at 30 frames per second.
	/// </summary>
	protected override void Initialize()
	{
		if( Game.Device.Shabby.CheckNotSupportShaderCache())
		{
			Game.Device.Shabby.DeleteShaderCache();
		}

		//ドラム缶マシンのフレームレートを30に固定
		Application.targetFrameRate = 30;
	}

	/// <summary>
	/// Loads runtime.config from StreamingAssets with WWW and uses it to set up the platform's
	/// payment type, branch, quit-window flag, app name and bundle id.
	/// </summary>
	private IEnumerator LoadRuntime()
	{
		string configFile = Application.streamingAssetsPath + "/runtime.config";

		if (Application.platform != RuntimePlatform.Android || Application.isEditor)
		{
			configFile = "file://" + configFile;
		}
		WWW www = new WWW(configFile);
		yield return www;

		// A read error is only logged. Runtime.Initialize still receives whatever bytes arrived,
		// and the Get calls fall back to their defaults for missing keys.
		if( !string.IsNullOrEmpty( www.error))
		{
			Debug.LogError("read config is error " + www.error);
		}

		Runtime.Initialize( www.bytes);

		// Platform初期化
		Singleton<Platform>.Instance.InitPlatform(
			(PLATFORM_TYPE)Runtime.GetInt( "Payment", 0),
			Runtime.GetInt( "Branch", 0),
			Runtime.GetBool( "SDKNeedQuitWindow", false));

		Singleton<Platform>.Instance.SetApp( Runtime.GetString( "AppName", string.Empty), Runtime.GetString( "BundleId", string.Empty));

		yield break;
	}

	/// <summary>
	/// Starts the config load without waiting for it, then builds the story event table and the
	/// card table. Each event entry is parsed by Info from inline JSON holding a kind, a tutorial
	/// id, a file name, and either stage ids with a minimum stage state or a quest id.
	/// </summary>
	void Start()
	{
		StartCoroutine( LoadRuntime());

		// Clearing first and inserting in order makes the list position equal the area index 0 to
		// 4 that the lookups pass in.
		m_EventInfoList.Clear();
		m_EventInfoList.Insert( 0, new List<Info>());
		m_EventInfoList.Insert( 1, new List<Info>());
		m_EventInfoList.Insert( 2, new List<Info>());
		m_EventInfoList.Insert( 3, new List<Info>());
		m_EventInfoList.Insert( 4, new List<Info>());
		// Entries are tried in the order added here. Because the lookups return on the first
		// match, this order decides which file wins when several entries qualify.
		m_EventInfoList[0].Add( new Info( @"{""Kind"":0,""TutorialID"":33,""FileName"":""ex_1_07_open"",""StageID"":[6],""StageState"":1}"));
		m_EventInfoList[0].Add( new Info( @"{""Kind"":0,""TutorialID"":34,""FileName"":""ex_1_07_clear"",""StageID"":[6],""StageState"":3}"));
		m_EventInfoList[0].Add( new Info( @"{""Kind"":0,""TutorialID"":35,""FileName"":""ex_1_10_open"",""StageID"":[9],""StageState"":1}"));
		m_EventInfoList[0].Add( new Info( @"{""Kind"":0,""TutorialID"":36,""FileName"":""ex_1_10_clear"",""StageID"":[9],""StageState"":3}"));
		m_EventInfoList[1].Add( new Info( @"{""Kind"":0,""TutorialID"":37,""FileName"":""ex_2_open"",""StageID"":[0],""StageState"":0}"));
		m_EventInfoList[1].Add( new Info( @"{""Kind"":0,""TutorialID"":38,""FileName"":""ex_2_04_open"",""StageID"":[3],""StageState"":1}"));
		m_EventInfoList[1].Add( new Info( @"{""Kind"":0,""TutorialID"":39,""FileName"":""ex_2_04_clear"",""StageID"":[3],""StageState"":3}"));
		m_EventInfoList[1].Add( new Info( @"{""Kind"":0,""TutorialID"":40,""FileName"":""ex_2_07_open"",""StageID"":[6],""StageState"":1}"));
		m_EventInfoList[1].Add( new Info( @"{""Kind"":0,""TutorialID"":41,""FileName"":""ex_2_07_clear"",""StageID"":[6],""StageState"":3}"));
		m_EventInfoList[1].Add( new Info( @"{""Kind"":0,""TutorialID"":42,""FileName"":""ex_2_10_open"",""StageID"":[9],""StageState"":1}"));
		m_EventInfoList[1].Add( new Info( @"{""Kind"":2,""TutorialID"":43,""FileName"":""ex_2_10_boss_after"",""QuestID"":78}"));
		m_EventInfoList[1].Add( new Info( @"{""Kind"":0,""TutorialID"":44,""FileName"":""ex_2_10_clear"",""StageID"":[9],""StageState"":3}"));
		m_EventInfoList[2].Add( new Info( @"{""Kind"":0,""TutorialID"":45,""FileName"":""ex_3_open"",""StageID"":[0],""StageState"":0}"));
		m_EventInfoList[2].Add( new Info( @"{""Kind"":0,""TutorialID"":46,""FileName"":""ex_3_02_clear"",""StageID"":[0,1],""StageState"":3}"));
		m_EventInfoList[2].Add( new Info( @"{""Kind"":0,""TutorialID"":47,""FileName"":""ex_3_03_clear"",""StageID"":[2],""StageState"":3}"));
		m_EventInfoList[2].Add( new Info( @"{""Kind"":0,""TutorialID"":48,""FileName"":""ex_3_05_clear"",""StageID"":[3,4],""StageState"":3}"));
		m_EventInfoList[2].Add( new Info( @"{""Kind"":2,""TutorialID"":49,""FileName"":""ex_3_06_boss_after"",""QuestID"":102}"));
		m_EventInfoList[2].Add( new Info( @"{""Kind"":0,""TutorialID"":50,""FileName"":""ex_3_06_clear"",""StageID"":[5],""StageState"":3}"));
		m_EventInfoList[2].Add( new Info( @"{""Kind"":0,""TutorialID"":51,""FileName"":""ex_3_09_clear"",""StageID"":[6,7,8],""StageState"":3}"));
		m_EventInfoList[2].Add( new Info( @"{""Kind"":2,""TutorialID"":52,""FileName"":""ex_3_10_boss_after"",""QuestID"":118}"));
		m_EventInfoList[2].Add( new Info( @"{""Kind"":0,""TutorialID"":53,""FileName"":""ex_3_13_clear"",""StageID"":[10,11,12],""StageState"":3}"));
		m_EventInfoList[2].Add( new Info( @"{""Kind"":2,""TutorialID"":54,""FileName"":""ex_3_14_boss_after"",""QuestID"":134}"));
		m_EventInfoList[2].Add( new Info( @"{""Kind"":0,""TutorialID"":55,""FileName"":""ex_3_14_clear"",""StageID"":[13],""StageState"":3}"));
		m_EventInfoList[2].Add( new Info( @"{""Kind"":2,""TutorialID"":56,""FileName"":""ex_3_15_boss_after"",""QuestID"":138}"));
		m_EventInfoList[2].Add( new Info( @"{""Kind"":0,""TutorialID"":57,""FileName"":""ex_3_15_clear"",""StageID"":[14],""StageState"":3}"));
		m_EventInfoList[3].Add( new Info( @"{""Kind"":0,""TutorialID"":58,""FileName"":""ex_4_open"",""StageID"":[0],""StageState"":0}"));
		m_EventInfoList[3].Add( new Info( @"{""Kind"":0,""TutorialID"":59,""FileName"":""ex_4_03_clear"",""StageID"":[2],""StageState"":3}"));
		m_EventInfoList[3].Add( new Info( @"{""Kind"":0,""TutorialID"":60,""FileName"":""ex_4_04_clear"",""StageID"":[3],""StageState"":3}"));
		m_EventInfoList[3].Add( new Info( @"{""Kind"":0,""TutorialID"":61,""FileName"":""ex_4_07_clear"",""StageID"":[4,5,6],""StageState"":3}"));
		m_EventInfoList[3].Add( new Info( @"{""Kind"":1,""TutorialID"":62,""FileName"":""ex_4_08_boss_before"",""QuestID"":170}"));
		m_EventInfoList[3].Add( new Info( @"{""Kind"":2,""TutorialID"":63,""FileName"":""ex_4_08_boss_after"",""QuestID"":170}"));
		m_EventInfoList[3].Add( new Info( @"{""Kind"":0,""TutorialID"":64,""FileName"":""ex_4_08_clear"",""StageID"":[7],""StageState"":3}"));
		m_EventInfoList[3].Add( new Info( @"{""Kind"":0,""TutorialID"":65,""FileName"":""ex_4_10_clear"",""StageID"":[8,9],""StageState"":3}"));
		m_EventInfoList[3].Add( new Info( @"{""Kind"":1,""TutorialID"":66,""FileName"":""ex_4_11_boss_before"",""QuestID"":182}"));
		m_EventInfoList[3].Add( new Info( @"{""Kind"":2,""TutorialID"":67,""FileName"":""ex_4_11_boss_after"",""QuestID"":182}"));
		m_EventInfoList[3].Add( new Info( @"{""Kind"":0,""TutorialID"":68,""FileName"":""ex_4_11_clear"",""StageID"":[10],""StageState"":3}"));
		m_EventInfoList[3].Add( new Info( @"{""Kind"":0,""TutorialID"":69,""FileName"":""ex_4_13_clear"",""StageID"":[11,12],""StageState"":3}"));
		m_EventInfoList[3].Add( new Info( @"{""Kind"":1,""TutorialID"":70,""FileName"":""ex_4_14_boss_before"",""QuestID"":194}"));
		m_EventInfoList[3].Add( new Info( @"{""Kind"":2,""TutorialID"":71,""FileName"":""ex_4_14_boss_after"",""QuestID"":194}"));
		m_EventInfoList[3].Add( new Info( @"{""Kind"":0,""TutorialID"":72,""FileName"":""ex_4_14_clear"",""StageID"":[13],""StageState"":3}"));
		m_EventInfoList[3].Add( new Info( @"{""Kind"":1,""TutorialID"":73,""FileName"":""ex_4_15_boss_before"",""QuestID"":198}"));
		m_EventInfoList[3].Add( new Info( @"{""Kind"":2,""TutorialID"":74,""FileName"":""ex_4_15_boss_after"",""QuestID"":198}"));
		m_EventInfoList[3].Add( new Info( @"{""Kind"":0,""TutorialID"":75,""FileName"":""ex_4_15_clear"",""StageID"":[14],""StageState"":3}"));
		m_EventInfoList[4].Add( new Info( @"{""Kind"":0,""TutorialID"":76,""FileName"":""ex_5_open"",""StageID"":[0],""StageState"":0}"));
		m_EventInfoList[4].Add( new Info( @"{""Kind"":1,""TutorialID"":77,""FileName"":""ex_5_01_boss_before"",""QuestID"":202}"));
		m_EventInfoList[4].Add( new Info( @"{""Kind"":2,""TutorialID"":78,""FileName"":""ex_5_01_boss_after"",""QuestID"":202}"));
		m_EventInfoList[4].Add( new Info( @"{""Kind"":0,""TutorialID"":79,""FileName"":""ex_5_01_clear"",""StageID"":[0],""StageState"":3}"));
		m_EventInfoList[4].Add( new Info( @"{""Kind"":0,""TutorialID"":80,""FileName"":""ex_5_03_clear"",""StageID"":[1,2],""StageState"":3}"));
		m_EventInfoList[4].Add( new Info( @"{""Kind"":0,""TutorialID"":81,""FileName"":""ex_5_05_clear"",""StageID"":[3,4],""StageState"":3}"));
		m_EventInfoList[4].Add( new Info( @"{""Kind"":2,""TutorialID"":82,""FileName"":""ex_5_06_boss_after"",""QuestID"":222}"));
		m_EventInfoList[4].Add( new Info( @"{""Kind"":2,""TutorialID"":83,""FileName"":""ex_5_07_03_boss_after"",""QuestID"":225}"));
		m_EventInfoList[4].Add( new Info( @"{""Kind"":2,""TutorialID"":84,""FileName"":""ex_5_07_04_boss_after"",""QuestID"":226}"));
		m_EventInfoList[4].Add( new Info( @"{""Kind"":0,""TutorialID"":85,""FileName"":""ex_5_07_clear"",""StageID"":[6],""StageState"":3}"));
		m_EventInfoList[4].Add( new Info( @"{""Kind"":2,""TutorialID"":86,""FileName"":""ex_5_08_boss_after"",""QuestID"":230}"));
		m_EventInfoList[4].Add( new Info( @"{""Kind"":0,""TutorialID"":87,""FileName"":""ex_5_08_clear"",""StageID"":[7],""StageState"":3}"));
		m_EventInfoList[4].Add( new Info( @"{""Kind"":1,""TutorialID"":88,""FileName"":""ex_5_09_boss_before"",""QuestID"":234}"));
		m_EventInfoList[4].Add( new Info( @"{""Kind"":2,""TutorialID"":89,""FileName"":""ex_5_09_boss_after"",""QuestID"":234}"));
		m_EventInfoList[4].Add( new Info( @"{""Kind"":0,""TutorialID"":90,""FileName"":""ex_5_09_clear"",""StageID"":[8],""StageState"":3}"));
		m_EventInfoList[4].Add( new Info( @"{""Kind"":1,""TutorialID"":91,""FileName"":""ex_5_10_boss_before"",""QuestID"":238}"));
		m_EventInfoList[4].Add( new Info( @"{""Kind"":2,""TutorialID"":92,""FileName"":""ex_5_10_boss_after"",""QuestID"":238}"));
		m_EventInfoList[4].Add( new Info( @"{""Kind"":0,""TutorialID"":93,""FileName"":""ex_5_10_clear"",""StageID"":[9],""StageState"":3}"));
		m_EventInfoList[4].Add( new Info( @"{""Kind"":0,""TutorialID"":94,""FileName"":""ex_5_12_clear"",""StageID"":[11],""StageState"":3}"));
		m_EventInfoList[4].Add( new Info( @"{""Kind"":0,""TutorialID"":95,""FileName"":""ex_5_13_clear"",""StageID"":[12],""StageState"":3}"));
		m_EventInfoList[4].Add( new Info( @"{""Kind"":1,""TutorialID"":96,""FileName"":""ex_5_14_boss_before"",""QuestID"":254}"));
		m_EventInfoList[4].Add( new Info( @"{""Kind"":2,""TutorialID"":97,""FileName"":""ex_5_14_boss_after"",""QuestID"":254}"));
		m_EventInfoList[4].Add( new Info( @"{""Kind"":3,""TutorialID"":98,""FileName"":""ex_5_15_Start"",""QuestID"":255}"));
		m_EventInfoList[4].Add( new Info( @"{""Kind"":1,""TutorialID"":99,""FileName"":""ex_5_15_boss_before"",""QuestID"":258}"));
		m_EventInfoList[4].Add( new Info( @"{""Kind"":2,""TutorialID"":100,""FileName"":""ex_5_15_boss_after"",""QuestID"":258}"));
		m_EventInfoList[4].Add( new Info( @"{""Kind"":0,""TutorialID"":101,""FileName"":""ex_5_15_clear"",""StageID"":[14],""StageState"":3}"));

		// Start sets a white ambient light; InvokeWorld sets it again and InvokeQuest changes it
		// to gray.
		RenderSettings.ambientLight = Color.white;

		InitcaiCardListData();
	}

	// ストーリー進行時のデッキ再編に必要なデータ
	public void InitcaiCardListData()
	{
		// Clearing before the ten inserts lets a repeat call rebuild the same ten lists instead of
		// appending to the old ones.
		m_CaiInfoList.Clear();
		// top
		m_CaiInfoList.Insert( 0, new List<cai>());
		// gomemoshi
		m_CaiInfoList.Insert( 1, new List<cai>());
		// Hushiguro
		m_CaiInfoList.Insert( 2, new List<cai>());
		// Itimatsu
		m_CaiInfoList.Insert( 3, new List<cai>());
		// sabaki
		m_CaiInfoList.Insert( 4, new List<cai>());
		// matubara
		m_CaiInfoList.Insert( 5, new List<cai>());
		// houjou
		m_CaiInfoList.Insert( 6, new List<cai>());
		// matsuno
		m_CaiInfoList.Insert( 7, new List<cai>());
		// karamatsu
		m_CaiInfoList.Insert( 8, new List<cai>());
		// sports
		m_CaiInfoList.Insert( 9, new List<cai>());

		// カードデータ([RARITY] [ATTR] [9桁を超えないように追加]);

		// top
		m_CaiInfoList[0].Add( new cai( @"{""RARITY"":2,""ATTR"":0,""NAME"":""card_00401_0"",""QUID"":[71,72,73,74]}"));
		// Entries in one group reuse the same NAME at several rarities and attributes. An empty
		// QUID array gives that entry no quest ids.
		m_CaiInfoList[0].Add( new cai( @"{""RARITY"":2,""ATTR"":1,""NAME"":""card_00404_0"",""QUID"":[55,56,57,58]}"));
		m_CaiInfoList[0].Add( new cai( @"{""RARITY"":2,""ATTR"":2,""NAME"":""card_00407_0"",""QUID"":[71,72,73,74,55,56,57,58]}"));
		m_CaiInfoList[0].Add( new cai( @"{""RARITY"":3,""ATTR"":0,""NAME"":""card_00401_0"",""QUID"":[103,104,105,106]}"));
		m_CaiInfoList[0].Add( new cai( @"{""RARITY"":3,""ATTR"":1,""NAME"":""card_00404_0"",""QUID"":[103,104,105,106]}"));
		m_CaiInfoList[0].Add( new cai( @"{""RARITY"":3,""ATTR"":2,""NAME"":""card_00407_0"",""QUID"":[103,104,105,106]}"));
		m_CaiInfoList[0].Add( new cai( @"{""RARITY"":4,""ATTR"":0,""NAME"":""card_00401_0"",""QUID"":[191,192,193,194]}"));
		m_CaiInfoList[0].Add( new cai( @"{""RARITY"":4,""ATTR"":1,""NAME"":""card_00404_0"",""QUID"":[191,192,193,194]}"));
		m_CaiInfoList[0].Add( new cai( @"{""RARITY"":4,""ATTR"":2,""NAME"":""card_00407_0"",""QUID"":[191,192,193,194,236,238]}"));


		// gomemoshi
		m_CaiInfoList[1].Add( new cai( @"{""RARITY"":2,""ATTR"":0,""NAME"":""card_00392_0"",""QUID"":[11,12,13,31,32,33,34,59]}"));
		m_CaiInfoList[1].Add( new cai( @"{""RARITY"":2,""ATTR"":1,""NAME"":""card_00395_0"",""QUID"":[11,12,13,31,32,33,34,60]}"));
		m_CaiInfoList[1].Add( new cai( @"{""RARITY"":2,""ATTR"":2,""NAME"":""card_00398_0"",""QUID"":[19,20,21,22,30,61]}"));
		m_CaiInfoList[1].Add( new cai( @"{""RARITY"":4,""ATTR"":0,""NAME"":""card_00392_0"",""QUID"":[119,120,121,122,139,140,141,142,174,207,208,209,219,220,221]}"));
		m_CaiInfoList[1].Add( new cai( @"{""RARITY"":4,""ATTR"":1,""NAME"":""card_00395_0"",""QUID"":[119,120,121,122,139,140,141,142,174,207,208,209]}"));
		m_CaiInfoList[1].Add( new cai( @"{""RARITY"":4,""ATTR"":2,""NAME"":""card_00398_0"",""QUID"":[94,119,120,121,122,139,140,141,142,171,172,173,174,207,208,209,223,225]}"));
		m_CaiInfoList[1].Add( new cai( @"{""RARITY"":5,""ATTR"":0,""NAME"":""card_00392_0"",""QUID"":[]}"));
		m_CaiInfoList[1].Add( new cai( @"{""RARITY"":5,""ATTR"":1,""NAME"":""card_00395_0"",""QUID"":[195,196,197]}"));
		m_CaiInfoList[1].Add( new cai( @"{""RARITY"":5,""ATTR"":2,""NAME"":""card_00398_0"",""QUID"":[]}"));


		// Hushiguro
		m_CaiInfoList[2].Add( new cai( @"{""RARITY"":2,""ATTR"":0,""NAME"":""card_00374_0"",""QUID"":[30]}"));
		m_CaiInfoList[2].Add( new cai( @"{""RARITY"":2,""ATTR"":1,""NAME"":""card_00377_0"",""QUID"":[30,39,40,41,42,67,69]}"));
		m_CaiInfoList[2].Add( new cai( @"{""RARITY"":2,""ATTR"":2,""NAME"":""card_00381_0"",""QUID"":[30,39,40,41,42,67,69]}"));
		m_CaiInfoList[2].Add( new cai( @"{""RARITY"":4,""ATTR"":0,""NAME"":""card_00374_0"",""QUID"":[99,100,101,102,163,164,165,166]}"));
		m_CaiInfoList[2].Add( new cai( @"{""RARITY"":4,""ATTR"":1,""NAME"":""card_00377_0"",""QUID"":[99,100,101,102,163,164,165,166,200,201]}"));
		m_CaiInfoList[2].Add( new cai( @"{""RARITY"":4,""ATTR"":2,""NAME"":""card_00381_0"",""QUID"":[99,100,101,102,163,164,165,166]}"));
		m_CaiInfoList[2].Add( new cai( @"{""RARITY"":5,""ATTR"":0,""NAME"":""card_00374_0"",""QUID"":[]}"));
		m_CaiInfoList[2].Add( new cai( @"{""RARITY"":5,""ATTR"":1,""NAME"":""card_00377_0"",""QUID"":[187,188,189,190]}"));
		m_CaiInfoList[2].Add( new cai( @"{""RARITY"":5,""ATTR"":2,""NAME"":""card_00381_0"",""QUID"":[]}"));


		// Itimatsu
		m_CaiInfoList[3].Add( new cai( @"{""RARITY"":2,""ATTR"":0,""NAME"":""card_00383_0"",""QUID"":[19,20,21,22,30,43,44,45]}"));
		m_CaiInfoList[3].Add( new cai( @"{""RARITY"":2,""ATTR"":1,""NAME"":""card_00386_0"",""QUID"":[15,16,17,18,43,44,45]}"));
		m_CaiInfoList[3].Add( new cai( @"{""RARITY"":2,""ATTR"":2,""NAME"":""card_00390_0"",""QUID"":[15,16,17,18]}"));
		m_CaiInfoList[3].Add( new cai( @"{""RARITY"":4,""ATTR"":0,""NAME"":""card_00383_0"",""QUID"":[83,84,85,86,229,230,231]}"));
		m_CaiInfoList[3].Add( new cai( @"{""RARITY"":4,""ATTR"":1,""NAME"":""card_00386_0"",""QUID"":[83,84,85,86,229,230,231]}"));
		m_CaiInfoList[3].Add( new cai( @"{""RARITY"":4,""ATTR"":2,""NAME"":""card_00390_0"",""QUID"":[83,84,85,86,229,230,231]}"));
		m_CaiInfoList[3].Add( new cai( @"{""RARITY"":5,""ATTR"":0,""NAME"":""card_00383_0"",""QUID"":[]}"));
		m_CaiInfoList[3].Add( new cai( @"{""RARITY"":5,""ATTR"":1,""NAME"":""card_00386_0"",""QUID"":[151,152,153,154]}"));
		m_CaiInfoList[3].Add( new cai( @"{""RARITY"":5,""ATTR"":2,""NAME"":""card_00390_0"",""QUID"":[]}"));


		// sabaki
		m_CaiInfoList[4].Add( new cai( @"{""RARITY"":5,""ATTR"":0,""NAME"":""card_00411_0"",""QUID"":[59,62,131,132,133,134,230]}"));
		m_CaiInfoList[4].Add( new cai( @"{""RARITY"":5,""ATTR"":1,""NAME"":""card_00414_0"",""QUID"":[60,62,102,131,132,133,134]}"));
		m_CaiInfoList[4].Add( new cai( @"{""RARITY"":5,""ATTR"":2,""NAME"":""card_00417_0"",""QUID"":[61,62,131,132,133,134]}"));
		m_CaiInfoList[4].Add( new cai( @"{""RARITY"":6,""ATTR"":0,""NAME"":""card_00411_0"",""QUID"":[]}"));
		m_CaiInfoList[4].Add( new cai( @"{""RARITY"":6,""ATTR"":1,""NAME"":""card_00414_0"",""QUID"":[]}"));
		m_CaiInfoList[4].Add( new cai( @"{""RARITY"":6,""ATTR"":2,""NAME"":""card_00417_0"",""QUID"":[]}"));
		m_CaiInfoList[4].Add( new cai( @"{""RARITY"":7,""ATTR"":0,""NAME"":""card_00411_0"",""QUID"":[]}"));
		m_CaiInfoList[4].Add( new cai( @"{""RARITY"":7,""ATTR"":1,""NAME"":""card_00414_0"",""QUID"":[]}"));
		m_CaiInfoList[4].Add( new cai( @"{""RARITY"":7,""ATTR"":2,""NAME"":""card_00417_0"",""QUID"":[]}"));


		// matubara
		m_CaiInfoList[5].Add( new cai( @"{""RARITY"":3,""ATTR"":0,""NAME"":""card_00362_0"",""QUID"":[51,52,53,54,75,76,77,78,127,128,129,130]}"));
		m_CaiInfoList[5].Add( new cai( @"{""RARITY"":3,""ATTR"":1,""NAME"":""card_00365_0"",""QUID"":[7,8,9,10,51,52,53,75,76,77,78,79,100,127,128,129,130,135]}"));
		m_CaiInfoList[5].Add( new cai( @"{""RARITY"":3,""ATTR"":2,""NAME"":""card_00368_0"",""QUID"":[,51,53,75,76,77,78,127,128,130,187,188,189,190]}"));
		m_CaiInfoList[5].Add( new cai( @"{""RARITY"":5,""ATTR"":0,""NAME"":""card_00362_0"",""QUID"":[151,152,153,154,230,231,232,233]}"));
		m_CaiInfoList[5].Add( new cai( @"{""RARITY"":5,""ATTR"":1,""NAME"":""card_00365_0"",""QUID"":[151,152,153,154,230,231]}"));
		m_CaiInfoList[5].Add( new cai( @"{""RARITY"":5,""ATTR"":2,""NAME"":""card_00368_0"",""QUID"":[151,152,153,154,230,231,233]}"));


		// houjou
		m_CaiInfoList[6].Add( new cai( @"{""RARITY"":99,""ATTR"":2,""NAME"":""card_00371_0"",""QUID"":[25,63,64,65,66,83,84,85,91,92,93,94,111,112,113,114,119,120,121,122,131,132,133,134]}"));


		// matsuno
		m_CaiInfoList[7].Add( new cai( @"{""RARITY"":99,""ATTR"":2,""NAME"":""card_00372_0"",""QUID"":[187,188,189,190]}"));


		// karamatsu
		m_CaiInfoList[8].Add( new cai( @"{""RARITY"":99,""ATTR"":2,""NAME"":""card_00373_0"",""QUID"":[]}"));


		// sports
		m_CaiInfoList[9].Add( new cai( @"{""RARITY"":99,""ATTR"":2,""NAME"":""card_00450_0"",""QUID"":[]}"));

	}
	// ストーリー進行時のデッキ再編に必要なデータここまで

	public void PlayOpeningMovie()
	{
		// The flag is stored without encryption. Once it is set to 1 after the first movie call,
		// later calls do nothing.
		int op_movie_played = SaveData.GetIntNotEncrypt("OPENING_MOVIE_PLAYED", 0);
		if ( op_movie_played == 0)
		{
			Handheld.PlayFullScreenMovie("op.mp4", Color.black, FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.AspectFit);
			SaveData.SetIntNotEncrypt("OPENING_MOVIE_PLAYED", 1);
		}
	}

	//ゲート・ディフェンダー累計ダメージ
	private int _defenderTotalDamageNum = 0;
	public int defenderTotalDamageNum
	{
		get { return this._defenderTotalDamageNum; }
		set { this._defenderTotalDamageNum = value; }
	}

	/// <summary>
	/// Each frame takes one of three paths: the one-shot movie check for the referrer flag, the
	/// first-frame startup, or the normal path that runs auto play and then the state machine.
	/// </summary>
	private void Update()
	{
		// This path needs isStarted, so a flag set before the first frame waits until the startup
		// frame has passed.
		if (isCheckReferrerSendToBrowser && isStarted )
		{
			PlayOpeningMovie();
			isCheckReferrerSendToBrowser = false;
			return;
		}
		
		if ( !isStarted)
		{
			// The first frame only sets up; the state machine does not run until the next frame.
			isStarted = true;

			//	オープニングムービー再生
			if( PlayersStatus.Instance.IsFirstBoot())
			{
				// The flag is cleared just before it is tested, so on a first boot the movie call
				// always happens here and the boot is recorded.
				isCheckReferrerSendToBrowser = false;
				if( !isCheckReferrerSendToBrowser)
				{
					currentScene = SceneState.NONE;
					PlayOpeningMovie();
					PlayersStatus.Instance.SetBooted();
				}
			}
			currentScene = SceneState.NONE;
			m_state = State.INIT;
			return;
		}

		// Auto play runs before the state switch on every frame, including frames that are waiting
		// for a network reply.
		FuncAutoNextStep();

		switch (m_state)
		{
			// Initialize
		case State.INIT:
			this.StateInit();
			break;
			
			// Network Connecting
		case State.NETWORKREQUEST:
			break;

			// Change  Scene
		case State.CHANGE_SCENE:
			// Waits until the master fade-out started by ChangeScene has finished, so the teardown
			// happens while the screen is fully faded.
			if( EL_Singleton<FaderManager>.GetInstance().isFading( FaderManager.TYPE.MASTER))
			{
				break;
			}
			Debug.Log("State.CHANGE_SCENE[BEGIN]:" + currentScene + "->" + nextScene);
			// The state moves on before the teardown runs, so the invoke step runs on the next
			// frame, after Unity has processed the Destroy calls below.
			m_state = State.CHANGE_SCENE_INVOKE;

			// Dialogs, profile, top menu list and shop are closed before the teardown, whatever
			// the target scene is.
			CloseSystemWindow();

			switch(currentScene)
			{
			// Leaving a battle saves player status and releases the textures of every enemy in
			// every quest step.
			case SceneState.BATTLE:
				DestroyBattle();
				PlayersStatus.Instance.SaveAllPlayerStatus();
				// Steps without battle data and null enemies are skipped, so partly filled quests
				// do not stop the release.
				if (currentQuestStepData != null &&
				    currentQuestStepData.questStepList != null)
				{
					for (int i = 0; i < currentQuestStepData.questStepList.Count; i++)
					{
						QuestStep step = (QuestStep)currentQuestStepData.questStepList[i];
						if (step.battleEnemyData == null)
						{
							continue;
						}
						if (step.battleEnemyData.enemyDataList == null)
						{
							continue;
						}
						for (int j = 0; j < step.battleEnemyData.enemyDataList.Count; j++)
						{
							EnemyData enemy = (EnemyData)step.battleEnemyData.enemyDataList[j];
							if (enemy == null)
							{
								continue;
							}
							enemy.ReleaseAllTexture();
						}
					}
				}
				if(nextScene == SceneState.QUEST)
				{
				}
				else
				{
					DestroyQuest();
				}
				break;
			case SceneState.AREA:
				DestroyArea();
				break;
			case SceneState.QUEST:
				RenderSettings.fog = false;
				PlayersStatus.Instance.SaveAllPlayerStatus();
				// When going to a battle the quest is suspended and hidden instead of destroyed,
				// so the battle can return to it. Going anywhere else destroys it.
				if(nextScene == SceneState.BATTLE)
				{
					QuestManager.Instance.Suspend();
					QuestManager.Instance.gameObject.SetActive(false);
				}
				else
				{
					DestroyQuest();
				}
				break;
			case SceneState.WORLD:
				DestroyWorld();
				break;
			case SceneState.CARD_MAIN:
				DestroyCardMain();
				break;
			case SceneState.SHOP_MAIN:
				DestroyShopMain();
				break;
			case SceneState.GACHA_MAIN:
				DestroyGachaMain();
				break;
			case SceneState.FRIEND_MAIN:
				DestroyFriendMain();
				break;
			case SceneState.RESULT:
				DestroyResult();
				break;
			case SceneState.GUILD_MAIN:
				DestroyGuildMain();
				break;
			case SceneState.PRESENT_MAIN:
				DestroyPresentMain();
				break;
			case SceneState.SERIAL_CODE:
				DestroySerialCode();
				break;
			case SceneState.TITLE_MAIN:
				DestroyTitleMain();
				break;
			case SceneState.PROLOGUE:
				DestroyPrologue();
				break;
			case SceneState.EVENT_DEFENCE:
				DestroyDefence();
				break;
			case SceneState.RAID_BATTLE:
				DestroyRaidBattle();
				break;
			case SceneState.MONEYTREE:
				DestoryMoneyTree();
				break;
			}

			// Unloading and collecting after the teardown frees the assets of the screen that was
			// just destroyed before the next one loads.
			Resources.UnloadUnusedAssets();
			System.GC.Collect();

			Debug.Log("State.CHANGE_SCENE[END]:");
			break;

		// Builds the next screen, then makes it current. Target values without a case, such as the
		// REBOOT_* values, build nothing but still become currentScene.
		case State.CHANGE_SCENE_INVOKE:
			Debug.Log("State.CHANGE_SCENE_INVOKE[BEGIN]:" + currentScene + "->" + nextScene);
			m_state = State.IDLE;

			// EVENT_DEFENCE skips both the master fade-in and the clearing of the MASKING_MENU
			// fade here.
			if( nextScene != SceneState.EVENT_DEFENCE)
			{
				// フェードイン
				EL_Singleton<FaderManager>.GetInstance().FadeIn_Master();
				// Next シーンで強制的にフェードインさせたいクリアさせたいフェードを登録してください
				EL_Singleton<FaderManager>.GetInstance().Clear(FaderManager.TYPE.MASKING_MENU);
			}

			switch (nextScene)
			{
			case SceneState.BATTLE:
				InvokeBattle(false);
				break;
			case SceneState.WORLD:
				InvokeWorld();
				break;
			case SceneState.AREA:
				InvokeArea();
				break;
			case SceneState.QUEST:
				// Coming back from a battle reactivates and resumes the suspended QuestManager
				// instead of building a new quest.
				if(currentScene == SceneState.BATTLE)
				{
					QuestManager.Instance.gameObject.SetActive(true);
					QuestManager.Instance.Resume();
				}
				else
				{
					InvokeQuest(false);
				}
				break;
			case SceneState.CARD_MAIN:
				InvokeCardMain();
				break;
			case SceneState.SHOP_MAIN:
				InvokeShopMain();
				break;
			case SceneState.GACHA_MAIN:
				InvokeGachaMain();
				break;
			case SceneState.FRIEND_MAIN:
				InvokeFriendMain();
				break;
			case SceneState.RESULT:
				InvokeResult();
				break;
			case SceneState.GUILD_MAIN:
				InvokeGuildMain();
				break;
			case SceneState.PRESENT_MAIN:
				InvokePresentMain();
				break;
			case SceneState.SERIAL_CODE:
				InvokeSerialCode();
				break;
			case SceneState.TITLE_MAIN:
				InvokeTitleMain();
				break;
			case SceneState.PROLOGUE:
				InvokePrologue();
				break;
			case SceneState.SOFTWARE_RESET:
				InvokeSoftWareReset();
				break;
			case SceneState.FATAL:
				InvokeFatal();
				break;
			case SceneState.EVENT_DEFENCE:
				InvokeEventDefence();
				break;
			case SceneState.RAID_BATTLE:
				InvokeRaidBattle();
				break;
			case SceneState.MONEYTREE:
				InvokeMoneyTree();
				break;
			}

			// Both goto flags are cleared on every invoke, whatever the target scene.
			SetGotoInGame(false);
			SetGotoOutGame(false);

			// currentScene still holds the previous scene while the invoke switch runs, which the
			// QUEST case relies on to detect a return from BATTLE.
			currentScene = nextScene;

			// Clearing both target textures after the build sends both cameras back to the screen,
			// even if the previous screen redirected them.
			BattleCamera.targetTexture = null;
			UICamera.targetTexture = null;

			Resources.UnloadUnusedAssets();
			System.GC.Collect();

			Debug.Log("State.CHANGE_SCENE_INVOKE[END]:");
			break;
		}
	}

	public void ChangeState( State state)
	{
		m_state = state;
	}

	/// <summary>
	/// Runs once from INIT. It reads which scene the save data recorded and saves the current
	/// version. QUEST, BATTLE and GUILD_MAIN reload their saved data and go to a REBOOT_* state, or
	/// to FATAL if loading fails. Anything else goes to the title, or to a screen named by a
	/// pending push message.
	/// </summary>
	public void StateInit()
	{
		// The state is set to IDLE first so this cannot run twice. The ChangeScene calls below
		// then replace it with NETWORKREQUEST.
		m_state = State.IDLE;

		SceneState stateSaveData = PlayersStatus.Instance.CheckSaveData();
		PlayersStatus.Instance.SaveCurrentVersion();
		
		// For the three restorable states, the saved main and image hosts are put back into
		// AbstractNetworkAction before any request is sent.
		if( stateSaveData == SceneState.QUEST
			|| stateSaveData == SceneState.BATTLE
			|| stateSaveData == SceneState.GUILD_MAIN
			)
		{
			// メインIPを保存します
			AbstractNetworkAction.HOST = PlayerPrefs.GetString( "PREFS_HOST_MAIN");
			AbstractNetworkAction.IMGHOST = PlayerPrefs.GetString( "PREFS_HOST_IMAGE");
		}
		Debug.Log("stateSaveData:"+stateSaveData.ToString());
		
		// A saved quest is resumed as PVN when the restored quest mode is PVN, and as a normal
		// quest otherwise.
		if (stateSaveData == SceneState.QUEST)
		{
			// クエスト 復帰
			bool load_result = PlayersStatus.Instance.LoadQuestData();
			if( !load_result)
			{
				ChangeScene( SceneState.FATAL);
				return;
			}
			if( IsTournament())
			{
				// PVN
				SetResumeGame( true);
				ChangeScene( SceneState.REBOOT_PVN);
			}
			else
			{
				// 通常
				SetResumeGame( true);
				ChangeScene( SceneState.REBOOT_QUEST);
				
			}
		}
		else if(stateSaveData == SceneState.BATTLE)
		{
			// バトル 復帰
			bool load_result = PlayersStatus.Instance.LoadBattleData();
			if( !load_result)
			{
				ChangeScene( SceneState.FATAL);
				return;
			}
			if( IsTournament())
			{
				// PVN
				SetResumeGame(true);
				ChangeScene(SceneState.REBOOT_PVN);
			}
			else if (IsDefender())
			{
				SetResumeGame(true);
				ChangeScene(SceneState.REBOOT_GATEDEFFENDERS);
			}
			else
			{
				// 通常
				SetResumeGame(true);
				ChangeScene(SceneState.REBOOT_BATTLE);
			}
		}
		else if(stateSaveData == SceneState.GUILD_MAIN)
		{
			// バトル 復帰
			bool load_result = PlayersStatus.Instance.LoadBattleData();
			// The guild state reloads battle data. It resumes as PVN only when the restored mode
			// is PVN; otherwise it goes to the title, still with the resume flag set.
			if( !load_result)
			{
				ChangeScene( SceneState.FATAL);
				return;
			}
			if( IsTournament())
			{
				// PVN
				SetResumeGame(true);
				ChangeScene(SceneState.REBOOT_PVN);
			}
			else
			{
				SetResumeGame(true);
				ChangeScene(SceneState.TITLE_MAIN);
			}
		}
		else
		{
			//プッシュ通知から起動した場合の制御(CHECK!!ここの処理が一番最後に走る必要がある。)
			String GCMMessage = NetworkNative.GetMessageFromGCM();
			// Gacha and Friend open those screens. Any other non-empty message opens the title,
			// and an empty message falls through to the title below.
			if(GCMMessage != string.Empty){
				switch(GCMMessage){
					case "Gacha":
						ChangeScene(SceneState.GACHA_MAIN);
						break;
					case "Friend":
						ChangeScene(SceneState.FRIEND_MAIN);
						break;
					default:
						ChangeScene(SceneState.TITLE_MAIN);
						break;
				}
				return;
			}
			ChangeScene( SceneState.TITLE_MAIN);
		}
	}

	// invoke UI
	public void InvokeBattle(bool is_resume)
	{
		// Builds the battle: the field goes under this object and the UI under GuiManager. Deck,
		// quiz, enemy and field singletons are then set up in that order from the stored quest
		// data. With is_resume, the saved genre data, single-color stack and treasures are
		// reloaded.
		currentScene = SceneState.BATTLE;

		m_battleField = (UnityEngine.GameObject)Instantiate(Resources.Load("Prefabs/Battle/BattleField"));
		_battleUI = (UnityEngine.GameObject)Instantiate(Resources.Load("Prefabs/Battle/BattleUI"));


		m_battleField.transform.parent = transform;
		m_battleField.transform.localPosition = Vector3.zero;
		m_battleField.transform.localScale = Vector3.one;
		m_battleField.transform.localRotation = Quaternion.identity;

		_battleUI.transform.parent = GuiManager.transform;
		_battleUI.transform.localPosition = Vector3.zero;
		_battleUI.transform.localScale = Vector3.one;
		_battleUI.transform.localRotation = Quaternion.identity;

		// Captures the leader's small texture before DeckManager is set up; only the first capture
		// is kept.
		EL_Singleton<GameManager>.GetInstance().StokLeaderSmallTexture();

		QuestManager questManager = EL_Singleton<QuestManager>.GetInstance();
		bool is_event_boss = false;
		// QuestManager can be missing; then the battle counts as a normal one and the field model
		// is not hidden.
		if (null != questManager)
		{
			is_event_boss = questManager.isEventBossState();
			questManager.SetActive_FieldModel(false);
		}

		// An event boss battle uses the event deck, and the helper card is not added below.
		EL_Singleton<DeckManager>.GetInstance().InitCardList( is_event_boss ? eventUserDeckDataList : userDeckDataList);
		EL_Singleton<DeckManager>.GetInstance().Init();

		// The helper is added only when one was chosen and the battle is not an event boss battle.
		if (currentHelper != null && !is_event_boss)
		{
			EL_Singleton<DeckManager>.GetInstance().SetSaverCard(currentHelper);
		}
		EL_Singleton<PlayersStatus>.GetInstance().LoadBattleBuffData();
		EL_Singleton<QuizManager>.GetInstance().Init();
		EL_Singleton<EnemyManager>.GetInstance().Init();
		EL_Singleton<BattleField>.GetInstance().SetupModel(this.currentQuestData);
		EL_Singleton<GameManager>.GetInstance().addBGColor = EL_Singleton<GameManager>.GetInstance().defaultAddBGColor;
		EL_Singleton<GameManager>.GetInstance().mulBGColor = EL_Singleton<GameManager>.GetInstance().defaultMulBGColor;

		// A defender battle takes its raid model from the first enemy of the first quest step, so
		// that step has to hold at least one enemy.
		if ( IsDefender())
		{
			EL_Singleton<QuizManager>.GetInstance().InitRaidData( m_RaidStepData);
			EnemyData data = (EnemyData)((QuestStep)currentQuestStepData.questStepList[0]).battleEnemyData.enemyDataList[0];
			EL_Singleton<EnemyManager>.GetInstance().enemys[0].SetupRaidEnemyModel( data.raidModelName, (RaidEnemy.DragonType)data.raidEnemyType, data.attr);
		}
		
		// Quiz data is set after QuizManager.Init and before the resume-only restores, which load
		// saved state on top of it.
		EL_Singleton<QuizManager>.GetInstance().SetQuizDataList(this.currentQuizDataList, is_resume);
		if( is_resume)
		{
			EL_Singleton<QuizManager>.GetInstance().LoadGoodGenreQuizData();
			string singleColorStackJsonString = SaveData.GetString( "SINGLE_COLOR_STACK", string.Empty);
			JSONObject singleColorStackJson = new JSONObject(singleColorStackJsonString);
			EL_Singleton<QuizManager>.GetInstance().LoadSingleColorStackFromJson(singleColorStackJson);
		}
		EL_Singleton<EnemyManager>.GetInstance().InitEnemyDataList(this.currentEnemyDataList);

		// Treasures are restored from the resume data only when resuming, after InitEnemyDataList
		// has created the enemies.
		if ( is_resume)
		{
			EL_Singleton<EnemyManager>.GetInstance().SetupTreasureFromResumeLoadData();
		}

		// Drop item boxes are created only in PVN mode.
		if ( EL_Singleton<GameManager>.Instance.GetQuestMode() == GameManager.QUEST_MODE.PVN)
		{
			// ドロップ宝箱生成
			EL_Singleton<QuestManager>.GetInstance().InstantiateDropItemMain();
		}
	}

	/// <summary>
	/// Builds the raid root under GuiManager and opens the raid portal scene with the user and
	/// portal data stored by OnRequestRaidPortal.
	/// </summary>
	public void InvokeRaidBattle()
	{
		Debug.Log("Invoke Raid Battle");
		raidBattleMain = (UnityEngine.GameObject)Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/RaidMain"));


		raidBattleMain.transform.parent = GuiManager.transform;
		raidBattleMain.transform.localPosition = Vector3.zero;
		raidBattleMain.transform.localScale = Vector3.one;
		raidBattleMain.transform.localRotation = Quaternion.identity;

		RaidSceneManager.Instance.Init();
		RaidSceneManager.Instance.setUserStatusData( raidBattleUserStatudData);
		RaidSceneManager.Instance.setRaidPortalData( raidBattlePortalData);
		RaidSceneManager.Instance.ChangeScene( RaidSceneManager.SCENE.PORTAL, true);
	}

	/// <summary>
	/// Places the money tree screen 100 units below GuiManager's origin and shows the bottom menu
	/// with no tab selected.
	/// </summary>
	public void InvokeMoneyTree()
	{

		Debug.Log("Invoke Money Tree");
		moneyTreeMain = (UnityEngine.GameObject)Instantiate(Resources.Load("Prefabs/MoneyTree/MoneyTreeMain"));

		moneyTreeMain.transform.parent = GuiManager.transform;
		moneyTreeMain.transform.localPosition = new Vector3(0, -100, 0);
		moneyTreeMain.transform.localScale = Vector3.one;
		moneyTreeMain.transform.localRotation = Quaternion.identity;

		EL_Singleton<GameManager>.Instance.InvokeBottomMenu( BottomMenuManager.ID.NONE);

	}

	/// <summary>
	/// The result is not checked: the change goes ahead whether or not the dungeon textures loaded.
	/// </summary>
	void OnRequestRaidDungeonTextureList( int result)
	{
		// clear state
		m_state = State.CHANGE_SCENE;
	}

	/// <summary>
	/// Success is tested as result == 1 here. On success the user and portal data are stored, and
	/// the first quest's dungeon textures are loaded before the change when the portal lists any
	/// quest.
	/// </summary>
	void OnRequestRaidPortal( int result, UserStatusData userStatusData, RaidPortalData raidPortalData)
	{
		if( result == 1)
		{
			raidBattleUserStatudData = userStatusData;
			raidBattlePortalData = raidPortalData;

			// With no quests there is nothing to preload, so the scene change starts right away.
			if( raidBattlePortalData.questList.Count > 0)
			{
				NetworkRequestManager.GetInstance().requestDungeonTextureList( raidBattlePortalData.questList[0], OnRequestRaidDungeonTextureList);
			}
			else
			{
				// clear state
				m_state = State.CHANGE_SCENE;
			}
		}
		else
		{
			// error
			EL_Singleton<DialogManager>.Instance.InvokeNetworkErrorDialog(
				DialogManager.NETWORK_ERROR_TYPE_RETRY,
				result,
				(result_dialog)=> {
					if ( result_dialog == DialogManager.RETRY_STATUS_CANCEL)
					{
						// 最初からやり直し.
						ChangeScene(GameManager.SceneState.FATAL);
					}
					else
					{
						// retry
						NetworkRequestManager.GetInstance().RequestRaidPortal(OnRequestRaidPortal);
					}
				});
		}
	}

	public void DestroyRaidBattle()
	{
		if (raidBattleMain != null)
		{
			Destroy(raidBattleMain);
		}
		raidBattleMain = null;
	}

	public void DestoryMoneyTree()
	{
		if( moneyTreeMain != null)
		{
			Destroy( moneyTreeMain);
		}
		moneyTreeMain = null;
	}

	/// <summary>
	/// These overloads only log their arguments and can serve as placeholder network callbacks; the
	/// overload is picked by parameter list.
	/// </summary>
	public void delegateFunc(ArrayList arrayList)
	{
		Debug.Log("delegateFunc: " + arrayList.Count );
	}

	public void delegateFunc(int status)
	{
		Debug.Log("delegateFunc: " + status );
	}

	/// <summary>
	/// Only the list size is logged; status is ignored.
	/// </summary>
	public void delegateFunc(int status, ArrayList arrayList)
	{
		Debug.Log("delegateFunc: " + arrayList.Count );
	}

	public void delegateFunc(int sales, int totalMoney)
	{
		Debug.Log("delegateFunc: " + sales + ", " + totalMoney );
	}

	public void delegateFunc(int totalMoney, ComposedCardData composedCardData)
	{
		Debug.Log("delegateFunc: " + totalMoney + ", " + composedCardData.id + ", " + composedCardData.cardId);
	}

	/// <summary>
	/// Fixes the world id to 1 and builds the world with the area list from DelegateAreaDataList.
	/// It then frees the match user textures, which the world screen does not use.
	/// </summary>
	public void InvokeWorld()
	{
		RenderSettings.ambientLight = Color.white;

		currentScene = SceneState.WORLD;

		PlayersStatus.Instance.SetWorldId(1);

		world = (UnityEngine.GameObject)Instantiate(Resources.Load("Prefabs/World/World"));
		world.transform.parent = GuiManager.transform;
		world.transform.localPosition = Vector3.zero;
		world.transform.localScale = Vector3.one;
		world.transform.localRotation = Quaternion.identity;
		
		WorldManager.Instance.Init();
		WorldManager.Instance.SetAreaData(areaDataList);

		// 試練の部屋画像を開放
		ReleasePvnMatchUserTexture();
	}

	/// <summary>
	/// Resets the quest mode to NORMAL, builds the area and both menus, and hands the area manager
	/// the stage list plus one rotating cat message.
	/// </summary>
	public void InvokeArea()
	{
		currentScene = SceneState.AREA;

		SetQuestMode( QUEST_MODE.NORMAL);

		PlayersStatus.Instance.SetAreaId(currentAreaData.id);

		area = (UnityEngine.GameObject)Instantiate(Resources.Load("Prefabs/Area/Area"));
		area.transform.parent = GuiManager.transform;
		area.transform.localPosition = Vector3.zero;
		area.transform.localScale = Vector3.one;
		area.transform.localRotation = Quaternion.identity;

		AreaManager.Instance.Init();

		InvokeTopMenu();
		InvokeBottomMenu( BottomMenuManager.ID.QUEST);

		//ねこさんメッセージ表示
		int catMessageNum = 0;
		// Counts messages up to the first null or empty one. With messages A, B, an empty one and
		// C, the count is 2, and only A and B rotate.
		foreach(string msg in catMessageData[0].msg)
		{
			if(null == msg || msg.Length <= 0)
			{
				break;
			}
			catMessageNum++;
		}
		// Wraps the index once it passes the usable messages. When the count is 0 the index
		// becomes 0 and msg[0], which is empty or null, is passed on.
		if(catMessageIndex >= catMessageNum)
		{
			catMessageIndex = 0;
		}
		// The index advances after use, so the next visit shows the next message.
		AreaManager.Instance.SetStageData(currentAreaData, stageDataList, catMessageData[0].msg[catMessageIndex]);
		catMessageIndex++;
	}
	
	/// <summary>
	/// Builds the quest without resetting its scale or rotation, deletes the helpers, sets up
	/// QuestManager and removes both menus, since the quest screen shows neither.
	/// </summary>
	public void InvokeQuest( bool is_resume)
	{
		currentScene = SceneState.QUEST;

		RenderSettings.ambientLight = Color.gray;

		quest = (UnityEngine.GameObject)Instantiate(Resources.Load("Prefabs/Quest/Quest"));
		quest.transform.parent = GuiManager.transform;
		quest.transform.localPosition = Vector3.zero;

		
		// Helper textures are destroyed before QuestManager.Init, so the quest starts without any
		// helper list.
		DeleteHelpers();

		QuestManager.Instance.Init( is_resume);
		QuestManager.Instance.SetQuestData();

		currentHelperUserId = 0;

		DestroyTopMenu();
		DestroyBottomMenu();
	}

	/// <summary>
	/// The card edit screen gets only the bottom menu, with the CARD tab.
	/// </summary>
	public void InvokeCardMain()
	{
		Debug.Log("InvokeCardMain");
		cardMain = (UnityEngine.GameObject)Instantiate(Resources.Load("Prefabs/EditCard/Common/EditCardManager"));
		cardMain.transform.parent = GuiManager.transform;
		cardMain.transform.localPosition = new Vector3(0, 0, 0);

		InvokeBottomMenu( BottomMenuManager.ID.CARD);
	}

	/// <summary>
	/// The shop initializes ShopMain before adding the bottom menu on SHOP and the top menu.
	/// </summary>
	public void InvokeShopMain()
	{
		Debug.Log("InvokeShopMain");
		shopMain = (UnityEngine.GameObject)Instantiate(Resources.Load("Prefabs/Shop/ShopMain"));
		shopMain.transform.parent = GuiManager.transform;
		shopMain.transform.localPosition = new Vector3(0, 0, 0);
		EL_Singleton<ShopMain>.GetInstance().Init();
		
		InvokeBottomMenu( BottomMenuManager.ID.SHOP);
		InvokeTopMenu();
	}

	/// <summary>
	/// The gacha screen adds no menus here; whatever top and bottom menus exist stay as they are.
	/// </summary>
	public void InvokeGachaMain()
	{
		Debug.Log("InvokeGachaMain");
		gachaMain = (UnityEngine.GameObject)Instantiate(Resources.Load("Prefabs/Gacha/GachaMain"));
		gachaMain.transform.parent = GuiManager.transform;
		gachaMain.transform.localPosition = new Vector3(0, 0, 0);

		EL_Singleton<GachaManager>.GetInstance().Init();
	}

	public void InvokeFriendMain()
	{
		Debug.Log("InvokeFriendMain");
		friendMain = (UnityEngine.GameObject)Instantiate(Resources.Load("Prefabs/Friend/FriendMain"));
		friendMain.transform.parent = GuiManager.transform;
		friendMain.transform.localPosition = new Vector3(0, 0, 0);
		EL_Singleton<FriendManager>.GetInstance().Init();
		
		InvokeBottomMenu( BottomMenuManager.ID.FRIEND);
		InvokeTopMenu();
	}
	
	/// <summary>
	/// Defender quests use their own result prefab. currentQuestData has to be set, because its
	/// titles are read, and the reward, ad and level-up data come from the result handlers.
	/// </summary>
	public void InvokeResult()
	{
		if (IsDefender())
		{
			resultMain = (UnityEngine.GameObject)Instantiate(Resources.Load("Prefabs/Result/ResultMainDefender"));
		}
		else
		{
			resultMain = (UnityEngine.GameObject)Instantiate(Resources.Load("Prefabs/Result/ResultMain"));
		}

		resultMain.transform.parent = GuiManager.transform;
		resultMain.transform.localPosition = new Vector3(0, 0, 0);
		
		EL_Singleton<ResultManager>.GetInstance().Init();
		EL_Singleton<ResultManager>.Instance.SetResultInfo(currentQuestData.title, currentQuestData.stageTitle);
		EL_Singleton<ResultManager>.Instance.SetRewardData(questReward, m_rewardAdData, questLevelUp);
	}

	public void InvokeGuildMain()
	{
		Debug.Log("InvokeGuildMain");
		guildMain = (UnityEngine.GameObject)Instantiate(Resources.Load("Prefabs/Guild/GuildMain"));
		guildMain.transform.parent = GuiManager.transform;
		guildMain.transform.localPosition = new Vector3(0, 0, 0);

		InvokeBottomMenu( BottomMenuManager.ID.TOURNAMENT);
		InvokeTopMenu();
		
		// ゲームモードをPVP通常状態にです
		if( !IsResumeGame())
		{
			// Outside a resume, a leftover PVN mode is reset to NORMAL before GuildManager.Init
			// reads it.
			if( EL_Singleton<GameManager>.Instance.GetQuestMode() == GameManager.QUEST_MODE.PVN)
			{
				EL_Singleton<GameManager>.Instance.SetQuestMode( GameManager.QUEST_MODE.NORMAL);
			}
		}
		
		EL_Singleton<GuildManager>.GetInstance().Init();
	}

	public void InvokePresentMain()
	{
		Debug.Log("InvokePresentMain");
		presentMain = (UnityEngine.GameObject)Instantiate(Resources.Load("Prefabs/Present/PresentMain"));
		presentMain.transform.parent = GuiManager.transform;
		presentMain.transform.localPosition = new Vector3(0, 0, 0);

		EL_Singleton<PresentManager>.GetInstance().Init();

		InvokeBottomMenu( BottomMenuManager.ID.NONE);
		InvokeTopMenu();
	}

	public void InvokeSerialCode()
	{
		Debug.Log("InvokeSerialCode");
		serialCode = (UnityEngine.GameObject)Instantiate(Resources.Load("Prefabs/SerialCode/SerialCodeMenu"));
		serialCode.transform.parent = GuiManager.transform;
		serialCode.transform.localPosition = new Vector3(0, 0, 0);
		
		InvokeBottomMenu( BottomMenuManager.ID.NONE);
		InvokeTopMenu();
	}

	/// <summary>
	/// The title screen also destroys all deck and enemy buffs and clears the saved enemy buffs
	/// whenever those managers exist.
	/// </summary>
	public void InvokeTitleMain()
	{
		titleMain = (UnityEngine.GameObject)Instantiate(Resources.Load("Prefabs/Title/TitleMain"));
		titleMain.transform.parent = GuiManager.transform;
		titleMain.transform.localPosition = new Vector3(0, 0, 0);

		EL_Singleton<TitleManager>.GetInstance().Init();
		
		// 前のシーンが色々な状態で残ったまま復帰に失敗すると
		// TitleManagerのUpdate内で参照したManagerが無いため落ちる対応
		// クエストの状態にも依存してしまうので一律で消します。
		if (EL_Singleton<DeckManager>.Instance != null)
		{
			DeckManager.Instance.DestroyBuffAll();
		}
		if (EL_Singleton<EnemyManager>.Instance != null)
		{
			EnemyManager.Instance.DestroyBuffAll();
			PlayersStatus.Instance.ClearEnemyBuffData();
		}
	}

	public void InvokePrologue()
	{
		prologue = (UnityEngine.GameObject)Instantiate(Resources.Load("Prefabs/Tutorial/PrologueMain"));
		prologue.transform.parent = GuiManager.transform;
		prologue.transform.localPosition = Vector3.zero;
	}

	/// <summary>
	/// Removes both menus and releases all works, then returns to the title after a delay.
	/// </summary>
	public void InvokeSoftWareReset()
	{
		DestroyTopMenu();
		DestroyBottomMenu();
		WorkManager.Instance.ReleaseAllWorks();
		StartCoroutine(InvokeSoftWareResetImpl());
	}

	private IEnumerator InvokeSoftWareResetImpl()
	{
		// The one-second wait happens in a coroutine, so Update keeps running; ChangeScene then
		// sends the flow to TITLE_MAIN.
		yield return new WaitForSeconds(1.0f);
		ChangeScene(SceneState.TITLE_MAIN);
	}

	// システムエラー画面表示 
	public void InvokeFatal()
	{
		// Removes both menus and any open shop dialog, releases all works and shows a one-button
		// fatal error dialog. Closing the dialog returns to the title.
		DestroyTopMenu();
		DestroyBottomMenu();

		// FindChild searches only direct children of GuiManager for the clone's name.
		Transform shopDialog = Instance.GuiManager.transform.FindChild(
			"ShopDialog(Clone)");
		if (shopDialog != null)
		{
			GameObject gameObject = shopDialog.gameObject;
			if (gameObject != null)
			{
				UnityEngine.Object.Destroy(gameObject);
			}
		}

		WorkManager.Instance.ReleaseAllWorks();

		UnityEngine.Object.Instantiate(Resources.Load( "Prefabs/System/Dialog"));
		DialogManager.Instance.SetDialogInfo(1, null, GameString.GetString( "FATAL_ERROR"));
		DialogManager.Instance.SetAutoDestroy( true);
		DialogManager.Instance.SetOnCloseCompleteDelegate(
			(result) => {
				ChangeScene(SceneState.TITLE_MAIN);
			});
	}

	// invoke UI
	public void InvokeTopMenu( bool isNormalFrame = true)
	{
		// An existing top menu is reused and only switched to the requested frame type.
		if (topMenu == null)
		{
			topMenu = (UnityEngine.GameObject)Instantiate(Resources.Load("Prefabs/TopMenu/TopMenu"));
			topMenu.transform.parent = GuiManager.transform;
			topMenu.transform.localPosition = Vector3.zero;
			topMenu.transform.localScale = Vector3.one;
			topMenu.transform.localRotation = Quaternion.identity;
			
			EL_Singleton<TopMenuManager>.GetInstance().Init( isNormalFrame);
			
		}
		else
		{
			EL_Singleton<TopMenuManager>.Instance.ChangeMenuType(isNormalFrame);
		}
	}
	public void InvokeBottomMenu(BottomMenuManager.ID id, bool isFrameEnable = false )
	{
		// The prefab is chosen from PlayersStatus.newUI only when the menu is first created. An
		// existing menu keeps its style and just gets Init(id).
		if (bottomMenu == null)
		{
			if( PlayersStatus.Instance.newUI >= 1)
			{
				bottomMenu = (UnityEngine.GameObject)Instantiate(Resources.Load("Prefabs/BottomMenu/BottomMenu"));
			}
			else
			{
				bottomMenu = (UnityEngine.GameObject)Instantiate(Resources.Load("Prefabs/BottomMenu/BottomMenuOldStyle"));
			}
			bottomMenu.transform.parent = GuiManager.transform;
			bottomMenu.transform.localPosition = Vector3.zero;
			bottomMenu.transform.localScale = Vector3.one;
			bottomMenu.transform.localRotation = Quaternion.identity;
		}
		EL_Singleton<BottomMenuManager>.Instance.Init(id);
	}

	// destroy
	public void DestroyTitleMain()
	{
		Destroy(titleMain);
		titleMain = null;
	}
	/// <summary>
	/// Destroys both battle objects; enemy textures are released separately in the teardown step.
	/// </summary>
	public void DestroyBattle()
	{
		Destroy(m_battleField);
		m_battleField = null;

		Destroy(_battleUI);
		_battleUI = null;
	}
	public void DestroyWorld()
	{
		Destroy(world);
		world = null;
	}

	public void DestroyTopMenu()
	{
		Destroy(topMenu);
		topMenu = null;
	}

	public void DestroyBottomMenu()
	{
		Destroy(bottomMenu);
		bottomMenu = null;
	}

	public void DestroyArea()
	{
		Destroy(area);
		area = null;

		if( nextScene != SceneState.AREA)
		{
			// クエストに行くまでの間はnpc画像の開放は行わない
			// areamanager 側で0番目 固定で使うので
			Utils.DestroyTexture(ref this.currentStageNpcTexture);
		}
	}

	/// <summary>
	/// The quest object is destroyed, but its texture lists are only set to null, not destroyed.
	/// </summary>
	public void DestroyQuest()
	{
		Destroy(quest);
		quest = null;

		currentQuestData.bTexture2dList=null;
		currentQuestData.dTexture2dList=null;
	}

	public void DestroyCardMain()
	{
		Destroy(cardMain);
		cardMain = null;
	}

	public void DestroyShopMain()
	{
		Destroy(shopMain);
		shopMain = null;
	}

	/// <summary>
	/// Going from gacha to gacha keeps the card and banner textures. Any other target destroys them
	/// and hides the ticket window. Icon, event, box and ribbon textures are replaced on the next
	/// gacha load instead.
	/// </summary>
	public void DestroyGachaMain()
	{
		Destroy(gachaMain);
		gachaMain = null;
		
		if (nextScene != SceneState.GACHA_MAIN) {
			Utils.DestroyTexture(ref this.gachaCardDataTexture);
			Utils.DestroyTexture(ref this.gachaBannerDataTexture);
			
			if (TopMenuManager.Instance != null) {
				TopMenuManager.Instance.SetTitketWindow(false);
			}
		}
	}

	public void DestroyFriendMain()
	{
		Destroy(friendMain);
		friendMain = null;
	}

	/// <summary>
	/// The result card textures are dropped as a reference only; they are not destroyed here.
	/// </summary>
	public void DestroyResult()
	{
		Destroy(resultMain);
		resultCardTextures = null;
		questReward = null;
		m_rewardAdData = null;
		m_rewardAdImages = null;
		resultMain = null;
	}

	public void DestroyGuildMain()
	{
		Destroy(guildMain);
		guildMain = null;
	}

	/// <summary>
	/// Textures are kept when the present screen reloads itself, for example when changing pages,
	/// and destroyed otherwise.
	/// </summary>
	public void DestroyPresentMain()
	{
		Destroy(presentMain);
		presentMain = null;

		if( nextScene != GameManager.SceneState.PRESENT_MAIN)
		{
			Utils.DestroyTexture(ref presentTexture);
		}
	}

	public void DestroySerialCode()
	{
		Destroy(serialCode);
		serialCode = null;
	}

	/// <summary>
	/// The tutorial card textures are kept when the prologue reloads itself and destroyed when
	/// leaving it.
	/// </summary>
	public void DestroyPrologue()
	{
		GameObject.Destroy(prologue);
		prologue = null;

		if( nextScene != GameManager.SceneState.PROLOGUE)
		{
			Utils.DestroyTexture(ref tutorialChoosingCardTexture);
		}
	}

	// action

	// シーン移動時
	public void ChangeScene(SceneState next)
	{
		// Every scene change ends the deck-change tracking that GameManagerSetDeck started.
		if (IS_CHANGE_DECK == true)
		{
			Debug.Log("ChangeScene IS_CHANGE_DECK");
			IS_CHANGE_DECK = false;
		}

		nextScene = next;

		// NETWORKREQUEST keeps Update waiting. For scenes that need no data, SetNetworkRequest
		// sets CHANGE_SCENE in the same call.
		m_state = State.NETWORKREQUEST;

		// GuildにあるTokenをクリアする
		if( next == GameManager.SceneState.FATAL)
		{
			// Going to FATAL also clears the platform login info.
			Singleton<Platform>.Instance.clearLoginInfo();
		}

		SetNetworkRequest();

		// The fade-out starts only if none is already running. The CHANGE_SCENE step waits for
		// this fade to finish.
		if( !EL_Singleton<FaderManager>.GetInstance().isFade( FaderManager.TYPE.MASTER))
		{
			EL_Singleton<FaderManager>.GetInstance().FadeOut_Master();
		}
	}

	/// <summary>
	/// Used by the crash-restore callbacks in place of the normal teardown and invoke steps. It
	/// fades in, builds the quest in resume mode, then copies QuestManager's counters from
	/// PlayersStatus. For BATTLE it also suspends the quest and builds the battle on top of it.
	/// </summary>
	public void ResumeScene( SceneState _next)
	{
		SetResumeGame(false);

		// フェードイン
		EL_Singleton<FaderManager>.GetInstance().FadeIn_Master();
		
		BattleCamera.targetTexture = null;
		UICamera.targetTexture = null;

		InvokeQuest( true);

		// The saved progress is adjusted by the saved quest state before it is applied.
		if( _next == SceneState.QUEST)
		{
			//PlayersStatus.Instance.currentStep を保存する実装がなかったので PlayersStatusに保存する「現在のステップ・戦闘開始に失敗したステップ」は currentStepとした
			int resumeProgress = PlayersStatus.Instance.GetQuestProgress();
			int resumeState = PlayersStatus.Instance.GetQuestState();
			int resumeCurrentStep = PlayersStatus.Instance.GetCurrentStep();
			
			// 途中保存時に状態によっては進行状態を調整
			if (resumeState == 4)
			{
				// State 4 moves progress forward by one.
				resumeProgress += 1;
			}
			else if (resumeState == 3 ||
			         resumeState == 13 )
			{
				// In states 3 and 13 outside PVN, progress and step go back by one. For example,
				// progress 5 at step 2 becomes 4 and 1, and a step of 0 would become -1, which is
				// clamped to 0.
				if (!IsTournament())
				{
					// 通常クエストの場合はクエスト開始時に保存されるので
					// 一つ前に戻す
					resumeProgress -= 1;
					resumeCurrentStep -= 1;
					// 戦闘開始に失敗してる時があるので0以下になるときは 0にする
					if (resumeCurrentStep < 0)
					{
						resumeCurrentStep = 0;
					}
				}
			}
			
			QuestManager.Instance.currentStep = resumeCurrentStep;
			QuestManager.Instance.progress = resumeProgress;
			QuestManager.Instance.comboNum = PlayersStatus.Instance.GetQuestComboNum();
			QuestManager.Instance.totalCorrectNum = PlayersStatus.Instance.GetQuestTotalCorrectNum();
			QuestManager.Instance.batteLog = PlayersStatus.Instance.GetBattleLog();
			QuestManager.Instance.battleNum = PlayersStatus.Instance.GetQuestBattleNum();
			
			// ドロップ表示用に入ったままの私を保存している
			if ( DropManager.Instance != null)
			{
				DropManager.Instance.GetDropInfoByPlayersStatus();
			}

			currentScene = _next;

			Debug.Log((SoundManager.BGM)GetCurrentQuestData().bgmId);
			if( !IsTournament() && !IsDefender())
			{
				EL_Singleton<SoundManager>.GetInstance().Play((SoundManager.BGM)GetCurrentQuestData().bgmId);
			}
		}
		else if(_next == SceneState.BATTLE)
		{
			// The saver index is restored from SaveData, with -1 when nothing was saved.
			int saverIndex = SaveData.GetInt("SAVERS_INDEX", -1);
			PlayersStatus.Instance.saversIndex = saverIndex;

			QuestManager.Instance.state = PlayersStatus.Instance.GetQuestState();
			QuestManager.Instance.currentStep = PlayersStatus.Instance.GetCurrentStep();
			QuestManager.Instance.progress = PlayersStatus.Instance.GetQuestProgress();
			QuestManager.Instance.comboNum = PlayersStatus.Instance.GetQuestComboNum();
			QuestManager.Instance.totalCorrectNum = PlayersStatus.Instance.GetQuestTotalCorrectNum();
			QuestManager.Instance.batteLog = PlayersStatus.Instance.GetBattleLog();
			QuestManager.Instance.battleNum = PlayersStatus.Instance.GetQuestBattleNum();
			ArrayList questSteps = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestStepData().questStepList;
			// PVN and defender quests index the step list directly with currentStep. A progress of
			// 99 selects the last step. Otherwise currentStep counts from 1, so a step of 3
			// selects questSteps[2].
			if ( IsTournament() || IsDefender())
			{
				// 復帰時問題の番号で進行状態を保存しているので直接指定して戦闘進行状態の番号を見る
				QuestManager.Instance.currentQuestStep = (QuestStep)questSteps[ QuestManager.Instance.currentStep];
			} else if ( QuestManager.Instance.progress == 99) {
				QuestManager.Instance.currentQuestStep = (QuestStep)questSteps[questSteps.Count - 1];
			} else {
				QuestManager.Instance.currentQuestStep = (QuestStep)questSteps[QuestManager.Instance.currentStep - 1];
			}

			// ドロップ表示用に入ったままの私を保存している
			if ( DropManager.Instance != null)
			{
				DropManager.Instance.GetDropInfoByPlayersStatus();
			}

			/// <summary>
			/// クエストからクエストへ条件を分岐してBATTLEへ移行するオリジナル実装と
			/// クエスト開始から戦闘へ移行する条件は任せるサーバーデータ準拠で実装し
			/// ゲート・ディフェンダー 実装時にオリジナル実装を使用したが
			/// 
			/// 通常クエストからバトルに戻ってくる際には
			/// 最後に正解して終わったあと情報が残っており正解表示だけ表示されてしまい
			/// 再度戦闘を行うことができなくなる
			/// 
			/// オリジナル実装とサーバーデータ準拠の処理が混ざっているとさまざまな場所で処理が乱立してしまうため
			/// このタイミングで戦闘時の復帰条件をサーバーデータ参拝の方に塗り替えて整理をしました
			/// BattleLogの再構築処理からも以前の分岐の残骸は除外済み
			/// </summary>
			QuestManager.Instance.Suspend();
			QuestManager.Instance.gameObject.SetActive(false);
			InvokeBattle( true);
			
			EL_Singleton<QuizManager>.GetInstance().QuizNum = PlayersStatus.Instance.GetQuizNum();
			EL_Singleton<QuizManager>.GetInstance().isAnswered = PlayersStatus.Instance.IsAnswerdQuiz();
			
			// The saved quiz state decides below whether the quiz restarts and whether the enemy
			// turn advances.
			QuizManager.State msaveQuizState = (QuizManager.State)SaveData.GetInt( "QUIZMANAGER_STATE", 0);
			// 戻ってきたら最初から開始する状態
			bool is_retry = (
			                 msaveQuizState == QuizManager.State.GenreEntry		// クイズに対する特技演出の前
			                 || msaveQuizState == QuizManager.State.GenreMove		// 移動中
			                 || msaveQuizState == QuizManager.State.Pre			// クイズ演出 POP->WAIT->CLOSE->SWITCH
			                 || msaveQuizState == QuizManager.State.Quiz			// クイズのスタートから解答回数カウントまで
			                 || msaveQuizState == QuizManager.State.Attack			// クイズ解答後エネミーを FocusをTARGETへ
			                 || msaveQuizState == QuizManager.State.CameraIn		// クイズ解答後エネミーを REAR2へ 移動中
			                 || msaveQuizState == QuizManager.State.SpecialSkill	// クイズに対する特技演出
			                 || msaveQuizState == QuizManager.State.SpecialSkillDialog	// クイズに対する特技演出 創竜伝 ダンジョン80 のみ
			                 || msaveQuizState == QuizManager.State.Deffence		// ガード選択
			                 );
			// Restarting puts the quiz back at State.Quiz, whatever animation step was saved.
			if ( is_retry)
			{
				// 残りHP等の情報が残って画面表示が狂うため演出前のスタートに戻します
				EL_Singleton<QuizManager>.GetInstance().state = QuizManager.State.Quiz;
			}
			
			currentScene = _next;

			// Music: PVN music when a PvnBattleManager exists, the quest's bgmId for defender
			// battles, and otherwise BossM for quest states 5 and 13 and Battle for any other
			// state.
			if( EL_Singleton<PvnBattleManager>.Instance != null )
			{
				EL_Singleton<QuestManager>.GetInstance().PlayBGM_PVN();
			}
			else if( EL_Singleton<GameManager>.Instance.IsDefender())
			{
				EL_Singleton<SoundManager>.GetInstance().Play((SoundManager.BGM)EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData().bgmId);
			}
			else if( BattleDataManager.Instance != null)
			{
				switch(QuestManager.Instance.state)
				{
					// ボスかラスボス戦ならば
					case 5:
					case 13:
						EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.BGM.BossM);
						break;
					
					// およびでない場合は、戦闘曲を再生
					default:
						EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.BGM.Battle);
						break;
				}
			}

			// The encounter animation is skipped on every battle resume.
			EL_Singleton<QuizManager>.GetInstance().SkipEncount();
			
			// The enemy turn and attack setup below need EnemyManager; without it they are
			// skipped.
			if ( EL_Singleton<EnemyManager>.Instance != null)
			{
				if (msaveQuizState == QuizManager.State.Incorrect ||
				    msaveQuizState == QuizManager.State.Quiz      ||
				    msaveQuizState == QuizManager.State.CameraIn  ||
				    msaveQuizState == QuizManager.State.GenreMove ||
				    msaveQuizState == QuizManager.State.Pre       ||
				    msaveQuizState == QuizManager.State.Correct   ||
				    msaveQuizState == QuizManager.State.AnswerSkill ||
				    msaveQuizState == QuizManager.State.Attack    ||
				    msaveQuizState == QuizManager.State.EnemyDamage)
				{
					//コンボを止めつつターン経過状態を進める
					QuestManager.Instance.comboNum = 0;
					EL_Singleton<EnemyManager>.GetInstance().ProgressEnemyAttackTurn();
				}
				// The enemy attack animation is set up only when EnemyManager reports a valid
				// saved attack.
				if (EL_Singleton<EnemyManager>.Instance.IsValidResumeEnemyAttack())
				{
					//敵の攻撃演出のセットアップを行う
					EL_Singleton<EnemyManager>.Instance.SetupResumeEnemyAttack();
				}
				
				// For these three saved states the PVN log is updated with the saved quiz time, 0
				// if none was saved.
				if (msaveQuizState == QuizManager.State.Quiz ||
				    msaveQuizState == QuizManager.State.Pre ||
				    msaveQuizState == QuizManager.State.GenreMove
				    )
				{
					// 復帰時にクイズ再設定見たいにログを更新する
					EL_Singleton<QuizManager>.GetInstance().UpdatePvnLog(false, SaveData.GetFloat("QUIZ_SAVE_TIME", 0));
				}
			}
		}
	}

	/// <summary>
	/// Works like ChangeScene without clearing deck tracking or login info and without starting a
	/// fade-out. The CHANGE_SCENE step still waits for any master fade that is running.
	/// </summary>
	public void ChangeSceneNoFade(SceneState next)
	{
		nextScene = next;

		m_state = State.NETWORKREQUEST;

		SetNetworkRequest();
	}

	public void imageDelegate( int status)
	{
		Debug.Log("IMAGEDELEGATE HANDLING: " + status.ToString());
	}

	/// <summary>
	/// Chooses, by target scene, which data to fetch before the change. Each chain's final success
	/// callback sets CHANGE_SCENE, and most failures show a retry dialog whose cancel goes to
	/// FATAL. Targets without a case leave the state at NETWORKREQUEST.
	/// </summary>
	private void SetNetworkRequest()
	{
		switch (nextScene)
		{
		case SceneState.TITLE_MAIN:
			// タイトルはやめる時も来る場所であり、タイトルからの戻る先であるため
			// サーバーの再チェックなどは行わない
			m_state = State.CHANGE_SCENE;
			break;
		case SceneState.WORLD:
			NetworkRequestManager.GetInstance().requestAreaDataList(PlayersStatus.Instance.currentWorldId, AbstractNetworkAction.userId, DelegateAreaDataList);
			break;
		case SceneState.AREA:
			// The pending area becomes the current one here, before its stages are requested.
			currentAreaData = nextAreaData;

			NetworkRequestManager.GetInstance().requestStageDataList(currentAreaData.worldId, currentAreaData.id, AbstractNetworkAction.userId, DelegateStageDataList, DelegateCatMessageDataList, imageDelegate);
			break;

		case SceneState.QUEST:
			// Returning from a battle needs no data, because the suspended quest is reused.
			if(currentScene == SceneState.BATTLE)
			{
				m_state = State.CHANGE_SCENE;
			}
			else
			{
				networkMode = QUEST_CONNECT.TEX_DUNGEON;
				NetworkRequestManager.GetInstance().requestDungeonTextureList(this.currentQuestData, imageDelegateDungeon);
				break;
			}
			break;

		case SceneState.BATTLE:
			// 画面切り替え時とスタートボタン押下時に	ダウングレードが行われていないかチェック
			var ret = Game.Device.Injustice.Check();
			// The device check runs on every battle entry. Any code other than NONE marks the flow
			// as leaving the game, and closing the dialog goes to FATAL.
			if( ret != Game.Error.Code.NONE)
			{
				SetGotoOutGame(true);
				EL_Singleton<DialogManager>.GetInstance().InvokeCommonErrorDialog(
					1,
					(int)ret,
					(retry) => {
					ChangeScene(SceneState.FATAL);
				});
			}
			else
			{
				m_state = State.CHANGE_SCENE;
			}
			break;

		case SceneState.RESULT:
			// チュートリアル時のクリアなど重い画面表示前にサーバーの「再チェック」を行うように早めにします
			Consts.TUTORIAL_ID id = EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId();
			// Tutorial ids below DUMMY_13 are advanced to DUMMY_13 with 1, and those below RESULT
			// to CARD_OPEN with 0. Later ids go straight to DelegateResultComplete.
			if(id < Consts.TUTORIAL_ID.DUMMY_13)
			{
				Debug.Log("Consts.TUTORIAL_ID.DUMMY_13Consts.TUTORIAL_ID.DUMMY_13Consts.TUTORIAL_ID.DUMMY_13Consts.TUTORIAL_ID.DUMMY_13Consts.TUTORIAL_ID.DUMMY_13");
				EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress(
					Consts.TUTORIAL_ID.DUMMY_13,
					1,
					DelegateResultComplete,
					true);
			}
			else if(id < Consts.TUTORIAL_ID.RESULT)
			{
				EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress(
					Consts.TUTORIAL_ID.CARD_OPEN,
					0,
					DelegateResultComplete,
					true);
			}
			else
			{
				DelegateResultComplete();
			}
			break;

		case SceneState.CARD_MAIN:
			EL_Singleton<PlayersStatus>.Instance.NetworkRequest_UserStatusData(
				DelegateCardUserStatusDataComplete);
			break;

		case SceneState.SHOP_MAIN:
			m_state = State.CHANGE_SCENE;
			break;

		case SceneState.GACHA_MAIN:
			NetworkRequestManager.GetInstance().requestGachaListData(DelegateGachaDataList);
			break;

		case SceneState.FRIEND_MAIN:
			NetworkRequestManager.GetInstance().requestFollowerFollowingNum(DelegateFollowerFollowingNum);
			break;

		case SceneState.GUILD_MAIN:
			NetworkRequestManager.GetInstance().requestGuildInfo( PlayersStatus.Instance.currentAreaId, DelegateGuildInfo);
			break;

		case SceneState.PRESENT_MAIN:
			// The present screen always loads page 1 and then waits for the list and user status
			// before changing.
			requestPresentList(1, () => {
				m_state = State.CHANGE_SCENE;
			});
			break;

		case SceneState.REBOOT_QUEST:
			// Each restore first re-registers the session with checkRegister; its callback runs
			// the rest of the restore.
			NetworkRequestManager.GetInstance().checkRegister( OnCheckRegisterRebootQuestComplete);
			break;
			
		case SceneState.REBOOT_BATTLE:
			NetworkRequestManager.GetInstance().checkRegister( OnCheckRegisterComplete_RebootBattle);
			break;
				
		case SceneState.REBOOT_PVN:
			NetworkRequestManager.GetInstance().checkRegister( OnCheckRegisterRebootPvNComplete);
			break;
			
		case SceneState.REBOOT_PVN_GUILD:
			// The guild restore loads decks and their small images, then changes to GUILD_MAIN
			// whatever the image result was.
			RequestMultiDeckData( ()=>{
				NetworkRequestManager.GetInstance().requestUserDeckImageSmall( GetUserDeckDataList(), OnUserDeckImageSmallComplete);
			});
			break;
			
		case SceneState.REBOOT_GATEDEFFENDERS:
			// Gate defenders restore through the same battle restore callback, which uses the
			// restored quest mode to tell them apart.
			NetworkRequestManager.GetInstance().checkRegister( OnCheckRegisterComplete_RebootBattle);
			break;

		case SceneState.PROLOGUE:
			NetworkRequestManager.GetInstance().requestTutorialChoosingCardList( DelegateTutorialChoosingCardList);
			break;
			
		case SceneState.SERIAL_CODE:
			NetworkRequestManager.GetInstance().requestSendSerialList(DelegateSerialList);
			break;

		case SceneState.SOFTWARE_RESET:
			m_state = State.CHANGE_SCENE;
			break;
			
		case SceneState.FATAL:
			m_state = State.CHANGE_SCENE;
			break;

		case SceneState.EVENT_DEFENCE:
			// NetworkLoadDefence sends no request and moves straight on to CHANGE_SCENE.
			NetworkLoadDefence();
			break;
		case SceneState.RAID_BATTLE:
			NetworkRequestManager.GetInstance().RequestRaidPortal( OnRequestRaidPortal);
			break;

		case GameManager.SceneState.MONEYTREE:
			NetworkRequestManager.GetInstance().MoneyTreeButtonStart(DelegateMoneyTreeStatus);
			break;
		}
	}
	
	// reboot pvn
	void OnLoadCompleteGuildInfoRebootPvn(int result, NetworkRequestManager.GuildInfoData info)
	{
		// On failure the retry requests with DelegateGuildInfo, not this handler, so a retried
		// load continues as a normal guild load.
		if ( result < Definitions.SERVER_RESPONSE_STATUS_OK ||
		     info.guildMasterData == null ||
		     info.pvnData == null)
		{
			Debug.LogError("Fatal error:" + result);
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
				DialogManager.NETWORK_ERROR_TYPE_RETRY,
				result,
				(result_dialog)=> {
					if ( result_dialog == DialogManager.RETRY_STATUS_CANCEL)
					{
						ChangeScene(SceneState.FATAL);
					}
					else
					{
						NetworkRequestManager.GetInstance().requestGuildInfo( PlayersStatus.Instance.currentAreaId, DelegateGuildInfo);
					}
				});
			return;
		}
			
		// Stores the same guild and PVN event data that DelegateGuildInfo stores, but without
		// updating user status.
		guildMasterData = info.guildMasterData;
		pvnData = info.pvnData;
		pvnEvData = info.pvnEvData;
		pvnEvPresent = info.pvnEvPresent;
		m_pvnEvPresentPersonal = info.pvnEvPersonal;
		m_pvnEvPresentTotal = info.pvnEvTotal;

		// 共通データともにガードが必要
		if( GetPvnMatchUserTexture() == null)
		{
			// Match user images are fetched only when none are held, one small leader image per
			// match user in list order.
			ArrayList matchUserDataList = GetPvnMatchUserDataList();
			string[] path_list = new string[matchUserDataList.Count];
			for (int i = 0; i < matchUserDataList.Count; i++)
			{
				PvnMatchUserData matchUserData = (PvnMatchUserData)matchUserDataList[i];
				path_list[i] = Cards.GetImagePath(matchUserData.leaderCard.smallImg);
			}
			NetworkRequestManager.GetInstance().requestImagesByPath(path_list, OnRebootPvnMatchUserImageComplete);
		}
	}

	// reboot pvn . 
	void OnRebootPvnMatchUserImageComplete(int result, Texture2D[] textureArray)
	{
		// A failed load is only logged. The array, possibly null, is stored anyway and the restore
		// continues from the saved scene.
		if (result < Definitions.SERVER_RESPONSE_STATUS_OK || textureArray == null || textureArray.Length <= 0)
		{
			Debug.Log("OnPvnMatchUserImageComplete:" + result);
		}
		
		// set user texture
		SetPvnMatchUserTexture(textureArray);
		
		// 再開 復帰
		SceneState state = PlayersStatus.Instance.CheckSaveData();
		// The saved scene is read again to pick the next restore target. GUILD_MAIN goes through
		// REBOOT_PVN_GUILD, and anything unrecognized goes to the title.
		if (state == SceneState.QUEST)
		{
			// クエスト 復帰
			ChangeScene(SceneState.REBOOT_QUEST);
		}
		else if (state == SceneState.BATTLE)
		{
			// バトル 復帰
			ChangeScene(SceneState.REBOOT_BATTLE);
		}
		else if (state == SceneState.GUILD_MAIN)
		{
			// PVN 復帰
			ChangeScene(SceneState.REBOOT_PVN_GUILD);
		}
		else
		{
			// タイトルへ戻る
			ChangeScene(SceneState.TITLE_MAIN);
		}
	}
	
	// reboot pvn_guild
	void OnUserDeckImageSmallComplete(int result)
	{
		// A failed small image load is only logged; the guild screen opens anyway.
		if ( result < Definitions.SERVER_RESPONSE_STATUS_OK)
		{
			Debug.Log("OnUserDeckImageSmallComplete:" + result);
		}
		ChangeScene( SceneState.GUILD_MAIN);
	}

	/// <summary>
	/// Stores the completion delegate and sends the result log for the current mode. PVN and
	/// defender branch on win or loss, while event and normal quests always send true.
	/// </summary>
	public void RequestResult(OnResultConnectionCompleteDelegate _delegate)
	{
		onResultConnectionCompleteDelegate = _delegate;

		networkMode = QUEST_CONNECT.RESULT;

		NetworkRequestManager req_mgr = NetworkRequestManager.GetInstance();

		// networkMode is already RESULT, so an error dialog's retry resends the same kind of
		// result.
		switch( GetQuestMode())
		{
			// PVN
		case GameManager.QUEST_MODE.PVN:

			if( QuestManager.Instance.m_questResult == QuestManager.RESULT_TYPE.WIN)
			{
				//戦闘が一回でもミスしていればWINでもGoodEnding表示をさせない為の変数を抜刀したときのスライド状態に変更
				req_mgr.requestPvnLogSendResult(
					true,
					PlayersStatus.Instance.quizLog,
					PlayersStatus.Instance.pvnSendLogCollect,
					PlayersStatus.Instance.pvnSendLogTime,
					QuestManager.Instance.treasureArrayList,
					DelegatePvnQuestResult);
			}
			else
			{
				req_mgr.requestPvnLoseSendResult(
					false,
					QuestManager.Instance.m_loseType,
					PlayersStatus.Instance.quizLog,
					DelegatePvnLoseResult);
			}
			break;
			
		case QUEST_MODE.EVENT:
			req_mgr.requestEventDungeonLogSendResult(
				true,
				PlayersStatus.Instance.quizLog,
				PlayersStatus.Instance.pvnSendLogCollect,
				PlayersStatus.Instance.pvnSendLogTime,
				currentHelperUserId,
				QuestManager.Instance.treasureArrayList,
				DelegateQuestResult);
			break;


		case QUEST_MODE.DEFENDER:
			if (QuestManager.Instance.m_questResult == QuestManager.RESULT_TYPE.WIN)
			{
				req_mgr.requestDefenceResult(
					true,
					PlayersStatus.Instance.quizLog,
					PlayersStatus.Instance.pvnSendLogCollect,
					PlayersStatus.Instance.pvnSendLogTime,
					0,
					QuestManager.Instance.treasureArrayList,
					DelegateDefenderResult
					);
			}
			else
			{
				req_mgr.requestDefenceResult(
					false,
					PlayersStatus.Instance.quizLog,
					PlayersStatus.Instance.pvnSendLogCollect,
					PlayersStatus.Instance.pvnSendLogTime,
					0,
					QuestManager.Instance.treasureArrayList,
					DelegateDefenderResult
					);
			}
			break;

		default:
			req_mgr.requestBattleLogSendResult(
				true,
				PlayersStatus.Instance.quizLog,
				PlayersStatus.Instance.pvnSendLogCollect,
				PlayersStatus.Instance.pvnSendLogTime,
				currentHelperUserId,
				QuestManager.Instance.treasureArrayList,
				DelegateQuestResult);
			break;
		}
	}

	/// <summary>
	/// An empty area list counts as failure. On success it stores the areas, banners and event
	/// present data, downloads the banner images of banners that have an image name, and then
	/// refreshes user status. The dungeon list and defence present arguments are not stored.
	/// </summary>
	private void DelegateAreaDataList(int result, ArrayList list, ArrayList dungeonList , List<BannerData> _bannerList, PvnEventPresent _pvnEventPresent, List<PvnEventPresentPersonalData> _personalPresent, PvnEventPresentTotalData _totalPresent, DefenceRewardData _defPresent)
	{
		if ( result < Definitions.SERVER_RESPONSE_STATUS_OK || list == null || list.Count <= 0)
		{
			Debug.LogError("Fatal error:" + result);
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
				DialogManager.NETWORK_ERROR_TYPE_RETRY,
				result,
				(result_dialog)=> {
					if ( result_dialog == DialogManager.RETRY_STATUS_CANCEL)
					{
						ChangeScene(SceneState.FATAL);
					}
					else
					{
						// The retry requests world 1, the same world id InvokeWorld sets.
						NetworkRequestManager.GetInstance().requestAreaDataList(1, AbstractNetworkAction.userId, DelegateAreaDataList);
					}
				});
			return;
		}

		// pvnEvData is not set here, so the check in DelegateWorldUserStatus sees whatever the
		// last guild load left.
		areaDataList = list;
		bannerDataList = _bannerList;
		pvnEvPresent = _pvnEventPresent;
		m_pvnEvPresentPersonal = _personalPresent;
		m_pvnEvPresentTotal = _totalPresent;

		List<string> pathList = new List<string>();

		// Banners with no image name are skipped, so the returned textures can be fewer than the
		// banners.
		if( bannerDataList != null && bannerDataList.Count > 0 )
		{
			foreach(BannerData data in bannerDataList) {
				if( string.IsNullOrEmpty(data.bannerImage)) { continue; }
				pathList.Add( "area/banner/" + data.bannerImage + ".png");
			}
		}

		if(pathList.Count > 0)
		{
			NetworkRequestManager.GetInstance().requestImagesByPath( pathList.ToArray(), OnWorldBannerImageComplete);
		}
		else 
		{
			PlayersStatus.Instance.NetworkRequest_UserStatusData(DelegateWorldUserStatus);
		}
	}
	
	/// <summary>
	/// The result is not checked. Whatever array arrives replaces the old banners, which are
	/// destroyed first.
	/// </summary>
	private void OnWorldBannerImageComplete( int result , Texture2D[] texture )
	{
		Utils.DestroyTexture(ref bannerTextureArray);
		bannerTextureArray = texture;

		PlayersStatus.Instance.NetworkRequest_UserStatusData(DelegateWorldUserStatus);
	}
	
	/// <summary>
	/// After the user status loads, any of the four event banner sources makes the change wait for
	/// requestLoadGuildBannerImage; with none of them the change starts right away.
	/// </summary>
	private void DelegateWorldUserStatus(int result)
	{
		if ( result < Definitions.SERVER_RESPONSE_STATUS_OK)
		{
			Debug.LogError("Fatal error:" + result);
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
				DialogManager.NETWORK_ERROR_TYPE_RETRY,
				result,
				(result_dialog)=> {
					if ( result_dialog == DialogManager.RETRY_STATUS_CANCEL)
					{
						ChangeScene(SceneState.FATAL);
					}
					else
					{
						PlayersStatus.Instance.NetworkRequest_UserStatusData(DelegateWorldUserStatus);
					}
				});
			return;
		}

		// ビーコンデータが存在した場合は遷移先でビーコンデータを表示する必要があるので
		// ビーコンデータのテクスチャをダウンロードする
		if( pvnEvData != null || pvnEvPresent != null || m_pvnEvPresentPersonal.Count >  0 || m_pvnEvPresentTotal != null)
		{
			requestLoadGuildBannerImage();
		} 
		else 
		{
			// 状態遷移
			m_state = State.CHANGE_SCENE;
		}

	}

	/// <summary>
	/// Copies the list into an array and finds the first stage in state 3. It fetches one clear
	/// image before the area texture: the area reward card's middle image for a boss stage, or the
	/// stage NPC image otherwise. With no such stage it goes straight to the area texture.
	/// </summary>
	private void DelegateStageDataList(int result, ArrayList list)
	{
		if ( result < Definitions.SERVER_RESPONSE_STATUS_OK || list == null || list.Count <= 0)
		{
			Debug.LogError("Fatal error:" + result);
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
				DialogManager.NETWORK_ERROR_TYPE_RETRY,
				result,
				(result_dialog)=> {
					if ( result_dialog == DialogManager.RETRY_STATUS_CANCEL)
					{
						ChangeScene(SceneState.FATAL);
					}
					else
					{
						NetworkRequestManager.GetInstance().requestStageDataList(currentAreaData.worldId, currentAreaData.id, AbstractNetworkAction.userId, DelegateStageDataList, DelegateCatMessageDataList, imageDelegate);
					}
				});
			return;
		}

		stageDataList = new StageData[list.Count];
		for (int i = 0; i < list.Count; i++)
		{
			stageDataList[i] = (StageData) list[i];
		}

		// check stage clear
		stageClearIndex = -1;
		// The loop stops at the first stage with state 3, so later stages with that state are not
		// considered.
		for (int i = 0; i < stageDataList.Length; i++)
		{
			// CLEAR STATE
			if (stageDataList[i].state == 3)
			{
				stageClearIndex = i;
				break;
			}
		}
		
		// cleared
		if (stageClearIndex >= 0)
		{
			// The fetched image goes to the area reward card for a boss stage and to
			// stageClearTexture for any other stage.
			StageData stage_data = stageDataList[stageClearIndex];
			if( stage_data.boss) {
				// ボス
				string[] path_list = new string[] {Cards.GetImagePath(currentAreaData.rewardCard.middleImg)};
				NetworkRequestManager.GetInstance().requestImagesByPath(path_list, DelegateAreaClearImg);
			}
			else {
				// 雑魚戦
				string[] path_list = new string[] {Utils.GetNpcPath(stage_data.npcImg)};
				NetworkRequestManager.GetInstance().requestImagesByPath(path_list, DelegateStageClearImg);
			}
		}
		else
		{
			NetworkRequestManager.GetInstance().requestAreaTexture(currentAreaData, DelegateAreaAreaTexture);
		}
	}

	/// <summary>
	/// Stores the reward card's middle image and then loads the area texture.
	/// </summary>
	private void DelegateAreaClearImg(int result, Texture2D[] textureArray)
	{
		if (result < Definitions.SERVER_RESPONSE_STATUS_OK || textureArray == null || textureArray.Length <= 0)
		{
			// エラー時にはキラキラは出さない
			Debug.Log("DelegateStageClearImg:" + result);
			// On failure a one-element null array is used, so middleTexture ends up null after the
			// old one is destroyed.
			textureArray = new Texture2D[1];
		}

		Utils.DestroyTexture(ref currentAreaData.rewardCard.middleTexture);
		currentAreaData.rewardCard.middleTexture = textureArray[0];
		
		NetworkRequestManager.GetInstance().requestAreaTexture(currentAreaData, DelegateAreaAreaTexture);
	}

	/// <summary>
	/// The array is stored even when it is null or empty after a failed load; the flow then
	/// continues to the area texture either way.
	/// </summary>
	private void DelegateStageClearImg(int result, Texture2D[] textureArray)
	{
		if (result < Definitions.SERVER_RESPONSE_STATUS_OK || textureArray == null || textureArray.Length <= 0)
		{
			// エラー時にはキラキラは出さない
			Debug.Log("DelegateStageClearImg:" + result);
		}

		Utils.DestroyTexture(ref stageClearTexture);
		stageClearTexture = textureArray;
		
		NetworkRequestManager.GetInstance().requestAreaTexture(currentAreaData, DelegateAreaAreaTexture);
	}

	/// <summary>
	/// Area texture errors are only logged. The flow continues to the user status, whose failure is
	/// the one that blocks the change.
	/// </summary>
	private void DelegateAreaAreaTexture(int result)
	{
		if (result < Definitions.SERVER_RESPONSE_STATUS_OK)
		{
			// エラー時にはキラキラは出さない
			Debug.Log("DelegateAreaAreaTexture:" + result);
		}

		PlayersStatus.Instance.NetworkRequest_UserStatusData(DelegateAreaUserStatus);
	}

	/// <summary>
	/// The last step of the AREA chain; success here starts the scene change.
	/// </summary>
	private void DelegateAreaUserStatus(int result)
	{
		if ( result < Definitions.SERVER_RESPONSE_STATUS_OK)
		{
			Debug.LogError("Fatal error:" + result);
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
				DialogManager.NETWORK_ERROR_TYPE_RETRY,
				result,
				(result_dialog)=> {
					if ( result_dialog == DialogManager.RETRY_STATUS_CANCEL)
					{
						ChangeScene(SceneState.FATAL);
					}
					else
					{
						PlayersStatus.Instance.NetworkRequest_UserStatusData(DelegateAreaUserStatus);
					}
				});
			return;
		}

		m_state = State.CHANGE_SCENE;
	}

	/// <summary>
	/// A null or empty list becomes one CatMessageData whose messages are all empty strings, so
	/// InvokeArea can always read element 0. This callback does not change the state.
	/// </summary>
	private void DelegateCatMessageDataList(ArrayList list)
	{
		// 0件でもエラーにはしない
		if ( list == null || list.Count <= 0)
		{
			Debug.Log("DelegateCatMessageDataList:");
			CatMessageData data = new CatMessageData();
			for(int i=0; i<data.msg.Length; i++)
			{
				data.msg[i] = String.Empty;
			}
			list = new ArrayList(1);
			list.Add(data);
		}

		// 0件でもエラーにはしない
		catMessageData = new CatMessageData[list.Count];
		// The entries are copied in the server's order.
		for (int i = 0; i < list.Count; i++)
		{
			catMessageData[i] = (CatMessageData) list[i];
		}
	}

	/// <summary>
	/// Refreshes user status before the card screen. Retry repeats the request, and cancel goes to
	/// FATAL.
	/// </summary>
	private void DelegateCardUserStatusDataComplete(int _result)
	{
		if ( _result < Definitions.SERVER_RESPONSE_STATUS_OK)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
				DialogManager.NETWORK_ERROR_TYPE_RETRY,
				_result,
				(result_dialog)=> {
					if ( result_dialog == DialogManager.RETRY_STATUS_CANCEL)
					{
						ChangeScene(SceneState.FATAL);
					}
					else
					{
						PlayersStatus.Instance.NetworkRequest_UserStatusData(DelegateCardUserStatusDataComplete);
					}
				});
		}
		else
		{
			m_state = State.CHANGE_SCENE;
		}
	}

	/// <summary>
	/// A missing reward shows a no-retry error and, when the dialog closes, sends the player back
	/// by mode: PVN to the guild, defender to the world, and any other mode to the area.
	/// </summary>
	private void DelegateResultComplete()
	{
		if (questReward == null)
		{
			// 戻り先はクエスト種類による
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
				DialogManager.NETWORK_ERROR_TYPE_NO_RETRY, (int)Game.Error.Code.INVALID_REWARD_DATA,
				(result_dialog)=> {
					switch( GetQuestMode())
					{
						case GameManager.QUEST_MODE.PVN:
							ChangeScene( GameManager.SceneState.GUILD_MAIN);
							break;
						case GameManager.QUEST_MODE.DEFENDER:
							ChangeScene( GameManager.SceneState.WORLD);
							break;
						default:
							ChangeScene( GameManager.SceneState.AREA);
							break;
					}
				});
		}
		else
		{
			m_state = State.CHANGE_SCENE;
		}
	}

	/// <summary>
	/// Starts a chain that runs in a fixed order: card textures, event card textures, box card
	/// textures, gacha icons, ribbon and lottery images, then banner images. Each step stores its
	/// result, null when nothing was requested, and calls the next step; only the last one sets
	/// CHANGE_SCENE.
	/// </summary>
	private void DelegateGachaDataList(int result, bool free, ArrayList list, UserStatusData userStatusData, string gachaInfo, ArrayList cardDataArrayList, GachaEventData eventGachaData, ArrayList gachaBannerDataList, GachaBoxData gachaBoxData)
	{
		if ( result < Definitions.SERVER_RESPONSE_STATUS_OK || list == null || list.Count <= 0)
		{
			Debug.LogError("Fatal error:" + result);
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
				DialogManager.NETWORK_ERROR_TYPE_RETRY,
				result,
				(result_dialog)=> {
					if ( result_dialog == DialogManager.RETRY_STATUS_CANCEL)
					{
						ChangeScene(SceneState.FATAL);
					}
					else
					{
						NetworkRequestManager.GetInstance().requestGachaListData(DelegateGachaDataList);
					}
				});
			return;
		}

		// The whole response is stored before any image request, so later steps read these fields.
		this.gachaFree = free;
		this.gachaDataList = list;	//ガチャデータ格納用リスト
		this.gachaInfo = gachaInfo;
		this.gachaCardDataArrayList = cardDataArrayList;
		this.m_eventGachaData = eventGachaData;
		this.gachaBannerDataList = gachaBannerDataList; //広告バナーデータ格納用リスト
		this.m_boxGachaData = gachaBoxData;

		// User status from the gacha response is applied straight away.
		PlayersStatus.Instance.SetUserStatusData( userStatusData, true);

		// cardDataArrayListからカードテクスチャをすべて取得
		if (cardDataArrayList.Count > 0)
		{
			string[] imageKeyArray = new string[cardDataArrayList.Count];

			for (int i = 0; i < imageKeyArray.Length; i++){
				CardData buffCardData = (CardData) this.gachaCardDataArrayList[i];
				imageKeyArray[i] = Cards.GetImagePath( buffCardData.middleImg );
			}

			NetworkRequestManager.GetInstance().requestImagesByPath(imageKeyArray, DelegateGachaDataTexture);
		}
		else
		{
			// With no cards the next step is called directly with an OK result and a null array,
			// which it stores as the new card texture array.
			DelegateGachaDataTexture(Definitions.SERVER_RESPONSE_STATUS_OK, null);
		}
	}
		
	/// <summary>
	/// Errors are only logged. The array is stored whatever it holds, and the chain goes on.
	/// </summary>
	private void DelegateGachaDataTexture(int result, Texture2D[] texArray)
	{
		if (result < Definitions.SERVER_RESPONSE_STATUS_OK || texArray == null || texArray.Length <= 0)
		{
			Debug.LogError("DelegateGachaDataTexture:" + result);
		}

		Utils.DestroyTexture(ref this.gachaCardDataTexture);
		this.gachaCardDataTexture = texArray;

		// イベントガチャカードが存在しない場合は処理を抜ける。
		if(m_eventGachaData != null && m_eventGachaData.cardList.Count > 0) {
			string[] imageKeyArray = new string[m_eventGachaData.cardList.Count];
			
			for (int i = 0; i < imageKeyArray.Length; i++){
				CardData buffCardData = (CardData) this.m_eventGachaData.cardList[i];
				imageKeyArray[i] = Cards.GetImagePath( buffCardData.middleImg );
				Debug.Log("Event:" + imageKeyArray[i] );
			}
			NetworkRequestManager.GetInstance().requestImagesByPath(imageKeyArray, DelegateEventGachaCardTexture);
		}
		else
		{
			DelegateEventGachaCardTexture(Definitions.SERVER_RESPONSE_STATUS_OK, null);
		}	
	}

	/// <summary>
	/// Event card textures replace the old ones, which are destroyed first, and then box gacha
	/// images are requested.
	/// </summary>
	private void DelegateEventGachaCardTexture(int result, Texture2D[] texArray)
	{
		if (result < Definitions.SERVER_RESPONSE_STATUS_OK || texArray == null || texArray.Length <= 0)
		{
			Debug.LogError("DelegateEventGachaDataTexture:" + result);
		}
		
		Utils.DestroyTexture(ref this.m_eventGachaCardTexture);
		this.m_eventGachaCardTexture = texArray;

		RequestBoxGachaIcon();
	}

	/// <summary>
	/// The box gacha card list, when present and not empty, gets its middle images; otherwise the
	/// next step runs with a null array.
	/// </summary>
	private void RequestBoxGachaIcon()
	{
		if( m_boxGachaData != null && m_boxGachaData.cardList.Count > 0)
		{
			string[] imageKeyArray = new string[m_boxGachaData.cardList.Count];

			for( int i = 0; i < imageKeyArray.Length; ++i)
			{
				CardData buffCardData = (CardData)m_boxGachaData.cardList[i];
				imageKeyArray[i] = Cards.GetImagePath( buffCardData.middleImg);
			}
			NetworkRequestManager.GetInstance().requestImagesByPath( imageKeyArray, DelegateBoxGachaCardTexture);
		}
		else
		{
			DelegateBoxGachaCardTexture( Definitions.SERVER_RESPONSE_STATUS_OK, null);
		}
	}

	/// <summary>
	/// Box card textures replace the old ones, which are destroyed first, and then the gacha icons
	/// are requested.
	/// </summary>
	private void DelegateBoxGachaCardTexture( int result, Texture2D[] texArray)
	{
		if( result < Definitions.SERVER_RESPONSE_STATUS_OK || texArray == null || texArray.Length <= 0)
		{
			Debug.LogError( "DelegateBoxGachaCardTexture:" + result);
		}

		Utils.DestroyTexture( ref m_boxGachaCardTexture);
		m_boxGachaCardTexture = texArray;

		RequestGachaIcon();
	}
	
	/// <summary>
	/// Collects one icon path for each normal gacha that has an image name. With no list entries,
	/// or no names at all, it calls the next step with result 0 and a null array.
	/// </summary>
	private void RequestGachaIcon()
	{
		if(gachaDataList.Count <= 0){
			//通常ガチャのリストが存在しない場合はバナー画像取得処理へ
			DelegateGachaIconTexture(0, null);
			return;
		}

		bool isIcon = false;
		List<string> iconUrlList = new List<string>();
		//通常ガチャリストからアイコン名を取得
		for (int i = 0; i < gachaDataList.Count; i++){
			GachaData buff = (GachaData)gachaDataList[i];
			if(!string.IsNullOrEmpty(buff.imageName)){
				isIcon = true;
				string imgUrl = "gacha/button/" + buff.imageName + ".png";
				iconUrlList.Add(imgUrl);
			}
		}
		
		if(!isIcon){
			//通常ガチャのリストが存在しない場合はバナー画像取得処理へ
			DelegateGachaIconTexture(0, null);
			return;
		}
		NetworkRequestManager.GetInstance().requestImagesByPath(iconUrlList, DelegateGachaIconTexture);
	}

	/// <summary>
	/// A failed money tree start offers retry, and cancel returns to the world instead of FATAL.
	/// </summary>
	private void DelegateMoneyTreeStatus(int result)
	{
		if ( result < Definitions.SERVER_RESPONSE_STATUS_OK)
		{
			Debug.LogError("DelegateMoneyTreeStatus : " + result);

			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
				DialogManager.NETWORK_ERROR_TYPE_RETRY,
				result,
				(result_dialog)=> {
					if ( result_dialog == DialogManager.RETRY_STATUS_CANCEL)
					{
						ChangeScene(SceneState.WORLD);
					}
					else
					{
						NetworkRequestManager.GetInstance().MoneyTreeButtonStart(DelegateMoneyTreeStatus);
					}
				});
			return;
		}

		m_state = State.CHANGE_SCENE;
	}

	/// <summary>
	/// The event gacha imageName may hold several names separated by '|'. With more than two names
	/// each one becomes its own path, so "a|b|c" requests three images. With one or two pieces the
	/// whole string is sent as a single path.
	/// </summary>
	private void DelegateGachaIconTexture(int result, Texture2D[] textureArray)
	{
		if (result < Definitions.SERVER_RESPONSE_STATUS_OK || textureArray == null || textureArray.Length <= 0)
		{
			Debug.Log("DelegateGachaDataTexture:" + result);
		}
		
		Utils.DestroyTexture(ref gachaCardIconTexture);
		this.gachaCardIconTexture = textureArray;

		if( this.m_eventGachaData != null)
		{
			// Split on '|' is only used to decide the request form and build the multi-name paths.
			string[] iconArr = this.m_eventGachaData.imageName.Split('|');
			if( iconArr.Length > 2)
			{
				string[] iconUrls = new string[iconArr.Length];
				for (int i = 0; i < iconArr.Length; i++){
					iconUrls[i] = "gacha/button/" + iconArr[i] + ".png";
				}
				NetworkRequestManager.GetInstance().requestImagesByPath(iconUrls, DelegateGachaRibbonTexture);
			}
			else
			{
				string[] iconUrls = new string[1];
				iconUrls[0] = "gacha/button/" + this.m_eventGachaData.imageName + ".png";
				NetworkRequestManager.GetInstance().requestImagesByPath(iconUrls, DelegateGachaRibbonTexture);
			}
		}
		else
		{
			DelegateGachaRibbonTexture(0, null);
		}
	}

	/// <summary>
	/// The first returned image becomes the ribbon. When at least three arrive, images two and
	/// three fill the static lottery slots.
	/// </summary>
	private void DelegateGachaRibbonTexture(int result, Texture2D[] texArray)
	{
		Utils.DestroyTexture(ref this.m_eventGachaRibbonTex);
		if( texArray != null)
		{
			this.m_eventGachaRibbonTex = texArray[0];
			// With fewer than three images the lottery slots keep their earlier contents.
			if( texArray.Length > 2)
			{
				m_LotteryTextures[0] = texArray[1];
				m_LotteryTextures[1] = texArray[2];
			}
		}
		else
		{
			this.m_eventGachaRibbonTex = null;
		}

		if (gachaBannerDataList.Count > 0)
		{
			//バナー用画像URL生成
			string[] bannerURLs = new string[gachaBannerDataList.Count];
			for (int i = 0; i < bannerURLs.Length; i++){
				GachaBannerData buffData = (GachaBannerData)gachaBannerDataList[i];
				bannerURLs[i] = "gacha/banner/" + buffData.img + ".png";
			}
			NetworkRequestManager.GetInstance().requestImagesByPath(bannerURLs, DelegateGachaBannerDataTexture);
		} else {
			DelegateGachaBannerDataTexture(0, null);
		}
	}
	
	/// <summary>
	/// The last step of the gacha chain. Banner errors are only logged, and the change starts
	/// anyway.
	/// </summary>
	private void DelegateGachaBannerDataTexture(int result, Texture2D[] textureArray)
	{
		if (result < Definitions.SERVER_RESPONSE_STATUS_OK || textureArray == null || textureArray.Length <= 0)
		{
			Debug.Log("DelegateGachaBannerDataTexture:" + result);
		}

		Utils.DestroyTexture(ref gachaBannerDataTexture);
		this.gachaBannerDataTexture = textureArray;

		m_state = State.CHANGE_SCENE;
	}

	/// <summary>
	/// A null friend count counts as a failure, just like a bad result code.
	/// </summary>
	private void DelegateFollowerFollowingNum( int result, FriendTotalNumData _friendTotalNumData)
	{
		if ( result < Definitions.SERVER_RESPONSE_STATUS_OK || _friendTotalNumData == null)
		{
			Debug.LogError("Fatal error:" + result);
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
				DialogManager.NETWORK_ERROR_TYPE_RETRY,
				result,
				(result_dialog)=> {
					if ( result_dialog == DialogManager.RETRY_STATUS_CANCEL)
					{
						ChangeScene(SceneState.FATAL);
					}
					else
					{
						NetworkRequestManager.GetInstance().requestFollowerFollowingNum(DelegateFollowerFollowingNum);
					}
				});
			return;
		}

		SetFriendTotalNumData(_friendTotalNumData);

		m_state = State.CHANGE_SCENE;
	}

	/// <summary>
	/// Rejects responses missing guild master or PVN data. It then stores user status and guild
	/// event data, and loads the event banners when any exist before changing scene.
	/// </summary>
	private void DelegateGuildInfo(int result, NetworkRequestManager.GuildInfoData info)
	{
		if ( result < Definitions.SERVER_RESPONSE_STATUS_OK ||
		     info.guildMasterData == null ||
		     info.pvnData == null)
		{
			Debug.LogError("Fatal error:" + result);
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
				DialogManager.NETWORK_ERROR_TYPE_RETRY,
				result,
				(result_dialog)=> {
					if ( result_dialog == DialogManager.RETRY_STATUS_CANCEL)
					{
						ChangeScene(SceneState.FATAL);
					}
					else
					{
						NetworkRequestManager.GetInstance().requestGuildInfo( PlayersStatus.Instance.currentAreaId, DelegateGuildInfo);
					}
				});
			return;
		}

		// User status from the guild response is applied before the guild data is stored.
		PlayersStatus.Instance.SetUserStatusData( info.userStatusData, true);
			
		guildMasterData = info.guildMasterData;
		pvnData = info.pvnData;
		pvnEvData = info.pvnEvData;
		pvnEvPresent = info.pvnEvPresent;
		m_pvnEvPresentPersonal = info.pvnEvPersonal;
		m_pvnEvPresentTotal = info.pvnEvTotal;

		if( pvnEvData != null || pvnEvPresent != null || m_pvnEvPresentPersonal.Count >  0 || m_pvnEvPresentTotal != null)
		{
			requestLoadGuildBannerImage();
		} 
		else 
		{
			// 状態遷移
			m_state = State.CHANGE_SCENE;
		}
	}

	// 帰社画面のバナー画像をダウンロードする
	public void requestLoadGuildBannerImage()
	{
		// Paths are added in a fixed order: event, present, total, then each personal banner.
		// loadGuildBannerImageComplete relies on this order to split the returned array.
		List<string> pathList = new List<string>();

		if( pvnEvData != null) 
		{
			pathList.Add("pvn/banner/" + pvnEvData.imgName + ".png");
		}

		if( pvnEvPresent != null)
		{
			pathList.Add("pvn/banner/" + pvnEvPresent.bannerImg + ".png");
		}

		if (m_pvnEvPresentTotal != null)
		{
			pathList.Add("pvn/banner/" + m_pvnEvPresentTotal.bannerImg + ".png");
		}

		if( m_pvnEvPresentPersonal != null)
		{
			foreach (PvnEventPresentPersonalData personalData in m_pvnEvPresentPersonal)
			{
				pathList.Add("pvn/banner/" + personalData.bannerImg + ".png");				
			}
		}
		NetworkRequestManager.GetInstance().requestImagesByPath( pathList.ToArray(), loadGuildBannerImageComplete);
	}

	/// <summary>
	/// Reads the array in request order and advances iconNum for each fixed banner that was
	/// requested; everything after them belongs to the personal list. For example, with event and
	/// total present plus two personal banners, element 0 is the event banner, 1 the total banner,
	/// and 2 and 3 are personal.
	/// </summary>
	public void loadGuildBannerImageComplete( int result, Texture2D[] texList)
	{
		if( result < Definitions.SERVER_RESPONSE_STATUS_OK )
		{
			Debug.LogError("Load guild menu image error:" + result);
			
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
				DialogManager.NETWORK_ERROR_TYPE_RETRY,
				result,
				(result_dialog)=> {
					if ( result_dialog == DialogManager.RETRY_STATUS_CANCEL)
					{
						EL_Singleton<GameManager>.GetInstance().ChangeScene(SceneState.FATAL);
					}
					else
					{
						requestLoadGuildBannerImage();
					}
				});
			return;
		}

		// Personal banners are cleared on every successful load, so they never build up across
		// loads.
		int iconNum = 0;
		m_texPvnEvPersonalBanner.Clear();

		if( pvnEvData != null)
		{
			m_texPvnEvBanner = texList[iconNum];
			iconNum++;

		}

		if( pvnEvPresent != null)
		{
			m_texPvnEvPresentBanner = texList[iconNum];
			iconNum++;
		}

		if( m_pvnEvPresentTotal != null)
		{
			m_texPvnEvTotalBanner = texList[iconNum];
			iconNum++;
		}

		if( m_pvnEvPresentPersonal != null)
		{
			// Personal banners start at iconNum, so the fixed banners taken above are not added
			// twice.
			for( int i = iconNum;  i < texList.Length; i++ )
			{
				m_texPvnEvPersonalBanner.Add( texList[i] );
			}
		}

		m_state = State.CHANGE_SCENE;
	}

	/// <summary>
	/// A two-step load: the event banner first, then the present banner when one exists, each with
	/// its own retry dialog.
	/// </summary>
	public void loadGuildMenuImgComplete( int result, Texture2D[] textureArray)
	{
		if( result < Definitions.SERVER_RESPONSE_STATUS_OK )
		{
			Debug.LogError("Load guild menu image error:" + result);
			
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
				DialogManager.NETWORK_ERROR_TYPE_RETRY,
				result,
				(result_dialog)=> {
					if ( result_dialog == DialogManager.RETRY_STATUS_CANCEL)
					{
						EL_Singleton<GameManager>.GetInstance().ChangeScene(SceneState.FATAL);
					}
					else
					{
						string[] pathList = new string[] {"pvn/banner/" + pvnEvData.imgName + ".png"};
						NetworkRequestManager.GetInstance().requestImagesByPath(pathList, loadGuildMenuImgComplete);
					}
				});
			return;
		}
		
		m_texPvnEvBanner = textureArray[0];

		if( pvnEvPresent != null)
		{
			string[] pathList = new string[] {"pvn/banner/" + pvnEvPresent.bannerImg + ".png"};
			NetworkRequestManager.GetInstance().requestImagesByPath(pathList, loadPvnEventPresentImgComplete);
		}
		else 
		{
			m_state = State.CHANGE_SCENE;
		}
	}
	
	/// <summary>
	/// The second step of that two-step load. It stores the present banner and starts the scene
	/// change.
	/// </summary>
	public void loadPvnEventPresentImgComplete( int result, Texture2D[] textureArray)
	{
		if( result < Definitions.SERVER_RESPONSE_STATUS_OK )
		{
			Debug.LogError("Load PvnEventPresent banner image error:" + result);
			
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
				DialogManager.NETWORK_ERROR_TYPE_RETRY,
				result,
				(result_dialog)=> {
					if ( result_dialog == DialogManager.RETRY_STATUS_CANCEL)
					{
						EL_Singleton<GameManager>.GetInstance().ChangeScene(SceneState.FATAL);
					}
					else
					{
						string[] pathList = new string[] {"pvn/banner/" + pvnEvPresent.bannerImg + ".png"};
						NetworkRequestManager.GetInstance().requestImagesByPath(pathList, loadPvnEventPresentImgComplete);
					}
				});
			return;
		}
		
		m_texPvnEvPresentBanner = textureArray[0];
		m_state = State.CHANGE_SCENE;
	}

	/// <summary>
	/// Stores the page and the one-shot callback. The list, its textures and user status then load
	/// in turn, and the callback runs at the end.
	/// </summary>
	public void requestPresentList( int _page, OnRequestPresentListDelegate handle = null)
	{
		present_page = _page;
		onRequestPresentListDelegate = handle;

		NetworkRequestManager.GetInstance().requestPresentList(AbstractNetworkAction.userId, present_page, DelegatePresentList);
	}

	/// <summary>
	/// Rebuilds presentTexture one-for-one with presentList. Money, crystal, FP and random presents
	/// get no image; cards use their small card image, and magic and gacha tickets use their icon
	/// path.
	/// </summary>
	private void DelegatePresentList(int result, int total, int pageMax, ArrayList list)
	{
		if ( result < Definitions.SERVER_RESPONSE_STATUS_OK)
		{
			Debug.LogError("Fatal error:" + result);
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
				DialogManager.NETWORK_ERROR_TYPE_RETRY,
				result,
				(result_dialog)=> {
					if ( result_dialog == DialogManager.RETRY_STATUS_CANCEL)
					{
						ChangeScene(SceneState.FATAL);
					}
					else
					{
						NetworkRequestManager.GetInstance().requestPresentList(AbstractNetworkAction.userId, present_page, DelegatePresentList);
					}
				});
			return;
		}

		// A null list becomes an empty list, so the loops below run zero times instead of
		// throwing.
		this.presentList = (list == null) ? new ArrayList() : list;
		this.presentPageMax = pageMax;
		this.presentNum = total;
		this.presentTextureIndex = new ArrayList();

		// テクスチャを解放する
		Utils.DestroyTexture(ref this.presentTexture);
		// Old textures are destroyed before unused assets are unloaded, so their memory can be
		// reclaimed in the same pass.
		Resources.UnloadUnusedAssets();
		
		this.presentTexture = new List<Texture2D>(); 
		// path_list and presentTextureIndex grow together, so entry k of one matches entry k of
		// the other.
		ArrayList path_list = new ArrayList();
		for(int i = 0; i < presentList.Count; i++)
		{
			PresentData data = (PresentData)presentList[i];
			
			switch((Consts.PRESENT_TYPE)data.type)
			{
			case Consts.PRESENT_TYPE.MONEY: 	// 0
			case Consts.PRESENT_TYPE.CRYSTAL: 	// 1
			case Consts.PRESENT_TYPE.FP: 		// 2
				break;
			case Consts.PRESENT_TYPE.CARD:		// 3 //アイテムプレゼントの取得
				string card_path = Cards.GetImagePath( data.card.smallImg );

				Debug.Log("path_listpath_listpath_list="+card_path);
				
				path_list.Add(card_path);
				presentTextureIndex.Add(i);
				break;
			case Consts.PRESENT_TYPE.MAGIC: 	// 4　//アイテムプレゼントの取得
				string icon_path = data.iconpath;
				
				Debug.Log("path_listpath_listpath_list555555="+icon_path);
				
				path_list.Add(data.iconpath);
				presentTextureIndex.Add(i);
				break;
			case Consts.PRESENT_TYPE.GACHA: 	// 5　レアガチャチケット
				icon_path = data.iconpath;
				
				Debug.Log("path_listpath_listpath_list555555=" + icon_path);
				
				path_list.Add(data.iconpath);
				presentTextureIndex.Add(i);
				break;
			case Consts.PRESENT_TYPE.RANDOM_PRESENT: // 99
				break;
			}
		}

		string[] path_list_array = new string[path_list.Count];
		for (int i = 0; i < path_list_array.Length; i++) {
			path_list_array[i] = (string)path_list[i];
		}
		// With no images to fetch, every present gets a 1x1 placeholder and the chain skips
		// straight to user status.
		if (path_list_array.Length <= 0) {
			for (int i = 0; i < presentList.Count; i++) {
				Texture2D tex = new Texture2D(1, 1);
				this.presentTexture.Add(tex);
			}

			PlayersStatus.Instance.NetworkRequest_UserStatusData(DelegatePresentUserStatus);
		} else {
			NetworkRequestManager.GetInstance().requestImagesByPath(path_list_array, DelegatePresentTexture);
		}
	}

	/// <summary>
	/// Puts the downloaded images back by position, with index walking the returned array. For
	/// presents [money, card, magic] the indices are [1, 2]: slot 0 gets a 1x1 texture, and slots 1
	/// and 2 get the two images. If fewer images return than were requested, the remaining slots
	/// get placeholders.
	/// </summary>
	private void DelegatePresentTexture(int result, Texture2D[] textureArray)
	{
		if (result < Definitions.SERVER_RESPONSE_STATUS_OK || textureArray == null || textureArray.Length <= 0)
		{
			Debug.Log("DelegatePresentTexture:" + result);
		}

		int index = 0;
		for (int i = 0; i < this.presentList.Count; i++) {
			// Once index passes the end of the returned array, or the array is null, no slot
			// matches -1, so every remaining present gets a placeholder.
			int resultType = ((textureArray != null) && (index < textureArray.Length)) ? (int)this.presentTextureIndex[index] : -1;
			if ( i == resultType) {
				Texture2D tex = textureArray[index];
				this.presentTexture.Add(tex);
				index++;
			}else{
				Texture2D tex = new Texture2D(1, 1);
				this.presentTexture.Add(tex);
			}
		}

		PlayersStatus.Instance.NetworkRequest_UserStatusData(DelegatePresentUserStatus);
	}
		
	/// <summary>
	/// The last step of the present load. Retry repeats the status request, and cancel goes to
	/// FATAL.
	/// </summary>
	private void DelegatePresentUserStatus(int result)
	{
		if ( result < Definitions.SERVER_RESPONSE_STATUS_OK)
		{
			Debug.LogError("Fatal error:" + result);
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
				DialogManager.NETWORK_ERROR_TYPE_RETRY,
				result,
				(result_dialog)=> {
					if ( result_dialog == DialogManager.RETRY_STATUS_CANCEL)
					{
						ChangeScene(SceneState.FATAL);
					}
					else
					{
						PlayersStatus.Instance.NetworkRequest_UserStatusData(DelegatePresentUserStatus);
					}
				});
			return;
		}

		// The callback is cleared after it runs, so a later page load without a handler calls
		// nothing.
		if( onRequestPresentListDelegate != null)
		{
			onRequestPresentListDelegate();
			onRequestPresentListDelegate = null;
		}
	}

	/// <summary>
	/// Stores the tutorial card choices and fetches their middle images; with no choices the change
	/// starts right away.
	/// </summary>
	private void DelegateTutorialChoosingCardList(int result, ArrayList userCardDataList)
	{
		if ( result < Definitions.SERVER_RESPONSE_STATUS_OK)
		{
			Debug.LogError("Fatal error:" + result);
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
				DialogManager.NETWORK_ERROR_TYPE_RETRY,
				result,
				(result_dialog)=> {
					if ( result_dialog == DialogManager.RETRY_STATUS_CANCEL)
					{
						ChangeScene(SceneState.FATAL);
					}
					else
					{
						NetworkRequestManager.GetInstance().requestTutorialChoosingCardList( DelegateTutorialChoosingCardList);
					}
				});
			return;
		}

		this.tutorialChoosingCardList = userCardDataList;

		if (tutorialChoosingCardList.Count > 0)
		{
			string[] imageKeyArray = new string[tutorialChoosingCardList.Count];
			
			for (int i = 0; i < imageKeyArray.Length; i++){
				UserCardData buffCardData = (UserCardData) this.tutorialChoosingCardList[i];
				imageKeyArray[i] = Cards.GetImagePath(buffCardData.middleImg);
			}
			
			NetworkRequestManager.GetInstance().requestImagesByPath(imageKeyArray, DelegateTutorialChoosingCardTexture);
		}
		else
		{
			m_state = State.CHANGE_SCENE;
		}
	}

	/// <summary>
	/// Errors are only logged. Whatever array arrives replaces the old one, which is destroyed
	/// first, and the change starts.
	/// </summary>
	private void DelegateTutorialChoosingCardTexture(int result, Texture2D[] textureArray)
	{
		if (result < Definitions.SERVER_RESPONSE_STATUS_OK || textureArray == null || textureArray.Length <= 0)
		{
			Debug.Log("DelegateTutorialChoosingCardTexture:" + result);
		}

		Utils.DestroyTexture(ref this.tutorialChoosingCardTexture);
		this.tutorialChoosingCardTexture = textureArray;

		m_state = State.CHANGE_SCENE;
	}
	
	public void DelegateSerialList(int status, List<SerialData> serialList)
	{
		// ERROR_SERIAL_LIST_NOTHING (-1) counts as success, with a null list becoming an empty
		// one, so a player without serials still reaches the screen.
		if( status == ERROR_SERIAL_LIST_NOTHING || status >= Definitions.SERVER_RESPONSE_STATUS_OK)
		{
			serialDataList = serialList ?? new List<SerialData>();
			m_state = State.CHANGE_SCENE;
		}
		else
		{
			Debug.LogError("Fatal error:" + status);
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
				DialogManager.NETWORK_ERROR_TYPE_RETRY,
				status,
				(result_dialog)=> {
					if ( result_dialog == DialogManager.RETRY_STATUS_CANCEL)
					{
						ChangeScene(SceneState.FATAL);
					}
					else
					{
						NetworkRequestManager.GetInstance().requestSendSerialList(DelegateSerialList);
					}
				});
		}
	}

	/// <summary>
	/// On success it disables resume, marks the flow as leaving the game, merges rewards and
	/// applies the returned user status. It then fetches reward card images, or ad images, or
	/// reports completion straight away.
	/// </summary>
	private void DelegateQuestResult(int result, RewardData _qReward, RewardData _sReward, RewardData _aReward, RewardData _tReward, RewardAdData adData, UserStatusData _user, ArrayList levelDataList)
	{
		if (result < Definitions.SERVER_RESPONSE_STATUS_OK)
		{
			OpenNetworkErrorDialog(DialogManager.NETWORK_ERROR_TYPE_NO_RETRY, result);
			return;
		}
		// Resume is disabled as soon as the server has accepted the result.
		PlayersStatus.Instance.SetDisableResume();
		EL_Singleton<GameManager>.Instance.SetGotoOutGame(true);

		// The bonus reward is merged into the quest reward: exp, money and crystal are added and
		// cards appended, so 100 exp plus 20 gives 120. When only one reward is present it is used
		// as it is. When neither is present, questReward keeps its earlier value.
		if(_qReward != null && _tReward != null )
		{
			_qReward.exp    += _tReward.exp;
			_qReward.money  += _tReward.money;
			_qReward.crystal+= _tReward.crystal;
			_qReward.cardDataList.AddRange( _tReward.cardDataList);
			questReward = _qReward;
		}
		else if( _qReward != null && _tReward == null)
		{
			questReward = _qReward;
		}
		else if( _qReward == null && _tReward != null)
		{
			questReward = _tReward;
		}

		m_rewardAdData = adData;
		questLevelUp = levelDataList;

		PlayersStatus.Instance.SetUserStatusData( _user, true);

		// Card images are requested only when _qReward exists and the merged reward has cards, one
		// small-image path per card in order.
		if( _qReward != null && questReward.cardDataList.Count > 0)
		{
			string[] path_list = new string[ questReward.cardDataList.Count];
			for(int i=0; i < questReward.cardDataList.Count; i++)
			{
				path_list[i] = "card/small/" + ((CardData)questReward.cardDataList[i]).smallImg + ".png";
			}
			NetworkRequestManager.GetInstance().requestImagesByPath( path_list, OnResultRewardImagesComplete);
		}
		else if(m_rewardAdData != null)
		{
			requestLoadAdImages(result);
		}
		else
		{
			onResultConnectionCompleteDelegate( result);
		}
	}

	// pvn ok
	private void DelegatePvnQuestResult(int result, RewardData _data, UserStatusData _usd, PvnUserResultData _purd, ArrayList _PvnMatchUserResultData, ArrayList _levelDataList, PvnEvResultData _pvnEvResultData)
	{
		// A failure opens the no-retry network error dialog. Its close handler can still resend
		// the result, using networkMode.
		if (result < Definitions.SERVER_RESPONSE_STATUS_OK)
		{
			OpenNetworkErrorDialog(DialogManager.NETWORK_ERROR_TYPE_NO_RETRY, result);
			return;
		}
		// PVN wins follow the same disable-resume and leave-game steps as normal quests.
		PlayersStatus.Instance.SetDisableResume();
		EL_Singleton<GameManager>.Instance.SetGotoOutGame(true);

		PlayersStatus.Instance.SetUserStatusData( _usd, true);
		questReward = _data;
		// PVN results never carry ad data, so the ad slot is cleared.
		m_rewardAdData = null;
		questLevelUp = _levelDataList;
		pvnUserResultData = _purd;
		pvnMatchUserResultDataList = _PvnMatchUserResultData;
		pvnEvResultData = _pvnEvResultData;
		
		// The reward card count is checked for null here. Card images load first; then the event
		// logo if there is an event result, otherwise completion is reported.
		int reward_num = questReward != null && questReward.cardDataList != null ? questReward.cardDataList.Count : 0;
		if( reward_num > 0)
		{
			string[] path_list = new string[ reward_num];
			int list_index = 0;
			for(int i=0; i<_data.cardDataList.Count; i++)
			{
				path_list[list_index] = "card/small/" + ((CardData)questReward.cardDataList[i]).smallImg + ".png";
				list_index++;
			}

			NetworkRequestManager.GetInstance().requestImagesByPath( path_list, OnResultRewardImagesComplete);
		}
		else if(pvnEvResultData != null)
		{
			requestLoadPvnEvLogoImage();
		}
		else
		{
			onResultConnectionCompleteDelegate( result);
		}
	}

	private void DelegateDefenderResult(int result, RewardData _qReward, RewardData _sReward, RewardData _aReward, RewardData _tReward, RewardAdData adData, UserStatusData _user, ArrayList levelDataList, DefenceBattleRewardData _defReward)
	{
		// Same reward merge as for normal quests, plus the defence reward. The chain then goes
		// through card images, the defence banner and ad images in that order, skipping any that
		// are not needed.
		if (result < Definitions.SERVER_RESPONSE_STATUS_OK)
		{
			OpenNetworkErrorDialog(DialogManager.NETWORK_ERROR_TYPE_NO_RETRY, result);
			return;
		}
		PlayersStatus.Instance.SetDisableResume();
		EL_Singleton<GameManager>.Instance.SetGotoOutGame(true);

		// Merge rules match DelegateQuestResult: the sums go into _qReward, and cards from
		// _tReward are appended.
		if (_qReward != null && _tReward != null)
		{
			_qReward.exp += _tReward.exp;
			_qReward.money += _tReward.money;
			_qReward.crystal += _tReward.crystal;
			_qReward.cardDataList.AddRange(_tReward.cardDataList);
			questReward = _qReward;
		}
		else if (_qReward != null && _tReward == null)
		{
			questReward = _qReward;
		}
		else if (_qReward == null && _tReward != null)
		{
			questReward = _tReward;
		}

		m_rewardAdData = adData;
		// Stored before the image chain so that OnResultRewardImagesComplete can continue to the
		// defence banner.
		m_defRewardData = _defReward;
		questLevelUp = levelDataList;

		PlayersStatus.Instance.SetUserStatusData(_user, true);

		// The branches run in priority order. Only the first applicable one starts here, and later
		// steps are reached through the callbacks.
		if (_qReward != null && questReward.cardDataList.Count > 0)
		{
			string[] path_list = new string[questReward.cardDataList.Count];
			for (int i = 0; i < questReward.cardDataList.Count; i++)
			{
				path_list[i] = "card/small/" + ((CardData)questReward.cardDataList[i]).smallImg + ".png";
			}
			NetworkRequestManager.GetInstance().requestImagesByPath(path_list, OnResultRewardImagesComplete);
		}
		else if (m_defRewardData != null)
		{
			RequestLoadDefBanner(result);
		}
		else if (m_rewardAdData != null)
		{
			requestLoadAdImages(result);
		}
		else
		{
			onResultConnectionCompleteDelegate(result);
		}
	}

	/// <summary>
	/// Builds one path, or four when the ad has subData. DelegateLoadAdImages reads them back by
	/// position.
	/// </summary>
	private void requestLoadAdImages( int result)
	{
		if(m_rewardAdData == null)
		{
			onResultConnectionCompleteDelegate( result);
			return;
		}
		
		m_rewardAdImages = new ResultAdImages();
		
		List<string> pathList = new List<string>();
		
		// The banner is always element 0; dialog, button and close follow as elements 1 to 3.
		pathList.Add("collabo/" + m_rewardAdData.bannerImgStr + ".png");
		
		if(m_rewardAdData.subData != null)
		{
			pathList.Add("collabo/" + m_rewardAdData.subData.dialogImgStr + ".png");
			pathList.Add("collabo/" + m_rewardAdData.subData.buttonImgStr + ".png");
			pathList.Add("collabo/" + m_rewardAdData.subData.closeImgStr + ".png");
		}
		
		NetworkRequestManager.GetInstance().requestImagesByPath(pathList.ToArray(), DelegateLoadAdImages);
	}

	/// <summary>
	/// With no defence reward, or an empty banner name, no banner is fetched, and the flow moves on
	/// to the ad images.
	/// </summary>
	private void RequestLoadDefBanner(int result)
	{
		if (m_defRewardData == null)
		{
			requestLoadAdImages(result);
			return;
		}
		// An empty banner name also clears any banner left from an earlier result.
		if (m_defRewardData.banner == null || m_defRewardData.banner == "")
		{
			m_defBanner = null;
			requestLoadAdImages(result);
			return;
		}

		List<string> pathList = new List<string>();

		pathList.Add("/defenders/banner/" + m_defRewardData.banner + ".png");

		NetworkRequestManager.GetInstance().requestImagesByPath(pathList.ToArray(), DelegateLoadDefBanner);
	}

	// pvn lose
	private void DelegatePvnLoseResult(int result, UserStatusData _usd, PvnUserResultData _purd, ArrayList _levelDataList, PvnEvResultData _pvnEvResultData)
	{
		// A loss is reported with the no-retry dialog on failure, like a win.
		if (result < Definitions.SERVER_RESPONSE_STATUS_OK)
		{
			OpenNetworkErrorDialog(DialogManager.NETWORK_ERROR_TYPE_NO_RETRY, result);
			return;
		}
		PlayersStatus.Instance.SetDisableResume();
		EL_Singleton<GameManager>.Instance.SetGotoOutGame(true);

		PlayersStatus.Instance.SetUserStatusData( _usd, true);
		// A loss gets an empty RewardData and an empty match list, so the result screen shows no
		// cards or match users.
		questReward = new RewardData();
		
		questLevelUp = _levelDataList;
		pvnUserResultData = _purd;
		pvnMatchUserResultDataList = new ArrayList(0);
		pvnEvResultData = _pvnEvResultData;
		int reward_num = questReward != null && questReward.cardDataList != null ? questReward.cardDataList.Count : 0;
		if(pvnEvResultData != null)
		{
			requestLoadPvnEvLogoImage();
		}
		else
		{
			onResultConnectionCompleteDelegate( result);
		}
	}

	/// <summary>
	/// Requests the PVN event result logo; OnPvnEvResultImageByPathComplete stores it and finishes
	/// the result chain.
	/// </summary>
	private void requestLoadPvnEvLogoImage()
	{
		string[] pathList = new string[] { "/pvn/banner/" + pvnEvResultData.bannerName + ".png"};
		NetworkRequestManager.GetInstance().requestImagesByPath(pathList, OnPvnEvResultImageByPathComplete);
	}

	// スタートボタンを押したときに呼び出し、デッキが変更されているかのチェックを可能にする
	public void GameManagerSetDeck(int[] in_deckset)
	{
		// デッキが変更されているかの判定を有効にします。
		IS_CHANGE_DECK = true;
		// The deck is stored by reference, not copied.
		gm_deck_set = in_deckset;
	}

	//どんなシステムウィンドウでもシーン移動時は消す
	public void CloseSystemWindow()
	{
		// Each manager's existence is checked first, since any of them may be absent on the
		// current screen.
		if (EL_Singleton<DialogManager>.Instance != null)
		{
			DialogManager.Instance.DestroyAll();
		}
		if (EL_Singleton<ProfileManager>.Instance != null)
		{
			ProfileManager.Instance.Close();
		}
		if (EL_Singleton<TopMenu>.Instance != null)
		{
			TopMenu.Instance.TopMenuList_Button_PushBack();
		}
		if (EL_Singleton<ShopManager>.Instance != null)
		{
			ShopManager.Instance.Close();
		}
	}

	//手持ちのレベル・色の味力画像をキャッシュ化する，enemyimageのみ
	private void DelegateSetBattleEnemyData( int result, int imageSizeType)
	{
	}

	/// <summary>
	/// Stores the match user textures and reports completion; a failure opens the no-retry error
	/// dialog instead.
	/// </summary>
	private void OnPvnImagesByPathComplete(int result, Texture2D[] textureArray)
	{
		if (result < Definitions.SERVER_RESPONSE_STATUS_OK)
		{
			OpenNetworkErrorDialog(DialogManager.NETWORK_ERROR_TYPE_NO_RETRY, result);
			return;
		}

		SetPvnMatchUserTexture(textureArray);

		onResultConnectionCompleteDelegate( result);
	}
	
	/// <summary>
	/// After the reward card images, continues with the first extra that applies: the PVN event
	/// logo, the defence banner, then the ad images. If none applies, completion is reported.
	/// </summary>
	private void OnResultRewardImagesComplete(int result, Texture2D[] textureArray)
	{
		if (result < Definitions.SERVER_RESPONSE_STATUS_OK)
		{
			OpenNetworkErrorDialog(DialogManager.NETWORK_ERROR_TYPE_NO_RETRY, result);
			return;
		}
		SetResultCardTextures(textureArray);

		// The order matters: a PVN event result takes precedence, so the defence and ad branches
		// are not reached in that case.
		if( pvnEvResultData != null)
		{
			requestLoadPvnEvLogoImage();
		}
		else if( m_defRewardData != null)
		{
			RequestLoadDefBanner(result);
		}
		else if(m_rewardAdData != null)
		{
			requestLoadAdImages(result);
		}
		else
		{
			onResultConnectionCompleteDelegate( result);
		}
	}
	
	/// <summary>
	/// Stores the defence banner and goes on to the ad images, which finish the chain.
	/// </summary>
	private void DelegateLoadDefBanner(int result, Texture2D[] texList)
	{
		if (result < Definitions.SERVER_RESPONSE_STATUS_OK)
		{
			OpenNetworkErrorDialog(DialogManager.NETWORK_ERROR_TYPE_NO_RETRY, result);
			return;
		}

		m_defBanner = texList;

		requestLoadAdImages(result);
	}

	private void DelegateLoadAdImages(int result, Texture2D[] texList)
	{
		if (result < Definitions.SERVER_RESPONSE_STATUS_OK)
		{
			OpenNetworkErrorDialog(DialogManager.NETWORK_ERROR_TYPE_NO_RETRY, result);
			return;
		}
		// The elements are read by position in the order requestLoadAdImages built, with four
		// expected when subData is present.
		m_rewardAdImages.m_bannerImg = texList[0];
		
		if(m_rewardAdData.subData != null) {
			m_rewardAdImages.m_dialogImg = texList[1];
			m_rewardAdImages.m_buttonImg = texList[2];
			m_rewardAdImages.m_closeImg  = texList[3];
		}

		onResultConnectionCompleteDelegate( result);
	}

	/// <summary>
	/// On failure, closing the dialog retries the logo request whatever the user chooses.
	/// </summary>
	private void OnPvnEvResultImageByPathComplete(int result, Texture2D[] texList)
	{
		if (result < Definitions.SERVER_RESPONSE_STATUS_OK)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
				DialogManager.NETWORK_ERROR_TYPE_NO_RETRY,
				result,
				(dlg_result) => {
					requestLoadPvnEvLogoImage();
				});
			return;
		}
		
		m_texPvnEvLogoBanner = texList[0];
		
		onResultConnectionCompleteDelegate( result);
	}

	// error
	private void OpenNetworkErrorDialog(int _type, int result)
	{
		// Every no-retry result error goes through DelegateCloseNetworkErrorDialog when the dialog
		// closes.
		EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
			_type,
			result,
			DelegateCloseNetworkErrorDialog);
	}
	
	// close error dialog
	private void DelegateCloseNetworkErrorDialog(int _result)
	{
		NetworkRequestManager req_mgr = NetworkRequestManager.GetInstance();

		Debug.Log(string.Format("\n\n!!!GameManager  DelegateCloseNetworkErrorDialog({0})\n\n", networkMode));
		// The count is checked before it is incremented, so four retries are allowed and the fifth
		// close goes to FATAL.
		if(nerErrorCount > 3)
		{
			nerErrorCount = 0;
			EL_Singleton<GameManager>.GetInstance().ChangeScene(SceneState.FATAL);
			return;
		}
		nerErrorCount++;
		
		// Retry resends the request recorded in networkMode. Result retries send a helper user id
		// of 0, unlike the first send from RequestResult.
		if (_result == DialogManager.RETRY_STATUS_RETRY)
		{
			switch(networkMode)
			{
			case QUEST_CONNECT.TEX_DUNGEON:
				req_mgr.requestDungeonTextureList( this.currentQuestData, imageDelegateDungeon);
				break;
			case QUEST_CONNECT.TEX_SMALL:
				req_mgr.requestUserDeckImageSmall( tmpRequestDeckImgList, imageSmallDelegate);
				break;
			case QUEST_CONNECT.TEX_BIG:
				req_mgr.requestUserDeckImageBig( tmpRequestDeckImgList, imageBigDelegate);
				break;
			case QUEST_CONNECT.RESULT:
				switch( EL_Singleton<GameManager>.GetInstance().GetQuestMode())
				{
					default:
						req_mgr.requestBattleLogSendResult(
							true,
							PlayersStatus.Instance.quizLog,
							PlayersStatus.Instance.pvnSendLogCollect,
							PlayersStatus.Instance.pvnSendLogTime,
							0,
							QuestManager.Instance.treasureArrayList,
							DelegateQuestResult);
						break;
					case QUEST_MODE.PVN:		// PVN
						if( QuestManager.Instance.m_questResult == QuestManager.RESULT_TYPE.WIN)
						{
							//戦闘が一回でもミスしていればWINでもGoodEnding表示をさせない為の変数を抜刀したときのスライド状態に変更
							req_mgr.requestPvnLogSendResult(
								true,
								PlayersStatus.Instance.quizLog,
								PlayersStatus.Instance.pvnSendLogCollect,
								PlayersStatus.Instance.pvnSendLogTime,
								QuestManager.Instance.treasureArrayList,
								DelegatePvnQuestResult);
						}
						else
						{
							req_mgr.requestPvnLoseSendResult(
								false,
								QuestManager.Instance.m_loseType,
								PlayersStatus.Instance.quizLog,
								DelegatePvnLoseResult);
						}
						break;

					case QUEST_MODE.EVENT:		// イベントクエスト
						req_mgr.requestEventDungeonLogSendResult(
							true,
							PlayersStatus.Instance.quizLog,
							PlayersStatus.Instance.pvnSendLogCollect,
							PlayersStatus.Instance.pvnSendLogTime,
							0,
							QuestManager.Instance.treasureArrayList,
							DelegateQuestResult);
						break;
					case QUEST_MODE.DEFENDER:
						if (QuestManager.Instance.m_questResult == QuestManager.RESULT_TYPE.WIN)
						{
							req_mgr.requestDefenceResult(true,
							PlayersStatus.Instance.quizLog,
							PlayersStatus.Instance.pvnSendLogCollect,
							PlayersStatus.Instance.pvnSendLogTime,
							0,
							QuestManager.Instance.treasureArrayList,
							DelegateDefenderResult);
						}
						else
						{
							req_mgr.requestDefenceResult(
								false,
								PlayersStatus.Instance.quizLog,
								PlayersStatus.Instance.pvnSendLogCollect,
								PlayersStatus.Instance.pvnSendLogTime,
								0,
								QuestManager.Instance.treasureArrayList,
								DelegateDefenderResult);
						}
						break;
				}
				break;
			}
		}
		else if (_result == DialogManager.RETRY_STATUS_CANCEL)
		{
			// 最初からやり直し.
			ChangeScene(GameManager.SceneState.FATAL);
		}
	}

	/// <summary>
	/// Step one of quest entry: dungeon textures, then big deck images, then small deck images, and
	/// after that CHANGE_SCENE. Each failure opens the no-retry error dialog.
	/// </summary>
	public void imageDelegateDungeon( int result)
	{
		Debug.Log("imageDelegateDungeon: " + result);
		if (result < Definitions.SERVER_RESPONSE_STATUS_OK)
		{
			Debug.LogError("Fatal error:");
			OpenNetworkErrorDialog(DialogManager.NETWORK_ERROR_TYPE_NO_RETRY, result);
			return;
		}

		RequestDeckImg();
	}
	
	/// <summary>
	/// Copies the deck and appends the helper when there is one, so both image requests and any
	/// retry use the same list.
	/// </summary>
	private void RequestDeckImg()
	{
		tmpRequestDeckImgList = new ArrayList();
		for (int i = 0; i < userDeckDataList.Count; i++)
		{
			tmpRequestDeckImgList.Add( userDeckDataList[i]);
		}
		// 御星様はある場合のみ追加
		if(currentHelper != null)
		{
			tmpRequestDeckImgList.Add( currentHelper);
		}

		networkMode = QUEST_CONNECT.TEX_BIG;
		NetworkRequestManager.GetInstance().requestUserDeckImageBig( tmpRequestDeckImgList, imageBigDelegate);
	}

	/// <summary>
	/// On success networkMode becomes TEX_SMALL before the request, so a failure of that request is
	/// retried as the small image request.
	/// </summary>
	private void imageBigDelegate( int result)
	{
		Debug.Log("imageBigDelegate: " + result);
		if (result < Definitions.SERVER_RESPONSE_STATUS_OK)
		{
			Debug.LogError("Fatal error:");
			OpenNetworkErrorDialog(DialogManager.NETWORK_ERROR_TYPE_NO_RETRY, result);
			return;
		}

		networkMode = QUEST_CONNECT.TEX_SMALL;
		NetworkRequestManager.GetInstance().requestUserDeckImageSmall( tmpRequestDeckImgList, imageSmallDelegate);
	}

	/// <summary>
	/// The last step of quest entry. It drops the shared list and starts the scene change.
	/// </summary>
	private void imageSmallDelegate( int result)
	{
		Debug.Log("imageSmallDelegate: " + result);
		if (result < Definitions.SERVER_RESPONSE_STATUS_OK)
		{
			Debug.LogError("Fatal error:");
			OpenNetworkErrorDialog(DialogManager.NETWORK_ERROR_TYPE_NO_RETRY, result);
			return;
		}

		tmpRequestDeckImgList = null;
		m_state = State.CHANGE_SCENE;
	}

	// crash reboot quest
	private void OnCheckRegisterRebootQuestComplete( int _status, int _userId, AdvancedUserData _advancedUserData)
	{
		// Failure offers retry of the registration check. Cancel clears the resume flag and goes
		// to FATAL.
		if ( _status < Definitions.SERVER_RESPONSE_STATUS_OK)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
				DialogManager.NETWORK_ERROR_TYPE_RETRY,
				_status,
				(result_dialog)=> {
					if ( result_dialog == DialogManager.RETRY_STATUS_CANCEL)
					{
						SetResumeGame( false);
						ChangeScene(SceneState.FATAL);
					}
					else
					{
						NetworkRequestManager.GetInstance().checkRegister( OnCheckRegisterRebootQuestComplete);
					}
				});
			return;
		}

		// Next the decks, dungeon textures and big and small deck images load in nested callbacks
		// whose result codes are not checked. The last one restores the quest mode and resumes
		// QUEST directly, leaving the state at IDLE.
		PlayersStatus.Instance.SetAdvancedUserInfo( _advancedUserData);
		// User status is refreshed without a callback, so the restore does not wait for it.
		PlayersStatus.Instance.NetworkRequest_UserStatusData(null);

		// GET userdeckdata
		RequestMultiDeckData( ()=>{
			// GET dungeon
			NetworkRequestManager.GetInstance().requestDungeonTextureList( 
				currentQuestData,
				(_result_d)=>{
					// GET deck big
					ArrayList requestList = new ArrayList();
					// The request list is the deck plus the optional helper, the same as in
					// RequestDeckImg.
					for(int i = 0; i < userDeckDataList.Count; i++){
						requestList.Add(userDeckDataList[i]);
					}
					if( currentHelper != null)
					{
						requestList.Add(currentHelper);
					}
					NetworkRequestManager.GetInstance().requestUserDeckImageBig(
						requestList,
						(_result_b)=> {
							// GET deck small
							NetworkRequestManager.GetInstance().requestUserDeckImageSmall(
								requestList,
								(_result_s)=>{
									// 復帰実行
									quest_mode = (QUEST_MODE)PlayersStatus.Instance.GetQuestMode();
									// nextScene is set before ResumeScene, so any later teardown
									// starts from the right scene.
									nextScene = SceneState.QUEST;
									ResumeScene( nextScene);
									m_state = State.IDLE;
									return;
								});
							return;
						});
					return;
				});
			return;
		});
	}

	private void RequestMultiDeckData(System.Action callback)
	{
		// Fetches decks only when none are held. Either way it continues to the small deck images
		// and then runs the stored callback.
		requestMultiDeckCallback = callback;

		// Get UserMultiDeckData
		UserDeckData[][] user_deck_datas = EL_Singleton<GameManager>.GetInstance().GetUserMultiDeckData();
		if( user_deck_datas == null || user_deck_datas.Length <= 0)
		{
			NetworkRequestManager.GetInstance().requestUserMultiDeckData(
				AbstractNetworkAction.userId,
				OnUserMultiDeckDataComplete);
		}
		else
		{
			RequestUserMultiDeckImageData();
		}
	}

	private void OnUserMultiDeckDataComplete(int result, int mainDeckNo, UserDeckData[][] decks)
	{
		// A negative main deck number or an empty deck array counts as a failure, just like a bad
		// result code.
		if ( result < Definitions.SERVER_RESPONSE_STATUS_OK ||
		     mainDeckNo < 0 ||
		     decks == null || decks.Length <= 0)
		{
			Debug.LogError("Fatal error:" + result + " mainDeckNo:" + mainDeckNo + " decks:" + (decks==null));
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
				DialogManager.NETWORK_ERROR_TYPE_RETRY,
				result,
				(result_dialog)=> {
					if ( result_dialog == DialogManager.RETRY_STATUS_CANCEL)
					{
						SetResumeGame( false);
						ChangeScene(SceneState.FATAL);
					}
					else
					{
						NetworkRequestManager.GetInstance().requestUserMultiDeckData(
							AbstractNetworkAction.userId,
							OnUserMultiDeckDataComplete);
					}
				});
			return;
		}
		// Stores the decks, the main deck number and the deck count that GetMaxDeckNum reports.
		EL_Singleton<GameManager>.GetInstance().SetUserMultiDeckData(decks);
		EL_Singleton<GameManager>.GetInstance().SetMainDeckNo(mainDeckNo);
		EL_Singleton<GameManager>.GetInstance().SetMaxDeckNum(decks.Length);

		RequestUserMultiDeckImageData();
	}

	/// <summary>
	/// Collects the small image path of every card in every deck.
	/// </summary>
	private void RequestUserMultiDeckImageData()
	{
		// テクスチャを取得する
		var decks = EL_Singleton<GameManager>.GetInstance().GetUserMultiDeckData();
		var imagePathList = new List<string>();
		foreach( var deck in decks)
		{
			foreach( var card in deck)
			{
				var smallPath = Cards.GetImagePath(card.smallImg);
				// Duplicate paths are requested once, so the same card in two decks adds a single
				// path.
				if( !imagePathList.Contains( smallPath))
				{
					imagePathList.Add(smallPath);
				}
			}
		}
		NetworkRequestManager.GetInstance().requestImagesByPath( imagePathList.ToArray(), OnUserDeckTextureComplete);
	}

	/// <summary>
	/// Assigns each texture to every card whose smallImg appears within the texture's name, so one
	/// texture can serve all cards that share that image. Afterwards the stored callback runs.
	/// </summary>
	private void OnUserDeckTextureComplete(int result, Texture2D[] textureArray)
	{
		if ( result < Definitions.SERVER_RESPONSE_STATUS_OK || textureArray == null || textureArray.Length <= 0)
		{
			Debug.LogError("OnUserDeckTextureComplete:" + result);
			// A null array becomes an empty one, so the loop below assigns nothing and the
			// callback still runs.
			if( textureArray == null)
			{
				textureArray = new Texture2D[0];
			}
		}

		var dataToSet = EL_Singleton<GameManager>.GetInstance().GetUserMultiDeckData();
		foreach ( var texture in textureArray)
		{
			for( var i = 0; i < dataToSet.Length; i++)
			{
				foreach( var card in dataToSet[i])
				{
					// The match is a substring check on the texture name, so every card whose
					// smallImg appears in that name gets the texture.
					if( texture.name.Contains(card.smallImg))
					{
						card.smallTexture = texture;
					}
				}
			}
		}

		EL_Singleton<GameManager>.GetInstance().SetUserMultiDeckData(dataToSet);

		if( requestMultiDeckCallback != null)
		{
			requestMultiDeckCallback();
		}
	}

	// crash reboot battle
	private void OnCheckRegisterComplete_RebootBattle( int _status, int _userId, AdvancedUserData _advancedUserData)
	{
		// Failure offers retry; cancel clears the resume flag and goes to FATAL.
		if ( _status < Definitions.SERVER_RESPONSE_STATUS_OK)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
				DialogManager.NETWORK_ERROR_TYPE_RETRY,
				_status,
				(result_dialog)=> {
					if ( result_dialog == DialogManager.RETRY_STATUS_CANCEL)
					{
						SetResumeGame( false);
						ChangeScene(SceneState.FATAL);
					}
					else
					{
						NetworkRequestManager.GetInstance().checkRegister( OnCheckRegisterComplete_RebootBattle);
					}
				});
			return;
		}
		
		PlayersStatus.Instance.SetAdvancedUserInfo( _advancedUserData);
		PlayersStatus.Instance.NetworkRequest_UserStatusData(null);

		// GET userdeckdata
		RequestMultiDeckData( ()=>{
			// GET dungeon
			NetworkRequestManager.GetInstance().requestDungeonTextureList( 
				currentQuestData,
				(_result_d)=>{
				// GET deck big
				ArrayList requestList = new ArrayList();
				for(int i = 0; i < userDeckDataList.Count; i++){
					requestList.Add(userDeckDataList[i]);
				}
				if( currentHelper != null)
				{
					requestList.Add(currentHelper);
				}

				NetworkRequestManager.GetInstance().requestUserDeckImageBig(
					requestList,
					(_result_b)=> {
					// GET deck small
					NetworkRequestManager.GetInstance().requestUserDeckImageSmall(
						requestList,
						(_result_s)=>{
						// 復帰実行
						try
						{
							// QUEST 付近の情報は派生モードごとに一旦流しているデータなので再設定しないと辻褄が合わない
							quest_mode = (QUEST_MODE)PlayersStatus.Instance.GetQuestMode();
							// For saved quest states 3 and 5, the step's enemies are reloaded at
							// battle size before resuming. Other states resume directly.
							int loadState = PlayersStatus.Instance.GetQuestState();
							if ( loadState == 3 ||
							    loadState == 5)
							{
								int loadCurrentStep = PlayersStatus.Instance.GetCurrentStep();
								// 通常クエストの場合は
								if ( ! IsTournament() && ! IsDefender())
								{
									// クエスト開始から記録するので - 1
									loadCurrentStep -= 1;
								}
								
								// State 5 always uses the last step. State 3 uses the saved step
								// minus one in normal quests, so a normal quest saved at step 4
								// loads questStepList[3].
								if (loadState == 5)
								{
									// ボス戦のときは最後の敵を出すので 
									loadCurrentStep = currentQuestStepData.questStepList.Count - 1;
								}
								// An index out of range here throws, and the catch below turns
								// that into a FATAL change.
								QuestStep step = (QuestStep)currentQuestStepData.questStepList[loadCurrentStep];
								
								// 戦闘復帰データがあるのなら
								// 復帰時の問題データに戦闘代入データは使用しないので、復帰時はバトルを開始する以外では使わない
								// クエスト開始時点で問題データを再取得しているので、余計設定画面にいるときのプレイヤーステータスの情報上書きが走る
								SetCurrentEnemyDataList(step.battleEnemyData.enemyDataList);
								
								// 画像サイズSMALLで取得しているので、バトルマネージャー側の敵リストを最低サイズで取り直して上書きする。
								// 雑魚戦,ボス戦のみでさらに、復帰する方は演出を見ないので最終画像だけで良い（帰社してからは演出を見ないので必須）
								BattleDataManager.Instance.setBattleEnemyData( step.battleEnemyData.enemyDataList, DelegateSetBattleEnemyData,
								                                              (_result_e)=> {
									nextScene = SceneState.BATTLE;
									ResumeScene( nextScene);
									m_state = State.IDLE;
									return;
								});
							}
							else
							{
								nextScene = SceneState.BATTLE;
								ResumeScene( nextScene);
								m_state = State.IDLE;
							}
						}
						catch(Exception e)
						{
							// Any exception during the restore ends the resume and sends the
							// player to FATAL.
							Debug.LogError( e);
							
							SetResumeGame( false);
							ChangeScene(SceneState.FATAL);
						}
						return;
					});
					return;
				});
				return;
			});
			return;
		});
	}

	// crash PvN
	private void OnCheckRegisterRebootPvNComplete(int _status, int _userId, AdvancedUserData _advancedUserData)
	{
		// Same registration failure handling as the other restores.
		if ( _status < Definitions.SERVER_RESPONSE_STATUS_OK)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
				DialogManager.NETWORK_ERROR_TYPE_RETRY,
				_status,
				(result_dialog)=> {
					if ( result_dialog == DialogManager.RETRY_STATUS_CANCEL)
					{
						SetResumeGame( false);
						ChangeScene(SceneState.FATAL);
					}
					else
					{
						NetworkRequestManager.GetInstance().checkRegister( OnCheckRegisterRebootPvNComplete);
					}
				});
			return;
		}
		
		PlayersStatus.Instance.SetAdvancedUserInfo( _advancedUserData);
		PlayersStatus.Instance.NetworkRequest_UserStatusData(null);

		// GET userdeckdata
		RequestMultiDeckData( ()=>{
			// Get GuildData
			int areaId = PlayersStatus.Instance.currentAreaId;
			// After the decks load, guild info is fetched with the PVN restore handler, which then
			// loads match user images and picks the next restore target.
			NetworkRequestManager.GetInstance().requestGuildInfo( areaId, OnLoadCompleteGuildInfoRebootPvn);
		});
	}

	// crash GateDefenders
	private void OnCompleteCheckRegisterRebootGateDefenders(int _status, int _userId, AdvancedUserData _advancedUserData)
	{
		if ( _status < Definitions.SERVER_RESPONSE_STATUS_OK)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
				DialogManager.NETWORK_ERROR_TYPE_RETRY,
				_status,
				(result_dialog)=> {
					if ( result_dialog == DialogManager.RETRY_STATUS_CANCEL)
					{
						SetResumeGame( false);
						ChangeScene(SceneState.FATAL);
					}
					else
					{
						NetworkRequestManager.GetInstance().checkRegister( OnCheckRegisterRebootPvNComplete);
					}
				});
			return;
		}
		
		// On success this only stores the advanced user info and refreshes user status without a
		// callback.
		PlayersStatus.Instance.SetAdvancedUserInfo( _advancedUserData);
		PlayersStatus.Instance.NetworkRequest_UserStatusData(null);
	}

	/// <summary>
	/// Compares each card of the current deck with the quest-start snapshot, whose attack and
	/// health are stored encrypted and are decrypted here. A different attack or health, or a
	/// current special-skill turn above the snapshot's timing, sets the matching flag, stores that
	/// kind's full per-card log and writes a debug line.
	/// </summary>
	public bool CheckDeckParamMightCheatUser()
	{
		bool isMightCheatUser = false;
		if (userDeckQuestStart != null)
		{
			for (int i = 0; i < userDeckQuestStart.Count; i++)
			{
				UserDeckData questStartUserDeckData = (UserDeckData)userDeckQuestStart[i];
				// Cards are paired by position, so userDeckDataList needs at least as many cards
				// as the snapshot.
				UserDeckData currentUserDeckData = (UserDeckData)userDeckDataList[i];
				if (currentUserDeckData.attack != PlayersStatus.GetDecryptionInt(questStartUserDeckData.attack))
				{
					cheatPattern |= GameManager.CheatPattern.AttackFalsification;
					attackMismatchLog = GetAttackListString();
					Debug.Log(string.Format("Attack Power Mismatch !!! card{0}: {1} != {2}", i, currentUserDeckData.attack, PlayersStatus.GetDecryptionInt(questStartUserDeckData.attack)));
					isMightCheatUser = true;
				}
				if (currentUserDeckData.health != PlayersStatus.GetDecryptionInt(questStartUserDeckData.health))
				{
					cheatPattern |= GameManager.CheatPattern.MaxHPFalsification;
					maxHPMismatchLog = GetMaxHPListString();
					Debug.Log(string.Format("Max HP Mismatch !!! card{0}: {1} != {2}", i, currentUserDeckData.health, PlayersStatus.GetDecryptionInt(questStartUserDeckData.health)));
					isMightCheatUser = true;
				}
				// A card without special skill data counts as timing 0, so any positive current
				// turn is flagged.
				int questStartSpSkillTiming = (questStartUserDeckData.spSkillData != null) ? questStartUserDeckData.spSkillData.timing : 0;
				if (currentUserDeckData.currentSPTurn > questStartSpSkillTiming)
				{
					cheatPattern |= GameManager.CheatPattern.SpecialSkillTurnFalsification;
					spesialSkillTurnMismatchLog = GetSpecialSkillTurnListString();
					Debug.Log(string.Format("Special Skill Turn Mismatch !!! card{0}: {1} != {2}", i, currentUserDeckData.currentSPTurn, questStartSpSkillTiming));
					isMightCheatUser = true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// The deck check runs every time the application regains focus.
	/// </summary>
	void OnApplicationFocus(bool is_focused)
	{
		if (is_focused)
		{
			CheckDeckParamMightCheatUser();
		}
	}

	/// <summary>
	/// Builds one current:start pair per card, each followed by |. Two cards give, for example,
	/// "1200:1200|980:1000|", and an empty string is returned when there is no snapshot.
	/// </summary>
	public string GetAttackListString()
	{
		string ret = string.Empty;
		if (userDeckQuestStart == null)
		{
			return ret;
		}
		for (int i = 0; i < userDeckQuestStart.Count; i++)
		{
			UserDeckData questStartUserDeckData = (UserDeckData)userDeckQuestStart[i];
			UserDeckData currentUserDeckData = (UserDeckData)userDeckDataList[i];
			// The snapshot value is decrypted so that both numbers are written in plain form.
			ret += currentUserDeckData.attack.ToString() + ":" + PlayersStatus.GetDecryptionInt(questStartUserDeckData.attack).ToString() + "|";
		}
		return ret;
	}

	public string GetMaxHPListString()
	{
		string ret = string.Empty;
		if (userDeckQuestStart == null)
		{
			return ret;
		}
		for (int i = 0; i < userDeckQuestStart.Count; i++)
		{
			UserDeckData questStartUserDeckData = (UserDeckData)userDeckQuestStart[i];
			UserDeckData currentUserDeckData = (UserDeckData)userDeckDataList[i];
			ret += currentUserDeckData.health.ToString() + ":" + PlayersStatus.GetDecryptionInt(questStartUserDeckData.health).ToString() + "|";
		}
		return ret;
	}

	/// <summary>
	/// Both numbers here come from the current card: its current turn and its own skill timing, 0
	/// when it has no skill data.
	/// </summary>
	public string GetSpecialSkillTurnListString()
	{
		string ret = string.Empty;
		for (int i = 0; i < userDeckQuestStart.Count; i++)
		{
			UserDeckData currentUserDeckData = (UserDeckData)userDeckDataList[i];
			ret += currentUserDeckData.currentSPTurn.ToString() + ":" + ((currentUserDeckData.spSkillData != null) ? (int)currentUserDeckData.spSkillData.timing : 0).ToString() + "|";
		}
		return ret;
	}

	private void SetupQuestChangeBefore()
	{
	}
	
	/// <summary>
	/// Returns the deck array directly, with no bounds or null check.
	/// </summary>
	public UserDeckData[] GetUserDeck(int deckNo)
	{
		return userMultiDeckData[deckNo];
	}
	
	public HelperData[] GetHelpers()
	{
		return _helpers;
	}
	
	/// <summary>
	/// A negative expireTime means the helper never expires. Any other helper is kept only while
	/// its expireTime is later than the server time, so expireTime 1000 is kept at server time 999
	/// and dropped at 1000.
	/// </summary>
	public HelperData[] GetHelpersWithoutExpired()
	{
		List<HelperData> helpers = new List<HelperData>();

		// 御星様の持続時間s
		int serverTime = PlayersStatus.Instance.GetServerTimeWithUnixTime();
		
		foreach( HelperData helper in _helpers )
		{
			if( helper.expireTime < 0)
			{
				helpers.Add( helper);
			}
			else if( helper.expireTime > serverTime)
			{
				helpers.Add( helper);
			}
		}

		return helpers.ToArray();
	}

	/// <summary>
	/// Destroys the live leader textures of all helpers, then drops the list and resets the version
	/// to empty.
	/// </summary>
	public void DeleteHelpers()
	{
		if (_helpers != null)
		{
			foreach (HelperData data in _helpers)
			{
				if(data.leaderCard.smallTexture != null)
				{
					Utils.DestroyTexture(ref data.leaderCard.smallTexture);
				}
			}
		}
		_helpers = null;
		_helperVersion = string.Empty;
	}

	/// <summary>
	/// Auto play on battle screens. In genre selection it picks the genre with the highest deck
	/// attack power, the lowest index winning ties, or a random one of the four when all are 0.
	/// During a quiz it answers correctly.
	/// </summary>
	void FuncAutoNextStep()
	{
		// オート機能起動時にバトル画面だったら自動で次の処理までします
		if (this.attmode != ATTACK_MODE_AUTO)
		{
			// Every other mode returns at once, so auto play costs one SaveData read per frame.
			return;
		}
		
		int buff = 0;

		switch(EL_Singleton<GameManager>.GetInstance().GetCurrentScene())
		{
		case SceneState.QUEST:
			if( IsTournament() && EL_Singleton<QuestManager>.GetInstance().state == 10)
			{
			}
			break;

		case SceneState.BATTLE:
			switch(EL_Singleton<QuizManager>.GetInstance().state)
			{
			// Each of the four genres' attributes is turned into the deck's attack power for that
			// attribute.
			case QuizManager.State.GenreSelect:
				int[] gAttr = new int[4];
				for (buff = 0; buff < 4; buff++) {
					gAttr [buff] = EL_Singleton<QuizManager> .GetInstance ().GetGenreAttr (buff);
				}
				
				int[] gDamage = new int[4];
				for (buff = 0; buff < 4; buff++) {
					gDamage [buff] = EL_Singleton<DeckManager> .GetInstance ().GetAttackPower (gAttr [buff]);
				}
				
				Debug.Log(string.Format("Damage: {0}, {1}, {2}, {3}", gDamage[0], gDamage[1],gDamage[2],gDamage[3]));
				
				// Only a strictly larger value replaces the best so far, so with damages 50, 80,
				// 80, 10 index 1 is chosen.
				int gIndex = 0;
				int gMax = gDamage [0];
				for (buff = 1; buff < 4; buff++) {
					if (gMax < gDamage [buff]) {
						gIndex = buff;
						gMax = gDamage [gIndex];
					}
				}
				
				// With integer bounds UnityEngine.Random.Range excludes the upper bound, so this
				// picks 0 to 3.
				if(gMax == 0){
					//すべてのダメージが0だった場合
					gIndex = UnityEngine.Random.Range(0, 4);
				}
				
				Debug.Log("Auto Select Genre : " + gIndex);
				EL_Singleton< QuizManager>.GetInstance().DecideGenre(gIndex);
				break;
				
			// In the quiz state the answer is marked correct, once per frame for as long as that
			// state lasts.
			case QuizManager.State.Quiz:
				EL_Singleton<QuizManager>.GetInstance().Correct();
				break;
			}
			break;

		case SceneState.GUILD_MAIN:
			break;

		case SceneState.TITLE_MAIN:
			break;
		}
	}

	#region Defence
	private GameObject m_eventDefence;
	private List<CommonIconData> m_defenceIconList;
	/// <summary>
	/// Created once with the object and then replaced or updated by defence code; it is never null
	/// at first.
	/// </summary>
	public DefenceRoomInfoData m_defRoomInfo = new DefenceRoomInfoData();
	public List<DefenceEnemyData> m_defOldEnemyList;
	/// <summary>
	/// Stored for defence screens to read; the shown code does not change it.
	/// </summary>
	private float m_defenceAutoLoadInterval;
	private bool m_isLoadRoomInfo;
	private bool m_isChangeResult;

	public void SetDefenceIconList(List<CommonIconData> _list)
	{
		m_defenceIconList = _list;
	}

	public List<CommonIconData> GetDefenceIconList()
	{
		return m_defenceIconList;
	}

	public float DefenceAutoLoadInterval
	{
		get { return this.m_defenceAutoLoadInterval; }
		set { m_defenceAutoLoadInterval = value; }
	}

	public bool IsLoadRoomInfo
	{
		get { return m_isLoadRoomInfo; }
		set { m_isLoadRoomInfo = value; }
	}

	public bool IsChangeResult
	{
		get { return m_isChangeResult; }
		set { m_isChangeResult = value; }
	}
	#region Create&Destroy
	/// <summary>
	/// The defence root goes under this object, like the battle field, not under GuiManager, and
	/// DefenceManager.Init runs right after it is created.
	/// </summary>
	public void InvokeEventDefence()
	{
		//background_color
		RenderSettings.ambientLight = Color.white;
		
		m_eventDefence = (UnityEngine.GameObject)Instantiate(Resources.Load("Prefabs/Event/Defence/DefenceManager"));
		m_eventDefence.transform.parent = transform;
		m_eventDefence.transform.localPosition = Vector3.zero;
		m_eventDefence.transform.localScale = Vector3.one;
		// シングルトンが前のシーンの情報を引き継がないように初期化　InvokePvNManagerは他と違い直接メモリにはっつける
		m_eventDefence.GetComponent<DefenceManager>().Init();
	}
	
	/// <summary>
	/// Exit runs before the object is destroyed, so the manager can clean up while it still exists.
	/// </summary>
	public void DestroyDefence()
	{
		m_eventDefence.GetComponent<DefenceManager>().Exit();
		Destroy(m_eventDefence);
		m_eventDefence = null;
	}

	/// <summary>
	/// No request is sent, so entering EVENT_DEFENCE goes straight to CHANGE_SCENE.
	/// DelegateEventDefence's retry also comes here.
	/// </summary>
	private void NetworkLoadDefence()
	{
		m_state = State.CHANGE_SCENE;
	}
	
	//ディフェンス開始
	private void DelegateEventDefence(int result, DefenceRoomInfoData _roomInfo)
	{
		// Failure offers retry through NetworkLoadDefence; cancel goes to FATAL, and success
		// starts the scene change.
		if ( result < Definitions.SERVER_RESPONSE_STATUS_OK)
		{
			Debug.Log("Defence Info Request Failed.");
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
				DialogManager.NETWORK_ERROR_TYPE_RETRY,
				result,
				(result_dialog)=> {
					if ( result_dialog == DialogManager.RETRY_STATUS_CANCEL)
					{
						ChangeScene(SceneState.FATAL);
					}
					else
					{
						NetworkLoadDefence();
					}
				});
			return;
		}
		else
		{
			m_state = State.CHANGE_SCENE;
		}
	}

	#endregion
	#endregion
}
