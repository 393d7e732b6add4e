/// <summary>
/// Network error dialog kinds and buttons of the shop, as DialogManager's dialog types and results.
/// </summary>
public class NetworkErrorDialog
{
	public enum TYPE {
		RECEIVED_PURCHASE_ITEM_ICON = DialogManager.TYPE_OK,	// back only
		LIST_PURCHASE_ITEM = DialogManager.TYPE_YESNO,			// retry or back
	}
	public enum SELECT {
		BACK = DialogManager.RESULT_NO,
	}
}
