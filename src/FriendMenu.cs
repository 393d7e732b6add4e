/*
 * Opens the friend sub-screens from the menu. The following, follower and message lists are first
 * fetched as page 1, and the scene changes only when that request answers with a non-negative
 * result. Search opens at once. Presses are dropped until IsReady passes.
 */
using UnityEngine;

//フレンドメニュー (Prefabs/Friend/FriendMenu): フォロー・フォロワー・メッセージは一覧を読んでから、検索はそのまま各画面へ
public class FriendMenu : MonoBehaviour
{
	//フレンドチュートリアル: メニューを開いたら検索の段へ
	private void Start()
	{
		// Only sub-step 0 of the friend tutorial advances, so opening the menu again later leaves
		// the tutorial as it is.
		if (PlayersStatus.GetInstance().GetTutorialId() == Consts.TUTORIAL_ID.FRIEND && PlayersStatus.GetInstance().GetTutorialIdSub() == 0)
			PlayersStatus.GetInstance().SetTutorialProgress(Consts.TUTORIAL_ID.FRIEND, 1);
	}

	private void OnPressedFollowing(EX2D_Button button)
	{
		if (!IsReady()) return;
		EL_Singleton<FriendManager>.GetInstance().SearchFollowing(1, result => Open(result, FriendManager.SCENE.FOLLOWING));
	}

	private void OnPressedFollower(EX2D_Button button)
	{
		if (!IsReady()) return;
		EL_Singleton<FriendManager>.GetInstance().SearchFollower(1, result => Open(result, FriendManager.SCENE.FOLLOWER));
	}

	private void OnPressedSearch(EX2D_Button button)
	{
		if (!IsReady()) return;
		// Search needs no list, so it goes through Open with a result of 1 to pass the result
		// check.
		Open(1, FriendManager.SCENE.SEARCH);
	}

	private void OnPressedMessage(EX2D_Button button)
	{
		if (!IsReady()) return;
		EL_Singleton<FriendManager>.GetInstance().SearchMessageSendFriend(1, result => Open(result, FriendManager.SCENE.MESSAGE));
	}

	//通信中・画面遷移中・プロフィール表示中は受け付けない
	private bool IsReady()
	{
		return !ProfileManager.isEnable() && EL_Singleton<FriendManager>.GetInstance().GetState() == FriendManager.STATE.NONE;
	}

	//失敗時のダイアログは FriendManager が出している
	private void Open(int result, FriendManager.SCENE scene)
	{
		if (result < 0) return;
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Decide);
		EL_Singleton<FriendManager>.GetInstance().ChangeScene(scene);
	}
}
