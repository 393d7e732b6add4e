/*
 * Sends the server requests for registration, SNS-account linking, login rewards, quest steps and
 * battle logs, events, friends, messages, defence damage and images, and hands each answer back
 * through a callback. Most request methods follow one pattern. They store the callback in a field
 * kept for that kind of request, fill an action with parameters or post data, call request2Server
 * and start the reply task through startRequest. A transport error goes straight to the matching
 * recieve method with the status code and empty or default data. Each recieve method of this
 * pattern takes the stored callback, clears its field and calls it. Since each kind has one field,
 * a second request of a kind sent before the first is answered replaces the first caller's
 * callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public partial class NetworkRequestManager
{
	// Starts the reply task of an action; a transport error goes to onError with its status code.
	private void startRequest(Func<Action<WWW>, IEnumerator> waitForNetworkConnection, Action<int> onError)
	{
		// A task that ends without an error calls nothing here, so onError is reached only on the
		// failure path and never for a successful reply.
		IteratorTasks.Task task = new IteratorTasks.Task<WWW>(waitForNetworkConnection).OnComplete(t => {
			if (t.Error != null) {
				onError(ExceptionHandler(t.Error));
			}
		});
		// The method returns as soon as the task is started, before any reply has arrived.
		gameObject.StartCoroutine(task);
	}

	/// <summary>
	/// Builds a comma-separated id list: {3, 17, 42} gives "3,17,42", a single id gives that id
	/// with no comma, and an empty array gives an empty string; a null array throws.
	/// </summary>
	private static string joinIds(int[] idArray)
	{
		string[] str = new string[idArray.Length];
		for (int i = 0; i < idArray.Length; i++) {
			str[i] = Convert.ToString(idArray[i]);
		}
		return string.Join(",", str);
	}

	//ユーザ登録
	public void registerUser(string name, bool agreement, bool above18, int birthYear, int birthMonth, string inviteCode, bool hasKtB, int chosenCardId, string referrer, Action<int> _registerUserDelegate)
	{
		// The callback is stored before sending so the reply can find it; a second registration
		// sent before this one answers replaces it.
		registerUserDelegate = _registerUserDelegate;
		CreateUserAction act = new CreateUserAction();
		act.name = name;
		act.agreement = agreement;
		act.above18 = above18;
		act.birthYear = birthYear;
		act.birthMonth = birthMonth;
		act.inviteCode = inviteCode;
		act.hasKtB = hasKtB;
		act.chosenCardId = chosenCardId;
		// The install referrer is sent whole as the attribution parameter.
		if (!string.IsNullOrEmpty(referrer)) {
			// A null or empty referrer leaves userFromAttributeData unset, so no attribution data
			// goes with the request.
			act.userFromAttributeData = new UserFromAttributeData();
			act.userFromAttributeData.fromParam = referrer;
		}
		act.request2Server();
		// On a transport error the callback gets only the status code.
		startRequest(act.WaitForNetworkConnection, status => recieveRegisterUser(status));
	}

	public void recieveRegisterUser(int result)
	{
		// The callback is read and the field cleared before the call, so a callback that starts
		// another registration keeps its new delegate instead of having it wiped once the old call
		// returns.
		Action<int> callback = registerUserDelegate;
		registerUserDelegate = null;
		if (callback != null) callback(result);
	}

	public void recieveCreateQuizAccount(int result)
	{
		CreateQuizAccountDelegate callback = createQuizAccountDelegate;
		createQuizAccountDelegate = null;
		if (callback != null) callback(result);
		// The status is set after the callback, so during the callback createQuizAccountStatus
		// still holds its earlier value.
		createQuizAccountStatus = NETWORKREQUESTSTATUS_RESPONSED;
	}

	//年齢登録 (SetUserAgeActionは生成時に送信し、結果をResultに持つ)
	public void RequestSetUserAge(int year, int month, Action<int> onComplete)
	{
		SetUserAgeAction act = new SetUserAgeAction(year, month);
		// Unlike the other requests, both outcomes call onComplete here: an error gives
		// ExceptionHandler's code, and otherwise act.Result is passed; no field holds the
		// callback, so overlapping calls each keep their own.
		IteratorTasks.Task task = new IteratorTasks.Task<WWW>(act.WaitForNetworkConnection).OnComplete(t => {
			onComplete((t.Error != null) ? ExceptionHandler(t.Error) : act.Result);
		});
		gameObject.StartCoroutine(task);
	}

	//ユーザステータス取得
	public void requestUserStatus(int userId, UserStatusDelegate _userStatusDelegate)
	{
		userStatusDelegate = _userStatusDelegate;
		DataRequestAction act = new DataRequestAction();
		ArrayList postDataList = new ArrayList();
		postDataList.Add(new PostData("UserStatus", 1));
		postDataList.Add(new PostData("i", userId));
		act.preparePostData(postDataList);
		act.request2Server();
		// On error the callback gets the status and null data, so callers must check the result
		// before reading userStatusData.
		startRequest(act.WaitForNetworkConnection, status => recieveUserStatus(status, null));
	}

	public void recieveUserStatus(int result, UserStatusData userStatusData)
	{
		UserStatusDelegate callback = userStatusDelegate;
		userStatusDelegate = null;
		if (callback != null) callback(result, userStatusData);
	}

	//新浪微博とデバイスIDの紐付け (IDは返信と同じキーで送る)
	public void CheckAssociateByDeviceIdStart(CheckAssociateByDeviceIdDelegate _delegate, string deviceId)
	{
		checkAssociateByDeviceIdDelegate = _delegate;
		GetWeiboAssociateDataByDeviceIdAction act = new GetWeiboAssociateDataByDeviceIdAction();
		ArrayList postDataList = new ArrayList();
		postDataList.Add(new PostData("quiz_devId", deviceId));
		act.preparePostData(postDataList);
		act.request2Server(deviceId);
		// On error the callback gets back the device ID that was sent and an empty string as the
		// Weibo ID.
		startRequest(act.WaitForNetworkConnection, status => recieveCheckAssociateByDeviceId(status, deviceId, string.Empty));
	}

	public void recieveCheckAssociateByDeviceId(int result, string deviceId, string weiboId)
	{
		CheckAssociateByDeviceIdDelegate callback = checkAssociateByDeviceIdDelegate;
		checkAssociateByDeviceIdDelegate = null;
		if (callback != null) callback(result, deviceId, weiboId);
	}

	public void CheckAssociateByWeiboIdStart(CheckAssociateByWeiboIdDelegate _delegate, string weiboId)
	{
		checkAssociateByWeiboIdDelegate = _delegate;
		GetWeiboAssociateDataByWeiboIdAction act = new GetWeiboAssociateDataByWeiboIdAction();
		ArrayList postDataList = new ArrayList();
		postDataList.Add(new PostData("sns_user", weiboId));
		act.preparePostData(postDataList);
		act.request2Server(weiboId);
		// The mirror of the device lookup: on error the Weibo ID comes back and the device ID is
		// empty.
		startRequest(act.WaitForNetworkConnection, status => recieveCheckAssociateByWeiboId(status, string.Empty, weiboId));
	}

	public void recieveCheckAssociateByWeiboId(int result, string deviceId, string weiboId)
	{
		CheckAssociateByWeiboIdDelegate callback = checkAssociateByWeiboIdDelegate;
		checkAssociateByWeiboIdDelegate = null;
		if (callback != null) callback(result, deviceId, weiboId);
	}

	public void AssociateDeviceIdAndWeiboIdStart(AssociateDeviceIdAndWeiboIdDelegate _delegate, string deviceId, string weiboId)
	{
		associateDeviceIdAndWeiboIdDelegate = _delegate;
		AssociateDeviceIdAndWeiboIdAction act = new AssociateDeviceIdAndWeiboIdAction();
		ArrayList postDataList = new ArrayList();
		postDataList.Add(new PostData("quiz_devId", deviceId));
		postDataList.Add(new PostData("sns_user", weiboId));
		act.preparePostData(postDataList);
		// Both IDs go into the post data and are also passed to request2Server.
		act.request2Server(deviceId, weiboId);
		startRequest(act.WaitForNetworkConnection, status => recieveAssociateDeviceIdAndWeiboId(status));
	}

	public void recieveAssociateDeviceIdAndWeiboId(int result)
	{
		AssociateDeviceIdAndWeiboIdDelegate callback = associateDeviceIdAndWeiboIdDelegate;
		associateDeviceIdAndWeiboIdDelegate = null;
		if (callback != null) callback(result);
	}

	//ログインボーナス・VIP特典・マネーツリー
	public void requestStampGet(Action<int, int, int, ArrayList, ArrayList, int> _stampGetDelegate)
	{
		stampGetDelegate = _stampGetDelegate;
		StampGetAction act = new StampGetAction();
		act.request2Server();
		// On error the callback gets zero order, day and go-around and two new empty lists rather
		// than null, so code that iterates the lists needs no null check.
		startRequest(act.WaitForNetworkConnection, status => recieveStampGet(status, 0, 0, new ArrayList(), new ArrayList(), 0));
	}

	public void recieveStampGet(int result, int stampOrder, int stampDay, ArrayList stampPresentDataList, ArrayList stampItemListDataList, int stampGoAround)
	{
		Action<int, int, int, ArrayList, ArrayList, int> callback = stampGetDelegate;
		stampGetDelegate = null;
		if (callback != null) callback(result, stampOrder, stampDay, stampPresentDataList, stampItemListDataList, stampGoAround);
	}

	public void requestvipLoginBonus(Action<int, string> _vipLoginBonusDelegate)
	{
		vipLoginBonusDelegate = _vipLoginBonusDelegate;
		VipLoginBonusAction act = new VipLoginBonusAction();
		act.request2Server();
		// On error the message is empty, not null.
		startRequest(act.WaitForNetworkConnection, status => recieveVipLoginBonus(status, string.Empty));
	}

	public void recieveVipLoginBonus(int result, string message)
	{
		Action<int, string> callback = vipLoginBonusDelegate;
		vipLoginBonusDelegate = null;
		if (callback != null) callback(result, message);
	}

	public void requestDailyCrystal(Action<int, int> _dailyCrystalDelegate)
	{
		dailyCrystalDelegate = _dailyCrystalDelegate;
		DailyCrystalAction act = new DailyCrystalAction();
		act.request2Server();
		// -2 is the crystal count DailyCrystalAction gives with an error.
		startRequest(act.WaitForNetworkConnection, status => recieveDailyCrystal(status, -2));
	}

	public void recieveDailyCrystal(int result, int crystals)
	{
		Action<int, int> callback = dailyCrystalDelegate;
		dailyCrystalDelegate = null;
		if (callback != null) callback(result, crystals);
	}

	/// <summary>
	/// Callback of the pending heal check; it is cleared when its reply is delivered.
	/// </summary>
	private Action<int> checkHealDelegate;

	//魔力回復
	public void checkHeal(Action<int> _checkHealDelegate)
	{
		checkHealDelegate = _checkHealDelegate;
		CheckHealAction act = new CheckHealAction();
		act.request2Server();
		// On error only the status reaches the callback.
		startRequest(act.WaitForNetworkConnection, status => recieveCheckHeal(status));
	}

	public void recieveCheckHeal(int result)
	{
		Action<int> callback = checkHealDelegate;
		checkHealDelegate = null;
		if (callback != null) callback(result);
	}

	public void MoneyTreeButtonStart(Action<int> _moneyTreeButtonDelegate)
	{
		moneyTreeButtonDelegate = _moneyTreeButtonDelegate;
		MoneyTreeStatusAction act = new MoneyTreeStatusAction();
		act.request2Server();
		startRequest(act.WaitForNetworkConnection, status => recieveMoneyTreeButton(status));
	}

	public void recieveMoneyTreeButton(int result)
	{
		Action<int> callback = moneyTreeButtonDelegate;
		moneyTreeButtonDelegate = null;
		if (callback != null) callback(result);
	}

	public void MoneyTreeStart(Action<int, int> _moneyTreeDelegate, int buttonId)
	{
		moneyTreeDelegate = _moneyTreeDelegate;
		MoneyTreeAction act = new MoneyTreeAction();
		act.request2Server(buttonId);
		// On error the callback still gets the button ID that was sent.
		startRequest(act.WaitForNetworkConnection, status => recieveMoneyTree(status, buttonId));
	}

	public void recieveMoneyTree(int result, int buttonId)
	{
		Action<int, int> callback = moneyTreeDelegate;
		moneyTreeDelegate = null;
		if (callback != null) callback(result, buttonId);
	}

	//シリアルコード
	public void requestSendSerialList(Action<int, List<SerialData>> _serialListDelegate)
	{
		serialListDelegate = _serialListDelegate;
		ListSerialAction act = new ListSerialAction();
		act.request2Server();
		// On error the serial list is null, not an empty list.
		startRequest(act.WaitForNetworkConnection, status => recieveSendSerialList(status, null));
	}

	public void recieveSendSerialList(int result, List<SerialData> serialList)
	{
		Action<int, List<SerialData>> callback = serialListDelegate;
		serialListDelegate = null;
		if (callback != null) callback(result, serialList);
	}

	public void requestInputSerial(int campaignId, string code, Action<int> _inputSerialDelegate)
	{
		inputSerialDelegate = _inputSerialDelegate;
		InputSerialAction act = new InputSerialAction();
		ArrayList postDataList = new ArrayList();
		// The post keys come from the action's constants: campaign ID first, then the code.
		postDataList.Add(new PostData(InputSerialAction.POSTDATA_ID, campaignId));
		postDataList.Add(new PostData(InputSerialAction.POSTDATA_CODE, code));
		act.preparePostData(postDataList);
		act.request2Server();
		startRequest(act.WaitForNetworkConnection, status => recieveInputSerial(status));
	}

	public void recieveInputSerial(int result)
	{
		Action<int> callback = inputSerialDelegate;
		inputSerialDelegate = null;
		if (callback != null) callback(result);
	}

	//ログインクイズ
	public void requestLoginQuizData(Action<int, LoginQuizData> _loginQuizDataDelegate)
	{
		loginQuizDataDelegate = _loginQuizDataDelegate;
		LoginQuizDataAction act = new LoginQuizDataAction();
		act.request2Server();
		// On error a new, default LoginQuizData is passed instead of null.
		startRequest(act.WaitForNetworkConnection, status => recieveLoginQuizData(status, new LoginQuizData()));
	}

	public void recieveLoginQuizData(int result, LoginQuizData loginQuizData)
	{
		Action<int, LoginQuizData> callback = loginQuizDataDelegate;
		loginQuizDataDelegate = null;
		if (callback != null) callback(result, loginQuizData);
	}

	public void requestLoginQuizResult(LoginQuizData.ResultRequestParam requestParam, Action<int, LoginQuizResultData> _loginQuizResultDelegate)
	{
		loginQuizResultDelegate = _loginQuizResultDelegate;
		LoginQuizResultDataAction act = new LoginQuizResultDataAction();
		act.request2Server(requestParam);
		// As with the quiz data, the error path passes a new default result object.
		startRequest(act.WaitForNetworkConnection, status => recieveLoginQuizResultData(status, new LoginQuizResultData()));
	}

	public void recieveLoginQuizResultData(int result, LoginQuizResultData loginQuizResultData)
	{
		Action<int, LoginQuizResultData> callback = loginQuizResultDelegate;
		loginQuizResultDelegate = null;
		if (callback != null) callback(result, loginQuizResultData);
	}

	public void requestLoginQuizReward(Action<int, int, List<LoginQuizRewardData>> _loginQuizRewardDelegate)
	{
		loginQuizRewardDelegate = _loginQuizRewardDelegate;
		LoginQuizRewardAction act = new LoginQuizRewardAction();
		act.request2Server();
		// On error the callback gets zero correct answers and an empty reward list.
		startRequest(act.WaitForNetworkConnection, status => receiveLoginQuizReward(status, 0, new List<LoginQuizRewardData>()));
	}

	public void receiveLoginQuizReward(int result, int correctTotal, List<LoginQuizRewardData> rewardList)
	{
		Action<int, int, List<LoginQuizRewardData>> callback = loginQuizRewardDelegate;
		loginQuizRewardDelegate = null;
		if (callback != null) callback(result, correctTotal, rewardList);
	}

	//イベントダンジョン
	public void requestListEvent(ListEventDelegate _listEventDelegate)
	{
		listEventDelegate = _listEventDelegate;
		ListEventAction act = new ListEventAction();
		act.request2Server();
		// On error the callback gets an empty dungeon list, while the dungeon-list request below
		// gives null instead.
		startRequest(act.WaitForNetworkConnection, status => recieveListEvent(status, new List<DungeonData>()));
	}

	public void recieveListEvent(int result, List<DungeonData> dungeonDataList)
	{
		ListEventDelegate callback = listEventDelegate;
		listEventDelegate = null;
		if (callback != null) callback(result, dungeonDataList);
	}

	public void requestListEventDungeon(int evid, ListEventDungeonDelegate _listEventDungeonDelegate)
	{
		listEventDungeonDelegate = _listEventDungeonDelegate;
		ListEventDungeonAction act = new ListEventDungeonAction();
		// The event ID is set on the action itself and is not sent as post data.
		act.evid = evid;
		act.request2Server();
		// On error the quest list is null.
		startRequest(act.WaitForNetworkConnection, status => recieveListEventDungeon(status, null));
	}

	public void recieveListEventDungeon(int result, ArrayList questDataList)
	{
		ListEventDungeonDelegate callback = listEventDungeonDelegate;
		listEventDungeonDelegate = null;
		if (callback != null) callback(result, questDataList);
	}

	// The event dungeon and PvN steps answer like a quest step: to the pending quest step callback.
	public void requestEventDungeonStep(QuestData questData, int userId, int deckNo, string helperVersion, int helperUserId, QuestStepDataDelegate _questStepDataDelegate)
	{
		// Starts from the common step fields, then adds the helper's version, the helper's user ID
		// and the quest's id4StepGen under the action's dungeon key.
		ArrayList postDataList = questStepPostData(userId, deckNo);
		postDataList.Add(new PostData("huver", helperVersion));
		postDataList.Add(new PostData("huid", helperUserId));
		postDataList.Add(new PostData(EventDungeonStepAction.POSTDATA_QUESTDUNGEONID, questData.id4StepGen));
		requestStep(new EventDungeonStepAction(), postDataList, _questStepDataDelegate);
	}

	public void requestPvnStep(QuestData questData, int userId, int deckNo, QuestStepDataDelegate _questStepDataDelegate)
	{
		ArrayList postDataList = questStepPostData(userId, deckNo);
		// The PvN step adds only the quest's id4StepGen under qsi and sends no helper fields.
		postDataList.Add(new PostData("qsi", questData.id4StepGen));
		requestStep(new PvnStepAction(), postDataList, _questStepDataDelegate);
	}

	// The fields requestQuestStepData sends with every step; deckNo is zero-based here and sent one-based.
	private ArrayList questStepPostData(int userId, int deckNo)
	{
		ArrayList postDataList = new ArrayList();
		postDataList.Add(new PostData("QuestStep", 1));
		postDataList.Add(new PostData("i", userId));
		// Example: deckNo 0 is sent as deck=1, and deckNo 2 as deck=3.
		postDataList.Add(new PostData("deck", deckNo + 1));
		// The two notification settings and the attack mode are read from the singletons when the
		// step is sent, so a later settings change does not alter a step already sent.
		postDataList.Add(new PostData("notifGrimore", EL_Singleton<PlayersStatus>.GetInstance().GetConfigStatus_NOTIFGRIMORE()));
		postDataList.Add(new PostData("notifRecover", EL_Singleton<PlayersStatus>.GetInstance().GetConfigStatus_NOTIFACTIONFULL()));
		postDataList.Add(new PostData("attmode", EL_Singleton<GameManager>.GetInstance().attmode));
		return postDataList;
	}

	private void requestStep(QuestStepAction act, ArrayList postDataList, QuestStepDataDelegate _questStepDataDelegate)
	{
		// Both step kinds share this status and questStepDataDelegate, so an event dungeon step
		// sent while a PvN step is pending replaces the PvN step's callback. READY is set first,
		// and SENDING once the task has been started.
		requestQuestStepDataStatus = NETWORKREQUESTSTATUS_REQUEST_READY;
		questStepDataDelegate = _questStepDataDelegate;
		act.preparePostData(postDataList);
		act.request2Server();
		startRequest(act.WaitForNetworkConnection, status => {
			// On error the status field takes the error code, and the pending step callback gets
			// it with null step data, empty deck and quiz lists and both helper flags false.
			requestQuestStepDataStatus = status;
			QuestStepDataDelegate callback = questStepDataDelegate;
			questStepDataDelegate = null;
			if (callback != null) callback(status, null, null, new ArrayList(), new ArrayList(), null, null, false, false, null);
		});
		requestQuestStepDataStatus = NETWORKREQUESTSTATUS_SENDING;
	}

	public void recieveEventDungeonStep(int result, QuestStepData questStepData, ArrayList userDeckDataList, ArrayList quizDataList, UserStatusData userStatusData, UserStatusData helperStatusData, UserCardData helperLeaderCard, bool isHelperFollow, bool isHelperFollower)
	{
		// Puts the event dungeon reply into recieveQuestStepData's argument order: the helper's
		// leader card moves ahead of the deck list, and the last argument is null.
		recieveQuestStepData(result, questStepData, helperLeaderCard, userDeckDataList, quizDataList, userStatusData, helperStatusData, isHelperFollow, isHelperFollower, null);
	}

	public void recievePvnStep(int result, QuestStepData questStepData, ArrayList userDeckDataList, ArrayList quizDataList, UserStatusData userStatusData)
	{
		// PvN has no helper, so the helper card and helper status are null and both follow flags
		// are false.
		recieveQuestStepData(result, questStepData, null, userDeckDataList, quizDataList, userStatusData, null, false, false, null);
	}

	//バトルログ送信
	public void requestBattleLogSendResult(bool questFinished, ArrayList quizLogDataList, string quizResultListStr, string quizTimeListStr, int helperUserId, ArrayList treasureResultDataList, BattleLogSendDelegate _battleLogSendDelegate)
	{
		// The normal and event dungeon log sends both go through sendBattleLog, so they share
		// battleLogSendDelegate and one pending callback.
		sendBattleLog(new BattleLogSendAction(), questFinished, quizLogDataList, quizResultListStr, quizTimeListStr, helperUserId, treasureResultDataList, _battleLogSendDelegate);
	}

	public void requestEventDungeonLogSendResult(bool questFinished, ArrayList quizLogDataList, string quizResultListStr, string quizTimeListStr, int helperUserId, ArrayList treasureResultDataList, BattleLogSendDelegate _battleLogSendDelegate)
	{
		// EventDungeonLogSendAction is accepted where a BattleLogSendAction is expected, so it
		// fills its post data through the same preparePostData call.
		sendBattleLog(new EventDungeonLogSendAction(), questFinished, quizLogDataList, quizResultListStr, quizTimeListStr, helperUserId, treasureResultDataList, _battleLogSendDelegate);
	}

	private void sendBattleLog(BattleLogSendAction act, bool questFinished, ArrayList quizLogDataList, string quizResultListStr, string quizTimeListStr, int helperUserId, ArrayList treasureResultDataList, BattleLogSendDelegate _battleLogSendDelegate)
	{
		battleLogSendDelegate = _battleLogSendDelegate;
		act.preparePostData(questFinished, quizLogDataList, quizResultListStr, quizTimeListStr, helperUserId, treasureResultDataList);
		act.request2Server();
		// On error all reward data and the user status are null, and only the level list is an
		// empty list.
		startRequest(act.WaitForNetworkConnection, status => recieveBattleLogResult(status, null, null, null, null, null, null, new ArrayList()));
	}

	public void recieveBattleLogResult(int result, RewardData questReward, RewardData stageReward, RewardData areaReward, RewardData treasureReward, RewardAdData adReward, UserStatusData userStatusData, ArrayList levelDataList)
	{
		BattleLogSendDelegate callback = battleLogSendDelegate;
		battleLogSendDelegate = null;
		if (callback != null) callback(result, questReward, stageReward, areaReward, treasureReward, adReward, userStatusData, levelDataList);
	}

	public void requestPvnLogSendResult(bool questFinished, ArrayList quizLogDataList, string quizResultListStr, string quizTimeListStr, ArrayList treasureResultDataList, PvnLogSendDelegate _pvnLogSendDelegate)
	{
		pvnLogSendDelegate = _pvnLogSendDelegate;
		PvnLogSendAction act = new PvnLogSendAction();
		act.preparePostData(questFinished, quizLogDataList, quizResultListStr, quizTimeListStr, treasureResultDataList);
		act.request2Server();
		// On error the reward, the user status and both PvN results are null, while the rival and
		// level lists are empty.
		startRequest(act.WaitForNetworkConnection, status => recievePvnLogResult(status, null, null, null, new ArrayList(), new ArrayList(), null));
	}

	public void recievePvnLogResult(int result, RewardData reward, UserStatusData userStatusData, PvnUserResultData pvnUserResultData, ArrayList rivalResultList, ArrayList levelDataList, PvnEvResultData pvnEvResultData)
	{
		PvnLogSendDelegate callback = pvnLogSendDelegate;
		pvnLogSendDelegate = null;
		if (callback != null) callback(result, reward, userStatusData, pvnUserResultData, rivalResultList, levelDataList, pvnEvResultData);
	}

	public void requestPvnLoseSendResult(bool questFinished, QuestManager.LoseType loseType, ArrayList quizLogDataList, Action<int, UserStatusData, PvnUserResultData, ArrayList, PvnEvResultData> _pvnLoseSendDelegate)
	{
		pvnLoseSendDelegate = _pvnLoseSendDelegate;
		PvnLoseSendAction act = new PvnLoseSendAction();
		act.preparePostData(questFinished, loseType, quizLogDataList);
		act.request2Server();
		// On error every data argument is null, the level list included.
		startRequest(act.WaitForNetworkConnection, status => recievePvnLoseResult(status, null, null, null, null));
	}

	public void recievePvnLoseResult(int result, UserStatusData userStatusData, PvnUserResultData pvnUserResultData, ArrayList levelDataList, PvnEvResultData pvnEvResultData)
	{
		Action<int, UserStatusData, PvnUserResultData, ArrayList, PvnEvResultData> callback = pvnLoseSendDelegate;
		pvnLoseSendDelegate = null;
		if (callback != null) callback(result, userStatusData, pvnUserResultData, levelDataList, pvnEvResultData);
	}

	//追加問題
	public void requestAdditionalQuiz(int questId, ArrayList quizLogDataList, Action<int, ArrayList> _additionalQuizDelegate)
	{
		additionalQuizDelegate = _additionalQuizDelegate;
		AdditionalQuizAction act = new AdditionalQuizAction();
		// The quest ID and the quiz log go to the action's own preparePostData instead of a
		// PostData list.
		act.preparePostData(questId, quizLogDataList);
		act.request2Server();
		// On error the callback gets an empty quiz list.
		startRequest(act.WaitForNetworkConnection, status => recieveAdditionalQuiz(status, new ArrayList()));
	}

	public void recieveAdditionalQuiz(int result, ArrayList quizDataList)
	{
		Action<int, ArrayList> callback = additionalQuizDelegate;
		additionalQuizDelegate = null;
		if (callback != null) callback(result, quizDataList);
	}

	public void requestGoodGenreQuiz(int questId, ArrayList quizLogDataList, GoodGenreQuizDelegate _goodGenreQuizDelegate)
	{
		goodGenreQuizDelegate = _goodGenreQuizDelegate;
		GoodGenreQuizQuizAction act = new GoodGenreQuizQuizAction();
		act.preparePostData(questId, quizLogDataList);
		act.request2Server();
		// This uses the same fallback as the additional quiz request: an empty list on error.
		startRequest(act.WaitForNetworkConnection, status => recieveGoodGenreQuiz(status, new ArrayList()));
	}

	public void recieveGoodGenreQuiz(int result, ArrayList quizDataList)
	{
		GoodGenreQuizDelegate callback = goodGenreQuizDelegate;
		goodGenreQuizDelegate = null;
		if (callback != null) callback(result, quizDataList);
	}

	//ギルド・PvNイベント
	public void requestGuildInfo(int areaId, Action<int, GuildInfoData> _guildInfoDelegate)
	{
		guildInfoDelegate = _guildInfoDelegate;
		GuildInfoAction act = new GuildInfoAction();
		// The area ID is set on the action rather than posted.
		act.areaId = areaId;
		act.request2Server();
		// On error a new default GuildInfoData is passed.
		startRequest(act.WaitForNetworkConnection, status => recieveGuildInfo(status, new GuildInfoData()));
	}

	public void recieveGuildInfo(int result, GuildInfoData guildInfoData)
	{
		Action<int, GuildInfoData> callback = guildInfoDelegate;
		guildInfoDelegate = null;
		if (callback != null) callback(result, guildInfoData);
	}

	public void requestPvnMatching(Action<int, string, ArrayList, UserStatusData> _pvnMatchingDelegate)
	{
		pvnMatchingDelegate = _pvnMatchingDelegate;
		PvnMatchingAction act = new PvnMatchingAction();
		act.request2Server();
		// On error the rank-up comment and the user status are null, and the match list is empty.
		startRequest(act.WaitForNetworkConnection, status => recievePvnMatchUser(status, null, new ArrayList(), null));
	}

	public void recievePvnMatchUser(int result, string rankUpComment, ArrayList matchUserDataList, UserStatusData userStatusData)
	{
		Action<int, string, ArrayList, UserStatusData> callback = pvnMatchingDelegate;
		pvnMatchingDelegate = null;
		if (callback != null) callback(result, rankUpComment, matchUserDataList, userStatusData);
	}

	public void requestPvnEventRanking(PvnEventRankingAction.RankingTarget target, int pageNo, Action<int, bool, PvnEventRankInfoData, PvnEventRankData, List<PvnEventRankData>> _pvnEventRankingDelegate)
	{
		pvnEventRankingDelegate = _pvnEventRankingDelegate;
		PvnEventRankingAction act = new PvnEventRankingAction();
		// The ranking target and the page are set on the action before sending.
		act.setRankTarget(target);
		act.PageNo = pageNo;
		act.request2Server();
		// On error isComplete is passed as true, with null info, a null own rank and a null list.
		startRequest(act.WaitForNetworkConnection, status => receivePvnEventRanking(status, true, null, null, null));
	}

	public void receivePvnEventRanking(int result, bool isComplete, PvnEventRankInfoData infoData, PvnEventRankData ownRankData, List<PvnEventRankData> rankDataList)
	{
		Action<int, bool, PvnEventRankInfoData, PvnEventRankData, List<PvnEventRankData>> callback = pvnEventRankingDelegate;
		pvnEventRankingDelegate = null;
		if (callback != null) callback(result, isComplete, infoData, ownRankData, rankDataList);
	}

	public void requestPvnEventHistory(int pageNo, int numPerPage, Action<int, bool, int, List<PvnEventHistoryData>> _pvnEventHistoryDelegate)
	{
		pvnEventHistoryDelegate = _pvnEventHistoryDelegate;
		PvnEventHistoryAction act = new PvnEventHistoryAction();
		act.PageNo = pageNo;
		act.NumPerPage = numPerPage;
		act.request2Server();
		// On error isUptodate is true, the total is 0 and the history list is null.
		startRequest(act.WaitForNetworkConnection, status => receivePvnEventHistory(status, true, 0, null));
	}

	public void receivePvnEventHistory(int result, bool isUptodate, int totalRecords, List<PvnEventHistoryData> historyList)
	{
		Action<int, bool, int, List<PvnEventHistoryData>> callback = pvnEventHistoryDelegate;
		pvnEventHistoryDelegate = null;
		if (callback != null) callback(result, isUptodate, totalRecords, historyList);
	}

	//ガチャBOX図鑑
	public void requestGachaBoxBookCardList(Action<int, int, List<GachaBoxBookCardData>> _gachaBoxBookCardListDelegate)
	{
		// The status goes to PREPARE, then to DOING once the task has started, and ends as the
		// error code if the request fails.
		requestGachaBoxBookCardListStatus = STATUS_PREPARE;
		gachaBoxBookCardListDelegate = _gachaBoxBookCardListDelegate;
		GachaBoxBookCardListAction act = new GachaBoxBookCardListAction();
		act.request2Server();
		startRequest(act.WaitForNetworkConnection, status => {
			receiveGachaBoxBookCardList(status, 0, new List<GachaBoxBookCardData>());
			// This is set after the receive call, so the error code is the value left in the
			// field, and the callback still sees the earlier status.
			requestGachaBoxBookCardListStatus = status;
		});
		requestGachaBoxBookCardListStatus = STATUS_DOING;
	}

	//フレンド
	public void requestFriendDetail(int friendId, FriendDetailDelegate _friendDetailDelegate)
	{
		friendDetailDelegate = _friendDetailDelegate;
		FriendDetailAction act = new FriendDetailAction();
		ArrayList postDataList = new ArrayList();
		postDataList.Add(new PostData("friendId", friendId));
		act.preparePostData(postDataList);
		act.request2Server();
		// On error the callback gets null user data, user status, quiz records and battle record,
		// zero following, false flags, an empty PvN list and -1 as the best genre.
		startRequest(act.WaitForNetworkConnection, status => recieveFriendDetail(status, null, null, null, null, 0, false, false, new ArrayList(), false, false, -1));
	}

	public void recieveFriendDetail(int result, UserData userData, UserStatusData userStatusData, ArrayList quizRecordList, UserBattleRecordData battleRecordData, int followingNum, bool isFollow, bool isFollower, ArrayList pvnRecordList, bool canMessage, bool canGreet, int bestGenreId)
	{
		FriendDetailDelegate callback = friendDetailDelegate;
		friendDetailDelegate = null;
		if (callback != null) callback(result, userData, userStatusData, quizRecordList, battleRecordData, followingNum, isFollow, isFollower, pvnRecordList, canMessage, canGreet, bestGenreId);
	}

	public void requestListFollower(int pageNo, Action<int, ArrayList, FriendTotalNumData> _listFollowerDelegate, Action<int> _listFollowerErrorDelegate)
	{
		// The status is RUNNING while the request is prepared, OK once the task has started, the
		// error code on error, and RECIEVEDATA once recieveListFollower runs.
		requestListFollowerStatus = NETWORKREQUESTSTATUS_RUNNING;
		listFollowerDelegate = _listFollowerDelegate;
		ListFollowerAction act = new ListFollowerAction();
		act.pageNo = pageNo;
		// The error delegate is handed to the action wrapped as a ListFriendErrorDelegate, or as
		// null when none was given.
		act.listFriendErrorDelegate = (_listFollowerErrorDelegate != null) ? new ListFriendErrorDelegate(_listFollowerErrorDelegate) : null;
		act.request2Server();
		startRequest(act.WaitForNetworkConnection, status => {
			requestListFollowerStatus = status;
			// On error only the error delegate is called; listFollowerDelegate stays stored and is
			// not cleared.
			if (_listFollowerErrorDelegate != null) _listFollowerErrorDelegate(status);
		});
		requestListFollowerStatus = NETWORKREQUESTSTATUS_OK;
	}

	// The list actions pass the page count where the other replies pass the result.
	public void recieveListFollower(int maxPage, ArrayList friendDataList, FriendTotalNumData friendTotalNumData)
	{
		// The first argument is the maximum page, which fills the slot that other callbacks use
		// for a result code.
		Action<int, ArrayList, FriendTotalNumData> callback = listFollowerDelegate;
		listFollowerDelegate = null;
		if (callback != null) callback(maxPage, friendDataList, friendTotalNumData);
		// The status is set after the callback, so the callback still sees the earlier status.
		requestListFollowerStatus = NETWORKREQUESTSTATUS_RECIEVEDATA;
	}

	public void recieveListFollowing(int maxPage, ArrayList friendDataList, FriendTotalNumData friendTotalNumData)
	{
		// The following list keeps its own delegate and status field, so it does not clash with a
		// pending follower list.
		ListFriendDelegate callback = listFollowingDelegate;
		listFollowingDelegate = null;
		if (callback != null) callback(maxPage, friendDataList, friendTotalNumData);
		requestListFollowingStatus = NETWORKREQUESTSTATUS_RECIEVEDATA;
	}

	// The three searches share one callback: ListFollowingCandidateAction reports every error as a level search.
	public void requestFriendCandidatesByLevel(int pageNo, int lvType, Action<int, int, ArrayList> _friendCandidateDelegate)
	{
		requestFriendCandidates(ListFollowingCandidateAction.REQUESTTYPE_LEVEL, pageNo, lvType, null, null, _friendCandidateDelegate);
	}

	public void requestFriendCandidatesByName(int pageNo, string name, Action<int, int, ArrayList> _friendCandidateDelegate)
	{
		requestFriendCandidates(ListFollowingCandidateAction.REQUESTTYPE_NAME, pageNo, 0, "name", name, _friendCandidateDelegate);
	}

	public void requestFriendCandidatesByInviteCode(int pageNo, string inviteCode, Action<int, int, ArrayList> _friendCandidateDelegate)
	{
		requestFriendCandidates(ListFollowingCandidateAction.REQUESTTYPE_INVITE_CODE, pageNo, 0, "inviteCode", inviteCode, _friendCandidateDelegate);
	}

	// The name or invite code is not in the action's url: it is posted.
	private void requestFriendCandidates(int requestType, int pageNo, int lvType, string key, string value, Action<int, int, ArrayList> _friendCandidateDelegate)
	{
		friendCandidateDelegate = _friendCandidateDelegate;
		ListFollowingCandidateAction act = new ListFollowingCandidateAction();
		act.requestType = requestType;
		act.pageNo = pageNo;
		act.lvType = lvType;
		// Only the name search sets act.name; the level and invite-code searches leave it
		// untouched.
		if (requestType == ListFollowingCandidateAction.REQUESTTYPE_NAME) {
			act.name = value;
		}
		// The level search passes a null key and so sends no post data. For example, a name search
		// for "abc" posts name=abc and also sets act.name to "abc".
		if (key != null) {
			ArrayList postDataList = new ArrayList();
			postDataList.Add(new PostData(key, value));
			act.preparePostData(postDataList);
		}
		act.request2Server();
		// On error the callback gets max page 0 and an empty list.
		startRequest(act.WaitForNetworkConnection, status => recieveFriendCandidateByLevelList(status, 0, new ArrayList()));
	}

	public void recieveFriendCandidateByLevelList(int result, int maxPage, ArrayList friendDataList)
	{
		Action<int, int, ArrayList> callback = friendCandidateDelegate;
		friendCandidateDelegate = null;
		if (callback != null) callback(result, maxPage, friendDataList);
	}

	public void recieveFriendCandidateByNameList(int result, int maxPage, ArrayList friendDataList)
	{
		// This forwards to the level handler, because all three searches share
		// friendCandidateDelegate.
		recieveFriendCandidateByLevelList(result, maxPage, friendDataList);
	}

	public void recieveFriendCandidateByInviteCodeList(int result, int maxPage, ArrayList friendDataList)
	{
		recieveFriendCandidateByLevelList(result, maxPage, friendDataList);
	}

	public void requestSendGreeting(int[] friendIdArray, bool isAll, Action<int, int> _sendGreetingDelegate)
	{
		sendGreetingDelegate = _sendGreetingDelegate;
		SendGreetingAction act = new SendGreetingAction();
		ArrayList postDataList = new ArrayList();
		// Example: the ids {5, 9} are posted as "5,9".
		postDataList.Add(new PostData(SendGreetingAction.POSTDATA_FRIENDIDLIST, joinIds(friendIdArray)));
		postDataList.Add(new PostData("isAll", isAll));
		act.preparePostData(postDataList);
		act.request2Server();
		// On error pointTotal is 0.
		startRequest(act.WaitForNetworkConnection, status => recieveSendGreeting(status, 0));
	}

	public void recieveSendGreeting(int result, int pointTotal)
	{
		Action<int, int> callback = sendGreetingDelegate;
		sendGreetingDelegate = null;
		if (callback != null) callback(result, pointTotal);
	}

	public void requestUserCommentUpdate(string comment, Action<int> _userCommentUpdateDelegate)
	{
		userCommentUpdateDelegate = _userCommentUpdateDelegate;
		UpdateUserCommentAction act = new UpdateUserCommentAction();
		ArrayList postDataList = new ArrayList();
		postDataList.Add(new PostData("comment", comment));
		act.preparePostData(postDataList);
		act.request2Server();
		startRequest(act.WaitForNetworkConnection, status => recieveUserCommentUpdate(status));
	}

	public void recieveUserCommentUpdate(int result)
	{
		Action<int> callback = userCommentUpdateDelegate;
		userCommentUpdateDelegate = null;
		if (callback != null) callback(result);
	}

	//メッセージ
	public void requestSendMessage(int[] friendIdArray, string message, SendMessageDelegate _sendMessageDelegate)
	{
		sendMessageDelegate = _sendMessageDelegate;
		SendMessageAction act = new SendMessageAction();
		ArrayList postDataList = new ArrayList();
		// The recipient ids are joined into one comma-separated value, the same way greetings are.
		postDataList.Add(new PostData(SendMessageAction.POSTDATA_FRIENDIDLIST, joinIds(friendIdArray)));
		postDataList.Add(new PostData(SendMessageAction.POSTDATA_MESSAGE, message));
		act.preparePostData(postDataList);
		act.request2Server();
		startRequest(act.WaitForNetworkConnection, status => recieveSendMessage(status));
	}

	public void recieveSendMessage(int result)
	{
		SendMessageDelegate callback = sendMessageDelegate;
		sendMessageDelegate = null;
		if (callback != null) callback(result);
	}

	public void requestListMessage(int friendId, int pageNo, Action<int, ArrayList, int> _listMessageDelegate)
	{
		listMessageDelegate = _listMessageDelegate;
		ListMessageAction act = new ListMessageAction();
		ArrayList postDataList = new ArrayList();
		postDataList.Add(new PostData("friendId", friendId));
		postDataList.Add(new PostData(ListMessageAction.POSTDATA_PAGENO, pageNo));
		// The page size is always the action's DATA_PER_PAGE constant; the caller chooses only the
		// page.
		postDataList.Add(new PostData(ListMessageAction.POSTDATA_NUMPERPAGE, ListMessageAction.DATA_PER_PAGE));
		act.preparePostData(postDataList);
		act.request2Server();
		// On error the callback gets an empty message list and max page 0.
		startRequest(act.WaitForNetworkConnection, status => recieveListMessage(status, new ArrayList(), 0));
	}

	public void recieveListMessage(int result, ArrayList friendMessageDataList, int maxPage)
	{
		Action<int, ArrayList, int> callback = listMessageDelegate;
		listMessageDelegate = null;
		if (callback != null) callback(result, friendMessageDataList, maxPage);
	}

	public void requestListMessageSendFriend(int pageNo, Action<int, ArrayList, int> _listMessageSendFriendDelegate)
	{
		listMessageSendFriendDelegate = _listMessageSendFriendDelegate;
		ListMessageSendFriendAction act = new ListMessageSendFriendAction();
		act.pageNo = pageNo;
		act.request2Server();
		// On error the callback gets an empty friend list and max page 0.
		startRequest(act.WaitForNetworkConnection, status => recieveListMessageSendFriend(status, new ArrayList(), 0));
	}

	public void recieveListMessageSendFriend(int result, ArrayList friendDataList, int maxPage)
	{
		Action<int, ArrayList, int> callback = listMessageSendFriendDelegate;
		listMessageSendFriendDelegate = null;
		if (callback != null) callback(result, friendDataList, maxPage);
	}

	//防衛戦のダメージ精算
	public void RequestDefenceSendDamage(int damage, Action<int> _defenceSendDamageDelegate)
	{
		// The status goes PREPARE, then DOING once started, then STATUS_DONE when
		// ReceiveDefenceSendDamage runs; on error it ends as the error code instead.
		requestDefenceSendDamageStatus = STATUS_PREPARE;
		defenceSendDamageDelegate = _defenceSendDamageDelegate;
		DefenceSendDamageAction act = new DefenceSendDamageAction();
		ArrayList postDataList = new ArrayList();
		postDataList.Add(new PostData("damage", damage));
		act.preparePostData(postDataList);
		act.request2Server();
		startRequest(act.WaitForNetworkConnection, status => {
			ReceiveDefenceSendDamage(status);
			// This runs after ReceiveDefenceSendDamage has set STATUS_DONE, so the error code
			// overwrites DONE.
			requestDefenceSendDamageStatus = status;
		});
		requestDefenceSendDamageStatus = STATUS_DOING;
	}

	public void ReceiveDefenceSendDamage(int result)
	{
		Action<int> callback = defenceSendDamageDelegate;
		defenceSendDamageDelegate = null;
		if (callback != null) callback(result);
		// This is set after the callback, so the callback sees the status from before the reply.
		requestDefenceSendDamageStatus = STATUS_DONE;
	}

	public void RequestDefenceRecvDamage(Action<int, DefenceRecvDamageData> _defenceRecvDamageDelegate)
	{
		// Same status sequence as the damage send: PREPARE, DOING, then DONE or the error code.
		requestDefenceRecvDamageStatus = STATUS_PREPARE;
		defenceRecvDamageDelegate = _defenceRecvDamageDelegate;
		DefenceRecvDamageAction act = new DefenceRecvDamageAction();
		act.request2Server();
		startRequest(act.WaitForNetworkConnection, status => {
			// On error the damage data is null.
			ReceiveDefenceRecvDamage(status, null);
			requestDefenceRecvDamageStatus = status;
		});
		requestDefenceRecvDamageStatus = STATUS_DOING;
	}

	public void ReceiveDefenceRecvDamage(int result, DefenceRecvDamageData damageData)
	{
		Action<int, DefenceRecvDamageData> callback = defenceRecvDamageDelegate;
		defenceRecvDamageDelegate = null;
		if (callback != null) callback(result, damageData);
		requestDefenceRecvDamageStatus = STATUS_DONE;
	}

	// Replies of actions that no request in the tree sends: nobody waits for them, so they are only logged.
	public void recieveNotificationRegistration(int result)
	{
		// Only the result code is logged.
		Debug.Log("recieveNotificationRegistration: " + result);
	}

	public void ReceiveDefenceMain(int result, DefenceMainData mainData, List<DefenceEnemyData> enemyList, List<DefenceLogData> logList, DefenceRewardData rewardData)
	{
		// Only the result is logged; the main data, the enemy and log lists and the reward are
		// ignored.
		Debug.Log("ReceiveDefenceMain: " + result);
	}

	//カード画像 (CardDataのサイズ別の画像名。middle2はmiddleの絵)
	public RequestImageAction createCardImageRequest(object imgContainingData, int imageSizeType)
	{
		// The data must be a CardData; any other type makes the cast throw.
		CardData cardData = (CardData)imgContainingData;
		// middleImg is the default, so any size type that is neither small nor big, middle2
		// included, gets the middle image name.
		string imgName = cardData.middleImg;
		if (imageSizeType == CardData.IMAGE_SMALL) {
			imgName = cardData.smallImg;
		} else if (imageSizeType == CardData.IMAGE_BIG) {
			imgName = cardData.bigImg;
		}
		RequestImageAction requestImageAction = new RequestImageAction();
		requestImageAction.setImagePathBySize(imageSizeType, imgName);
		// The request is sent but no task is started here; the caller waits on the returned
		// action.
		requestImageAction.request2Server();
		return requestImageAction;
	}

	// Counts the batch of requestUserCardImage; the last card reports the batch.
	public void setUserCardImage(int result, Texture2D texture, object imgContainingData, int imageSizeType, RecieveImage recieveImage)
	{
		((CardData)imgContainingData).setTextureBySizeType(texture, imageSizeType);
		cardCount++;
		// Example: with totalUserCardCount 3, the third call reports the batch using the third
		// card's result; because of >=, any call after that reports again.
		if (cardCount >= totalUserCardCount) {
			recieveImage(result, imageSizeType);
		}
	}

	// One image for one object (area background), through the list request and its retries.
	public bool requestImageData(object imgContainingData, Func<object, RequestImageAction> createImageRequest, Action<object, Texture2D> setImage, ImageRequestDelegate imageRequestDelegate, int reqRetryCnt)
	{
		// Wraps the object in a one-element list at index 0 and adapts the callbacks. The size
		// type is ignored, setImage gets only the object and texture, and the batch end does
		// nothing, so the outcome is reported only through imageRequestDelegate.
		return requestImageData(new ArrayList { imgContainingData }, 0,
			(data, imageSizeType) => createImageRequest(data),
			(result, texture, data, imageSizeType, recieveImage) => setImage(data, texture),
			(result, imageSizeType) => { }, imageRequestDelegate, reqRetryCnt);
	}

	// A dungeon background texture: its folder, the names of its list and its slot.
	private class DungeonTextureSlot
	{
		public string path;
		/// <summary>
		/// These are the quest's own name and texture arrays, not copies, so writing through a slot
		/// fills the quest directly.
		/// </summary>
		public string[] imgNameArray;
		public Texture2D[] textureArray;
		/// <summary>
		/// The position used in both arrays.
		/// </summary>
		public int index;
	}

	// The battle (b_) and dungeon (d_) textures a quest names; false when it names none.
	public bool requestDungeonImageData(QuestData questData, Func<int, string, string[], RequestImageAction> createImageRequest, ImageRequestDelegate imageRequestDelegate, int reqRetryCnt)
	{
		// Texture arrays are created only when missing, sized like the name arrays; an array that
		// already exists is kept along with the textures already in it.
		if (questData.bTexture2dList == null) questData.bTexture2dList = new Texture2D[questData.b_texture.Length];
		if (questData.dTexture2dList == null) questData.dTexture2dList = new Texture2D[questData.d_texture.Length];
		ArrayList slots = new ArrayList();
		// Battle slots come before dungeon slots in the request list.
		addDungeonTextureSlots(slots, "battle", questData.b_texture, questData.bTexture2dList);
		addDungeonTextureSlots(slots, "dungeon", questData.d_texture, questData.dTexture2dList);
		// When no name is non-empty, this returns false without sending anything.
		if (slots.Count == 0) {
			return false;
		}
		return requestImageData(slots, 0,
			(data, imageSizeType) => {
				DungeonTextureSlot slot = (DungeonTextureSlot)data;
				// The create callback gets the index, the folder and the whole name array, not
				// just the one name.
				return createImageRequest(slot.index, slot.path, slot.imgNameArray);
			},
			(result, texture, data, imageSizeType, recieveImage) => {
				DungeonTextureSlot slot = (DungeonTextureSlot)data;
				// The texture is stored in the quest's array at the slot's index.
				slot.textureArray[slot.index] = texture;
			},
			(result, imageSizeType) => { }, imageRequestDelegate, reqRetryCnt);
	}

	private static void addDungeonTextureSlots(ArrayList slots, string path, string[] imgNameArray, Texture2D[] textureArray)
	{
		// The loop is bounded by the shorter array. Example: three names whose middle entry is
		// empty give slots at indexes 0 and 2.
		for (int i = 0; i < imgNameArray.Length && i < textureArray.Length; i++) {
			if (!string.IsNullOrEmpty(imgNameArray[i])) {
				DungeonTextureSlot slot = new DungeonTextureSlot();
				slot.path = path;
				slot.imgNameArray = imgNameArray;
				slot.textureArray = textureArray;
				slot.index = i;
				slots.Add(slot);
			}
		}
	}

	// requestImagesByPath's end of batch, reporting the textures instead of a status only.
	public int checkAndResult(ref int index, ref int retrievedCount, int totalImgCount, ref int requestImageStatus, ref Texture2D[] texture2DList, ref RecievedAllTextures recievedAllTextures, ref int reqRetryCnt, int exception, OnRetryRequestImageDelegate onRetry)
	{
		// Lambdas cannot capture ref parameters, so the array and callback are first copied into
		// locals; the wrapper then reports the array that texture2DList held when this call was
		// made.
		Texture2D[] textures = texture2DList;
		RecievedAllTextures recieved = recievedAllTextures;
		ImageRequestDelegate reportTextures = (status) => recieved(status, textures);
		// Returns whatever checkImageRecieveResult returns; if it reassigns reportTextures, the
		// caller's recievedAllTextures is not changed.
		return checkImageRecieveResult(ref index, ref retrievedCount, totalImgCount, ref requestImageStatus, ref reportTextures, ref reqRetryCnt, exception, onRetry);
	}

	//画像を一枚ずつ取得 (届いた順に渡し、最後に全体を渡す。cancelで中断)
	public void requestImagesByPathSuccessively(string[] imagePathArray, Action<int, Texture2D[]> recievedAllTextures, Action<int, Texture2D> recievedTexture)
	{
		// Any earlier successive load is cancelled first, so only one runs at a time and the old
		// load's callbacks stop.
		cancelImageByPathSuccessively();
		// The handle is kept so that cancelImageByPathSuccessively can stop this load.
		successiveImageCoroutine = gameObject.StartCoroutine(loadImagesSuccessively(imagePathArray, recievedAllTextures, recievedTexture));
	}

	private IEnumerator loadImagesSuccessively(string[] imagePathArray, Action<int, Texture2D[]> recievedAllTextures, Action<int, Texture2D> recievedTexture)
	{
		// The status stays SENDING for the whole batch, not per image.
		requestImageStatus = NETWORKREQUESTSTATUS_SENDING;
		Texture2D[] textures = new Texture2D[imagePathArray.Length];
		// Holds the combined error code chosen by GetImageExceptionFromPrio; 0 means no error so
		// far.
		int exception = 0;
		for (int i = 0; i < imagePathArray.Length; i++) {
			RequestImageAction act = new RequestImageAction();
			act.setImagePath(imagePathArray[i]);
			act.index = i;
			act.request2Server();
			// The current action is stored so that a cancel can stop its connection mid-download.
			successiveImageAction = act;
			// Stepped here, so that stopping this coroutine stops the image's task too.
			IteratorTasks.Task task = new IteratorTasks.Task<WWW>(act.WaitForNetworkConnection);
			while (task.MoveNext()) {
				yield return task.Current;
			}
			if (task.Error != null) {
				// The error is folded into exception, and the loop goes on to the next image.
				exception = GetImageExceptionFromPrio(exception, ExceptionHandler(task.Error));
			}
			// A failed image is delivered as the dummy texture, so recievedTexture is called for
			// every index and textures holds no null entries.
			textures[i] = (act.imgTexture != null) ? act.imgTexture : RequestImageAction.getDummyTexture();
			recievedTexture(i, textures[i]);
		}
		// Both fields are cleared before the final callback, so a new load started from that
		// callback is not cancelled as if it were this one.
		successiveImageAction = null;
		successiveImageCoroutine = null;
		// As in requestImagesByPath, any failure but a cache write fails the batch; a missing image keeps the dummy texture.
		requestImageStatus = (exception != 0 && exception != (int)Game.Error.Code.IMAGE_CACHE_FAILED) ? exception : NETWORKREQUESTSTATUS_RESPONSED;
		// With an empty path array no image is fetched, and this reports RESPONSED with an empty
		// array.
		recievedAllTextures(requestImageStatus, textures);
	}

	public void cancelImageByPathSuccessively()
	{
		if (successiveImageCoroutine != null) {
			// The coroutine is stopped first, so no further image is requested. Neither callback
			// is called for a cancelled load, and requestImageStatus keeps its SENDING value.
			gameObject.StopCoroutine(successiveImageCoroutine);
			successiveImageCoroutine = null;
		}
		if (successiveImageAction != null) {
			// The download that is still in progress is then cancelled as well.
			successiveImageAction.cancelConnection();
			successiveImageAction = null;
		}
	}
}
