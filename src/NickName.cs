/*
 * Drives the name entry panel. It loads candidate names from nick_name.txt in streaming assets,
 * fills an empty name with a random candidate, and lets the player edit the name or the invite
 * code through a keyboard prefab. Editing a field or showing an error dialog moves the panel to
 * INPUT or DIALOG, which disables every button until the keyboard or dialog callback returns it to
 * MAIN. OK with a non-empty name runs Close, which destroys the panel and hands the name and
 * invite text to the delegate given to Open.
 */
using UnityEngine;
using System.Collections;
using System.IO;

using System.Collections.Generic;
/**
 * プロローグの名前入力UIを制御する
 * */
public class NickName : MonoBehaviour {
	public delegate void OnCloseCompleteDelegate(string name, string invite);
	
	private OnCloseCompleteDelegate onCloseCompleteDelegate = null;
	public enum STATE{
		MAIN,
		INPUT,
		DIALOG,
	}
	
	[SerializeField]
	private GameObject obj_banner_enable;
	
	[SerializeField]
	private GameObject obj_banner_disable;
	[SerializeField]
	private GameObject obj_banner_ios;
	/// <summary>
	/// Keyboard currently open for either field; the keyboard callback destroys it and clears this
	/// reference.
	/// </summary>
	GameObject obj_keyboard;
	
	[SerializeField]
	private SysFontText text_name;
	[SerializeField]
	private SysFontText text_invite;
	[SerializeField]
	private EX2D_Button button_name;
	[SerializeField]
	private EX2D_Button button_invite;
	[SerializeField]
	private EX2D_Button button_banner;
	[SerializeField]
	private EX2D_Button button_ok;
	
	private string text_field_name = string.Empty;
	private string text_field_invite = string.Empty;
	
	private STATE state;
	/// <summary>
	/// Candidate names. If the file has to be fetched through WWW, this list can still be empty
	/// when Start first picks a name; Update then keeps retrying.
	/// </summary>
	public List<string> names;
	void Awake (){
		StartCoroutine(LoadNames_Android());
	}
	public void LoadNames(){
		// Each line loses its first character and the remainder is split on '|', so a line "#a|b"
		// adds "a" and "b".
		string sPath = Application.streamingAssetsPath+"//nick_name.txt";
		FileInfo fileInfo = new FileInfo(sPath);
		// A missing file leaves the names list unchanged.
		if(!fileInfo.Exists)
			return;
		
		StreamReader  sr  = null;
		sr  = File.OpenText(sPath);
		string line;
		while ((line = sr.ReadLine()) != null) {
			string resultString = line.Remove(0,1);
			string[] result = resultString.Split('|');
			for(int i = 0; i < result.Length;i ++){
				names.Add(result[i]);
			}
		}
		sr.Close();
		sr.Dispose();
	}
	
	public IEnumerator LoadNames_Android(){
		
			string path = Path.Combine( Application.streamingAssetsPath  , "nick_name.txt" );
			string result;
			// URL-style paths are fetched through WWW, with the coroutine waiting for the
			// download; plain paths are read directly from disk in the same frame.
			if (path.Contains("://")){
				WWW www = new WWW(path);
				yield return www;
				result = www.text;
			}else{
				result = File.ReadAllText(path);
			}
			
			// Text before the first '&' is skipped and every later segment is split on '|'; for
			// example, "x&a|b&c" adds a, b and c.
			var results = result.Split('&');
			for(int i = 1; i < results.Length; i ++) {
				var _results = results[i].Split('|');
				for(int j = 0; j < _results.Length;j ++){
					names.Add(_results[j]);
				}
			}
		
	}
	/// <summary>
	/// OnRandomName
	/// </summary>
	/// <param name="button">ボタンアタッチ用</param>
	private void OnRandomName(EX2D_Button button){
		// The integer Random.Range excludes its upper bound, so any index from 0 to Count-1 can be
		// chosen.
		if(names.Count > 0){
			int random = Random.Range(0,names.Count);
			
			string _name = names[random];
			
			text_name.Text = _name;
			text_field_name = _name;
		}
	}
	// Use this for initialization
	void Start () {
		
		// Shows exactly one of the two banners depending on Native.hasKtBHome; the iOS banner is
		// hidden here.
		bool atMarket = Native.hasKtBHome();
		obj_banner_enable.SetActive(atMarket);
		obj_banner_disable.SetActive(!atMarket);
		obj_banner_ios.SetActive(false);
		// 招待用IDが必要か否か
		text_invite.gameObject.transform.parent.gameObject.SetActive(CheckRegisterAction.IsEnableInvite());
		OnRandomName(null);
	}
	
	/// <summary>
	/// Each press toggles the visibility of the invite button.
	/// </summary>
	private void OnShowInvite(EX2D_Button button){
		if (button_invite.gameObject.activeSelf){
			button_invite.gameObject.SetActive(false);
		}else{
			button_invite.gameObject.SetActive(true);
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Whenever the name becomes empty and candidates exist, a random candidate replaces it, so
		// an empty name lasts only until the next frame.
		if(text_field_name == null || text_field_name == string.Empty){
			OnRandomName(null);
		}
	}
	
	/// <summary>
	/// Seeds both fields and stores the close handler. Start runs after this, before the first
	/// Update, and its OnRandomName call replaces the name whenever candidates are already loaded.
	/// </summary>
	public void Open(string name,string invite, OnCloseCompleteDelegate handle = null){
		text_name.Text = name;
		text_field_name = name;
		text_invite.Text = invite;
		text_field_invite = invite;
		
		onCloseCompleteDelegate = handle;
	}
	public void Close(){
		// Unity destroys the object at the end of the frame, so the fields are still readable when
		// the handler runs just after.
		Destroy(gameObject);
		if (onCloseCompleteDelegate != null){
			onCloseCompleteDelegate(text_field_name, text_field_invite);
		}
	}
	
	private void OnPressedOK(EX2D_Button button){
		// An empty name opens an OK dialog in DIALOG state; closing it returns the panel to MAIN
		// and leaves the panel open.
		if (text_field_name.Length <= 0){
			ChangeState(STATE.DIALOG);
			
			Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			DialogManager.GetInstance().SetDialogInfo(DialogManager.TYPE.OK, null, GameString.GetString("TUTORIAL_NAME_ERROR"));
			DialogManager.GetInstance().SetAutoDestroy(true);
			DialogManager.GetInstance().SetOnCloseCompleteDelegate((int result)=>{
				// 再度、このダイアログに戻ってくる
				ChangeState(STATE.MAIN);
			});
			
		}else{
			Close();
		}
	}
	private void OnPressedName(EX2D_Button button){
		// 入力欄へ遷移
		ChangeState(STATE.INPUT);
		
		// The keyboard is parented under this panel, so destroying the panel also removes a
		// keyboard that is still open.
		obj_keyboard = (GameObject)(Instantiate(Resources.Load("Prefabs/System/Keyboard")));
		obj_keyboard.transform.parent = transform;
		obj_keyboard.transform.localPosition = Vector3.zero;
		Keyboard.OpenInfo info = new Keyboard.OpenInfo();
		info.default_text = text_field_name;
		info.text_length_max = Consts.USER_NAME_LENGTH_MAX;
		// The returned text becomes the name whatever the result value is, because the callback
		// does not read result.
		obj_keyboard.GetComponent<Keyboard>().Open(info, (Keyboard.RESULT result, string _text)=>{
			text_field_name = _text;
			text_name.Text = _text;
			Object.Destroy(obj_keyboard);
			obj_keyboard = null;
			// 他の入力欄へ戻す
			ChangeState(STATE.MAIN);
		});
	}
	
	private void OnPressedInvite(EX2D_Button button){
		// 入力欄へ遷移
		ChangeState(STATE.INPUT);
		
		obj_keyboard = (GameObject)(Instantiate(Resources.Load("Prefabs/System/Keyboard")));
		obj_keyboard.transform.parent = transform;
		obj_keyboard.transform.localPosition = Vector3.zero;
		Keyboard.OpenInfo info = new Keyboard.OpenInfo();
		info.default_text = text_field_invite;
		// Invite codes use their own length limit and an ASCII-capable keyboard.
		info.text_length_max = Consts.INVITE_COSE_LENGTH_MAX;
		info.type = TouchScreenKeyboardType.ASCIICapable;
		obj_keyboard.GetComponent<Keyboard>().Open(info, (Keyboard.RESULT result, string _text)=>{
			text_field_invite = _text;
			text_invite.Text = _text;
			Object.Destroy(obj_keyboard);
			obj_keyboard = null;
			// 他の入力欄へ戻す
			ChangeState(STATE.MAIN);
		});
	}

    private void OnPressedBanner(EX2D_Button button)
    {
        Native.launchKumaHomeMarket();
    }
	
	/// <summary>
	/// INPUT and DIALOG share one branch that disables all four buttons, and MAIN enables them
	/// again.
	/// </summary>
	private void ChangeState(STATE _state){
		state = _state;
		switch(state){
		case STATE.MAIN:
			button_name.ButtonEnable = true;
			button_invite.ButtonEnable = true;
			button_banner.ButtonEnable = true;
			button_ok.ButtonEnable = true;
			break;
		case STATE.INPUT:// 全てのボタンが押せなくなる
		case STATE.DIALOG://
			button_name.ButtonEnable = false;
			button_invite.ButtonEnable = false;
			button_banner.ButtonEnable = false;
			button_ok.ButtonEnable = false;
			break;
		}
	}
}
