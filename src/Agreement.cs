/*
 * Shows a terms-of-use checkbox, lets the user toggle it or open the terms page, and reports the
 * outcome through the callback given to Open. OK closes with 1 only while the box is checked;
 * otherwise an error dialog appears and the window stays open. Back closes with -1. The callback
 * receives the result code together with the current checkbox state.
 */
using UnityEngine;

/// <summary>
/// TopMenu アカウント登録クラス
/// </summary>
public class Agreement : MonoBehaviour {

	/// <summary>
	/// Cleared after its first call in Close, so a repeated Close reports nothing more.
	/// </summary>
	private System.Action<int, bool> m_OnComplete;
	
	[SerializeField] private GameObject obj_ageement_check;	//利用規約の同意チェック
	/// <summary>
	/// Initial checkbox state from the inspector. Start makes the check mark match it.
	/// </summary>
	[SerializeField] private bool isAgreement = true;
	
	//-- ---------------------------------- --
	//起動時処理
	//-- ---------------------------------- --
	void Start(){
		obj_ageement_check.SetActive(isAgreement);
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
	public void Open( System.Action<int, bool> onComplete = null ){
	
		m_OnComplete = onComplete;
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
		
		if( m_OnComplete != null ){
			m_OnComplete( result, isAgreement );
			m_OnComplete = null;
		}
	}
	
	//-- ---------------------------------- --
	//CALLBACK : Pressed mothod OK button.
	//-- ---------------------------------- --
	private void OnPressedOK(EX2D_Button button){
		
		//利用規約の同意チェックがされていなかったら、エラー表示
		if(!isAgreement){
			// The buttons are not disabled and the dialog gets no close callback, so this window
			// stays usable behind the dialog.
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( 1,
				null,
				GameString.GetString("TUTORIAL_AGREEMENT_ERROR") );
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		}else{
			//シーンを閉じる
			Close( 1 );
		}
	}
	
	//-- ---------------------------------- --
	//CALLBACK : Pressed body of "AGREEMENT CHECK BOX"
	//-- ---------------------------------- --
	void OnPressedAgreement(EX2D_Button button) {
		
		// Each press flips the flag and the visible check mark together, and plays a different
		// sound for checked and for unchecked.
		isAgreement = !isAgreement;
		obj_ageement_check.SetActive(isAgreement);
		EL_Singleton<SoundManager>.GetInstance().Play(isAgreement?SoundManager.SE.Recovery:SoundManager.SE.Shield);
	}

	//-- ---------------------------------- --
	//CALLBACK : Pressed body of "AGREEMENT TEXT"
	//-- ---------------------------------- --
	void OnPressedAgreementText(EX2D_Button button) {
		Instantiate(Resources.Load("Prefabs/System/Notification"));
		// The terms page address is the shared network host plus a fixed path.
		EL_Singleton<NotificationManager>.GetInstance().Open( AbstractNetworkAction.HOST + "/help/termsnew", GameString.GetString("SYS_TERM_USE") );
	}

	//-- ---------------------------------- --
	//CALLBACK : Pressed body of "Back"
	//-- ---------------------------------- --
	void OnBackButton(EX2D_Button button) {
		// Reports a cancel together with whatever the checkbox currently shows.
		Close( -1 );
	}
}
