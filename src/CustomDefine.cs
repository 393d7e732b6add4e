/// <summary>
/// Shared result values of the area screen's windows.
/// </summary>
public class CustomDefine
{
	// A window closed on a network error, without a choice (negative, as a cancel).
	public const int SELECTED_RESULT_ERROR = -1;
	// The player's Yes in a tutorial choice dialog.
	public const int SELECTED_RESULT_CUSTOM = DialogManager.RESULT_YES;
}
