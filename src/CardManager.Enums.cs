/*
 * Shared type definitions for the CardManager singleton's card screens: sound cues, slot numbering
 * for the deck, enhancement, evolution and sell screens, sort styles, and a generic two-argument
 * comparison delegate. The slot enums come in pairs. The *_POS enums number slots from 0, while
 * the *_SET enums reserve 0 for NONE, so the same slot is one higher in the set enum. For example,
 * SOZAI_1 is 1 in MIX_POS and 2 in MIX_SET.
 */
using UnityEngine;

//カード操作
//参照箇所多数のため、派生
public partial class CardManager : EL_Singleton<CardManager>
{
	//カード管理画面内でのサウンド
	public enum CARDMANAGER_SOUND
	{
		NONE = 0,
		OK,
		CANCEL,
		CARD_CATCH,
		CARD_SET,
		CARD_REMOVE,
		CARD_LIST_MOVE, //スクロール
		CARD_SELL,
		CARD_SORT,
	}

	//デッキ画面スロット数
	private enum DECK_POS
	{
		/// <summary>
		/// INVALID takes 0, so MAIN is 1 and SUB_4 is 5.
		/// </summary>
		INVALID = 0,
		MAIN, //リーダー
		SUB_1,
		SUB_2,
		SUB_3,
		SUB_4,
	}

	private enum Direction
	{
		Left,
		Right,
	}

	//進化・強化対象カードのパラメーター情報
	public enum EVOL_CARD_PARAM
	{
		NONE = 0,

		DECK, //デッキに編成済み
		FAVORITE, //お気に入り
	}

	//進化画面のステータス
	private enum EVOL_MODE_STATUS
	{
		BASE = 0,
		SOZAI,
	}

	//進化画面スロット数
	private enum EVOL_POS
	{
		BASE = 0,
		SOZAI_1,
		SOZAI_2,
		SOZAI_3,
		SOZAI_4,
		SOZAI_5,
		SOZAI_6,
		SOZAI_7,
		SOZAI_8,
		SOZAI_9,
		SOZAI_10,
	}

	//進化画面スロット名
	public enum EVOL_SET
	{
		NONE = 0,
		BASE,
		SOZAI_1,
		SOZAI_2,
		SOZAI_3,
		SOZAI_4,
		SOZAI_5,
		SOZAI_6,
		SOZAI_7,
		SOZAI_8,
		SOZAI_9,
		SOZAI_10,
	}
	
	//進化画面でのスロット選択時にチェック時の結果
	private enum EVOL_SUBMIT_ERROR_STATUS
	{
		OK = 0,

		NO_BASE,
		NO_EVOL,
		NO_SOZAI,
		NOCOMP_SOZAI,
		NO_MONEY,
		NO_MAXLV,
		BASE_ERROR,
		SOZAI_IN_DECK,
	}

	//カードのパラメータ用構造体
	private struct EvolCardParam
	{
		/// <summary>
		/// Pairs a card's unique ID with the flag (deck member or favorite) recorded for it.
		/// </summary>
		public CardManager.EVOL_CARD_PARAM type; //EVOL_CARD_PARAMタイプ
		public int uniqueID; //カードユニークID
	}
	
	private enum InType
	{
		DboxHeaderDeck = 0,
		DboxHeaderMix,
		DboxHeaderEvol,
		DboxHeaderSell,
	}
	
	private enum ListMoveParams
	{
		LIST_MOVE_PARAM_NONE = 0,
		LIST_MOVE_PARAM_TUTO_POWER1_DISP,
	}

	//強化（合成）画面のステータス
	private enum MIX_MODE_STATUS
	{
		BASE = 0,
		SOZAI,
	}

	//強化（合成）画面スロット数
	private enum MIX_POS
	{
		BASE = 0,
		SOZAI_1,
		SOZAI_2,
		SOZAI_3,
		SOZAI_4,
		SOZAI_5,
		SOZAI_6,
		SOZAI_7,
		SOZAI_8,
		SOZAI_9,
		SOZAI_10,
	}
	
	//強化（合成）画面スロット名
	public enum MIX_SET
	{
		NONE = 0,
		BASE,
		SOZAI_1,
		SOZAI_2,
		SOZAI_3,
		SOZAI_4,
		SOZAI_5,
		SOZAI_6,
		SOZAI_7,
		SOZAI_8,
		SOZAI_9,
		SOZAI_10,
	}

	private enum MiddleImageLoadType
	{
		LOAD_DECK = 0,
		LOAD_MIX,
		LOAD_EVOL,
		ICON,
	}

	//売却画面スロット数
	private enum SELL_POS
	{
		CARD_1 = 0,
		CARD_2,
		CARD_3,
		CARD_4,
		CARD_5,
		CARD_6,
		CARD_7,
		CARD_8,
		CARD_9,
		CARD_10,
	}

	//売却画面スロット名
	public enum SELL_SET
	{
		NONE = 0,
		CARD_1,
		CARD_2,
		CARD_3,
		CARD_4,
		CARD_5,
		CARD_6,
		CARD_7,
		CARD_8,
		CARD_9,
		CARD_10,
	}

	public enum SORT_STYLE
	{
		/// <summary>
		/// NONE (0) is the order that CardSortCtrl's new-arrival button requests. MAX (9) is not a
		/// sort style but the count that CardSortCtrl loops up to.
		/// </summary>
		NONE = 0,
		ATK,
		HP,
		COST,
		LV,
		ATTR,
		FAVORITE,
		RACE,
		RARITY,
		MAX,
	}
	
	//型パラメータのデリゲード専用宣言
	private delegate bool shellCompare<T>(T src, T dst);
}
