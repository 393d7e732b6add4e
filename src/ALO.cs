//カードメニューの定数
public class ALO
{
	//チュートリアル段階 (PlayersStatus.GetTutorialId() の Consts.TUTORIAL_ID と同じ値で比べる)
	public enum TUTORIALID
	{
		CARD_MENU_VIEW_IN = (int)Consts.TUTORIAL_ID.CARD_DECK,	//デッキ編成へ進ませる段階からデッキボタン
		CARD_MENU_VIEW_POWERUP_BTN = (int)Consts.TUTORIAL_ID.CARD_POWERUP,	//強化ボタン
		/// <summary>
		/// Shares its value with CARD_MENU_VIEW_POWERUP_BTN, so one switch cannot have both as case
		/// labels.
		/// </summary>
		CARD_MENU_VIEW_POWERUP_REPOT_2 = (int)Consts.TUTORIAL_ID.CARD_POWERUP,	//これより後で進化・図鑑ボタン
		CARD_MENU_VIEW_POWERUP_RESULT_BACKBTN = (int)Consts.TUTORIAL_ID.CARD_SALE,	//強化結果から戻った後
	}

	//requestUsingCrystal の種類 (ShopMainはカード所持数アップに2を渡す)
	public class CONSUMPTION_CRISTAL
	{
		public const int CARD_LIMIT_UP = 2;
	}
}
