/*
 * Wraps the game's server calls: quiz-account and Google-account changes, hash creation, quest,
 * world, area, stage and deck data, and image fetches. Each request method sets its status to
 * ready and stores the caller's callback in a field kept for that kind of request. It then builds
 * a list of PostData form fields, prepares and sends the action, runs the action's wait as a
 * coroutine on gameObject, and sets the status to sending. If the wait fails, the error goes
 * through ExceptionHandler, and the stored callback is called once with the resulting status. If
 * the server answers, the matching recieve method calls and clears the callback and sets the
 * status to responded. Each kind keeps only one callback field, so calling the same request again
 * before its reply replaces the earlier caller's callback.
 */
#define DEBUG_ON
using UnityEngine;
using System;
using System.Collections;

public partial class NetworkRequestManager
{
    /// <summary>
    /// Sends the current password, the new password and its confirmation, each URL-encoded. The
    /// caller hears back from recieveChangeQuizAccount or, on a transport error, from the
    /// OnComplete handler below.
    /// </summary>
    public void changeQuizAccountPassword(string currentPassword, string newPassword, string newPasswordConfirm, ChangeQuizAccountPasswordDelegate _changeQuizAccountPasswordDelegate)
    {
		changeQuizAccountStatus = NETWORKREQUESTSTATUS_REQUEST_READY;
        // The delegate is kept in a field so that both the error handler and
        // recieveChangeQuizAccount can reach it; it is not passed along with the request.
        changeQuizAccountPasswordDelegate = _changeQuizAccountPasswordDelegate;

        ChangeQuizAccountPasswordAction passwordAction = new ChangeQuizAccountPasswordAction();
        ArrayList postDataList = new ArrayList();
        postDataList.Add(new PostData("currentPassword", AbstractNetworkAction.urlEncode(currentPassword)));
		postDataList.Add(new PostData("newPassword", AbstractNetworkAction.urlEncode(newPassword)));
		postDataList.Add(new PostData("newPasswordConfirm", AbstractNetworkAction.urlEncode(newPasswordConfirm)));

        passwordAction.preparePostData(postDataList);

        // The action is sent here; the task built below only waits on it through
        // WaitForNetworkConnection.
        passwordAction.request2Server();

		IteratorTasks.Task request;
		request = new IteratorTasks.Task<WWW> (passwordAction.WaitForNetworkConnection);
		// Only the error case is handled here. On success nothing in this lambda calls the
		// delegate; that is left to recieveChangeQuizAccount.
		request.OnComplete ((t)=>{
			if( t.Error != null ){
				changeQuizAccountStatus = ExceptionHandler(t.Error);
				if( changeQuizAccountPasswordDelegate != null ){
					changeQuizAccountPasswordDelegate(changeQuizAccountStatus);
					// Clearing the field after the call makes the delegate fire at most once. A
					// recieveChangeQuizAccount arriving after an error then finds null and only
					// updates the status.
					changeQuizAccountPasswordDelegate = null;
				}
			}
		});
		
		// The status becomes SENDING before the coroutine starts, so code that polls the status
		// sees the request as in flight from this point.
		changeQuizAccountStatus = NETWORKREQUESTSTATUS_SENDING;
		gameObject.StartCoroutine(request);
	}

	/// <summary>
	/// Answers both changeQuizAccountPassword and changeQuizAccountQuestion, because the two share
	/// this delegate field and status.
	/// </summary>
	public void recieveChangeQuizAccount(int result)
	{
        if (changeQuizAccountPasswordDelegate != null)
        {
            changeQuizAccountPasswordDelegate(result);
            changeQuizAccountPasswordDelegate = null;
        }

		changeQuizAccountStatus = NETWORKREQUESTSTATUS_RESPONSED;
	}

	/// <summary>
	/// Reuses the password-change status and delegate field, so a password change and a question
	/// change cannot both be pending: the later call replaces the earlier callback.
	/// </summary>
	public void changeQuizAccountQuestion(int secretQuestionType, string secretQuestionAnswer, ChangeQuizAccountPasswordDelegate _changeQuizAccountPasswordDelegate)
	{
		changeQuizAccountStatus = NETWORKREQUESTSTATUS_REQUEST_READY;
		changeQuizAccountPasswordDelegate = _changeQuizAccountPasswordDelegate;

		ChangeQuizAccountQuestionAction passwordAction = new ChangeQuizAccountQuestionAction();
		ArrayList postDataList = new ArrayList();
		// The question type is sent as an int without encoding; only the free-text answer goes
		// through urlEncode.
		postDataList.Add(new PostData("secretQuestionType", secretQuestionType));
		postDataList.Add(new PostData("secretQuestionAnswer", AbstractNetworkAction.urlEncode(secretQuestionAnswer)));

		passwordAction.preparePostData(postDataList);

		passwordAction.request2Server();

		IteratorTasks.Task request;
		request = new IteratorTasks.Task<WWW> (passwordAction.WaitForNetworkConnection);
		request.OnComplete ((t)=>{
			if( t.Error != null ){
				changeQuizAccountStatus = ExceptionHandler(t.Error);
				if( changeQuizAccountPasswordDelegate != null ){
					changeQuizAccountPasswordDelegate(changeQuizAccountStatus);
					changeQuizAccountPasswordDelegate = null;
				}
			}
		});

		changeQuizAccountStatus = NETWORKREQUESTSTATUS_SENDING;
		gameObject.StartCoroutine(request);
	}
	//追加機能
	//Googleアカウントを登録する
	public void createGoogleAccount(string account, string accountKey, CreateQuizAccountDelegate _createQuizAccountDelegate)
	{
		// Google registration reuses the quiz-account creation status and delegate, so it shares
		// one pending slot with that request.
		createQuizAccountStatus = NETWORKREQUESTSTATUS_REQUEST_READY;
		createQuizAccountDelegate = _createQuizAccountDelegate;

		GoogleAccountCreateAction googleAccountCreateAction = new GoogleAccountCreateAction();
		ArrayList postDataList = new ArrayList();
		// Here account and accountKey are added as given, not run through urlEncode as the
		// password fields above are.
		postDataList.Add(new PostData("account", account));
		postDataList.Add( new PostData ("accountKey", accountKey));
		
		googleAccountCreateAction.preparePostData(postDataList);

		googleAccountCreateAction.request2Server();

		IteratorTasks.Task request;
		request = new IteratorTasks.Task<WWW> (googleAccountCreateAction.WaitForNetworkConnection);
		request.OnComplete ((t) => {
			if (t.Error != null) {
				createQuizAccountStatus = ExceptionHandler (t.Error);
				if (createQuizAccountDelegate != null) {
					createQuizAccountDelegate (createQuizAccountStatus);
					createQuizAccountDelegate = null;
				}	
			}
		});

		createQuizAccountStatus = NETWORKREQUESTSTATUS_SENDING;
		gameObject.StartCoroutine( request );
	}
	//Googleアカウント認証する
	public void authGoogleAccount(string account, string accountKey ,string uniqueId, AuthQuizAccountDelegate _authQuizAccountDelegate)
	{
		// Shares the quiz-account auth status and delegate. On a transport error the delegate
		// receives the handler's status and null as its second argument.
		authQuizAccountStatus = NETWORKREQUESTSTATUS_REQUEST_READY;
		authQuizAccountDelegate = _authQuizAccountDelegate;

		GoogleAccountAuthAction googleAccountAuthAction = new GoogleAccountAuthAction();
		ArrayList postDataList = new ArrayList();
		postDataList.Add( new PostData("account", account));
		postDataList.Add( new PostData("accountKey", accountKey));
		postDataList.Add( new PostData("uniqueId", uniqueId));

		googleAccountAuthAction.preparePostData(postDataList);

		googleAccountAuthAction.request2Server();

		IteratorTasks.Task request;
		request = new IteratorTasks.Task<WWW> (googleAccountAuthAction.WaitForNetworkConnection);
		request.OnComplete((t) => {
			if( t.Error != null ){
				authQuizAccountStatus = ExceptionHandler (t.Error);
				if(authQuizAccountDelegate != null){
					authQuizAccountDelegate(authQuizAccountStatus, null);
					authQuizAccountDelegate = null;

				}
			}
		});
		gameObject.StartCoroutine( request );
		// SENDING is written only after StartCoroutine has returned. In this method and the two
		// Google methods below, that order is the reverse of the other request methods.
		authQuizAccountStatus = NETWORKREQUESTSTATUS_SENDING;
	}

	/// <summary>
	/// Sends the current password and the new password twice, all URL-encoded, for a Google
	/// account. The reply comes through receiveSetPasswordGoogleAccount.
	/// </summary>
	public void setPasswordGoogleAccount(string CurrentPaswword, string Password, string Password2
	                                     ,SetPasswordGoogleAccountDelegate _setPasswordGoogleAccountDelegate){
		setPasswordGoogleAccountStatus = NETWORKREQUESTSTATUS_REQUEST_READY;
		setPasswordGoogleAccountDelegate = _setPasswordGoogleAccountDelegate;
		GoogleAccountSetPasswordAction googleAccountSetPasswordAction = new GoogleAccountSetPasswordAction();
		ArrayList postDataList = new ArrayList ();

		postDataList.Add( new PostData("currentPassword", AbstractNetworkAction.urlEncode(CurrentPaswword)));
		postDataList.Add( new PostData("newPassword", AbstractNetworkAction.urlEncode(Password)));
		postDataList.Add(new PostData("newPasswordConfirm", AbstractNetworkAction.urlEncode(Password2)));

		googleAccountSetPasswordAction.preparePostData(postDataList);

		googleAccountSetPasswordAction.request2Server();

		IteratorTasks.Task request = new IteratorTasks.Task<WWW>(googleAccountSetPasswordAction.WaitForNetworkConnection);
		request.OnComplete((t) => {
			if(t.Error != null){
				setPasswordGoogleAccountStatus = ExceptionHandler(t.Error);
				if(setPasswordGoogleAccountDelegate != null){
					setPasswordGoogleAccountDelegate(setPasswordGoogleAccountStatus);
					setPasswordGoogleAccountDelegate = null;
				}
			}
		});
		gameObject.StartCoroutine( request );
		setPasswordGoogleAccountStatus = NETWORKREQUESTSTATUS_SENDING;
	}

	/// <summary>
	/// Hands the server's result to the stored callback once, then marks the password request as
	/// responded.
	/// </summary>
	public void receiveSetPasswordGoogleAccount(int result){
		if(setPasswordGoogleAccountDelegate != null)
		{
			setPasswordGoogleAccountDelegate(result);
			setPasswordGoogleAccountDelegate = null;
		}

		setPasswordGoogleAccountStatus = NETWORKREQUESTSTATUS_RESPONSED;
	}

	/// <summary>
	/// All three fields, including account and uniqueId, are URL-encoded here, unlike in
	/// authGoogleAccount. The user data comes back through receiveGoogleAuthForIosDelegate.
	/// </summary>
	public void googleAuthForIos(string account, string password, string uniqueId, GoogleAuthForIosDelegate _googleAuthForIosDelegate){

		googleAuthForIosStatus = NETWORKREQUESTSTATUS_REQUEST_READY;
		googleAuthForIosDelegate = _googleAuthForIosDelegate;
		GoogleAuthForIosAction googleAuthForIosAction = new GoogleAuthForIosAction( );
		ArrayList postDataList = new ArrayList ();

		postDataList.Add( new PostData("account", AbstractNetworkAction.urlEncode(account)));
		postDataList.Add(new PostData("password", AbstractNetworkAction.urlEncode(password)));
		postDataList.Add(new PostData("uniqueId", AbstractNetworkAction.urlEncode(uniqueId)));

		googleAuthForIosAction.preparePostData(postDataList);
		googleAuthForIosAction.request2Server();

		IteratorTasks.Task request = new IteratorTasks.Task<WWW>(googleAuthForIosAction.WaitForNetworkConnection);
		request.OnComplete((t) => {
			if(t.Error != null){
				googleAuthForIosStatus = ExceptionHandler(t.Error);
				if(googleAuthForIosDelegate != null)
				{
					googleAuthForIosDelegate(googleAuthForIosStatus, null);
					googleAuthForIosDelegate = null;
				}
			}
		});
		gameObject.StartCoroutine( request );
		googleAuthForIosStatus = NETWORKREQUESTSTATUS_SENDING;
	}

	/// <summary>
	/// On success passes advancedUserData through; the error path in googleAuthForIos passes null
	/// in its place.
	/// </summary>
	public void receiveGoogleAuthForIosDelegate(int result, AdvancedUserData advancedUserData)
	{
		if(googleAuthForIosDelegate != null)
		{
			googleAuthForIosDelegate(result, advancedUserData);
			googleAuthForIosDelegate = null;
		}
		googleAuthForIosStatus = NETWORKREQUESTSTATUS_RESPONSED;
	}
	//Nhash作成
	public void requestNewNHash(int userId, NewNHashDelegate _newNHashDelegate)
	{
		// Sends the user id under key "i" and waits for recieveNewNHash. The status field is named
		// requestNewHashStatus, not after NHash.
		requestNewHashStatus = NETWORKREQUESTSTATUS_REQUEST_READY;
		newNHashDelegate = _newNHashDelegate; 
		
		NewNHashAction newNHashAction = new NewNHashAction();
		ArrayList postDataList = new ArrayList();
		postDataList.Add(new PostData("i", userId));
		
		newNHashAction.preparePostData(postDataList);
		
		newNHashAction.request2Server();
		
		IteratorTasks.Task request;
		request = new IteratorTasks.Task<WWW>(newNHashAction.WaitForNetworkConnection);
		request.OnComplete((t) => {
			if(t.Error != null)
			{
				requestNewHashStatus = ExceptionHandler(t.Error);
				
				if(newNHashDelegate != null)
				{
					newNHashDelegate(requestNewHashStatus);
					newNHashDelegate = null;
				}
			}
		});
		
		requestNewHashStatus = NETWORKREQUESTSTATUS_SENDING;
		gameObject.StartCoroutine(request);
	}
	
	/// <summary>
	/// Calls the stored callback with the server's status once, then marks the hash request as
	/// responded.
	/// </summary>
	public void recieveNewNHash(int status)
	{
		if(newNHashDelegate != null)
		{
			newNHashDelegate(status);
			newNHashDelegate = null;
		}
		
		requestNewHashStatus = NETWORKREQUESTSTATUS_RESPONSED;
	}
	//敵マスターのiconを作成
	public void requestEnemyImage(ArrayList battleEnemyDataList, ImageRequestDelegate imageRequestDelegate)
	{
		// No network action is built here. The enemy list, recieveEnemyImage as the completion
		// callback, and the caller's imageRequestDelegate all go to the BattleDataManager
		// singleton, and this class does not store imageRequestDelegate.
		requestEnemyImageStatus = NETWORKREQUESTSTATUS_REQUEST_READY;
		
		BattleDataManager battleDataManager = EL_Singleton<BattleDataManager>.GetInstance();
		battleDataManager.setBattleEnemyData(battleEnemyDataList, recieveEnemyImage, imageRequestDelegate);
		
		requestEnemyImageStatus = NETWORKREQUESTSTATUS_SENDING;
		
	}
	
	/// <summary>
	/// Both arguments are ignored; the callback only moves the enemy-image status to responded.
	/// </summary>
	public void recieveEnemyImage(int result, int imageSizeType)
	{
		requestEnemyImageStatus = NETWORKREQUESTSTATUS_RESPONSED;
	}
	//QuestStepの状態を作成
	public void requestQuestStepData(QuestData questData, int userId, int deckNo, string helperVersion, int helperUserId, QuestStepDataDelegate _questStepDataDelegate, bool retry = false)
	{
		// The retry flag decides whether this call starts a new request identity or repeats the
		// last one.
		requestQuestStepDataStatus = NETWORKREQUESTSTATUS_REQUEST_READY;
		questStepDataDelegate      = _questStepDataDelegate;
		
		if(!retry)
		{
			// Milliseconds since 1970-01-01, taken from the local DateTime.Now rather than UTC. A
			// fresh call stores it in qsdReqTimeStamp together with a retry count of 0.
			qsdReqTimeStamp = (ulong)(DateTime.Now - new DateTime(1970, 1, 1)).TotalMilliseconds;
			qsdRetryCount = 0;
		}
		else
		{
			// A retry keeps the stored timestamp and bumps the count. A first call sends rcnt 0,
			// the next retry sends the same tms with rcnt 1, then 2, and so on.
			qsdRetryCount++;
		}
        // Logged on every call, retries included, so a repeated tms with a rising retry value
        // shows up in the log.
        Debug.Log("TimeStamp=" + qsdReqTimeStamp.ToString() + "   retry=" + qsdRetryCount.ToString()+ "   "+DateTime.Now);

        ArrayList postDataList = new ArrayList();
		postDataList.Add(new PostData("QuestStep", 1));
		postDataList.Add(new PostData("i"        , userId));
		// The deck index is sent one-based: deckNo 0 goes out as deck 1.
		postDataList.Add(new PostData("deck"     , deckNo+1));
		postDataList.Add(new PostData("huver"	 , helperVersion));
		postDataList.Add(new PostData("huid"     , helperUserId));
		postDataList.Add(new PostData("tms"	     , qsdReqTimeStamp.ToString()));
		postDataList.Add(new PostData("rcnt"     , qsdRetryCount.ToString()));
		postDataList.Add(new PostData("notifGrimore" , EL_Singleton<PlayersStatus>.GetInstance().GetConfigStatus_NOTIFGRIMORE()));
		postDataList.Add(new PostData("notifRecover" , EL_Singleton<PlayersStatus>.GetInstance().GetConfigStatus_NOTIFACTIONFULL()));
		// The two notification settings come from PlayersStatus and the attack mode from
		// GameManager, read at the moment of the call.
		postDataList.Add(new PostData("attmode" , EL_Singleton<GameManager>.GetInstance().attmode));

		IteratorTasks.Task request = null;

		// Defender play adds the enemy unique id and room id and sends through
		// DefenceQuestStepAction. Otherwise the quest's step-generation id is added and
		// QuestStepAction is used. Both branches share the same base fields and the same error
		// handling.
		if(EL_Singleton<GameManager>.GetInstance().IsDefender()){
			postDataList.Add(new PostData("esid", EL_Singleton<DefenceManager>.GetInstance().EnemyUniqueID));
			postDataList.Add(new PostData("rmid", EL_Singleton<DefenceManager>.GetInstance().RoomID.ToString()));

			DefenceQuestStepAction questStepAction = new DefenceQuestStepAction();

			questStepAction.preparePostData(postDataList);
			
			questStepAction.request2Server();
			
			request = new IteratorTasks.Task<WWW>(questStepAction.WaitForNetworkConnection);
			request.OnComplete((t) => {
				if(t.Error != null)
				{
					requestQuestStepDataStatus = ExceptionHandler(t.Error);
					
					if(questStepDataDelegate != null)
					{
						// On failure the callback still gets empty ArrayLists for the deck and
						// quiz lists, with null for the other data and false for both helper
						// flags.
						questStepDataDelegate(requestQuestStepDataStatus, null, null, new ArrayList(), new ArrayList(), null, null, false, false, null);
						questStepDataDelegate = null;
					}
				}
			});
		}else{
			// questData is dereferenced only in this branch, so a null questData is only reached
			// when not defending.
			postDataList.Add(new PostData("qsi", questData.id4StepGen));
			
			QuestStepAction questStepAction = new QuestStepAction();
			questStepAction.preparePostData(postDataList);
			
			questStepAction.request2Server();
			
			request = new IteratorTasks.Task<WWW>(questStepAction.WaitForNetworkConnection);
			request.OnComplete((t) => {
				if(t.Error != null)
				{
					requestQuestStepDataStatus = ExceptionHandler(t.Error);
					
					if(questStepDataDelegate != null)
					{
						questStepDataDelegate(requestQuestStepDataStatus, null, null, new ArrayList(), new ArrayList(), null, null, false, false, null);
						questStepDataDelegate = null;
					}
				}
			});
		}
		// request has been assigned in both branches by this point, so the coroutine always
		// receives a task.
		requestQuestStepDataStatus = NETWORKREQUESTSTATUS_SENDING;
		gameObject.StartCoroutine(request);
	}
	
	/// <summary>
	/// Passes every argument through unchanged. Unlike the stage and deck receivers, it does not
	/// replace null lists with empty ones.
	/// </summary>
	public void recieveQuestStepData(int resultu, QuestStepData questStepData, UserCardData helperLeaderCard, ArrayList userDeckDataList, ArrayList quizDataList, UserStatusData userStatusData, UserStatusData helpUserStatusData, bool isHelperFollow, bool isHelperFollower, System.Collections.Generic.List<DefenceQuestMemberData> questMember)
	{
		if(questStepDataDelegate != null)
		{
			questStepDataDelegate(resultu, questStepData, helperLeaderCard, userDeckDataList, quizDataList, userStatusData, helpUserStatusData, isHelperFollow, isHelperFollower, questMember);
			questStepDataDelegate = null;
		}
		
		requestQuestStepDataStatus = NETWORKREQUESTSTATUS_RESPONSED;
	}
	//Worldの状態を作成
	public void requestWorldData(int worldId, int userId, WorldDataDelegate _worldDataDelegate)
	{
		// The key "World" with value 1 selects the world data, and "w" carries the world id. The
		// reply arrives through recieveWorldData.
		requestWorldDataStatus = NETWORKREQUESTSTATUS_REQUEST_READY;
		worldDataDelegate   = _worldDataDelegate;
		
		DataRequestAction dataRequestAction = new DataRequestAction();
		ArrayList postDataList = new ArrayList();
		postDataList.Add(new PostData("World", 1));
		postDataList.Add(new PostData("i", userId));
		postDataList.Add(new PostData("w", worldId));
	 
		dataRequestAction.preparePostData(postDataList);
		
		dataRequestAction.request2Server();

		IteratorTasks.Task request;
		request = new IteratorTasks.Task<WWW>(dataRequestAction.WaitForNetworkConnection);
		request.OnComplete((t) => {
			if(t.Error != null)
			{
				requestWorldDataStatus = ExceptionHandler(t.Error);

				if(worldDataDelegate != null)
				{
					// The callback gets NETWORKREQUESTSTATUS_SYSTEMERROR, not the value
					// ExceptionHandler returned, although that value is what the status field
					// holds.
					worldDataDelegate(NETWORKREQUESTSTATUS_SYSTEMERROR, null);
					worldDataDelegate = null;
				}
			}
		});
		
		requestWorldDataStatus = NETWORKREQUESTSTATUS_SENDING;
		gameObject.StartCoroutine(request);
	}
	
	public void recieveWorldData(int result, ArrayList worldDataList)
	{
		if(worldDataDelegate != null)
		{
			worldDataDelegate(result, worldDataList);
			worldDataDelegate = null;
		}
		
		requestWorldDataStatus = NETWORKREQUESTSTATUS_RESPONSED;
	}
	//AreaListを作成
	public void requestAreaDataList(int worldId, int userId, AreaDataListDelegate _areaDataListDelegate)
	{
		// Requests the areas of one world; the "Area" flag with value 1 picks the data kind on the
		// same DataRequestAction used for worlds.
		requestAreaDataListStatus = NETWORKREQUESTSTATUS_REQUEST_READY;
		areaDataListDelegate      = _areaDataListDelegate;

		DataRequestAction dataRequestAction = new DataRequestAction();
		ArrayList postDataList = new ArrayList();
		postDataList.Add(new PostData("Area", 1));
		postDataList.Add(new PostData("i"   , userId));
		postDataList.Add(new PostData("w"   , worldId));
		dataRequestAction.preparePostData(postDataList);
		
		dataRequestAction.request2Server();

		IteratorTasks.Task request;
		request = new IteratorTasks.Task<WWW>(dataRequestAction.WaitForNetworkConnection);
		request.OnComplete( (t) => {
			if(t.Error != null){
				requestAreaDataListStatus = ExceptionHandler(t.Error);

				if(areaDataListDelegate != null)
				{
					// On failure the personal-present list and the defence reward are new empty
					// objects, while every other payload is null.
					areaDataListDelegate(requestAreaDataListStatus, null, null, null, null, new System.Collections.Generic.List<PvnEventPresentPersonalData>(), null, new DefenceRewardData());
					areaDataListDelegate = null;
				}
			}
		});

		requestAreaDataListStatus = NETWORKREQUESTSTATUS_SENDING;
		gameObject.StartCoroutine(request);
	}
	
	/// <summary>
	/// Hands the areas, dungeons, banners and event-present data to the callback in one call, then
	/// marks the area request as responded.
	/// </summary>
	public void recieveAreaDataList(int result, ArrayList areaDataList, ArrayList dungeonDataList, System.Collections.Generic.List<BannerData> bannerDataList,
	        PvnEventPresent pvnEventPresent, System.Collections.Generic.List<PvnEventPresentPersonalData> personalPresent, PvnEventPresentTotalData totalPresent, DefenceRewardData _defReward)
	{
		if(areaDataListDelegate != null)
		{
			areaDataListDelegate(result, areaDataList, dungeonDataList, bannerDataList, pvnEventPresent, personalPresent,
			                                            totalPresent, _defReward);
			areaDataListDelegate = null;
		}
		
		requestAreaDataListStatus = NETWORKREQUESTSTATUS_RESPONSED;
	}
	//StageListを作成
	public void requestStageDataList(int worldId, int areaId, int userId, StageDataListDelegate _stageDataListDelegate, CatMessageDataListDelegate _catMessageDataListDelegate, ImageRequestDelegate imageRequestDelegate)
	{
		// Two callbacks are stored: one for stage data and one for cat messages, which arrive
		// through separate recieve methods.
		requestStageDataListStatus = NETWORKREQUESTSTATUS_REQUEST_READY;
		stageDataListDelegate      = _stageDataListDelegate;
		catMessageDataListDelegate = _catMessageDataListDelegate;
		
		DataRequestAction dataRequestAction = new DataRequestAction();
		ArrayList postDataList = new ArrayList();
		postDataList.Add(new PostData("Stage", 1));
		postDataList.Add(new PostData("i"    , userId));
		postDataList.Add(new PostData("w"    , worldId));
		postDataList.Add(new PostData("a"    , areaId));
		
		dataRequestAction.preparePostData(postDataList);
		
		dataRequestAction.request2Server();

		IteratorTasks.Task request;
		request = new IteratorTasks.Task<WWW>(dataRequestAction.WaitForNetworkConnection);
		request.OnComplete((t) => {
			if(t.Error != null){
				requestStageDataListStatus = ExceptionHandler(t.Error);
				
				if(stageDataListDelegate != null)
				{
					// Only the stage callback is told of a transport error.
					// catMessageDataListDelegate stays stored and is not called on this path.
					stageDataListDelegate(requestStageDataListStatus, new ArrayList());
					stageDataListDelegate = null;
				}

				// imageRequestDelegate is the parameter captured by this lambda, not a field. It
				// is called on every transport error, and nothing in this method calls it on
				// success.
				imageRequestDelegate(requestStageDataListStatus);
			}
		});

		requestStageDataListStatus = NETWORKREQUESTSTATUS_SENDING;
		gameObject.StartCoroutine(request);
	}
	
	public void recieveStageDataList(int result, ArrayList stageDataList)
	{
		if(stageDataListDelegate != null)
		{
			// A null stage list from the server reaches the callback as an empty ArrayList.
			stageDataListDelegate(result, (stageDataList == null) ? new ArrayList() : stageDataList);
			stageDataListDelegate = null;
		}
		
		requestStageDataListStatus = NETWORKREQUESTSTATUS_RESPONSED;
	}

	/// <summary>
	/// Sets no status; the stage request's status is tracked only by recieveStageDataList.
	/// </summary>
	public void recieveCatMessageDataList(ArrayList catMessageDataList)
	{
		if(catMessageDataListDelegate != null)
		{
			catMessageDataListDelegate((catMessageDataList == null) ? new ArrayList() : catMessageDataList);
			catMessageDataListDelegate = null;
		}
	}
	//QuestListをデータ作成
	public void requestQuestDataList(int stageId, int userId, QuestDataListDelegate _questDataListDelegate)
	{
		// Unlike the DataRequestAction calls, the "Stage" key here carries the stage id itself
		// rather than a flag value of 1.
		requestQuestDataListStatus = NETWORKREQUESTSTATUS_REQUEST_READY;
		questDataListDelegate      = _questDataListDelegate;
		
		QuestAction questAction = new QuestAction();
		// The stage id is also stored on the QuestAction before preparePostData.
		questAction.stageId = stageId;
		
		ArrayList postDataList = new ArrayList();
		postDataList.Add(new PostData("Stage", stageId));
		postDataList.Add(new PostData("i"    , userId));
		questAction.preparePostData(postDataList);
		
		questAction.request2Server();

		IteratorTasks.Task request;
		request = new IteratorTasks.Task<WWW>(questAction.WaitForNetworkConnection);
		request.OnComplete((t) => {
			if(t.Error != null){
				requestQuestDataListStatus = ExceptionHandler(t.Error);
				
				if(questDataListDelegate != null)
				{
					questDataListDelegate(requestQuestDataListStatus, new ArrayList());
					questDataListDelegate = null;
				}
			}
		});

		requestQuestDataListStatus = NETWORKREQUESTSTATUS_SENDING;
		gameObject.StartCoroutine(request);
	}
	
	public void recieveQuestDataList(int result, ArrayList questDataList)
	{
		if(questDataListDelegate != null)
		{
			questDataListDelegate(result, questDataList);
			questDataListDelegate = null;
		}
		
		requestQuestDataListStatus = NETWORKREQUESTSTATUS_RESPONSED;
	}
	
	/// <summary>
	/// Takes a room id and an enemy id and passes them straight to request2Server; no PostData list
	/// is built.
	/// </summary>
	public void RequestDefenderQuestData(long roomID, int enemyID, DefenderQuestDataDelegate defenderQuestDelegate)
	{
		requestDefenderQuestDataStatus = NETWORKREQUESTSTATUS_REQUEST_READY;
		defenderQuestDataDelegate      = defenderQuestDelegate;
		
		DefenderQuestAction questAction = new DefenderQuestAction();
		questAction.request2Server(roomID, enemyID);

		IteratorTasks.Task request;
		request = new IteratorTasks.Task<WWW>(questAction.WaitForNetworkConnection);
		request.OnComplete((t) => {
			if(t.Error != null){
				requestDefenderQuestDataStatus = ExceptionHandler(t.Error);
				
				if(defenderQuestDataDelegate != null)
				{
					// On failure the callback gets a new empty QuestData and an empty member list
					// instead of nulls.
					defenderQuestDataDelegate(requestDefenderQuestDataStatus, new QuestData() ,new System.Collections.Generic.List<DefenceQuestMemberData>());
					defenderQuestDataDelegate = null;
				}
			}
		});

		requestDefenderQuestDataStatus = NETWORKREQUESTSTATUS_SENDING;
		gameObject.StartCoroutine(request);
	}
	
	/// <summary>
	/// Passes the quest and member data through unchanged once, then marks the defender request as
	/// responded.
	/// </summary>
	public void recieveDefenderQuestData(int result, QuestData defenderQuestData, System.Collections.Generic.List<DefenceQuestMemberData> memberData)
	{
		if(defenderQuestDataDelegate != null)
		{
			defenderQuestDataDelegate(result, defenderQuestData, memberData);
			defenderQuestDataDelegate = null;
		}
		
		requestDefenderQuestDataStatus = NETWORKREQUESTSTATUS_RESPONSED;
	}
	//AreaListをtextureで使う背景画像を作成
	public void requestAreaTexture(AreaData currentAreaData, ImageRequestDelegate imageRequestDelegate)
	{   
		// The area background is loaded through requestImageData with two callbacks:
		// createAreaBgImageRequest builds and sends the request, and setAreaBgImage stores the
		// result. The last argument, 0, starts the retry count at zero.
		requestAreaTextureListStatus = NETWORKREQUESTSTATUS_REQUEST_READY;
		requestImageData(currentAreaData, createAreaBgImageRequest, setAreaBgImage, imageRequestDelegate, 0);
		requestAreaTextureListStatus = NETWORKREQUESTSTATUS_SENDING;	}
	
	/// <summary>
	/// The argument must be an AreaData. Any other type makes the cast throw InvalidCastException.
	/// </summary>
	public RequestImageAction createAreaBgImageRequest(System.Object imgContainingData)
	{
		RequestImageAction requestImageAction = new RequestImageAction();
		// Images are looked up under the "area" path using the area's imgName.
		requestImageAction.setImagePath("area", ((AreaData)imgContainingData).imgName);
		
		requestImageAction.request2Server();
		
		return requestImageAction;
	}
	
	public void setAreaBgImage(object imgContainingData, Texture2D texture)
	{
		((AreaData)imgContainingData).setTexture(texture);
		
		// Runs after the texture is attached to the area, so a responded status means the texture
		// is already set.
		requestAreaTextureListStatus = NETWORKREQUESTSTATUS_RESPONSED;
	}
	
	//ダンジョンの背景画像を作成
	public void requestDungeonTextureList(QuestData currentQuestData, ImageRequestDelegate imageRequestDelegate, int reqRetryCnt = 0)
	{
		// requestDungeonImageData reports through its bool result whether a request went out.
		requestDungeonTextureListStatus = NETWORKREQUESTSTATUS_REQUEST_READY;
		bool ret = requestDungeonImageData(currentQuestData, createDungeonImageRequest, imageRequestDelegate, reqRetryCnt);
		
		// When it returns false, the status is marked responded and imageRequestDelegate is called
		// at once with that status, so the caller is not left waiting on that path.
		if(ret) requestDungeonTextureListStatus = NETWORKREQUESTSTATUS_SENDING;
		else
		{
			requestDungeonTextureListStatus = NETWORKREQUESTSTATUS_RESPONSED;
			imageRequestDelegate(requestDungeonTextureListStatus);
		}
	}
	
	/// <summary>
	/// Builds and sends one image request for imgNameArray[index] under the given path. An index
	/// outside the array throws IndexOutOfRangeException.
	/// </summary>
	public RequestImageAction createDungeonImageRequest(int index, string path, string[] imgNameArray)
	{
		RequestImageAction requestImageAction = new RequestImageAction();
		requestImageAction.setImagePath(path, imgNameArray[index]);
		
		requestImageAction.request2Server();
		
		return requestImageAction;
	}
	
	//ユーザのデッキを作成
	public void requestUserDeckData(int userId, UserDeckDataListDelegate _userDeckDataListDelegate)
	{
		// Requests a single deck list via the "UserDeck" flag; recieveUserDeckData delivers the
		// result.
		requestUserDeckDataListStatus = NETWORKREQUESTSTATUS_REQUEST_READY;
		userDeckDataListDelegate      = _userDeckDataListDelegate;
		
		DataRequestAction dataRequestAction = new DataRequestAction();
		ArrayList postDataList = new ArrayList();
		postDataList.Add(new PostData("UserDeck", 1));
		postDataList.Add(new PostData("i", userId));
		
		dataRequestAction.preparePostData(postDataList);
		
		dataRequestAction.request2Server();

		IteratorTasks.Task request;
		request = new IteratorTasks.Task<WWW>(dataRequestAction.WaitForNetworkConnection);
		request.OnComplete((t) => {
			if(t.Error != null){
				requestUserDeckDataListStatus = ExceptionHandler(t.Error);

				if(userDeckDataListDelegate != null)
				{
					userDeckDataListDelegate(requestUserDeckDataListStatus, new ArrayList());
					userDeckDataListDelegate = null;
				}
			}
		});

		requestUserDeckDataListStatus = NETWORKREQUESTSTATUS_SENDING;
		gameObject.StartCoroutine(request);
	}
	
	public void recieveUserDeckData(int result, ArrayList userDeckDataList)
	{
		if(userDeckDataListDelegate != null)
		{
			// A null deck list reaches the callback as an empty ArrayList.
			userDeckDataListDelegate(result, (userDeckDataList == null) ? new ArrayList() : userDeckDataList);
			userDeckDataListDelegate = null;
		}
		
		requestUserDeckDataListStatus = NETWORKREQUESTSTATUS_RESPONSED;
	}

	/// <summary>
	/// Requests all decks via the "UserDecks" flag. The reply is decoded in
	/// recieveUserMultiDeckData.
	/// </summary>
	public void requestUserMultiDeckData(int userId, UserMultiDeckDataListDelegate _userMultiDeckDataListDelegate)
    {
        requestUserMultiDeckDataListStatus = NETWORKREQUESTSTATUS_REQUEST_READY;
        userMultiDeckDataListDelegate = _userMultiDeckDataListDelegate;

        DataRequestAction dataRequestAction = new DataRequestAction();
        ArrayList postDataList = new ArrayList();
        postDataList.Add(new PostData("UserDecks", 1));
        postDataList.Add(new PostData("i", userId));

        dataRequestAction.preparePostData(postDataList);

        dataRequestAction.request2Server();

		IteratorTasks.Task request;
		request = new IteratorTasks.Task<WWW>(dataRequestAction.WaitForNetworkConnection);
		request.OnComplete((t) => {
			if(t.Error != null){
				requestUserMultiDeckDataListStatus = ExceptionHandler(t.Error);

				if(userMultiDeckDataListDelegate != null)
				{
					// On failure the deck count is -1 and the deck array is null, the same values
					// sent for a reply with no decks.
					userMultiDeckDataListDelegate(requestUserMultiDeckDataListStatus, -1, null);
					userMultiDeckDataListDelegate = null;
				}
			}
		});

        requestUserMultiDeckDataListStatus = NETWORKREQUESTSTATUS_SENDING;
		gameObject.StartCoroutine(request);
    }

    /// <summary>
    /// Decodes a packed list. Element 0 is a boxed int, and every later element is a UserDeckData
    /// array, one per deck.
    /// </summary>
    public void recieveUserMultiDeckData(int result, ArrayList userMultiDeckDataList)
    {
        if (userMultiDeckDataListDelegate != null)
        {
            // With fewer than two elements there are no deck arrays, so the callback gets -1 and
            // null.
            if (userMultiDeckDataList.Count < 2)
            {
                userMultiDeckDataListDelegate(result, -1, null);
            }
            else
            {
                // The count sent is one less than element 0. For a list of [4, a, b, c],
                // maxDeckCnt is 3 and the callback receives the three arrays a, b and c.
                int maxDeckCnt = (int)userMultiDeckDataList[0] - 1;
                System.Collections.Generic.List<UserDeckData[]> multiDeckDataList = new System.Collections.Generic.List<UserDeckData[]>();
                // Starts at 1 to skip the count held in element 0; each element is cast, so an
                // element of another type throws InvalidCastException.
                for (int i = 1; i < userMultiDeckDataList.Count; i++)
                {
                    multiDeckDataList.Add((UserDeckData[])userMultiDeckDataList[i]);
                }
                userMultiDeckDataListDelegate(result, maxDeckCnt, multiDeckDataList.ToArray());

            }
            userMultiDeckDataListDelegate = null;
        }
        requestUserMultiDeckDataListStatus = NETWORKREQUESTSTATUS_RESPONSED;
    }
}
