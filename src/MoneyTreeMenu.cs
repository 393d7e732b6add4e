/*
 * Shows four VIP buttons and keeps one of three child views visible for each: usable, locked or
 * used. Start copies the button codes and description from AbstractNetworkAction, maps the codes
 * to BUTTON_STATUS and applies them. Pressing a button shakes the tree, flashes the effect and
 * sends a MoneyTreeStart request. DelegateMoneyTree then replaces the description and marks that
 * button used, or shows a network error dialog on a negative result.
 */
using UnityEngine;
using System;

public class MoneyTreeMenu : EL_Singleton<MoneyTreeMenu> {

	/// <summary>
	/// Index 0 is the usable view, 1 locked and 2 used; ChangeButtonStatus relies on this order and
	/// on at least three entries.
	/// </summary>
	[SerializeField] private GameObject[] vip1_button = new GameObject[3] ;
	[SerializeField] private GameObject[] vip2_button = new GameObject[3] ;
	[SerializeField] private GameObject[] vip3_button = new GameObject[3] ;
	[SerializeField] private GameObject[] vip4_button = new GameObject[3] ;
	[SerializeField] private GameObject   m_MoneyTree;								// ガチャレバー
	[SerializeField] private GameObject   m_effect;									// エフェクト
	[SerializeField] private GameObject   description;								// 説明ウィンドウ
	[SerializeField] private SysFontText  m_description_text;
	/// <summary>
	/// Replaced in Start by the server array, whose length drives the loop filling
	/// CurrentButtonStatus, so it must have at most four entries.
	/// </summary>
	private int[] MoneyTreeButtonStatus = new int[4];								// サーバーから取ってくるボタンの状態
	private BUTTON_STATUS[] CurrentButtonStatus = new BUTTON_STATUS[4];				// 現在のボタンの状態
	/// <summary>
	/// One-based IDs sent with the request and matched by the switch in DelegateMoneyTree.
	/// </summary>
	private int[] ButtonId = new int[]{1,2,3,4};									// ボタンID
	enum BUTTON_STATUS{														        // ボタン状態定義
		USEABLE = 0,														        // 使用可能状態
		LOCK ,   																    // 使用不可能状態
		USED, 																	        // 使用済み状態
	};
	private int UserId;
	
	// デリゲートクラス/////////////////////////
    private static Action<int> aii;
	/////////////////////////////////////////////
	
	// デリゲートメソッド
	private void DelegateMoneyTree(int result, int ButtonId){
		// On error the button stays as it was, and the dialog callback does nothing for either
		// choice.
		if(result < 0)
		{
			Debug.LogError("DelegateMoneyTree : " + result);
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.PARAM_TYPE.MONEYTREE, result, (_result) => {
				//_result:0(Cansel) 1(Retry)
			});
			return;
		}
		// @@ in the result text marks line breaks.
		m_description_text.Text = AbstractNetworkAction.MONEYTREERESULTDESCRIPRION.Replace("@@",
		                                                                                   Environment.NewLine);			// 説明文
		// An ID outside 1–4 changes no button.
		switch (ButtonId)
		{
		case 1:
			ChangeButtonStatus(vip1_button, BUTTON_STATUS.USED);
			break;
		case 2:
			ChangeButtonStatus(vip2_button, BUTTON_STATUS.USED);
			break;
		case 3:
			ChangeButtonStatus(vip3_button, BUTTON_STATUS.USED);
			break;
		case 4:
			ChangeButtonStatus(vip4_button, BUTTON_STATUS.USED);
			break;
		default:
			break;
		}
	}
	
	protected override void Initialize(){ }
	
	public void Start() {
		MoneyTreeButtonStatus = AbstractNetworkAction.MONEYTREEBUTTONSTATUS;
		m_description_text.Text = AbstractNetworkAction.MONEYTREEDESCRIPTION;
		// Time 0 makes the effect invisible at once, before any press.
		iTween.FadeTo(m_effect, iTween.Hash("alpha", 0, "time", 0));									// エフェクトを見えない状態にする
		
		//////////////////////////////////////////
		// サーバーの状態保存をクライアントの状態に変換
		BUTTON_STATUS buttonStatus = BUTTON_STATUS.LOCK;
		for(int i = 0; i < MoneyTreeButtonStatus.Length; i++){
			// Server codes: 1 usable, 2 locked, 3 used, anything else locked. Example: [1,3,2,0]
			// becomes usable, used, locked, locked.
			switch (MoneyTreeButtonStatus[i])
			{
				case 1:
					buttonStatus = BUTTON_STATUS.USEABLE;
					break;
				case 2:
					buttonStatus = BUTTON_STATUS.LOCK;
					break;
				case 3:
					buttonStatus = BUTTON_STATUS.USED;
					break;
				default:
					buttonStatus = BUTTON_STATUS.LOCK;
					break;
			}
			CurrentButtonStatus[i] = buttonStatus;
		}
		SetButtonStatus();																		// ボタンの現在の状態をセットする
		//////////////////////////////////////////
		
	}
	
	// 現在のボタンの状態をセットする
	private void SetButtonStatus() {
		ChangeButtonStatus(vip1_button, CurrentButtonStatus[0]);												// VIPボタン１の状態を設定
	    ChangeButtonStatus(vip2_button, CurrentButtonStatus[1]);                                                // VIPボタン２の状態を設定
	    ChangeButtonStatus(vip3_button, CurrentButtonStatus[2]);                                                // VIPボタン３の状態を設定
	    ChangeButtonStatus(vip4_button, CurrentButtonStatus[3]);                                                // VIPボタン４の状態を設定
	}
	
	// ボタン状態を変更
	private void ChangeButtonStatus(GameObject[] vip_button,BUTTON_STATUS buttonId)
	{
		// All three views are hidden first so exactly one ends up visible; a status outside the
		// enum leaves all hidden.
		vip_button[0].SetActive(false);
		vip_button[1].SetActive(false);
		vip_button[2].SetActive(false);
		
		switch (buttonId)
		{
		case BUTTON_STATUS.USEABLE:
			vip_button[0].SetActive(true);
			break;
		case BUTTON_STATUS.LOCK:
			vip_button[1].SetActive(true);
			break;
		case BUTTON_STATUS.USED:
			vip_button[2].SetActive(true);
			break;
		default:
			break;
		}
	}
	
	public void vip1_button_use(EX2D_Button btn)
	{
		Debug.Log("vip1_button pushed");
		StartButtonAction(ButtonId[0]);
	}
	public void vip2_button_use(EX2D_Button btn)
	{
		Debug.Log("vip2_button pushed");
		StartButtonAction(ButtonId[1]);
	}
	public void vip3_button_use(EX2D_Button btn)
	{
		Debug.Log("vip3_button pushed");
		StartButtonAction(ButtonId[2]);
	}
	public void vip4_button_use(EX2D_Button btn)
	{
		Debug.Log("vip4_button pushed");
		StartButtonAction(ButtonId[3]);
	}
	
	// ボタンアクションを開始する
	private void StartButtonAction(int ButtonId){
		// The shake and effect start before the request, so they play even when the request later
		// fails.
		iTween.ShakePosition(m_MoneyTree, iTween.Hash("x", -20));										// レバーが揺れ動く
		MoneyTreeEffect();																				// えふぇくと開始
		NetworkRequestManager.GetInstance().MoneyTreeStart(DelegateMoneyTree,ButtonId);
	}
	
	
	
	// うひょひょ～いアクション後の成功時のエフェクト開始
	private void MoneyTreeEffect() {
		FadeInEffect();
		// The fade-in takes 0.5 s and the fade-out starts at 0.7 s, leaving the effect fully
		// visible for about 0.2 s.
		Invoke("FadeOutEffect",  0.7f);
	}
	
	private void FadeInEffect() {
		iTween.FadeTo(m_effect, iTween.Hash("alpha", 1, "time", 0.5f));
	}
	// フェードアウト
	private void FadeOutEffect() {
		iTween.FadeTo(m_effect, iTween.Hash("alpha", 0, "time", 0.5f));
	}
}
