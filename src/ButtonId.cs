//ダイアログで押されたボタン (DialogManager.RESULT_*)
public enum ButtonId
{
	Yes = DialogManager.RESULT_YES,
}
