//エラーダイアログの種類 (DialogManager.TYPE_*)
public class DIALOG_VERSION
{
	//リトライ付き (結果0でやめる、それ以外でリトライ)
	public const int NETWORK_ERROR_TYPE03 = DialogManager.TYPE_YESNO;
}
