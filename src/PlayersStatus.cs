/*
 * Holds the signed-in player's state as a Unity singleton component and writes in-progress quest,
 * battle and PVN state to Game.SaveData so a run can resume after the app is paused, quit or
 * restarted. Server status arrives through NetworkRequest_UserStatusData or SetUserStatusData, and
 * Update then recomputes the displayed stamina every frame from the server time, the refresh time
 * and the TimeStamp coroutine's second counter. Saving runs from OnApplicationPause and
 * OnApplicationQuit into SaveAllPlayerStatus, which picks a HAS_SAVEDATA mode and calls
 * SaveQuestData and, for battles, SaveBattleData. At boot, CheckSaveData reads that mode, and
 * LoadQuestData, LoadBattleData and LoadBattleBuffData rebuild GameManager and manager state from
 * the same keys. Game objects are flattened into JSON under indexed keys such as ID0 or HP0, and
 * each writer must keep the key names its paired reader expects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using Ionic.Zlib;

public class PlayersStatus : EL_Singleton<PlayersStatus> 
{
	/// <summary>
	/// The values 1 to 3 match the HAS_SAVEDATA numbers that SaveAllPlayerStatus writes and
	/// CheckSaveData tests, although both of those methods use literals rather than these
	/// constants.
	/// </summary>
	public const int TYPE_NONE = 0;
	public const int TYPE_QUEST = 1;
	public const int TYPE_BATTLE = 2;
	public const int TYPE_PVN_RANKING = 3;
	/// <summary>
	/// Save-data key names. In this class, apart from FIRST, the methods pass the key strings as
	/// literals, so editing a constant here does not change what is stored. QUIZ_LOG holds
	/// "QUEST_LOG" and BATTLE_QUIZ_NUM holds "QUIZ_NUM", which are the literals the save and load
	/// code actually use.
	/// </summary>
	private const string HAS_SAVEDATA = "HAS_SAVEDATA";
	private const string QUIZ_DATA = "QUIZ_DATA";
	public const string GOOD_GENRE_QUIZ_DATA = "GOOD_GENRE_QUIZ_DATA";
	private const string DECK_DATA = "DECK_DATA";
	private const string MULTI_DECK_DATA = "MULTI_DECK_DATA";
	private const string MAIN_DECK_NO_DATA = "MAIN_DECK_NO_DATA";
	private const string MAX_DECK_NUM_DATA = "MAX_DECK_NUM_DATA";
	private const string DECK_START = "DECK_START";
	private const string QUEST_DATA = "QUEST_DATA";
	private const string QUESTSTEP_DATA = "QUESTSTEP_DATA";
	private const string QUEST_PROG = "QUEST_PROG";
	private const string QUEST_STATE = "QUEST_STATE";
	private const string QUEST_STEP = "QUEST_STEP";
	private const string QUEST_START_VER = "QUEST_START_VER";
	private const string QUEST_MODE = "QUEST_MODE";
	private const string QUEST_COMBO = "QUEST_COMBO";
	private const string QUEST_TOTALCORRECTNUM = "QUEST_TOTALCORRECTNUM";
	private const string QUEST_BATTLENUM = "QUEST_BATTLENUM";
	private const string DROP_DATA = "DROP_DATA";
	private const string TREASURE_DATA = "TREASURE_DATA";
	private const string PVN_DATA = "PVN_DATA";
	private const string QUIZ_LOG = "QUEST_LOG";
	private const string USER_ID = "USER_ID";
	private const string HELPER_USER_CARD = "HELPER_USER_CARD";
	private const string HELPER_USER_STATUS = "HELPER_USER_STATUS";
	public const string SINGLE_COLOR_STACK = "SINGLE_COLOR_STACK";
	private const string NEXT_AREA = "NEXT_AREA";
	private const string CURRENT_AREA = "CURRENT_AREA";
	private const string BATTLE_QUIZ_NUM = "QUIZ_NUM";
	private const string APP_VERSION_NAME = "APP_VERSION_NAME";
	private const string EXP = "EXP";
	private const string LAST_EXP = "LAST_EXP";
	private const string LAST_MAX_EXP = "LAST_MAX_EXP";
	private const string LAST_NOW_LEVEL_START_EXP = "LAST_NOW_LEVEL_START_EXP";
	private const string QUESTSTEPACTION_STEPID = "QUESTSTEPACTION_STEPID";
	private const string FIRST = "KEY_FIRST";
	private const string CURRENT_WORLD_ID = "CURRENT_WORLD_ID";
	private const string CURRENT_AREA_ID = "CURRENT_AREA_ID";
	private const string COMING_SOON_VIEWED = "COMING_SOON_VIEWED";
	private const string BATTLE_LOG = "BATTLE_LOG";
	private const int HELPER_INDEX = 5;
	/// <summary>
	/// Set from AbstractNetworkAction.userId on each accepted status update, not from the status
	/// payload itself.
	/// </summary>
	public int UserId;
	public int UserStatus;
	public int continueValue;
	private string googleAccount = string.Empty;
	private bool isPasswordSet;
	private string quizAccount = string.Empty;
	private int secretQuestionType;
	private string secretQuestionAnswer = string.Empty;
	public string UserName;
	/// <summary>
	/// Stamina is the server's value as of refreshTime. StaminaView is the display value that
	/// life_view_update derives by adding the recoveries since then, capped at MaxStamina.
	/// </summary>
	public int Stamina;
	public int StaminaView;
	public int MaxStamina;
	public int FriendPoint;
	public int Crystal;
	public int Level;
	public int gachaTen;
	public int dayReAction;
	public int GuildRank;
	public int GuildRankPoint;
	public int Money;
	public int Exp;
	public int MaxExp;
	public int NowLevelStartExp;
	/// <summary>
	/// Snapshot taken by SetupLastExpData. SaveQuestData persists it and LoadQuestData restores it,
	/// so the pre-quest experience survives a resume.
	/// </summary>
	public int Last_Exp;
	public int Last_MaxExp;
	public int Last_NowLevelStartExp;
	public int currentWorldId;
	public int currentAreaId;
	public int currentStageId;
	public int currentGateEnemyId;
	public string Comment;
	public string InviteCode;
	public int EnableInviteReward;
	public int MessageTotalNum;
	public int PresentNum;
	private bool m_FriendMask;
	private bool _ifSendbtl;
	public int UserCostNow;
	public int UserCostMax;
	public int UserNowCard;
	public int UserMaxCard;
	public string UserRankName;
	public int UserCardLimitNum;
	/// <summary>
	/// The server clock at the last accepted status update. GetServerTime advances it by t_time,
	/// the seconds counted locally since then.
	/// </summary>
	public DateTime ServerTime;
	public int isAgeLimitOver;
	public int maxLocalNotificationId;
	/// <summary>
	/// Replaced on each status update and turned into Android alarms by setUserLocalNotifications.
	/// </summary>
	private List<UserStatusData.UserLocalNotification> userLocalNotifications;
	public bool IsSimpleCardTutorial;
	private DateTime dtNow;
	/// <summary>
	/// The server moment at which Stamina was computed. SetUserStatusData restarts the TimeStamp
	/// coroutine whenever this value changes.
	/// </summary>
	public DateTime refreshTime;
	public DateTime FullHealingTime;
	/// <summary>
	/// "mm:ss" text set by life_view_update, counting down to the next single stamina recovery. It
	/// is empty when stamina is full.
	/// </summary>
	public string FullHealingTimeStr;
	public int QuestMoney;
	public int[] QuestCard;
	public Consts.TUTORIAL_ID TutorialId;
	public int TutorialIdSub;
	/// <summary>
	/// Pending tutorial values held by SetTutorialProgress. OnFinishedTutorialStepComplete copies
	/// them into TutorialId and TutorialIdSub only after a non-negative result.
	/// </summary>
	private Consts.TUTORIAL_ID TutorialId_Temp;
	private int TutorialIdSub_Temp;
	public int pvnBattleCnt;
	public int pvnMyTotalTurn;
	public float pvnMyTotalTime;
	/// <summary>
	/// Both logs hold one entry per answer, joined by ',' within a battle and by '|' between
	/// battles, for example "1.20,3.40|2.05". AddUserPvnLog and SetPvnBattleCnt keep the two
	/// strings in step.
	/// </summary>
	public string pvnSendLogCollect;
	public string pvnSendLogTime;
	public int pvnPlayerNum;
	/// <summary>
	/// Per-player totals indexed by player slot. InitPvnData sizes them to pvnPlayerNum, so
	/// AddPvnData and SaveQuestData need an index below that count.
	/// </summary>
	public int[] pvnTotalTurn;
	public float[] pvnTotalTime;
	/// <summary>
	/// Seconds per recovered stamina point, taken from actionRecoverySec. While it is 0 or less,
	/// life_view_update skips its computation, which also avoids a division by zero.
	/// </summary>
	public int TIME_CYCLE;
	public int dropCardNum;
	public int dropMoneyNum;
	/// <summary>
	/// Filled by JsonToDropData when a quest is loaded. Its length equals dropCardNum.
	/// </summary>
	public List<int> dropCardList;
	/// <summary>
	/// Defaults to -1 after Initialize and when the SAVERS_INDEX key is absent.
	/// </summary>
	public int saversIndex;
	public int isSaverFollow;
	public int isSaverFollower;
	public bool isPossibleCheatUser;
	/// <summary>
	/// Set only by an accepted SetUserStatusData call, so life_view_update computes nothing before
	/// the first real status arrives.
	/// </summary>
	private bool IsSetUserStatusData;
	private bool m_UserParentStatus;
	public int UserStopperStatus;
	private bool m_HasParentPass;
	public bool isTournamentEvent;
	public bool isDefenceEvent;
	public int m_ComingSoonViewed;
	public PlayersStatus.RegisterUserParam register_user_param;
	public int shopStatus;
	public int newUI;
	public int isAwake;
	public int VipPoints;
	public int VipLevel;
	public DateTime VipLevelAcquiredAt;
	public int VipDeckExtraCards;
	public int VipPointsRequiredForNextLevel;
	public bool CanGetVipCrystalToday;
	public bool HasMOON;
	public bool HasGOLD;
	public bool HasDIAMOND;
	public bool IsMoneyTreeOpen;
	public bool IsVIPDailyBonusOpen;
	public bool DidGetVIPDailyBonus;
	public string VipLevelDescription;
	public int GachaBoxPoint;
	public bool isShowWeibo = false;
	/// <summary>
	/// Only one pending callback is held, so a second NetworkRequest_UserStatusData before the
	/// first response replaces the first caller's handler.
	/// </summary>
	private PlayersStatus.OnUserStatusDataCompleteDelegate onUserStatusDataCompleteDelegate;
	/// <summary>
	/// Seconds counted by TimeStamp since the last accepted status update. SetUserStatusData resets
	/// it to 0, and both the stamina view and GetServerTime add it to server times.
	/// </summary>
	private int t_time;
	private PlayersStatus.OnTutorialProgressCompleteDelegate onTutorialProgressCompleteDelegate;
	/// <summary>
	/// List of QuizLogData. QuizLogToJson saves it and JsonToQuizLog replaces it on load.
	/// </summary>
	public ArrayList quizLog = new ArrayList();
	/// <summary>
	/// Wall-clock time when the app was last paused. ApplicationPauseFalseAction turns it into the
	/// delta passed to QuizManager on resume.
	/// </summary>
	private DateTime pauseTimer = DateTime.Now;
	/// <summary>
	/// true means audio is currently treated as paused. It starts true, so the first frame where
	/// the native resume value is 0 unmutes the listener.
	/// </summary>
	private bool soundResumeFlag = true;
	public bool FriendMask
	{
		get
		{
			return false;
		}
	}
	public bool ifSendBTL
	{
		get
		{
			return this._ifSendbtl;
		}
	}
	public bool UserParentStatus
	{
		get
		{
			return this.m_UserParentStatus;
		}
		set
		{
			this.m_UserParentStatus = value;
		}
	}
	public bool HasParentPass
	{
		get
		{
			return this.m_HasParentPass;
		}
	}

	public void SetIsShowWeibo(bool isShow)
	{
		this.isShowWeibo = isShow;
	}
	/// <summary>
	/// Response handler for requestUserStatus. Data is applied only when result is positive, but
	/// the stored callback always receives the result, including failure codes.
	/// </summary>
	private void DelegateUserData(int result, UserStatusData userStatusData)
	{
		if (result > 0)
		{
			this.SetUserStatusData(userStatusData, true);
		}
		if (this.onUserStatusDataCompleteDelegate != null)
		{
			this.onUserStatusDataCompleteDelegate(result);
		}
	}
	/// <summary>
	/// Stores the handler first, because the response may arrive through DelegateUserData at any
	/// later frame and read that field.
	/// </summary>
	public void NetworkRequest_UserStatusData(PlayersStatus.OnUserStatusDataCompleteDelegate handle = null)
	{
		this.onUserStatusDataCompleteDelegate = handle;
		NetworkRequestManager.GetInstance().requestUserStatus(AbstractNetworkAction.userId, new NetworkRequestManager.UserStatusDelegate(this.DelegateUserData));
	}

	/// <summary>
	/// Requests a status refresh without a completion callback.
	/// </summary>
	public void RefreshUserFromNative(string dummy)
	{
		NetworkRequest_UserStatusData(null);
	}

	/// <summary>
	/// Singleton setup hook. It zeroes the displayed player figures before any server data exists
	/// and then reads the persisted world and area through LoadCommonData.
	/// </summary>
	protected override void Initialize()
	{
		Debug.Log("P status Initialize");
		this.UserName = string.Empty;
		this.Stamina = 0;
		this.MaxStamina = 0;
		this.Crystal = 0;
		this.Level = 0;
		this.GuildRank = 0;
		this.Money = 0;
		this.Exp = 0;
		this.MaxExp = 0;
		this.GachaBoxPoint = 0;
		// register_user_param is a struct field, so these assignments change the stored copy in
		// place.
		register_user_param.name = string.Empty;
		register_user_param.invite = string.Empty;
		saversIndex = -1;
		shopStatus = 0;
		newUI = 0;
		isAwake = 0;
		LoadCommonData();
	}
	public void Init()
	{
	}
	private void Start()
	{
	}
	private void Update()
	{
		// Runs every frame: the stamina countdown is recomputed and the native audio state is
		// polled, so both keep working without any event.
		this.life_view_update();
		this.CheckAudioState();
	}
	/// <summary>
	/// Copies one server status snapshot into the public fields, restarts the local clock and
	/// refreshes the menus. A null snapshot or one with an empty name is ignored entirely, so
	/// nothing is updated and IsSetUserStatusData is not set.
	/// </summary>
	public void SetUserStatusData(UserStatusData userStatusData, bool isRefreshMenu = true)
	{
		Debug.Log("SetUserStatusData");
		if (userStatusData == null)
		{
			return;
		}
		if (userStatusData.name == null || userStatusData.name.Length <= 0)
		{
			return;
		}
		this.UserId = AbstractNetworkAction.userId;
		this.UserStatus = userStatusData.status;
		this.continueValue = userStatusData.continueValue;
		this.Level = userStatusData.level;
		this.FriendPoint = userStatusData.friendPoint;
		this.gachaTen = userStatusData.gachaTen;
		this.dayReAction = userStatusData.dayReAction;
		this.Crystal = userStatusData.crystal;
		this.Level = userStatusData.level;
		this.Comment = userStatusData.appealComment;
		this.InviteCode = userStatusData.inviteCode;
		this.EnableInviteReward = userStatusData.enableInviteReward;
		this.GuildRank = userStatusData.pvnRank;
		this.GuildRankPoint = userStatusData.battlePoint;
		this.Money = userStatusData.money;
		this.Exp = userStatusData.experience;
		this.Level = userStatusData.level;
		this.Stamina = userStatusData.action;
		this.MaxStamina = userStatusData.actionMax;
		this.Exp = userStatusData.experience;
		this.MaxExp = userStatusData.nextExp;
		this.NowLevelStartExp = userStatusData.nowLvStartExp;
		this.UserName = userStatusData.name;
		this.MessageTotalNum = userStatusData.messageTotalNum;
		this.PresentNum = userStatusData.presentNum;
		this.m_FriendMask = userStatusData.under13;
		this._ifSendbtl = userStatusData.battlelog;
		// Battle-log sending is forced off below level 10, whatever the server flag says.
		if (this.Level < 10)
		{
			this._ifSendbtl = false;
		}
		// TutorialIdSub is cleared only when the tutorial step changes, so a repeated status for
		// the same step keeps the local sub-step.
		Consts.TUTORIAL_ID tutorialId = this.TutorialId;
		this.TutorialId = (Consts.TUTORIAL_ID)userStatusData.tutorialStep;
		if (tutorialId != this.TutorialId)
		{
			this.TutorialIdSub = 0;
		}
		this.UserCostNow = userStatusData.costNow;
		this.UserCostMax = userStatusData.costMax;
		this.UserNowCard = userStatusData.nowCard;
		this.UserMaxCard = userStatusData.maxCard;
		this.UserCardLimitNum = userStatusData.cardLimitNum;
		this.m_UserParentStatus = (userStatusData.isParentPassSet != 0);
		this.UserStopperStatus = userStatusData.isStopperSet;
		this.m_HasParentPass = (userStatusData.hasParentPass != 0);
		this.UserRankName = userStatusData.pvnRankName;
		this.isAgeLimitOver = userStatusData.above18;
		this.TIME_CYCLE = userStatusData.actionRecoverySec;
		// StopCoroutine by name only stops coroutines started by name, which is why both calls use
		// the string form. When refreshTime is unchanged, the running coroutine is kept and only
		// t_time is reset below.
		if (userStatusData.refreshedActionAt != this.refreshTime)
		{
			base.StopCoroutine("TimeStamp");
			base.StartCoroutine("TimeStamp");
		}
		this.refreshTime = userStatusData.refreshedActionAt;
		this.ServerTime = userStatusData.nowTimeAt;
		// Restarting the counter here keeps ServerTime plus t_time equal to the current server
		// time, because ServerTime was just replaced.
		this.t_time = 0;
		this.isTournamentEvent = userStatusData.pef;
		this.isDefenceEvent = userStatusData.isDef;
		this.shopStatus = userStatusData.shopStatus;
		this.newUI = userStatusData.newUI;
		this.isAwake = userStatusData.isAwake;
		this.IsSetUserStatusData = true;
		// The menus are refreshed before the notification, VIP and gacha-box fields below are
		// copied. Any value the menu refresh needs must therefore be assigned above this call.
		if (isRefreshMenu)
		{
			this.RefreshMenu();
		}
		this.maxLocalNotificationId = userStatusData.maxLocalNotificationId;
		this.userLocalNotifications = userStatusData.userLocalNotifications;
		setUserLocalNotifications();
		// The VIP fields are only overwritten when the payload carries a description. Otherwise
		// they keep their previous values.
		if (!string.IsNullOrEmpty(userStatusData.vipLevelDescription))
		{
			this.VipPoints = userStatusData.vipPoints;
			this.VipLevel = userStatusData.vipLevel;
			this.VipLevelAcquiredAt = userStatusData.vipLevelAcquiredAt;
			this.VipDeckExtraCards = userStatusData.vipExtraDeckCards;
			this.VipPointsRequiredForNextLevel = userStatusData.vipPointsRequiredForNextLevel;
			this.CanGetVipCrystalToday = userStatusData.canGetVipCrystalToday;
			this.VipLevelDescription = userStatusData.vipLevelDescription;
			this.IsMoneyTreeOpen = userStatusData.isMoneyTreeOpen;
			this.IsVIPDailyBonusOpen = userStatusData.isVIPDailyBonusOpen;
			this.DidGetVIPDailyBonus = userStatusData.didGetVIPDailyBonus;
			this.HasMOON = userStatusData.hasMOON;
			this.HasGOLD = userStatusData.hasGOLD;
			this.HasDIAMOND = userStatusData.hasDIAMOND;
		}
		// A negative gachaBoxPoint leaves the last known value in place.
		if (userStatusData.gachaBoxPoint >= 0)
		{
			this.GachaBoxPoint = userStatusData.gachaBoxPoint;
		}
	}

	/// <summary>
	/// Rebuilds the Android local notifications from userLocalNotifications. It first cancels alarm
	/// IDs 1 to maxLocalNotificationId, then registers each future, enabled notification under new
	/// IDs counted from 1. Any exception is logged, and the notifications after the failing one are
	/// not registered.
	/// </summary>
	public void setUserLocalNotifications()
	{
		try{
		Debug.Log("setUserLocalNotifications");
		if (userLocalNotifications == null) {
			return;
		}
		AndroidJavaClass appHelper = new AndroidJavaClass(Property.BundleIdentifier + ".AppHelper");
		if (appHelper != null) {
			// For example, with maxLocalNotificationId 3 this cancels IDs 1, 2 and 3. With a value
			// of 0 or less nothing is cancelled.
			for (int i = 1; i <= maxLocalNotificationId; i++) {
				appHelper.CallStatic("cancelNotificationAlarm", new object[]{i});
			}
		} else {
			Debug.Log("ERR: class not found");
		}
		// Both settings default to 0, which is the OFF value of their enums, so these notification
		// types are skipped until the player enables them.
		int notifActionFullEnable = GetConfigStatus_NOTIFACTIONFULL();
		int notifGrimoreEnable = GetConfigStatus_NOTIFGRIMORE();
		DateTime now = DateTime.Now;
		int count = 0;
		foreach(UserStatusData.UserLocalNotification notification in userLocalNotifications) {
			if (notification.body == null || notification.subject == null) {
				Debug.Log("Err: LocalNotification data empty");
				continue;
			}
			if (notification.type == UserStatusData.LOCAL_NOTIFICATION_TYPE.ACTIONFULL && notifActionFullEnable == 0) {
				Debug.Log("Action Full LocalNotification is disabled.");
				continue;
			}
			if (notification.type == UserStatusData.LOCAL_NOTIFICATION_TYPE.GRIMORE && notifGrimoreEnable == 0) {
				Debug.Log("Grimore LocalNotification is disabled.");
				continue;
			}
			// Seconds from now until the fire time. Anything already past (dTime < 0) is skipped
			// instead of firing at once.
			TimeSpan ts = notification.dateTimeToFire - now;
			int dTime = (int)ts.TotalSeconds;
			if (dTime < 0) {
				continue;
			}
			
			string dSubject = notification.subject;
			string dBody = notification.body;
			string dTag = notification.tag;
			Debug.Log("registering LocalNotification time:" + dTime + ", body:" + dBody
							+ ", subject:" + dSubject + ", tag:" + dTag);
			// count rises only for notifications that are actually registered, so the IDs stay
			// contiguous. For example, if the second of three entries is skipped, the others get
			// IDs 1 and 2.
			count++;
			if (appHelper != null) {
				appHelper.CallStatic("setNotificationAlarm", new object[]{count, dTime, dSubject, dBody, dTag});
			}
		}
		} catch(Exception e) {
			// Android-only calls inside the try block land here when they throw, so a failure does
			// not stop the status update that called this method.
			Debug.LogError("setUserLocalNotifications failed.");
			Debug.LogError(e);
		}
	}

	public void SetWorldId(int _index)
	{
		this.currentWorldId = _index;
	}

	public void SetAreaId(int _index)
	{
		this.currentAreaId = _index;
	}

	public void SetStageId(int _index)
	{
		this.currentStageId = _index;
	}

	public void SetQuestDrops(int _money, int[] _card)
	{
		this.QuestMoney = _money;
		this.QuestCard = _card;
	}

	/// <summary>
	/// Ticks once per second, increments t_time and writes it to the TIME_STAMP key. The loop never
	/// ends by itself; SetUserStatusData stops and restarts it by name.
	/// </summary>
	private IEnumerator TimeStamp()
	{
		bool IsGoInit = false;
		while (!IsGoInit)
		{
			if (!IsGoInit)
			{
				yield return new WaitForSeconds(1f);
				this.t_time++;
				this.SetTimeStamp(this.t_time);
			}
		}
	}
	private void refreshTimeDebug()
	{
		this.FullHealingTimeStr = string.Empty;
		Debug.Log("TIME_CYCLE:" + this.TIME_CYCLE);
		TimeSpan timeSpan = DateTime.Now - this.refreshTime;
		int num = (int)timeSpan.TotalSeconds;
		Debug.Log("tp:" + num);
		int second = this.refreshTime.Second;
		int minute = this.refreshTime.Minute;
		int hour = this.refreshTime.Hour;
		Debug.Log("refreshTime:" + string.Format("{0,0:d2}", hour) + ":" + string.Format("{0,0:d2}", minute) + ":" + string.Format("{0,0:d2}", second));
		second = DateTime.Now.Second;
		minute = DateTime.Now.Minute;
		hour = DateTime.Now.Hour;
		Debug.Log("NowTime:" + string.Format("{0,0:d2}", hour) + ":" + string.Format("{0,0:d2}", minute) + ":" + string.Format("{0,0:d2}", second));
		int num2 = (int)Mathf.Floor((float)num / (float)this.TIME_CYCLE);
		Debug.Log("heals:" + num2);
		int num3 = this.Stamina + num2;
		Debug.Log("sv:" + num3);
		if (num3 >= this.MaxStamina)
		{
			this.StaminaView = this.MaxStamina;
		}
		else
		{
			this.StaminaView = num3;
		}
		Debug.Log("this.MaxStamina:" + this.MaxStamina);
		Debug.Log("this.StaminaView:" + this.StaminaView);
		int num4 = this.MaxStamina - num3;
		Debug.Log("nlife:" + num4);
		int num5 = this.TIME_CYCLE * (num4 + num2);
		Debug.Log("lmSeconds:" + num5);
		DateTime dateTime = this.refreshTime.AddSeconds((double)num5);
		second = dateTime.Second;
		minute = dateTime.Minute;
		hour = dateTime.Hour;
		Debug.Log("FullTime:" + string.Format("{0,0:d2}", hour) + ":" + string.Format("{0,0:d2}", minute) + ":" + string.Format("{0,0:d2}", second));
		DateTime t = dateTime.AddSeconds((double)(-num));
		second = t.Second;
		minute = t.Minute;
		hour = t.Hour;
		Debug.Log("FullTime:" + string.Format("{0,0:d2}", hour) + ":" + string.Format("{0,0:d2}", minute) + ":" + string.Format("{0,0:d2}", second));
		TimeSpan timeSpan2 = dateTime.Subtract(t);
		second = timeSpan2.Seconds;
		minute = timeSpan2.Minutes;
		hour = timeSpan2.Hours;
		Debug.Log("ATOX:" + string.Format("{0,0:d2}", hour) + ":" + string.Format("{0,0:d2}", minute) + ":" + string.Format("{0,0:d2}", second));
		int num6 = (int)timeSpan2.TotalSeconds;
		Debug.Log("tp2:" + num6);
		int num7 = num5 - num6;
		Debug.Log("ATOSeconds:" + num7);
		if (num7 >= 0)
		{
			TimeSpan timeSpan3 = new TimeSpan(0, 0, num7);
			second = timeSpan3.Seconds;
			minute = timeSpan3.Minutes;
			hour = timeSpan3.Hours;
			Debug.Log("ATOX2:" + string.Format("{0,0:d2}", hour) + ":" + string.Format("{0,0:d2}", minute) + ":" + string.Format("{0,0:d2}", second));
		}
		this.FullHealingTimeStr = string.Format("{0,0:d2}", hour) + ":" + string.Format("{0,0:d2}", minute) + ":" + string.Format("{0,0:d2}", second);
	}
	/// <summary>
	/// Each menu is refreshed only when its singleton instance currently exists, so this can be
	/// called from scenes that lack either menu.
	/// </summary>
	public void RefreshMenu()
	{
		if (TopMenuManager.GetInstance())
		{
			TopMenuManager.GetInstance().RefreshTopMenu();
		}
		if (BottomMenuManager.GetInstance())
		{
			BottomMenuManager.GetInstance().RefreshBottomMenuBadge();
		}
	}
	public int GetLevelType()
	{
		return this.Level;
	}
	/// <summary>
	/// Call before experience changes during a quest; the Last_* values are what SaveQuestData
	/// persists for later comparison.
	/// </summary>
	public void SetupLastExpData()
	{
		this.Last_Exp = this.Exp;
		this.Last_MaxExp = this.MaxExp;
		this.Last_NowLevelStartExp = this.NowLevelStartExp;
	}
	/// <summary>
	/// Prepares the per-player PVN arrays. On resume, the player count comes from GameManager's
	/// match list and the saved totals are read back from the indexed keys. On a fresh start, new
	/// zeroed arrays are sized to _num and this player's own logs are reset.
	/// </summary>
	public void InitPvnData(int _num, bool is_resume)
	{
		if (is_resume)
		{
			// On resume, the per-player keys PVN_TOTAL_TURN0, PVN_TOTAL_TURN1 and so on must have
			// been written by SaveQuestData for the same number of players. Missing keys read as
			// 0.
			this.pvnPlayerNum = GameManager.GetInstance().GetPvnMatchUserDataList().Count;
			this.pvnBattleCnt = Game.SaveData.GetInt("PVN_BATTLE_NUM", 0);
			this.pvnMyTotalTurn = Game.SaveData.GetInt("PVN_MY_TURN", 0);
			this.pvnMyTotalTime = Game.SaveData.GetFloat("PVN_MY_TIME", 0f);
			this.pvnSendLogTime = Game.SaveData.GetString("PVN_LOG_TIME", string.Empty);
			this.pvnSendLogCollect = Game.SaveData.GetString("PVN_LOG_COLLECT", string.Empty);
			this.pvnTotalTurn = new int[this.pvnPlayerNum];
			this.pvnTotalTime = new float[this.pvnPlayerNum];
			for (int i = 0; i < this.pvnPlayerNum; i++)
			{
				this.pvnTotalTurn[i] = Game.SaveData.GetInt("PVN_TOTAL_TURN" + i, 0);
				this.pvnTotalTime[i] = Game.SaveData.GetFloat("PVN_TOTAL_TIME" + i, 0f);
			}
		}
		else
		{
			this.pvnPlayerNum = _num;
			this.pvnTotalTurn = new int[this.pvnPlayerNum];
			this.pvnTotalTime = new float[this.pvnPlayerNum];
			this.ResetPvnMySaveData();
		}
	}
	/// <summary>
	/// Clears and persists only this player's counters and logs. The per-player PVN_TOTAL_* keys
	/// are left as they are.
	/// </summary>
	public void ResetPvnMySaveData()
	{
		this.pvnBattleCnt = 0;
		this.pvnMyTotalTurn = 0;
		this.pvnMyTotalTime = 0f;
		this.pvnSendLogTime = string.Empty;
		this.pvnSendLogCollect = string.Empty;
		Game.SaveData.SetInt("PVN_BATTLE_NUM", this.pvnBattleCnt);
		Game.SaveData.SetInt("PVN_MY_TURN", this.pvnMyTotalTurn);
		Game.SaveData.SetFloat("PVN_MY_TIME", this.pvnMyTotalTime);
		Game.SaveData.SetString("PVN_LOG_TIME", this.pvnSendLogTime);
		Game.SaveData.SetString("PVN_LOG_COLLECT", this.pvnSendLogCollect);
	}
	/// <summary>
	/// After a non-zero count is set, a '|' is appended to both logs to close the current battle,
	/// but only when CheckAddLogEnable shows the battle has not been closed yet.
	/// </summary>
	public void SetPvnBattleCnt(int _cnt)
	{
		this.pvnBattleCnt = _cnt;
		if (this.pvnBattleCnt != 0 && this.CheckAddLogEnable(this.pvnBattleCnt, this.pvnSendLogTime))
		{
			this.pvnSendLogTime += "|";
			this.pvnSendLogCollect += "|";
		}
		Game.SaveData.SetInt("PVN_BATTLE_NUM", this.pvnBattleCnt);
	}
	/// <summary>
	/// Decides whether the time log needs a battle separator. It returns false for a null log or a
	/// count of 0, true for an empty log, and false if the log already ends with '|'. Otherwise it
	/// returns true only when the number of '|'-separated segments equals cnt. For example,
	/// "1.20,3.40" with cnt 1 has 1 segment, so it returns true, while "1.20|2.00" with cnt 1 has 2
	/// segments, so it returns false.
	/// </summary>
	private bool CheckAddLogEnable(int cnt, string log)
	{
		if (log == null || cnt == 0)
		{
			return false;
		}
		if (log == string.Empty)
		{
			return true;
		}
		if (log[log.Length - 1] == '|')
		{
			return false;
		}
		string[] array = log.Split(new char[]{ '|' });
		return array.Length == cnt;
	}
	/// <summary>
	/// Adds one answer to this player's PVN totals and logs, then persists all of them at once, so
	/// a crash between answers loses at most the current one.
	/// </summary>
	public void AddUserPvnLog(int _turn, int _collect, float _time)
	{
		this.pvnMyTotalTurn += _turn;
		float num = 0f;
		// Formatting with "F2" and parsing back rounds the time to two decimals, so the running
		// total matches the values written to the log.
		if (float.TryParse(_time.ToString("F2"), out num))
		{
			this.pvnMyTotalTime += num;
		}
		// A ',' is added only inside an open battle. For example, collect log "" becomes "3", "3"
		// becomes "3,5", and "3,5|" becomes "3,5|4".
		if (this.pvnSendLogCollect != string.Empty && this.pvnSendLogCollect.Substring(this.pvnSendLogCollect.Length - 1) != "|")
		{
			this.pvnSendLogTime += ",";
			this.pvnSendLogCollect += ",";
		}
		this.pvnSendLogTime += _time.ToString("F2");
		this.pvnSendLogCollect += _collect.ToString();
		Game.SaveData.SetInt("PVN_MY_TURN", this.pvnMyTotalTurn);
		Game.SaveData.SetFloat("PVN_MY_TIME", this.pvnMyTotalTime);
		Game.SaveData.SetString("PVN_LOG_TIME", this.pvnSendLogTime);
		Game.SaveData.SetString("PVN_LOG_COLLECT", this.pvnSendLogCollect);
		Debug.Log("PvnTimeLog:" + this.pvnSendLogTime);
		Debug.Log("PvnCollectLog:" + this.pvnSendLogCollect);
	}
	/// <summary>
	/// Accumulates another player's turns and time. _index must be below pvnPlayerNum as set by
	/// InitPvnData, or the array access throws.
	/// </summary>
	public void AddPvnData(int _index, int _turn, float _time)
	{
		this.pvnTotalTime[_index] += _time;
		this.pvnTotalTurn[_index] += _turn;
	}
	/// <summary>
	/// Derives StaminaView and the next-recovery countdown. Elapsed seconds are the server gap
	/// between refreshTime and ServerTime plus the local t_time. Nothing changes while elapsed is 0
	/// or less, or while TIME_CYCLE is 0 or less, so FullHealingTimeStr keeps its last text.
	/// </summary>
	private void life_view_update()
	{
		if (this.IsSetUserStatusData)
		{
			TimeSpan timeSpan = this.ServerTime - this.refreshTime;
			int num = (int)timeSpan.TotalSeconds + this.t_time;
			if (num > 0 && this.TIME_CYCLE > 0)
			{
				// Whole recoveries since refreshTime. For example, with TIME_CYCLE 300 and 700
				// elapsed seconds, floor(700 / 300) gives 2 recovered points.
				int num2 = (int)Mathf.Floor((float)num / (float)this.TIME_CYCLE);
				int num3 = this.Stamina + num2;
				if (num3 >= this.MaxStamina)
				{
					this.StaminaView = this.MaxStamina;
				}
				else
				{
					this.StaminaView = num3;
				}
				if (this.StaminaView < this.MaxStamina)
				{
					// Seconds from refreshTime to the next recovery point. In the example, 300 *
					// (2 + 1) = 900.
					int num4 = this.TIME_CYCLE * (num2 + 1);
					DateTime dateTime = this.refreshTime.AddSeconds((double)num4);
					DateTime t = dateTime.AddSeconds((double)(-num));
					TimeSpan timeSpan2 = dateTime.Subtract(t);
					int num5 = (int)timeSpan2.TotalSeconds;
					// dateTime minus t is the elapsed time again, so this difference is the time
					// left until the next point. In the example, 900 - 700 = 200 seconds.
					int num6 = num4 - num5;
					if (num6 >= 0)
					{
						TimeSpan timeSpan3 = new TimeSpan(0, 0, num6);
						int seconds = timeSpan3.Seconds;
						int minutes = timeSpan3.Minutes;
						// Only minutes and seconds are shown, so 200 seconds prints "03:20". Any
						// whole hours are left out of the text.
						this.FullHealingTimeStr = string.Format("{0,0:d2}", minutes) + ":" + string.Format("{0,0:d2}", seconds);
					}
					else
					{
						this.FullHealingTimeStr = string.Empty;
					}
				}
				else
				{
					this.FullHealingTimeStr = string.Empty;
				}
			}
		}
	}
	/// <summary>
	/// Besides answering the question, this wipes all save data when the stored unencrypted
	/// WizVersion differs from the native version code. A version change is therefore always
	/// treated as a first boot.
	/// </summary>
	public bool IsFirstBoot()
	{
		if (Game.SaveData.GetIntNotEncrypt("WizVersion", 0) != NetworkNative.getNativeVersionCode())
		{
			Game.SaveData.DeleteAll();
			return true;
		}
		// Without a version change, the boot counts as first until SetBooted writes 1 under
		// KEY_FIRST.
		return Game.SaveData.GetIntNotEncrypt(PlayersStatus.FIRST, 0) == 0;
	}
	/// <summary>
	/// Records the current version code and the booted flag together, so the next IsFirstBoot
	/// passes the version check and sees the flag.
	/// </summary>
	public void SetBooted()
	{
		Game.SaveData.SetIntNotEncrypt("WizVersion", NetworkNative.getNativeVersionCode());
		Game.SaveData.SetIntNotEncrypt(PlayersStatus.FIRST, 1);
		Game.SaveData.Save();
	}
	/// <summary>
	/// Writing 0 makes CheckSaveData return NONE, so the interrupted session is not resumed.
	/// </summary>
	public void SetDisableResume()
	{
		Game.SaveData.SetInt("HAS_SAVEDATA", 0);
		Game.SaveData.Save();
	}
	/// <summary>
	/// Stores the version name that CheckSaveData later compares with the running app to accept or
	/// reject a resume.
	/// </summary>
	public void SaveCurrentVersion()
	{
		Game.SaveData.SetString("APP_VERSION_NAME", NetworkNative.getNativeVersionName());
		Game.SaveData.Save();
	}
	/// <summary>
	/// Chooses the scene to resume into from HAS_SAVEDATA: 1 gives QUEST, 2 gives BATTLE, 3 gives
	/// GUILD_MAIN, and anything else gives NONE. On a version-code change it wipes all data and
	/// returns TITLE_MAIN before checking anything else.
	/// </summary>
	public GameManager.SceneState CheckSaveData()
	{
		if (Game.SaveData.GetIntNotEncrypt("WizVersion", 0) != NetworkNative.getNativeVersionCode())
		{
			Game.SaveData.DeleteAll();
			return GameManager.SceneState.TITLE_MAIN;
		}
		int @int = Game.SaveData.GetInt("HAS_SAVEDATA", 0);
		Debug.Log("hasSaveData:" + @int);
		// When no version was saved, the default is the running version, so the comparisons below
		// pass.
		string @string = Game.SaveData.GetString("APP_VERSION_NAME", NetworkNative.getNativeVersionName());
		string nativeVersionName = NetworkNative.getNativeVersionName();
		// The Version constructor throws on a string that is not a dotted number, and this method
		// does not catch that.
		Version version = new Version(@string);
		Version version2 = new Version(nativeVersionName);
		// Saves written by an app version below 1.2.7 are refused. Saves newer than the running
		// app are refused just below.
		if (version < new Version("1.2.7"))
		{
			Debug.LogError("saveDataVersion is not supported. " + version.ToString());
			return GameManager.SceneState.NONE;
		}
		if (version2 < version)
		{
			Debug.LogError("saveDataVersion is larger than currentVersion. " + version2.ToString() + "," + version.ToString());
			return GameManager.SceneState.NONE;
		}
		if (@int == 1)
		{
			return GameManager.SceneState.QUEST;
		}
		if (@int == 2)
		{
			return GameManager.SceneState.BATTLE;
		}
		if (@int == 3)
		{
			return GameManager.SceneState.GUILD_MAIN;
		}
		return GameManager.SceneState.NONE;
	}
	/// <summary>
	/// Polled every frame. It acts only when the native resume value and the flag disagree: 0 with
	/// the flag set unpauses at full volume, and a non-zero value with the flag clear pauses and
	/// mutes. The listener is therefore not rewritten on every frame.
	/// </summary>
	private void CheckAudioState()
	{
		int soundResume = Native.getSoundResume();
		if (soundResume == 0 && this.soundResumeFlag)
		{
			Debug.Log("CheckAudioState volume = 1");
			AudioListener.pause = false;
			AudioListener.volume = 1f;
			this.soundResumeFlag = false;
		}
		else if (soundResume != 0 && !this.soundResumeFlag)
		{
			Debug.Log("CheckAudioState volume = 0");
			AudioListener.pause = true;
			AudioListener.volume = 0f;
			this.soundResumeFlag = true;
		}
	}
	/// <summary>
	/// The state is saved as a normal quit before the native process is killed; reversing the order
	/// would end the process before anything is written.
	/// </summary>
	private void ApplicationTerminate()
	{
		Debug.Log("ApplicationTerminate");
		this.ApplicationQuitAction(false);
		Native.ProcessKillCommit();
	}
	/// <summary>
	/// On pause, the time is recorded and the full save runs with isPause true. On resume, the UI
	/// refresh path runs instead.
	/// </summary>
	private void OnApplicationPause(bool iPaused)
	{
		Debug.Log("Pause:" + iPaused);
		if (iPaused)
		{
			Debug.Log("Paused");
			this.pauseTimer = DateTime.Now;
			this.ApplicationQuitAction(true);
			return;
		}
		Debug.Log("Resume");
		this.ApplicationPauseFalseAction();
	}
	/// <summary>
	/// Passes the seconds spent in the background to QuizManager, when one exists, so its timing
	/// can account for the pause. It then redraws the active SysFontText objects and refreshes
	/// every WebViewObject found in the scene.
	/// </summary>
	private void ApplicationPauseFalseAction()
	{
		Debug.Log("ApplicationPauseFalseAction");
		TimeSpan timeSpan = DateTime.Now - this.pauseTimer;
		float delta = (float)timeSpan.TotalSeconds;
		if (QuizManager.GetInstance() != null)
		{
			QuizManager.GetInstance().SetBootDeltaTime(delta);
		}
		SysFontText[] array = (SysFontText[])UnityEngine.Object.FindSceneObjectsOfType(typeof(SysFontText));
		SysFontText[] array2 = array;
		for (int i = 0; i < array2.Length; i++)
		{
			SysFontText sysFontText = array2[i];
			if (sysFontText.gameObject.activeInHierarchy)
			{
				sysFontText.Redraw();
			}
		}
		WebViewObject[] array3 = (WebViewObject[])UnityEngine.Object.FindSceneObjectsOfType(typeof(WebViewObject));
		WebViewObject[] array4 = array3;
		for (int j = 0; j < array4.Length; j++)
		{
			WebViewObject webViewObject = array4[j];
			webViewObject.Refresh();
		}
	}
	/// <summary>
	/// Persists the world and area IDs and then classifies the session for resuming, writing 0
	/// (nothing), 1 (quest), 2 (battle) or 3 (PVN guild) to HAS_SAVEDATA. It finishes with one Save
	/// call so all keys are flushed together.
	/// </summary>
	public void SaveAllPlayerStatus(bool isPause = false)
	{
		Game.SaveData.SetInt("CURRENT_WORLD_ID", this.currentWorldId);
		Game.SaveData.SetInt("CURRENT_AREA_ID", this.currentAreaId);
		Game.SaveData.SetInt("COMING_SOON_VIEWED", this.m_ComingSoonViewed);
		GameManager.SceneState currentScene = GameManager.GetInstance().GetCurrentScene();
		QuestManager questManager = QuestManager.GetInstance();
		bool flag = questManager != null && questManager.isEventBossState();
		bool flag2 = GameManager.GetInstance().IsGotoInGame();
		bool flag3 = GameManager.GetInstance().IsGotoOutGame();
		bool flag4 = GameManager.GetInstance().IsResumeGame();
		bool flag5 = GameManager.GetInstance().GetQuestMode() == GameManager.QUEST_MODE.PVN;
		// Leaving the game clears the resume mode, even in the middle of a resume.
		if (flag3)
		{
			Game.SaveData.SetInt("HAS_SAVEDATA", 0);
		}
		else if (!flag4)
		{
			if (GameManager.GetInstance().IsDefender())
			{
				Game.SaveData.SetInt("HAS_SAVEDATA", 0);
			}
			else if (currentScene == GameManager.SceneState.QUEST || flag || flag2)
			{
				this.SaveQuestData();
				Game.SaveData.SetInt("HAS_SAVEDATA", 1);
			}
			else if (currentScene == GameManager.SceneState.BATTLE)
			{
				this.SaveBattleData(isPause);
				Game.SaveData.SetInt("HAS_SAVEDATA", 2);
			}
			else if (flag5 && currentScene == GameManager.SceneState.GUILD_MAIN)
			{
				this.SaveBattleData(isPause);
				Game.SaveData.SetInt("HAS_SAVEDATA", 3);
			}
			else
			{
				Game.SaveData.SetInt("HAS_SAVEDATA", 0);
			}
		}
		Game.SaveData.Save();
	}
	/// <summary>
	/// Reads the persisted world and area IDs, defaulting to 1. Areas listed in the table fall back
	/// to area 1 when the running app is older than the paired version; for example, area 4 on
	/// version 1.2.7 becomes 1 because 1.2.7 &lt; 1.2.8.
	/// </summary>
	private void LoadCommonData()
	{
		this.currentWorldId = Game.SaveData.GetInt("CURRENT_WORLD_ID", 1);
		this.currentAreaId = Game.SaveData.GetInt("CURRENT_AREA_ID", 1);
		this.m_ComingSoonViewed = Game.SaveData.GetInt("COMING_SOON_VIEWED", 0);
		Dictionary<int, string> dictionary = new Dictionary<int, string>();
		dictionary.Add(3, "1.1.6");
		dictionary.Add(4, "1.2.8");
		string nativeVersionName = NetworkNative.getNativeVersionName();
		if (dictionary.ContainsKey(this.currentAreaId))
		{
			if (new Version(nativeVersionName) < new Version(dictionary[this.currentAreaId]))
			{
				this.currentAreaId = 1;
			}
		}
	}
	private void OnApplicationQuit()
	{
		Debug.Log("OnApplicationQuit");
		this.ApplicationQuitAction(false);
	}
	/// <summary>
	/// Pause and quit share one save path. isPause is passed through to SaveBattleData.
	/// </summary>
	private void ApplicationQuitAction(bool isPause = false)
	{
		this.SaveAllPlayerStatus(isPause);
	}
	/// <summary>
	/// These readers return values that SaveBattleData and SaveQuestData wrote, with the same
	/// defaults used when the keys are missing: 0 for the quiz number and the treasure state, and
	/// -1 for the indexes and IDs.
	/// </summary>
	public int GetQuizNum()
	{
		return Game.SaveData.GetInt("QUIZ_NUM", 0);
	}
	public int GetTreasureState()
	{
		return Game.SaveData.GetInt("TREASURE_STATE", 0);
	}
	public int GetTreasureDroppedEnemyIndex()
	{
		return Game.SaveData.GetInt("TREASURE_DROPPED_ENEMY_INDEX", -1);
	}
	public int GetGateDefendersEnemyID()
	{
		return Game.SaveData.GetInt("GATEDEFENDERS_ENEMYID", -1);
	}
	public bool IsAnswerdQuiz()
	{
		return Game.SaveData.GetInt("QUIS_ISANSWERD", 0) == 1;
	}
	/// <summary>
	/// Saves the quest state and then the battle extras: saver index, quiz number, per-slot card
	/// buffs, quiz timer and answers, and per-slot enemy buffs and treasure state. Without a
	/// QuizManager, only the quest state is written.
	/// </summary>
	private void SaveBattleData(bool isPause = false)
	{
		// SaveQuestData must run first. It resets TREASURE_STATE and TREASURE_DROPPED_ENEMY_INDEX,
		// and the EnemyManager values written further down overwrite those resets.
		this.SaveQuestData();
		if (QuizManager.GetInstance() == null)
		{
			return;
		}
		Game.SaveData.SetInt("SAVERS_INDEX", this.saversIndex);
		Game.SaveData.SetInt("QUIZ_NUM", QuizManager.GetInstance().QuizNum);
		if (DeckManager.GetInstance() != null)
		{
			Game.SaveData.SetInt("DECKMANAGER_STATE", (int)DeckManager.GetInstance().state);
			// The slot index advances for null cards too, so saved keys stay aligned with deck
			// positions, which LoadBattleBuffData reads back by index.
			int num = 0;
			foreach (Card current in DeckManager.GetInstance().cards)
			{
				if (current != null)
				{
					Card.BuffType[] array = (Card.BuffType[])Enum.GetValues(typeof(Card.BuffType));
					for (int i = 0; i < array.Length; i++)
					{
						Card.BuffType buffType = array[i];
						Card.Buff buff = current.GetBuff(buffType);
						// Keys look like CARD + upper-case buff type name + slot + suffix. For
						// example, slot 2 stores its turn under that name ending in "2TURN".
						string text = "CARD" + buffType.ToString().ToUpper();
						if (buff != null)
						{
							Game.SaveData.SetInt(text + num.ToString() + "TURN", buff.turn);
							Game.SaveData.SetFloat(text + num.ToString() + "VALUE", (float)buff.value);
							Game.SaveData.SetInt(text + num.ToString() + "VALUETYPE", buff.valueType);
							Game.SaveData.SetInt(text + num.ToString() + "ATTR", buff.attr);
						}
						else
						{
							// A turn of -1 marks "no buff". LoadBattleBuffData restores only turns
							// above 0.
							Game.SaveData.SetInt(text + num.ToString() + "TURN", -1);
						}
					}
				}
				num++;
			}
		}
		if (QuizManager.GetInstance() != null)
		{
			Game.SaveData.SetInt("QUIZMANAGER_STATE", (int)QuizManager.GetInstance().state);
			QuizManager.State state = QuizManager.GetInstance().state;
			if (!isPause && state != QuizManager.State.Quiz && state != QuizManager.State.Pre && state == QuizManager.State.GenreMove)
			{
			}
			// Stores the time already used, the default quiz time minus the time remaining, rather
			// than the time left.
			Game.SaveData.SetFloat("QUIZ_SAVE_TIME", QuizManager.kDefaultQuizTime - QuizManager.GetInstance().time);
			Game.SaveData.SetInt("QUIS_ISANSWERD", (!QuizManager.GetInstance().isAnswered) ? 0 : 1);
			ArrayList goodGenreQuizData = QuizManager.GetInstance().GetGoodGenreQuizData();
			if (goodGenreQuizData != null)
			{
				JSONObject jSONObject = new JSONObject(JSONObject.Type.ARRAY);
				foreach (QuizData quizData in goodGenreQuizData)
				{
					JSONObject jObj = quizData.QuizDataToJson();
					jSONObject.Add(jObj);
				}
				// The genre quiz list is stored as a JSON array of QuizDataToJson objects. An
				// empty string marks "no list".
				Game.SaveData.SetString("GOOD_GENRE_QUIZ_DATA", jSONObject.print());
			}
			else
			{
				Game.SaveData.SetString("GOOD_GENRE_QUIZ_DATA", string.Empty);
			}
			JSONObject jObj2 = QuizManager.GetInstance().SingleColorStackToJson();
			Game.SaveData.SetString("SINGLE_COLOR_STACK", jObj2.print());
		}
		if (EnemyManager.GetInstance() != null)
		{
			// The treasure state is stored as its integer value, and the enemy buffs use the same
			// key layout as cards with an ENEMY prefix.
			Game.SaveData.SetInt("TREASURE_STATE", (int)EnemyManager.GetInstance().treasureState);
			Game.SaveData.SetInt("TREASURE_DROPPED_ENEMY_INDEX", EnemyManager.GetInstance().treasureDroppedEnemyIndex);
			int num2 = 0;
			foreach (Enemy current2 in EnemyManager.GetInstance().enemys)
			{
				if (current2 != null)
				{
					Enemy.BuffType[] array2 = (Enemy.BuffType[])Enum.GetValues(typeof(Enemy.BuffType));
					for (int j = 0; j < array2.Length; j++)
					{
						Enemy.BuffType buffType2 = array2[j];
						Enemy.Buff buff2 = current2.GetBuff(buffType2);
						string text2 = "ENEMY" + buffType2.ToString().ToUpper();
						if (buff2 != null)
						{
							Game.SaveData.SetInt(text2 + num2.ToString() + "TURN", buff2.turn);
							Game.SaveData.SetFloat(text2 + num2.ToString() + "VALUE", (float)buff2.value);
							Game.SaveData.SetInt(text2 + num2.ToString() + "VALUETYPE", buff2.valueType);
							Game.SaveData.SetInt(text2 + num2.ToString() + "ATTR", buff2.attr);
						}
						else
						{
							Game.SaveData.SetInt(text2 + num2.ToString() + "TURN", -1);
						}
					}
				}
				num2++;
			}
			if (GameManager.GetInstance().IsDefender() && EnemyManager.GetInstance().enemys[0] != null)
			{
			}
		}
		else
		{
			// Without an EnemyManager, the treasure keys go back to their "none" values (0 and
			// -1).
			Game.SaveData.SetInt("TREASURE_STATE", 0);
			Game.SaveData.SetInt("TREASURE_DROPPED_ENEMY_INDEX", -1);
		}
	}
	/// <summary>
	/// Rebuilds a battle resume. The quest state must load first; after that the deck and quiz
	/// states, the PVN data and this player's PVN logs are restored. Any exception is logged and
	/// reported as false, so the caller can refuse the resume.
	/// </summary>
	public bool LoadBattleData()
	{
		if (!this.LoadQuestData())
		{
			return false;
		}
		try
		{
			if (DeckManager.GetInstance() != null)
			{
				DeckManager.GetInstance().state = (DeckManager.State)Game.SaveData.GetInt("DECKMANAGER_STATE", 0);
			}
			if (QuizManager.GetInstance() != null)
			{
				QuizManager.GetInstance().state = (QuizManager.State)Game.SaveData.GetInt("QUIZMANAGER_STATE", 0);
			}
			// A QUEST_MODE value of 1 triggers loading the PVN match data from its saved JSON.
			if (Game.SaveData.GetInt("QUEST_MODE", 0) == 1)
			{
				GameManager.GetInstance().SetPvnData_JSON(new JSONObject(Game.SaveData.GetString("PVN_DATA", string.Empty)));
			}
			this.pvnBattleCnt = Game.SaveData.GetInt("PVN_BATTLE_NUM", 0);
			this.pvnMyTotalTurn = Game.SaveData.GetInt("PVN_MY_TURN", 0);
			this.pvnMyTotalTime = Game.SaveData.GetFloat("PVN_MY_TIME", 0f);
			this.pvnSendLogTime = Game.SaveData.GetString("PVN_LOG_TIME", string.Empty);
			this.pvnSendLogCollect = Game.SaveData.GetString("PVN_LOG_COLLECT", string.Empty);
			if (QuizManager.GetInstance() != null)
			{
				QuizManager.GetInstance().isAnswered = (Game.SaveData.GetInt("QUIS_ISANSWERD", 0) == 1);
			}
			return true;
		}
		catch (Exception exception)
		{
			Debug.LogError("LoadBattleData failed.");
			Debug.LogError(exception);
			return false;
		}
	}
	/// <summary>
	/// Resets the buff keys for 5 card slots and, through ClearEnemyBuffData, for 3 enemy slots.
	/// The slot counts must match the ones LoadBattleBuffData reads.
	/// </summary>
	public void ClearBuffData()
	{
		Card.BuffType[] array = (Card.BuffType[])Enum.GetValues(typeof(Card.BuffType));
		for (int i = 0; i < array.Length; i++)
		{
			object obj = array[i];
			string text = "CARD" + obj.ToString().ToUpper();
			for (int j = 0; j < 5; j++)
			{
				Game.SaveData.SetInt(text + j.ToString() + "TURN", -1);
				Game.SaveData.SetFloat(text + j.ToString() + "VALUE", 0f);
				Game.SaveData.SetInt(text + j.ToString() + "VALUETYPE", 0);
				Game.SaveData.SetInt(text + j.ToString() + "ATTR", 0);
			}
		}
		this.ClearEnemyBuffData();
	}
	/// <summary>
	/// Writes turn -1 and zeroed values for enemy slots 0 to 2 of every enemy buff type.
	/// </summary>
	public void ClearEnemyBuffData()
	{
		Enemy.BuffType[] array = (Enemy.BuffType[])Enum.GetValues(typeof(Enemy.BuffType));
		for (int i = 0; i < array.Length; i++)
		{
			object obj = array[i];
			string text = "ENEMY" + obj.ToString().ToUpper();
			for (int j = 0; j < 3; j++)
			{
				Game.SaveData.SetInt(text + j.ToString() + "TURN", -1);
				Game.SaveData.SetFloat(text + j.ToString() + "VALUE", 0f);
				Game.SaveData.SetInt(text + j.ToString() + "VALUETYPE", 0);
				Game.SaveData.SetInt(text + j.ToString() + "ATTR", 0);
			}
		}
	}
	/// <summary>
	/// Restores card buffs for slots 0 to 4 and enemy buffs for slots 0 to 2 from the saved keys.
	/// Only entries with a turn above 0 are applied, so cleared slots (-1) and absent keys (default
	/// 0) are both skipped. The deck's cards list must hold at least 5 entries and the enemy list
	/// at least 3.
	/// </summary>
	public void LoadBattleBuffData()
	{
		if (DeckManager.GetInstance() != null)
		{
			Card.BuffType[] array = (Card.BuffType[])Enum.GetValues(typeof(Card.BuffType));
			for (int i = 0; i < array.Length; i++)
			{
				Card.BuffType obj = array[i];
				string text = "CARD" + obj.ToString().ToUpper();
				for (int j = 0; j < 5; j++)
				{
					int @int = Game.SaveData.GetInt(text + j.ToString() + "TURN", 0);
					if (@int > 0)
					{
						float value = Game.SaveData.GetFloat(text + j.ToString() + "VALUE", 0f);
						int int2 = Game.SaveData.GetInt(text + j.ToString() + "VALUETYPE", 0);
						int int3 = Game.SaveData.GetInt(text + j.ToString() + "ATTR", 0);
						Card card = DeckManager.GetInstance().cards[j];
						if (card != null)
						{
							// VALUE was saved as a float and is truncated back to int here. For
							// example, 12.0 becomes 12.
							card.SetupBuff(obj, (int)value, int2, int3, @int);
						}
					}
				}
			}
		}
		if (EnemyManager.GetInstance() != null)
		{
			Enemy.BuffType[] array2 = (Enemy.BuffType[])Enum.GetValues(typeof(Enemy.BuffType));
			for (int k = 0; k < array2.Length; k++)
			{
				Enemy.BuffType obj2 = array2[k];
				string text2 = "ENEMY" + obj2.ToString().ToUpper();
				for (int l = 0; l < 3; l++)
				{
					int int4 = Game.SaveData.GetInt(text2 + l.ToString() + "TURN", 0);
					if (int4 > 0)
					{
						float value2 = Game.SaveData.GetFloat(text2 + l.ToString() + "VALUE", 0f);
						int int5 = Game.SaveData.GetInt(text2 + l.ToString() + "VALUETYPE", 0);
						int int6 = Game.SaveData.GetInt(text2 + l.ToString() + "ATTR", 0);
						Enemy enemy = EnemyManager.GetInstance().enemys[l];
						if (enemy != null)
						{
							enemy.SetupBuff(obj2, (int)value2, int5, int6, int4);
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Restores the helper card and the helper's owner status from their saved JSON. It then sets
	/// the HP and special-skill turn, reads the saver flags and index, and marks HELPER_HAS_SAVE as
	/// 1.
	/// </summary>
	public void LoadHelperData()
	{
		// An empty or missing string is still parsed into a JSONObject, so the helper is rebuilt
		// from whatever that empty object yields.
		GameManager.GetInstance().currentHelperJSONObject = new JSONObject(Game.SaveData.GetString("HELPER_USER_CARD", string.Empty));
		if (GameManager.GetInstance().currentHelperJSONObject != null)
		{
			UserCardData userCardData = new UserCardData();
			userCardData.json2UserCard(GameManager.GetInstance().currentHelperJSONObject);
			GameManager.GetInstance().currentHelper = userCardData;
			if (userCardData != null)
			{
				GameManager.GetInstance().currentHelper.currentHp = (XorInt)Game.SaveData.GetInt("HELPER_CURRENT_HP", 0);
				GameManager.GetInstance().currentHelper.currentSPTurn = (XorInt)Game.SaveData.GetInt("HELPER_CURRENT_TURN", 0);
			}
		}
		GameManager.GetInstance().currentHelpUserStatusJSONObject = new JSONObject(Game.SaveData.GetString("HELPER_USER_STATUS", string.Empty));
		if (GameManager.GetInstance().currentHelpUserStatusJSONObject)
		{
			UserStatusData userStatusData = new UserStatusData();
			userStatusData.json2User(GameManager.GetInstance().currentHelpUserStatusJSONObject);
			GameManager.GetInstance().currentHelpUserStatusData = userStatusData;
		}
		this.isSaverFollow = Game.SaveData.GetInt("IS_SAVER_FOLLOW", 0);
		this.isSaverFollower = Game.SaveData.GetInt("IS_SAVER_FOLLOWER", 0);
		this.saversIndex = Game.SaveData.GetInt("SAVERS_INDEX", -1);
		Game.SaveData.SetInt("HELPER_HAS_SAVE", 1);
	}
	/// <summary>
	/// The helper's HP and turn are written only when a helper exists, and the JSON strings only
	/// when present. Otherwise the earlier stored values are left in place.
	/// </summary>
	private void SaveHelperData()
	{
		UserCardData currentHelper = GameManager.GetInstance().currentHelper;
		if (currentHelper != null)
		{
			Game.SaveData.SetInt("HELPER_CURRENT_HP", (int)GameManager.GetInstance().currentHelper.currentHp);
			Game.SaveData.SetInt("HELPER_CURRENT_TURN", (int)GameManager.GetInstance().currentHelper.currentSPTurn);
		}
		Game.SaveData.SetInt("IS_SAVER_FOLLOW", this.isSaverFollow);
		Game.SaveData.SetInt("IS_SAVER_FOLLOWER", this.isSaverFollower);
		Game.SaveData.SetInt("SAVERS_INDEX", this.saversIndex);
		if (GameManager.GetInstance().currentHelperJSONObject != null)
		{
			Game.SaveData.SetString("HELPER_USER_CARD", GameManager.GetInstance().currentHelperJSONObject.print());
		}
		if (GameManager.GetInstance().currentHelpUserStatusJSONObject)
		{
			Game.SaveData.SetString("HELPER_USER_STATUS", GameManager.GetInstance().currentHelpUserStatusJSONObject.print());
		}
	}
	/// <summary>
	/// Writes the whole quest progress: mode, step, counters, quiz list, deck, quest and step
	/// definitions, drops, quiz log, treasures, areas, PVN logs, mode-specific extras and the
	/// experience snapshot. SaveQuestData does not call Save; its callers flush.
	/// </summary>
	private void SaveQuestData()
	{
		int qUEST_MODE = (int)GameManager.GetInstance().GetQuestMode();
		QuestManager questManager = QuestManager.GetInstance();
		Game.SaveData.SetInt("QUEST_MODE", qUEST_MODE);
		// Without a QuestManager, the step is taken as 0, which also triggers the quest-start
		// snapshot below.
		int num = (!(questManager == null)) ? questManager.currentStep : 0;
		Game.SaveData.SetInt("QUEST_STEP", num);
		JSONObject jSONObject = null;
		// At step 0, the deck is saved as the quest-start snapshot with HEALTH and ATTACK passed
		// through GetEncryptionInt. It is also handed straight to GameManager by parsing the
		// printed JSON, and that parse keeps those two numbers in transformed form.
		if (num == 0)
		{
			Game.SaveData.SetString("QUEST_START_VER", NetworkNative.getNativeVersionName());
			jSONObject = this.UserDeckDataListToJSON(true);
			if (jSONObject != null)
			{
				Game.SaveData.SetString("DECK_START", jSONObject.print());
				GameManager.GetInstance().SetUserDeckQuestStart(this.JsonToUserDeckDataList(jSONObject.print()));
			}
		}
		if (questManager != null && questManager.currentStep < 0)
		{
			Debug.LogError("Invalid Step Value!!!");
		}
		Game.SaveData.SetInt("QUEST_STATE", (!(questManager == null)) ? questManager.state : 0);
		Game.SaveData.SetInt("QUEST_PROG", (!(questManager == null)) ? questManager.progress : 0);
		Game.SaveData.SetInt("QUEST_COMBO", (!(questManager == null)) ? questManager.comboNum : 0);
		Game.SaveData.SetInt("QUEST_TOTALCORRECTNUM", (!(questManager == null)) ? questManager.totalCorrectNum : 0);
		Game.SaveData.SetInt("QUEST_BATTLENUM", (!(questManager == null)) ? questManager.battleNum : 0);
		Game.SaveData.SetString("BATTLE_LOG", (!(questManager == null)) ? questManager.batteLog : string.Empty);
		// The quiz list, deck, quest and step blobs are written only when their source exists.
		// Otherwise the previous blobs stay in save data.
		jSONObject = this.QuizDataListToJson();
		if (jSONObject != null)
		{
			Game.SaveData.SetString("QUIZ_DATA", jSONObject.print());
		}
		jSONObject = this.UserDeckDataListToJSON(false);
		if (jSONObject != null)
		{
			Game.SaveData.SetString("DECK_DATA", jSONObject.print());
		}
		jSONObject = this.QuestDataToJson();
		if (jSONObject != null)
		{
			Game.SaveData.SetString("QUEST_DATA", jSONObject.print());
		}
		jSONObject = this.QuestStepDataToJson();
		if (jSONObject != null)
		{
			Game.SaveData.SetString("QUESTSTEP_DATA", jSONObject.print());
		}
		Game.SaveData.SetString("DROP_DATA", this.DropDataToJson().print());
		Game.SaveData.SetString("QUEST_LOG", this.QuizLogToJson().print());
		Game.SaveData.SetString("TREASURE_DATA", this.TreasureDataToJson().print());
		// TREASURE_HAS_SAVE is set to 1 when treasures exist and is never cleared by this method.
		if (questManager != null && questManager.treasureArrayList.Count > 0)
		{
			Game.SaveData.SetInt("TREASURE_HAS_SAVE", 1);
		}
		// AreaDataToJson reads fields directly, so both the current and the next area must be set
		// in GameManager before saving.
		Game.SaveData.SetString("CURRENT_AREA", this.AreaDataToJson(GameManager.GetInstance().GetCurrentAreaData()).print());
		Game.SaveData.SetString("NEXT_AREA", this.AreaDataToJson(GameManager.GetInstance().GetNextAreaData()).print());
		Game.SaveData.SetInt("PVN_BATTLE_NUM", this.pvnBattleCnt);
		Game.SaveData.SetInt("PVN_MY_TURN", this.pvnMyTotalTurn);
		Game.SaveData.SetFloat("PVN_MY_TIME", this.pvnMyTotalTime);
		Game.SaveData.SetString("PVN_LOG_TIME", this.pvnSendLogTime);
		Game.SaveData.SetString("PVN_LOG_COLLECT", this.pvnSendLogCollect);
		// Only one mode's extras are saved: PVN data and per-player totals for a tournament, total
		// damage for a defender, and the helper for anything else. LoadQuestData takes the same
		// three branches.
		if (GameManager.GetInstance().IsTournament())
		{
			jSONObject = GameManager.GetInstance().GetPvnData_JSON();
			if (jSONObject != null)
			{
				Game.SaveData.SetString("PVN_DATA", jSONObject.print());
			}
			for (int i = 0; i < this.pvnPlayerNum; i++)
			{
				Game.SaveData.SetInt("PVN_TOTAL_TURN" + i, this.pvnTotalTurn[i]);
				Game.SaveData.SetFloat("PVN_TOTAL_TIME" + i, this.pvnTotalTime[i]);
			}
		}
		else if (GameManager.GetInstance().IsDefender())
		{
			Game.SaveData.SetInt("DEFENDER_TOTAL_DAMAGE_NUM", GameManager.GetInstance().defenderTotalDamageNum);
		}
		else
		{
			this.SaveHelperData();
		}
		Game.SaveData.SetInt("LAST_EXP", this.Last_Exp);
		Game.SaveData.SetInt("LAST_MAX_EXP", this.Last_MaxExp);
		Game.SaveData.SetInt("LAST_NOW_LEVEL_START_EXP", this.Last_NowLevelStartExp);
		Game.SaveData.SetInt("QUESTSTEPACTION_STEPID", QuestStepAction.stepId);
		// These treasure resets apply to quest saves. SaveBattleData overwrites them afterwards
		// with the live EnemyManager values.
		Game.SaveData.SetInt("TREASURE_STATE", 0);
		Game.SaveData.SetInt("TREASURE_DROPPED_ENEMY_INDEX", -1);
		Game.SaveData.SetInt("GATEDEFENDERS_ENEMYID", this.currentGateEnemyId);
	}

	/// <summary>
	/// Flattens an AreaData into a JSON object under fixed field names. JsonToAreaData reads the
	/// same names back.
	/// </summary>
	private JSONObject AreaDataToJson(AreaData iAreaData){
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("id", iAreaData.id);
		json.AddField("worldId",iAreaData.worldId);
		json.AddField("name",iAreaData.name);
		json.AddField("prevArea",iAreaData.prevArea);
		json.AddField("cardId",iAreaData.cardId);
		json.AddField("crystal",iAreaData.crystal);
		json.AddField("state",iAreaData.state);
		json.AddField("imgName",iAreaData.imgName);
		json.AddField("x",iAreaData.x);
		json.AddField("y",iAreaData.y);
		json.AddField("guildX",iAreaData.guildX);
		json.AddField("guildY",iAreaData.guildY);
		return json;
	}

	/// <summary>
	/// Each field falls back to 0 or an empty string when absent, so a missing or empty saved area
	/// yields a zeroed AreaData instead of an exception.
	/// </summary>
	private AreaData JsonToAreaData(string iJsonString){
		JSONObject json = new JSONObject(iJsonString);
		AreaData data = new AreaData();

		data.id      	 = JsonToInt(   (json.GetField("id")),0);
		data.worldId 	 = JsonToInt(   (json.GetField("worldId")),0);
		data.name    	 = JsonToString((json.GetField("name")),string.Empty);
		data.prevArea	 = JsonToInt(   (json.GetField("prevArea")),0);
		data.cardId  	 = JsonToInt(   (json.GetField("cardId")),0);
		data.crystal 	 = JsonToInt(   (json.GetField("crystal")),0);
		data.state   	 = JsonToInt(   (json.GetField("state")),0);
		data.imgName 	 = JsonToString((json.GetField("imgName")),string.Empty);
		data.x       	 = JsonToFloat( (json.GetField("x")),0);
		data.y       	 = JsonToFloat( (json.GetField("y")),0);
		data.guildX		 = JsonToFloat( (json.GetField("guildX")),0);
		data.guildY		 = JsonToFloat( (json.GetField("guildY")),0);
		return data;
	}

	/// <summary>
	/// Restores everything SaveQuestData wrote into GameManager and this object. A missing required
	/// field throws inside the try block, and the error is logged and returned as false.
	/// </summary>
	public bool LoadQuestData()
	{
		try
		{
			GameManager gameManager = GameManager.GetInstance();
			gameManager.SetCurrentQuizDataList(this.JsonToQuizDataList(Game.SaveData.GetString("QUIZ_DATA", string.Empty)));
			gameManager.SetUserDeckQuestStart(this.JsonToUserDeckDataList(Game.SaveData.GetString("DECK_START", string.Empty)));
			gameManager.SetUserDeckDataList(this.JsonToUserDeckDataList(Game.SaveData.GetString("DECK_DATA", string.Empty)));
			gameManager.SetCurrentQuestData(this.JsonToQuestData(Game.SaveData.GetString("QUEST_DATA", string.Empty)));
			gameManager.SetCurrentQuestStepData(this.JsonToQuestStepData(Game.SaveData.GetString("QUESTSTEP_DATA", string.Empty)));
			gameManager.SetNextAreaData(this.JsonToAreaData(Game.SaveData.GetString("NEXT_AREA", string.Empty)));
			gameManager.SetCurrentAreaData(this.JsonToAreaData(Game.SaveData.GetString("CURRENT_AREA", string.Empty)));
			// The quest mode is set before the IsTournament and IsDefender checks below, which
			// depend on it.
			gameManager.SetQuestMode((GameManager.QUEST_MODE)this.GetQuestMode());
			if (gameManager.IsTournament())
			{
				gameManager.SetPvnData_JSON(new JSONObject(Game.SaveData.GetString("PVN_DATA", string.Empty)));
			}
			else if (gameManager.IsDefender())
			{
				gameManager.defenderTotalDamageNum = Game.SaveData.GetInt("DEFENDER_TOTAL_DAMAGE_NUM", 0);
			}
			else
			{
				// The non-tournament, non-defender branch restores the helper, mirroring
				// SaveQuestData's helper branch.
				this.LoadHelperData();
				this.isSaverFollow = Game.SaveData.GetInt("IS_SAVER_FOLLOW", 0);
				this.isSaverFollower = Game.SaveData.GetInt("IS_SAVER_FOLLOWER", 0);
				this.saversIndex = Game.SaveData.GetInt("SAVERS_INDEX", -1);
			}
			this.quizLog = this.JsonToQuizLog(Game.SaveData.GetString("QUEST_LOG", string.Empty));
			this.JsonToDropData(Game.SaveData.GetString("DROP_DATA", string.Empty));
			this.Last_Exp = Game.SaveData.GetInt("LAST_EXP", 0);
			this.Last_MaxExp = Game.SaveData.GetInt("LAST_MAX_EXP", 0);
			this.Last_NowLevelStartExp = Game.SaveData.GetInt("LAST_NOW_LEVEL_START_EXP", 0);
			QuestStepAction.stepId = Game.SaveData.GetInt("QUESTSTEPACTION_STEPID", 0);
			// The multi-deck data is stored separately by SaveMultiDeckData and is restored here
			// only when that key is non-empty.
			this.LoadMultiDeckData();
			return true;
		}
		catch (Exception exception)
		{
			Debug.LogError("LoadQuestData failed.");
			Debug.LogError(exception);
			return false;
		}
	}
	/// <summary>
	/// Each reader returns a field SaveQuestData wrote, defaulting to 0 or an empty string when
	/// absent.
	/// </summary>
	public int GetQuestMode()
	{
		return Game.SaveData.GetInt("QUEST_MODE", 0);
	}
	public int GetCurrentStep()
	{
		return Game.SaveData.GetInt("QUEST_STEP", 0);
	}
	public int GetQuestState()
	{
		return Game.SaveData.GetInt("QUEST_STATE", 0);
	}
	public int GetQuestComboNum()
	{
		return Game.SaveData.GetInt("QUEST_COMBO", 0);
	}
	public string GetQuestStartVersionID()
	{
		return Game.SaveData.GetString("QUEST_START_VER", string.Empty);
	}
	public int GetQuestTotalCorrectNum()
	{
		return Game.SaveData.GetInt("QUEST_TOTALCORRECTNUM", 0);
	}
	public string GetBattleLog()
	{
		return Game.SaveData.GetString("BATTLE_LOG", string.Empty);
	}
	public int GetQuestBattleNum()
	{
		return Game.SaveData.GetInt("QUEST_BATTLENUM", 0);
	}
	public int GetQuestProgress()
	{
		return Game.SaveData.GetInt("QUEST_PROG", 0);
	}
	/// <summary>
	/// Saves the QuestManager's treasure results as TREASURE_COUNT plus a TREASURE_ARRAY of
	/// {stpnum, r} objects. With no QuestManager, the count is 0 and the array is empty.
	/// </summary>
	private JSONObject TreasureDataToJson()
	{
		QuestManager questManager = QuestManager.GetInstance();
		int num = (!(questManager != null)) ? 0 : questManager.treasureArrayList.Count;
		JSONObject jSONObject = new JSONObject(JSONObject.Type.OBJECT);
		jSONObject.AddField("TREASURE_COUNT", num);
		JSONObject jSONObject2 = new JSONObject(JSONObject.Type.ARRAY);
		for (int i = 0; i < num; i++)
		{
			JSONObject jObj = this.CreateTreasureResultDataJson((TreasureResultData)questManager.treasureArrayList[i]);
			jSONObject2.Add(jObj);
		}
		jSONObject.AddField("TREASURE_ARRAY", jSONObject2);
		return jSONObject;
	}
	private JSONObject CreateTreasureResultDataJson(TreasureResultData treasureResultData)
	{
		JSONObject jSONObject = new JSONObject(JSONObject.Type.OBJECT);
		jSONObject.AddField("stpnum", treasureResultData.stepNum);
		jSONObject.AddField("r", treasureResultData.result);
		return jSONObject;
	}
	/// <summary>
	/// Reads back TREASURE_COUNT entries from TREASURE_ARRAY. A count larger than the array, or a
	/// missing field, throws to the caller.
	/// </summary>
	public ArrayList JsonToTreasureData(string jsonstr)
	{
		JSONObject jSONObject = new JSONObject(jsonstr);
		ArrayList arrayList = new ArrayList();
		Debug.Log(jsonstr);
		int value = Convert.ToInt32(jSONObject.GetField("TREASURE_COUNT").n);
		ArrayList list = jSONObject.GetField("TREASURE_ARRAY").list;
		for (int i = 0; i < value; i++)
		{
			JSONObject jSONObject2 = (JSONObject)list[i];
			int value2 = Convert.ToInt32(jSONObject2.GetField("stpnum").n);
			int value3 = Convert.ToInt32(jSONObject2.GetField("r").n);
			Debug.Log(string.Concat(new object[]{ "stpnum=", value2, "  r=", value3 }));
			TreasureResultData value4 = new TreasureResultData(value2, value3);
			arrayList.Add(value4);
		}
		Debug.Log(arrayList.Count);
		return arrayList;
	}
	/// <summary>
	/// Stores CARDNUM, MONEY and CARD0 to CARD(n-1) from DropManager, or zero counts when there is
	/// none.
	/// </summary>
	private JSONObject DropDataToJson()
	{
		JSONObject jSONObject = new JSONObject(JSONObject.Type.OBJECT);
		DropManager instance = DropManager.GetInstance();
		int num = (!(instance == null)) ? instance.cardNum : 0;
		int num2 = (!(instance == null)) ? instance.moneyNum : 0;
		jSONObject.AddField("CARDNUM", num);
		jSONObject.AddField("MONEY", num2);
		for (int i = 0; i < num; i++)
		{
			jSONObject.AddField("CARD" + i, instance.cardList[i]);
		}
		return jSONObject;
	}
	/// <summary>
	/// Rebuilds the drop counters and card list. A missing CARDn field throws, and LoadQuestData
	/// reports that as a failed load.
	/// </summary>
	private void JsonToDropData(string str)
	{
		JSONObject jSONObject = new JSONObject(str);
		this.dropCardNum = (int)jSONObject.GetField("CARDNUM").n;
		this.dropMoneyNum = (int)jSONObject.GetField("MONEY").n;
		this.dropCardList = new List<int>(this.dropCardNum);
		for (int i = 0; i < this.dropCardNum; i++)
		{
			this.dropCardList.Add((int)jSONObject.GetField("CARD" + i).n);
		}
	}
	/// <summary>
	/// Rebuilds each quest step from indexed keys. An ENEMY_NUM of 0 gives no battle data, and a
	/// TREASUREQUIZ flag of 1 restores a quiz stored under the step's index.
	/// </summary>
	private QuestStepData JsonToQuestStepData(string str)
	{
		JSONObject jSONObject = new JSONObject(str);
		QuestStepData questStepData = new QuestStepData();
		questStepData.stepNum = (int)jSONObject.GetField("QUESTSTEP_NUM").n;
		questStepData.questStepList = new ArrayList(questStepData.stepNum);
		for (int i = 0; i < questStepData.stepNum; i++)
		{
			QuestStep questStep = new QuestStep();
			questStep.type = (int)jSONObject.GetField("QUESTSTEP_TYPE" + i).n;
			questStep.val = (int)jSONObject.GetField("QUESTSTEP_VAL" + i).n;
			int num = (int)jSONObject.GetField("ENEMY_NUM" + i).n;
			if (num != 0)
			{
				questStep.battleEnemyData = new BattleEnemyData();
				questStep.battleEnemyData.enemyDataList = new ArrayList(num);
				questStep.dropEnemyId = (int)jSONObject.GetField("DROP_ENEMYID" + i).n;
				for (int j = 0; j < num; j++)
				{
					// Enemy keys are prefixed with step and enemy index. For example, the second
					// enemy of step 0 uses keys starting "0ENEMY1".
					questStep.battleEnemyData.enemyDataList.Add(this.GetEnemyDataByJson(jSONObject, i + "ENEMY" + j));
				}
			}
			else
			{
				questStep.battleEnemyData = null;
			}
			int num2 = (int)jSONObject.GetField("TREASUREQUIZ" + i).n;
			if (num2 == 1)
			{
				QuizData quizData = new QuizData();
				this.GetQuizDataByJson(jSONObject, ref quizData, i);
				questStep.treasureQuizData = quizData;
			}
			else
			{
				questStep.treasureQuizData = null;
			}
			questStepData.questStepList.Add(questStep);
		}
		return questStepData;
	}
	/// <summary>
	/// Returns null when no quest step data is set, and SaveQuestData then keeps the previous blob.
	/// </summary>
	private JSONObject QuestStepDataToJson()
	{
		QuestStepData currentQuestStepData = GameManager.GetInstance().GetCurrentQuestStepData();
		if (currentQuestStepData == null)
		{
			return null;
		}
		JSONObject jSONObject = new JSONObject(JSONObject.Type.OBJECT);
		jSONObject.AddField("QUESTSTEP_NUM", currentQuestStepData.questStepList.Count);
		for (int i = 0; i < currentQuestStepData.questStepList.Count; i++)
		{
			QuestStep questStep = (QuestStep)currentQuestStepData.questStepList[i];
			jSONObject.AddField("QUESTSTEP_TYPE" + i, questStep.type);
			jSONObject.AddField("QUESTSTEP_VAL" + i, questStep.val);
			if (questStep.battleEnemyData != null)
			{
				jSONObject.AddField("ENEMY_NUM" + i, questStep.battleEnemyData.enemyDataList.Count);
				jSONObject.AddField("DROP_ENEMYID" + i, questStep.dropEnemyId);
				for (int j = 0; j < questStep.battleEnemyData.enemyDataList.Count; j++)
				{
					EnemyData enemy = (EnemyData)questStep.battleEnemyData.enemyDataList[j];
					this.SetEnemyDataToJson(jSONObject, enemy, i + "ENEMY" + j);
				}
			}
			else
			{
				jSONObject.AddField("ENEMY_NUM" + i, 0);
			}
			if (questStep.treasureQuizData != null)
			{
				jSONObject.AddField("TREASUREQUIZ" + i, 1);
				this.SetQuizDataToJson(jSONObject, questStep.treasureQuizData, i);
			}
			else
			{
				jSONObject.AddField("TREASUREQUIZ" + i, 0);
			}
		}
		return jSONObject;
	}
	private void SetEnemyDataToJson(JSONObject json, EnemyData enemy, string key)
	{
		json.AddField(key + "ID", enemy.id);
		json.AddField(key + "NAME", enemy.name);
		json.AddField(key + "MAXHP", enemy.hp);
		// Negative current HP and turn values are saved as 0.
		json.AddField(key + "HP", Mathf.Max(enemy.currentHp, 0));
		json.AddField(key + "TURN", enemy.turn);
		json.AddField(key + "CTURN", Mathf.Max(enemy.currentTurn, 0));
		json.AddField(key + "ATTR", enemy.attr);
		json.AddField(key + "ATTACK", enemy.attack);
		json.AddField(key + "TEXNAME", enemy.middleImg);
		json.AddField(key + "BREEDNUM", enemy.breedNum);
		json.AddField(key + "BREEDNAME", enemy.breedName);
		json.AddField(key + "TARGET", enemy.target);
		json.AddField(key + "STATUS", (int)enemy.status);
		if (enemy.skill != null)
		{
			json.AddField(key + "SKILL", enemy.skill.ToJson());
		}
		if (enemy.ai != null)
		{
			json.AddField(key + "AI", enemy.ai.ToJson());
		}
	}
	/// <summary>
	/// ID, NAME, MAXHP, HP, TURN, CTURN, ATTR, ATTACK and TEXNAME are required. STATUS, SKILL, AI,
	/// BREEDNUM and BREEDNAME are optional, so saves lacking them still load.
	/// </summary>
	private EnemyData GetEnemyDataByJson(JSONObject json, string key)
	{
		EnemyData enemyData = new EnemyData();
		enemyData.id = (int)json.GetField(key + "ID").n;
		enemyData.name = json.GetField(key + "NAME").str;
		enemyData.hp = (int)json.GetField(key + "MAXHP").n;
		enemyData.currentHp = (int)json.GetField(key + "HP").n;
		enemyData.turn = (int)json.GetField(key + "TURN").n;
		enemyData.currentTurn = (int)json.GetField(key + "CTURN").n;
		enemyData.attr = (int)json.GetField(key + "ATTR").n;
		enemyData.attack = (int)json.GetField(key + "ATTACK").n;
		enemyData.middleImg = json.GetField(key + "TEXNAME").str;
		// Without STATUS, the status falls back to Enemy.Status.None.
		if (json.HasField(key + "STATUS"))
		{
			enemyData.status = (Enemy.Status)json.GetField(key + "STATUS").n;
		}
		else
		{
			enemyData.status = Enemy.Status.None;
		}
		if (json.HasField(key + "SKILL"))
		{
			enemyData.skill = new EnemySkillData();
			enemyData.skill.json2Skill(json.GetField(key + "SKILL"));
		}
		if (json.HasField(key + "AI"))
		{
			enemyData.ai = new EnemyAIData();
			enemyData.ai.json2EnemyAIData(json.GetField(key + "AI"));
		}
		if (json.HasField(key + "BREEDNUM"))
		{
			enemyData.breedNum = (int)json.GetField(key + "BREEDNUM").n;
		}
		if (json.HasField(key + "BREEDNAME"))
		{
			enemyData.breedName = json.GetField(key + "BREEDNAME").str;
		}
		// If reading TARGET throws, the error is logged and the target falls back to 0 instead of
		// failing the whole load.
		try
		{
			enemyData.target = (int)json.GetField(key + "TARGET").n;
		}
		catch (Exception exception)
		{
			Debug.LogError(exception.Message);
			enemyData.target = 0;
		}
		return enemyData;
	}
	/// <summary>
	/// Reads the quest definition back. The required fields throw when absent, while the boss type,
	/// time zones and weather default to 0 and the talk fields are optional.
	/// </summary>
	private QuestData JsonToQuestData(string str)
	{
		JSONObject jSONObject = new JSONObject(str);
		QuestData questData = new QuestData();
		questData.id = (int)jSONObject.GetField("QUEST_ID").n;
		questData.title = jSONObject.GetField("QUEST_TITLE").str;
		questData.progressMsg1 = (int)jSONObject.GetField("QUEST_PROGRESS1").n;
		questData.progressMsg2 = (int)jSONObject.GetField("QUEST_PROGRESS2").n;
		questData.msg1 = jSONObject.GetField("QUEST_PROMES1").str;
		questData.msg2 = jSONObject.GetField("QUEST_PROMES2").str;
		questData.b_modelType = (int)jSONObject.GetField("QUEST_BMODEL").n;
		questData.d_modelType = (int)jSONObject.GetField("QUEST_DMODEL").n;
		questData.stageTitle = jSONObject.GetField("STAGE_TITLE").str;
		questData.bgmId = (int)jSONObject.GetField("QUEST_BGMID").n;
		questData.bossType = jSONObject.GetInt("QUEST_BOSS_TYPE", 0);
		questData.bTexNum = (int)jSONObject.GetField("QUEST_BTNUM").n;
		// Writes into b_texture by index, so QuestData must provide an array at least bTexNum
		// long.
		for (int i = 0; i < questData.bTexNum; i++)
		{
			questData.b_texture[i] = jSONObject.GetField("QUEST_BTEX" + i).str;
		}
		questData.b_TimeZone = (QuestData.TimeZone)jSONObject.GetInt("QUEST_BTIME", 0);
		questData.b_Weather = (QuestData.Weather)jSONObject.GetInt("QUEST_BWEATHER", 0);
		questData.dTexNum = (int)jSONObject.GetField("QUEST_DTNUM").n;
		for (int j = 0; j < questData.dTexNum; j++)
		{
			questData.d_texture[j] = jSONObject.GetField("QUEST_DTEX" + j).str;
		}
		questData.d_TimeZone = (QuestData.TimeZone)jSONObject.GetInt("QUEST_DTIME", 0);
		questData.d_Weather = (QuestData.Weather)jSONObject.GetInt("QUEST_DWEATHER", 0);
		if (jSONObject.HasField("QUEST_TALK_TEXT1"))
		{
			questData.talkText1 = jSONObject.GetField("QUEST_TALK_TEXT1").str;
		}
		if (jSONObject.HasField("QUEST_TALK_IMG1"))
		{
			questData.talkImg1 = jSONObject.GetField("QUEST_TALK_IMG1").str;
		}
		if (jSONObject.HasField("QUEST_TALK_TEXT2"))
		{
			questData.talkText2 = jSONObject.GetField("QUEST_TALK_TEXT2").str;
		}
		if (jSONObject.HasField("QUEST_TALK_IMG2"))
		{
			questData.talkImg2 = jSONObject.GetField("QUEST_TALK_IMG2").str;
		}
		if (jSONObject.HasField("QUEST_TALK_TEXT3"))
		{
			questData.talkText3 = jSONObject.GetField("QUEST_TALK_TEXT3").str;
		}
		if (jSONObject.HasField("QUEST_TALK_IMG3"))
		{
			questData.talkImg3 = jSONObject.GetField("QUEST_TALK_IMG3").str;
		}
		if (jSONObject.HasField("QUEST_TALK_TEXT4"))
		{
			questData.talkText4 = jSONObject.GetField("QUEST_TALK_TEXT4").str;
		}
		if (jSONObject.HasField("QUEST_TALK_IMG4"))
		{
			questData.talkImg4 = jSONObject.GetField("QUEST_TALK_IMG4").str;
		}
		return questData;
	}
	private JSONObject QuestDataToJson()
	{
		JSONObject jSONObject = new JSONObject(JSONObject.Type.OBJECT);
		QuestData currentQuestData = GameManager.GetInstance().GetCurrentQuestData();
		jSONObject.AddField("QUEST_ID", currentQuestData.id);
		jSONObject.AddField("QUEST_TITLE", currentQuestData.title);
		jSONObject.AddField("QUEST_PROGRESS1", currentQuestData.progressMsg1);
		jSONObject.AddField("QUEST_PROGRESS2", currentQuestData.progressMsg2);
		jSONObject.AddField("QUEST_PROMES1", currentQuestData.msg1);
		jSONObject.AddField("QUEST_PROMES2", currentQuestData.msg2);
		jSONObject.AddField("QUEST_BMODEL", currentQuestData.b_modelType);
		jSONObject.AddField("QUEST_DMODEL", currentQuestData.d_modelType);
		jSONObject.AddField("STAGE_TITLE", currentQuestData.stageTitle);
		jSONObject.AddField("QUEST_BGMID", currentQuestData.bgmId);
		jSONObject.AddField("QUEST_BOSS_TYPE", currentQuestData.bossType);
		jSONObject.AddField("QUEST_BTNUM", currentQuestData.bTexNum);
		for (int i = 0; i < currentQuestData.bTexNum; i++)
		{
			jSONObject.AddField("QUEST_BTEX" + i, currentQuestData.b_texture[i]);
		}
		jSONObject.AddField("QUEST_BTIME", (int)currentQuestData.b_TimeZone);
		jSONObject.AddField("QUEST_BWEATHER", (int)currentQuestData.b_Weather);
		jSONObject.AddField("QUEST_DTNUM", currentQuestData.dTexNum);
		for (int j = 0; j < currentQuestData.dTexNum; j++)
		{
			jSONObject.AddField("QUEST_DTEX" + j, currentQuestData.d_texture[j]);
		}
		jSONObject.AddField("QUEST_DTIME", (int)currentQuestData.d_TimeZone);
		jSONObject.AddField("QUEST_DWEATHER", (int)currentQuestData.d_Weather);
		// Null talk texts and images are stored as empty strings, so JsonToQuestData always finds
		// the fields.
		string text = currentQuestData.talkText1 ?? string.Empty;
		string text2 = currentQuestData.talkText2 ?? string.Empty;
		string text3 = currentQuestData.talkText3 ?? string.Empty;
		string text4 = currentQuestData.talkText4 ?? string.Empty;
		string text5 = currentQuestData.talkImg1 ?? string.Empty;
		string text6 = currentQuestData.talkImg2 ?? string.Empty;
		string text7 = currentQuestData.talkImg3 ?? string.Empty;
		string text8 = currentQuestData.talkImg4 ?? string.Empty;
		jSONObject.AddField("QUEST_TALK_TEXT1", text);
		jSONObject.AddField("QUEST_TALK_IMG1", text5);
		jSONObject.AddField("QUEST_TALK_TEXT2", text2);
		jSONObject.AddField("QUEST_TALK_IMG2", text6);
		jSONObject.AddField("QUEST_TALK_TEXT3", text3);
		jSONObject.AddField("QUEST_TALK_IMG3", text7);
		jSONObject.AddField("QUEST_TALK_TEXT4", text4);
		jSONObject.AddField("QUEST_TALK_IMG4", text8);
		return jSONObject;
	}
	/// <summary>
	/// Reads LOG_NUM entries back into QuizLogData. Any missing indexed field throws to
	/// LoadQuestData.
	/// </summary>
	private ArrayList JsonToQuizLog(string str)
	{
		JSONObject jSONObject = new JSONObject(str);
		int num = (int)jSONObject.GetField("LOG_NUM").n;
		ArrayList arrayList = new ArrayList();
		for (int i = 0; i < num; i++)
		{
			QuizLogData value = new QuizLogData((int)jSONObject.GetField("USER_ID" + i).n, (int)jSONObject.GetField("QUIZ_ID" + i).n, (int)jSONObject.GetField("QUIZ_TYPE" + i).n, (int)jSONObject.GetField("QUIZ_GENRE" + i).n, (int)jSONObject.GetField("QUIZ_RESULT" + i).n);
			arrayList.Add(value);
		}
		return arrayList;
	}
	private JSONObject QuizLogToJson()
	{
		JSONObject jSONObject = new JSONObject(JSONObject.Type.OBJECT);
		jSONObject.AddField("LOG_NUM", this.quizLog.Count);
		for (int i = 0; i < this.quizLog.Count; i++)
		{
			QuizLogData quizLogData = (QuizLogData)this.quizLog[i];
			jSONObject.AddField("USER_ID" + i, quizLogData.userId);
			jSONObject.AddField("QUIZ_ID" + i, quizLogData.quizId);
			jSONObject.AddField("QUIZ_TYPE" + i, quizLogData.quizType);
			jSONObject.AddField("QUIZ_GENRE" + i, quizLogData.genre);
			jSONObject.AddField("QUIZ_RESULT" + i, quizLogData.result);
		}
		return jSONObject;
	}
	/// <summary>
	/// Stores all decks as JSON compressed with zlib and encoded in Base64. The main deck number
	/// and maximum deck count are saved only when deck data exists.
	/// </summary>
	public void SaveMultiDeckData()
	{
		JSONObject jSONObject = this.UserMultiDeckDataToJson();
		if (jSONObject != null)
		{
			byte[] bytes = ZlibStream.CompressString(jSONObject.print());
			string value = Convert.ToBase64String(bytes);
			Game.SaveData.SetString("MULTI_DECK_DATA", value);
			Game.SaveData.SetInt("MAIN_DECK_NO_DATA", GameManager.GetInstance().GetMainDeckNo());
			Game.SaveData.SetInt("MAX_DECK_NUM_DATA", GameManager.GetInstance().GetMaxDeckNum());
		}
	}
	/// <summary>
	/// Reverses SaveMultiDeckData: Base64 decode, zlib decompress, parse. Nothing is restored when
	/// the key is empty.
	/// </summary>
	private void LoadMultiDeckData()
	{
		string @string = Game.SaveData.GetString("MULTI_DECK_DATA", string.Empty);
		if (!string.IsNullOrEmpty(@string))
		{
			byte[] value = Convert.FromBase64String(@string);
			string text = ZlibStream.UncompressString(value);
			UserDeckData[][] array = this.JsonToUserMultiDeckData(new JSONObject(text));
			GameManager.GetInstance().SetUserMultiDeckData(array);
			GameManager.GetInstance().SetMainDeckNo(Game.SaveData.GetInt("MAIN_DECK_NO_DATA", 0));
			GameManager.GetInstance().SetMaxDeckNum(Game.SaveData.GetInt("MAX_DECK_NUM_DATA", 0));
		}
	}
	/// <summary>
	/// Produces a JSON array of arrays, one inner array per deck, or null when GameManager has no
	/// multi-deck data.
	/// </summary>
	private JSONObject UserMultiDeckDataToJson()
	{
		JSONObject jSONObject = new JSONObject(JSONObject.Type.ARRAY);
		UserDeckData[][] userMultiDeckData = GameManager.GetInstance().GetUserMultiDeckData();
		if (userMultiDeckData == null)
		{
			return null;
		}
		UserDeckData[][] array = userMultiDeckData;
		for (int i = 0; i < array.Length; i++)
		{
			UserDeckData[] array2 = array[i];
			JSONObject jSONObject2 = new JSONObject(JSONObject.Type.ARRAY);
			UserDeckData[] array3 = array2;
			for (int j = 0; j < array3.Length; j++)
			{
				UserDeckData userDeckData = array3[j];
				jSONObject2.Add(userDeckData.UserDeckDataToJson());
			}
			jSONObject.Add(jSONObject2);
		}
		return jSONObject;
	}
	/// <summary>
	/// Each inner JSON array becomes one UserDeckData array, in the same order, giving a jagged
	/// array that matches the saved shape.
	/// </summary>
	private UserDeckData[][] JsonToUserMultiDeckData(JSONObject decksJson)
	{
		ArrayList list = decksJson.list;
		List<UserDeckData[]> list2 = new List<UserDeckData[]>();
		foreach (JSONObject json in list)
		{
			ArrayList list3 = json.list;
			List<UserDeckData> list4 = new List<UserDeckData>();
			foreach (JSONObject json2 in list3)
			{
				UserDeckData userDeckData = new UserDeckData();
				userDeckData.json2UserDeck(json2);
				list4.Add(userDeckData);
			}
			list2.Add(list4.ToArray());
		}
		return list2.ToArray();
	}
	/// <summary>
	/// Reads USER_DECK_LENGTH, defaulting to 0, and then that many cards under indexes 0 to n-1.
	/// The helper stored at index 5 is not part of this list.
	/// </summary>
	private ArrayList JsonToUserDeckDataList(string str)
	{
		JSONObject jSONObject = new JSONObject(str);
		if (jSONObject == null)
		{
			return null;
		}
		int @int = this.JsonToInt(jSONObject.GetField("USER_DECK_LENGTH"), 0);
		ArrayList arrayList = new ArrayList(@int);
		for (int i = 0; i < @int; i++)
		{
			arrayList.Add(this.GetUserDeckDataByJson(i, jSONObject));
		}
		return arrayList;
	}
	private UserDeckData JsonToHelperData(string str)
	{
		JSONObject jSONObject = new JSONObject(str);
		if (jSONObject.GetField("HELPER").n == 1.0)
		{
			return this.GetUserDeckDataByJson(5, jSONObject);
		}
		return null;
	}
	/// <summary>
	/// Reads one card's fields with suffix i. ID, HEALTH, HP, ATTACK, ATTR, SP_TURN, the texture
	/// names and the skill flags must exist. The breed, rarity and some skill parameters default
	/// when absent.
	/// </summary>
	private UserDeckData GetUserDeckDataByJson(int i, JSONObject json)
	{
		UserDeckData userDeckData = new UserDeckData();
		userDeckData.id = (int)json.GetField("ID" + i).n;
		userDeckData.health = (XorInt)(int)json.GetField("HEALTH" + i).n;
		userDeckData.currentHp = (XorInt)(int)json.GetField("HP" + i).n;
		userDeckData.attack = (XorInt)(int)json.GetField("ATTACK" + i).n;
		userDeckData.attr = (int)json.GetField("ATTR" + i).n;
		userDeckData.currentSPTurn = (XorInt)(int)json.GetField("SP_TURN" + i).n;
		userDeckData.smallImg = json.GetField("STEX_NAME" + i).str;
		userDeckData.bigImg = json.GetField("BTEX_NAME" + i).str;
		userDeckData.breedName = json.GetString("BREED_NAME" + i, string.Empty);
		userDeckData.breedNum = json.GetInt("BREED_NUM" + i, 0);
		userDeckData.rarity = json.GetInt("RARITY" + i, 0);
		// A flag of 1 rebuilds the answer skill, and any other value leaves it null. The special
		// skill below follows the same rule.
		if (json.GetField("ANSWERSKILL" + i).n == 1.0)
		{
			userDeckData.answerSkillData = new SkillData();
			userDeckData.answerSkillData.id = (int)json.GetField("AS_ID" + i).n;
			userDeckData.answerSkillData.name = json.GetField("AS_NAME" + i).str;
			userDeckData.answerSkillData.text = json.GetField("AS_TEXT" + i).str;
			userDeckData.answerSkillData.type = (int)json.GetField("AS_TYPE" + i).n;
			userDeckData.answerSkillData.comboNum = this.JsonToInt(json.GetField("AS_COMBONUM" + i), 0);
			userDeckData.answerSkillData.paramType = (int)json.GetField("AS_PARAMTYPE" + i).n;
			userDeckData.answerSkillData.param = (int)json.GetField("AS_PARAM" + i).n;
			userDeckData.answerSkillData.param2 = this.JsonToInt(json.GetField("AS_PARAM_2_" + i), 0);
			userDeckData.answerSkillData.param3 = this.JsonToInt(json.GetField("AS_PARAM_3_" + i), 0);
			userDeckData.answerSkillData.param4 = this.JsonToInt(json.GetField("AS_PARAM_4_" + i), 0);
			userDeckData.answerSkillData.param5 = this.JsonToInt(json.GetField("AS_PARAM_5_" + i), 0);
			userDeckData.answerSkillData.param6 = this.JsonToInt(json.GetField("AS_PARAM_6_" + i), 0);
			userDeckData.answerSkillData.target = (int)json.GetField("AS_TARGET" + i).n;
			userDeckData.answerSkillData.fire = (int)json.GetField("AS_FIRE" + i).n;
			userDeckData.answerSkillData.water = (int)json.GetField("AS_WATER" + i).n;
			userDeckData.answerSkillData.thunder = (int)json.GetField("AS_THUNDER" + i).n;
			userDeckData.answerSkillData.timing = (XorInt)(int)json.GetField("AS_TIME" + i).n;
		}
		else
		{
			userDeckData.answerSkillData = null;
		}
		if ((int)json.GetField("SPECIALSKILL" + i).n == 1)
		{
			userDeckData.spSkillData = new SkillData();
			userDeckData.spSkillData.id = (int)json.GetField("SS_ID" + i).n;
			userDeckData.spSkillData.name = json.GetField("SS_NAME" + i).str;
			userDeckData.spSkillData.text = json.GetField("SS_TEXT" + i).str;
			userDeckData.spSkillData.type = (int)json.GetField("SS_TYPE" + i).n;
			userDeckData.spSkillData.comboNum = this.JsonToInt(json.GetField("SS_COMBONUM" + i), 0);
			userDeckData.spSkillData.paramType = (int)json.GetField("SS_PARAMTYPE" + i).n;
			userDeckData.spSkillData.param = (int)json.GetField("SS_PARAM" + i).n;
			userDeckData.spSkillData.param2 = this.JsonToInt(json.GetField("SS_PARAM_2_" + i), 0);
			userDeckData.spSkillData.param3 = this.JsonToInt(json.GetField("SS_PARAM_3_" + i), 0);
			userDeckData.spSkillData.param4 = this.JsonToInt(json.GetField("SS_PARAM_4_" + i), 0);
			userDeckData.spSkillData.param5 = this.JsonToInt(json.GetField("SS_PARAM_5_" + i), 0);
			userDeckData.spSkillData.param6 = this.JsonToInt(json.GetField("SS_PARAM_6_" + i), 0);
			userDeckData.spSkillData.target = (int)json.GetField("SS_TARGET" + i).n;
			userDeckData.spSkillData.fire = (int)json.GetField("SS_FIRE" + i).n;
			userDeckData.spSkillData.water = (int)json.GetField("SS_WATER" + i).n;
			userDeckData.spSkillData.thunder = (int)json.GetField("SS_THUNDER" + i).n;
			userDeckData.spSkillData.timing = (XorInt)(int)json.GetField("SS_TIME" + i).n;
		}
		else
		{
			userDeckData.spSkillData = null;
		}

		// Awake skills are optional. They stay null unless HASAWAKESKILLS is present and equal to
		// 1.
		userDeckData.AwakeSkills = null;
		if (json.HasField("HASAWAKESKILLS" + i) && (int)json.GetField("HASAWAKESKILLS" + i).n == 1)
		{
			ArrayList list = json.GetField("AWAKESKILLS" + i).list;
			List<SkillData> list2 = new List<SkillData>();
			foreach (JSONObject json2 in list)
			{
				SkillData skillData = new SkillData();
				skillData.json2Skill(json2);
				list2.Add(skillData);
			}
			userDeckData.AwakeSkills = list2.ToArray();
			userDeckData.awakeSkillLevel = json.GetInt("AWAKESKILLLEVEL" + i, 0);
		}

		return userDeckData;
	}
	/// <summary>
	/// Stores the deck under indexes 0 to n-1 and the helper under the fixed index 5 with a HELPER
	/// flag. Deck entries must therefore stay at indexes 0 to 4, or they share keys with the
	/// helper.
	/// </summary>
	private JSONObject UserDeckDataListToJSON(bool is_quest_start_save)
	{
		ArrayList userDeckDataList = GameManager.GetInstance().GetUserDeckDataList();
		if (userDeckDataList == null)
		{
			return null;
		}
		JSONObject jSONObject = new JSONObject(JSONObject.Type.OBJECT);
		jSONObject.AddField("USER_DECK_LENGTH", userDeckDataList.Count);
		for (int i = 0; i < userDeckDataList.Count; i++)
		{
			UserDeckData tmp = (UserDeckData)userDeckDataList[i];
			this.SetDeckCardToJSon(jSONObject, i, tmp, is_quest_start_save);
		}
		UserCardData currentHelper = GameManager.GetInstance().currentHelper;
		if (currentHelper != null)
		{
			jSONObject.AddField("HELPER", 1);
			this.SetDeckCardToJSon(jSONObject, 5, currentHelper, is_quest_start_save);
		}
		else
		{
			jSONObject.AddField("HELPER", 0);
		}
		return jSONObject;
	}
	/// <summary>
	/// With is_encryption set, HEALTH and ATTACK pass through GetEncryptionInt. Every other field
	/// is stored as is.
	/// </summary>
	private void SetDeckCardToJSon(JSONObject json, int i, UserDeckData tmp, bool is_encryption)
	{
		json.AddField("ID" + i, tmp.id);
		json.AddField("HEALTH" + i, (!is_encryption) ? (int)tmp.health : PlayersStatus.GetEncryptionInt((int)tmp.health));
		json.AddField("HP" + i, (int)tmp.currentHp);
		json.AddField("ATTACK" + i, (!is_encryption) ? (int)tmp.attack : PlayersStatus.GetEncryptionInt((int)tmp.attack));
		json.AddField("ATTR" + i, tmp.attr);
		json.AddField("SP_TURN" + i, (int)tmp.currentSPTurn);
		json.AddField("STEX_NAME" + i, tmp.smallImg);
		json.AddField("BTEX_NAME" + i, tmp.bigImg);
		json.AddField("BREED_NAME" + i, tmp.breedName);
		json.AddField("BREED_NUM" + i, tmp.breedNum);
		json.AddField("RARITY" + i, tmp.rarity);
		if (tmp.answerSkillData != null)
		{
			json.AddField("ANSWERSKILL" + i, 1);
			json.AddField("AS_ID" + i, tmp.answerSkillData.id);
			json.AddField("AS_NAME" + i, tmp.answerSkillData.name);
			json.AddField("AS_TEXT" + i, tmp.answerSkillData.text);
			json.AddField("AS_TYPE" + i, tmp.answerSkillData.type);
			json.AddField("AS_COMBONUM" + i, tmp.answerSkillData.comboNum);
			json.AddField("AS_PARAMTYPE" + i, tmp.answerSkillData.paramType);
			json.AddField("AS_PARAM" + i, tmp.answerSkillData.param);
			json.AddField("AS_PARAM_2_" + i, tmp.answerSkillData.param2);
			json.AddField("AS_PARAM_3_" + i, tmp.answerSkillData.param3);
			json.AddField("AS_PARAM_4_" + i, tmp.answerSkillData.param4);
			json.AddField("AS_PARAM_5_" + i, tmp.answerSkillData.param5);
			json.AddField("AS_PARAM_6_" + i, tmp.answerSkillData.param6);
			json.AddField("AS_TARGET" + i, tmp.answerSkillData.target);
			json.AddField("AS_FIRE" + i, tmp.answerSkillData.fire);
			json.AddField("AS_WATER" + i, tmp.answerSkillData.water);
			json.AddField("AS_THUNDER" + i, tmp.answerSkillData.thunder);
			json.AddField("AS_TIME" + i, (int)tmp.answerSkillData.timing);
		}
		else
		{
			json.AddField("ANSWERSKILL" + i, 0);
		}
		if (tmp.spSkillData != null)
		{
			json.AddField("SPECIALSKILL" + i, 1);
			json.AddField("SS_ID" + i, tmp.spSkillData.id);
			json.AddField("SS_NAME" + i, tmp.spSkillData.name);
			json.AddField("SS_TEXT" + i, tmp.spSkillData.text);
			json.AddField("SS_TYPE" + i, tmp.spSkillData.type);
			json.AddField("SS_COMBONUM" + i, tmp.spSkillData.comboNum);
			json.AddField("SS_PARAMTYPE" + i, tmp.spSkillData.paramType);
			json.AddField("SS_PARAM" + i, tmp.spSkillData.param);
			json.AddField("SS_PARAM_2_" + i, tmp.spSkillData.param2);
			json.AddField("SS_PARAM_3_" + i, tmp.spSkillData.param3);
			json.AddField("SS_PARAM_4_" + i, tmp.spSkillData.param4);
			json.AddField("SS_PARAM_5_" + i, tmp.spSkillData.param5);
			json.AddField("SS_PARAM_6_" + i, tmp.spSkillData.param6);
			json.AddField("SS_TARGET" + i, tmp.spSkillData.target);
			json.AddField("SS_FIRE" + i, tmp.spSkillData.fire);
			json.AddField("SS_WATER" + i, tmp.spSkillData.water);
			json.AddField("SS_THUNDER" + i, tmp.spSkillData.thunder);
			json.AddField("SS_TIME" + i, (int)tmp.spSkillData.timing);
		}
		else
		{
			json.AddField("SPECIALSKILL" + i, 0);
		}
		if (tmp.AwakeSkills != null)
		{
			json.AddField("HASAWAKESKILLS" + i, 1);
			JSONObject jSONObject = new JSONObject(JSONObject.Type.ARRAY);
			SkillData[] awakeSkills = tmp.AwakeSkills;
			for (int j = 0; j < awakeSkills.Length; j++)
			{
				SkillData skillData = awakeSkills[j];
				jSONObject.Add(skillData.ToJson());
			}
			json.AddField("AWAKESKILLS" + i, jSONObject);
			json.AddField("AWAKESKILLLEVEL" + i, tmp.awakeSkillLevel);
		}
		else
		{
			json.AddField("HASAWAKESKILLS" + i, 0);
		}
	}
	/// <summary>
	/// Writes QUIZ_LENGTH plus each quiz under its index, or returns null when there is no current
	/// quiz list.
	/// </summary>
	private JSONObject QuizDataListToJson()
	{
		ArrayList currentQuizDataList = GameManager.GetInstance().GetCurrentQuizDataList();
		if (currentQuizDataList == null)
		{
			return null;
		}
		JSONObject jSONObject = new JSONObject(JSONObject.Type.OBJECT);
		jSONObject.AddField("QUIZ_LENGTH", currentQuizDataList.Count);
		for (int i = 0; i < currentQuizDataList.Count; i++)
		{
			QuizData tmp = (QuizData)currentQuizDataList[i];
			this.SetQuizDataToJson(jSONObject, tmp, i);
		}
		return jSONObject;
	}
	/// <summary>
	/// Reads QUIZ_LENGTH quizzes back. That field is required, while the quiz fields themselves
	/// default through JsonToInt and JsonToString.
	/// </summary>
	private ArrayList JsonToQuizDataList(string str)
	{
		JSONObject jSONObject = new JSONObject(str);
		int num = (int)jSONObject.GetField("QUIZ_LENGTH").n;
		ArrayList arrayList = new ArrayList(num);
		for (int i = 0; i < num; i++)
		{
			QuizData tmp = new QuizData();
			this.GetQuizDataByJson(jSONObject, ref tmp, i);
			arrayList.Add(tmp);
		}
		return arrayList;
	}
	/// <summary>
	/// Returns the default only when the field is missing (null). A present field is truncated from
	/// its double value.
	/// </summary>
	private int JsonToInt(JSONObject j, int default_value)
	{
		if (j == null)
		{
			return default_value;
		}
		return (int)j.n;
	}
	private float JsonToFloat(JSONObject j, float default_value)
	{
		if (j == null)
		{
			return default_value;
		}
		return (float)j.n;
	}
	private string JsonToString(JSONObject j, string default_value)
	{
		if (j == null)
		{
			return default_value;
		}
		return j.str;
	}
	/// <summary>
	/// Writes one quiz under suffix i. Answers are keyed "ANSWER" + i + "_" + j, so quiz 1's third
	/// answer is ANSWER1_2.
	/// </summary>
	private void SetQuizDataToJson(JSONObject json, QuizData tmp, int i)
	{
		json.AddField("ID" + i, tmp.id);
		json.AddField("STATE" + i, (int)tmp.state);
		json.AddField("GENRE" + i, (int)tmp.genre);
		json.AddField("DIFFICULTY" + i, tmp.difficulty);
		json.AddField("RATIO" + i, tmp.answerRatio);
		json.AddField("LIMIT" + i, tmp.timelimit);
		json.AddField("ATTR" + i, tmp.attr);
		if (tmp.text != null)
		{
			// Line breaks are stored as "@@". GetQuizDataByJson reads TEXT as stored, so restored
			// text keeps the "@@" markers.
			json.AddField("TEXT" + i, tmp.text.Replace("\n", "@@"));
		}
		else
		{
			json.AddField("TEXT" + i, string.Empty);
		}
		// The answer count comes from the array length, so writer and reader rely on QuizData
		// allocating the same number of answers.
		for (int j = 0; j < tmp.answer.Length; j++)
		{
			json.AddField("ANSWER" + i + "_" + j, tmp.answer[j]);
		}
	}
	private void GetQuizDataByJson(JSONObject json, ref QuizData tmp, int i)
	{
		tmp.id = this.JsonToInt(json.GetField("ID" + i), 0);
		tmp.state = (QuizData.State)this.JsonToInt(json.GetField("STATE" + i), 0);
		tmp.genre = (QuizData.Genre)this.JsonToInt(json.GetField("GENRE" + i), 0);
		tmp.difficulty = this.JsonToInt(json.GetField("DIFFICULTY" + i), 0);
		tmp.answerRatio = this.JsonToInt(json.GetField("RATIO" + i), 0);
		tmp.timelimit = this.JsonToInt(json.GetField("LIMIT" + i), 0);
		tmp.text = this.JsonToString(json.GetField("TEXT" + i), string.Empty);
		tmp.attr = this.JsonToInt(json.GetField("ATTR" + i), 0);
		for (int j = 0; j < tmp.answer.Length; j++)
		{
			tmp.answer[j] = this.JsonToString(json.GetField("ANSWER" + i + "_" + j), string.Empty);
		}
	}
	/// <summary>
	/// Stores the current experience on its own key, separate from the quest snapshot.
	/// </summary>
	public void SaveCurrentExp()
	{
		Game.SaveData.SetInt("EXP", this.Exp);
	}
	public int LoadCurrentExp()
	{
		return Game.SaveData.GetInt("EXP", 0);
	}
	/// <summary>
	/// Display settings are stored unencrypted and default to 0.
	/// </summary>
	public void SetCardSortMode(int in_param = 0)
	{
		Game.SaveData.SetIntNotEncrypt("CARD_SORT_MODE", in_param);
	}
	public int GetCardSortMode()
	{
		return Game.SaveData.GetIntNotEncrypt("CARD_SORT_MODE", 0);
	}
	public void SetCardAscendingMode(bool in_param)
	{
		Game.SaveData.SetIntNotEncrypt("CARD_SORT_ASCENDING", (!in_param) ? 0 : 1);
	}
	public bool GetCardAscendingMode()
	{
		return Game.SaveData.GetIntNotEncrypt("CARD_SORT_ASCENDING", 0) == 1;
	}
	public void SetWizMessageDump(string in_param = "")
	{
		Game.SaveData.SetStringNotEncrypt("WIZ_MES_DUMP", in_param);
	}
	public string GetWizMessageDump()
	{
		return Game.SaveData.GetStringNotEncrypt("WIZ_MES_DUMP", string.Empty);
	}
	/// <summary>
	/// Written every second by TimeStamp with the current t_time.
	/// </summary>
	public void SetTimeStamp(int in_param = 0)
	{
		Game.SaveData.SetIntNotEncrypt("TIME_STAMP", in_param);
	}
	public int GetTimeStamp()
	{
		return Game.SaveData.GetIntNotEncrypt("TIME_STAMP", 0);
	}
	/// <summary>
	/// All config flags default to 0 when unset. For BGM, SE and attribute display that value is ON
	/// in their enums, while for the notifications, stopper and gacha-animation skip it is OFF.
	/// </summary>
	public void SetConfigStatus_BGM(int in_param = 0)
	{
		Game.SaveData.SetIntNotEncrypt("BGM_ENABLE", in_param);
	}
	public int GetConfigStatus_BGM()
	{
		return Game.SaveData.GetIntNotEncrypt("BGM_ENABLE", 0);
	}
	public void SetConfigStatus_SE(int in_param = 0)
	{
		Game.SaveData.SetIntNotEncrypt("SE_ENABLE", in_param);
	}
	public int GetConfigStatus_SE()
	{
		return Game.SaveData.GetIntNotEncrypt("SE_ENABLE", 0);
	}
	public void SetConfigStatus_ZOKUSEI(int in_param = 0)
	{
		Game.SaveData.SetIntNotEncrypt("ZOKUSEI_ENABLE", in_param);
	}
	public int GetConfigStatus_ZOKUSEI()
	{
		return Game.SaveData.GetIntNotEncrypt("ZOKUSEI_ENABLE", 0);
	}
	public void SetConfigStatus_STOPPER(int in_param = 0)
	{
		Game.SaveData.SetIntNotEncrypt("STOPPER_ENABLE", in_param);
	}
	public int GetConfigStatus_STOPPER()
	{
		return Game.SaveData.GetIntNotEncrypt("STOPPER_ENABLE", 0);
	}
	public void SetConfigStatus_NOTIFACTIONFULL(int in_param = 0)
	{
		Game.SaveData.SetIntNotEncrypt("NOTIFACTIONFULL_ENABLE", in_param);
	}
	public int GetConfigStatus_NOTIFACTIONFULL()
	{
		return Game.SaveData.GetIntNotEncrypt("NOTIFACTIONFULL_ENABLE", 0);
	}
	public void SetConfigStatus_NOTIFGRIMORE(int in_param = 0)
	{
		Game.SaveData.SetIntNotEncrypt("NOTIFGRIMORE_ENABLE", in_param);
	}
	public int GetConfigStatus_NOTIFGRIMORE()
	{
		return Game.SaveData.GetIntNotEncrypt("NOTIFGRIMORE_ENABLE", 0);
	}
	public void SetConfigStatus_SKIP_GACHA_ANIME(int in_param = 0)
	{
		Game.SaveData.SetIntNotEncrypt("SKIP_GACHA_ANIME", in_param);
	}
	public int GetConfigStatus_SKIP_GACHA_ANIME()
	{
		return Game.SaveData.GetIntNotEncrypt("SKIP_GACHA_ANIME", 0);
	}
	public void SetCardTutorialStatus_Deck(int in_param = 0)
	{
		Game.SaveData.SetIntNotEncrypt("CARD_TUTORIAL_DECK", in_param);
	}
	public int GetCardTutorialStatus_Deck()
	{
		return Game.SaveData.GetIntNotEncrypt("CARD_TUTORIAL_DECK", 0);
	}
	public void SetCardTutorialStatus_PowerUp(int in_param = 0)
	{
		Game.SaveData.SetIntNotEncrypt("CARD_TUTORIAL_POWERUP", in_param);
	}
	public int GetCardTutorialStatus_PowerUp()
	{
		return Game.SaveData.GetIntNotEncrypt("CARD_TUTORIAL_POWERUP", 0);
	}
	public void SetCardTutorialStatus_Sell(int in_param = 0)
	{
		Game.SaveData.SetIntNotEncrypt("CARD_TUTORIAL_SELL", in_param);
	}
	public int GetCardTutorialStatus_Sell()
	{
		return Game.SaveData.GetIntNotEncrypt("CARD_TUTORIAL_SELL", 0);
	}
	public void SetCardTutorialStatus_Evol(int in_param = 0)
	{
		Game.SaveData.SetIntNotEncrypt("CARD_TUTORIAL_EVOL", in_param);
	}
	public int GetCardTutorialStatus_Evol()
	{
		return Game.SaveData.GetIntNotEncrypt("CARD_TUTORIAL_EVOL", 0);
	}
	public Consts.TUTORIAL_ID GetTutorialId()
	{
		return this.TutorialId;
	}
	public int GetTutorialIdSub()
	{
		return this.TutorialIdSub;
	}

	/// <summary>
	/// Records the wanted step and sub-step and the callback. A server request is sent only when id
	/// differs from the current TutorialId; otherwise the step completes locally at once with
	/// result 0.
	/// </summary>
	public void SetTutorialProgress(Consts.TUTORIAL_ID id, int id_sub, PlayersStatus.OnTutorialProgressCompleteDelegate handle = null, bool isRequest = true)
	{
		this.onTutorialProgressCompleteDelegate = handle;
		this.TutorialId_Temp = id;
		this.TutorialIdSub_Temp = id_sub;
		isRequest = (this.TutorialId != id);
		if (isRequest)
		{
			NetworkRequestManager.GetInstance().storeFinishedTutorialStep((int)this.TutorialId_Temp, new NetworkRequestManager.TutorialStepDelegate(this.OnFinishedTutorialStepComplete));
		}
		else
		{
			this.OnFinishedTutorialStepComplete(0);
		}
	}
	/// <summary>
	/// A negative result opens a network error dialog whose callback retries the same stored step.
	/// Otherwise the pending values are committed, the callback runs once and is cleared, and the
	/// bottom menu is refreshed.
	/// </summary>
	private void OnFinishedTutorialStepComplete(int result)
	{
		if (result < 0)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(1, result, delegate(int _result)
			{
				NetworkRequestManager.GetInstance().storeFinishedTutorialStep((int)this.TutorialId_Temp, new NetworkRequestManager.TutorialStepDelegate(this.OnFinishedTutorialStepComplete));
			});
		}
		else
		{
			this.TutorialId = this.TutorialId_Temp;
			this.TutorialIdSub = this.TutorialIdSub_Temp;
			if (this.onTutorialProgressCompleteDelegate != null)
			{
				this.onTutorialProgressCompleteDelegate();
				this.onTutorialProgressCompleteDelegate = null;
			}
			if (EL_Singleton<BottomMenuManager>.GetInstance() != null)
			{
				EL_Singleton<BottomMenuManager>.GetInstance().Refresh();
			}
		}
	}
	public bool isBAN()
	{
		return this.UserStatus == 3;
	}

	/// <summary>
	/// Copies the account-transfer details, turning null strings into empty ones so that the Length
	/// checks in GetAdvancedUserType and GetAdvancedUserAccount cannot fail on null.
	/// </summary>
	public void SetAdvancedUserInfo(AdvancedUserData _advancedUserData)
	{
		if (_advancedUserData == null)
		{
			return;
		}
		googleAccount = ((_advancedUserData.googleAccount != null) ? _advancedUserData.googleAccount : string.Empty);
		isPasswordSet = _advancedUserData.isPasswordSet;
		quizAccount = ((_advancedUserData.email != null) ? _advancedUserData.email : string.Empty);
		secretQuestionType = _advancedUserData.secretQuestionType;
		secretQuestionAnswer = ((_advancedUserData.secretQuestionAnswer != null) ? _advancedUserData.secretQuestionAnswer : string.Empty);

		Debug.Log(googleAccount + "," + isPasswordSet + "," + quizAccount + "," + secretQuestionType);
	}

	/// <summary>
	/// Question types 1 to 4 map to their localized texts. Any other type gives an empty string.
	/// </summary>
	private string getSecretQText(int _status)
	{
		string tmp = string.Empty;
		if (_status == 1) {
			tmp = GameString.GetString("ADVANCED_SECRET_Q1");
		} else if (_status == 2) {
			tmp = GameString.GetString("ADVANCED_SECRET_Q2");
		} else if (_status == 3) {
			tmp = GameString.GetString("ADVANCED_SECRET_Q3");
		} else if (_status == 4) {
			tmp = GameString.GetString("ADVANCED_SECRET_Q4");
		} else {
			tmp = string.Empty;
		}
		return tmp;
	}

	public bool IsAdvancedUser()
	{
		return GetAdvancedUserType() > 0;
	}

	//-1:なし, 3:クイズ引き継ぎ, 4:Google
	public int GetAdvancedUserType()
	{
		if (googleAccount.Length > 0) {
			return 4;
		} else if (quizAccount.Length > 0) {
			return 3;
		}
		return -1;
	}

	//Google引き継ぎであればそのアカウント名を、そうでなければQuiz取引アカウント+重要質問種別/回答（オプション）を返す
	public string GetAdvancedUserAccount(bool addSecretQuestion = true)
	{
		if (googleAccount.Length > 0) {
			return googleAccount;
		}

		// For example, with a quiz account, type 2 and answer "x", the result is the account, a
		// line break, the type-2 question text, a space and "x".
		string ret = quizAccount.Clone() as string;
		if (addSecretQuestion) {
			ret += "\n";
			ret += getSecretQText(secretQuestionType) ?? string.Empty;
			ret += " ";
			ret += secretQuestionAnswer ?? string.Empty;
		}
		return ret;
	}

	public bool IsGoogleAccountPasswordSet()
	{
		return isPasswordSet;
	}

    // ============================================
    // お気に入り関係
    private readonly string FAVORITE_FIRST = "FAVORITE_FIRST";
    private bool isFavoriteFirst = true;

    private readonly string FAVORITE_CARD_PREFIX = "FAVORITE_";

    /// <summary>
    /// Returns true until the FAVORITE_FIRST key exists. After the key is seen once, the cached
    /// flag skips the lookup on later calls.
    /// </summary>
    public bool chkFirstFavorite() {
        if (isFavoriteFirst) {                                 // フラグ確認
            if (!Game.SaveData.HasKey(FAVORITE_FIRST)) {       // いままで保存したことがない
                return true;
            } else {
                isFavoriteFirst = false;
            }
        }
        return false;
    }
    // 初回チュートリアル済み
    public void setFirstFavorite() {
        if (isFavoriteFirst) {                                 // フラグ確認
            isFavoriteFirst = false;
            Game.SaveData.SetIntNotEncrypt(FAVORITE_FIRST, 1);
        }
    }

    // お気に入りチェック
    public bool chkFavoriteCard(int id) {
        // A card counts as favorite if its key exists at all; the stored value is never read.
        if (Game.SaveData.HasKey(FAVORITE_CARD_PREFIX + id.ToString()))
            return true;

        return false;
   }

    // お気に入り設定
    public void setFavoriteCard(int id, bool isFavorite) {
        if (isFavorite) {
            Game.SaveData.SetIntNotEncrypt(FAVORITE_CARD_PREFIX + id.ToString(), 1);
        } else {
            Game.SaveData.DeleteKey(FAVORITE_CARD_PREFIX + id.ToString());
        }
    }


	/// <summary>
	/// Adds 12345 and inverts every bit. For example, 100 gives 12445, which inverts to -12446.
	/// </summary>
	public static int GetEncryptionInt(int target_value)
	{
		return (int)((long)(target_value + 12345) ^ -1L);
	}
	/// <summary>
	/// Reverses GetEncryptionInt by inverting the bits and then subtracting 12345. For example,
	/// -12446 inverts to 12445, and 12445 - 12345 gives 100.
	/// </summary>
	public static int GetDecryptionInt(int target_value)
	{
		return (int)((long)target_value ^ -1L) - 12345;
	}

	/// <summary>
	/// True once the tutorial step has reached or passed EVENT_WIZ_CAT in enum order.
	/// </summary>
	public bool IsActiveLoginQuiz {
		get {
			return GetTutorialId() >= Consts.TUTORIAL_ID.EVENT_WIZ_CAT;
		}
	}

	public bool IsPlayableLoginQuiz {
		get;
		set;
	}

	/// <summary>
	/// Persisted as 1 or 0 in encrypted save data, and read back by IsHoldLoginQuiz.
	/// </summary>
	public void SetHoldLoginQuiz(bool hold)
	{
		Game.SaveData.SetInt("LOGINQUIZ_HOLD", hold ? 1 : 0);
	}

	public bool IsHoldLoginQuiz {
		get {
			return Game.SaveData.GetInt("LOGINQUIZ_HOLD", 0) == 1;
		}
	}

	/// <summary>
	/// The server time advanced by the seconds TimeStamp has counted since the last status update.
	/// </summary>
	public DateTime GetServerTime()
	{
		return ServerTime.AddSeconds((double)t_time);
	}

	/// <summary>
	/// Converts to UTC before computing the Unix time, so the local zone of the device does not
	/// shift the result.
	/// </summary>
	public int GetServerTimeWithUnixTime()
	{
		return Utils.DateTimeToUnixTime(GetServerTime().ToUniversalTime());
	}

	/// <summary>
	/// For BGM, 0 means on, so the unset default of GetConfigStatus_BGM plays music.
	/// </summary>
	public enum BGM_ENABLE
	{
	    ON = 0,
	    OFF = 1,
	}

	/// <summary>
	/// For this flag, 0 means off, and setUserLocalNotifications skips the action-full
	/// notifications while it is 0.
	/// </summary>
	public enum NOTIFACTIONFULL_ENABLE
	{
		OFF = 0,
		ON = 1,
	}

	public enum NOTIFGRIMORE_ENABLE
	{
		OFF = 0,
		ON = 1,
	}

	public delegate void OnTutorialProgressCompleteDelegate();
	public delegate void OnUserStatusDataCompleteDelegate(int result);
	/// <summary>
	/// Form values for registration. Initialize clears name and invite to empty strings.
	/// </summary>
	public struct RegisterUserParam
	{
		public string name;
		public string invite;
		public bool isAgreement;
		public int card_id;
	}
	public enum SE_ENABLE
	{
	    ON = 0,
	    OFF = 1,
	}

	/// <summary>
	/// For this flag, 0 means off, which is the unset default.
	/// </summary>
	public enum SKIP_GACHA_ANIME
	{
	    OFF = 0,
	    ON = 1,
	}

	public enum STOPPER_ENABLE
	{
	    OFF = 0,
	    ON = 1,
	}

	/// <summary>
	/// For attribute display, 0 means on, matching the unset default.
	/// </summary>
	public enum ZOKUSEI_ENABLE
	{
	    ON = 0,
	    OFF = 1,
	}

	// Stored BGM/SE value: CONFIG_ON (1) is the muting setting (BGM_ENABLE.OFF, SE_ENABLE.OFF).
	public enum CONFIG_LATEST { CONFIG_OFF = 0, CONFIG_ON = 1 }
	// The isAndroid flag of the purchase check.
	public enum PURCHASE_OS_PARAM { ANDROID = 1 }
}
