/*
 * An invite panel that shows the player's invite code and lets them share it. Open fills in the
 * invite count and code, chooses which share buttons are visible and grows the background in.
 * Close shrinks it back once, then calls the stored handler and destroys the panel. Each share
 * handler formats a message from the invite code and a download link built by GetAppDownUrl.
 */
using System;
using UnityEngine;

public class FriendInvoke : MonoBehaviour
{
	private const string APP_DOWNLOAD_URL = "http://d.cyledex.cn/dl?c=";

	[SerializeField]
	private exSpriteFont	text_num;
	[SerializeField]
	private SysFontText		text_userId;
	[SerializeField]
	private exSprite		m_BG;
	[SerializeField]
	private EX2D_Button		m_ButtonMail;
	[SerializeField]
	private EX2D_Button		m_ButtonLine;
	[SerializeField]
	private EX2D_Button		m_ButtonTwitter;
	private Action			m_OnCloseCompleteHandle		= null;
	
	//-----------------------------------------
	// 状態定義
	//-----------------------------------------
	public enum STATE {
		MAIN = 0,
		CLOSE,
	}
	
	/// <summary>
	/// Starts as MAIN, the enum's zero value, so the first Close runs.
	/// </summary>
	private STATE state;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	/// <summary>
	/// The close handler is kept until the close animation ends.
	/// </summary>
	public void Open( int invoke_user_num, Action onCloseCompleteHandle = null ) {
		m_OnCloseCompleteHandle = onCloseCompleteHandle;
		
		text_num.text = string.Format( GameString.GetString("FRIEND_INVOKE_NUM"), invoke_user_num );
		text_num.Commit();
		
		// userId
		text_userId.Text = EL_Singleton<PlayersStatus>.GetInstance().InviteCode;
		Debug.Log("text_userId.Text =" + text_userId.Text);
		
		string bundle = "com.evbevo.wizcat";
		Debug.Log(Property.BundleIdentifier);
		
		// Line不要
		m_ButtonLine.gameObject.SetActive(false);
		
		// wechatインストールされているなら、Twitterボタンを追加で表示する
		if (bundle == Property.BundleIdentifier && CheckRegisterAction.isWechatAvailable()) {
			m_ButtonTwitter.gameObject.SetActive(true);
			
			Vector3 pos = m_ButtonMail.transform.localPosition;
			pos.x = -60;
			m_ButtonMail.transform.localPosition = pos;
			pos.x = 60;
			m_ButtonTwitter.transform.localPosition = pos;
		}
		// バックならメールのみ
		else {
			Vector3 pos = m_ButtonMail.transform.localPosition;
			pos.x = 0;
			m_ButtonMail.transform.localPosition = pos;
			
			m_ButtonTwitter.gameObject.SetActive(false);
		}
		
		// 表示
		m_BG.gameObject.transform.localScale = Vector3.forward;
		iTween.ScaleTo(m_BG.gameObject, iTween.Hash("x", 1, "y", 1, "islocal", true, "time", 0.25f));
	}
	
	public void Close() {
		
		// Later calls return here, so the handler and Destroy run at most once per panel.
		if ( state != STATE.MAIN ) {
			return;
		}
		state = STATE.CLOSE;
		
		// 消滅
		iTween.ScaleTo(m_BG.gameObject, iTween.Hash("x", 0, "y", 0, "islocal", true, "time", 0.25f, "oncompletetarget", gameObject, "oncomplete", (Action)(() => {
			
			if (m_OnCloseCompleteHandle != null) {
				m_OnCloseCompleteHandle();
				m_OnCloseCompleteHandle = null;
			}
			
			Destroy (gameObject);
			
		})));
	}
	
	
	//ボタン押下時..
	private void OnPressedClose(EX2D_Button button) {
		Close();
	}
	
	
	private string GetAppDownUrl() {
		// The link is the fixed prefix followed by the integer Runtime.GetInt returns for
		// "Payment".
		return APP_DOWNLOAD_URL + Runtime.GetInt("Payment", 22);
	}
	
	
	private void OnPressedMail(EX2D_Button button) {
		
		// 送信文
		string	text = string.Format( GameString.GetString("FRIEND_INVITE_SMS"), EL_Singleton<PlayersStatus>.GetInstance().InviteCode, GetAppDownUrl() );
		
		// デバッグログ
		Debug.Log( text );
		
		// 送信
		Singleton<Platform>.Instance.sendToSMS( text );
	}
	
	
	private void OnPressedLine(EX2D_Button button) {
		
		// 招待コード
		String invite_code = EL_Singleton<PlayersStatus>.GetInstance().InviteCode;
		
		string snsMessage = GameString.GetString( "SNS_MESSAGE" );
		
		// The third format argument is empty, so any third placeholder in SNS_MESSAGE stays blank.
		string message = string.Format( snsMessage, invite_code, GetAppDownUrl(), String.Empty );
		
		SNS.Line.PostMessage( message);
	}
	
	/// <summary>
	/// Raises the pressed twitter event.
	/// </summary>
	private void OnPressedTwitter(EX2D_Button button) {
		
		// 送信文
		string text = string.Format( GameString.GetString( "FRIEND_INVITE" ), EL_Singleton<PlayersStatus>.GetInstance().InviteCode, GetAppDownUrl() );
		
		// デバッグログ
		Debug.Log( text );
		
		// This button's message goes out through sendToWX.
		Singleton<Platform>.Instance.sendToWX( text );
	}
}
