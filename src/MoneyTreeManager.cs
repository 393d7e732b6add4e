/*
 * Singleton for the money tree screen that declares state, scene and button enums along with
 * serialized button references. Its methods only log: Init logs once when called, and Update logs
 * on every frame while the component is enabled.
 */
using UnityEngine;

public class MoneyTreeManager : EL_Singleton<MoneyTreeManager> {
	
	// メンバ変数
	public enum STATE{		
		INIT = 0,							// 初期化
		ANIMATION,							// 判定中
	}
	
	public enum SCENE{		
		INIT = 0,
		ANIMATION,							// 判定中
	}
	
	public enum BUTTON_TYPE{															// ボタン種類
	    VIP1 = 0,														    			// VIP1
	    VIP2,                                                                           // VIP2
	    VIP3,                                                                           // VIP3
	    VIP4,                                                                           // VIP4
	};
	[SerializeField] private EX2D_Button m_MoneyTree;								        // ガチャレバー
	[SerializeField] private EX2D_Button    obj_button_vip1;					        // BUTTON_VIP1(うひょひょカボチャ)のデフォルトボタン
	[SerializeField] private GameObject    obj_button_vip2;					    		// BUTTON_VIP2(うひょひょカボチャ)のデフォルトボタン
	[SerializeField] private GameObject    obj_button_vip3;							    // BUTTON_VIP3(うひょひょカボチャ)のデフォルトボタン
	[SerializeField] private GameObject    obj_button_vip4;						    	// BUTTON_VIP4(うひょひょカボチャ)のデフォルトボタン
	
	private int            VipLevel;											       	// VIPランク
	private SCENE          cur_scene;                                                   // 現在のシーン
	private SCENE          next_scene;                                                  // 次のシーン
	private GameObject     scene_obj;													// 描画シーンオブジェクト
	private UserStatusData userStatusData;												// ユーザー用ステータス
	private STATE state;

	protected override void Initialize(){ }

	public void Init() {
		Debug.Log("init");
	}

	/// <summary>
	/// Unity calls this every frame, so the log line repeats each frame.
	/// </summary>
	private void Update() {
		Debug.Log("test");
	}
}
