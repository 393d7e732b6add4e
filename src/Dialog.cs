/*
 * Drives one modal dialog. Awake parents it under the GUI root and registers it with
 * DialogManager, Open picks the header or headerless widgets and a button set by type, and Close
 * shrinks it before reporting a result. A state value gates input: buttons are enabled only once
 * the open tween ends, and handlers act only in the wait or initial state. When the close
 * finishes, the object is destroyed, the stored callback receives the result, swiping is
 * re-enabled and the manager is told.
 */
using UnityEngine;
using System;

public class Dialog : MonoBehaviour
{
	/// <summary>
	/// States: INIT until Open, OPEN while the window grows, WAIT while it accepts input, CLOSE
	/// while it shrinks.
	/// </summary>
	public const int STATE_INIT = 0;
	public const int STATE_OPEN = 1;
	public const int STATE_CLOSE = 2;
	public const int STATE_WAIT = 3;

	//----
	[SerializeField]
	private GameObject window;
	[SerializeField]
	private GameObject buttonYes;
	[SerializeField]
	private GameObject buttonNo;
	[SerializeField]
	private GameObject buttonOK;
	[SerializeField]
	private GameObject Header_BG;
	[SerializeField]
	private SysFontText Header;
	[SerializeField]
	private SysFontText Text;
	[SerializeField]
	private GameObject buttonOpenNext;
	[SerializeField]
	private GameObject buttonOpenNext_Disable;
	[SerializeField]
	private GameObject buttonBack;
	[SerializeField]
	private GameObject presentIcon;

	// ヘッダー無しのダイアログ.
	[SerializeField]
	private GameObject window_no_header;
	[SerializeField]
	private GameObject buttonYes_no_header;
	[SerializeField]
	private GameObject buttonNo_no_header;
	[SerializeField]
	private GameObject buttonOK_no_header;
	[SerializeField]
	private SysFontText Text_no_header;
	[SerializeField]
	private GameObject buttonOpenNext_no_header;
	[SerializeField]
	private GameObject buttonOpenNext_Disable_noheader;
	[SerializeField]
	private GameObject buttonBack_no_header;
	[SerializeField]
	private GameObject presentIcon_no_header;

	//------------
	private Action<int> m_OnCloseCompleteHandle;
	private int state= STATE_INIT;

	/// <summary>
	/// True when Open received a non-empty header. It chooses between the header and headerless
	/// version of every paired widget, window and text.
	/// </summary>
	private	bool	isHeaderEnable;

	/// <summary>
	/// Close stores this result, and the callback receives it after the shrink tween.
	/// </summary>
	private int result;

	void Awake()
	{
		// ページ共通
		gameObject.transform.parent= EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
		// Every instance sits at the GUI root's origin at local z -570.
		gameObject.transform.localPosition= new Vector3(0.0f, 0.0f, -570.0f);
		
		// Attaching replaces any dialog the manager already holds and closes that one with
		// RESULT_NO.
		EL_Singleton<DialogManager>.GetInstance().Attach(this);
	}
	
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	
	
	//########################################################
	public void Open(int _type, string _header, string _text)
	{
		// Entering OPEN disables all buttons until OnOpenComplete switches to WAIT.
		ChangeState(STATE_OPEN);
		// Example: a null or empty header selects window_no_header, Text_no_header and the
		// _no_header buttons.
		isHeaderEnable = (_header == null || _header.Length == 0) ? false : true;

		// 一旦全部OFF(種類変更可能にするため)
		buttonOK.SetActive(false);
		buttonOK_no_header.SetActive(false);
		buttonYes.SetActive(false);
		buttonYes_no_header.SetActive(false);
		buttonNo.SetActive(false);
		buttonNo_no_header.SetActive(false);
		buttonOpenNext.SetActive(false);
		buttonOpenNext_Disable.SetActive(false);
		buttonBack.SetActive(false);
		buttonBack_no_header.SetActive(false);
		buttonOpenNext_Disable.SetActive(false);
		buttonOpenNext_Disable_noheader.SetActive(false);
		presentIcon.SetActive(false);
		presentIcon_no_header.SetActive(false);

		// Every button is scaled to zero first, and the switch scales only the chosen ones back to
		// 1 with zero-duration tweens.
		HideAll();
		switch(_type)
		{
		// TYPE_OK shows one OK button in the active variant.
		case DialogManager.TYPE_OK:
			// Header 有り.
			buttonOK.SetActive(isHeaderEnable);
			// Header 無し
			buttonOK_no_header.SetActive(!isHeaderEnable);
			iTween.ScaleTo(buttonOK,			iTween.Hash("x",1.0f, "y",1.0f, "islocal",true, "time",0.0f, "easetype",iTween.EaseType.linear));
			iTween.ScaleTo(buttonOK_no_header,			iTween.Hash("x",1.0f, "y",1.0f, "islocal",true, "time",0.0f, "easetype",iTween.EaseType.linear));
			break;
		// TYPE_YESNO shows Yes and No, and their presses close with RESULT_YES and RESULT_NO.
		case DialogManager.TYPE_YESNO:
			// Header 有り.
			buttonYes.SetActive(isHeaderEnable);
			buttonYes_no_header.SetActive(!isHeaderEnable);
			buttonNo.SetActive(isHeaderEnable);
			buttonNo_no_header.SetActive(!isHeaderEnable);
			iTween.ScaleTo(buttonYes,			iTween.Hash("x",1.0f, "y",1.0f, "islocal",true, "time",0.0f, "easetype",iTween.EaseType.linear));
			iTween.ScaleTo(buttonYes_no_header,			iTween.Hash("x",1.0f, "y",1.0f, "islocal",true, "time",0.0f, "easetype",iTween.EaseType.linear));
			iTween.ScaleTo(buttonNo,	iTween.Hash("x",1.0f, "y",1.0f, "islocal",true, "time",0.0f, "easetype",iTween.EaseType.linear));
			iTween.ScaleTo(buttonNo_no_header,	iTween.Hash("x",1.0f, "y",1.0f, "islocal",true, "time",0.0f, "easetype",iTween.EaseType.linear));
			break;
		// The random present type shows the open-next button only when the present list holds a
		// random present entry, and otherwise its disabled twin. A back button and the present
		// icon are always added.
		case DialogManager.TYPE_RANDOM_PRESENT:
			if ( GetNextRandomPresentData() == null ){
				// 見るものがないときは無効ボタン
				buttonOpenNext_Disable.SetActive(isHeaderEnable);
				buttonOpenNext_Disable_noheader.SetActive(!isHeaderEnable);

				iTween.ScaleTo(buttonOpenNext_Disable,		iTween.Hash("x",1.0f, "y",1.0f, "islocal",true, "time",0.0f, "easetype",iTween.EaseType.linear));
				iTween.ScaleTo(buttonOpenNext_Disable_noheader,		iTween.Hash("x",1.0f, "y",1.0f, "islocal",true, "time",0.0f, "easetype",iTween.EaseType.linear));
			}
			else
			{
				buttonOpenNext.SetActive(isHeaderEnable);
				buttonOpenNext_no_header.SetActive(!isHeaderEnable);

				iTween.ScaleTo(buttonOpenNext,		iTween.Hash("x",1.0f, "y",1.0f, "islocal",true, "time",0.0f, "easetype",iTween.EaseType.linear));
				iTween.ScaleTo(buttonOpenNext_no_header,		iTween.Hash("x",1.0f, "y",1.0f, "islocal",true, "time",0.0f, "easetype",iTween.EaseType.linear));
			}
			buttonBack.SetActive(isHeaderEnable);
			buttonBack_no_header.SetActive(!isHeaderEnable);
			presentIcon.SetActive(isHeaderEnable);
			presentIcon_no_header.SetActive(!isHeaderEnable);

			iTween.ScaleTo(buttonBack,			iTween.Hash("x",1.0f, "y",1.0f, "islocal",true, "time",0.0f, "easetype",iTween.EaseType.linear));
			iTween.ScaleTo(buttonBack_no_header,			iTween.Hash("x",1.0f, "y",1.0f, "islocal",true, "time",0.0f, "easetype",iTween.EaseType.linear));

			// The icon keeps its existing texture when GameManager returns no random present
			// texture.
			Texture2D bg = EL_Singleton<GameManager>.GetInstance().GetRandomPresentTexture();
			if (bg != null)
			{
				presentIcon.renderer.material.mainTexture = bg;
				presentIcon_no_header.renderer.material.mainTexture = bg;
			}
			break;
			
		// A network type destroys the dialog at once and returns before any window, text or swipe
		// setup, leaving the state at OPEN.
		case DialogManager.TYPE_NETWORK:
			Destroy(gameObject);
			return;
		}

		// Header
		Header_BG.gameObject.SetActive(isHeaderEnable);
		Header.gameObject.SetActive(isHeaderEnable);

		// Text
		Text.gameObject.SetActive(isHeaderEnable);
		Text_no_header.gameObject.SetActive(!isHeaderEnable);
		
		if (isHeaderEnable)
		{
			Header.Text	= _header;
		}
		var textObj = isHeaderEnable ? Text : Text_no_header;
		// A null text is shown as an empty string, and the header label is written only when a
		// header exists.
		textObj.Text= (_text == null) ? string.Empty : _text;
		
		window.SetActive(isHeaderEnable);
		window_no_header.SetActive(!isHeaderEnable);

		var targetWindow = isHeaderEnable ? window : window_no_header;
		// The window starts flat (y scale 0) and grows to full height over 0.3 seconds. iTween
		// finds OnOpenComplete by name on this object.
		targetWindow.transform.localScale= new Vector3(1.0f	, 0.0f, 1.0f);
		iTween.ScaleTo(targetWindow, iTween.Hash("y", 1.0f,		"islocal",true, "easetype",iTween.EaseType.easeInOutQuad, "time",0.3f,	"oncomplete","OnOpenComplete",	"oncompletetarget",gameObject));

		// Swiping stays disabled while the dialog is up and is re-enabled only in OnCloseComplete.
		EX2D_SwipeController.SetEnable(false, gameObject);
	}

	void OnOpenComplete()
	{
		// Reaching WAIT turns on the button components, so input starts only after the grow
		// animation.
		ChangeState(STATE_WAIT);
	}

	/// <summary>
	/// The stored handler receives the result when the close tween completes and is cleared after
	/// one call.
	/// </summary>
	public void SetOnCloseCompleteDelegate(Action<int> handle)
	{
		m_OnCloseCompleteHandle = handle;
	}
	
	
	public void Close(int _result)
	{
		// CLOSE disables the buttons at once, so a second press during the 0.2 second shrink is
		// ignored.
		ChangeState(STATE_CLOSE);
		result= _result;

		var targetWindow = isHeaderEnable ? window : window_no_header;
		// Scales all axes to zero, and iTween then calls OnCloseComplete by name on this object.
		iTween.ScaleTo(targetWindow, iTween.Hash("scale",new Vector3(0.0f, 0.0f, 0.0f),	"islocal",true, "time",0.2f,	"oncomplete","OnCloseComplete",	"oncompletetarget",gameObject));
	}
	
	
	void OnCloseComplete(){
		// Destroy takes effect at the end of the frame, so the callback, the swipe reset and the
		// manager notification below still run.
		Destroy(gameObject);
		
		if (m_OnCloseCompleteHandle != null)
		{
			// The callback gets the value saved by Close, such as RESULT_YES from the OK button.
			m_OnCloseCompleteHandle(result);
			m_OnCloseCompleteHandle = null;
		}
		
		EX2D_SwipeController.SetEnable(true, gameObject);
		
		EL_Singleton<DialogManager>.GetInstance().OnDialogClosed();
	}
	
	
	public void ForceClose()
	{
		// Destroys the dialog at once without the shrink tween. The callback, the swipe re-enable
		// and the manager's close event are all skipped.
		Destroy(gameObject);
	}

	public void SetYesButtonSE(SoundManager.SE se_no)
	{
		// Only the header variant's Yes button gets the sound. The implicit Unity object checks
		// skip a missing button or a missing EX2D_Button component.
		if ( buttonYes ) {
			var button = buttonYes.GetComponent<EX2D_Button>();
			if ( button ) {
				button.ClickSoundIndex = se_no;
			}
		}
	}

	//########################################################################
	// Event
	void OnOpenNextButtonPressed(EX2D_Button button)
	{
		// Like the other handlers, this acts only in WAIT or INIT, so presses during the open or
		// close tweens do nothing.
		if(state==STATE_WAIT || state==STATE_INIT){
			// The first random present in the list is picked and, once the close has started,
			// handed to the current present menu. Nothing is handed on when no present menu
			// exists.
			var presentData = GetNextRandomPresentData();
			Close(DialogManager.RESULT_YES);

			var presentMenu = EL_Singleton<GameManager>.GetInstance().GetNowPresentMenu();
			if (presentMenu == null)
			{
				return;
			}
			presentMenu.OnPressedRandomPresentFromDialog(presentData);
		}
	}

	void OnOKButtonPressed(EX2D_Button button)
	{
		if(state==STATE_WAIT || state==STATE_INIT){
			Close(DialogManager.RESULT_YES);
		}
	}

	void OnYesButtonPressed(EX2D_Button button)
	{
		if(state==STATE_WAIT || state==STATE_INIT){
			// Only the Yes path resets GameManager's attmode to 0 before closing.
			EL_Singleton<GameManager>.GetInstance().attmode = 0;
			Close(DialogManager.RESULT_YES);
		}
	}
	
	void OnNoButtonPressed(EX2D_Button button){
		if(state==STATE_WAIT || state==STATE_INIT){
			Close(DialogManager.RESULT_NO);
		}
	}
	
	/// <summary>
	///	状態変更
	/// </summary>
	void ChangeState(int _state)
	{
		// WAIT enables the ten Yes, No, OK, open-next and back buttons in both variants, and every
		// other state disables them. The disabled open-next twins are not touched.
		state= _state;
		switch(state){
		case STATE_WAIT:
			buttonYes.GetComponent<EX2D_Button>().ButtonEnable = true;
			buttonNo.GetComponent<EX2D_Button>().ButtonEnable = true;
			buttonOK.GetComponent<EX2D_Button>().ButtonEnable = true;
			buttonYes_no_header.GetComponent<EX2D_Button>().ButtonEnable = true;
			buttonNo_no_header.GetComponent<EX2D_Button>().ButtonEnable = true;
			buttonOK_no_header.GetComponent<EX2D_Button>().ButtonEnable = true;
			buttonOpenNext.GetComponent<EX2D_Button>().ButtonEnable = true;
			buttonBack.GetComponent<EX2D_Button>().ButtonEnable = true;
			buttonOpenNext_no_header.GetComponent<EX2D_Button>().ButtonEnable = true;
			buttonBack_no_header.GetComponent<EX2D_Button>().ButtonEnable = true;
			break;
			
		default:
			buttonYes.GetComponent<EX2D_Button>().ButtonEnable = false;
			buttonNo.GetComponent<EX2D_Button>().ButtonEnable = false;
			buttonOK.GetComponent<EX2D_Button>().ButtonEnable = false;
			buttonYes_no_header.GetComponent<EX2D_Button>().ButtonEnable = false;
			buttonNo_no_header.GetComponent<EX2D_Button>().ButtonEnable = false;
			buttonOK_no_header.GetComponent<EX2D_Button>().ButtonEnable = false;
			buttonOpenNext.GetComponent<EX2D_Button>().ButtonEnable = false;
			buttonBack.GetComponent<EX2D_Button>().ButtonEnable = false;
			buttonOpenNext_no_header.GetComponent<EX2D_Button>().ButtonEnable = false;
			buttonBack_no_header.GetComponent<EX2D_Button>().ButtonEnable = false;
			break;
		}
	}

	//########################################################################
	void HideAll()
	{
		// Zero-duration tweens collapse the buttons to scale 0, so they stay invisible until Open
		// scales the chosen ones back to 1.
		iTween.ScaleTo(buttonYes,	iTween.Hash("x",0.0f, "y",0.0f, "islocal",true, "time",0.0f, "easetype",iTween.EaseType.linear));
		iTween.ScaleTo(buttonYes_no_header,	iTween.Hash("x",0.0f, "y",0.0f, "islocal",true, "time",0.0f, "easetype",iTween.EaseType.linear));
		iTween.ScaleTo(buttonNo,	iTween.Hash("x",0.0f, "y",0.0f, "islocal",true, "time",0.0f, "easetype",iTween.EaseType.linear));
		iTween.ScaleTo(buttonNo_no_header,	iTween.Hash("x",0.0f, "y",0.0f, "islocal",true, "time",0.0f, "easetype",iTween.EaseType.linear));
		iTween.ScaleTo(buttonOK,	iTween.Hash("x",0.0f, "y",0.0f, "islocal",true, "time",0.0f, "easetype",iTween.EaseType.linear));
		iTween.ScaleTo(buttonOK_no_header,	iTween.Hash("x",0.0f, "y",0.0f, "islocal",true, "time",0.0f, "easetype",iTween.EaseType.linear));
		iTween.ScaleTo(buttonOpenNext,	iTween.Hash("x",0.0f, "y",0.0f, "islocal",true, "time",0.0f, "easetype",iTween.EaseType.linear));
		iTween.ScaleTo(buttonOpenNext_no_header,	iTween.Hash("x",0.0f, "y",0.0f, "islocal",true, "time",0.0f, "easetype",iTween.EaseType.linear));
		iTween.ScaleTo(buttonOpenNext_Disable,	iTween.Hash("x",0.0f, "y",0.0f, "islocal",true, "time",0.0f, "easetype",iTween.EaseType.linear));
		iTween.ScaleTo(buttonOpenNext_no_header,	iTween.Hash("x",0.0f, "y",0.0f, "islocal",true, "time",0.0f, "easetype",iTween.EaseType.linear));
		iTween.ScaleTo(buttonBack,	iTween.Hash("x",0.0f, "y",0.0f, "islocal",true, "time",0.0f, "easetype",iTween.EaseType.linear));
		iTween.ScaleTo(buttonBack_no_header,	iTween.Hash("x",0.0f, "y",0.0f, "islocal",true, "time",0.0f, "easetype",iTween.EaseType.linear));

		iTween.ScaleTo(buttonOpenNext_Disable,		iTween.Hash("x",0.0f, "y",0.0f, "islocal",true, "time",0.0f, "easetype",iTween.EaseType.linear));
		iTween.ScaleTo(buttonOpenNext_Disable_noheader,		iTween.Hash("x",0.0f, "y",0.0f, "islocal",true, "time",0.0f, "easetype",iTween.EaseType.linear));
	}


	PresentData GetNextRandomPresentData()
	{
		// Returns the first entry whose type is RANDOM_PRESENT, or null when the list is null or
		// has none. Entries are cast to PresentData.
		var pl = EL_Singleton<GameManager>.GetInstance().GetPresentList();
		if (pl == null)
		{
			return null;
		}
		
		for (int i = 0; i < pl.Count; i++)
		{
			var pd = (PresentData)pl[i];
			if (pd.type == (int)Consts.PRESENT_TYPE.RANDOM_PRESENT)
			{
				return pd;
			}
		}
		return null;
	}
}
