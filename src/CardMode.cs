//カード画面のモード (CardManager.CARD_MODE_*)
public enum CardMode
{
	SET = CardManager.CARD_MODE_SETDECK,
	MIX = CardManager.CARD_MODE_MIX,
	EVOL = CardManager.CARD_MODE_EVOL,
	SELL = CardManager.CARD_MODE_SELL,
}
