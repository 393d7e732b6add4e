/*
 * A singleton card-screen controller that keeps the player's card list in m_cardInfoList and the
 * deck, mix, evolution and sell selections, and it loads each card's small icon and middle image
 * over the network in pages. Loading runs as a chain. CardManagerNetworkRequest_UserCardData
 * fetches the list, and DelegateUserCardList builds it. InitCardIconPage(true) then sets the load
 * window and calls CardManagerNetworkRequest_UserCardImageData_S for icons, which continues
 * through imageDelegate_S to either the deck middle-image loader or
 * CardManagerNetworkRequest_UserCardImageData_M2. Each loading step first drops textures outside
 * the kept set, then calls Resources.UnloadUnusedAssets. The window fields (m_loadImageTop,
 * m_loadImageNum, m_loadPageNext) must be set through setLoadImageRange before the chain starts,
 * and m_loadImageDelegate stored in the small-image step runs when the middle-image step has
 * nothing left to download.
 */
using System.Collections;
using System;

using UnityEngine;

//* CardManagerのクラス */
public partial class CardManager : EL_Singleton<CardManager>
{
	/* カードメニューモード選択 */
	public const int CARD_MODE_MENULIST = 0;
	public const int CARD_MODE_SETDECK = 1;
	public const int CARD_MODE_MIX = 2;
	public const int CARD_MODE_EVOL = 3;
	public const int CARD_MODE_SELL = 4;
	/// <summary>
	/// Each member takes its value from the matching int constant, so the enum and the int mode
	/// values can be compared after a cast; the member for the deck-setting mode is named PURGE.
	/// </summary>
	public enum CARD_MODE { MENULIST = CARD_MODE_MENULIST, PURGE = CARD_MODE_SETDECK, MIX = CARD_MODE_MIX, EVOL = CARD_MODE_EVOL, SELL = CARD_MODE_SELL }
	public enum CARD_TYPE { DOMINON = 0, JEWEL = 1, MYSTERY = 2 }

	/* 合成限界枚数 */
	private const int MIX_CARD_LIMIT = 9;

	/* スキルの無効値 */
	private readonly int SKILL_TYPE_INVALID = 29;

	/* 合成フォーカスレイヤー */
	private const float LAYER_5 = -200;
	/// <summary>
	/// Z positions returned by GetImageLayer; a lower layer number gives a larger z, from 300 for
	/// layer 0 down to -200 for layer 5.
	/// </summary>
	private const float LAYER_4 = -100;
	private const float LAYER_3 = 0;
	private const float LAYER_2 = 100;
	private const float LAYER_1 = 200;
	private const float LAYER_0 = 300;

	/* 限界枚数 */
	private const int DECK_CARD_LIMIT = 5;
	/// <summary>
	/// Also sizes the mix arrays, the evolution arrays and the middle-texture and race dump arrays,
	/// so mix and evolution both hold at most 9 entries.
	/// </summary>
	private const int EVOL_CARD_LIMIT = 9;
	private const int SELL_CARD_LIMIT = 10;

	// 中画像読み込みのDelegate
	private System.Action m_loadImageDelegate;
	private int m_cardPageMoveLR = 0;
	private bool m_touchLock = false;

	/// <summary>
	/// Icons are requested for this many list pages at once; with 15 cards per page a load window
	/// covers 60 cards.
	/// </summary>
	private readonly int LOAD_ICON_PAGES = 4;

	private GameObject cardsHitShadow;

	//* ドロップボックスヘッダーカード */
	private GameObject[] DropBoxHeaderfont;

	private GameObject DropBoxBackObj;

	private bool isCardSortInit = false;

	//* 通信アクションボタンの押下 */

	private bool CARDLIST_IsACTION = true;

	//* メニュー画面から進む場合の処理。 */

	private bool IsForMenuAction = false;

	/// <summary>
	/// Current screen mode, one of the CARD_MODE_* values; it is written only through SetMode.
	/// </summary>
	private int m_cardMode;

	public GameObject CardBack;

	private GameObject CardBackObj;

	public GameObject CardMenuList;

	private GameObject CMLobj;

	public GameObject CardMenuListContainer;

	private GameObject CMLContainerObj;

	public GameObject CardListCards;

	private GameObject CardListCardsObj;

	//* カードリストのカードデータ保存変数 */

	private GameObject[] m_cardListPage = new GameObject[2];

	/// <summary>
	/// Index 0 of m_cardInfoList is treated apart from the others: CheckIndex rejects it, and the
	/// load windows start at top + 1.
	/// </summary>
	private GameObject[] cards;

	private bool IsListMove = false;

	private int CardsLimit = 999;

	private int CardsCount = 0;

	//* カードリストのページ先頭番号(ページング制御をするための数。) */
	private int ListPage = 0;

	/// <summary>
	/// Page shown before the last move; the small-image loader keeps icons already read in the
	/// 60-card block that contains this page.
	/// </summary>
	private int m_prevListPage = 0; //前のページ番号

	//* カードリストのページング限界枚数。 */
	private int PageCardsLimit = 15;

	/// <summary>
	/// Key sent with the card list request; it is regenerated from the current time unless the
	/// caller asks to reuse it, as the retry path does.
	/// </summary>
	private int m_cardListHash = 0;

	//* カードリストのユーザが保有する金額 */
	private int UserMoney = 0;

	//* 進化素材のサムネイル */
	public Texture2D[] evol_sozai_textureArray = new Texture2D[8];

	private Texture2D[] evolafter_middle_textureArray = new Texture2D[1];

	private Texture2D[] evolafter_big_textureArray = new Texture2D[1];

	private Texture2D[] CardsMiddleTex_Dump = new Texture2D[EVOL_CARD_LIMIT];

	private int[] CardsRaceDump = new int[EVOL_CARD_LIMIT];

	// 中画像の再読み込み
	private System.Action m_retryLoadMiddleImage;

	//* カードリストのカードデータ保存変数 */
	public CardInfo[] m_cardInfoList;

	private int m_loadCardID = 0;
	private bool m_refreshIcon = false;
	private MiddleImageLoadType m_middleLoadType = MiddleImageLoadType.ICON;
	private TextureLocalCache m_mixBaseTexture = null;
	private TextureLocalCache m_evolBaseTexture = null;
	/// <summary>
	/// Deck image references are cleared in OnDestroy; the array holds one slot per deck position.
	/// </summary>
	private LocalTexture[] m_newDeckImage = new LocalTexture[DECK_CARD_LIMIT];
	//* 一覧でNEWを見せたカードのユニークID (画面を閉じる時に/card/newupdateで送る) */
	public System.Collections.Generic.List<int> m_shownNewCardIds = new System.Collections.Generic.List<int>();

	//* 進化退化ソートモードボタン (trueならソートする) */
	private bool IsSortStart = false;
	private bool m_isSortStart = false;

	//* 降順・昇順ボタン表示切替( trueなら昇順 ) */
	private bool m_ascending = true;

	private int m_sortMode = 0;
	private GameObject m_sortDialog;
	private GameObject m_pictBookMain;
	private GameObject m_exchangeMain;
	private bool m_isBackEnable = true;
	private GameObject[] dropbox_parts;
	private Vector3[] dropbox_pos_before;
	private Vector3[] dropbox_pos_after;
	private int dropbox_remove_pos;

	//* カードリストのページャーアローコンテナ */
	private GameObject PagerArrowL;
	private GameObject PagerArrowR;
	public GameObject PagerContainer;
	private GameObject PagerContainerObj;
	private PagerButtonContainer m_pagerContainerCtrl;

	//* 送信ボタンコンテナ */
	private GameObject SubmitButtonObj;
	private GameObject SubmitButtonGUIObj;

	public GameObject DropBox;
	private GameObject DropBoxObj;
	public GameObject DropBoxContainer;
	private GameObject DropBoxContainerObj;
	private GameObject[] DropBoxcards;
	private GameObject[] DropBoxcards_back;
	private GameObject[] Particles;
	private GameObject DropBoxArrowL;
	private GameObject DropBoxArrowR;

	/// <summary>
	/// Set true after the first full Init so later Init calls only reset the mode;
	/// setInitExec(false) makes the next Init rebuild the menu.
	/// </summary>
	private bool IstInitExec = false;

	/* ユーザーが保有しているカードデータリスト */
	private System.Collections.ArrayList userCardList = null;

	// 合成用の素材
	private System.Collections.ArrayList BeforeMixCardData = null;

	// 合成用のベースに成長したデータ
	private System.Collections.ArrayList AfterMixCardData = null;

	/// <summary>
	/// Index before the first card of the current load window; the load loops begin at this value +
	/// 1.
	/// </summary>
	private int m_loadImageTop;
	private int m_loadImageNum = 30;
	private bool m_loadPageNext = true;

	//* 次レベルカードデータ */
	private System.Collections.ArrayList afterlevelData = null;
	private Texture2D afterEvoltex_big = null;
	private Texture2D afterEvoltex_middle = null;

	/* 売却サウンドフラグ */
	private bool SELL_SOUND = false;

	private GameObject CardListBack_Obj;

	//*カード画面の送信ボタンのユーザーリプレース用 */
	private int m_submitButtonState = 0;

	//* 総合能力表示コンテナ */
	private GameObject param_text;
	private GameObject mix_exp_param_text;

	/* デッキカード番号 */
	private GameObject deck_num_text;

	/* 敵と差し替える画像の登録 */
	private bool IsRedTrans = false;

	//* GameSceneオブジェクト */
	private GameObject scene_obj = null;

	/* サブミットボタンとバックボタンの制御 */
	private bool IsSubmitAndBack;

	/* メニューモードが混ぜる画面かを判定する変数 */
	public int MenuModeDump = 0;

	/* カードリスト読み込みモード */
	private int m_loadMode;

	/* リストページ番号が切り替わった時に発動するアクション */
	private bool ListPageUpdate = false;
	private bool IsCardListMove = false;

	/* カードステータスウィンドウ */
	private GameObject cardStatusWindow;

	public Texture2D[] StatusView_textureArrayBig = new Texture2D[1];
	public Texture2D[] StatusView_textureArrayMiddle = new Texture2D[1];
	private int status_view_id = 0;

	/* チュートリアル用 */
	private bool IS_CARDSTATUSVIEW = false;

	private bool IsRendaSafe = false;

	/* カードドロップ移動 */
	public bool IsCardMove = false;

	/* ポップアップ時のパーティクル */
	public bool IsParticles = false;

	/* デッキのドロップボックスポジションセーブ */
	private Vector3 m_deckCardDropBoxPos;

	/* デッキ用パラメータ */
	private int m_curDeckNo = 0;
	/// <summary>
	/// Indexed as [deck number, slot], with MAX_DECK_LIMIT decks of DECK_CARD_LIMIT slots; each
	/// slot's cardID is compared with a card's unique id, not its master cardID.
	/// </summary>
	private LocalDeckSet[,] m_deckSet;
	private LocalDeckSet[] m_backupDeckSet = new LocalDeckSet[DECK_CARD_LIMIT];
	private int currentDeckLimit = 5;
	private GameObject[] m_deckCard = new GameObject[DECK_CARD_LIMIT];
	private GameObject[] subDeckCards = new GameObject[DECK_CARD_LIMIT];
	private GameObject subDropBoxContainerObj;
	private GameObject subDropBoxBackObj;
	private GameObject sub_param_text;
	private GameObject sub_deck_num_text;
	private bool isChangeing = false;   //連続で押せないようにするフラグ。

	private bool m_isLocalDeckChange = false;
	private bool m_isDeckCostOver = false;
	private int m_deckCostLimit;

	/* 進化用パラメータ  */
	private int[] EvolSet = new int[EVOL_CARD_LIMIT];
	private string[] beforeEvolCardsMiddleName_dump = new string[EVOL_CARD_LIMIT];
	private int[] EvolSetCardID = new int[EVOL_CARD_LIMIT];
	private int EvolBase_CardID = 0;
	private System.Collections.ArrayList EvolSozaiList_CardID;
	private int evol_base_cost = 0;
	private EvolCardParam[] EvolSetCardParam = new EvolCardParam[EVOL_CARD_LIMIT];
	public bool EVOL_IMAGE_LOAD_COMPLETE = false;
	private string after_evol_cardname = string.Empty;
	private int dump_evol_before_count = 0;
	private bool IsCardEvolEffect = false;
	private bool IS_EVOL_SUBMIT_OK = false;
	private bool Is_BEFORE_EVOL_IMAGE_MIDDLE_REQUEST = false;
	private bool BEFORE_EVOL_IMAGE_MIDDLE_COMPLETE = false;
	private bool AFTER_EVOL_IMAGE_MIDDLE_COMPLETE = false;
	private bool AFTER_EVOL_IMAGE_BIG_COMPLETE = false;
	private bool Is_AFTER_EVOL_IMAGE_BIG_REQUEST = false;
	private int m_evolCardID = 0;
	private string evolbigImagename_dump = string.Empty;
	private string evolMiddleImagename_dump = string.Empty;
	private int evol_subcount_full_dump = 0;

	/*
	* 進化判定用のparam双方向デリゲート
	* @see 本クラス
	*/
	private static Action<int> ni = null;

	/* 合成用のパラメータ */
	private int[] MixSet = new int[EVOL_CARD_LIMIT];
	/// <summary>
	/// Slot 0 of this array is compared with unique ids when the middle-image loader decides which
	/// images to keep.
	/// </summary>
	private int[] MixSetCardID = new int[EVOL_CARD_LIMIT];
	private int MixBase_CardID = 0;
	private System.Collections.ArrayList MixSozaiList_CardID;
	private int mix_base_cost = 0;
	private bool IsMixAction = false;
	private int subcount_dump = 0;
	private int mix_sozai_total_exp = 0;
	private int dump_mix_before_count = 0;
	public string[] beforeMixCardsMiddleName_dump = new string[EVOL_CARD_LIMIT];
	private int MIX_MODE = 0;

	/* 売却用のパラメータ  */
	private int[] SellSet = new int[SELL_CARD_LIMIT];
	/// <summary>
	/// Sized by SELL_CARD_LIMIT, so up to 10 cards can be selected for sale at once.
	/// </summary>
	private int[] SellSetCardID = new int[SELL_CARD_LIMIT];
	private System.Collections.ArrayList SellCardList_CardID;
	private bool IsSellAction = false;
	private int totalCardsSellPrice = 0;

	/// <summary>
	/// Resets the arrays, flags and limits to the same values their field initializers give;
	/// readonly fields such as SKILL_TYPE_INVALID and LOAD_ICON_PAGES may be assigned here because
	/// this is a constructor.
	/// </summary>
	public CardManager()
	{
		m_backupDeckSet = new LocalDeckSet[DECK_CARD_LIMIT];
		currentDeckLimit = 5;
		m_deckCard = new GameObject[DECK_CARD_LIMIT];
		subDeckCards = new GameObject[DECK_CARD_LIMIT];
		EvolSet = new int[EVOL_CARD_LIMIT];
		beforeEvolCardsMiddleName_dump = new string[EVOL_CARD_LIMIT];
		EvolSetCardID = new int[EVOL_CARD_LIMIT];
		EvolSetCardParam = new EvolCardParam[EVOL_CARD_LIMIT];
		after_evol_cardname = string.Empty;
		evolbigImagename_dump = string.Empty;
		evolMiddleImagename_dump = string.Empty;
		MixSet = new int[EVOL_CARD_LIMIT];
		MixSetCardID = new int[EVOL_CARD_LIMIT];
		beforeMixCardsMiddleName_dump = new string[EVOL_CARD_LIMIT];
		SellSet = new int[SELL_CARD_LIMIT];
		SellSetCardID = new int[SELL_CARD_LIMIT];

		CARDLIST_IsACTION = true;
		m_cardListPage = new GameObject[2];
		SKILL_TYPE_INVALID = 29;
		CardsLimit = 999;
		LOAD_ICON_PAGES = 4;
		PageCardsLimit = 15;
		evol_sozai_textureArray = new Texture2D[EVOL_CARD_LIMIT - 1];
		evolafter_middle_textureArray = new Texture2D[1];
		evolafter_big_textureArray = new Texture2D[1];
		CardsMiddleTex_Dump = new Texture2D[EVOL_CARD_LIMIT];
		CardsRaceDump = new int[EVOL_CARD_LIMIT];
		m_newDeckImage = new LocalTexture[DECK_CARD_LIMIT];
		m_isBackEnable = true;
		m_loadImageNum = 30;
		m_loadPageNext = true;

		StatusView_textureArrayBig = new Texture2D[1];
		StatusView_textureArrayMiddle = new Texture2D[1];
	}

	/// <summary>
	/// True while a page move started by CardList_NextPage or CardList_BackPage holds the touch
	/// lock.
	/// </summary>
	public bool isTouchLocked()
	{
		return m_touchLock;
	}

	/*
	* メニュー画面から進む場合の処理。
	*/

	public void MenuAction()
	{
		// Only sets the flag; nothing in this method acts on it.
		IsForMenuAction = true;
	}

	/*
	* カードの限界枚数を取得して設定する。
	*
	* @return カードの限界枚数
	*/

	public int setCardsLimit()
	{
		// Copies the player's current card maximum; until this runs, CardsLimit keeps its default
		// of 999.
		CardsLimit = EL_Singleton<PlayersStatus>.GetInstance().UserMaxCard;

		return CardsLimit;
	}

	/*
	* カードの現在数を呼び出す。
	*
	* @return カードの現在数
	*/

	public int getCardsCount()
	{
		return CardsCount;
	}

	/*
	* ユーザーの金額を呼び出す準備をする。
	*
	* @return ユーザの金額
	*/

	private int setUserMoney()
	{
		UserMoney = EL_Singleton<PlayersStatus>.GetInstance().Money;

		return UserMoney;
	}

	/*
	* 引数で渡された数値が配列の中に指定されているかどうか..
	*
	* @return OK = true  NG = false;
	*/

	public bool CheckIndex(int no)
	{
		// Rejects index 0 as well as any index at or past the end of the list, so a true result
		// means a non-base card that exists in the list.
		if (m_cardInfoList.Length <= no || no == 0)
		{ //配列圏外又はベース枚数が呼ばれた場合。
			return false;
		}

		return true;
	}

	/*
	* カードのUniqIDを呼び出す。
	*
	* @return カードのUniqID
	*/

	public int GetCardsUniqueID(int no)
	{
		// The getters that follow index m_cardInfoList directly and do no range check, so callers
		// should test the index with CheckIndex or isEnableIndex first.
		return m_cardInfoList[no].id;
	}

	/*
	* カードのTypeを呼び出す。
	*
	* @return カードのType
	*/

	public int GetCardsTypes(int no)
	{
		return m_cardInfoList[no].type;
	}

	/*
	* カードのRarityを呼び出す。
	*
	* @return カードのRarity
	*/

	public int GetCardsRaritys(int no)
	{
		return m_cardInfoList[no].rarity;
	}

	/*
	* カードのコストを呼び出す。
	*
	* @return カードのコスト
	*/

	public int getCardsCosts(int no)
	{
		return m_cardInfoList[no].cost;
	}

	/*
	* カードの種族を呼び出す。
	*
	* @return カードの種族
	*/

	public int GetCardsRace(int no)
	{
		return m_cardInfoList[no].race;
	}

	/*
	* カードのNEW表示フラグを呼び出す。
	*
	* @return カードのNEW表示フラグ
	*/

	public int getCardsNEWs(int no)
	{
		return m_cardInfoList[no].isNew;
	}


	/*
	* カードの獲得経験値を呼び出す。
	*
	* @return カードの獲得経験値
	*/

	public int getCardsNowLvExp(int no)
	{
		return m_cardInfoList[no].nowExp;
	}


	/*
	* カードの次のレベルまでの値を呼び出す。
	*
	* @return カードの次のレベルまでの値(累計)
	*/

	public int getCardsTotalExp(int no)
	{
		return m_cardInfoList[no].totalExp;
	}


	/*
	* カードの次のレベルまでの値を呼び出す。
	*
	* @return カードの次のレベルまでの値
	*/

	public int getCardsNextExp(int no)
	{
		return m_cardInfoList[no].nextExp;
	}


	/*
	* カードのレベルを呼び出す。
	*
	* @return カードのレベル
	*/

	public int getCardsLVs(int no)
	{
		return m_cardInfoList[no].nowLv;
	}


	/*
	* カードの最大レベルを呼び出す。
	*
	* @return カードの最大レベル
	*/

	public int getCardsMaxLVs(int no)
	{
		return m_cardInfoList[no].maxLv;
	}


	/*
	* カードの攻撃力を呼び出す。
	*
	* @return カードの攻撃力
	*/

	public int getCardsATKs(int no)
	{
		return m_cardInfoList[no].attack;
	}


	/*
	* カードの体力を呼び出す。
	*
	* @return カードの体力
	*/

	public int getCardsHPs(int no)
	{
		return m_cardInfoList[no].nowHp;
	}


	/*
	* カードのお気に入り情報を呼び出す。
	* 
	* @return カードのお気に入り情報
	*/
	public int getCardsFavorite(int no)
	{
		return m_cardInfoList[no].favorite;
	}



	/*
	* カードのスキルの種類情報を呼び出す。
	*
	* @return カードのスキルの種類情報
	*/

	public int GetCardsSkillTypes(int no)
	{
		return m_cardInfoList[no].skillTypeSP;
	}

	/*
	* 進化後のキャラクターのキャラクターIDを呼び出す。
	*
	* @return 進化後のキャラクターのキャラクターID
	*/

	public int getCardsEvolNextID(int no)
	{
		return m_cardInfoList[no].evolNextID;
	}


	/*
	* このキャラのどの段階まで、進化出来るかのデータの呼び出し。
	*
	* @return このキャラのどの段階まで、進化出来るかのデータ
	*/

	public int getCardsEvolMax(int no)
	{
		return m_cardInfoList[no].evolMax;
	}


	/*
	* このキャラが幾つ目の進化形なのかのデータの呼び出し。
	*
	* @return キャラが幾つ目の進化形なのかのデータ
	*/

	public int getCardsEvolNum(int no)
	{
		return m_cardInfoList[no].evolNo;
	}


	/*
	* このキャラが進化した後のキャラクター名を呼び出す。
	*
	* @return 進化後のキャラクターの名前
	*/

	public string getCardsBreedName(int no)
	{
		return m_cardInfoList[no].breedName;
	}


	/*
	* 進化先カード情報のデータの呼び出し。 //evolParam
	*
	* @return 進化先カード情報のデータ
	*/
	//cardParam.evolParam : card_m にある 進化先カード情報
	public int getCardsEvolPalam(int no)
	{
		return m_cardInfoList[no].evolParam;
	}

	/*
	 * このキャラが的に売却することができるかを取得する
	 * @return このキャラが的に売却することができるか
	 */
	public int getCardsSellPalam(int no)
	{
		return m_cardInfoList[no].sellParam;
	}

	/*
	* 合成先カード情報のデータの呼び出し。
	*
	* @return 合成先カード情報のデータ
	*/

	public int getCardsMixParam(int no)
	{
		return m_cardInfoList[no].mixParam;
	}


	/*
	*  @return カードのデッキ順序
	*/
	public int GetDeckParam(int no)
	{
		// Returns the card's order in the deck selected by m_curDeckNo, so the result changes when
		// the current deck number changes.
		return m_cardInfoList[no].getDeckOrder(m_curDeckNo);
	}

	/// <summary>
	/// Compares unique ids against every card of every saved multi-deck set, which costs decks ×
	/// slots per call; the loaders call it once per card in the list.
	/// </summary>
	public bool GetIsInDeck(int no)
	{
		CardInfo card = m_cardInfoList[no];
		var userDeckList = EL_Singleton<GameManager>.GetInstance().GetUserMultiDeckData();

		foreach (var deck in userDeckList)
		{
			foreach (var deckCard in deck)
			{
				if (card.id == deckCard.id)
				{
					return true;
				}
			}
		}
		return false;
	}

	/*
	* 引数で渡された数値が配列の中に指定されているかどうか..
	*
	* @return OK = true  NG = false;
	*/
	public bool isEnableIndex(int no)
	{
		// Unlike CheckIndex, this accepts index 0 and tests only the upper bound.
		return m_cardInfoList.Length > no;
	}

	/*
	* 次レベルまでの値を呼び出す。
	*
	* @return 次レベルまでの値
	*/

	private int getNextRestExp(int no)
	{
		int nextRestExp = 0;

		// At maximum level each of the three exp helpers returns 0 instead of a difference. For
		// example, with nowExp 200, totalExp 320 and nextExp 500, the results are 180 here, 120
		// from getNextTotalExp and 300 from getNextMaxExp.
		if (getCardsLVs(no) < getCardsMaxLVs(no))
		{
			nextRestExp =
			m_cardInfoList[no].nextExp
			- m_cardInfoList[no].totalExp;
		}

		return nextRestExp;
	}

	private int getNextTotalExp(int no)
	{
		int nextTotalExp = 0;

		if (getCardsLVs(no) < getCardsMaxLVs(no))
		{
			nextTotalExp =
			m_cardInfoList[no].totalExp
			- m_cardInfoList[no].nowExp;
		}

		return nextTotalExp;
	}

	/*
	*
	* 次レベルに必要な経験値を呼び出す。
	*
	*/

	private int getNextMaxExp(int no)
	{
		int nextMaxExp = 0;

		if (getCardsLVs(no) < getCardsMaxLVs(no))
		{
			nextMaxExp = 
			m_cardInfoList[no].nextExp 
			- m_cardInfoList[no].nowExp;
		}

		return nextMaxExp;
	}

	/*
	* カードの降順、昇順（ソート）状態を呼び出す。
	*
	* @return カードの降順、昇順（ソート）状態
	*/

	private bool getSortButton()
	{
		return m_isSortStart;
	}
	/*
	* カードの降順、昇順（ソート）ボタンを外部から押すときに呼び出す。
	*
	* @return カードの降順、昇順（ソート）状態
	*/
	public void setSortButton(bool isSort)
	{
		m_isSortStart = isSort;
	}

	/*
	* カードマネージャーの戻るボタンの可不可を返す
	*
	* @return カードマネージャーの戻るボタンの可不可
	*/

	public bool getIsBackOk()
	{
		return m_isBackEnable;
	}

	/// <summary>
	/// Releases the textures of non-deck cards, clears cached image references, and sends the ids
	/// of cards shown as NEW to the server with no callback, so the reply is not handled.
	/// </summary>
	private
	void OnDestroy()
	{
		ReleaseAllTexture();
		for (int i = 0; i < m_newDeckImage.Length; ++i)
		{
			m_newDeckImage[i] = null;
		}
		m_mixBaseTexture = null;
		m_evolBaseTexture = null;
		if (m_shownNewCardIds.Count > 0)
		{
			NetworkRequestManager.GetInstance().requestCardNewTagUpdate(m_shownNewCardIds, null);
		}
	}
	/// <summary>
	/// デッキに入っているカード以外のTextureを全て解放する
	/// </summary>
	public void ReleaseAllTexture()
	{
		// Nothing is released when the card list has never been loaded.
		if (userCardList == null) return;

		// Collects the master cardID of every card placed in any slot of any local deck, by
		// matching each slot's unique id against the card list.
		System.Collections.ArrayList _deckID = new System.Collections.ArrayList();
		for (int j = 0; j < MAX_DECK_LIMIT; ++j)
		{
			for (int i = 0; i < DECK_CARD_LIMIT; ++i)
			{
				LocalDeckSet dp = m_deckSet[j, i];

				// カード情報を探す
				for (int k = 0; k < m_cardInfoList.Length; ++k)
				{
					// Only the first matching list entry is taken; slots whose id matches no card
					// add nothing.
					if (m_cardInfoList[k].id == dp.cardID)
					{
						_deckID.Add(m_cardInfoList[k].cardID);
						break;
					}
				}
			}
		}

		// Cards are compared by master cardID, so every copy of a card that sits in a deck keeps
		// its textures as well.
		foreach (UserCardData userCard in userCardList)
		{
			bool check = false;
			if (userCard == null) continue;
			for (int i = 0; i < _deckID.Count; ++i)
			{
				if (userCard.cardId == (int)_deckID[i])
				{
					check = true;
					break;
				}
			}
			if (check) continue;
			userCard.ReleaseAllTexture();
		}
	}

	/// <summary>
	/// Logs the requested index, then returns the texture at that index.
	/// </summary>
	public Texture2D getMiddleTexDump(int in_num)
	{
		Debug.Log("in_num : " + in_num.ToString());
		return CardsMiddleTex_Dump[in_num];
	}

	public int getCardsRaceDump(int in_num)
	{
		return CardsRaceDump[in_num];
	}

	/*
	* フォーカスのレイヤーをセット
	*
	*/
	public float GetImageLayer(int in_layerLevel)
	{
		// Levels outside 0 to 5 return 0, which is the same z as LAYER_3; for example, level 2
		// returns 100.
		float layer = 0;

		if (in_layerLevel == 0) layer = LAYER_0;
		if (in_layerLevel == 1) layer = LAYER_1;
		if (in_layerLevel == 2) layer = LAYER_2;
		if (in_layerLevel == 3) layer = LAYER_3;
		if (in_layerLevel == 4) layer = LAYER_4;
		if (in_layerLevel == 5) layer = LAYER_5;

		return layer;
	}

	public void setInitExec(bool _param)
	{
		IstInitExec = _param;
	}

	/*
	 * CardManagerの初期化。
	 */
	public void Init()
	{
		// Both paths end by refreshing the sell parameters, hit shadows, money, card limit and
		// deck cost limit, so these values are current each time the screen opens.
		Debug.Log("CardManager Init");
		// Frees assets left unreferenced by the previous screen before new objects are created.
		Resources.UnloadUnusedAssets();
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.BGM.Main);

		// The full build runs only once until IstInitExec is reset.
		if (IstInitExec == false)
		{
			// Starts on the player's main deck; GetDeckParam and other deck code read m_curDeckNo.
			m_curDeckNo = EL_Singleton<GameManager>.GetInstance().GetMainDeckNo();
			IstInitExec = true;

			// 左右の矢印ボタンを見えるようにする
			EL_Singleton<GameManager>.GetInstance().InvokeTopMenu(true);
			// リストを全てリセット
			LocalDeckChangeParamClear();

			// Any list container or drop box left from an earlier visit is destroyed before the
			// menu container is instantiated again.
			CardList_Destroy();
			DropBox_Destroy();

			SetMode(CARD_MODE_MENULIST);
			Debug.Log("Mode:" + GetMode());

			CMLContainerObj = (GameObject)Instantiate(CardMenuListContainer);
			CMLContainerObj.transform.position = base.gameObject.transform.position;
			CMLContainerObj.transform.parent = base.gameObject.transform;

			/* リストの背景 */
			if (CardBackObj == null)
			{
				// The background is created only once and kept across Init calls, placed at z 400
				// so it sits behind the layers used by GetImageLayer.
				CardBackObj = (GameObject)Instantiate(CardBack);
				CardBackObj.transform.position = new Vector3(base.gameObject.transform.position.x, base.gameObject.transform.position.y, 400);
				CardBackObj.transform.parent = base.gameObject.transform;
			}

			createMenu();

			EL_Singleton<CardTutorial>.GetInstance().TutorialStartCheck();
		}
		else
		{
			SetMode(CARD_MODE_MENULIST);
		}
		// Runs on both paths, so any sell selection from before is discarded whenever Init is
		// called.
		SellParamInit();
		DeleteCardsHitShadow();

		setUserMoney();
		setCardsLimit();
		setDeckCostLimit();
	}

	/// <summary>
	/// Changes only the stored mode; it does not touch any displayed objects.
	/// </summary>
	private void SetMode(int in_mode)
	{
		m_cardMode = in_mode;
	}

	public int GetMode()
	{
		return m_cardMode;
	}


	/*
	* カードリストのページング限界枚数の算出。
	*
	* return カードリストのページング限界枚数(ページ)
	*/
	public int GetPagerLimit()
	{
		// Above DECK_CARD_LIMIT cards the count is reduced by one. Both operands are ints, so the
		// division truncates before Mathf.Ceil is applied: 40 cards become 39 / 15 = 2.
		int count = getCardsCount();
		if (getCardsCount() > DECK_CARD_LIMIT) --count;
		float limit = Mathf.Ceil(count / PageCardsLimit);
		int pageLimit = (int)limit;
		return pageLimit;
	}

	/* 2015.08.08 ページ送り専用メソッド 引数はホントにいらない */
	public void CardList_NextPage()
	{
		// The lock is set before the page move starts; isTouchLocked reports it to callers.
		m_touchLock = true;
		setListPage(GetPagerLimit());
		movePageNext(1);
	}

	/* 2015.08.08 ページ送り専用メソッド 引数はホントにいらない */
	public void CardList_BackPage()
	{
		// Jumps to the first page; apart from the page number, the steps match CardList_NextPage.
		m_touchLock = true;
		setListPage(0);
		movePageNext(0);
	}

	/*
	* リスト画面の物を全て破棄する
	*/
	private void CardList_Destroy()
	{
		Destroy(CMLContainerObj);
	}

	/// <summary>
	/// Must run before CardManagerNetworkRequest_UserCardImageData_S, which reads these three
	/// fields, and before M2, which reads them as well.
	/// </summary>
	private void setLoadImageRange(int top, int num, bool isNext)
	{
		m_loadImageTop = top;
		m_loadImageNum = num;
		m_loadPageNext = isNext;
	}
	/*
	* カードリストのページャー用カードテクスチャの読込。
	*
	*/
	public void InitCardIconPage(bool isLoad = false)
	{
		// The stored page is clamped to the last page index given by GetPagerLimit.
		int page = ListPage > GetPagerLimit() ? GetPagerLimit() : ListPage;
		if (isLoad)
		{
			// With isLoad, the list is sorted first, so the load window covers cards in their
			// displayed order.
			sortObject();
			isCardSortInit = true;

			//次以降の読み込む画像を設定する
			setLoadImageRange((page / LOAD_ICON_PAGES) * LOAD_ICON_PAGES * 15, PageCardsLimit * LOAD_ICON_PAGES, true);
			CardManagerNetworkRequest_UserCardImageData_S(GoCardListInit);
		}
		else
		{
			/* 左右対称にさせる */
			if (page % 2 == 0)
			{
				// The two page objects alternate: for an even page, slot 0 shows that page and
				// slot 1 the next one, each starting at page × 15.
				setCardIconPage(0, page * 15);
				setCardIconPage(1, (page + 1) * 15);
			}
			else
			{
				// For an odd page, slot 0 shows the page before it and slot 1 the page itself.
				// Slot 0 is moved to x -600 and slot 1 to x 0. For example, page 3 puts cards from
				// 30 in slot 0 and from 45 in slot 1.
				setCardIconPage(0, (page - 1) * 15);
				setCardIconPage(1, page * 15);

				m_cardListPage[0].transform.localPosition = new Vector3(-600, m_cardListPage[0].transform.localPosition.y, m_cardListPage[0].transform.localPosition.z);
				m_cardListPage[1].transform.localPosition = new Vector3(0, m_cardListPage[1].transform.localPosition.y, m_cardListPage[1].transform.localPosition.z);
			}
		}
	}

	/*
	* カードリストのユーザーカードデータリスト常設用データを呼び出す。
	*
	* @param isCreateKey カードリストのHashを新規に作成するか。
	*/


	public void CardManagerNetworkRequest_UserCardData(bool isCreateKey = true)
	{
		// カードデータ読み込み済み
		if (!CARDLIST_IsACTION)
		{
			// The list was already fetched once, so the screen is rebuilt from held data with no
			// request.
			GoCardListInit();
			InitCardIconPage();
		}
		else
		{
			if (isCreateKey)
			{
				// A new key is made from the hash of the current time; when isCreateKey is false,
				// the last key is reused.
				m_cardListHash = System.DateTime.Now.GetHashCode();
			}
			// The result arrives in DelegateUserCardList.
			NetworkRequestManager.GetInstance().requestUserCardList(AbstractNetworkAction.userId, m_cardListHash, DelegateUserCardList);
		}
	}

	/*
	* カードデータリストのset。
	*
	*/
	private void DelegateUserCardList(int result, System.Collections.ArrayList list)
	{
		// A negative result is an error code and opens the network error dialog.
		if (result < 0)
		{
			// A dialog answer of 0 moves to the FATAL scene; any other answer resends the request
			// with the same hash.
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DIALOG_VERSION.NETWORK_ERROR_TYPE03, result, (int _result) =>
			{
				if (_result == 0)
				{
					EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
				}
				else
				{
					CardManagerNetworkRequest_UserCardData(false);
				}
			});
		}
		else
		{
			Debug.Log("|--DelegateUserCardList--|");
			// Cleared on success, so later calls to CardManagerNetworkRequest_UserCardData reuse
			// the held list.
			CARDLIST_IsACTION = false;

			NetWorkRequestDelegateToUserCardListSet(list);

			UserCardData_Set();

			// Passing true sorts the list and starts icon loading with GoCardListInit as the final
			// callback.
			InitCardIconPage(true);
			Debug.Log("Ccount:" + getCardsCount());
		}
	}

	/* カードリストのユーザーカード画像データを呼び出す。 ガベージコレクション[small]*/
	private void
 CardManagerNetworkRequest_UserCardImageData_S(System.Action _func)
	{
		// 最初に不必要な画像を破棄
		System.Collections.ArrayList isAlreadyRelate = new System.Collections.ArrayList();
		// 読み込み予定リストに格納
		System.Collections.ArrayList nextDownData = new System.Collections.ArrayList();
		// 現在使用しているカードリストに格納（破棄対象から防ぐ）
		System.Collections.ArrayList nextInfoData = new System.Collections.ArrayList();

		// Local copies of the window fields are read once at the start; the stored delegate runs
		// at the end of the middle-image step.
		int loadImageTop = m_loadImageTop;
		int loadImageNum = m_loadImageNum;
		m_loadImageDelegate = _func;

		// 今すでに読み込み済みの物を格納
		if (m_cardInfoList != null)
		{
			// Records the master cardIDs that already have an icon, so cards in the window can
			// reuse them instead of downloading again.
			for (int i = 0; i < m_cardInfoList.Length; i++)
			{
				if (m_cardInfoList[i].smallTex != null)
				{
					isAlreadyRelate.Add(m_cardInfoList[i].cardID);
				}
			}
		}

		// 画像を保持すべきかどうかを探す
		for (int i = 0; i < m_cardInfoList.Length; i++)
		{
			// 現在デッキに登録されているか判定
			bool inDeck = GetIsInDeck(i);

			// A card is kept, or queued for download, when it is in a saved deck or has a nonzero
			// mix, sell or evolution parameter.
			if (inDeck || m_cardInfoList[i].mixParam != 0 || m_cardInfoList[i].sellParam != 0 || m_cardInfoList[i].evolParam != 0)
			{
				if (m_cardInfoList[i].smallTex != null) //デッキに入っている、素材になっているカードは必要
				{
					nextInfoData.Add(m_cardInfoList[i].cardID);

				}
				else
				{
					// Every user card with this master cardID is queued, so duplicate copies each
					// add an entry.
					foreach (UserCardData userCard in userCardList)
					{
						if (m_cardInfoList[i].cardID == userCard.cardId)
						{
							nextDownData.Add(userCard);
						}
					}
				}
			}
			else
			{
				// 継続してデッキにないか確認する
				for (int j = 0; j < DECK_CARD_LIMIT; ++j)
				{
					// Also keeps cards that are placed in any local deck slot even when they are
					// not in a saved deck.
					for (int deckNo = 0; deckNo < MAX_DECK_LIMIT; ++deckNo)
					{
						if (m_deckSet[deckNo, j].cardID == m_cardInfoList[i].id)
						{
							if (m_cardInfoList[i].smallTex != null) //デッキに入っている可能性があるカードは必要
							{
								nextInfoData.Add(m_cardInfoList[i].cardID);
							}
							else
							{
								foreach (UserCardData userCard in userCardList)
								{
									if (m_cardInfoList[i].cardID == userCard.cardId)
									{
										nextDownData.Add(userCard);
									}
								}
							}
						}
					}
				}
			}
		}

		/*
		 * 前ページで読んでいたカードは先読みを抑えて保持する
		 * make20150506-08: 前回取得種から読み込むように
		 */
		int prevTop = (m_prevListPage / LOAD_ICON_PAGES) * LOAD_ICON_PAGES * PageCardsLimit;
		// The previous 60-card block is kept. For example, m_prevListPage 5 gives prevTop 60 and
		// prevEnd 120, so indices 61 to 120 keep the icons they already have.
		int prevEnd = prevTop + (PageCardsLimit * LOAD_ICON_PAGES);
		if (prevEnd > 0)
		{
			// Adds only cards that already have an icon, skipping any cardID already in the keep
			// list.
			for (int i = prevTop + 1; i < prevEnd + 1 && i < m_cardInfoList.Length; ++i)
			{
				bool check = false;
				// もう存在したら捨てられないように
				// 読まれたのは保持
				if (m_cardInfoList[i].smallTex != null)
				{
					for (int j = 0; j < nextInfoData.Count; ++j)
					{
						if (m_cardInfoList[i].cardID == (int)nextInfoData[j])
						{
							check = true;
							break;
						}
					}
					if (!check)
					{
						nextInfoData.Add(m_cardInfoList[i].cardID);
					}
				}
			}
		}

		// m_loadImageTop より下1ページの画像情報を取るか
		for (int i = loadImageTop + 1, j = 0; i < m_cardInfoList.Length && j < loadImageNum; i++, j++)
		{
			// スモールグループに既に含まれていないか
			bool check = false;
			// A cardID already in the keep list, or one that already has an icon, is not
			// downloaded again; an existing icon is added to the keep list.
			for (int k = 0; k < nextInfoData.Count; k++)
			{
				if (m_cardInfoList[i].cardID == (int)nextInfoData[k])
				{
					check = true;
					break;
				}
			}

			for (int k = 0; k < isAlreadyRelate.Count; k++)
			{
				if (m_cardInfoList[i].cardID == (int)isAlreadyRelate[k])
				{
					nextInfoData.Add(m_cardInfoList[i].cardID);

					check = true;
					break;
				}
			}

			if (check) continue;

			// Only the first user card with a matching master cardID is queued, and its id is
			// marked as kept.
			foreach (UserCardData userCard in userCardList)
			{
				// カードリスト側に入っている物・ないで場合分け
				if (m_cardInfoList[i].cardID == userCard.cardId)
				{
					nextDownData.Add(userCard);
					nextInfoData.Add(m_cardInfoList[i].cardID);
					break;
				}
			}
		}

		/* カードリストのユーザーカード画像データを探す */
		if (m_cardInfoList != null)
		{
			// Releases the icon reference of every list entry whose cardID is not in the keep
			// list.
			for (int i = 0; i < m_cardInfoList.Length; ++i)
			{
				bool check = false;
				if (m_cardInfoList[i].smallTex == null)
				{
					continue;
				}

				for (int j = 0; j < nextInfoData.Count; ++j)
				{
					if (m_cardInfoList[i].cardID == (int)nextInfoData[j])
					{
						check = true;
						break;
					}
				}

				if (!check)
				{
					m_cardInfoList[i].smallTex = null;
				}
			}
		}

		// Does the same for the user card data, so no reference is left and UnloadUnusedAssets can
		// free the texture.
		foreach (UserCardData userCard in userCardList)
		{
			// アイコンは持っておくものリストにあるか
			bool check = false;
			for (int i = 0; i < nextInfoData.Count; ++i)
			{
				if (userCard.cardId == (int)nextInfoData[i])
				{
					check = true;
					break;
				}

			}
			if (!check)
			{
				userCard.smallTexture = null;
			}
		}

		// Runs after all icon references are dropped; running it earlier would leave those
		// textures loaded.
		Resources.UnloadUnusedAssets();

		// The response is handled by imageDelegate_S; with nothing to download, the same follow-up
		// runs at once.
		if (nextDownData.Count > 0)
		{
			NetworkRequestManager.GetInstance().requestUserCardImage(nextDownData, 0, imageDelegate_S);
		}
		else
		{
			// Mix, evolution, sell and deck-setting modes load middle images through
			// loadMiddleImageDeck; all other modes go on to the paged middle-image loader.
			setSmallImageToCardDataList();
			if (m_loadMode == CARD_MODE_MIX || m_loadMode == CARD_MODE_EVOL || m_loadMode == CARD_MODE_SELL)
			{
				loadMiddleImageDeck();
			}
			else if (m_loadMode == CARD_MODE_SETDECK)
			{
				loadMiddleImageDeck();
			}
			else
			{
				CardManagerNetworkRequest_UserCardImageData_M2();
			}
		}
	}

	/// <summary>
	/// Receives the status of the small-image download, then continues the chain in the same way as
	/// the no-download branch of CardManagerNetworkRequest_UserCardImageData_S.
	/// </summary>
	public void imageDelegate_S(int status)
	{
		Debug.Log("imageDelegate_S:" + status);
		if (status < 0)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DIALOG_VERSION.NETWORK_ERROR_TYPE03, status, (int _result) =>
			{
				if (_result == 0)
				{
					EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
				}
				else
				{
					// The retry always uses GoCardListInit as the completion callback, whatever
					// callback the first request stored.
					CardManagerNetworkRequest_UserCardImageData_S(GoCardListInit);
				}
			});
		}
		else
		{
			// Copies the downloaded icons into the list before choosing the middle-image path by
			// m_loadMode.
			setSmallImageToCardDataList();
			if (m_loadMode == CARD_MODE_MIX || m_loadMode == CARD_MODE_EVOL || m_loadMode == CARD_MODE_SELL)
			{
				loadMiddleImageDeck();
			}
			else if (m_loadMode == CARD_MODE_SETDECK)
			{
				loadMiddleImageDeck();
			}
			else
			{
				CardManagerNetworkRequest_UserCardImageData_M2();
			}
		}
		Debug.Log("IMAGEDELEGATE HANDLING: " + status);
	}
	/// <summary>
	/// カードリストに必要な画像を読み込む
	/// </summary>
	private void setSmallImageToCardDataList()
	{
		// Goes through the user cards in order, so the first copy of a card that has an icon
		// supplies it to the others.
		for (int i = 0; i < userCardList.Count; ++i)
		{
			UserCardData userCard = userCardList[i] as UserCardData;

			//少なくとも必要な物が取れているか
			if (userCard.smallTexture != null)
			{
				//カードリストに情報を設定
				for (int k = 0; k < m_cardInfoList.Length; ++k)
				{
					if (userCard.cardId == m_cardInfoList[k].cardID)
					{
						// Every list entry with the same master cardID receives the texture, not
						// only the first match.
						m_cardInfoList[k].smallTex = userCard.smallTexture;
					}
				}

				//テクスチャが取れた場合に同じカードを探して設定する
				for (int j = i + 1; j < userCardList.Count; ++j)
				{
					// Later copies that share the cardId and have no icon get the same texture, so
					// one download serves all of them.
					UserCardData nextUserCard = userCardList[j] as UserCardData;
					if (nextUserCard == null) continue;
					if (nextUserCard.smallTexture != null) continue;
					if (nextUserCard.cardId != userCard.cardId) continue;
					nextUserCard.smallTexture = userCard.smallTexture;
				}
			}
		}
	}

	/// <summary>
	/// 中画像を4枚づつ読み込む処理
	/// isNext == falseだと先読み
	/// </summary>
	private void CardManagerNetworkRequest_UserCardImageData_M2()
	{
		// カードリストの数値
		int loadImageTop = m_loadImageTop;
		// Works out a range of list indices whose middle images are kept along with the new
		// window. Cards in a deck, and cards in slot 0 of the evolution or mix selection, are also
		// kept.
		int loadImageNum = m_loadImageNum;

		// 保持しておく
		int keepStart;
		int keepNum;

		// 次ページダウンロード
		// 前ページ先読み
		if (m_loadPageNext)
		{
			// Forward move: the kept range ends at the window top. For example, top 60 and num 60
			// give keepStart 0 and keepNum 60, so indices 0 to 60 are kept.
			keepStart = Mathf.Max(loadImageTop - loadImageNum, 0);
			keepNum = (keepStart + loadImageNum) < loadImageTop ? keepStart + loadImageNum : loadImageTop - keepStart;
		}
		else
		{
			// Backward move: the kept range is the block after the window. For example, top 60 and
			// num 60 keep indices 120 to 180.
			keepStart = loadImageTop + loadImageNum;
			keepNum = keepStart + loadImageNum;
		}

		// 今すでに読み込み済みの物を格納
		System.Collections.ArrayList isAlreadyRelate = new System.Collections.ArrayList();
		// Collects deck cards that have no middle image yet, so they are downloaded together with
		// the window.
		System.Collections.ArrayList nextNoDataInDeck = new System.Collections.ArrayList();
		if (m_cardInfoList != null)
		{
			// Middle images outside the kept range are released, except for deck cards and slot 0
			// of the evolution or mix selection. Evolution slot 0 is compared with the master
			// cardID, and mix slot 0 with the unique id.
			for (int i = 0; i < m_cardInfoList.Length; i++)
			{
				// カードリストの動作範囲にいるなら読み込んだ物を保持
				if (keepStart <= i && i <= keepNum && m_cardInfoList[i].middleTex != null)
				{
					isAlreadyRelate.Add(m_cardInfoList[i].cardID);
				}
				else
				{
					// デッキにあるなら保持 make20150319-06
					if (GetIsInDeck(i) ||
						(EvolSetCardID[0] == m_cardInfoList[i].cardID) ||
						(MixSetCardID[0] == m_cardInfoList[i].id))
					{
						continue;
					}
					// Clearing the reference here lets the following UnloadUnusedAssets free the
					// texture.
					m_cardInfoList[i].middleTex = null;
				}
			}
		}

		// User cards already in the kept set are skipped; the rest lose their middle image unless
		// they are in a deck or in slot 0 of the evolution or mix selection.
		foreach (UserCardData userCard in userCardList)
		{
			bool check = false;
			// すでに読み込んでいる画像だったらスルー
			for (int i = 0; i < isAlreadyRelate.Count; i++)
			{
				if (userCard.cardId == (int)isAlreadyRelate[i])
				{
					check = true;
					break;
				}
			}

			if (check) continue;

			if (userCard.deckOrder == 0 &&
				(EvolSetCardID[0] != userCard.cardId) &&
				(MixSetCardID[0] != userCard.id))
			{
				userCard.middle2Texture = null;
			}
			else if (userCard.deckOrder != 0 && userCard.middle2Texture == null)
			{
				// A card with a nonzero deckOrder but no middle image is queued for download.
				nextNoDataInDeck.Add(userCard);
			}
		}

		// 次ページロードで取得済みの画像を集める
		System.Collections.ArrayList isAlreadyLoadList = new System.Collections.ArrayList();
		// Cards in the window that already have a middle image, together with the kept set, form
		// the list of images that are not requested again.
		for (int i = loadImageTop + 1, j = 0; i < m_cardInfoList.Length && j < loadImageNum; i++, j++)
		{
			// 中画像がdataにあったら
			if (m_cardInfoList[i].middleTex != null)
			{
				// 中画像取得済み
				isAlreadyLoadList.Add(m_cardInfoList[i].cardID);
			}
		}
		// Merging the kept ids here means one lookup covers both the window and the kept range.
		for (int i = 0; i < isAlreadyRelate.Count; i++)
		{
			isAlreadyLoadList.Add((int)isAlreadyRelate[i]);
		}

		// 通信を呼び出すかどうか
		System.Collections.ArrayList notHaveMiddleImageIDList = new System.Collections.ArrayList();
		System.Collections.ArrayList notHaveMiddleImageList = new System.Collections.ArrayList();
		// Queues the first user card for each master cardID in the window that has no image, and
		// the id list prevents the same cardID from being queued twice.
		for (int i = loadImageTop + 1, j = 0; i < m_cardInfoList.Length && j < loadImageNum; i++, j++)
		{
			bool check = false;
			for (int k = 0; k < notHaveMiddleImageIDList.Count; k++)
			{
				if (m_cardInfoList[i].cardID == (int)notHaveMiddleImageIDList[k])
				{
					check = true;
					break;
				}
			}

			for (int k = 0; k < isAlreadyLoadList.Count; k++)
			{
				if (m_cardInfoList[i].cardID == (int)isAlreadyLoadList[k])
				{
					check = true;
					break;
				}
			}
			if (check) continue;

			foreach (UserCardData userCard in userCardList)
			{
				// アイコンは無い状態
				if (m_cardInfoList[i].cardID == userCard.cardId)
				{
					notHaveMiddleImageList.Add(userCard);
					notHaveMiddleImageIDList.Add(m_cardInfoList[i].cardID);
					break;
				}
			}
		}

		// Deck cards lacking an image are added only when their cardId is not already queued.
		for (int i = 0; i < nextNoDataInDeck.Count; ++i)
		{
			bool check = true;
			for (int j = 0; j < notHaveMiddleImageList.Count; ++j)
			{
				if (((UserCardData)notHaveMiddleImageList[j]).cardId == ((UserCardData)nextNoDataInDeck[i]).cardId)
				{
					check = false;
					break;
				}
			}
			if (!check) continue;
			notHaveMiddleImageList.Add((UserCardData)nextNoDataInDeck[i]);
			notHaveMiddleImageIDList.Add(((UserCardData)nextNoDataInDeck[i]).cardId);
		}

		// Frees the textures released above before the download starts.
		Resources.UnloadUnusedAssets();
		if (notHaveMiddleImageList.Count > 0)
		{
			// The retry delegate points back at this method, so a failed download can run the
			// whole selection again.
			m_retryLoadMiddleImage = CardManagerNetworkRequest_UserCardImageData_M2;
			NetworkRequestManager.GetInstance().requestUserCardImage(notHaveMiddleImageList, 3, imageDelegate_M2);
		}
		else
		{
			//読み込み済み画像の制御
			/* カードリスト用画像の設定 */
			setMiddleImageToCardDataList();
			// When nothing needs downloading, the images are placed into the list and the callback
			// stored by the small-image step runs; a null callback is skipped.
			if (m_loadImageDelegate != null) m_loadImageDelegate();
		}
	}
}
