/// <summary>
/// Button layouts and results of the message dialog, as DialogManager's dialog types and results.
/// </summary>
public class MessageDialog
{
	public static class DialogButtonType {
		public const int ONE = DialogManager.TYPE_OK;
		public const int SELECT_YESNO = DialogManager.TYPE_YESNO;
	}
	public enum SELECT_TYPE {
		BUTTON_YES = DialogManager.RESULT_YES,
	}
}
