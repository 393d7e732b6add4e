/*
 * Drives a settings screen of paired ON/OFF sprite buttons: ButtonItemChange reads each setting
 * from PlayersStatus and decides which button of each pair is active, running every frame from
 * Update and after each handler. Local settings are written straight to PlayersStatus, while the
 * STOPPER OFF and notification ON buttons start network requests. IsRequest plus the disabled
 * BackButton form a lock held until the request's callback or dialog close, and IsBackButtonPress
 * stops the setting handlers once the screen is closing. Other handlers spawn child prefabs or
 * dialogs, clear the image cache, or chain requests that link a device id with a WeiboId.
 */
using UnityEngine;

public class ConfigManager : EL_Singleton<ConfigManager>
{
	#region STATUS
	/// <summary>
	/// Pairs 1 to 7 are, in order, BGM, SE, ZOKUSEI, STOPPER, UserParentStatus, NOTIFACTIONFULL and
	/// NOTIFGRIMORE; ButtonItemChange dereferences every one of them, so all must be assigned.
	/// </summary>
	public exSprite ButtonON_1;
	public exSprite ButtonOFF_1;
	public exSprite ButtonON_2;
	public exSprite ButtonOFF_2;
	public exSprite ButtonON_3;
	public exSprite ButtonOFF_3;
	public exSprite ButtonON_4;
	public exSprite ButtonOFF_4;
	public exSprite ButtonON_5;
	public exSprite ButtonOFF_5;
	public exSprite ButtonON_6;
	public exSprite ButtonOFF_6;
	public exSprite ButtonON_7;
	public exSprite ButtonOFF_7;
	/// <summary>
	/// While a request is pending its button is disabled and IsLinkedInBackButton is cleared; the
	/// matching callback or dialog-close delegate restores both.
	/// </summary>
	public exSprite BackButton;
	public GameObject Button_Weibo;
	
	
	/// <summary>
	/// Raised only by OnButtonPressed_Close just before Destroy; the setting handlers check it
	/// first so none of them acts once closing has begun.
	/// </summary>
	private bool IsBackButtonPress = false;
	/// <summary>
	/// True from the start of a network request until its result is handled; while set, the
	/// notification handlers, Close and CacheClear return at once.
	/// </summary>
	private bool IsRequest = false; // 口座連携や設定変更時の通信
	/// <summary>
	/// Holds the most recently spawned overlay (StopperManager, SafetyCheckManager or
	/// SafetyManager); each spawn replaces the reference without touching the earlier object.
	/// </summary>
	private GameObject option_obj;
	#endregion
	
	protected override void Initialize()
	{
		
	}

	void Start()
	{
		GameObject up;
	}
	
	/// <summary>
	/// Reapplies sprites and enable flags every frame so the pairs follow PlayersStatus even when
	/// it changes elsewhere; enable flags set by the handlers, SetStopperButton or SetAnshinButton
	/// therefore last only until this refresh.
	/// </summary>
	void Update()
	{
		ButtonItemChange();		
	}
	
	/// <summary>
	/// Lets callers apply the refresh immediately instead of waiting for the next Update.
	/// </summary>
	public void Init()
	{
		ButtonItemChange();	
	}
	
	
	// stautsによるボタンの描画位置を変更
	public void ButtonItemChange()
	{
		
		//- BGM -//
		if(PlayersStatus.GetInstance().GetConfigStatus_BGM() == 0)
		{
			// Each block follows one rule: when its setting is on, OFF shows btn_off2 and is the
			// enabled button while ON shows btn_on disabled; otherwise OFF shows btn_off disabled
			// and ON shows btn_on2 enabled. For BGM, 0 means on, so after OnButton_BGMOFF stores 1
			// the else branch leaves only ON pressable.
			ButtonOFF_1.SetSprite(ButtonOFF_1.atlas, ButtonOFF_1.atlas.GetIndexByName("btn_off2"), false);
			ButtonON_1.SetSprite(ButtonON_1.atlas, ButtonON_1.atlas.GetIndexByName("btn_on"), false);
			ButtonOFF_1.GetComponent<EX2D_Button>().ButtonEnable = true;
			ButtonON_1.GetComponent<EX2D_Button>().ButtonEnable = false;
		}
		else
		{
			ButtonOFF_1.SetSprite(ButtonOFF_1.atlas, ButtonOFF_1.atlas.GetIndexByName("btn_off"), false);
			ButtonON_1.SetSprite(ButtonON_1.atlas, ButtonON_1.atlas.GetIndexByName("btn_on2"), false);
			ButtonOFF_1.GetComponent<EX2D_Button>().ButtonEnable = false;
			ButtonON_1.GetComponent<EX2D_Button>().ButtonEnable = true;
		}
		ButtonON_1.Commit();
		ButtonOFF_1.Commit();
		//-----------//
		
		//- SE -//
		if(PlayersStatus.GetInstance().GetConfigStatus_SE() == 0)
		{
			// SE uses the same polarity as BGM: 0 selects the on-state branch.
			ButtonOFF_2.SetSprite(ButtonOFF_2.atlas, ButtonOFF_2.atlas.GetIndexByName("btn_off2"), false);
			ButtonON_2.SetSprite(ButtonON_2.atlas, ButtonON_2.atlas.GetIndexByName("btn_on"), false);
			ButtonOFF_2.GetComponent<EX2D_Button>().ButtonEnable = true;
			ButtonON_2.GetComponent<EX2D_Button>().ButtonEnable = false;
		}
		else
		{
			ButtonOFF_2.SetSprite(ButtonOFF_2.atlas, ButtonOFF_2.atlas.GetIndexByName("btn_off"), false);
			ButtonON_2.SetSprite(ButtonON_2.atlas, ButtonON_2.atlas.GetIndexByName("btn_on2"), false);
			ButtonOFF_2.GetComponent<EX2D_Button>().ButtonEnable = false;
			ButtonON_2.GetComponent<EX2D_Button>().ButtonEnable = true;
		}
		ButtonON_2.Commit();
		ButtonOFF_2.Commit();
		//-----------//
		

		//- ZOKUSEI -//		
		if(PlayersStatus.GetInstance().GetConfigStatus_ZOKUSEI() == 0)
		{
			// ZOKUSEI likewise treats 0 as on.
			ButtonOFF_3.SetSprite(ButtonOFF_3.atlas, ButtonOFF_3.atlas.GetIndexByName("btn_off2"), false);
			ButtonON_3.SetSprite(ButtonON_3.atlas, ButtonON_3.atlas.GetIndexByName("btn_on"), false);
			ButtonOFF_3.GetComponent<EX2D_Button>().ButtonEnable = true;
			ButtonON_3.GetComponent<EX2D_Button>().ButtonEnable = false;
		}
		else
		{
			ButtonOFF_3.SetSprite(ButtonOFF_3.atlas, ButtonOFF_3.atlas.GetIndexByName("btn_off"), false);
			ButtonON_3.SetSprite(ButtonON_3.atlas, ButtonON_3.atlas.GetIndexByName("btn_on2"), false);
			ButtonOFF_3.GetComponent<EX2D_Button>().ButtonEnable = false;
			ButtonON_3.GetComponent<EX2D_Button>().ButtonEnable = true;
		}
		ButtonON_3.Commit();
		ButtonOFF_3.Commit();		
		//--------//		

		//- STOPPER -//
		if(PlayersStatus.GetInstance().GetConfigStatus_STOPPER() == 1)
		{
			// STOPPER is inverted relative to the blocks above: 1 is on, and
			// SetStopperOptionSettingsComplete stores 0 once the server accepts turning it off.
			ButtonOFF_4.SetSprite(ButtonOFF_4.atlas, ButtonOFF_4.atlas.GetIndexByName("btn_off2"), false);
			ButtonON_4.SetSprite(ButtonON_4.atlas, ButtonON_4.atlas.GetIndexByName("btn_on"), false);
			ButtonOFF_4.GetComponent<EX2D_Button>().ButtonEnable = true;
			ButtonON_4.GetComponent<EX2D_Button>().ButtonEnable = false;
		}
		else
		{
			ButtonOFF_4.SetSprite(ButtonOFF_4.atlas, ButtonOFF_4.atlas.GetIndexByName("btn_off"), false);
			ButtonON_4.SetSprite(ButtonON_4.atlas, ButtonON_4.atlas.GetIndexByName("btn_on2"), false);
			ButtonOFF_4.GetComponent<EX2D_Button>().ButtonEnable = false;
			ButtonON_4.GetComponent<EX2D_Button>().ButtonEnable = true;
		}
		ButtonON_4.Commit();
		ButtonOFF_4.Commit();	
		
		if(PlayersStatus.GetInstance().UserParentStatus)
		{
			// This pair reads the bool UserParentStatus instead of a config value, so true selects
			// the on-state branch.
			ButtonOFF_5.SetSprite(ButtonOFF_5.atlas, ButtonOFF_5.atlas.GetIndexByName("btn_off2"), false);
			ButtonON_5.SetSprite(ButtonON_5.atlas, ButtonON_5.atlas.GetIndexByName("btn_on"), false);
			ButtonOFF_5.GetComponent<EX2D_Button>().ButtonEnable = true;
			ButtonON_5.GetComponent<EX2D_Button>().ButtonEnable = false;
		}
		else
		{
			ButtonOFF_5.SetSprite(ButtonOFF_5.atlas, ButtonOFF_5.atlas.GetIndexByName("btn_off"), false);
			ButtonON_5.SetSprite(ButtonON_5.atlas, ButtonON_5.atlas.GetIndexByName("btn_on2"), false);
			ButtonOFF_5.GetComponent<EX2D_Button>().ButtonEnable = false;
			ButtonON_5.GetComponent<EX2D_Button>().ButtonEnable = true;
		}
		ButtonON_5.Commit();
		ButtonOFF_5.Commit();		
		//--------//

		//- Notification -//		
		if(PlayersStatus.GetInstance().GetConfigStatus_NOTIFACTIONFULL() == 1)
		{
			// Both notification settings use 1 for on, matching what their ON handlers store.
			ButtonOFF_6.SetSprite(ButtonOFF_6.atlas, ButtonOFF_6.atlas.GetIndexByName("btn_off2"), false);
			ButtonON_6.SetSprite(ButtonON_6.atlas, ButtonON_6.atlas.GetIndexByName("btn_on"), false);
			ButtonOFF_6.GetComponent<EX2D_Button>().ButtonEnable = true;
			ButtonON_6.GetComponent<EX2D_Button>().ButtonEnable = false;
		}
		else
		{
			ButtonOFF_6.SetSprite(ButtonOFF_6.atlas, ButtonOFF_6.atlas.GetIndexByName("btn_off"), false);
			ButtonON_6.SetSprite(ButtonON_6.atlas, ButtonON_6.atlas.GetIndexByName("btn_on2"), false);
			ButtonOFF_6.GetComponent<EX2D_Button>().ButtonEnable = false;
			ButtonON_6.GetComponent<EX2D_Button>().ButtonEnable = true;
		}
		ButtonON_6.Commit();
		ButtonOFF_6.Commit();	

	
		if(PlayersStatus.GetInstance().GetConfigStatus_NOTIFGRIMORE() == 1)
		{
			ButtonOFF_7.SetSprite(ButtonOFF_7.atlas, ButtonOFF_7.atlas.GetIndexByName("btn_off2"), false);
			ButtonON_7.SetSprite(ButtonON_7.atlas, ButtonON_7.atlas.GetIndexByName("btn_on"), false);
			ButtonOFF_7.GetComponent<EX2D_Button>().ButtonEnable = true;
			ButtonON_7.GetComponent<EX2D_Button>().ButtonEnable = false;
		}
		else
		{
			ButtonOFF_7.SetSprite(ButtonOFF_7.atlas, ButtonOFF_7.atlas.GetIndexByName("btn_off"), false);
			ButtonON_7.SetSprite(ButtonON_7.atlas, ButtonON_7.atlas.GetIndexByName("btn_on2"), false);
			ButtonOFF_7.GetComponent<EX2D_Button>().ButtonEnable = false;
			ButtonON_7.GetComponent<EX2D_Button>().ButtonEnable = true;
		}
		ButtonON_7.Commit();
		ButtonOFF_7.Commit();	
		
		//--------//

	}	
	
	#region BGM
	private void OnButton_BGMOFF(EX2D_Button button)
	{
		if(IsBackButtonPress){ return; }
	    Debug.Log("OnButton_BGMOFF");
		// The value is stored before BGM_Config_Controll is called so SoundManager reapplies the
		// config to the current BGM using the new setting.
		PlayersStatus.GetInstance().SetConfigStatus_BGM(1);
		SoundManager.GetInstance().BGM_Config_Controll(SoundManager.GetInstance().getCurrentBGM());
		ButtonItemChange();
	}
	#endregion
	#region BGM
	private void OnButton_BGMON(EX2D_Button button)
	{
		if(IsBackButtonPress){ return; }
	    Debug.Log("OnButton_BGMON");
		PlayersStatus.GetInstance().SetConfigStatus_BGM(0);
		SoundManager.GetInstance().BGM_Config_Controll(SoundManager.GetInstance().getCurrentBGM());
		ButtonItemChange();
	}
	#endregion
	
	#region SE
	private void OnButton_SEOFF(EX2D_Button button)
	{
		if(IsBackButtonPress){ return; }
	    Debug.Log("OnButton_SEOFF");
		PlayersStatus.GetInstance().SetConfigStatus_SE(1);
		ButtonItemChange();
	}
	#endregion
	#region SE
	private void OnButton_SEON(EX2D_Button button)
	{
		if(IsBackButtonPress){ return; }
	    Debug.Log("OnButton_SEON");
		PlayersStatus.GetInstance().SetConfigStatus_SE(0);
		ButtonItemChange();
		// The Decide sound plays only after SE has been stored as 0 (on); the OFF handler plays
		// nothing.
		SoundManager.GetInstance().Play(SoundManager.SE.Decide);
	}
	#endregion
	#region ZOKUSEI
	private void OnButton_ZOKUSEIOFF(EX2D_Button button)
	{
		if(IsBackButtonPress){ return; }
	    Debug.Log("OnButton_ZOKUSEIOFF");
		PlayersStatus.GetInstance().SetConfigStatus_ZOKUSEI(1);
		ButtonItemChange();
	}
	#endregion
	#region ZOKUSEI
	private void OnButton_ZOKUSEION(EX2D_Button button)
	{
		if(IsBackButtonPress){ return; }
	    Debug.Log("OnButton_ZOKUSEION");
		PlayersStatus.GetInstance().SetConfigStatus_ZOKUSEI(0);
		ButtonItemChange();
	}
	#endregion
	
	#region STOPPER
	private void OnButton_STOPPEROFF(EX2D_Button button)
	{
		if(IsBackButtonPress){ return; }
	    Debug.Log("OnButton_STOPPEROFF");
		// PlayersStatus is not changed here: the handler takes the request lock, disables the back
		// button and both STOPPER buttons, and sends flag 0; SetStopperOptionSettingsComplete
		// applies the outcome.
		IsRequest = true;
		BackButton.GetComponent<EX2D_Button>().ButtonEnable = false;
		BackButton.GetComponent<EX2D_Button>().IsLinkedInBackButton = false;
		ButtonOFF_4.GetComponent<EX2D_Button>().ButtonEnable = false;
		ButtonON_4.GetComponent<EX2D_Button>().ButtonEnable = false;
		NetworkRequestManager.GetInstance().requestSetStopperFlag(0, SetStopperOptionSettingsComplete);
	}
	
	// Stopper Buttonの表示切り替え
	public void SetStopperButton(bool _param_1, bool _param_2)
	{
		// _param_1 sets the OFF button and _param_2 the ON button of the STOPPER pair;
		// SetAnshinButton does the same for pair 5.
		ButtonOFF_4.GetComponent<EX2D_Button>().ButtonEnable = _param_1;
		ButtonON_4.GetComponent<EX2D_Button>().ButtonEnable = _param_2;	
	}
	// Anshin Buttonの表示切り替え
	public void SetAnshinButton(bool _param_1, bool _param_2)
	{
		ButtonOFF_5.GetComponent<EX2D_Button>().ButtonEnable = _param_1;
		ButtonON_5.GetComponent<EX2D_Button>().ButtonEnable = _param_2;	
	}
	
	private void SetStopperOptionSettingsComplete(int status)
	{
		Debug.Log("SetOptionSettingsComplete");
		// Only status 1 counts as success; any other value, including 0, shows the network error
		// dialog. Both paths close into the same delegate, which releases the lock, and the
		// buttons are refreshed either way.
		if(status == 1)
		{
			GameObject dialog;
			string dialogTitle = GameString.GetString("STOPPER_TITLE");
			string dialogMessage = GameString.GetString("STOPPER_OFF");
			dialog = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
			DialogManager.GetInstance().SetDialogInfo(DialogManager.CommonDialog.OK, dialogTitle, dialogMessage);
			DialogManager.GetInstance().SetOnCloseCompleteDelegate(SetStopperOptionSettingCompleteDelegate_OK);
			DialogManager.GetInstance().SetAutoDestroy(true);
			// Stored only on success, so after a failure the STOPPER pair keeps showing its
			// previous state.
			PlayersStatus.GetInstance().SetConfigStatus_STOPPER(0);
		}
		else
		{
			Debug.LogWarning("ERROR:"+status);
			DialogManager.GetInstance().InvokeNetworkErrorDialog(DialogManager.CommonDialog.OK, status, SetStopperOptionSettingCompleteDelegate_OK);
		}
		ButtonItemChange();
	}	
	
	/// <summary>
	/// ダイアログを閉じた際のデリゲート
	/// </summary>
	/// <param name="result"></param>
	private void SetStopperOptionSettingCompleteDelegate_OK(int result)
	{
		// Because the lock is released here rather than in the request callback, the screen stays
		// locked until the user dismisses the result dialog.
		IsRequest = false;
		BackButton.GetComponent<EX2D_Button>().ButtonEnable = true;
		BackButton.GetComponent<EX2D_Button>().IsLinkedInBackButton = true;
		
		Debug.Log("SetOptionSettingCompleteDelegate_OK");
	}	
	
	#endregion
	#region STOPPER
	private void OnButton_STOPPERON(EX2D_Button button)
	{
		if(IsBackButtonPress){ return; }
	    Debug.Log("OnButton_STOPPERON");
		
		// Turning STOPPER on is handed to a StopperManager prefab spawned as a child at local z
		// -30; no request or PlayersStatus change happens here.
		ButtonOFF_4.GetComponent<EX2D_Button>().ButtonEnable = false;
		ButtonON_4.GetComponent<EX2D_Button>().ButtonEnable = false;

		option_obj = (GameObject)Instantiate(Resources.Load("Prefabs/Advanced/StopperManager"));
		option_obj.transform.parent = base.gameObject.transform;
		option_obj.transform.localPosition = new Vector3(0,0,-30);
		
	}
	#endregion
	
	#region ANSHIN
	private void OnButton_ANSHINOFF(EX2D_Button button)
	{
		if(IsBackButtonPress){ return; }
	    Debug.Log("OnButton_ANSHINOFF");
		
		// Both pair-5 buttons are disabled first; the SafetyCheckManager overlay is spawned only
		// when UserParentStatus is true, otherwise nothing further happens.
		ButtonOFF_5.GetComponent<EX2D_Button>().ButtonEnable = false;
		ButtonON_5.GetComponent<EX2D_Button>().ButtonEnable = false;
		
		if(PlayersStatus.GetInstance().UserParentStatus)
		{
			//ダイアログの表示
			option_obj = (GameObject)Instantiate(Resources.Load("Prefabs/Advanced/SafetyCheckManager"));
			option_obj.transform.parent = base.gameObject.transform;
			option_obj.transform.localPosition = new Vector3(0,0,-30);
		}
	}
	#endregion

	#region NOTIFICATION切：pushイベントを拾えないようpushオプションのみ切り
	private void OnButton_NOTIFACTIONFULLOFF(EX2D_Button button)
	{
		if(IsRequest){ return; }
		if(IsBackButtonPress){ return; }
		
	    Debug.Log("OnButton_NOTIFACTIONFULLOFF");
		// Turning notifications off needs no server call: the value is stored, the buttons
		// refreshed, and setUserLocalNotifications then runs with the new value already in place.
		PlayersStatus.GetInstance().SetConfigStatus_NOTIFACTIONFULL(0);
		ButtonItemChange();
		PlayersStatus.GetInstance().setUserLocalNotifications();
		
	}
	#endregion
	#region NOTIFICATION On:pushイベントを受け取れる
	private void OnButton_NOTIFACTIONFULLON(EX2D_Button button)
	{
		if(IsRequest){ return; }
		if(IsBackButtonPress){ return; }
		
	    Debug.Log("OnButton_NOTIFACTIONFULLON");
		
		// The value is stored and shown before the request, so the ON state is visible while the
		// lock is held until DelegateUserStatus releases it.
		PlayersStatus.GetInstance().SetConfigStatus_NOTIFACTIONFULL(1);
		ButtonItemChange();
		IsRequest = true;
		BackButton.GetComponent<EX2D_Button>().ButtonEnable = false;
		BackButton.GetComponent<EX2D_Button>().IsLinkedInBackButton = false;
		
		PlayersStatus.GetInstance().NetworkRequest_UserStatusData(DelegateUserStatus);
		
	}
	#endregion
	
	#region グリモアアイコンNotification切
	private void OnButton_NOTIFGRIMOREOFF(EX2D_Button button)
	{
		if(IsRequest){ return; }
		if(IsBackButtonPress){ return; }
		
	    Debug.Log("OnButton_NOTIFGRIMOREOFF");
		PlayersStatus.GetInstance().SetConfigStatus_NOTIFGRIMORE(0);
		ButtonItemChange();
		PlayersStatus.GetInstance().setUserLocalNotifications();
		
	}
	#endregion
	#region グリモアアイコンNotification On
	private void OnButton_NOTIFGRIMOREON(EX2D_Button button)
	{
		if(IsRequest){ return; }
		if(IsBackButtonPress){ return; }
		
	    Debug.Log("OnButton_NOTIFGRIMOREON");
		
		// Same sequence as OnButton_NOTIFACTIONFULLON, sharing DelegateUserStatus as its callback.
		PlayersStatus.GetInstance().SetConfigStatus_NOTIFGRIMORE(1);
		ButtonItemChange();
		IsRequest = true;
		BackButton.GetComponent<EX2D_Button>().ButtonEnable = false;
		BackButton.GetComponent<EX2D_Button>().IsLinkedInBackButton = false;
		
		PlayersStatus.GetInstance().NetworkRequest_UserStatusData(DelegateUserStatus);
	}
	#endregion
	
#region NOTIFICATION On:pushイベントを受け取れる
	private void DelegateUserStatus(int status)
	{
		Debug.Log("DelegateUserStatus");
		
		// A negative status is a failure: the error dialog's close handler resends the same
		// request whatever the user picks, so IsRequest and the back-button lock stay in place
		// until a call succeeds. Zero or a positive status releases the lock.
		if(status < 0)
		{
			Debug.LogWarning("ERROR:"+status);
			DialogManager.GetInstance().InvokeNetworkErrorDialog(DialogManager.CommonDialog.OK, status,
				delegate (int result)
				{
					PlayersStatus.GetInstance().NetworkRequest_UserStatusData(DelegateUserStatus);
					return;
				});
			return;
		}
		
		IsRequest = false;
		BackButton.GetComponent<EX2D_Button>().ButtonEnable = true;
		BackButton.GetComponent<EX2D_Button>().IsLinkedInBackButton = true;
		
		
	}
#endregion

	#region ANSHIN
	private void OnButton_ANSHINON(EX2D_Button button)
	{
		if(IsBackButtonPress){ return; }
	    Debug.Log("OnButton_ANSHINON");
		
		ButtonOFF_5.GetComponent<EX2D_Button>().ButtonEnable = false;
		ButtonON_5.GetComponent<EX2D_Button>().ButtonEnable = false;
		
		// When UserParentStatus is false, an info dialog is shown first and SafetyManager is
		// spawned only after it closes, via onSafetyDelegate_OK; when it is already true, the
		// buttons are just disabled.
		if(!PlayersStatus.GetInstance().UserParentStatus)
		{
			string dialogTitle = GameString.GetString("SAFETY_TITLE");
			string dialogMessage = GameString.GetString("STOPPER_DIALOG_INFOMATION");
			GameObject dialog = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
			DialogManager.GetInstance().SetDialogInfo(DialogManager.CommonDialog.OK, dialogTitle, dialogMessage);
			DialogManager.GetInstance().SetAutoDestroy(true);
			DialogManager.GetInstance().SetOnCloseCompleteDelegate(onSafetyDelegate_OK);
		}
		
	}
	
	private void onSafetyDelegate_OK(int result)
	{
		// Spawned as a child at local z -30 like the other overlays, replacing the option_obj
		// reference.
		option_obj = (GameObject)Instantiate(Resources.Load("Prefabs/Advanced/SafetyManager"));
		option_obj.transform.parent = base.gameObject.transform;
		option_obj.transform.localPosition = new Vector3(0,0,-30);
	}
	#endregion
	
	#region CLOSE
	public void OnButtonAccount(EX2D_Button button)
	{
	    Debug.Log("OnButtonAccount");

        // Hands off to the platform's app center; no state on this screen changes.
        Platform.Instance.EnterPlatformAppCenter();
	}
	#endregion
	
	#region CLOSE
	public void OnButtonPressed_Close(EX2D_Button button)
	{
		// Refused while IsRequest is set; IsBackButtonPress is raised before Destroy so any
		// handler called before the object is gone returns early.
		if(IsRequest){ return; }
		IsBackButtonPress = true;
	    Debug.Log("OnButtonPressed_Close");
		Destroy(this.gameObject);
	}
	#endregion
	
	#region CACHE CLEAR
	public void OnButtonPressed_CacheClear(EX2D_Button button)
	{
		if(IsRequest){ return; }
		GameObject dialog;
		
		dialog = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
        // Only a YES result deletes the image cache and opens a second, OK-only dialog confirming
        // completion; the captured dialog variable is reused for that second dialog.
        DialogManager.GetInstance().SetDialogInfo(DialogManager.CommonDialog.YES_NO, null, GameString.GetString("SYS_CACHE_CLEAR_WARNING"));
        DialogManager.GetInstance().SetAutoDestroy(true);
		DialogManager.GetInstance().SetOnCloseCompleteDelegate( delegate(int result) {
			if(result == (int)DialogManager.CommonDialog.YES)
			{
				ImageCache.DeleteImageCacheAll();
				
				dialog = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
		        DialogManager.GetInstance().SetDialogInfo(DialogManager.CommonDialog.OK, null, GameString.GetString("SYS_CACHE_CLEAR_COMPLETED"));
		        DialogManager.GetInstance().SetAutoDestroy(true);
			}
		});
	}
	#endregion
	
	public void OnButton_WEIBO()
	{
		// 端末IDが設定されていない場合、仮の端末IDを設定する
		if(string.IsNullOrEmpty(AbstractNetworkAction.DeviceIdForWeibo))
		{
			AbstractNetworkAction.DeviceIdForWeibo = Native.Md5Sum(System.Guid.NewGuid().ToString());
		}
		
		// From here the chain runs CheckAssociateByDeviceIdStart, then
		// CheckAssociateByDeviceIdDelegate, which either shows the linked WeiboId or opens the
		// login dialog.
		Debug.Log("Device Id For Weibo : " + AbstractNetworkAction.DeviceIdForWeibo);
		
		// 両方のIDが設定されていないか確認
		NetworkRequestManager.GetInstance().CheckAssociateByDeviceIdStart(CheckAssociateByDeviceIdDelegate, AbstractNetworkAction.DeviceIdForWeibo);		
	}
	
	private void CheckAssociateByDeviceIdDelegate(int result, string _deviceId, string _weiboId)
	{
		// A negative result offers a retry in a YES_NO dialog: NO ends the chain, and any other
		// choice repeats the check with the device id the callback returned.
		if(result < 0)
		{
			Debug.LogError("CheckAssociateByDeviceIdDelegate : " + result.ToString());
			DialogManager.GetInstance().InvokeNetworkErrorDialog(DialogManager.CommonDialog.YES_NO, result, delegate(int _result){
				if(_result == (int)DialogManager.CommonDialog.NO)
				{
				}
				else
				{
					NetworkRequestManager.GetInstance().CheckAssociateByDeviceIdStart(CheckAssociateByDeviceIdDelegate, _deviceId);
				}
			});
			return;
		}
		
		if(!string.IsNullOrEmpty(_weiboId))
		{
			// A server-returned WeiboId overwrites the stored one when they differ and is then
			// shown through the WEIBO_DISPLAYID format string.
			if(AbstractNetworkAction.WeiboId != _weiboId)
			{
				AbstractNetworkAction.WeiboId = _weiboId;
			}
			string message = string.Format(GameString.GetString("WEIBO_DISPLAYID"), AbstractNetworkAction.WeiboId);
			GameObject dialog = (GameObject)Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
	        DialogManager.GetInstance().SetDialogInfo(DialogManager.CommonDialog.OK, null, message);
			DialogManager.GetInstance().SetOnCloseCompleteDelegate( delegate(int result2) {
			} );
	        DialogManager.GetInstance().SetAutoDestroy(true);
		}
		else
		{
			// No WeiboId is linked yet: the login dialog prefab is shown, and its close handler
			// calls LoginWB naming Config(Clone) and RecieveWeiboLogin as the callback object and
			// method.
			GameObject dialog = (GameObject)Object.Instantiate(Resources.Load("Prefabs/System/DialogWeiboLogin"));
			DialogManager.GetInstance().SetAutoDestroy(true);
	        DialogManager.GetInstance().SetDialogInfo(DialogManager.CommonDialog.OK, null, GameString.GetString("WEIBO_DISPLAYLOGINBUTTON"));
			DialogManager.GetInstance().SetOnCloseCompleteDelegate( delegate(int result2) {
				LoginWB("Config(Clone)","RecieveWeiboLogin");
			} );
		}
		
	}
	
	private void LoginWB(string callBackObject, string callBackMethod)
	{
	}
	
	
	private void CheckAssociateByWeiboIdDelegate(int result, string _deviceId, string _weiboId)
	{
		if(result < 0)
		{
			Debug.LogError("CheckAssociateByWeiboIdDelegate : " + result.ToString());
			DialogManager.GetInstance().InvokeNetworkErrorDialog(DialogManager.CommonDialog.YES_NO, result, delegate(int _result){
				if(_result == (int)DialogManager.CommonDialog.NO)
				{
				}
				else
				{
					NetworkRequestManager.GetInstance().CheckAssociateByWeiboIdStart(CheckAssociateByWeiboIdDelegate, _weiboId);
				}
			});
			return;
		}
		
		// Linking goes ahead when the WeiboId has no device (empty id) or is already linked to
		// this device; a different device id shows WEIBO_ERRORDIALOG and ends the chain.
		if(string.IsNullOrEmpty(_deviceId) || AbstractNetworkAction.DeviceIdForWeibo == _deviceId)
		{
			AbstractNetworkAction.WeiboId = _weiboId;
			NetworkRequestManager.GetInstance().AssociateDeviceIdAndWeiboIdStart(AssociateDeviceIdAndWeiboIdDelegate, 
				AbstractNetworkAction.DeviceIdForWeibo, AbstractNetworkAction.WeiboId);
		}
		else
		{
			GameObject dialog = (GameObject)Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
	        DialogManager.GetInstance().SetDialogInfo(DialogManager.CommonDialog.OK, null, GameString.GetString("WEIBO_ERRORDIALOG"));
	        DialogManager.GetInstance().SetAutoDestroy(true);
			DialogManager.GetInstance().SetOnCloseCompleteDelegate( delegate(int result2) {
			} );
		}
	}
	private void AssociateDeviceIdAndWeiboIdDelegate(int result)
	{
		// Success needs no further action; a failure retries with the stored DeviceIdForWeibo and
		// WeiboId unless NO is chosen.
		if(result < 0)
		{
			Debug.LogError("AssociateDeviceIdAndWeiboIdDelegate : " + result.ToString());
			DialogManager.GetInstance().InvokeNetworkErrorDialog(DialogManager.CommonDialog.YES_NO, result, delegate(int _result){
				if(_result == (int)DialogManager.CommonDialog.NO)
				{
				}
				else
				{
					NetworkRequestManager.GetInstance().AssociateDeviceIdAndWeiboIdStart(AssociateDeviceIdAndWeiboIdDelegate, 
						AbstractNetworkAction.DeviceIdForWeibo, AbstractNetworkAction.WeiboId);
				}
			});
			return;
		}
	}
	private void RecieveWeiboLogin(string _weiboId)
	{
		// Takes a WeiboId and starts the check whose delegate decides whether to link it with this
		// device.
		NetworkRequestManager.GetInstance().CheckAssociateByWeiboIdStart(CheckAssociateByWeiboIdDelegate, _weiboId);
	}
}
