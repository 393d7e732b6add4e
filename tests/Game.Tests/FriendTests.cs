/*
 * Drives the friend screens end to end: each test types button presses into the Player, then
 * checks the log lines the game wrote and the requests the StubServer recorded. ToFriendMenu takes
 * a fresh run from the title to the friend menu, and both tests call it first because every later
 * press names objects that exist only once that menu is open. Shown checks the scene by object
 * name. Sent matches any recorded request that contains the given text, so a bare path such as
 * "/friend/setfollow" matches whatever status and body followed it. The second test reads its
 * answers from the "friend-refusals" folder before the server's default data.
 */
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class FriendTests
{
	/// <summary>
	/// True when an object with this name is found; if several objects share the name, any one of
	/// them counts.
	/// </summary>
	static bool Shown(string name) => GameObject.Find(name) != null;

	/// <summary>
	/// Contains rather than StartsWith, so the text can be a path, a path with its body, or a body
	/// fragment alone; recorded requests read as method, path, status and body, e.g. "POST
	/// /friend/setfollow 200 friendId=2003".
	/// </summary>
	static bool Sent(GameRun run, string what) => run.Server.Requests.Any(r => r.Contains(what));

	// From the Player's start: title, world, then the bottom menu's Friend button.
	static void ToFriendMenu(GameRun run)
	{
		// Each step waits for the log line or object that shows the previous step finished before
		// the next press, since the press names objects that appear only after it.
		Assert.True(run.RunUntil(() => run.Saw("ChangeState(State.STANDBY)"), 30));
		run.Type("press TitleMain(Clone) OnButtonPressed m_ButtonNext");
		Assert.True(run.RunUntil(() => run.Saw("text_title: NOTIFY_NEWS"), 20));
		run.Type("press Notification(Clone) OnPressedClose obj_button");
		Assert.True(run.RunUntil(() => Shown("World(Clone)") && Shown("BottomMenu(Clone)"), 15));
		// One second of game time passes before the Friend press, and another after the menu
		// shows.
		run.Type("wait 1", "press BottomMenu(Clone) OnMenuPressed Friend");
		Assert.True(run.RunUntil(() => Shown("FriendMenu(Clone)"), 10));
		run.Type("wait 1");
	}

	[Fact]
	public void ListsFriendsShowsDetailGreetsMessagesReadsTheBoardSearchesFollowsAndEditsTheProfile()
	{
		using var run = new GameRun(true);
		ToFriendMenu(run);
		// Opening the menu alone fetches /friend/friendtop; its count is what text_following_num
		// shows below.
		Assert.True(Sent(run, "POST /friend/friendtop"));

		// Followings, with the friend count from /friend/friendtop; a friend's detail; a greeting.
		run.Type("press FriendMenu(Clone) OnPressedFollowing Following");
		// The first number is the following count taken from /friend/friendtop.
		Assert.True(run.RunUntil(() => run.Saw("text_following_num: 1/30"), 10));
		Assert.True(run.Saw("m_nameText: Alice"));
		// The profile button of the first listed friend, Alice; the detail request carries
		// friendId 2001, which the greeting and the message reuse.
		run.Type("press FriendList(Clone) OnPressedProfile m_profileButton", "wait 1");
		Assert.True(Sent(run, "POST /friend/frienddetails 200 friendId=2001"));
		Assert.True(run.Saw("text_name: Alice") && run.Saw("text_comment: Quiz every day"));
		run.Type("press Profile(Clone) OnPressedCheerEnable button_cheer_enable");
		// The greeting goes to this one friend with isAll=false.
		Assert.True(run.RunUntil(() => run.Saw("OnSendGreetingComplete:1"), 5));
		Assert.True(Sent(run, "POST /usergreeting/setgreeting 200 friendIdList=2001&isAll=false"));

		// A message: an empty one is refused, a typed one is confirmed and sent.
		run.Type("press Profile(Clone) OnPressedMessage button_send_message",
			"press Profile(Clone) OnPressedTextFieldSend button_text_field_send", "wait 1");
		// A send with no text typed brings up no confirmation dialog.
		Assert.False(run.Saw("FRIEND_MESSAGE_CONF"));
		// The keyboard's OnSubmit fills the field that OnPressedTextField opened.
		run.Type("press Profile(Clone) OnPressedTextField button_text_field", "send Keyboard(Clone) OnSubmit Hello Alice",
			"press Profile(Clone) OnPressedTextFieldSend button_text_field_send", "wait 1");
		Assert.True(run.Saw("Text_no_header: FRIEND_MESSAGE_CONF"));
		run.Type("press Dialog(Clone) OnYesButtonPressed buttonYes_no_header");
		Assert.True(run.RunUntil(() => run.Saw("Text_no_header: FRIEND_MESSAGE_SUCCESS"), 5));
		// The space in the message is sent as %20.
		Assert.True(Sent(run, "POST /Userboard/setusermessage 200 friendId=2001&message=Hello%20Alice"));
		// Closes the success dialog, the profile and the following list in turn, with waits so
		// each close finishes before the next press reaches its object.
		run.Type("wait 1", "press Dialog(Clone) OnOKButtonPressed buttonOK_no_header", "wait 1", "press Profile(Clone) OnPressedOK button_close",
			"wait 1", "press FriendFollowing(Clone) OnBackButton obj_back_button", "wait 2");

		// Followers.
		run.Type("press FriendMenu(Clone) OnPressedFollower Follower");
		// Followers show their own count, taken the same way as the following count.
		Assert.True(run.RunUntil(() => run.Saw("text_follower_num: 2/50"), 10));
		Assert.True(run.Saw("m_nameText: Bob"));
		run.Type("press FriendFollower(Clone) OnBackButton obj_back_button", "wait 2");

		// The message board: friends with messages, then one friend's messages.
		run.Type("press FriendMenu(Clone) OnPressedMessage Message");
		Assert.True(run.RunUntil(() => Shown("FriendMessage(Clone)"), 10));
		// The board's list is paged; page 1 with 10 per page travels in the query string.
		Assert.True(Sent(run, "POST /Userboard/getusermessagelist?pageNo=1&numPerPage=10 200"));
		run.Type("wait 1", "press FriendMessage(Clone) OnPressedList FriendList(Clone)");
		Assert.True(run.RunUntil(() => run.Saw("m_messageText: Thanks for the follow!"), 10));
		// Opening one entry requests that friend's messages, again by friendId 2001 with its own
		// page number.
		Assert.True(Sent(run, "POST /Userboard/getusermessagefromfriend 200 friendId=2001&pageNo=1"));
		run.Type("wait 1", "press FriendMessageView(Clone) OnBackButton button_back", "wait 2",
			"press FriendMessage(Clone) OnBackButton obj_back_button", "wait 2");

		// Search by name: an empty name is refused; "Carol" is found and followed.
		run.Type("press FriendMenu(Clone) OnPressedSearch Search", "wait 2",
			"press FriendSearch(Clone) OnPressedSearchByName obj_search_name_button",
			"press FriendSearch(Clone) OnPressedSearchByNameExec obj_search_name_exec_button", "wait 1");
		// With no name typed, no search request goes out at all.
		Assert.False(Sent(run, "friendselectlistfromname"));
		run.Type("press FriendSearch(Clone) OnPressedTextField obj_search_name_text_field", "send Keyboard(Clone) OnSubmit Carol",
			"press FriendSearch(Clone) OnPressedSearchByNameExec obj_search_name_exec_button");
		Assert.True(run.RunUntil(() => run.Saw("m_nameText: Carol"), 5));
		// The search sends the typed name in the body and the paging in the query.
		Assert.True(Sent(run, "POST /friend/friendselectlistfromname?pageNo=1&numPerPage=10 200 name=Carol"));
		run.Type("press FriendList(Clone) OnPressedFollow m_followButton");
		Assert.True(run.RunUntil(() => run.Saw("Text_no_header: FRIEND_FOLLOW_SUCCESS"), 5));
		// Following the found user sends the friendId the search answer gave, 2003.
		Assert.True(Sent(run, "POST /friend/setfollow 200 friendId=2003"));

		// The player's own profile (top menu): the appeal comment, and an invite sent by SMS through the phone.
		run.Type("wait 1", "press Dialog(Clone) OnOKButtonPressed buttonOK_no_header", "press TopMenu(Clone) OnMenuList button_list", "wait 1",
			"press TopMenu_MenuList(Clone) OnStatusButton button_status");
		Assert.True(run.RunUntil(() => run.Saw("text_name: Player"), 5));
		run.Type("wait 1", "press ProfileSelf(Clone) OnPressedComment button_comment", "press ProfileSelf(Clone) OnPressedTextField button_text_field",
			"send Keyboard(Clone) OnSubmit I love quizzes", "press ProfileSelf(Clone) OnPressedTextFieldSend button_text_field_send", "wait 1",
			"press Dialog(Clone) OnYesButtonPressed buttonYes_no_header");
		Assert.True(run.RunUntil(() => run.Saw("Text_no_header: PROFILE_COMMENT_SUCCESS"), 5));
		// The appeal comment is URL-encoded in the body, just like the message.
		Assert.True(Sent(run, "POST /userappealcomment/setappealcomment 200 comment=I%20love%20quizzes"));
		run.Type("wait 1", "press Dialog(Clone) OnOKButtonPressed buttonOK_no_header", "wait 1");
		// After the success dialog closes, the profile shows the new comment without another
		// request.
		Assert.True(run.Saw("text_comment: I love quizzes"));
		run.Type("press ProfileSelf(Clone) OnPressedInviteCode button_invite", "wait 1", "press FriendInvoke(Clone) OnPressedMail m_ButtonMail");
		// The invite goes out as a java sendToSMS call whose text starts with the SMS key and the
		// invite code; only this prefix is checked.
		Assert.True(run.Saw("java: sendToSMS(FRIEND_INVITE_SMS ABCD1234 "));
	}

	// The code's own refusal of a banned user (-101, no request), a server refusal (-2: follow list full), an empty list.
	[Fact]
	public void RefusesBannedUsersAndShowsRefusalsAndEmptyLists()
	{
		using var run = new GameRun(true, "friend-refusals");
		ToFriendMenu(run);
		run.Type("press FriendMenu(Clone) OnPressedFollowing Following");
		// The empty following list shows text_not_found, and no name line is ever logged.
		Assert.True(run.RunUntil(() => Shown("FriendFollowing(Clone)") && Shown("text_not_found"), 10));
		Assert.False(run.Saw("m_nameText:"));
		run.Type("press FriendFollowing(Clone) OnBackButton obj_back_button", "wait 2",
			"press FriendMenu(Clone) OnPressedSearch Search", "wait 2",
			"press FriendSearch(Clone) OnPressedSearchByName obj_search_name_button",
			"press FriendSearch(Clone) OnPressedTextField obj_search_name_text_field", "send Keyboard(Clone) OnSubmit Eve",
			"press FriendSearch(Clone) OnPressedSearchByNameExec obj_search_name_exec_button");
		Assert.True(run.RunUntil(() => run.Saw("m_nameText: Eve"), 5));
		run.Type("press FriendList(Clone) OnPressedFollow m_followButton", "wait 1");
		// A search by path alone makes this check cover every setfollow request, whatever its
		// body, so the ban dialog is proved to come without one.
		Assert.True(run.Saw("Text_no_header: FRIEND_BAN"));
		Assert.False(Sent(run, "/friend/setfollow"));

		run.Type("wait 1", "press Dialog(Clone) OnOKButtonPressed buttonOK_no_header", "wait 1",
			"press FriendSearch(Clone) OnPressedSearchByLevel obj_search_level_button");
		Assert.True(run.RunUntil(() => run.Saw("m_nameText: Dave"), 5));
		run.Type("wait 1", "press FriendList(Clone) OnPressedFollow m_followButton");
		Assert.True(run.RunUntil(() => run.Saw("Text_no_header: FRIEND_FOLLOW_ERROR_OVER"), 5));
		// Unlike the ban, this refusal needs the request: it is sent and answered, and the
		// over-limit dialog follows.
		Assert.True(Sent(run, "POST /friend/setfollow 200 friendId=2004"));
	}
}
