/*
 * Runs the shop screen as a singleton that also receives purchase callbacks. Init requests the
 * item list. The response parses the link text and flags Update, which binds items to ShopItem
 * slots and requests icons. Their arrival leads to OnInitComplete, the RESTORE state and a native
 * restore check. BuyItem enters PURCHASE. BuyItemComplete then refreshes user data and, after a
 * purchase, reloads the list. The state field decides which callbacks act, and Close ends in EXIT.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// ショップ表示を制御するためのクラス
/// </summary>
public class ShopManager : EL_Singleton<ShopManager> ,IPurchase
{
	public delegate void OnCloseCompleteDelegate();

	// アイコンを利用する領域のサイズ
	private const float ITEM_HEIGHT = 88.4324f;

	public GameObject swipe_parent;
	[SerializeField]
	private List<string> purchaseItemProductIdList;
	[SerializeField]
	private List<PurchaseItemData> m_purchaseItemList;
	[SerializeField]
	private List<exSprite> purchaseItemIconList;
	[SerializeField]
	private List<GameObject> downloadedItemIconList;

	// 閉じるボタン
	[SerializeField]
	private EX2D_Button m_ButtonClose;
	
	// 利用規約ボタン
	[SerializeField]
	private EX2D_Button[] m_ButtonAgreement;

	// 閉じたときのコールバック
	private OnCloseCompleteDelegate onCloseCompleteDelegate;

	private int m_PurchasePrice;


	/// <summary>
	/// 更新中のステート
	/// </summary>
	private enum STATE
	{
		INIT,		// 初期化中
		RESTORE,	// リストア中
		MAIN,		// メイン状態
		PURCHASE,	// 購入処理中
		EXIT,		// 終了してます
	}

	// 商品アイテム
	[SerializeField]
	private List<ShopItem> m_shopItems;

	// 配置アイテム
	[SerializeField]
	private GameObject m_arrowL;
	[SerializeField]
	private GameObject m_arrowR;
	[SerializeField]
	private List<ShopItem> m_vipItems;
	[SerializeField]
	private List<ShopItem> m_crystalItems;

    public SysFontText sysstr1;
	public SysFontText sysstr2;
    public SysFontText sysstr3;

    public string str1 = string.Empty;
    public string str2 = string.Empty;
    public string str3 = string.Empty;

	/// <summary>
	/// Holds the current purchase's product id without the bundle prefix; BuyItem sets it and
	/// CheckPurchase sends it.
	/// </summary>
	private string m_PurchaseIdString = string.Empty;
	private string m_PurchaseNameString = string.Empty;

	private void SetPurchaseIdString(string in_str) {
		m_PurchaseIdString = in_str;
	}

	public string GetPurchaseIdString() {
		return m_PurchaseIdString;
	}

	private string GetPurchaseNameString() {
		return m_PurchaseNameString;
	}

	private int GetPurchasePrice() {
		return m_PurchasePrice;
	}

	protected override void Initialize()
	{
		// 初期化中ステートに切り替える
		ChangeState(STATE.INIT);
	}

	/// <summary>
	/// アイテム購入時に呼ばれるコールバック関数です
	/// </summary>
	/// <param name="itemId">
	/// 商品ID
	/// </param>
	public void BuyItemComplete(string itemId)
	{
		// Completions arriving in INIT, MAIN or EXIT do nothing. After a purchase, the list is
		// requested again with the same close callback, so the whole load sequence repeats.
		switch(m_State){
		// 復帰中
		case STATE.RESTORE:
			BuyItemComplete_Impl(itemId);
			break;
			
		// 購入中
		case STATE.PURCHASE:
			BuyItemComplete_Impl(itemId);
			Init(onCloseCompleteDelegate);
			break;
		}
	}

	// 初期化
	public void Init(OnCloseCompleteDelegate _handle = null){

		// Replaces any earlier close callback; calling with no argument means Close notifies no
		// one.
		onCloseCompleteDelegate = _handle;

		clearPurchaseMessage();

		// 購入一覧表
		NetworkRequestManager.GetInstance().requestListPurchaseItem(this.responcePurchaseItemList);
	}

	public void clearPurchaseMessage(){
		foreach(var element in m_shopItems){
			element.ClearMessage();
		}
	}

	/// <summary>
	/// 購入情報問い合わせレスポンスを受け取る
	/// </summary>
	/// <param name="iPurchaseItemList">
	/// 購入情報リスト <see cref="List`1"/>
	/// </param>
	public void responcePurchaseItemList(int result, List<PurchaseItemData> iPurchaseItemList, string ItemLinkCon){

		// A null list marks a failed request. The dialog either closes the shop or sends the same
		// request again with this method as callback, as often as retry is chosen.
		if (iPurchaseItemList == null) {
			
			// エラーが発生しました（再試行 OR 戻る）
			DialogManager.GetInstance().InvokeNetworkErrorDialog(
				(int)NetworkErrorDialog.TYPE.LIST_PURCHASE_ITEM,
				result,
				(_result) => {

				if(_result == (int)NetworkErrorDialog.SELECT.BACK){
					Close();
				}
				else {
					// 再取得
					NetworkRequestManager.GetInstance().
						requestListPurchaseItem(this.responcePurchaseItemList);
				}
				
			});

		}
		else {

			if(!string.IsNullOrEmpty(ItemLinkCon)){

				// Up to three parts split by "@@": "A@@B@@C" gives str1 "A", strTemp "B@@C", str2
				// "B" and str3 "C". A separator at index 0 is not a split, so "@@A" goes whole
				// into str1. Fields not assigned here keep their earlier values.
				int pos1 = ItemLinkCon.IndexOf("@@");

				if(pos1 > 0){
					
					str1 = ItemLinkCon.Substring(0, pos1);
					
					string strTemp = ItemLinkCon.Substring(pos1 + 2);
					
					int pos2 = strTemp.IndexOf("@@");

					if(pos2 > 0){

						str2 = strTemp.Substring(0, pos2);

						if(strTemp.Length > pos2 + 2){
							str3 = strTemp.Substring(pos2 + 2);
						}
					}
					else {
						str2 = strTemp;
					}

				}

				else{
					str1 = ItemLinkCon;
				}
			}

		    sysstr1.Text = str1;
		    sysstr2.Text = str2;
            sysstr3.Text = str3;

            Debug.Log("ItemLinkConItemLink" + ItemLinkCon);
            Debug.Log("str1str1str1str1str1str1" + str1);
            Debug.Log("str2str2str2str2str2str2" + str2);
            Debug.Log("str3str3str3str3str3str3" + str3);

			// 内容を保持する
			m_purchaseItemList = iPurchaseItemList;
			// アイテム一覧を更新したい
			isUpdateItemList = true;
		}
	}

	// 商品を購入する
	void BuyItem(PurchaseItemData data)
	{
		// 購入状態にする
		ChangeState(STATE.PURCHASE);

		// プロダクトを商品IDに書き換える
		string productId = data.productId;
		// An id made of the bundle identifier, a dot and a name becomes just the name. PURCHASE is
		// already set, so the store's completion callback will be handled.
		productId = productId.Replace(Property.BundleIdentifier + ".", string.Empty);
		SetPurchaseIdString(productId);
		// 購入の要求
		ItemShop.requestPurchase(productId, data.productName, data.price, 1);

		Umeng.Analytics.Event(productId);
	}

	// アイコンを受信した
	public void ReceivedPurchaseItemIconList(int result, Texture2D[] textureArray)
	{
		// Any result below 1 is a failure, and the only choice offered closes the shop.
		if(result < 1){
			// エラーが発生しました（戻る）
			DialogManager.GetInstance().InvokeNetworkErrorDialog(
				(int)NetworkErrorDialog.TYPE.RECEIVED_PURCHASE_ITEM_ICON,
				result,
				(_result) => { 
				Close();
			});
		}
		else {

			// Texture i is the icon of the i-th item with an icon URL, as Update asked for them, so
			// items without one are passed over to find its slot; a null texture keeps the default icon.
			int slot = -1;
			for (int i = 0; i < textureArray.Length; i++)
			{
				// slot starts at -1 so the first step lands on 0. The list must contain at least
				// as many items with an icon URL as there are textures.
				do { slot++; } while (string.IsNullOrEmpty(m_purchaseItemList[slot].iconImg));
				Texture2D texture = textureArray[i];
				if (texture != null)
				{
					// テクスチャを反映する
					texture.Apply(false);

					// デフォルトのアイコンを非表示
					purchaseItemIconList[slot].gameObject.SetActive(false);

					// ダウンロードしたアイコンを表示
					downloadedItemIconList[slot].gameObject.SetActive(true);

					// マテリアルを変更する
					downloadedItemIconList[slot].renderer.material.mainTexture = texture;
				}
			}

			// アイテムアイコンの取得に成功した
			OnInitComplete();
		}
	}

	// 初期化が完了した
	private void OnInitComplete()
	{
		// リストアの状態にする
		ChangeState(STATE.RESTORE);

		// リストアの確認状態に持ってく
		Native.RestorePurchasedItem(false);


	}

#region event_handing

	/// <summary>
	/// スワイプを無効にする
	/// </summary>
	private void Start(){
		// Swipe is turned off while the shop exists. OnDestroy turns it back on, including after
		// Close destroys the object.
		EX2D_SwipeController.SetEnable(false, gameObject);
	}
	private void OnDestroy(){
		EX2D_SwipeController.SetEnable(true, gameObject);
	}
	private bool isUpdateItemList;
	private float height;
	private float list_default_y = 220f;
	private void Update()
	{
		// 更新する
		if(isUpdateItemList == true){

			// Cleared first so each list response is built once, although Update runs every frame.
			isUpdateItemList = false;

			List<string> startUrl = new List<string>();

			int count = 0;
			// Items match ShopItem slots and default icons by position, so both lists need at
			// least as many entries as the item list. Each slot's button calls BuyItem with its
			// data.
			foreach(PurchaseItemData data in m_purchaseItemList){

				if(data.iconImg != null && data.iconImg != string.Empty){
					startUrl.Add(data.iconImg);
				}

				// サーバから受け取った価格関連情報
				string priceMessage = GameString.GetString("ITEM_PRICE_FORMAT_IN_TAX");
				string finalCaution = string.Format(priceMessage, data.priceIncludeTax);

				// ボタンが押されたらこのメソッドを実行するように渡します
				m_shopItems[count].Init(count, data, this.BuyItem);
				m_shopItems[count].SetIcon(purchaseItemIconList[count]);
				count++;
			}

			// With no icon URLs, nothing is downloaded and initialization completes at once.
			if(startUrl.Count > 0){
				NetworkRequestManager.GetInstance().requestImagesByPath(
					startUrl.ToArray(),
					this.ReceivedPurchaseItemIconList,
					0);
			}
			else {
				OnInitComplete();
			}
		}
	}
#endregion

#region event_handing

	private void CheckPurchase(){

		// Any stopper setting other than ON is sent as OFF; the reply is only logged.
		NetworkRequestManager.GetInstance().requestCheckPurchase(
			GetPurchaseIdString(),
			EL_Singleton<PlayersStatus>.GetInstance().GetConfigStatus_STOPPER() == (int)PlayersStatus.STOPPER_ENABLE.ON ? (int)PlayersStatus.STOPPER_ENABLE.ON : (int)PlayersStatus.STOPPER_ENABLE.OFF,
			(int)PlayersStatus.PURCHASE_OS_PARAM.ANDROID,
			this.CheckPurchase_CompleteDelegate);
	}

	private void CheckPurchase_CompleteDelegate(
		int result,
		AgeLimitData ageLimitData)
	{
		Debug.Log ("CheckPurchase_CompleteDelegate " + result);
	}

	private void BuyItemComplete_Impl(string itemId)
	{
		Debug.Log("ITEM PURCHASED: " + (itemId ?? string.Empty));

		// A null or empty id counts as not purchased: it records a payment analytics event and
		// returns to MAIN. A real id first reloads the player status.
		bool isPurchased = !string.IsNullOrEmpty(itemId);
		if (isPurchased)
		{
			// BuyItemCompleteからBuyItem（ユーザデータ取得）で呼び出す
			RefreshUserData();
		}
		else {
			
			int price = EL_Singleton< UmengAnalytics>.GetInstance().GetPriceInt(itemId);
			Umeng.GA.Pay(price, Umeng.GA.PaySource.Paypal, price);

			OnPurchaseComplete();
		}
	}

	private void RefreshUserData()
	{
		// プレイヤーデータを取得する
		EL_Singleton< PlayersStatus >.GetInstance().NetworkRequest_UserStatusData(
			(int result) => {
			
			// エラーの場合は、再取得する
			if(result < 0){
				// A negative result repeats the request with no limit or delay; any other result
				// ends in MAIN.
				RefreshUserData();
			}
			else {
				OnPurchaseComplete();
			}
			return;
		});
	}

	/// <summary>
	/// 購入終了時のイベント
	/// </summary>
	private void OnPurchaseComplete()
	{
		// メイン状態にする
		ChangeState(STATE.MAIN);
	}
	#endregion


#region event_handing

	// ButtonClose
	private void OnButtonPressed_Close(EX2D_Button button)
	{
		Close();
	}

	public void Close () {
		Debug.Log("Close");
		// EXIT is set first, so a purchase callback arriving later does nothing in
		// BuyItemComplete.
		ChangeState(STATE.EXIT);
		if(onCloseCompleteDelegate != null){
			onCloseCompleteDelegate(); onCloseCompleteDelegate = null;
		}
		Destroy(gameObject);

		return;
	}

	#endregion
	
	void OnPressedTermCrystal(){
		// The notification prefab is created before its singleton is fetched, then the payment
		// help page under the server host opens with a localized title. The next two handlers do
		// the same.
		Instantiate(Resources.Load("Prefabs/System/Notification"));
		NotificationManager nm = EL_Singleton<NotificationManager>.GetInstance();
		nm.Open(
			AbstractNetworkAction.HOST + "/help/paymenthelp",
			GameString.GetString("ITEM_XIANGQING")
		);
	}

	void OnPressedTermSpecifi(){
		Instantiate(Resources.Load("Prefabs/System/Notification"));
		NotificationManager nm = EL_Singleton<NotificationManager>.GetInstance();
		nm.Open(
			AbstractNetworkAction.HOST + "/help/paymenthelp",
			GameString.GetString("ITEM_XIANGQING")
		);
	}

	void OnPressedTermSettlement(){
		Instantiate(Resources.Load("Prefabs/System/Notification"));
		NotificationManager nm = EL_Singleton<NotificationManager>.GetInstance();
		nm.Open(
			AbstractNetworkAction.HOST + "/help/paymenthelp/",
			GameString.GetString("ITEM_XIANGQING")
		);
	}

	private void SetButtonEnable(bool isEnable)
	{
		foreach(ShopItem shopItem in m_shopItems){
			shopItem.SetEnable(isEnable);
		}
		
		// 閉じるボタン
		m_ButtonClose.ButtonEnable = isEnable;

		// 利用規約ボタン
		foreach(EX2D_Button eachButton in m_ButtonAgreement){
			eachButton.ButtonEnable = isEnable;
		}
	}

	// ステートを切り替える
	private void ChangeState(STATE state)
	{
		// 内部変数をセットして開始
		m_State = state;
	}
	
	/// <summary>
	/// ステート
	/// </summary>
	private STATE m_State;

	/// <summary>
	/// Slides the VIP items out to local x 1000 and the crystal items to 0 over 0.2 seconds,
	/// showing only the right arrow. OnNextButton does the reverse with -1000.
	/// </summary>
	void OnPrevButton(EX2D_Button button) {
       
		foreach(var element in m_vipItems){
			iTween.MoveTo(element.gameObject, iTween.Hash("x", 1000.0f, "islocal", true, "time", 0.2f, "easetype", iTween.EaseType.easeInOutQuad));   
		}

		foreach(var element in m_crystalItems){
			iTween.MoveTo(element.gameObject, iTween.Hash("x", 0.0f, "islocal", true, "time", 0.2f, "easetype", iTween.EaseType.easeInOutQuad));   
		}
	
		m_arrowL.SetActive(false);
		m_arrowR.SetActive(true);
	}

	void OnNextButton(EX2D_Button button) {

		foreach(var element in m_crystalItems){
            iTween.MoveTo(element.gameObject, iTween.Hash("x", -1000.0f, "islocal", true, "time", 0.2f, "easetype", iTween.EaseType.easeInOutQuad));
		}

		foreach(var element in m_vipItems){
			iTween.MoveTo(element.gameObject, iTween.Hash("x", 0.0f, "islocal", true, "time", 0.2f, "easetype", iTween.EaseType.easeInOutQuad));   
		}

		m_arrowL.SetActive(true);
		m_arrowR.SetActive(false);
	}
}
