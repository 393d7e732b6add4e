// The card screen's mode names that the CardManager parts use bare.
public partial class CardManager
{
	//カード画面のモード (CardManager.CARD_MODE_*)
	public enum CardMode
	{
		SET = CARD_MODE_SETDECK,
		MIX = CARD_MODE_MIX,
		EVOL = CARD_MODE_EVOL,
		SELL = CARD_MODE_SELL,
	}

	//カード画面のモード (GetMode() と比べるint)
	public class cardMode
	{
		public const int DECK = CARD_MODE_SETDECK;
		public const int EVOL = CARD_MODE_EVOL;
	}
}
