/*
 * Shows a window that scales open vertically, closes on a button press and then destroys itself,
 * and has a mail button that opens the device's mail client with a prefilled report. Open stores
 * the caller's close callback, which runs once, just before the object is destroyed, after the
 * closing tween finishes.
 */
using UnityEngine;
using System;
/// <summary>
/// お知らせ
/// </summary>
public class BAN : MonoBehaviour {
	[SerializeField]
	private GameObject obj_window;

	[SerializeField]
	private SysFontText text_mailto;

	public delegate void OnCloseCompleteDelegate ();
	private OnCloseCompleteDelegate onCloseCompleteDelegate;
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	public void Open(OnCloseCompleteDelegate _handle = null){
		onCloseCompleteDelegate = _handle;
		
		//----
		obj_window.transform.localScale = new Vector3(1.0f	, 0.0f, 1.0f);
		// The y scale starts at 0, so the 0.25 second tween grows the window from a flat line to
		// full height.
		iTween.ScaleTo(obj_window, iTween.Hash("y",  1,		"islocal",true, "time",0.25f));
	}
	
	public void Close(){
		obj_window.transform.localScale = Vector3.one;
		// iTween finds the completion method by name on this GameObject, so renaming
		// OnCloseComplete breaks the close path and the callback never runs.
		iTween.ScaleTo(obj_window, iTween.Hash("y",  0,		"islocal",true, "time",0.25f,	"oncomplete","OnCloseComplete",	"oncompletetarget",gameObject));
	}
	
	void OnCloseComplete(){
		if (onCloseCompleteDelegate != null)
		{
			onCloseCompleteDelegate();
			onCloseCompleteDelegate = null;
		}
		Destroy(gameObject);
	}
	//########################################################################
	// Event
	void OnPressedClose(EX2D_Button button){
		// Disabling the button first stops a second press from starting another close tween.
		button.ButtonEnable = false;
		Close();
	}

	void OnPressedMail(EX2D_Button button){

		// User-Agent取得
		string user_agent = NetworkNative.getDefaultUserAgent();

		PlayersStatus player_status = EL_Singleton<PlayersStatus>.GetInstance();
		DateTime nowTime	= DateTime.Now;

		string app_version = NetworkNative.getNativeVersionName();
		// mail to
		string mailto		= text_mailto.Text;

		// 件名
		string subject		= string.Format(GameString.GetString("SYS_BAN_MAIL_SUBJECT"), AbstractNetworkAction.userId);
		// 本文
		string body			= string.Empty;
		string app_version_m = string.Empty;
		
		// The subject and the whole body text, user agent and version included, are escaped when
		// they go into the mailto link.
		body = string.Format(	GameString.GetString("SYS_BAN_MAIL_BODY"),
								player_status.UserName,
								player_status.Level,
								nowTime,
								player_status.GetAdvancedUserAccount(true),
								user_agent);

	    app_version_m = GameString.GetString( "SYS_APP_VERSION" ) + app_version;
		
		
		// The body starts with two SYS_RETURN strings, then the formatted details, one more
		// SYS_RETURN and the version line. The recipient is taken as shown from the text_mailto
		// label.
		Application.OpenURL("mailto:" + mailto
							+ "?subject=" + Uri.EscapeDataString(subject)
							+ "&body=" + Uri.EscapeDataString(GameString.GetStringNoTrim("SYS_RETURN") + GameString.GetStringNoTrim("SYS_RETURN")
							 + body + GameString.GetStringNoTrim("SYS_RETURN")
							+ app_version_m));
		
	}
}
