/*
 * Drives the top menu: it sends player data to the platform once when flagged, advances the gift
 * tutorial finger, and toggles pop-up panels. Each frame it forwards input to PluyginNotify, but
 * only in five hub scenes. The list and VIP buttons share one panel slot and one mode field: a
 * press in DISABLE spawns a panel that grows in over 0.5 seconds, and an iTween callback then sets
 * ENABLE. Any later press closes the panel. The heal button asks the server for a refill and shows
 * a dialog chosen by the returned status code.
 */
using UnityEngine;

/// <summary>
/// メニュー一覧
/// </summary>
public class TopMenu : EL_Singleton<TopMenu> {
	
	/// <summary>
	/// While true, the next Start builds the player data JSON, hands it to the platform and clears
	/// the flag, so each time the flag is set the data goes out once.
	/// </summary>
	public static bool if_send_messge = false;

	#region 定数
	#endregion //定数

	#region 変数
	/// <summary>
	/// DISABLE means no panel is open. OPEN means a panel exists and is still growing. ENABLE is
	/// set by the tween's completion callback. The toggle handlers treat OPEN and ENABLE alike, so
	/// pressing mid-tween closes the panel.
	/// </summary>
	public enum MENU_MODE {
		DISABLE,
		OPEN,
		ENABLE
	}

	/// <summary>
	/// Holds either the menu list or the VIP detail panel. Both handlers destroy it before
	/// spawning, so at most one of them exists at a time.
	/// </summary>
	private GameObject TopMenuList_Obj;
	private MENU_MODE menu_mode;
	private GameObject TopMenuButton_EF;
	#endregion //変数

	#region 関数
	protected override void Initialize() {
	}

	// Use this for initialization
	void Start()
	{
        if (if_send_messge)
        {
            string user_id = EL_Singleton<PlayersStatus>.GetInstance().UserId + "";
            string user_name = EL_Singleton<PlayersStatus>.GetInstance().UserName;
            string user_level = EL_Singleton<PlayersStatus>.GetInstance().Level+"";
            string s = "{\"roleId\":\""+user_id + "\",\"roleName\":\"" + user_name + "\",\"roleLevel\":\"" + user_level + "\",\"zoneId\":1,\"zoneName\":\"黑猫维兹\"}";
            // Only CRLF pairs are stripped, which keeps the payload on one line when a field
            // carries Windows line breaks; lone newlines are left in place.
            s = s.Replace("\r\n",string.Empty);
            Singleton<Platform>.Instance.Set_PlayerData(s);
            Debug.Log("unity:"+s);
            if_send_messge = false;
        }
	
		// Gift tutorial step 1 becomes 2 here: the old finger is removed and a new one is attached
		// to the top menu. OnMenuList or OnMenuVip then moves step 2 to 3.
		if (Force_Guid.gift_step == 1)
		{
			GameObject.Destroy(GameObject.Find("Finger(Clone)"));
			Force_Guid.load_finger(GameObject.Find("TopMenu(Clone)").transform,new Vector3(197.7502f,304.6953f,-384.2564f),new Vector3(0,180,180),5,new Vector3(0,0,0));
			Force_Guid.gift_step = 2;
		}
	
	}

	void Update() {
        // Input is forwarded only in the WORLD, FRIEND_MAIN, GACHA_MAIN, CARD_MAIN and GUILD_MAIN
        // scenes; in every other scene this Update does nothing.
        if (EL_Singleton<GameManager>.GetInstance().GetCurrentScene() == GameManager.SceneState.WORLD ||
            EL_Singleton<GameManager>.GetInstance().GetCurrentScene() == GameManager.SceneState.FRIEND_MAIN ||
            EL_Singleton<GameManager>.GetInstance().GetCurrentScene() == GameManager.SceneState.GACHA_MAIN ||
            EL_Singleton<GameManager>.GetInstance().GetCurrentScene() == GameManager.SceneState.CARD_MAIN ||
            EL_Singleton<GameManager>.GetInstance().GetCurrentScene() == GameManager.SceneState.GUILD_MAIN)
        PluyginNotify.instance.UpdateInput();
	}

	public MENU_MODE GetMenuMode()
	{
		return menu_mode;
	}

	/// <summary>
	/// iTween invokes this by name through the "oncomplete" string in OnMenuList, so renaming it
	/// leaves the mode stuck at OPEN.
	/// </summary>
	private void OnMenuList_CompleteHandler() {
		menu_mode = MENU_MODE.ENABLE;
	}

	private void TopMenuButton_EF_CompleteHandler() {
	}

	private void OnReleased(Vector3 dest) {
	}

	#region TopMenu ボタン
	private void OnMenurPersonalCenter(EX2D_Button button) {
        Debug.Log("OnMenurPersonalCenterOnMenurPersonalCenter");
        Singleton<Platform>.Instance.enterPersonalCenter();
	}
    private void OnMenuHeal(EX2D_Button button) {
        Debug.Log("OnMenurPersonalCenterOnMenurPersonalCenter");
        NetworkRequestManager.GetInstance().checkHeal(OnCheckHealComplete);
    }
    /// <summary>
    /// Status 1 means the refill succeeded, 0 and 3 are two time-window refusals, and 2 means the
    /// value is already at maximum. Any other code shows nothing.
    /// </summary>
    void OnCheckHealComplete(int status) {
        Debug.Log("OnCheckHealComplete:sssssssssssss" + status);
        if (status == 1) {
            // Reloads the player status so the refilled value appears. Setting dayReAction to 0
            // hides MenuMagic on TopMenuManager's next Update, because that object stays visible
            // only while dayReAction > 0.
            EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(null);
            GameObject Obj = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(1,null,"您的魔力已经补满，赶快去探险吧。喵~");
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true); 
            EL_Singleton<PlayersStatus>.GetInstance().dayReAction = 0;
            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.ItemGet1, -1);
        } else if (status == 0) {
            GameObject Obj = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(1,null,"每天中午12点到14点可以领取一次魔力，下午18点到20点领取一次魔力，您不能再领取了。喵~");
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true); 
        } else if (status == 2) {
            GameObject Obj = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(1,null,"您的魔力已经是最大值了，不需要恢复了。喵~");
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true); 
        } else if (status==3) {
            GameObject Obj = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(1,null,"每天中午12点到14点可以领取一次魔力，下午18点到20点领取一次魔力。现在不能领取。喵~");
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true); 
        }
        
    }
	/// <summary>
	/// Acts as a toggle: it opens the list only from DISABLE, and otherwise closes whatever panel
	/// TopMenuList_Obj holds.
	/// </summary>
	private void OnMenuList(EX2D_Button button) {
        Debug.Log("|--OnMenuList--|");
        if (menu_mode == MENU_MODE.DISABLE) {
			menu_mode = MENU_MODE.OPEN;
			GameObject.Destroy(TopMenuList_Obj);
			TopMenuList_Obj = (GameObject)Instantiate(Resources.Load("Prefabs/TopMenu/TopMenu_MenuList"));
			TopMenuList_Obj.transform.parent = this.transform;
			TopMenuList_Obj.transform.position = new Vector3(TopMenuList_Obj.transform.position.x,TopMenuList_Obj.transform.position.y,-420);
			// Shrinks the Y scale to 10% so the tween can grow it back. The target is read after
			// shrinking, so times 10 restores the prefab scale, for example 1 → 0.1 → 1.
			TopMenuList_Obj.transform.localScale = new Vector3(TopMenuList_Obj.transform.localScale.x,TopMenuList_Obj.transform.localScale.y * 0.1f,TopMenuList_Obj.transform.localScale.z);
			iTween.ScaleTo(TopMenuList_Obj,iTween.Hash("y", TopMenuList_Obj.transform.localScale.y * 10,"time", 0.5f,"oncomplete", "OnMenuList_CompleteHandler", "oncompletetarget", this.gameObject));

			// Gift tutorial step 2 becomes 3 here, moving the finger to BottomMenuManager.
			// OnMenuVip runs the same block, so whichever panel opens first advances the step.
			if (Force_Guid.gift_step == 2)
			{				
				GameObject.Destroy(GameObject.Find("Finger(Clone)"));				
				Force_Guid.load_finger(GameObject.Find("BottomMenuManager").transform,new Vector3(-111.523f,361.1531f,-168.7588f),new Vector3(0,180,180),6,new Vector3(0,0,0));
				Force_Guid.gift_step = 3;
			}
			
		}else{
			GameObject.Destroy(TopMenuList_Obj);
			menu_mode = MENU_MODE.DISABLE;
		}
	}
    private void OnMenuVip(EX2D_Button button) {
        Debug.Log("|--OnMenuVip--|  " + button.AliasName + "x");
        if (menu_mode == MENU_MODE.DISABLE) {
            menu_mode = MENU_MODE.OPEN;
            GameObject.Destroy(TopMenuList_Obj);
            TopMenuList_Obj = (GameObject)Instantiate(Resources.Load("Prefabs/TopMenu/TopMenuVipDetail"));
            TopMenuList_Obj.transform.parent = this.transform;
            TopMenuList_Obj.transform.position = new Vector3(TopMenuList_Obj.transform.position.x, TopMenuList_Obj.transform.position.y, -420);
            TopMenuList_Obj.transform.localScale = new Vector3(TopMenuList_Obj.transform.localScale.x, TopMenuList_Obj.transform.localScale.y * 0.1f, TopMenuList_Obj.transform.localScale.z);
            // The callback name must match the misspelled TopMenuVipDeatil_CompleteHandler
            // exactly, or the mode never reaches ENABLE.
            iTween.ScaleTo(TopMenuList_Obj, iTween.Hash("y", TopMenuList_Obj.transform.localScale.y * 10, "time", 0.5f, "oncomplete", "TopMenuVipDeatil_CompleteHandler", "oncompletetarget", this.gameObject));

            if (Force_Guid.gift_step == 2) {
                GameObject.Destroy(GameObject.Find("Finger(Clone)"));
                Force_Guid.load_finger(GameObject.Find("BottomMenuManager").transform, new Vector3(-111.523f, 361.1531f, -168.7588f), new Vector3(0, 180, 180), 6, new Vector3(0, 0, 0));
                Force_Guid.gift_step = 3;
            }
        } else {
            GameObject.Destroy(TopMenuList_Obj);
            menu_mode = MENU_MODE.DISABLE;
        }
    }
    private void TopMenuVipDeatil_CompleteHandler() {
        Debug.Log("|--OnMenuVip--|  TopMenuVipDeatil_CompleteHandler");
        menu_mode = MENU_MODE.ENABLE;
    }
	/// <summary>
	/// Public close path for panel buttons. It resets to DISABLE so the next list or VIP press
	/// opens a panel again.
	/// </summary>
	public void TopMenuList_Button_PushBack() {
		GameObject.Destroy(TopMenuList_Obj);
		menu_mode = MENU_MODE.DISABLE;
	}
	#endregion //TopMenu ボタン

	#region ミニTopMenu ボタン
	public void OnMonthlyItemPersonal(EX2D_Button button)
	{

	}
	
	#endregion //ミニTopMenu ボタン
	#endregion //関数
}
