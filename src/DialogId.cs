//ダイアログの種類 (DialogManager.TYPE_*)
public enum DialogId
{
	/// <summary>
	/// Each member equals its DialogManager type constant, so casting a DialogId to int gives that
	/// type.
	/// </summary>
	Close = DialogManager.TYPE_OK,
	YesNo = DialogManager.TYPE_YESNO,
}
