/*
 * Shows one page of friends who have messages, built from FriendManager's current friend info.
 * Pages are turned by asking FriendManager for another page and then rebuilding. Each row is a
 * FriendList showing its cheer button. The rows' on and off actions set and clear is_busy, and the
 * list tap, the page arrows and the back button all check it, so one request runs at a time.
 * Tapping a row stores that friend as the detail target, loads page 1 of the messages and then
 * changes scene.
 */
using UnityEngine;
using System;

//メッセージ一覧 (Prefabs/Friend/FriendMessage): メッセージのあるフレンドの行 (未読数つき)。行のタップでそのフレンドとのメッセージ画面へ
public class FriendMessage : MonoBehaviour
{
	[SerializeField]
	private GameObject swipe_target;
	[SerializeField]
	private exSpriteFont text_not_found;
	[SerializeField]
	private GameObject obj_page;
	[SerializeField]
	private SysFontText text_page;
	[SerializeField]
	private GameObject obj_arrow_l;
	[SerializeField]
	private GameObject obj_arrow_r;
	public float list_default_y = 120.0f;
	public float list_line_height = 5.0f;
	public float swipe_max_y_offset = -400.0f;

	private GameObject[] obj_list;
	private bool is_busy;

	void Start()
	{
		BuildPage();
	}

	//FriendManager の一覧 (SearchMessageSendFriend の結果) を行にする
	private void BuildPage()
	{
		// Rows from the previous page are destroyed before the new ones are made.
		for (int i = 0; obj_list != null && i < obj_list.Length; ++i)
		{
			Destroy(obj_list[i]);
		}
		FriendManager.FriendInfo info = EL_Singleton<FriendManager>.GetInstance().GetFriendInfo();
		text_not_found.gameObject.SetActive(info.data_list.Count <= 0);
		obj_page.SetActive(info.data_list.Count > 0);
		text_page.Text = info.page_now + "/" + info.page_max;
		obj_arrow_l.SetActive(info.page_now > 1);
		obj_arrow_r.SetActive(info.page_now < info.page_max);

		// Rows stack down from list_default_y, each one its height plus list_line_height below the
		// last. With rows 110 high and a gap of 5, they sit at 120, 5 and -110.
		float y = 0.0f;
		obj_list = new GameObject[info.data_list.Count];
		for (int i = 0; i < obj_list.Length; ++i)
		{
			obj_list[i] = (GameObject)Instantiate(Resources.Load("Prefabs/Friend/FriendList"));
			obj_list[i].transform.parent = swipe_target.transform;
			obj_list[i].transform.localPosition = new Vector3(0.0f, list_default_y - y, -1.0f);
			FriendList script = obj_list[i].GetComponent<FriendList>();
			y += script.GetHeight() + list_line_height;
			FriendData data = (FriendData)info.data_list[i];
			script.Setup(data, info.texture_array[i], data.isFollowing && data.isFollower, true, true);
			script.SetButtonType(FriendList.BUTTON_TYPE.CHEER, data.greetingFlag ? FriendList.BUTTON_STATE.GREETINGING : FriendList.BUTTON_STATE.GREETABLE);
			script.SetDelegate(Lock, Unlock, Lock, Unlock, Lock, Unlock);
		}
		Vector3 pos = swipe_target.transform.localPosition;
		// The list goes back to the top so that a new page starts at its first row.
		pos.y = 0.0f;
		swipe_target.transform.localPosition = pos;
		// The swipe range is the stacked height plus swipe_max_y_offset. Five rows give 575 - 400
		// = 175. Three rows give a negative value, which is clamped to 0, so the list does not
		// scroll.
		EX2D_SwipeController.SetSwipeInfo(new EX2D_SwipeController.SwipeInfo() {
			target = swipe_target,
			pos_max = new Vector2(0.0f, Math.Max(0.0f, y + swipe_max_y_offset)),
		});
	}

	private void Lock()
	{
		is_busy = true;
	}

	private void Unlock()
	{
		is_busy = false;
	}

	//行のタップ: そのフレンドとのメッセージを読んでからメッセージ画面へ
	private void OnPressedList(EX2D_Button button)
	{
		// A press from an object that is not one of the rows gives -1 and is ignored.
		int index = Array.IndexOf(obj_list, button.gameObject);
		if (index < 0 || is_busy || ProfileManager.isEnable())
		{
			return;
		}
		is_busy = true;
		FriendManager manager = EL_Singleton<FriendManager>.GetInstance();
		FriendManager.FriendInfo info = manager.GetFriendInfo();
		manager.SetDetailFriendData((FriendData)info.data_list[index]);
		manager.SetDetailFriendTexture(info.texture_array[index]);
		manager.RequestListMessage(1, delegate(int result) {
			is_busy = false;
			if (result < 0)
			{
				EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(1, result, null);
				return;
			}
			manager.ChangeScene(FriendManager.SCENE.MESSAGE_VIEW);
		});
	}

	private void OnPressedArrowL(EX2D_Button button)
	{
		ChangePage(-1);
	}

	private void OnPressedArrowR(EX2D_Button button)
	{
		ChangePage(1);
	}

	private void ChangePage(int add)
	{
		if (is_busy || ProfileManager.isEnable() || EL_Singleton<FriendManager>.GetInstance().GetState() != FriendManager.STATE.NONE)
		{
			return;
		}
		is_busy = true;
		// The page number is not clamped here; the arrows are shown only when a page exists on
		// that side. The list is rebuilt only on success, and is_busy is cleared either way.
		EL_Singleton<FriendManager>.GetInstance().SearchMessageSendFriend(EL_Singleton<FriendManager>.GetInstance().GetFriendInfo().page_now + add, delegate(int result) {
			is_busy = false;
			if (result >= 0)
			{
				BuildPage();
			}
		});
	}

	private void OnBackButton(EX2D_Button button)
	{
		if (is_busy || ProfileManager.isEnable())
		{
			return;
		}
		EL_Singleton<FriendManager>.GetInstance().ChangeScene(FriendManager.SCENE.MENU);
	}
}
