using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Registers with Umeng analytics and maps product, item and gacha ids to report names and prices.
/// </summary>
public class UmengAnalytics : EL_Singleton<UmengAnalytics>
{
	// Umeng AppKey
	private const string UMENG_ID_PROD			= "YOUR_UMENG_APPKEY_PROD"; 
	private const string UMENG_ID_ANDROID_TEST	= "YOUR_UMENG_APPKEY_ANDROID_TEST"; 
	private const string UMENG_ID_IOS_TEST		= "YOUR_UMENG_APPKEY_IOS_TEST";
	
	// 配信チャネル
	public enum PLATFORM_TYPE
	{
		/// <summary>
		/// These values are sent as the Umeng channel, so existing entries must keep their numbers.
		/// </summary>
		PLATFORM_TORDENIX_TEST  = 0, // テスト
		CH_UC			= 11,	// CHINA UC
		CH_DJ			= 12,	// CHINA DJ
		CH_QQ			= 13,	// CHINA QQ
		CH_CMCC			= 14,	// CHINA Mobile MM
		CH_UNICOM		= 15,	// CHINA Unicom
		CH_91			= 16, 	// CHINA 91
		CH_XIAOMI		= 17,	// XIAOMI
		CH_QIANCHI		= 18,	// QIANCHI
		CH_CT			= 19,	// 电信渠道
		CH_WALI	 		= 20,	// WALI
		CH_ANZHI		= 21,	// 安智
		CH_360			= 22,	// CHINA 360
		CH_WDJ			= 23, 	// CHINA 豌豆夹
		CH_91DJ			= 24,	// CHINA 91游戏平台
		CH_TORDENIX			= 25,	// CHINA TORDENIX
		CH_LENOVO		= 26,	// CHINA Lenovo
		CH_HUAWEI		= 27,	// Huawei
		CH_DUOKU		= 28,	// duoku
		CH_OPPO			= 29,	// OPPO
		CH_91ND			= 30,	// 91
		CH_SOUGOU		= 32,	// 搜狗
		CH_TONGBU		= 34,	// 同步推
		CH_APP_STORE	= 1000,	// App Store
	}

	// 使用するAppKey
	private string UMENG_ID;
	/// <summary>
	/// Stays 0 until Start reads the "Payment" setting; the channel becomes "PLATFORM_" plus the id
	/// padded to two digits, e.g. 0 gives "PLATFORM_00" and 1000 gives "PLATFORM_1000".
	/// </summary>
	private int m_platform_id = 0;
	
	// 価格
	Dictionary<string, int> m_price;
	// Itemの名前
	Dictionary<int, string> m_itemName;
	// ガチャ名
	Dictionary<Consts.GACHA_ID, string> m_gachaName;
	// ガチャ価格
	Dictionary<Consts.GACHA_ID, double> m_gachaPrice;
	
	// ゲーム開始
	public const string GAME_START = "start";
	// クエスト
	public const string QUEST = "quest-";

	protected override void Initialize()
	{	
		// 価格Table生成
		m_price = new Dictionary<string, int>();

		// AppKeyを設定
		UMENG_ID = UMENG_ID_PROD;

		// 売上
		m_price.Add("v1", 1);
		// Keys are short product ids; Add throws on a repeated key, so each id appears once.
		m_price.Add("v2", 2);
		m_price.Add("v3", 3);
		m_price.Add("c1", 4);
		m_price.Add("c2", 5);
		m_price.Add("c3", 6);
		m_price.Add("c4", 7);
		m_price.Add("c5", 8);
		m_price.Add("c6", 9);

		// アイテム名
		m_itemName = new Dictionary<int, string>();
		m_itemName.Add(1, "item_continue"); // エナジーショット
		m_itemName.Add(2, "item_boxextend"); // デッキ枠拡張
		m_itemName.Add(3, "item_heal"); // アメ
		
		// ガチャ名
		m_gachaName = new Dictionary<Consts.GACHA_ID, string>();
		m_gachaName.Add(Consts.GACHA_ID.TUTORIAL, "tutorial"); // チュートリアル
		m_gachaName.Add(Consts.GACHA_ID.FRIEND, "friend"); // フレンドポイント
		m_gachaName.Add(Consts.GACHA_ID.CRYSTAL, "crystal"); // プレイポイント
		m_gachaName.Add(Consts.GACHA_ID.CARD_10, "card10"); // プレイポイント x10
		m_gachaName.Add(Consts.GACHA_ID.EVENT, "event"); // イベントガチャ
		m_gachaName.Add(Consts.GACHA_ID.EVENT_10, "event10"); // イベントガチャx10
		m_gachaName.Add(Consts.GACHA_ID.FRIEND_10, "friend10"); // フレンドポイント x10
		m_gachaName.Add(Consts.GACHA_ID.DUMMY_0, "dummy0"); // 将来用 0
		m_gachaName.Add(Consts.GACHA_ID.DUMMY_1, "dummy1"); // 将来用 1
		m_gachaName.Add(Consts.GACHA_ID.BOX, "box"); // アメカブガチャ
		m_gachaName.Add(Consts.GACHA_ID.PREMIUM_FRIEND, "premium_friend"); // プレミアムフレンドガチャ

		// ガチャ価格
		m_gachaPrice = new Dictionary<Consts.GACHA_ID, double>();
		// Both gacha tables list the same ids, so a name lookup and a price lookup succeed or fail
		// together.
		m_gachaPrice.Add(Consts.GACHA_ID.TUTORIAL, 0);
		m_gachaPrice.Add(Consts.GACHA_ID.FRIEND, 0);
		m_gachaPrice.Add(Consts.GACHA_ID.CRYSTAL, 18);
		m_gachaPrice.Add(Consts.GACHA_ID.CARD_10, 168);
		m_gachaPrice.Add(Consts.GACHA_ID.EVENT, 60);
		m_gachaPrice.Add(Consts.GACHA_ID.EVENT_10, 588);
		m_gachaPrice.Add(Consts.GACHA_ID.FRIEND_10, 0);
		m_gachaPrice.Add(Consts.GACHA_ID.DUMMY_0, 0);
		m_gachaPrice.Add(Consts.GACHA_ID.DUMMY_1, 0);
		m_gachaPrice.Add(Consts.GACHA_ID.BOX, 0);
		m_gachaPrice.Add(Consts.GACHA_ID.PREMIUM_FRIEND, 0);
	}

	// Use this for initialization
	void Start( ) 
	{
		// プラットフォームIDを取得
		m_platform_id = Runtime.GetInt( "Payment", ( int )PLATFORM_TYPE.PLATFORM_TORDENIX_TEST );

		// 友盟登録
		Umeng.Analytics.StartWithAppKeyAndChannelId(UMENG_ID, "PLATFORM_" + m_platform_id.ToString("00"));
		Umeng.Analytics.SetLogEnabled(false);
	}

	// 値段取得
	public int GetPriceInt( string key )
	{
		// An id not listed in Initialize throws KeyNotFoundException.
		return m_price[ key ];
	}

	// アイテムの名前
	public string GetItemName( int key )
	{
		return m_itemName[ key ];
	}

	// ガチャ名
	public string GetGachaName( int key )
	{
		// The int is cast to GACHA_ID without a range check; a value with no entry throws
		// KeyNotFoundException.
		return m_gachaName[ ( Consts.GACHA_ID )key ];
	}

	// ガチャ価格
	public double GetGachaPrice( int key )
	{
		return m_gachaPrice[ ( Consts.GACHA_ID )key ];
	}

}
