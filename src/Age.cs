/*
 * Collects a birth year and month through on-screen number-pad keyboards and checks them when OK
 * is pressed. The result goes to the delegate passed to Open. The year and month buttons each
 * spawn a Keyboard child and switch to INPUT, which locks every button. The keyboard callback
 * stores the typed text and returns to MAIN. OnPressedOK parses both strings and rejects text that
 * does not parse or a date later than the current month. A valid entry closes with 1 and Back
 * closes with -1. An invalid entry shows an error dialog in DIALOG state until the dialog is
 * dismissed. Without an earlier Open call, Close destroys the object and reports nothing.
 */
using UnityEngine;

/// <summary>
/// TopMenu アカウント登録クラス
/// </summary>
public class Age : MonoBehaviour {

	/// <summary>
	/// 閉じるとき用の、delegateメソッドの型
	/// </summary>
	public delegate void OnCloseCompleteDelegate(int result, int _year, int _month);
	/// <summary>
	/// Set by Open and invoked from Close with the result code and the current year and month
	/// fields.
	/// </summary>
	OnCloseCompleteDelegate onCloseCompleteDelegate;
	
	/// <summary>
	/// ステート管理用enum
	/// 無効状態：0 テキストフィールド入力中：1 「OK」ボタンが押された結果ダイアログを受け待ち中：2
	/// </summary>
	public enum STATE{
		/// <summary>
		/// Only MAIN re-enables the buttons in ChangeState. INPUT and DIALOG are handled alike and
		/// disable all four buttons.
		/// </summary>
		MAIN = 0,
		INPUT,
		DIALOG,
	}
	
	//-- ---------------------------------- --
	//外から変更可能なObject
	//-- ---------------------------------- --
	[SerializeField] private SysFontText		text_year;		//「年代表示」テキスト
	[SerializeField] private SysFontText		text_month;		//「月表示」テキスト
	[SerializeField] private EX2D_Button		button_back;	//「もどる」ボタン
	[SerializeField] private EX2D_Button		button_year;	//「年選択」ボタン
	[SerializeField] private EX2D_Button		button_month;	//「月選択」ボタン
	[SerializeField] private EX2D_Button		button_ok;		//「同意する」ボタン
	
	//-- ---------------------------------- --
	//プライベート変数群
	//-- ---------------------------------- --
	private string text_field_year = string.Empty;	//年時テキストフィールド文字列保存用
	/// <summary>
	/// Holds the raw keyboard text. While it is empty, int.TryParse fails in OnPressedOK, so a
	/// field the user never filled is rejected.
	/// </summary>
	private string text_field_month = string.Empty;	//月時テキストフィールド文字列保存用
	
	/// <summary>
	/// Written by int.TryParse in OnPressedOK, which stores 0 on failure. A Back press before any
	/// OK press therefore reports year 0 and month 1.
	/// </summary>
	private int year;
	private int month = 1;
	/// <summary>
	/// Tracks only the keyboard that is currently open. The buttons stay disabled while it exists,
	/// and the keyboard callback destroys it and clears this reference.
	/// </summary>
	private GameObject obj_keyboard;				//テキストフィールド格納用オブジェクト
	
	private STATE state;							//状態管理用変数
	
	//-- ---------------------------------- --
	//起動時処理
	//-- ---------------------------------- --
	void Start(){
	}
	
	//-- ---------------------------------- --
	//更新処理
	//-- ---------------------------------- --
	void Update(){
	}
	
	/*-- ---------------------------------- --
	****************************************
	初期化関数
	****************************************
	-- ---------------------------------- --*/
	/// <summary>
	/// 初期化用メソッド
	/// </summary>
	public void Open( OnCloseCompleteDelegate handle = null ){
	
		// Replaces any earlier handler. Passing null means Close reports nothing.
		onCloseCompleteDelegate = handle;
	}
	
	/*-- ---------------------------------- --
	****************************************
	後処理関数
	****************************************
	-- ---------------------------------- --*/
	/// <summary>
	/// TopMenuを閉じる時用のメソッド
	/// </summary>
	/// <param name="result">結果</param>
	public void Close( int result ){
		
		//オブジェクト削除
		Destroy( gameObject );
		
		//リザルトコードをdelegateで実行
		if( onCloseCompleteDelegate != null ){
			// Destroy only marks the object for removal after the current frame, so this callback
			// still runs with year and month intact.
			onCloseCompleteDelegate(result, year, month);
		}
	}
	
	//-- ---------------------------------- --
	//CALLBACK : Pressed mothod OK button.
	//-- ---------------------------------- --
	private void OnPressedOK(EX2D_Button button){
		
		// Cleared by any failed check. Both try blocks always run, and each logs its own
		// exception.
		bool isCorrect=true;
		try {
			// A failed parse writes 0 into year. For example, "19a" leaves year at 0, which the
			// DateTime constructor below also rejects.
			if (!int.TryParse(text_field_year, out year)) {
				isCorrect = false;
			}
			if (!int.TryParse(text_field_month, out month)) {
				isCorrect = false;
			}
		} catch (System.Exception e) {
			Debug.Log (e);
			isCorrect = false;
		}
		try {
			// The constructor throws for a year outside 1–9999 or a month outside 1–12, and the
			// catch turns that into a rejection. For example, month "13" parses but fails here.
			System.DateTime input = new System.DateTime(year, month, 1);	//日は比較に使わないので、無条件に1日とする
			System.DateTime now = System.DateTime.Now;
			// Using day 1 lets the current month pass, because its first day is never later than
			// now. Any later month is rejected.
			if (input > now) {
				isCorrect = false;
			}
		} catch (System.Exception e) {
			Debug.Log (e);
			isCorrect = false;
		}
		
		//正しい入力であることが確認出来たら、シーンを閉じる
		//入力に不正があったら、エラー表示を出す
		if( isCorrect ) {
			Close( 1 );
		}else{
			// Locks the buttons before the dialog opens, so no other press can run while it is
			// shown.
			ChangeState( STATE.DIALOG );
			
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( 1,
				null,
				GameString.GetString("TUTORIAL_AGE_ERROR") );
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			// Closing the dialog is the only way from DIALOG back to MAIN, which re-enables the
			// buttons for another try.
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((result) => {
				ChangeState( STATE.MAIN );
			});
		}
	}
	
	//-- ---------------------------------- --
	//CALLBACK : Pressed body of "Back"
	//-- ---------------------------------- --
	void OnBackButton(EX2D_Button button) {
		Close( -1 );
	}
	
	//-- ---------------------------------- --
	//CALLBACK : Pressed body of "Year"
	//-- ---------------------------------- --
	void OnPressedYear(EX2D_Button button) {
		ChangeState( STATE.INPUT );
		obj_keyboard = (GameObject)Instantiate(Resources.Load ("Prefabs/System/Keyboard"));
		obj_keyboard.transform.parent = transform;
		obj_keyboard.transform.localPosition = Vector3.zero;
		Keyboard.OpenInfo info = new Keyboard.OpenInfo();
		info.default_text	= text_field_year;
		info.text_length_max	= 4;
		info.type = TouchScreenKeyboardType.NumberPad;
		// The callback ignores result and always takes the text, so an empty entry replaces the
		// stored year until the next OK check.
		obj_keyboard.GetComponent<Keyboard>().Open(info, (result, _text) => {
			ChangeState( STATE.MAIN );
			text_field_year = _text;
			text_year.Text = _text;
			Destroy(obj_keyboard);
			obj_keyboard = null;
		} );
	}
	
	//-- ---------------------------------- --
	//CALLBACK : Pressed body of "Month"
	//-- ---------------------------------- --
	void OnPressedMonth(EX2D_Button button) {
		ChangeState( STATE.INPUT );
		obj_keyboard = (GameObject)Instantiate(Resources.Load ("Prefabs/System/Keyboard"));
		obj_keyboard.transform.parent = transform;
		obj_keyboard.transform.localPosition = Vector3.zero;
		Keyboard.OpenInfo info = new Keyboard.OpenInfo();
		info.default_text	= text_field_month;
		// Two digits allow 0–99. Values outside 1–12 are rejected later by the DateTime check.
		info.text_length_max	= 2;
		info.type = TouchScreenKeyboardType.NumberPad;
		obj_keyboard.GetComponent<Keyboard>().Open(info, (result, _text) => {
			ChangeState( STATE.MAIN );
			text_field_month = _text;
			text_month.Text = _text;
			Destroy(obj_keyboard);
			obj_keyboard = null;
		} );
	}
	
	//-- ---------------------------------- --
	// ステート変更
	//-- ---------------------------------- --
	private void ChangeState( STATE _state ){
		
		state = _state;
		
		// Every state other than MAIN falls into default, so any new enum value also locks the
		// buttons.
		switch( state ){
		case STATE.MAIN:
			button_back.ButtonEnable	= true;
			button_year.ButtonEnable	= true;
			button_month.ButtonEnable	= true;
			button_ok.ButtonEnable		= true;
			break;
		default:
			button_back.ButtonEnable	= false;
			button_year.ButtonEnable	= false;
			button_month.ButtonEnable	= false;
			button_ok.ButtonEnable		= false;
			break;
		}
		
	}
}
