using UnityEngine;

/// <summary>
/// Base of the card screen's parts; Category names the card manager's modes.
/// </summary>
public class EditCardBase : MonoBehaviour
{
	public enum Category
	{
		Menu = CardManager.CARD_MODE_MENULIST,
		Decks = CardManager.CARD_MODE_SETDECK,
		Mix = CardManager.CARD_MODE_MIX,
		Evol = CardManager.CARD_MODE_EVOL,
		Sell = CardManager.CARD_MODE_SELL,
	}
}
