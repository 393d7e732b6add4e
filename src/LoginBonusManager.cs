/*
 * Drives the stamp animation as a phase machine, ticked from `Update`. `Initialize` takes the
 * stamp order, reward lists and completion callback, and forwards the order to each animation
 * controller. Each phase's body runs once, guarded by its own flag. The phase advances beyond
 * `PHASE_FLASH_ON` only when `PhaseChange` is called. `PHASE_STAMP_IN` spawns the reward items and
 * starts a one-second wait that sets `PHASE_END`. `PHASE_END` invokes the completion callback a
 * single time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LoginBonusManager : EL_Singleton<LoginBonusManager>{
	public delegate void OnLoginBonusComplete();

	[SerializeField]
	private List<LoginAnimationController> m_loginAnimationCtrl;
	
	private ArrayList m_presentDataList;
	private ArrayList m_itemListDataList;

	private int  m_stampDay;
	/// <summary>
	/// Phase values are compared with `==` in `LoginPhaseController`, so the gaps between them
	/// carry no meaning.
	/// </summary>
	public const int PHASE_INIT = 0,
	PHASE_FLASH_ON = 1,
	PHASE_ITA_IN = 2,
	PHASE_STAMP_IN = 3,
	PHASE_END_WAIT = 98,
	PHASE_END = 99;
	private int LOGIN_ANIM_PHASE;
	
	[SerializeField]
	private List<GameObject> item_point;

	private Camera camera;

	private OnLoginBonusComplete m_onLoginBonusComplete;
	
	/// <summary>
	/// One guard per phase; once set it is never cleared, so re-entering a phase does nothing.
	/// </summary>
	private bool IsInit, IsFlashOn, IsItaIn, IsStampIn, IsEndWait, IsEnd;
	
	private ArrayList stampList;
	private GameObject[] LoginItems;
	
	
	/// <summary>
	/// This must be called before the `PHASE_STAMP_IN` phase, because `SetItem` reads both lists
	/// and `m_stampDay`.
	/// </summary>
	public void Initialize(int stampOrder, ArrayList presentList, ArrayList itemListData, OnLoginBonusComplete _handle ) {
		m_stampDay = stampOrder;
		m_presentDataList = presentList;
		m_itemListDataList = itemListData;
		m_onLoginBonusComplete = _handle;

		for ( int i=0;i<m_loginAnimationCtrl.Count;i++ ){
			m_loginAnimationCtrl[i].Initialize( stampOrder );
		}
    }

	// override 
	protected override void Initialize() {}
	
	void Start () {
		Debug.Log("LoginBonusManager");
		LoginStart();
	}
		
	//--------------------------------------------------
	
	public void Setup(Camera _camera){
		camera = _camera;
	}
	
	//--------------------------------------------------
	
	void LoginStart () {
		LOGIN_ANIM_PHASE = PHASE_INIT;
	}
	
	//--------------------------------------------------

	void Update () {
		LoginPhaseController();
	}
	
	//--------------------------------------------------
	
	public void PhaseChange (int in_phase){
		LOGIN_ANIM_PHASE = in_phase;
	}

	//--------------------------------------------------
	// ANIM―_―_―_―_―_―_―_―_―_―_―_―_―_―_―_―_―_―_―_―_―_―_―_―_―_―_―_―_―_―_―_―_―_―_―_―
	void LoginPhaseController(){
		
		//差し込みを待機(０)
		if (LOGIN_ANIM_PHASE == PHASE_INIT) {
			// `PHASE_INIT` advances on the first tick, so the next `Update` enters
			// `PHASE_FLASH_ON`.
			if (!IsInit) {
				IsInit = true;

				LOGIN_ANIM_PHASE = PHASE_FLASH_ON;
			}
		}
		
		//フラッシュON（１）
		else if (LOGIN_ANIM_PHASE == PHASE_FLASH_ON) {
			if (!IsFlashOn) {
				IsFlashOn = true;
			}
		}
		
		//板が差し込まれる（２）
		else if (LOGIN_ANIM_PHASE == PHASE_ITA_IN) {
			if (!IsItaIn) {
				IsItaIn = true;
			}
		}
		
		//スタンプインー＆スタンプ配布（３）＆スタンプメッセージ表示
		else if (LOGIN_ANIM_PHASE == PHASE_STAMP_IN) {
			if (!IsStampIn) {
				IsStampIn = true;
				SetItem ();
				// `stampWait` sets `PHASE_END` directly, so this path does not pass through
				// `PHASE_END_WAIT`.
				StartCoroutine("stampWait", 1.0f);
			}
		}
		
		//タップを待機（９８）
		else if (LOGIN_ANIM_PHASE == PHASE_END_WAIT) {
			if (!IsEndWait) {
				IsEndWait = true;
			}
		}
		
		//終了（９９）
		else if (LOGIN_ANIM_PHASE == PHASE_END) {
			if (!IsEnd) {
				IsEnd = true;
				
				// コールバックが指定されていたら
				if ( m_onLoginBonusComplete != null ){
					// 実行
					m_onLoginBonusComplete();
				}
			}
		}
	}
	
	//ANIM＿＿＿＿＿＿＿＿＿＿＿＿＿＿＿＿＿＿＿＿＿＿＿＿＿＿＿＿＿＿＿＿＿＿＿＿＿＿＿＿
	private void OnButtonPressEndHit(EX2D_Button button){
		Debug.Log("OnButtonPressEndHit");

		// A tap ends the sequence only after the `PHASE_END_WAIT` body has run at least once.
		if (IsEndWait) {
			LOGIN_ANIM_PHASE = PHASE_END;
		}
	}
	
	//演出待機
	IEnumerator stampWait (float time)
	{
		yield return new WaitForSeconds(time);
		PhaseChange (PHASE_END);	
	}
	
	
	//--------------------------------------------------
	void SetItem(){
		LoginItems = new GameObject[9]; 
		
		ArrayList presentDataArray = m_presentDataList;
		
		Debug.Log("=================================");
		Debug.Log("===============stampPresentDataList.Count0=" + presentDataArray.Count);
		for(int i = 0 ; i < presentDataArray.Count ; i++){
			StampPresentData stampPresentData = (StampPresentData) presentDataArray[i];
			Debug.Log("i:" + i);
			Debug.Log("friendPoint:" + stampPresentData.friendPoint);
			Debug.Log("money:" + stampPresentData.money);
			Debug.Log("crystal:" + stampPresentData.crystal);
		}
		Debug.Log("=================================");


		ArrayList stampItemListDataList = m_itemListDataList;

		Debug.Log("===============stampPresentDataList.Count1=" + stampItemListDataList.Count);
		for(int j = 0 ; j < stampItemListDataList.Count ; j++){
			Debug.Log("j:" + j);
			Debug.Log("=================================1");
			StampItemListData stampItemListData = (StampItemListData)stampItemListDataList[j];
			Debug.Log("=================================2");
			stampList = stampItemListData.getStampPresentDataArrayList();
			Debug.Log("=================================3");
			// 貰うのは常に１個ずつらしい
			//--------------------------------------------------------------------------------
			for(int i = 0 ; i < 1 ; i++){
				Debug.Log("i:" + i);
				
				StampPresentData stampPresentData = (StampPresentData)stampList[i];
				Debug.Log("=================================3333333333333");
				// Later checks overwrite earlier ones, so the highest-listed reward type wins. A
				// present with both money and crystal yields 1, and one with a present box yields
				// 7 whatever else it holds.
				int _preParm = 0;
				// フレンドポイント
				if(stampPresentData.friendPoint > 0){
					_preParm = 3;
				}
				// コイン
				if(stampPresentData.money > 0){
					_preParm = 2;
				}
				// クリスタル
				if(stampPresentData.crystal > 0){
					_preParm = 1;
				}
				// カード[10]
				if(stampPresentData.card10 > 0){
					_preParm = 4;
				}
				// カード[S]
				if(stampPresentData.cardS > 0){
					_preParm = 5;
				}
				// カード[A]
				if(stampPresentData.cardA > 0){
					_preParm = 6;
				}
				// プレゼントBOX
				if(stampPresentData.presentBox > 0){
					_preParm = 7;
				}
				
				Debug.Log("friendPoint:" + stampPresentData.friendPoint);
				Debug.Log("money:" + stampPresentData.money);
				Debug.Log("crystal:" + stampPresentData.crystal);
				Debug.Log("----------------------------------4");
				if(j >= m_stampDay - 1){
				
					string LoginItemPath;
					// Only crystal (1) and coin (2) have their own prefab; every other value,
					// including 0, uses `LoginItem_3`.
					if(_preParm == 1 ){
						LoginItemPath = "Prefabs/LoginBonus/LoginItem_1" ;
					}else if(_preParm == 2 ){
						LoginItemPath = "Prefabs/LoginBonus/LoginItem_2" ;
					}else{
						LoginItemPath = "Prefabs/LoginBonus/LoginItem_3" ;
					}
					Debug.Log("Prefabs/LoginBonus/ " +  LoginItemPath);

					LoginItems[j] = (GameObject)Instantiate(Resources.Load(LoginItemPath));
					LoginItems[j].transform.parent = item_point[j].transform;
					// The item is parented to its slot and moved onto the slot's world position.
					LoginItems[j].transform.position = item_point[j].transform.position;

					// カード・宝箱様
					if( _preParm == 4 || _preParm == 5 || _preParm == 6 || _preParm ==7 ){
						// Card and box rewards replace the first material's main texture with the
						// present's `tex4567`.
						LoginItems[j].renderer.materials[0].mainTexture = stampPresentData.tex4567;
					}
				}
			}
			//--------------------------------------------------------------------------------
		}
		
		Debug.Log("=================================5");
	}
}
