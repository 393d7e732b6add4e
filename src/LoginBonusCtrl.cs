/*
 * Runs the login bonus flow from the server request to teardown. `initialize` stores the exit
 * callback, disables the screen button and requests stamp data. The result either shows a retry
 * dialog, closes at once, or saves the data and builds the scene. The board prefab slides into
 * place and its tween completion spawns a `LoginBonusManager`. When the manager reports
 * completion, the screen button is enabled. Pressing it opens a dialog whose close handler
 * destroys every spawned object and calls `close`, which reports `m_isItemPresent` to the caller.
 */
using UnityEngine;
using System.Collections;

public class LoginBonusCtrl : MonoBehaviour {
	[SerializeField]
	private EX2D_Button m_screenButton;

	private GameObject m_loginBonusShadow;
	private GameObject m_loginCamera;
	private GameObject m_loginBonusObj;
	private GameObject m_loginCamera2D;
	private GameObject m_loginBonusUI;
	private GameObject m_loginLightObj;
	private GameObject m_loginBonusMainObj;

	/// <summary>
	/// Server data kept from `onStampGetComplete` until `updateLoginBonus` passes it to the
	/// manager.
	/// </summary>
	private int m_stampOrder;
	private ArrayList m_stampPresentDataList;
	private ArrayList m_stampItemListDataList;

	private int m_stampGoAround;

	/// <summary>
	/// Stays false unless `onStampGetComplete` received a non-zero stamp order; it is the value
	/// sent to the exit callback.
	/// </summary>
	private bool m_isItemPresent;

	public delegate void OnLoginBonusExit(bool isBonus);
	private OnLoginBonusExit m_loginBonusExit;


	public void initialize( OnLoginBonusExit _handle ){
		// コールバック保存
		m_loginBonusExit = _handle;

		// The button stays off until `onLoginBonusCompelete` runs, so the player cannot dismiss
		// the screen before the stamp animation ends.
		m_screenButton.ButtonEnable = false;

		requestLoginStamp ();
	}

	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// The callback runs before `Destroy`, and Unity defers that destroy until the end of the
	/// frame, so the caller still gets the flag while this object exists.
	/// </summary>
	void close(){
		// コールバックが指定されていたら
		if ( m_loginBonusExit != null ){
			// 実行
			m_loginBonusExit( m_isItemPresent );
		}

		// 自身消去
		Destroy( gameObject );
	}


	private void requestLoginStamp(){
		NetworkRequestManager.GetInstance().requestStampGet(onStampGetComplete);
	}

	/// <summary>
	/// A result of -3 is not treated as an error and falls through to the `stampOrder` check. Any
	/// other negative result shows the network error dialog, and its retry calls
	/// `requestLoginStamp` again. A zero `stampOrder` closes with no bonus.
	/// </summary>
	private void onStampGetComplete(int result, int stampOrder, int stampDay, ArrayList stampPresentDataList , ArrayList stampItemListDataList, int stampGoAround){
		
		bool isError = false;
		if (result < 0) {
			if( result == -3 ){
				// スタンプ無し
			}else{
				// エラー
				isError = true;
			}
		}
		
		// エラーあり？
		if( isError ){
			// ネットワークエラー表示
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
				(int)DialogManager.SINCE.MESSAGE, result, (int _result) => {
				// リトライ
				requestLoginStamp();
			});
		}
		else 
		if( stampOrder != 0) {
			m_stampOrder = stampOrder;
			m_stampPresentDataList = stampPresentDataList;
			m_stampItemListDataList = stampItemListDataList;			
			
			m_stampGoAround = stampGoAround;
			
			m_isItemPresent = true;

			// 準備(遅延を入れるが・・・)
			StartCoroutine("bootLoginBonus");
		}
		// スタンプ対象無し
		else {
			m_isItemPresent = false;
			close();
        }
    }


	/// <summary>
	/// Every object is offset by -500 on x and y from its prefab position. The 2D camera and UI
	/// also drop a further 600 on local y; for example, a prefab local y of 0 ends at -1100. The
	/// board is placed 5 units right of its final spot and then tweened back there.
	/// </summary>
	void bootLoginBonus(){
		// 初期化
		m_loginBonusShadow = (GameObject)Instantiate(Resources.Load("Prefabs/LoginBonus/Shadow"));
		m_loginBonusShadow.transform.parent = gameObject.transform;
		m_loginBonusShadow.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, gameObject.transform.position.z-50);
		
		m_loginCamera = (GameObject)Instantiate(Resources.Load("Prefabs/LoginBonus/LoginCamera"));
		m_loginCamera.transform.parent = transform;
		m_loginCamera.transform.position = new Vector3(m_loginCamera.transform.position.x - 500,  m_loginCamera.transform.position.y - 500, m_loginCamera.transform.position.z) ;
		
		m_loginBonusObj = (GameObject)Instantiate(Resources.Load("Prefabs/LoginBonus/Ita"));
		m_loginBonusObj.transform.parent = transform;
		m_loginBonusObj.transform.position = new Vector3(m_loginBonusObj.transform.position.x + 5 - 500, m_loginBonusObj.transform.position.y - 500, m_loginBonusObj.transform.position.z) ;
		
		// The slide target is the board's current position minus the extra 5 units added above.
		float fx = m_loginBonusObj.transform.position.x - 5;
		float fy = m_loginBonusObj.transform.position.y;
		float fz = m_loginBonusObj.transform.position.z;
		
		m_loginCamera2D = (GameObject)Instantiate(Resources.Load("Prefabs/LoginBonus/LoginCamera2D"));
		m_loginCamera2D.transform.parent = transform;
		m_loginCamera2D.transform.localPosition = new Vector3(m_loginCamera2D.transform.localPosition.x - 500,  m_loginCamera2D.transform.localPosition.y - 600 - 500, m_loginCamera2D.transform.localPosition.z) ;
		
		m_loginBonusUI = (GameObject)Instantiate(Resources.Load("Prefabs/LoginBonus/LoginBonusUI"));
		m_loginBonusUI.transform.parent = transform;
		m_loginBonusUI.transform.localPosition = new Vector3(m_loginBonusUI.transform.localPosition.x - 500,  m_loginBonusUI.transform.localPosition.y - 600 - 500, m_loginBonusUI.transform.localPosition.z) ;
		
		m_loginBonusUI.GetComponent<LoginBonusUI> ().Open (m_stampGoAround);
		
		// The `oncomplete` target is this object, so `updateLoginBonus` only runs once the 0.5 s
		// slide finishes.
		iTween.MoveTo( m_loginBonusObj,iTween.Hash("position",new Vector3(fx, fy, fz),"time",0.5f,"easeType", iTween.EaseType.easeOutCirc,"oncomplete", "updateLoginBonus", "oncompletetarget", this.gameObject));
    }

	void updateLoginBonus(){
		m_loginLightObj = (GameObject)Instantiate(Resources.Load("Prefabs/LoginBonus/lightita"));
		m_loginLightObj.transform.parent = transform;
		m_loginLightObj.transform.position = new Vector3(m_loginLightObj.transform.position.x - 500,  m_loginLightObj.transform.position.y - 500, m_loginLightObj.transform.position.z) ;
		m_loginBonusMainObj = (GameObject)Instantiate(Resources.Load("Prefabs/LoginBonus/LoginManager"));
		m_loginBonusMainObj.transform.parent = transform;
		m_loginBonusMainObj.transform.position = new Vector3(m_loginBonusMainObj.transform.position.x - 500,  m_loginBonusMainObj.transform.position.y - 500, m_loginBonusMainObj.transform.position.z) ;
		m_loginBonusMainObj.GetComponent<LoginBonusManager>().Initialize(m_stampOrder, m_stampPresentDataList, m_stampItemListDataList, onLoginBonusCompelete);

		// The board is removed once the manager exists.
		Destroy(m_loginBonusObj);
    }

	private void onLoginBonusCompelete(){
		m_screenButton.ButtonEnable = true;
	}


	private void OnButtonPress(EX2D_Button button){
        // ダイアログ生成
        Instantiate(Resources.Load("Prefabs/System/Dialog"));

		// ダイアログでOKを押した時の挙動を渡して保存させておく
        EL_Singleton<DialogManager>.GetInstance().SetDialogInfo((int)DialogManager.SINCE.MESSAGE,
				 										 		 GameString.GetString("LOGINBONUS_TITLE"),
														 		 GameString.GetString("LOGINBONUS_BODY")
														 );

        EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
        // The handler destroys each spawned object before `close()` removes this object and
        // reports the result.
        EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int result) => {
			// ログインボーナス表示を消去
			Destroy( m_loginBonusShadow );
			Destroy( m_loginCamera );
			Destroy( m_loginCamera2D );
			Destroy( m_loginBonusUI );
			Destroy( m_loginLightObj );
			Destroy( m_loginBonusMainObj );

			// 自身消去
			close();            
        });
    }
}
