/*
 * Shows a web page in a native WebViewObject inside a framed window and reacts to messages the
 * page sends back. Open creates the web view, sets the token cookie, loads the URL, derives pixel
 * margins from screen fractions, then fits the background sprite, close button and title around
 * that area. Page messages reach OnEvent as '|'-separated strings whose first field picks the
 * action: close, change scene, compose mail, open a browser or restore purchases. Close only moves
 * the state from OPENED to CLOSE. The next Update then destroys the web view and this object,
 * turns swiping back on and calls the close handler once.
 */
using UnityEngine;
using System.Collections.Generic;

public class NotificationManager : EL_Singleton<NotificationManager>, IPurchase
{
	private string result_message = string.Empty;

	public NotificationManager(){}

	public enum STATE
	{
		NONE = 0,
		OPENED,
		CLOSE,
		CLOSED
	}
	private STATE state;
	private WebViewObject webViewObject;

	[SerializeField]
	private exSpriteBorder obj_BG;
	[SerializeField]
	private GameObject obj_button;
	[SerializeField]
	private GameObject obj_title;
	[SerializeField]
	private exSpriteFont text_title;

	public float margine_rate_l;
	public float margine_rate_t;
	public float margine_rate_r;
	public float margine_rate_b;

	private int margine_l;
	private int margine_t;
	private int margine_r;
	private int margine_b;

	public int window_offset_w;
	public int window_offset_h;

	private System.Action<string, bool> onCloseCompleteDelegate;

	/// <summary>
	/// The handler receives result_message and m_isChangeScene when closing finishes, and is
	/// cleared after that single call.
	/// </summary>
	public void SetCloseCompleteDelegate(System.Action<string, bool> handle)
	{
		this.onCloseCompleteDelegate = handle;
	}

	protected override void Initialize()
	{
	}

	private void Start()
	{
	}
	
	/// <summary>
	/// Only the CLOSE state does work here. Moving to CLOSED first means later frames do nothing
	/// while Unity finishes the queued destruction.
	/// </summary>
	private void Update()
	{
		switch (this.state) {  
		case STATE.CLOSE:
		{
			this.state = STATE.CLOSED;
			Destroy(this.webViewObject.gameObject);
			webViewObject = null;
			Destroy(this.gameObject);

			EX2D_SwipeController.SetEnable(true,this.gameObject);

			if (this.onCloseCompleteDelegate != null)
			{
				// Unity destroys objects at the end of the frame, so this object's fields are
				// still readable when the handler runs here.
				this.onCloseCompleteDelegate(result_message, m_isChangeScene);
				this.onCloseCompleteDelegate = null;
			}

		}
			break;
		default:
			break;  
		}  
	}

	/// <summary>
	/// Setting OPENED first lets Close accept requests from page messages. The GameManager's
	/// UICamera must exist, because the window layout below depends on it.
	/// </summary>
	public void Open(string _url, string _title)
	{
		this.state = STATE.OPENED;

		webViewObject = new GameObject("WebViewObject").AddComponent<WebViewObject>();
		webViewObject.Init(this.OnEvent, "", "", "");
		webViewObject.SetCookie(AbstractNetworkAction.DOMAIN, "quiztoken", PlayerPrefs.GetString("token"));
		
		_url = Utils.AddOSTypeAndVersionToURL(_url);

		webViewObject.LoadURL(_url);
		webViewObject.SetVisibility(true);

		// Each margin is a fraction of the screen size. For example, a width of 1080 and
		// margine_rate_l 0.05 give 54 pixels.
		this.margine_l = (int)((float)Screen.width * this.margine_rate_l);
		this.margine_t = (int)((float)Screen.height * this.margine_rate_t);
		this.margine_r = (int)((float)Screen.width * this.margine_rate_r);
		this.margine_b = (int)((float)Screen.height * this.margine_rate_b);

		webViewObject.SetMargins(this.margine_l, this.margine_t, this.margine_r ,this.margine_b);

		// Unity screen y grows upward, so the bottom margin gives the minimum y and the top margin
		// the maximum. For a height of 1920 with t=96 and b=192, y runs from 192 to 1824, with the
		// centre at 1008.
		Vector3 pos_min = new Vector3((float)this.margine_l,(float)(this.margine_b),0.0f);
		Vector3 pos_max = new Vector3((float)(Screen.width - this.margine_r),(float)(Screen.height - this.margine_t),0.0f);
		Vector3 pos_center = (pos_max+pos_min)/2.0f;

		Vector3 stworld_pos_min = EL_Singleton<GameManager>.GetInstance().UICamera.ScreenToWorldPoint(pos_min);
		Vector3 stworld_pos_max = EL_Singleton<GameManager>.GetInstance().UICamera.ScreenToWorldPoint(pos_max);
		Vector3 stworld_pos_center = EL_Singleton<GameManager>.GetInstance().UICamera.ScreenToWorldPoint(pos_center);

		// The frame matches the web area's world-space span plus fixed offsets, so it extends past
		// the page.
		this.obj_BG.width = stworld_pos_max.x - stworld_pos_min.x + this.window_offset_w;
		this.obj_BG.height = stworld_pos_max.y - stworld_pos_min.y + this.window_offset_h;
		
		Vector3 pos = this.obj_BG.transform.localPosition;
		
		pos.y = stworld_pos_center.y;

		this.obj_BG.transform.localPosition = pos;

		pos = this.obj_button.transform.localPosition;
		// The button and title sit on the frame's top edge, lowered by half the height offset. The
		// button also moves to the left edge.
		pos.y = this.obj_BG.height / 2 - this.window_offset_h / 2;
		pos.x = -this.obj_BG.width / 2;
		this.obj_button.transform.localPosition = pos;

		pos = this.obj_title.transform.localPosition;
		pos.y = this.obj_BG.height / 2 - this.window_offset_h / 2;
		this.obj_title.transform.localPosition = pos;
		
		// Commit applies the new width and height to the sprite.
		this.obj_BG.Commit();

		this.text_title.text = _title;
		this.text_title.Commit();

		//--- スワイプ操作OFF
		EX2D_SwipeController.SetEnable(false,this.gameObject);
	}

	/// <summary>
	/// Calls made in any state other than OPENED are ignored, so repeated close messages, or a
	/// close before Open, have no effect.
	/// </summary>
	public void Close()
	{
		if (state != STATE.OPENED)
		{
			return;
		}
		this.state = STATE.CLOSE;
	}

	private bool m_isChangeScene;

	/// <summary>
	/// Field 0 of the '|'-split message is the command, and the mail and browser cases read further
	/// fields by index. m_isChangeScene is reset on every message, so only the scene-changing
	/// commands report true.
	/// </summary>
	private void OnEvent(string msg){

		string param = string.Empty;

		param = msg;

		string[] str_param = param.Split('|');		

		this.m_isChangeScene = false;

		string user_id = string.Empty;
		string osversion_name = string.Empty;
		string enginversion_name = string.Empty;
		string mail_title = string.Empty;
		string mail_message = string.Empty;

		switch (str_param[0]) 
		{
		case "close_window":
			EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.Cancel, -1);
			this.result_message = str_param[0];
			Close();	
			break;
		// Close only marks the state, so the scene change below is requested before teardown
		// happens in the next Update.
		case "goto_gacha":
			EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.Decide, -1);
			this.result_message = str_param[0];
			this.m_isChangeScene = true;
			Close();
			EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.GACHA_MAIN);
			EL_Singleton<GameManager>.GetInstance().GachaOnShop = false;
			break;
		case "buy_crystal":
			EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.Decide, -1);
			this.result_message = str_param[0];
			this.m_isChangeScene = true;
			Close();
			// This goes to the same scene as goto_gacha. Only the GachaOnShop flag differs.
			EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.GACHA_MAIN);
			EL_Singleton<GameManager>.GetInstance().GachaOnShop = true;
			break;
		case "goto_guild":
			EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.Decide, -1);
			this.result_message = str_param[0];
			this.m_isChangeScene = true;
			Close();
			EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.GUILD_MAIN);
			break;
		// Field 0 is the recipient, field 1 the subject and field 2 the body text. Encoded
		// "%0D%0A" breaks become the localized SYS_RETURN string before the whole is URI-escaped,
		// and the user id is appended to the subject.
		case "support@mail.example":
			
			user_id = AbstractNetworkAction.userId.ToString();
			osversion_name = NetworkNative.getDefaultUserAgent();
			enginversion_name =NetworkNative.getNativeVersionName();
			mail_title = str_param[1].Replace("%0D%0A",GameString.GetStringNoTrim("SYS_RETURN"));
			// The body is three line breaks, then the text, a break and the user agent, and then
			// the app version line.
			mail_message = this.getMailParCode(3) + str_param[2].Replace("%0D%0A",GameString.GetStringNoTrim("SYS_RETURN")) + this.getMailParCode(1) + osversion_name;
			mail_message += this.getMailParCode(1) + GameString.GetString("SYS_APP_VERSION") + enginversion_name;
			Application.OpenURL("mailto:"+str_param[0]+"?subject="+System.Uri.EscapeDataString(mail_title+user_id)+"&body="+System.Uri.EscapeDataString(mail_message));

			break;
		// The body starts with field 12 plus six breaks, then fields 3 to 7 each followed by two
		// breaks, and then the text, the user agent and the version.
		case "billing@mail.example":

			user_id = AbstractNetworkAction.userId.ToString();
			osversion_name = NetworkNative.getDefaultUserAgent();
			enginversion_name = NetworkNative.getNativeVersionName();
			string message1 = string.Empty;
			string message2 = string.Empty;
			string message3 = string.Empty;
			mail_title = str_param[1].Replace("%0D%0A",GameString.GetStringNoTrim("SYS_RETURN"));
			message1 = str_param[2].Replace("%0D%0A",GameString.GetStringNoTrim("SYS_RETURN")) + this.getMailParCode(1) + osversion_name;
			message2 = GameString.GetString("SYS_APP_VERSION") + enginversion_name;
			message3 = str_param[12].Replace("%0D%0A",GameString.GetStringNoTrim("SYS_RETURN")) + this.getMailParCode(6);
			mail_message = message3 + str_param[3].Replace("%0D%0A",GameString.GetStringNoTrim("SYS_RETURN")) + this.getMailParCode(2) + str_param[4].Replace("%0D%0A",GameString.GetStringNoTrim("SYS_RETURN")) + this.getMailParCode(2) + str_param[5].Replace("%0D%0A",GameString.GetStringNoTrim("SYS_RETURN")) + this.getMailParCode(2) + str_param[6].Replace("%0D%0A",GameString.GetStringNoTrim("SYS_RETURN")) + this.getMailParCode(2) + str_param[7].Replace("%0D%0A",GameString.GetStringNoTrim("SYS_RETURN")) + this.getMailParCode(2);
			mail_message += message1;
			mail_message += this.getMailParCode(1) + message2;
			Application.OpenURL("mailto:"+str_param[0]+"?subject="+System.Uri.EscapeDataString(mail_title+user_id)+"&body="+System.Uri.EscapeDataString(mail_message));

			break;
		// Opens field 1 outside the app while the web view stays open.
		case "goto_browser":
			Debug.Log("OnEvent:" + str_param[1]);
			Native.BootBrowser(str_param[1]);
			break;
		// Restores purchases without closing the window.
		case "kakincheck":
			Native.RestorePurchasedItem(true);
			break;
		}
	}

	/// <summary>
	/// The close button goes through the same path as the page's close_window message.
	/// </summary>
	private void OnPressedClose (EX2D_Button button)
	{
		OnEvent("close_window");
	}

	/// <summary>
	/// Returns num copies of SYS_RETURN. For example, 3 gives three breaks, and 0 gives an empty
	/// string.
	/// </summary>
	private string getMailParCode(int num)
	{
		string str = string.Empty;
		
		for (int i = 0 ; i < num ; i++)
		{
			str += GameString.GetStringNoTrim("SYS_RETURN");
		}

		return str;
	}

	#region IPurchase メンバ

	/// <summary>
	/// itemId is unused. Any completed purchase just refreshes the player status.
	/// </summary>
	public void BuyItemComplete(string itemId) 
	{	
		EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(null);
	}

	#endregion

	private static Dictionary<string, int> api;

}
