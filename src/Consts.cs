/*
 * Game-wide constants kept as const, static readonly and nested enum members of a MonoBehaviour
 * subclass with no instance members, so callers reach them through the type name. After the
 * compile-time debug switches comes the element system: ATTR_* indices 0–6 for fire, water, wind
 * and their mixes, CARD_ATTR_BIT_* masks built by OR-ing single bits, and the 3×3 AISHOU table,
 * whose entries are only the AISHOU_GOOD, NORMAL and BAD values. GENRE_FILENAME follows ATTR_*
 * order, but WEAKEN_ATTRIBUTE_FILENAME, going by its comments, puts water-fire at index 2 and wind
 * at index 3. Stage, tutorial, present, rarity and gacha IDs, costs and input limits follow.
 */
using UnityEngine;

public class Consts : MonoBehaviour {

    /// <summary>
    /// デバッグ表示用定数
    /// 
    /// trueの場合はビルド時にデバッグメッセージの処理が行われる
    /// Releaseビルドの際には必ずfalseに設定すること
    /// </summary>
    public const bool DEBUG = false;
    /// <summary>
    /// Like DEBUG, each switch is a const, so its value is compiled into every expression that
    /// reads it. An if on a false switch becomes a constant-false branch the compiler can drop, and
    /// flipping a switch needs a rebuild rather than a runtime change.
    /// </summary>
    public const bool DEBUG_NOTIFICATION = false;
    public const bool DEBUG_PRESENT = false;
    public const bool DEBUG_FRIEND_ID_DISP = false;  //フレンドメニューでユーザーＩＤを表示
    public const bool DEBUG_AREA_CLEAR = false;
    public const bool DEBUG_NEW_AREA = false;
    public const bool DEBUG_STAGE_CLEAR = false;
    public const bool DEBUG_NEW_STAGE = false;
    public const bool DEBUG_SEND_MESSAGE = false;
    public const bool DEBUG_COMMENT = false;
    public const bool DEBUG_NO_NOTIFICATION = false;
    public const bool DEBUG_TALK_PART_SKIP = false;
    public const bool DEBUG_BG_COLOR = false;
    /// <summary>
    /// Set to NONE, whose value 0 equals default(TUTORIAL_ID). Because this is a const of the enum
    /// type, only enum members or constant casts can be assigned here.
    /// </summary>
    public const Consts.TUTORIAL_ID DEBUG_DEFAULT_TUTORIAL_ID = TUTORIAL_ID.NONE; // ゲーム起動時チュートリアルIDを指定
    public const bool DEBUG_QUEST_IMMEDIATE_CLEAR = false; // クエスト出撃を瞬殺
    public const bool DEBUG_QUEST_QUICK_ENCOUNT = false;
    public const bool DEBUG_ALL_COLLECT = false;
    public const bool DEBUG_ALL_INCOLLECT = false;
    public const bool DEBUG_SUPER_POWER = false; // プレイヤーユニットスーパーパワー
    public const bool DEBUG_ENEMY_SUPER_POWER = false; // エネミースーパーパワー
    public const bool DEBUG_ALLWAYS_SPECIALSKILL = false; // 必殺技を打ちたい放題
    public const bool DEBUG_QUIZ_STOP_TIMER = false; // quizをしてる間ターン時間進行を止める
    public const bool DEBUG_SSKILL_DAMAGE_LOG = false; // 必殺技ダメージログ
    public const bool DEBUG_NO_DAMAGE = false; // ダメージ計算無しでskill演出だけ見れる
    public const bool DEBUG_ENEMY_NO_DAMAGE = false; // 敵のダメージ計算無し
   
    /// <summary>
    /// Element multipliers indexed by two of ATTR_F, ATTR_W and ATTR_T (0–2). The diagonal is 1.0
    /// and each row is the one above rotated right by one. For example, AISHOU[ATTR_F, ATTR_T] is
    /// 1.5 and AISHOU[ATTR_T, ATTR_F] is 0.5. The combined attributes 3–6 and the negative
    /// ATTR_NONE fall outside the 3×3 bounds and throw IndexOutOfRangeException.
    /// </summary>
    public static float[,] AISHOU = {
		{1.0f,0.5f,1.5f},
		{1.5f,1.0f,0.5f},
		{0.5f,1.5f,1.0f}
	};

    
    /// <summary>
    /// ユニットの属性
    /// </summary>
    public enum CARD_RACE
    {
        /// <summary>
        /// Values are set explicitly, so reordering the members does not change their numbers.
        /// </summary>
        NONE = 0,
        EVOL = 1,
        AWAKE = 2
    }

    /// <summary>
    /// 属性定数
    /// </summary>
    public const int ATTR_F = 0;// 火
    /// <summary>
    /// Single elements take 0–2 and the mixes take 3–6, in the order fire-water, fire-wind,
    /// water-wind, then all three. These seven values match the seven positions of GENRE_FILENAME.
    /// </summary>
    public const int ATTR_W = 1;// 水
    public const int ATTR_T = 2;// 風
    public const int ATTR_FW = 3;// 火水
    public const int ATTR_FT = 4;// 火風
    public const int ATTR_WT = 5;// 水風
    public const int ATTR_FWT = 6;// 火水風
    /// <summary>
    /// Both values are negative, so neither is a valid index into AISHOU or the filename arrays.
    /// They are distinct, so a check for one does not catch the other.
    /// </summary>
    public const int ATTR_NONE = -1;// 無し
    public const int ATTR_INVALID = -99999;// 不正値

    /// <summary>
    /// カード属性ビットテーブル
    /// </summary>
    public const int CARD_ATTR_BIT_F = 1 << 0;
    /// <summary>
    /// Single elements take one bit each: fire 1, water 2, wind 4. Mixes are the OR of their parts,
    /// so FW is 3, FT is 5, WT is 6 and FWT is 7. A mask ANDed with CARD_ATTR_BIT_W is nonzero only
    /// when water is part of it; for example, CARD_ATTR_BIT_FT &amp; CARD_ATTR_BIT_W is 0. These
    /// bit values are not the ATTR_* indices: ATTR_FT is 4 but CARD_ATTR_BIT_FT is 5.
    /// </summary>
    public const int CARD_ATTR_BIT_W = 1 << 1;
    public const int CARD_ATTR_BIT_T = 1 << 2;
    /// <summary>
    /// &lt;&lt; binds tighter than |, so 1 &lt;&lt; 0 | 1 &lt;&lt; 1 evaluates as 1 | 2 = 3.
    /// </summary>
    public const int CARD_ATTR_BIT_FW = 1 << 0 | 1 << 1;
    public const int CARD_ATTR_BIT_FT = 1 << 0 | 1 << 2;
    public const int CARD_ATTR_BIT_WT = 1 << 1 | 1 << 2;
    public const int CARD_ATTR_BIT_FWT = 1 << 0 | 1 << 1 | 1 << 2;

    /// <summary>
    /// 相性カット申し込み率
    /// </summary>
    public const float AISHOU_GOOD = 1.5f;
    /// <summary>
    /// These three values are the only entries in AISHOU, so a looked-up multiplier can be compared
    /// directly against them.
    /// </summary>
    public const float AISHOU_NORMAL = 1.0f;
    public const float AISHOU_BAD = 0.5f;

    /// <summary>
    /// ジャンル別ファイル名
    /// </summary>
    public readonly static string[] GENRE_FILENAME =
    {
	    "3",	// 火 
	    "1",	// 水 
	    "2",	// 風 
	    "4",	// 火水
	    "5",	// 火風
	    "6",	// 水風
	    "7"		// 水火風
    };

    /// <summary>
    /// 弱点属性別ファイル名
    /// </summary>
    public readonly static string[] WEAKEN_ATTRIBUTE_FILENAME =
    {
	    "3",	// 火 
	    "1",	// 水 
        "4",	// 水火
	    "2",	// 風 
	    "5",	// 火風
	    "6",	// 水風
	    "7"		// 水火風
    };


    /// <summary>
    /// 998 and 999 are const and are compiled into callers. STAGE_ID_EVENT_DEFENCE (997) is static
    /// readonly, so it is read at runtime and cannot appear in a switch case label or another const
    /// expression.
    /// </summary>
    public const int STAGE_ID_EVENT = 998;
    public const int STAGE_ID_PVN = 999;
    public readonly static int STAGE_ID_EVENT_DEFENCE = 997;

    /// <summary>
    /// Values rise from LOCKED 0 to CLEARD 4 and are set explicitly, so a stored number keeps its
    /// meaning if members are reordered.
    /// </summary>
    public enum PROGRESS
    {
        LOCKED = 0,
        NEW = 1,
        NORMAL = 2,
        JUST_CLEARD = 3,
        CLEARD = 4
    }

    // エリアID (AreaManager.BootAreaEffect)
    public static class MAP_ID { public const int MORNING = 2, EVENING = 3, DAY = 4, NIGHT = 5; }

    public enum STAGE_ICON_TYPE
    {
        NORMAL = 0,        // 通常
        TRIAL = 1,         // チャレンジマーク
        BOSS = 2,          // ボスマーク
        TUTORIAL_BOSS = 3, // ボスマークチュートリアル演出用
    }
    
    /// <summary>
    /// Only MONEY is numbered, and later members count up from it: CRYSTAL is 2, CARD is 4,
    /// RANDOM_PRESENT is 7 and VIP_POINT is 8. Inserting a member shifts every value after it.
    /// </summary>
    public enum PRESENT_TYPE : int
    {
        NONE = 0,
        MONEY = 1,
        CRYSTAL,
        FP,
        CARD,
        MAGIC,
        GACHA,
        RANDOM_PRESENT, // ランダムプレゼント
        VIP_POINT,
    }

    public enum PRESENT_LEVEL : int
    {
        /// <summary>
        /// Numbered implicitly from GOLDEN 0; the blank line does not break the count, so VIP is 4.
        /// </summary>
        GOLDEN = 0,
        SLIVER,
        COPPER,
        GREEN,

        VIP,
    }
    
    public enum TUTORIAL_ID : int
    {
        /// <summary>
        /// Only NONE is numbered. DUMMY_01–DUMMY_07 take 1–7 so that CHOOSE_FIRST_CARD lands on 8,
        /// and DUMMY_13–DUMMY_15 keep CARD_OPEN at 16. Adding or removing a member renumbers every
        /// later step.
        /// </summary>
        NONE = 0,
        DUMMY_01,
        DUMMY_02,
        DUMMY_03,
        DUMMY_04,
        DUMMY_05,
        DUMMY_06,
        DUMMY_07,
        CHOOSE_FIRST_CARD,	        //  8 初期カード選択時。魔術師を初期カードとする。
        AREA_OPEN,	 		        //  9 魔界地図表示時
        AREA,			            // 10 地図表示時
        HELPER_SELECT,		        // 11
        BATTLE_1,			// 12
        DUMMY_13,
        DUMMY_14,
        DUMMY_15,
        CARD_OPEN,			        // 16 カードボタンを点滅にする。カードリストへかボタン
        CARD_1,			            // 17 カードリスト画面。魔術師のチュートリアル。
        CARD_2,			            // 18 魔術師レベルアップ後、「そのまま売る」を吹き出し表示し、点滅。
        CARD_DECK,			        // 19 カードリスト画面。ボタンでデッキ編成へ飛ばす
        CARD_POWERUP,		        // 20 カード強化Img画像タッチ。
        CARD_SALE,			        // 21 カード売却
        FRIEND_OPEN,		        // 22 フレンドボタンを点滅。
        FRIEND, 			        // 23 フレンド制御
        CARD_EVOL_OPEN,		        // 24 カードボタンをタッチさせる。ボタン点滅
        CARD_EVOL_1,		        // 25 カード進化メニュー出たら、笑顔魔術師を進化素材にさせる。
        CARD_EVOL_2,		        // 26 カード進化結果振り分け。
        TOURNAMENT_OPEN,	        // 27 地図チュートリアル。島21悪夢地獄へボタン点滅
        TOURNAMENT,		            // 28 トーナメント開催をタッチさせる。
        TOURNAMENT_CLEAR,	        // 29 トーナメントをクリア後。
        EVENT_BOSS,		            // 30 ボスのチュートリアル。
        EVENT_BOSS_BATTLE,	        // 31 ボスのチュートリアル。エネミーの使い魔猫魔らへんで行動を止める
        EVENT_WIZ_CAT,		        // 32 ボスのチュートリアル。選択可能ユニット。使い魔猫魔
        /// <summary>
        /// Value 33; COMPLETE and FIRST_DONE below alias this step.
        /// </summary>
        EX_1_07_OPEN,		        // 33-? ここからEXエリア開放時。1-7
        EX_1_07_CLEAR,		        // ?-? 1-7クリア後
        EX_1_10_OPEN,		        // ?-? 1-10開放
        EX_1_10_CLEAR,		        // ?-? 1-10クリア後
        EX_2_OPEN,			// ?-? EX2開放
        EX_2_04_OPEN,		        // ?-? 2-4開放
        EX_2_04_CLEAR,		        // 2-4クリア後
        EX_2_07_OPEN,		        // ?-? 2-7開放
        EX_2_07_CLEAR,		        // 2-7クリア後
        EX_2_10_OPEN,		        // ?-? 2-10開放
        EX_2_10_BOSS,		        // 2-10ボス戦時
        EX_2_10_CLEAR,		        // 2-10クリア後
        EX_3_OPEN,			// ?-? EX3開放
        EX_3_02_CLEAR,		        // ?-? 3-2クリア後
        EX_3_03_CLEAR,		        // ?-? 3-3クリア後
        EX_3_05_CLEAR,		        // ?-? 3-5クリア後
        EX_3_06_BOSS,		        // ?-? 3-6ボス戦時
        EX_3_06_CLEAR,		        // ?-? 3-6クリア後
        EX_3_09_CLEAR,		        // ?-? 3-9クリア後
        EX_3_10_BOSS,		        // ?-? 3-10ボス戦時
        EX_3_13_CLEAR,		        // ?-? 3-13クリア後
        EX_3_14_BOSS,		        // ?-? 3-14ボス戦時
        EX_3_14_CLEAR,		        // 3-14クリア後
        EX_3_15_BOSS,		        // ?-? 3-15ボス戦時
        EX_3_15_CLEAR,		        // ?-? 3-15クリア後
        EX_4_OPEN,			// ?-?EX4開放
        EX_4_03_CLEAR,		        // ?-?4-3クリア後
        EX_4_04_CLEAR,		        // ?-?4-4クリア後
        EX_4_07_CLEAR,		        // ?-?4-7クリア後
        EX_4_08_BOSS_BEFORE,	    // ?-?4-8ボス戦開始前
        EX_4_08_BOSS_AFTER,	        // ?-?4-8ボス戦終了後
        EX_4_08_CLEAR,		        // 4-8クリア後
        EX_4_10_CLEAR,		        // ?-?4-10クリア後
        EX_4_11_BOSS_BEFORE,	    // ?-?4-11ボス戦開始前
        EX_4_11_BOSS_AFTER,	        // ?-?4-11ボス戦終了後
        EX_4_11_CLEAR,		        // ?-?4-11クリア後
        EX_4_13_CLEAR,		        // ?-?4-13クリア後
        EX_4_14_BOSS_BEFORE,	    // ?-?4-14ボス戦開始前
        EX_4_14_BOSS_AFTER,	        // ?-?4-14ボス戦終了後
        EX_4_14_CLEAR,		        // ?-?4-14クリア後
        EX_4_15_BOSS_BEFORE,	    // ?-? 4-15ボス戦前 
        EX_4_15_BOSS_AFTER,	        // ?-? 4-15ボス戦後 
        EX_4_15_CLEAR,		        // ?-? 4-15クリア後 
        EX_5_OPEN,			// ?-?EX5開放
        EX_5_01_BOSS_BEFORE,	    // ?-? 5-1ボス戦前 
        EX_5_01_BOSS_AFTER,	        // ?-? 5-1ボス戦後 
        EX_5_01_CLEAR,		        // ?-? 5-1クリア後 
        EX_5_03_CLEAR,		        // ?-? 5-3クリア後 
        EX_5_05_CLEAR,		        // ?-? 5-5クリア後 
        EX_5_06_BOSS_AFTER,	        // ?-? 5-6ボス戦後
        EX_5_07_03_BOSS_AFTER,	    // ?-? 5-7-3ボス戦後 
        EX_5_07_04_BOSS_AFTER,	    // ?-? 5-7-4ボス戦後 
        EX_5_07_CLEAR,		        // ?-? 5-7クリア後 
        EX_5_08_BOSS_AFTER,	        // ?-? 5-8ボス戦後 
        EX_5_08_CLEAR,		        // ?-? 5-8クリア後 
        EX_5_09_BOSS_BEFORE,	    // ?-? 5-9ボス戦前 
        EX_5_09_BOSS_AFTER,	        // ?-? 5-9ボス戦後 
        EX_5_09_CLEAR,		        // ?-? 5-9クリア後 
        EX_5_10_BOSS_BEFORE,	    // ?-? 5-10ボス戦前 
        EX_5_10_BOSS_AFTER,	        // ?-? 5-10ボス戦後 
        EX_5_10_CLEAR,		        // ?-? 5-10クリア後 
        EX_5_12_CLEAR,		        // ?-? 5-12クリア後 
        EX_5_13_CLEAR,		        // ?-? 5-13クリア後 
        EX_5_14_BOSS_BEFORE,	    // ?-? 5-14ボス戦前 
        EX_5_14_BOSS_AFTER,	        // ?-? 5-14ボス戦後 
        EX_5_15_START,		        // ?-? 5-15入室時 
        EX_5_15_BOSS_BEFORE,	    // ?-? 5-15ボス戦前 
        EX_5_15_BOSS_AFTER,	        // ?-? 5-15ボス戦後 
        EX_5_15_CLEAR,		        // ?-? 5-15クリア後 
        /// <summary>
        /// Counting on from EX_1_07_OPEN at 33, EX_5_15_CLEAR is 101 and MAX is 102, one past the
        /// last step. MAX is declared before the aliases, and since those reuse existing values
        /// they do not move it.
        /// </summary>
        MAX,
        COMPLETE = EX_1_07_OPEN,
        // Names that callers from another version use, at the steps that mean the same here.
        NEWPLAYER_OPEN = HELPER_SELECT, RESULT = CARD_OPEN, BASIC_REWARD = CARD_OPEN, FIRST_DECK_SETTING = CARD_2, FIRST_DECK_SETTING_END = CARD_DECK,
        /// <summary>
        /// Each alias shares its target's number: NEWPLAYER_OPEN and HELPER_SELECT are both 11,
        /// RESULT and BASIC_REWARD both equal CARD_OPEN at 16, and END and CARD_EVOL_2 are both 26.
        /// With duplicate values, Enum.ToString and Enum.GetName may return any of the names that
        /// share a value.
        /// </summary>
        FRIEND_TUTORIAL = FRIEND_OPEN, END = CARD_EVOL_2, EVENT_GLASS = EVENT_BOSS, FIRST_DONE = COMPLETE
     }

    public enum RARITY : int
    {
        /// <summary>
        /// Numbered from NONE 0, so C is 1 and SS is 9, with each higher grade one above the last.
        /// </summary>
        NONE = 0,
        C,
        C_PLUS,
        B,
        B_PLUS,
        A,
        A_PLUS,
        S,
        S_PLUS,
        SS,
    }

    // GACHAメニューで使われる アニメーションIDでもある
    public enum GACHA_ID : int
    {
        /// <summary>
        /// Implicit numbering gives BOX 9 and PREMIUM_FRIEND 10 because DUMMY_0 and DUMMY_1 hold 7
        /// and 8. Inserting a member would shift every later ID.
        /// </summary>
        TUTORIAL = 0,
        FRIEND,
        CRYSTAL,
        CARD_10,
        EVENT,
        EVENT_10,
        FRIEND_10,
        DUMMY_0,
        DUMMY_1,
        BOX,
        PREMIUM_FRIEND
    }
    public const int GACHA_EXEC_COST_MATE = 200;
    /// <summary>
    /// Each ten-draw cost is ten single costs: here 2000 = 10 × 200, and CARD_10 and EVENT_10LEN
    /// are each 50 = 10 × 5.
    /// </summary>
    public const int GACHA_EXEC_COST_MATE_10 = 2000;
    public const int GACHA_EXEC_COST_CRYSTAL = 5;
    public const int GACHA_EXEC_COST_CARD_10 = 50;
    public const int GACHA_EXEC_COST_EVENT = 5;
    public const int GACHA_EXEC_COST_EVENT_10LEN = 50;
    public const int GACHA_EXEC_COST_BOX_POINT = 100;
    public const int GACHA_EXEC_COST_PREMIUM_FRIEND = 2000;

    
    // フレンドへのメッセージの最大文字数
    public const int FRIEND_MESSAGE_LENGTH_MAX = 512;

    // 招待コード時の最大文字数
    public const int INVITE_COSE_LENGTH_MAX = 8;

    // プロフィール時の最大文字数
    public const int PROFILE_COMMENT_LENGTH_MAX = 40;

    // ユーザー名の最大文字数
    public const int USER_NAME_LENGTH_MAX = 10;

	// アドバンスドログイン時の最大文字数
	public const int ADVANCED_EMAIL_LENGTH_MAX = 50;
	public const int ADVANCED_ANSWER_LENGTH_MAX = 50;
	public const int ADVANCED_PASSWORD_LENGTH_MAX = 16;
	/// <summary>
	/// Together with ADVANCED_PASSWORD_LENGTH_MAX this sets a password length range of 6 to 16
	/// characters.
	/// </summary>
	public const int ADVANCED_PASSWORD_LENGTH_MIN = 6;

    // サーバーIDキーの外だし
    public readonly static string SERVER_ID = "server_id";

    // ショップコンテナPrefabのリソースファイルパス指定の外だし
    public const string PREFABS_SHOP_CONTAINER = "Prefabs/Shop/ShopList";
}
