/*
 * Shows the player's VIP level, progress toward the next level and level benefits. It also offers
 * the VIP actions: money tree, daily login bonus, daily crystal and shop. RefreshParams reads
 * PlayersStatus to pick the level logo, scale the progress gauge, set the texts and show or swap
 * the action buttons. SetButtonEnable enables each action only while its PlayersStatus flag allows
 * it. The bonus and crystal buttons send requests whose callbacks unlock the buttons and show a
 * result dialog. Swiping is disabled from Start until OnDestroy.
 */
using System;
using UnityEngine;

/// <summary>
/// TopMenu VIPポイント詳細クラス
/// </summary>
public class TopMenuVipDetail : MonoBehaviour {

	GameObject			shop_obj;		//ShopListのガワオブジェクト
	public	EX2D_Button	button_back;
	/// <summary>
	/// These button fields are not set in the inspector. SetButtonEnable fetches them from the
	/// matching GameObjects on each call before using them.
	/// </summary>
	EX2D_Button			button_moneyTree;	//「おさいせん」画面へ遷移ボタン
	EX2D_Button			button_loginBonus;	//「バイキング定食無料券」受け取りボタン
	EX2D_Button			button_dailyCrystal;	//「本日のクリスタル」受け取りボタン
	EX2D_Button			button_shop;	//「クリスタルをチャージ」ボタン
	public	GameObject	button_shop_obj;		//「クリスタルをチャージ」ボタンオブジェクト
	public	GameObject	button_dailyCrystal_obj;	//「本日のクリスタル」ボタンオブジェクト
	public	GameObject	button_moneyTree_on_obj;	//「おさいせん」ボタンオブジェクト (使用可能)
	public	GameObject	button_moneyTree_off_obj;	//「おさいせん」ボタンオブジェクト (使用不可)
	public	GameObject	button_loginBonus_on_obj;	//「バイキング定食無料券」受け取りボタンオブジェクト (使用可能)
	public	GameObject	button_loginBonus_off_obj;	//「バイキング定食無料券」受け取りボタンオブジェクト (使用不可)
	public	exSpriteFont		vipExpText;		//VIP経験値のText
	public	GameObject	vipExpGauge;		//VIP経験値ゲージ
	public	SysFontText			detailText;		//権限のText

	/// <summary>
	/// RefreshParams reads indices 0–4, so all five entries must be assigned.
	/// </summary>
	public GameObject[]	VipLogo = new GameObject[5];	//各レベル用ロゴ格納配列

	void Start(){
		//スワイプを無効化
		EX2D_SwipeController.SetEnable(false,gameObject);
		
		SetButtonEnable(true);
		
		RefreshParams();
		
	}

	/// <summary>
	/// ステータス更新
	/// </summary>
	private void RefreshParams()
	{
		PlayersStatus pStatus = EL_Singleton<PlayersStatus>.GetInstance();
        // An out-of-range level falls back to index 0. For example, 7 or -1 shows VipLogo[0].
        int level = pStatus.VipLevel;

		//表示用VIPレベル補正(万が一上限/下限の範囲内で無い場合は、レベル1(ブロンズ)とみなす)
		if (level < 0 || level >= 5) {
			level = 0;
		}

		for(int i = 0; i < 5; i++)
		{
			if(i == level)
				VipLogo[i].SetActive(true);
			else
				VipLogo[i].SetActive(false);
		}
		
		// The next-level total is current points plus points still required. For example, 30 held
		// with 70 required gives 100, so the gauge x scale is 0.3 and the text reads 30/100.
		int needVipExp = pStatus.VipPoints + pStatus.VipPointsRequiredForNextLevel;
		//Scaleを算出する
		Vector3 vipExpGaugeScale = new Vector3( needVipExp <= 0 ?
			0 : ((float)pStatus.VipPoints)/((float)needVipExp),1,1);
		// A total of 0 or less sets the gauge scale to 0 and skips the division.
		vipExpGauge.transform.localScale = vipExpGaugeScale;
		
		//vipExpText
		string expNumStr = pStatus.VipPoints + "/" + needVipExp;
		vipExpText.text = expNumStr;
		vipExpText.Commit();
		
		//detailText
		detailText.Text = pStatus.VipLevelDescription.Replace("@@", Environment.NewLine);
		
		// The charge button is shown only while some points are still required, and is hidden at
		// 0.
		button_shop_obj.SetActive(pStatus.VipPointsRequiredForNextLevel != 0);
		button_dailyCrystal_obj.SetActive(pStatus.CanGetVipCrystalToday);
		button_moneyTree_on_obj.SetActive(pStatus.IsMoneyTreeOpen);
		button_moneyTree_off_obj.SetActive(!pStatus.IsMoneyTreeOpen);
		// Each on/off pair is set oppositely, so exactly one button of the pair shows.
		button_loginBonus_on_obj.SetActive(pStatus.IsVIPDailyBonusOpen);
		button_loginBonus_off_obj.SetActive(!pStatus.IsVIPDailyBonusOpen);
		
		//「バイキング定食無料券」がすでに受け取られていたら、グレーアウト
		if(pStatus.IsVIPDailyBonusOpen){
			exSprite sprite = button_loginBonus_on_obj.GetComponent<exSprite>();
			
			// An already-claimed bonus switches to the used sprite. The button stays visible, but
			// SetButtonEnable keeps it disabled.
			if (pStatus.DidGetVIPDailyBonus) {
				sprite.SetSprite(sprite.atlas, sprite.atlas.GetIndexByName ("vip_detail_button_2_used"), false);
			} else {
				sprite.SetSprite(sprite.atlas, sprite.atlas.GetIndexByName ("vip_detail_button_2"), false);
			}
			
			sprite.Commit();
		}
		
	}

	void OnDestroy() {
		//スワイプを有効化
		EX2D_SwipeController.SetEnable(true,gameObject);
	}
	
	void Update(){
	
	}
	
	void OnButtonPressed(Vector3 dest) {
    }
    void OnButtonMoved(Vector3 dest) {
    }
    void OnButtonReleased(Vector3 dest) {
    }
    
    /// <summary>
    /// 「御賽銭」ボタンイベント
    /// </summary>
	private void OnMoneyTreeButton(EX2D_Button button) {
        Debug.Log ("|--OnMoneyTreeButton--|");
        
		SetButtonEnable(false);
		
		//現在のレベルに対応する御賽銭ボタン画面へ遷移
		EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.MONEYTREE);
		EL_Singleton<TopMenu>.GetInstance().TopMenuList_Button_PushBack();
    }
    
    /// <summary>
    /// 「バイキング定食無料券」ボタンイベント
    /// </summary>
    /// <param name="button"></param>
	private void OnLoginBonusButton(EX2D_Button button) {
        Debug.Log ("|--OnLoginBonusButton--|");
        
		// The buttons stay locked until VipLoginBonusDelegate runs.
		SetButtonEnable(false);
		
		//HTTPリクエスト送信
		NetworkRequestManager.GetInstance().requestvipLoginBonus(VipLoginBonusDelegate);
	}

	/// <summary>
	/// VIPゲットデイリーボーナス受領処理
	/// </summary>
	/// <param name="result">成功/失敗を表す変数。-1で失敗</param>
	void VipLoginBonusDelegate (int result, string desc)
	{
		// デバッグ用
		Debug.Log("VipLoginBonusDelegate => result:" + result +" desc:" + desc);
		
		// A negative result shows an error code. A result of 0 shows the server's desc without
		// marking the bonus. A positive result shows desc and sets DidGetVIPDailyBonus.
		string txt;
		//エラーもなくBonus受け取りに成功したらクリスタル付与, 失敗理由を描画する
		if (result >= 0) {
			//GetBonus Failed
			txt = desc;
			if (result > 0) {
				//GetBonus Success. Give crystal.
				EL_Singleton<PlayersStatus>.GetInstance().DidGetVIPDailyBonus = true;
			}
		} else {
			//Error
			txt = "error code : " + result;
		}

		//ボタンのアクションを有効化
		SetButtonEnable(true);
		
		//ダイアログ
		Instantiate(Resources.Load("Prefabs/System/Dialog"));
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( 1,
			null,
			txt.Replace("@@",Environment.NewLine) );
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		
		// Runs last so the login-bonus sprite reflects the flag that was just set.
		RefreshParams();
	}
    
    /// <summary>
    /// 「本日のクリスタル」ボタンイベント
    /// </summary>
    /// <param name="button"></param>
	private void OnDailyCrystalButton(EX2D_Button button) {
        Debug.Log ("|--OnDailyCrystalButton--|");
        
		SetButtonEnable(false);
		
		//HTTPリクエスト送信
		NetworkRequestManager.GetInstance().requestDailyCrystal(DailyCrystalDelegate);
	}
	
	 /// <summary>
	 /// デイリークリスタル付与処理
	 /// </summary>
	/// <param name="result">成功/失敗を表す変数。-1で失敗</param>
	private void DailyCrystalDelegate (int result, int nCrystal)
	{
		
		//ボタンのアクションを有効化
		SetButtonEnable(true);
		
		// デバッグ用
		Debug.Log("DailyCrystalDelegate => result:" + result +" nCrystal:" + nCrystal);
		
		// Only a positive result counts as success; 0 and negative values both show the error-code
		// text.
		string txt;
		//エラーもなくクリスタル付与に成功したら「クリスタル付与」ボタンを消す
		if (result > 0) {
			txt = "已成功领取今日的全部福利。@@       请到礼品箱中确认。@@ @@            水晶  x  " + nCrystal;
			// Hidden directly, because this callback does not call RefreshParams.
			button_dailyCrystal_obj.SetActive(false);
		} else {
			txt = "error code : " + result;
		}
		
		//ダイアログ
		Instantiate(Resources.Load("Prefabs/System/Dialog"));
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( 1,
			null, txt.Replace("@@",Environment.NewLine) );
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
	}
    
    /// <summary>
    /// 「クリスタルをチャージ」ボタンイベント
    /// </summary>
    /// <param name="button"></param>
    void OnShopButton(EX2D_Button button) {
        Debug.Log ("|--OnTopMenuButton_Shop--|" );
        
        SetButtonEnable(false);
        
        //ShopListを生成
        shop_obj = (GameObject)Instantiate(Resources.Load ("Prefabs/Shop/ShopList"));
        shop_obj.transform.parent = gameObject.transform.parent.parent.gameObject.transform;
        shop_obj.transform.localPosition = new Vector3(0,0,-450);
        // The buttons unlock when ShopManager reports completion.
        EL_Singleton<ShopManager>.GetInstance().Init( () => {
			SetButtonEnable(true);
		});
        
		// Runs right after the shop opens, before any purchase in it completes.
		RefreshParams();
        
    }

	//-- ---------------------------------- --
	//Complete時に呼ばれる
	//-- ---------------------------------- --
	void TopMenuVipDetail_CompleteHandler(){
	}
	/*-- ---------------------------------- --
	****************************************
	ボタンイベント関数
	****************************************
	-- ---------------------------------- --*/
	
	//-- ---------------------------------- --
	//MENUボタン
	//-- ---------------------------------- --
    void OnMenuSet(EX2D_Button button) {
        Debug.Log ("|--OnMenuSet--|");
    }
	//-- ---------------------------------- --
	//閉じるボタン
	//-- ---------------------------------- --
    void OnCloseButton(EX2D_Button button) {
        Debug.Log ("|--OnCloseButton--|");


		EL_Singleton<TopMenu>.GetInstance().TopMenuList_Button_PushBack();
		
    }
    
	//ボタン イネーブル
	private void SetButtonEnable(bool isEnable){
		
		// The components are looked up again on each call. These fields are assigned nowhere else.
		button_moneyTree	= button_moneyTree_on_obj.GetComponent<EX2D_Button>();
		button_loginBonus	= button_loginBonus_on_obj.GetComponent<EX2D_Button>();
		button_dailyCrystal	= button_dailyCrystal_obj.GetComponent<EX2D_Button>();
		button_shop	= button_shop_obj.GetComponent<EX2D_Button>();
		
		button_back.ButtonEnable			= isEnable?true:false;
		// When enabling, each action follows its PlayersStatus flag; the login bonus also needs
		// DidGetVIPDailyBonus to be false. Disabling turns every button off regardless of the
		// flags.
		button_moneyTree.ButtonEnable		= isEnable?EL_Singleton<PlayersStatus>.GetInstance().IsMoneyTreeOpen:false;
		button_loginBonus.ButtonEnable		= isEnable?EL_Singleton<PlayersStatus>.GetInstance().IsVIPDailyBonusOpen && !EL_Singleton<PlayersStatus>.GetInstance().DidGetVIPDailyBonus:false;
		button_dailyCrystal.ButtonEnable	= isEnable?EL_Singleton<PlayersStatus>.GetInstance().CanGetVipCrystalToday:false;
		button_shop.ButtonEnable			= isEnable?true:false;
		
	}
}
