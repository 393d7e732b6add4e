//カード画面の定数 (出撃モード、チュートリアルモード)
public class CARD_MANAGER
{
	//CardManager.SetLoadMode に渡す CardManager.CARD_MODE_*
	public enum SORTIE
	{
		DECK = CardManager.CARD_MODE_SETDECK,
		MIX = CardManager.CARD_MODE_MIX,
		EVOL = CardManager.CARD_MODE_EVOL,
		SELL = CardManager.CARD_MODE_SELL,
	}

	//CardTutorial.setCardTutorialMode に渡すモード (CardManagerが2001/2003と比べる)
	public enum CARD_TUTORIAL_MODE
	{
		TUTORIAL_MODE_POWERUP = 2001,
	}
}
