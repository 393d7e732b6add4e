//カード画面のモード (CardManager.GetMode() と比べるint)
public class cardMode
{
	public const int DECK = CardManager.CARD_MODE_SETDECK;
	public const int EVOL = CardManager.CARD_MODE_EVOL;
}
