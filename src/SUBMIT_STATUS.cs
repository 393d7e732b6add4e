//カード画面の決定ボタンの状態 (初期値0は未設定)
public enum SUBMIT_STATUS
{
	NOSET = 0,
	OK = 1,
}
