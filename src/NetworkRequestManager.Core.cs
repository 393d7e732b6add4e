/*
 * Runs the registration check and the account sign-in request, and holds the status fields,
 * callback fields and error mapping these requests use. Each request method sets its static status
 * field to REQUEST_READY, stores the caller's callback in a single field, builds an action and
 * calls request2Server. It then wraps the action's WaitForNetworkConnection in an IteratorTasks
 * task, sets SENDING and starts the task as a coroutine on this component. A failed task is turned
 * into a status code by ExceptionHandler and handed to the callback. A reply arrives through the
 * matching recieve method, which calls the callback, clears it and sets RESPONSED, so each stored
 * callback is called at most once.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The core of NetworkRequestManager: the singleton base, status values, stored callbacks and their types,
/// the mapping of transport errors to status codes, and the title/login requests.
/// </summary>
public partial class NetworkRequestManager : EL_Singleton<NetworkRequestManager>
{
	// Status of a request: built, sent, answered. Errors are the negative codes of Game.Error.
	public const int STATUS_PREPARE = 0;
	public const int STATUS_DOING = 1;
	public const int STATUS_DONE = 2;
	/// <summary>
	/// The three sets of status constants all reuse 0, 1 and 2, so a value such as 1 means DOING,
	/// SENDING or OK depending on the set. The request methods here write only REQUEST_READY,
	/// SENDING and RESPONSED, plus error codes.
	/// </summary>
	public const int NETWORKREQUESTSTATUS_REQUEST_READY = 0;
	public const int NETWORKREQUESTSTATUS_SENDING = 1;
	public const int NETWORKREQUESTSTATUS_RESPONSED = 2;
	public const int NETWORKREQUESTSTATUS_RUNNING = 0;
	public const int NETWORKREQUESTSTATUS_OK = 1;
	public const int NETWORKREQUESTSTATUS_RECIEVEDATA = 2;
	/// <summary>
	/// These are cast from Game.Error.Code, so they compare equal to the codes ExceptionHandler
	/// returns for the same errors.
	/// </summary>
	public const int NETWORKREQUESTSTATUS_SYSTEMERROR = (int)Game.Error.Code.NETWORKREQUESTSTATUS_SYSTEMERROR;
	public const int NETWORKREQUESTSTATUS_TIMEOUT = (int)Game.Error.Code.NETWORKREQUESTSTATUS_TIMEOUT;
	public const int NETWORKREQUESTSTATUS_IMAGENOTFOUNDERROR = (int)Game.Error.Code.NETWORKREQUESTSTATUS_IMAGENOTFOUNDERROR;
	// The maintenance code the title screen checks for.
	private const int NETWORKREQUESTSTATUS_MAINTENANCE = -999;

	#region Delegate types
	/// <summary>
	/// Most callbacks take a status code first: the result passed to a recieve method, or
	/// ExceptionHandler's code when the task fails, as checkRegister and authTordenixAccount pass
	/// it.
	/// </summary>
	public delegate void AddFollowUserDelegate(int result, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData, ArrayList friendDataList);
	public delegate void AddFollowUserErrorDelegate(int result);
	public delegate void AreaDataListDelegate(int result, ArrayList areaDataList, ArrayList dungeonDataList, List<BannerData> bannerDataList, PvnEventPresent pvnEventPresent, List<PvnEventPresentPersonalData> personalPresent, PvnEventPresentTotalData totalPresent, DefenceRewardData defenceReward);
	public delegate void AssociateDeviceIdAndWeiboIdDelegate(int result);
	public delegate void AuthQuizAccountDelegate(int result, AdvancedUserData advancedUserData);
	public delegate void BattleLogSendDelegate(int result, RewardData questReward, RewardData stageReward, RewardData areaReward, RewardData treasureReward, RewardAdData adReward, UserStatusData userStatusData, ArrayList levelDataList);
	/// <summary>
	/// The first argument is totalMoney, not a status code; CardCompoErrorDelegate is the type that
	/// takes only a status.
	/// </summary>
	public delegate void CardCompoDelegate(int totalMoney, ComposedCardData composedCardData, ArrayList userCardDataList, ArrayList levelUpInfoDataArray, bool isAwakeSkillUp, int oldAwakeSkillLevel, int newAwakeSkillLevel);
	public delegate void CardCompoErrorDelegate(int result);
	public delegate void CardEvolveDelegate(int result, ComposedCardData composedCardData, ArrayList userCardDataList);
	public delegate void CardEvolveErrorDelegate(int result);
	public delegate void CardNewTagUpdateDelegate(int result, ArrayList userCardDataList);
	public delegate void CardSellDelegate(int result, int totalMoney, ArrayList userCardDataList);
	public delegate void CardSellErrorDelegate(int result);
	public delegate void CatMessageDataListDelegate(ArrayList catMessageDataList);
	public delegate void ChangeQuizAccountPasswordDelegate(int result);
	public delegate void CheckAssociateByDeviceIdDelegate(int result, string deviceId, string weiboId);
	public delegate void CheckAssociateByWeiboIdDelegate(int result, string deviceId, string weiboId);
	public delegate void CheckContinueDelegate(int result, UserStatusData userStatusData);
	public delegate void CheckPurchaseDelegate(int result, AgeLimitData ageLimitData);
	public delegate void CheckRegisteredDelegate(int result, int userId, AdvancedUserData advancedUserData);
	/// <summary>
	/// Unlike the other types here, this one returns a value: given the data holding an image and a
	/// size type, it returns a RequestImageAction.
	/// </summary>
	public delegate RequestImageAction CreateImageRequest(object imgContainingData, int imageSizeType);
	public delegate void CreateQuizAccountDelegate(int result);
	public delegate void DefenderQuestDataDelegate(int result, QuestData questData, List<DefenceQuestMemberData> memberData);
	public delegate void DelegateLogSend(int result, RewardData questReward, RewardData stageReward, RewardData areaReward, RewardData treasureReward, RewardAdData adReward, UserStatusData userStatusData, ArrayList levelDataList, DefenceBattleRewardData battleRewardData);
	public delegate void DelegateRaidStep(int result, QuestStepData questStepData, ArrayList userDeckDataList, ArrayList quizDataList, UserStatusData userStatusData, RaidStepData raidStepData);
	public delegate void DeleteFollowUserDelegate(int result, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData);
	public delegate void DeleteFollowUserErrorDelegate(int result);
	public delegate void FollowerFollowingNumDelegate(int result, FriendTotalNumData friendTotalNumData);
	public delegate void FriendDetailDelegate(int result, UserData userData, UserStatusData userStatusData, ArrayList userDeckDataList, UserBattleRecordData battleRecordData, int followStatus, bool isFollow, bool isFollower, ArrayList greetingList, bool canGreet, bool canMessage, int messageCount);
	public delegate void GachaDataListDelegate(int result, bool isFree, ArrayList gachaDataList, UserStatusData userStatusData, string message, ArrayList bannerDataList, GachaEventData gachaEventData, ArrayList gachaEventList, GachaBoxData gachaBoxData);
	public delegate void GachaExeDelegate(int result, ArrayList userCardDataList, UserStatusData userStatusData, GachaBoxData gachaBoxData);
	public delegate void GoodGenreQuizDelegate(int result, ArrayList quizDataList);
	public delegate void GoogleAuthForIosDelegate(int result, AdvancedUserData advancedUserData);
	public delegate void ImageRequestDelegate(int result);
	public delegate void ListEventDelegate(int result, List<DungeonData> dungeonDataList);
	public delegate void ListEventDungeonDelegate(int result, ArrayList questDataList);
	public delegate void ListFriendDelegate(int result, ArrayList friendDataList, FriendTotalNumData friendTotalNumData);
	public delegate void ListFriendErrorDelegate(int result);
	public delegate void ListPurchaseItemDelegate(int result, List<PurchaseItemData> purchaseItemList, string itemLink);
	public delegate void NewNHashDelegate(int result);
	public delegate void OnRetryRequestImageDelegate();
	public delegate void ParentalPasswordDelegate(int result, UserStatusData userStatusData);
	public delegate void PresentAcceptDelegate(int result, ArrayList presentDataList);
	public delegate void PresentDataListDelegate(int result, int presentCount, int pageCount, ArrayList presentDataList);
	public delegate void PvnLogSendDelegate(int result, RewardData reward, UserStatusData userStatusData, PvnUserResultData pvnUserResultData, ArrayList levelDataList, ArrayList rivalDataList, PvnEvResultData pvnEvResultData);
	public delegate void QuestDataListDelegate(int result, ArrayList questDataList);
	public delegate void QuestStepDataDelegate(int result, QuestStepData questStepData, UserCardData helperLeaderCard, ArrayList userDeckDataList, ArrayList quizDataList, UserStatusData userStatusData, UserStatusData helperStatusData, bool isHelperFollow, bool isHelperFollower, List<DefenceQuestMemberData> questMember);
	public delegate void RecieveImage(int result, int imageSizeType);
	/// <summary>
	/// Delivers all textures at once as an array, whereas RecieveImage reports only a status and a
	/// size type.
	/// </summary>
	public delegate void RecievedAllTextures(int result, Texture2D[] textureArray);
	public delegate void SendMessageDelegate(int result);
	/// <summary>
	/// Besides the texture and the data it belongs to, a setter receives a RecieveImage callback as
	/// its last argument.
	/// </summary>
	public delegate void SetImage(int result, Texture2D texture, object imgContainingData, int imageSizeType, RecieveImage recieveImage);
	public delegate void SetOptionSettingsDelegate(int result);
	public delegate void SetPasswordGoogleAccountDelegate(int result);
	public delegate void StageDataListDelegate(int result, ArrayList stageDataList);
	public delegate void TutorialBossEnemyDelegate(int result, ArrayList userCardDataList, BattleEnemyData battleEnemyData);
	public delegate void TutorialChoosingCardDelegate(int result, ArrayList userCardDataList);
	public delegate void TutorialStepDelegate(int result);
	public delegate void UserCardListDelegate(int result, ArrayList userCardDataList);
	public delegate void UserDeckChangeDelegate(int result, int[][] deckList, int mainDeckIndex);
	public delegate void UserDeckChangeErrorDelegate(int result);
	public delegate void UserDeckDataListDelegate(int result, ArrayList userDeckDataList);
	public delegate void UserMultiDeckDataListDelegate(int result, int maxDeckCount, UserDeckData[][] multiDeckDataList);
	public delegate void UserStatusDelegate(int result, UserStatusData userStatusData);
	public delegate void UsingCrystalDelegate(int result, UserStatusData userStatusData);
	public delegate void WorldDataDelegate(int result, ArrayList worldDataList);
	#endregion

	/// <summary>
	/// What the guild info request returns.
	/// </summary>
	public class GuildInfoData
	{
		/// <summary>
		/// These fields are bundled into one object so that guildInfoDelegate can deliver the whole
		/// guild reply as a single argument.
		/// </summary>
		public GuildMasterData guildMasterData;
		public PvnData pvnData;
		public PvnEvData pvnEvData;
		public PvnEventPresent pvnEvPresent;
		public List<PvnEventPresentPersonalData> pvnEvPersonal;
		public PvnEventPresentTotalData pvnEvTotal;
		public UserStatusData userStatusData;
	}

	#region Request status
	/// <summary>
	/// These are static, so reading them needs no instance and there is one shared value per kind.
	/// Unset they are 0, the same as REQUEST_READY and STATUS_PREPARE, so a kind that was never
	/// requested reads as ready.
	/// </summary>
	public static int authQuizAccountStatus, changeQuizAccountStatus, checkContinueStatus, checkPurchaseStatus, checkRegisterStatus;
	public static int createQuizAccountStatus, googleAuthForIosStatus, parentalPasswordStatus, setOptionSettingsStatus;
	public static int setPasswordGoogleAccountStatus, storeFinishedTutorialStepStatus, usingCrystalDelegateStatus;
	public static int requestAddFollowUserStatus, requestAreaDataListStatus, requestAreaTextureListStatus, requestBattleStatus;
	public static int requestCardCompoStatus, requestCardEvolveStatus, requestCardNewTagUpdateStatus, requestCardSellStatus;
	public static int requestDefenceHistoryStatus, requestDefenceMainDataAutoStatus, requestDefenceMemberDataStatus;
	public static int requestDefenceRankingStatus, requestDefenceRecvDamageStatus, requestDefenceResultStatus;
	public static int requestDefenceRoomInfoStatus, requestDefenceSendDamageStatus, requestDefenceTeamRankingStatus;
	public static int requestDefenceTotalRankingStatus, requestDefenderQuestDataStatus, requestDeleteFollowUserStatus;
	public static int requestDungeonTextureListStatus, requestEnemyImageStatus, requestFollowerFollowingNumStatus;
	public static int requestGachaBoxBookCardListStatus, requestGachaDataListStatus, requestGachaExeStatus, requestImageStatus;
	public static int requestListFollowerStatus, requestListFollowingStatus, requestListPurchaseItemStatus, requestNewHashStatus;
	public static int requestPictBookCardListStatus, requestPictBookRewardStatus, requestPresentAcceptDataListStatus;
	public static int requestPresentDataListStatus, requestQuestDataListStatus, requestQuestStepDataStatus;
	public static int requestRaidCheckerStatus, requestRaidCloseRoomStatus, requestRaidCreateRoomStatus, requestRaidJoinRoomStatus;
	public static int requestRaidLockRoomStatus, requestRaidPortalStatus, requestRaidRoomInfoStatus, requestRaidRoomListStatus;
	public static int requestRaidStepStatus, requestStageDataListStatus, requestTutorialBossEnemyStatus, requestTutorialChoosingCardStatus;
	public static int requestUserCardBigImageStatus, requestUserCardDataListStatus, requestUserCardMiddleImage2Status;
	public static int requestUserCardMiddleImageStatus, requestUserCardSmallImageStatus, requestUserDeckChangeStatus;
	public static int requestUserDeckDataListStatus, requestUserDeckImageBigStatus, requestUserDeckImageSmallStatus;
	public static int requestUserMultiDeckDataListStatus, requestWorldDataStatus;
	#endregion

	#region Stored callbacks (one pending callback for each kind of request)
	/// <summary>
	/// Each field holds one callback that the request method assigns, overwriting any still
	/// pending. In checkRegister, a second call made before the first reply means that reply
	/// reaches the second caller, and the first caller never hears back.
	/// </summary>
	private AddFollowUserDelegate addFollowUserDelegate;
	private AreaDataListDelegate areaDataListDelegate;
	private AuthQuizAccountDelegate authQuizAccountDelegate;
	private CardCompoDelegate cardCompoDelegate;
	private CardEvolveDelegate cardEvolveDelegate;
	private CardNewTagUpdateDelegate cardNewTagUpdateDelegate;
	private CardSellDelegate cardSellDelegate;
	private CatMessageDataListDelegate catMessageDataListDelegate;
	private ChangeQuizAccountPasswordDelegate changeQuizAccountPasswordDelegate;
	private CheckContinueDelegate checkContinueDelegate;
	private CheckPurchaseDelegate checkPurchaseDelegate;
	private CheckRegisteredDelegate checkRegisteredDelegate;
	private CreateQuizAccountDelegate createQuizAccountDelegate;
	private DefenderQuestDataDelegate defenderQuestDataDelegate;
	private DeleteFollowUserDelegate deleteFollowUserDelegate;
	private FollowerFollowingNumDelegate followerFollowingNumDelegate;
	private Action<int, int, List<GachaBoxBookCardData>> gachaBoxBookCardListDelegate;
	private GachaDataListDelegate gachaDataListDelegate;
	private GachaExeDelegate gachaExeDelegate;
	private GoogleAuthForIosDelegate googleAuthForIosDelegate;
	private ListFriendDelegate listFollowingDelegate;
	private ListPurchaseItemDelegate listPurchaseItemDelegate;
	private NewNHashDelegate newNHashDelegate;
	private ParentalPasswordDelegate parentalPasswordDelegate;
	private Action<int, int, List<PictBookCardData>, List<PictBookRewardData>> pictBookCardListDelegate;
	private Action<int, List<PictBookRewardData>> pictBookRewardDelegate;
	private PresentAcceptDelegate presentAcceptDelegate;
	private PresentDataListDelegate presentDataListDelegate;
	private QuestDataListDelegate questDataListDelegate;
	private QuestStepDataDelegate questStepDataDelegate;
	private SetOptionSettingsDelegate setOptionSettingsDelegate;
	private SetPasswordGoogleAccountDelegate setPasswordGoogleAccountDelegate;
	private StageDataListDelegate stageDataListDelegate;
	private TutorialBossEnemyDelegate tutorialBossEnemyDelegate;
	private TutorialChoosingCardDelegate tutorialChoosingCardDelegate;
	private TutorialStepDelegate tutorialStepDelegate;
	private UserCardListDelegate userCardListDelegate;
	private UserDeckChangeDelegate userDeckChangeDelegate;
	private UserDeckDataListDelegate userDeckDataListDelegate;
	private UserMultiDeckDataListDelegate userMultiDeckDataListDelegate;
	private UsingCrystalDelegate usingCrystalDelegate;
	private WorldDataDelegate worldDataDelegate;

	private Action<int, UserStatusData, RaidPortalData> OnRaidPortal;
	private Action<int, UserStatusData> OnRaidChecker;
	private Action<int, RaidRoomData> OnRaidCreateRoom;
	private Action<int, RaidRoomData> OnRaidJoinRoom;
	private Action<int, RaidRoomListData> OnRaidRoomList;
	private Action<int, RaidRoomInfoData> OnRaidRoomInfo;
	private Action<int, RaidLockRoomData> OnRaidLockRoom;
	private DelegateRaidStep OnRaidStep;
	private Action<int, RaidCloseRoomData> OnRaidCloseRoom;

	private Action<int, DefenceRoomInfoData> m_delegateDefenceRoomInfo;
	private Action<int, DefenceRoomData, List<DefenceEnemyData>, List<DefenceLogData>> m_delegateDefenceRoomAuto;
	private Action<int, DefenceRankingInfoData, List<DefenceRankingData>> m_delegateDefenceRanking;
	private Action<int, DefenceRankingInfoData, List<DefenceRankingData>> m_delegateDefenceTotalRanking;
	private Action<int, DefenceRankingInfoData, List<DefenceRankingTeamData>> m_delegateDefenceTeamRanking;
	private Action<int, DefenceHistoryInfoData, List<DefenceHistoryData>> m_delegateDefenceHistory;
	private Action<int, DefenceMemberInfoData, List<DefenceMemberData>> m_delegateDefenceMember;
	private DelegateLogSend m_delegateLogSend;

	private Action<int> registerUserDelegate;
	private UserStatusDelegate userStatusDelegate;
	private CheckAssociateByDeviceIdDelegate checkAssociateByDeviceIdDelegate;
	private CheckAssociateByWeiboIdDelegate checkAssociateByWeiboIdDelegate;
	private AssociateDeviceIdAndWeiboIdDelegate associateDeviceIdAndWeiboIdDelegate;
	private Action<int, int, int, ArrayList, ArrayList, int> stampGetDelegate;
	private Action<int, string> vipLoginBonusDelegate;
	private Action<int, int> dailyCrystalDelegate;
	private Action<int> moneyTreeButtonDelegate;
	private Action<int, int> moneyTreeDelegate;
	private Action<int, List<SerialData>> serialListDelegate;
	private Action<int> inputSerialDelegate;
	private Action<int, int, List<LoginQuizRewardData>> loginQuizRewardDelegate;
	private Action<int, LoginQuizData> loginQuizDataDelegate;
	private Action<int, LoginQuizResultData> loginQuizResultDelegate;
	private ListEventDelegate listEventDelegate;
	private ListEventDungeonDelegate listEventDungeonDelegate;
	private BattleLogSendDelegate battleLogSendDelegate;
	private PvnLogSendDelegate pvnLogSendDelegate;
	private Action<int, UserStatusData, PvnUserResultData, ArrayList, PvnEvResultData> pvnLoseSendDelegate;
	private Action<int, ArrayList> additionalQuizDelegate;
	private GoodGenreQuizDelegate goodGenreQuizDelegate;
	private Action<int, GuildInfoData> guildInfoDelegate;
	private Action<int, bool, int, List<PvnEventHistoryData>> pvnEventHistoryDelegate;
	private Action<int, string, ArrayList, UserStatusData> pvnMatchingDelegate;
	private Action<int, bool, PvnEventRankInfoData, PvnEventRankData, List<PvnEventRankData>> pvnEventRankingDelegate;
	private FriendDetailDelegate friendDetailDelegate;
	private Action<int, ArrayList, FriendTotalNumData> listFollowerDelegate;
	private Action<int, int, ArrayList> friendCandidateDelegate;
	private Action<int, int> sendGreetingDelegate;
	private Action<int> userCommentUpdateDelegate;
	private SendMessageDelegate sendMessageDelegate;
	private Action<int, ArrayList, int> listMessageDelegate;
	private Action<int, ArrayList, int> listMessageSendFriendDelegate;
	private Action<int> defenceSendDamageDelegate;
	private Action<int, DefenceRecvDamageData> defenceRecvDamageDelegate;
	#endregion

	#region Actions kept while their reply is awaited
	private RaidPortalAction m_raidPortalAction;
	private RaidCheckerAction m_raidCheckerAction;
	private RaidCreateRoomAction m_raidCreateRoomAction;
	private RaidJoinRoomAction m_raidJoinRoomAction;
	private RaidRoomListAction m_raidRoomListAction;
	private RaidRoomInfoAction m_raidRoomInfoAction;
	private RaidLockRoomAction m_raidLockRoomAction;
	private RaidStepAction m_raidStepAction;
	private RaidCloseRoomAction m_raidCloseRoomAction;
	private DefenceRoomInfoAction m_defenceRoomInfoAction;
	private DefenceMainDataAutoAction m_defenceMainAutoAction;
	private DefenceRankingAction m_defenceRankingAction;
	private DefenceTotalRankingAction m_defenceTotalRankingAction;
	private DefenceTeamRankingAction m_defenceTeamRankingAction;
	private DefenceHistoryAction m_defenceHistoryAction;
	private DefenceMemberDataAction m_defenceMemberAction;
	private DefenceLogSendAction m_defenceLogSendAction;
	#endregion

	// The requests start their coroutines through gameObject: this component runs them.
	private new NetworkRequestManager gameObject { get { return this; } }

	// Quest step retries send the time stamp of the first try and the retry count.
	private ulong qsdReqTimeStamp;
	private int qsdRetryCount;
	// Card images of the current batch: how many were asked and how many arrived.
	private int totalUserCardCount;
	private int cardCount;
	// Images loaded one after another (requestImagesByPathSuccessively), until cancelled.
	private Coroutine successiveImageCoroutine;
	private RequestImageAction successiveImageAction;

	/// <summary>
	/// The status code for a failed request task.
	/// </summary>
	public int ExceptionHandler(Exception e)
	{
		// Logs every failure, with its type name and message, before mapping it, so even a
		// fallback to SYSTEMERROR leaves a trace.
		Debug.LogError("Network request failed: " + e.GetType().Name + ": " + e.Message);
		// The checks run top to bottom and the first match wins. Because "is" also matches
		// subclasses, an exception type derived from a type checked earlier gets that earlier
		// code.
		if (e is TimeoutException) {
			return NETWORKREQUESTSTATUS_TIMEOUT;
		}
		// Unlike the other codes, this one is not taken from Game.Error; it is the private
		// constant -999 of this class.
		if (e is MaintenanceException) {
			return NETWORKREQUESTSTATUS_MAINTENANCE;
		}
		if (e is VersionException) {
			return (int)Game.Error.Code.NETWORKREQUESTSTATUS_VERSIONERROR;
		}
		// A decryption failure and a checksum mismatch both report one code, so a caller cannot
		// tell them apart.
		if (e is DecryptException || e is ResponseChecksumException) {
			return (int)Game.Error.Code.NETWORKREQUESTSTATUS_DECRYPTIONERROR;
		}
		// A DummyImageException is also reported as image not found.
		if (e is ImageNotFoundException || e is DummyImageException) {
			return (int)Game.Error.Code.IMAGE_RECV_FAILED_NOT_FOUND;
		}
		if (e is CacheException) {
			return (int)Game.Error.Code.IMAGE_CACHE_FAILED;
		}
		// Any NullReferenceException raised in the task maps here, whatever code inside the task
		// raised it.
		if (e is NullReferenceException) {
			return (int)Game.Error.Code.NETWORKREQUESTSTATUS_NULL_EXCEPTION;
		}
		// Every exception type not listed above, including ones unknown here, falls back to
		// SYSTEMERROR.
		return NETWORKREQUESTSTATUS_SYSTEMERROR;
	}

	/// <summary>
	/// True while a request is waiting for its reply.
	/// </summary>
	public bool isConnecting()
	{
		// Asks AbstractNetworkAction's static IsConnecting rather than any status field of this
		// class, so the answer is not tied to one kind of request.
		return AbstractNetworkAction.IsConnecting();
	}

	//登録確認
	public void checkRegister(CheckRegisteredDelegate _checkRegisteredDelegate)
	{
		// Resetting first clears any status left from an earlier call, such as an error code,
		// before the new request is set up.
		checkRegisterStatus = NETWORKREQUESTSTATUS_REQUEST_READY;
		checkRegisteredDelegate = _checkRegisteredDelegate;

		CheckRegisterAction checkRegisterAction = new CheckRegisterAction();
		// request2Server is called before the task wraps WaitForNetworkConnection; the task then
		// runs that iterator as a coroutine.
		checkRegisterAction.request2Server();

		IteratorTasks.Task request = new IteratorTasks.Task<WWW>(checkRegisterAction.WaitForNetworkConnection);
		// Only failures are handled here; a successful task does nothing in this handler, and the
		// reply reaches the caller through recieveCheckRegistered.
		request.OnComplete((t) => {
			if(t.Error != null){
				checkRegisterStatus = ExceptionHandler(t.Error);
				if(checkRegisteredDelegate != null){
					// On failure userId is -1 and the data is null, with the mapped code as the
					// result. For example, a TimeoutException gives (NETWORKREQUESTSTATUS_TIMEOUT,
					// -1, null).
					checkRegisteredDelegate(checkRegisterStatus, -1, null);
					// Clearing the callback after the call means a later recieveCheckRegistered
					// cannot call this caller a second time.
					checkRegisteredDelegate = null;
				}
			}
		});
		// SENDING is set before StartCoroutine because Unity runs a coroutine up to its first
		// yield inside that call. Set afterwards, SENDING could overwrite an error status the
		// handler had already written.
		checkRegisterStatus = NETWORKREQUESTSTATUS_SENDING;
		gameObject.StartCoroutine(request);
	}

	/// <summary>
	/// Hands a reply to the stored callback and clears it. If a failure has already cleared the
	/// callback, only the status changes.
	/// </summary>
	public void recieveCheckRegistered(int result, int userId, AdvancedUserData advancedUserData)
	{
		if(checkRegisteredDelegate != null){
			checkRegisteredDelegate(result, userId, advancedUserData);
			checkRegisteredDelegate = null;
		}
		// Set after the callback runs, so code inside the callback still reads SENDING, not
		// RESPONSED.
		checkRegisterStatus = NETWORKREQUESTSTATUS_RESPONSED;
	}

	//SDKアカウント認証する
	public void authTordenixAccount(string platformToken, AuthQuizAccountDelegate _authQuizAccountDelegate)
	{
		// Follows checkRegister step for step, but with post data and the authQuizAccount fields;
		// the platform token is the single post field.
		authQuizAccountStatus = NETWORKREQUESTSTATUS_REQUEST_READY;
		authQuizAccountDelegate = _authQuizAccountDelegate;

		TordenixAccountAuthAction tordenixAccountAuthAction = new TordenixAccountAuthAction();
		ArrayList postDataList = new ArrayList();
		// The token the sign-in SDK gave (Platform keeps it as "sdktoken").
		postDataList.Add(new PostData("sdktoken", platformToken));

		// The post data is handed to the action before request2Server is called, a step
		// checkRegister does not have.
		tordenixAccountAuthAction.preparePostData(postDataList);
		tordenixAccountAuthAction.request2Server();

		IteratorTasks.Task request = new IteratorTasks.Task<WWW>(tordenixAccountAuthAction.WaitForNetworkConnection);
		request.OnComplete((t) => {
			if(t.Error != null){
				authQuizAccountStatus = ExceptionHandler(t.Error);
				if(authQuizAccountDelegate != null){
					// On failure the caller gets the mapped code and null user data, and the
					// callback is cleared.
					authQuizAccountDelegate(authQuizAccountStatus, null);
					authQuizAccountDelegate = null;
				}
			}
		});
		// As in checkRegister, SENDING is set before the coroutine starts.
		authQuizAccountStatus = NETWORKREQUESTSTATUS_SENDING;
		gameObject.StartCoroutine(request);
	}

	/// <summary>
	/// Same as recieveCheckRegistered: the stored callback is called once and cleared, and
	/// RESPONSED is set after it returns.
	/// </summary>
	public void recieveAuthQuizAccount(int result, AdvancedUserData advancedUserData)
	{
		if(authQuizAccountDelegate != null){
			authQuizAccountDelegate(result, advancedUserData);
			authQuizAccountDelegate = null;
		}
		authQuizAccountStatus = NETWORKREQUESTSTATUS_RESPONSED;
	}
}
