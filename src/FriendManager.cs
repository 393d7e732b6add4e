/*
 * Drives the friend screens. It swaps the current friend sub-scene prefab under this object and
 * runs the network requests for friend lists, candidate searches, profiles, messages, greetings
 * and follow changes. The state field works as a busy marker: the search methods refuse to start
 * unless it is NONE, and each completion path sets it back to NONE, though follow changes do so
 * only after their result dialog closes. Scene changes are deferred: ChangeScene marks
 * CHANGE_SCENE_EXEC, either at once or after a master fade-out, and the next Update builds the
 * prefab. List results are stored in friend_info or message_info, and the leader-card images are
 * fetched before the caller's callback fires.
 */
using UnityEngine;
using System;
using System.Collections;

public class FriendManager : EL_Singleton<FriendManager>
{
	/// <summary>
	/// The handler receives 1 once the messages and their images are stored, or
	/// ERROR_USER_NOT_FOUND when the request returned another negative code.
	/// </summary>
	public delegate void OnListMessageCompleteDelegate(int result);
	/// <summary>
	/// The handler receives 1 once the list and its images are stored, or ERROR_USER_NOT_FOUND
	/// after a network error dialog closes.
	/// </summary>
	public delegate void OnSearchCompleteDelegate(int result);

	/// <summary>
	/// ERROR_USER_NOT_FOUND and ERROR_FOLLOWING share -1, so which meaning a -1 has depends on the
	/// request that produced it. OnAddFollowUserComplete compares against the literals -1 to -4
	/// rather than these names.
	/// </summary>
	public const int ERROR_USER_NOT_FOUND	= -1;
	public const int ERROR_FOLLOWING		= -1;
	public const int ERROR_FOLLOWER			= -2;
	public const int ERROR_ALREADY			= -3;
	public const int ERROR_MYSELF			= -4;
	public const int ERROR_BAN				= -101;
	
	/// <summary>
	/// Chooses the prefab in ChangeScene_Impl. NONE means no change is pending after a build, and
	/// both NONE and MENU load the menu prefab.
	/// </summary>
	public enum SCENE
	{
		NONE = 0,
		
		MENU = 1,
		
		FOLLOWING = 2,
		
		FOLLOWER = 3,
		
		SEARCH = 4,
		
		MESSAGE = 5,
		
		MESSAGE_VIEW = 6,
		
		INVITE = 7
	}
	
	/// <summary>
	/// Update acts only on CHANGE_SCENE_EXEC. The other values record which request is in flight.
	/// READY is the same value as NONE (0).
	/// </summary>
	public enum STATE
	{
		NONE = 0,
	
		SEARCH = 1,
		
		PROFILE = 2,
		
		MESSAGE_GET = 3,
		
		CHANGE_SCENE_FADE_OUT = 4,
		
		CHANGE_SCENE_EXEC = 5,
		
		CHEER = 6,
		
		FOLLOW = 7,
		
		FOLLOW_DELETE = 8,
		
		READY = NONE,	// idle, no request pending
	}
	
	/// <summary>
	/// Page data from the last friend list. texture_array is index-aligned with data_list when
	/// images were requested. page_max is at least 1 once a result has been stored.
	/// </summary>
	public class FriendInfo
	{
		public ArrayList data_list;
		public Texture2D[] texture_array;
		public int page_now = 1;
		public int page_max = 1;
	}
	
	/// <summary>
	/// Page data from the last message list, filled in the same way as FriendInfo.
	/// </summary>
	public class MessageInfo
	{
		public ArrayList data_list;
		public Texture2D[] texture_array;
		public int page_now = 1;
		public int page_max = 1;
	}

	private SCENE				next_scene;
	private GameObject			scene_obj;
	private STATE				state;
	
	/// <summary>
	/// Holds the requested page until the response arrives, then it is copied into page_now. Every
	/// list request writes this one field.
	/// </summary>
	private int					page_temp;
	
	private FriendInfo			friend_info		= new FriendInfo();
	
	/// <summary>
	/// Set by RequestFriendDetail or SetDetailFriendData. RequestListMessage and the MESSAGE_VIEW
	/// scene change both read it, so it must be set before either one runs.
	/// </summary>
	private FriendData 			detail_friend_data = null;
	private Texture2D 			detail_friend_texture = null;
	
	private MessageInfo			message_info	= new MessageInfo();
	
	private OnListMessageCompleteDelegate	onListMessageCompleteDelegate	= null;
	
	/// <summary>
	/// This is null when a greeting or follow was requested by name and id, and in that case
	/// greetingFlag is not updated on success.
	/// </summary>
	private FriendData			current_friend_data;
	
	/// <summary>
	/// The name formatted into the follow-success and delete-success dialogs.
	/// </summary>
	private string				friendName;
	
	private OnSearchCompleteDelegate		onSearchCompleteDelegate		= null;
	
	/// <summary>
	/// These handlers are shared between RequestFriendDetail and the greeting and follow requests,
	/// and each later request overwrites the one it uses.
	/// </summary>
	private ProfileManager.OnCheerDelegate			onProfileCheerDelegate			= null;
	private ProfileManager.OnFollowOnDelegate		onProfileFollowOnDelegate		= null;
	private ProfileManager.OnFollowOffDelegate		onProfileFollowOffDelegate		= null;
	private ProfileManager.OnCloseCompleteDelegate	onProfileCloseCompleteDelegate	= null;
	
	public FriendInfo	GetFriendInfo()
	{
		return friend_info;
	}
	public FriendData GetDetailFriendData()
	{
		return detail_friend_data;
	}
	public void SetDetailFriendData(FriendData data)
	{
		detail_friend_data = data;
	}
	
	public Texture2D GetDetailFriendTexture()
	{
		return detail_friend_texture;
	}
	public void SetDetailFriendTexture (Texture2D texture)
	{
		detail_friend_texture = texture;
	}
	
	public MessageInfo	GetMessageInfo()
	{
		return message_info;
	}
	
	protected override void Initialize()
	{
	}
	
	/// <summary>
	/// Requests an immediate change to MENU, so the menu is built on the next Update without a
	/// fade-out, and then starts the main BGM.
	/// </summary>
	public void Init()
	{
		ChangeScene(SCENE.MENU, true);
		
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.BGM.Main);
	}
	
	/// <summary>
	/// Only CHANGE_SCENE_EXEC is handled. State is reset to NONE before the build, so the build
	/// runs once per request.
	/// </summary>
	void Update()
	{
		switch(state)
		{
			case STATE.CHANGE_SCENE_EXEC:
				state = STATE.NONE;
				ChangeScene_Impl();
				// Fades back in only when the master fader is still faded. An immediate change,
				// such as the one from Init, needs no fade-in.
				if(EL_Singleton<FaderManager>.GetInstance().isFade(FaderManager.TYPE.MASTER))
					EL_Singleton<FaderManager>.GetInstance().FadeIn_Master(null);
				break;
		}
	}
	
	private void ChangeScene_Impl()
	{
		Destroy(scene_obj);
		
		string name;
		// INVITE reuses the FriendSearch prefab. NONE, MENU and any other value fall through to
		// FriendMenu.
		switch(next_scene)
		{
			case SCENE.FOLLOWING:
				name = "FriendFollowing";
				break;
			
			case SCENE.FOLLOWER:
				name = "FriendFollower";
				break;
			
			case SCENE.SEARCH:
				name = "FriendSearch";
				break;
			
			case SCENE.MESSAGE:
				name = "FriendMessage";
				break;
			
			case SCENE.MESSAGE_VIEW:
				name = "FriendMessageView";
				break;
			
			case SCENE.INVITE:
				name = "FriendSearch";
				break;
			
			default:
				name = "FriendMenu";
				break;
		}
		// Loads "Prefabs/Friend/" plus the chosen name, parents it to this object, and places it
		// at local z = -1 with unit scale.
		scene_obj = Instantiate(Resources.Load("Prefabs/Friend/"+name) ) as GameObject;
		scene_obj.transform.parent = gameObject.transform;
		scene_obj.transform.localPosition = Vector3.back;
		scene_obj.transform.localScale =  Vector3.one;
		
		// Opening the message view subtracts the friend's unread count from the player's total and
		// refreshes the menu. For example, a total of 7 with noReadNum 3 leaves 4.
		switch(next_scene)
		{
			case SCENE.MESSAGE_VIEW:
				EL_Singleton<PlayersStatus>.GetInstance().MessageTotalNum -= detail_friend_data.noReadNum;
				EL_Singleton<PlayersStatus>.GetInstance().RefreshMenu();
				break;
		}
		
		next_scene = SCENE.NONE;
		
		// Runs after the old scene object is destroyed, so assets that only it used can be
		// released.
		Resources.UnloadUnusedAssets();
	}
	
	
	/// <summary>
	/// An immediate change sets both fields at once. Otherwise state becomes CHANGE_SCENE_FADE_OUT,
	/// and the target scene is recorded only in the fade-out callback, so Update does nothing until
	/// the fade finishes.
	/// </summary>
	public void ChangeScene(SCENE scene, bool is_immediate = false)
	{
		if(is_immediate)
		{
			state = STATE.CHANGE_SCENE_EXEC;
			next_scene = scene;
		}
		else
		{
			state = STATE.CHANGE_SCENE_FADE_OUT;
			EL_Singleton<FaderManager>.GetInstance().FadeOut_Master(delegate()
				{
					state = STATE.CHANGE_SCENE_EXEC;
					next_scene = scene;
				});
		}
	}
	
	public STATE GetState()
	{
		return state;
	}
	
	/// <summary>
	/// Returns without calling handle when a request is pending. Success goes straight to
	/// OnSearchComplete_Impl, which has no result-code check, and errors go to OnSearchError.
	/// </summary>
	public void SearchFollowing(int page, OnSearchCompleteDelegate handle)
	{
		if (state != STATE.NONE)
			return;
		
		state = STATE.SEARCH;
		onSearchCompleteDelegate = handle;
		
		page_temp = page;
		NetworkRequestManager.GetInstance().requestListFollowing(page, OnSearchComplete_Impl, OnSearchError);
		Debug.Log("requestListFollowing");
	}
	
	/// <summary>
	/// Works like SearchFollowing but lists the users who follow the player.
	/// </summary>
	public void SearchFollower(int page, OnSearchCompleteDelegate handle)
	{
		if (state != STATE.NONE)
			return;

		state = STATE.SEARCH;
		onSearchCompleteDelegate = handle;
		
		page_temp = page;
		NetworkRequestManager.GetInstance().requestListFollower(page, OnSearchComplete_Impl, OnSearchError);
		Debug.Log("requestListFollower");
	}
	
	/// <summary>
	/// The single callback carries the result code, and no total-count data is passed (null).
	/// </summary>
	public void SearchByLevel(int page, int level_type, OnSearchCompleteDelegate handle)
	{
		if (state != STATE.NONE)
			return;

		state = STATE.SEARCH;
		onSearchCompleteDelegate = handle;
		
		page_temp = page;
		NetworkRequestManager.GetInstance().requestFriendCandidatesByLevel(page, level_type,
			delegate(int result, int pageMax, ArrayList friendCandidateList)
			{
				OnSearchComplete(result, pageMax, friendCandidateList, null);
			} );
		Debug.Log("requestFriendCandidatesByLevel");
	}
	
	/// <summary>
	/// Works like SearchByLevel but filters candidates by name.
	/// </summary>
	public void SearchByName(int page, string name, OnSearchCompleteDelegate handle)
	{
		if (state != STATE.NONE)
			return;

		state = STATE.SEARCH;
		onSearchCompleteDelegate = handle;
		
		page_temp = page;
		NetworkRequestManager.GetInstance().requestFriendCandidatesByName(page, name,
			delegate(int result, int pageMax, ArrayList friendCandidateList)
			{
				OnSearchComplete(result, pageMax, friendCandidateList, null);
			} );
		Debug.Log("requestFriendCandidatesByName");
	}
	
	/// <summary>
	/// Works like SearchByLevel but looks up candidates by invite code.
	/// </summary>
	public void SearchByInviteCode(int page, string inviteCode, OnSearchCompleteDelegate handle)
	{
		if (state != STATE.NONE)
			return;

		state = STATE.SEARCH;
		onSearchCompleteDelegate = handle;
		
		page_temp = page;
		NetworkRequestManager.GetInstance().requestFriendCandidatesByInviteCode(page, inviteCode,
			delegate(int result, int pageMax, ArrayList friendCandidateList)
			{
				OnSearchComplete(result, pageMax, friendCandidateList, null);
			} );
		Debug.Log("requestFriendCandidatesByInviteCode");
	}
	
	/// <summary>
	/// The response lists entries before pageMax, so the lambda reorders them for OnSearchComplete.
	/// </summary>
	public void SearchMessageSendFriend(int page, OnSearchCompleteDelegate handle)
	{
		if (state != STATE.NONE)
			return;

		state = STATE.SEARCH;
		onSearchCompleteDelegate = handle;
		
		page_temp = page;
		NetworkRequestManager.GetInstance().requestListMessageSendFriend(page,
			delegate(int result, ArrayList friendDataList, int pageMax)
			{
				OnSearchComplete(result, pageMax, friendDataList, null);
			} );
		Debug.Log("requestListMessageSendFriend");
	}
	
	/// <summary>
	/// Status -50000 shows the network error dialog and then finishes with ERROR_USER_NOT_FOUND,
	/// leaving friend_info untouched. Any other status goes through OnSearchComplete with pageMax 0
	/// and a null list.
	/// </summary>
	private void OnSearchError(int status)
	{
		if (status == -50000)
		{
			Debug.LogError("Fatal error:"+status);
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(1, status,
				delegate(int _result)
				{
					SearchComplete(FriendManager.ERROR_USER_NOT_FOUND);
				} );
		}
		else
		{
			OnSearchComplete(status, 0, null, null);
		}
	}
	
	/// <summary>
	/// ERROR_USER_NOT_FOUND counts as an empty result rather than an error. For example, with
	/// result -1 and pageMax 0, page_max becomes 1, data_list becomes empty, and the callback gets
	/// 1. Other negative results show a dialog and keep the previous friend_info.
	/// </summary>
	private void OnSearchComplete(int result, int pageMax, ArrayList friendDataList, FriendTotalNumData friendTotalNumData)
	{
		Debug.Log("OnSearchComplete:"+result);
		if (result == FriendManager.ERROR_USER_NOT_FOUND)
		{
		}
		else if (result < 0)
		{
			Debug.LogError("Fatal error:"+result);
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(1, result,
				delegate(int _result)
				{
					SearchComplete(FriendManager.ERROR_USER_NOT_FOUND);
				} );
			return;
		}
		
		OnSearchComplete_Impl(pageMax, friendDataList, friendTotalNumData);
	}
	
	private void OnSearchComplete_Impl(int pageMax, ArrayList friendDataList, FriendTotalNumData friendTotalNumData)
	{
		// The candidate and message-send searches always pass null here. The total counts are only
		// updated when a response carries them.
		if (friendTotalNumData != null)
			EL_Singleton<GameManager>.GetInstance().SetFriendTotalNumData(friendTotalNumData);
				
		// Guarantees at least one page. For example, a pageMax of 0 becomes 1.
		friend_info.page_max = Math.Max(1, pageMax);
		// A null list is replaced with an empty one so that RequestImagesByPath can read Count.
		friend_info.data_list = (friendDataList != null ? friendDataList : new ArrayList());
		friend_info.page_now = page_temp;
		
		RequestImagesByPath();
	}
	
	/// <summary>
	/// Builds one path per entry from leaderCardImg, in list order, so the returned textures line
	/// up with data_list by index. An empty list skips the network and completes with null
	/// textures.
	/// </summary>
	private void RequestImagesByPath()
	{
		if (friend_info.data_list.Count > 0)
		{
			string[] path_list = new string[friend_info.data_list.Count];
			for(int i=0; i<path_list.Length; ++i)
			{
				path_list[i] = Cards.GetImagePath(((FriendData)friend_info.data_list[i]).leaderCardImg);
			}
			
			NetworkRequestManager.GetInstance().requestImagesByPath(path_list, OnImagesByPathComplete, 0);
		}
		else
		{
			OnImagesByPathComplete(1, null);
		}
	}
	
	/// <summary>
	/// Destroys the previous textures before replacing them. The result code is ignored here, and
	/// the search is always reported as 1.
	/// </summary>
	private void OnImagesByPathComplete(int result, Texture2D[] textureArray)
	{
		Utils.DestroyTexture(ref friend_info.texture_array);
		Resources.UnloadUnusedAssets();
		
		friend_info.texture_array = textureArray;
		SearchComplete(1);
	}
	
	/// <summary>
	/// State is reset before the callback runs. The stored callback is then cleared so that it
	/// fires at most once per request.
	/// </summary>
	private void SearchComplete(int result)
	{
		state = STATE.NONE;
		
		if (onSearchCompleteDelegate != null)
		{
			onSearchCompleteDelegate(result);
			onSearchCompleteDelegate = null;
		}
	}
	
	/// <summary>
	/// Does not check whether another request is pending. The four handlers are kept for
	/// ProfileManager.Open, and on a failed request the close handler runs after the error dialog
	/// is dismissed.
	/// </summary>
	public void RequestFriendDetail(FriendData _detail_friend_data, 
									Texture2D _detail_friend_texture,
									ProfileManager.OnCheerDelegate handle_cheer,
									ProfileManager.OnFollowOnDelegate handle_follow_on,
									ProfileManager.OnFollowOffDelegate handle_follow_off,
									ProfileManager.OnCloseCompleteDelegate handle_close)
	{
		state = STATE.PROFILE;
		
		detail_friend_data = _detail_friend_data;
		detail_friend_texture = _detail_friend_texture;
		
		onProfileCheerDelegate = handle_cheer;
		onProfileFollowOnDelegate = handle_follow_on;
		onProfileFollowOffDelegate = handle_follow_off;
		onProfileCloseCompleteDelegate = handle_close;

		NetworkRequestManager.GetInstance().requestFriendDetail(detail_friend_data.userId, OnFriendDetailComplete);
		Debug.Log("requestFriendDetail");
	}
	
	private void OnFriendDetailComplete(int result, UserData userData, UserStatusData userStatusData, ArrayList userQuizRecordDataList, UserBattleRecordData userBattleRecordData, int friendFollowingNum, bool isFollowing, bool isFollower, ArrayList pvnRecordDataList, bool messagePossibility, bool greetingFlag, int bestGenreId)
	{
		Debug.Log("OnFriendDetailComplete:"+result);
		state = STATE.NONE;
		if (result < 0)
		{
			Debug.LogError("Fatal error:"+result);
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(1, result,
				delegate(int _result)
				{
					if (onProfileCloseCompleteDelegate != null)
						onProfileCloseCompleteDelegate();
				} );
			return;
		}
		
		// The Profile prefab is instantiated, then ProfileManager is opened with the fetched data.
		// Messaging is allowed only when the server permits it and the player's FriendMask is off.
		Instantiate(Resources.Load("Prefabs/System/Profile") );
		EL_Singleton<ProfileManager>.GetInstance().Open(
			detail_friend_data,
			detail_friend_texture,
			userData,
			userStatusData,
			userQuizRecordDataList,
			userBattleRecordData,
			friendFollowingNum, 
			isFollowing, 
			isFollower, 
			pvnRecordDataList,
			(messagePossibility && !EL_Singleton<PlayersStatus>.GetInstance().FriendMask),
			bestGenreId,
			
			onProfileCheerDelegate,
			onProfileFollowOnDelegate,
			onProfileFollowOffDelegate,
			onProfileCloseCompleteDelegate);
	}
	
	/// <summary>
	/// Uses detail_friend_data.userId, so the detail must already be set. Does not check whether
	/// another request is pending.
	/// </summary>
	public void RequestListMessage(int page, OnListMessageCompleteDelegate handle)
	{
		state = STATE.MESSAGE_GET;
		onListMessageCompleteDelegate = handle;
		
		page_temp = page;
		NetworkRequestManager.GetInstance().requestListMessage(detail_friend_data.userId, page, OnListMessageComplete);
		Debug.Log("requestListMessage");
	}
	
	/// <summary>
	/// ERROR_USER_NOT_FOUND falls through to storage like a success. Other negative codes report
	/// ERROR_USER_NOT_FOUND to the handler without a dialog and keep the previous message_info.
	/// </summary>
	private void OnListMessageComplete(int result, ArrayList friendMessageDataList, int pageMax)
	{
		Debug.Log("OnListMessageComplete:"+result);
		state = STATE.NONE;
		if (result == FriendManager.ERROR_USER_NOT_FOUND)
		{
		}
		else if (result < 0)
		{
			Debug.LogError("Fatal error:"+result);
			if (onListMessageCompleteDelegate != null)
			{
				onListMessageCompleteDelegate(FriendManager.ERROR_USER_NOT_FOUND);
				onListMessageCompleteDelegate = null;
			}
			return;
		}
		
		message_info.page_max = Math.Max(1, pageMax);
		message_info.data_list = friendMessageDataList;
		message_info.page_now = page_temp;
		
		// Same path building as RequestImagesByPath but over FriendMessageData, keeping the
		// textures index-aligned with the messages.
		if (message_info.data_list.Count > 0)
		{
			string[] path_list = new string[message_info.data_list.Count];
			for(int i=0; i<path_list.Length; ++i)
			{
				path_list[i] = Cards.GetImagePath(((FriendMessageData)message_info.data_list[i]).leaderCardImg);
			}
			
			NetworkRequestManager.GetInstance().requestImagesByPath(path_list, OnMessageImagesByPathComplete, 0);
		}
		else
		{
			OnMessageImagesByPathComplete(1, null);
		}
	}
	
	/// <summary>
	/// Destroys the previous message textures before replacing them and always reports 1, whatever
	/// the image result.
	/// </summary>
	private void OnMessageImagesByPathComplete(int result, Texture2D[] textureArray)
	{
		Utils.DestroyTexture(ref message_info.texture_array);
		Resources.UnloadUnusedAssets();
		
		message_info.texture_array = textureArray;
		
		if (onListMessageCompleteDelegate != null)
		{
			onListMessageCompleteDelegate(1);
			onListMessageCompleteDelegate = null;
		}
	}
	
	/// <summary>
	/// A banned target never reaches the network; the method completes synchronously with ERROR_BAN
	/// and pointTotal 0. isAll is forwarded unchanged to the request.
	/// </summary>
	public void RequestSendGreeting(FriendData _friend_data, bool isAll, ProfileManager.OnCheerDelegate handle)
	{
		state = STATE.CHEER;
		current_friend_data = _friend_data;
		friendName = current_friend_data.name;
		
		onProfileCheerDelegate = handle;
		
		if (current_friend_data.isBAN())
		{
			OnSendGreetingComplete(ERROR_BAN, 0);
		}
		else
		{	
			int[] user_id_list = {current_friend_data.userId};
			NetworkRequestManager.GetInstance().requestSendGreeting(user_id_list, isAll, OnSendGreetingComplete);
			Debug.Log("requestSendGreeting");
		}
	}
	
	/// <summary>
	/// current_friend_data is null here, so greetingFlag is not set on success, and isAll is always
	/// sent as false.
	/// </summary>
	public void RequestSendGreeting(string name, int userId, bool isBan, ProfileManager.OnCheerDelegate handle)
	{
		state = STATE.CHEER;
		current_friend_data = null;
		friendName = name;
		
		onProfileCheerDelegate = handle;
		
		if (isBan)
		{
			OnSendGreetingComplete(ERROR_BAN, 0);
		}
		else
		{
			int[] user_id_list = {userId};
			NetworkRequestManager.GetInstance().requestSendGreeting(user_id_list, false, OnSendGreetingComplete);
			Debug.Log("requestSendGreeting");
		}
	}
	
	/// <summary>
	/// Bans and other negative results each show an auto-destroying dialog with the cancel sound.
	/// The handler is called right away with the raw result in every case, without waiting for the
	/// dialog.
	/// </summary>
	private void OnSendGreetingComplete(int result, int pointTotal)
	{
		Debug.Log("OnSendGreetingComplete:"+result);
		state = STATE.NONE;
		if (result == ERROR_BAN)
		{
			Instantiate(Resources.Load("Prefabs/System/Dialog") );
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(1, null, GameString.GetString("FRIEND_BAN"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Cancel, -1);
		}
		else if (result < 0)
		{
			Debug.LogError("Fatal error:"+result);
			Instantiate(Resources.Load("Prefabs/System/Dialog") );
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(1, null, GameString.GetString("FRIEND_CHEER_ERROR"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Cancel, -1);
		}
		else
		{
			if (current_friend_data != null)
				current_friend_data.greetingFlag = true;
		}
		
		if (onProfileCheerDelegate != null)
			onProfileCheerDelegate(result, pointTotal);
	}
	
	/// <summary>
	/// A banned target skips the request and goes through OnAddFollowUserError, so it gets the same
	/// dialog path as a server result. The request carries a one-element list of user ids.
	/// </summary>
	public void RequestAddFollowUser(FriendData _friend_data, ProfileManager.OnFollowOnDelegate handle)
	{
		state = STATE.FOLLOW;
		current_friend_data = _friend_data;
		friendName = current_friend_data.name;
		
		onProfileFollowOnDelegate = handle;
		
		if (current_friend_data.isBAN())
		{
			OnAddFollowUserError(ERROR_BAN);
		}
		else
		{
			ArrayList list = new ArrayList(1);
			list.Add(current_friend_data.userId);
			NetworkRequestManager.GetInstance().requestAddFollowUser(list, OnAddFollowUserComplete, OnAddFollowUserError);
			Debug.Log("requestAddFollowUser");
		}
	}
	
	public void RequestAddFollowUser(string name, int userId, bool isBan, ProfileManager.OnFollowOnDelegate handle)
	{
		state = STATE.FOLLOW;
		current_friend_data = null;
		friendName = name;
		
		onProfileFollowOnDelegate = handle;
		
		if (isBan)
		{
			OnAddFollowUserError(ERROR_BAN);
		}
		else
		{
			ArrayList list = new ArrayList(1);
			list.Add(userId);
			NetworkRequestManager.GetInstance().requestAddFollowUser(list, OnAddFollowUserComplete, OnAddFollowUserError);
			Debug.Log("requestAddFollowUser");
		}
	}
	
	/// <summary>
	/// Error responses carry no status data, so nulls are passed and the store steps in the
	/// complete handler are skipped.
	/// </summary>
	private void OnAddFollowUserError(int result)
	{
		OnAddFollowUserComplete(result, null, null, null);
	}
	
	/// <summary>
	/// Stores any status and totals first, then picks a dialog by result, in this order: -1, -2,
	/// ERROR_BAN (-101), -3 or -4, other negatives (network dialog), then success. Every branch
	/// defers setting state to NONE and calling the handler until the dialog closes, so state stays
	/// FOLLOW while the dialog is shown.
	/// </summary>
	private void OnAddFollowUserComplete(int result, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData, ArrayList friendFollowStatusDataList)
	{
		Debug.Log("OnAddFollowUserComplete:"+result);
		if (userStatusData != null)
			EL_Singleton<PlayersStatus>.GetInstance().SetUserStatusData(userStatusData, true);
		if (friendTotalNumData != null)
			EL_Singleton<GameManager>.GetInstance().SetFriendTotalNumData(friendTotalNumData);

		if (result == -1)	// フォローIDが見つからない場合
		{
			Instantiate(Resources.Load("Prefabs/System/Dialog") );
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(1, null, GameString.GetString("FRIEND_FOLLOW_ERROR_NUM"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(
				delegate(int _result)
				{
					state = STATE.NONE;
					if (onProfileFollowOnDelegate != null)
						onProfileFollowOnDelegate(result, userStatusData, friendTotalNumData, friendFollowStatusDataList);
				} );
		}
		else if (result == -2)	// おまえのフォローはもう満杯だ！
		{
			Instantiate(Resources.Load("Prefabs/System/Dialog") );
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(1, null, GameString.GetString("FRIEND_FOLLOW_ERROR_OVER"));	// friendのフォローは満杯
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(
				delegate(int _result)
				{
					state = STATE.NONE;
					if (onProfileFollowOnDelegate != null)
						onProfileFollowOnDelegate(result, userStatusData, friendTotalNumData, friendFollowStatusDataList);
				} );
		}
		else if (result == ERROR_BAN)
		{
			Instantiate(Resources.Load("Prefabs/System/Dialog") );
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(1, null, GameString.GetString("FRIEND_BAN"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(
				delegate(int _result)
				{
					state = STATE.NONE;
					if (onProfileFollowOnDelegate != null)
						onProfileFollowOnDelegate(result, userStatusData, friendTotalNumData, friendFollowStatusDataList);
				} );
		}
		else if (result == -3 || result == -4)
		{
			Instantiate(Resources.Load("Prefabs/System/Dialog") );
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(1, null, GameString.GetString("FRIEND_FOLLOW_ERROR"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(
				delegate(int _result)
				{
					state = STATE.NONE;
					if (onProfileFollowOnDelegate != null)
						onProfileFollowOnDelegate(result, userStatusData, friendTotalNumData, friendFollowStatusDataList);
				} );
		}
		else if (result < 0)	// 通信エラー
		{
			Debug.LogError("Fatal error:"+result);
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(1, result,
				delegate(int _result)
				{
					state = STATE.NONE;
					if (onProfileFollowOnDelegate != null)
						onProfileFollowOnDelegate(result, userStatusData, friendTotalNumData, friendFollowStatusDataList);
				} );
		}
		else	// フォロー成功
		{
			// friendName fills the success string's format slot, and the Good sound plays
			// alongside the dialog.
			string sendMsg = string.Format(GameString.GetString("FRIEND_FOLLOW_SUCCESS"), friendName);
			Instantiate(Resources.Load("Prefabs/System/Dialog") );
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(1, null, sendMsg);
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(
				delegate(int _result)
				{
					state = STATE.NONE;
					if (onProfileFollowOnDelegate != null)
						onProfileFollowOnDelegate(result, userStatusData, friendTotalNumData, friendFollowStatusDataList);
				} );
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Good, -1);
		}
	}
	
	/// <summary>
	/// Uses STATE.FOLLOW rather than FOLLOW_DELETE, and has no ban check.
	/// </summary>
	public void RequestDeleteFollowUser(FriendData _friend_data, ProfileManager.OnFollowOffDelegate handle)
	{
		state = STATE.FOLLOW;
		current_friend_data = _friend_data;
		friendName = current_friend_data.name;
		
		onProfileFollowOffDelegate = handle;

		ArrayList list = new ArrayList(1);
		list.Add(current_friend_data.userId);
		NetworkRequestManager.GetInstance().requestDeleteFollowUser(list, OnDeleteFollowUserComplete, OnDeleteFollowUserError);
		Debug.Log("requestDeleteFollowUser");
	}
	
	/// <summary>
	/// Same as the other overload but identifies the user by name and id, leaving
	/// current_friend_data null.
	/// </summary>
	public void RequestDeleteFollowUser(string name, int userId, ProfileManager.OnFollowOffDelegate handle)
	{
		state = STATE.FOLLOW;
		current_friend_data = null;
		friendName = name;
		
		onProfileFollowOffDelegate = handle;

		ArrayList list = new ArrayList(1);
		list.Add(userId);
		NetworkRequestManager.GetInstance().requestDeleteFollowUser(list, OnDeleteFollowUserComplete, OnDeleteFollowUserError);
		Debug.Log("requestDeleteFollowUser");
	}
	
	/// <summary>
	/// Passes null status and totals so the store steps in the complete handler are skipped.
	/// </summary>
	private void OnDeleteFollowUserError(int result)
	{
		OnDeleteFollowUserComplete(result, null, null);
	}
	
	/// <summary>
	/// Stores any status and totals before branching, so the -6 message reads followdeladay from
	/// this response's totals when present, otherwise from the stored ones. -6, other negatives and
	/// success each show a dialog, and setting state to NONE and calling the handler both wait for
	/// it to close.
	/// </summary>
	private void OnDeleteFollowUserComplete(int result, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData)
	{
		Debug.Log("OnDeleteFollowUserComplete:"+result);
		if (userStatusData != null)
			EL_Singleton<PlayersStatus>.GetInstance().SetUserStatusData(userStatusData, true);
		if (friendTotalNumData != null)
			EL_Singleton<GameManager>.GetInstance().SetFriendTotalNumData(friendTotalNumData);

		
		if (result == -6)
		{
			Debug.Log("result == -6result == -6result == -6result == -6result == -6result == -6result == -6result == -6");
			string sendMsg;
			FriendTotalNumData totalData = EL_Singleton<GameManager>.GetInstance().GetFriendTotalNumData();
			sendMsg = string.Format(GameString.GetString("FRIEND_FOLLOW_REMOVE_ERROR6"), totalData.followdeladay);
			Instantiate(Resources.Load("Prefabs/System/Dialog") );
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(1, null, sendMsg);
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(
				delegate(int _result)
				{
					state = STATE.NONE;
					if (onProfileFollowOffDelegate != null)
						onProfileFollowOffDelegate(result, userStatusData, friendTotalNumData);
				} );
		}else if (result < 0)
		{
			Debug.Log("result < 0result < 0result < 0result < 0result < 0result < 0result < 0");
			Instantiate(Resources.Load("Prefabs/System/Dialog") );
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(1, null, GameString.GetString("FRIEND_FOLLOW_REMOVE_ERROR"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(
				delegate(int _result)
				{
					state = STATE.NONE;
					if (onProfileFollowOffDelegate != null)
						onProfileFollowOffDelegate(result, userStatusData, friendTotalNumData);
				} );
		}
		else // フォロー削除成功
		{
			Debug.Log("FRIEND_FOLLOW_DELETE_SUCCESSFRIEND_FOLLOW_DELETE_SUCCESSFRIEND_FOLLOW_DELETE_SUCCESS");
			string sendMsg = string.Format(GameString.GetString("FRIEND_FOLLOW_DELETE_SUCCESS"), friendName);
			Instantiate(Resources.Load("Prefabs/System/Dialog") );
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(1, null, sendMsg);
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(
				delegate(int _result)
				{
					state = STATE.NONE;
					if (onProfileFollowOffDelegate != null)
						onProfileFollowOffDelegate(result, userStatusData, friendTotalNumData);
				} );
		}
	}
}
