namespace Game {
/// <summary>
/// エラークラス
/// 追加時は Utils.GetServerErrorMessage() にも追加を行う
/// </summary>
public class Error {
	/// <summary>
	/// All values are zero or negative; NONE is 0. Every entry must also be added to
	/// Utils.GetServerErrorMessage().
	/// </summary>
	public enum Code {

		// 該当なし
		NONE		            = 0,

		// データエラー
		INVALID_REWARD_DATA	            = -1112,    // 報酬データが不正				

		// 通信・画像関係のエラー
		DUNGEON_DATA_RECV_FAILED 	    = -1113,    // ダンジョンデータ受信失敗
		/// <summary>
		/// The image receive errors run from -1114 to -1121, one number for each way a request can
		/// be specified or fail.
		/// </summary>
		IMAGE_RECV_FAILED_BY_ARRAY	    = -1114,    // 画像受信失敗（配列指定）

		IMAGE_RECV_FAILED_BY_PATH	    = -1115,    // 画像受信失敗（パス指定）
		IMAGE_RECV_FAILED_BY_OBJECT	    = -1116,    // 画像受信失敗（オブジェクト指定）
		INVALID_OPERATION_SHUFFLEMENU	= -1117,    // メニューセル0以下、オブジェクト0以下でシャッフル 

		IMAGE_RECV_FAILED_BY_PATH_SUCCESSIVELY = -1118,

		IMAGE_RECV_FAILED_NOT_FOUND = -1119,   //配列の中身がnullの場合の専用エラー        

		IMAGE_RECV_FAILED_NULL_PATH = -1120,     //パスがnullの場合の専用エラー

		IMAGE_CACHE_FAILED    = - 1121,  //イメージのキャッシュに失敗した場合の専用エラー

        /// <summary>
        /// The environment check codes use the -2100 range, one for each kind of check.
        /// </summary>
        CHEAT_ROOTED 			    = -2101,		// rootedチェックエラー
        CHEAT_JAILBROKEN 		    = -2102,		// jailbrokenチェックエラー
        CHEAT_ON_BLUESTACKS 	    = -2103,		// bluestacksチェックエラー
        CHEAT_HAS_SUPERUSER 	    = -2104,		// superuserチェックエラー
		CHEAT_HAS_DEVICEFAKER		= -2105,		// devicefakerチェックエラー
		CHEAT_HAS_MEMSPECTOR		= -2106,		// memspectorチェックエラー
		CHEAT_HAS_GAMECIH			= -2107,		// gamecihチェックエラー
		

		/// <summary>
		/// The broad result codes are in steps of ten thousand, away from the small specific codes.
		/// </summary>
		RESULT_DATAERROR		    = -20000,	    // データエラー
		RESULT_SERVERERROR		    = -10000,	    // サーバエラー

		// ネットリクエストステータス
		NETWORKREQUESTSTATUS_SYSTEMERROR	    = -50000,   // システムエラー
		NETWORKREQUESTSTATUS_VERSIONERROR	    = -60000,   // バージョンエラー
		NETWORKREQUESTSTATUS_IMAGENOTFOUNDERROR	= -70000,   // 画像データ取得失敗
		NETWORKREQUESTSTATUS_DECRYPTIONERROR	= -80000,   // 復号エラー

		// タイムアウト
		NETWORKREQUESTSTATUS_TIMEOUT		        = -100000,   // 通信タイムアウト
        // NULLExceptionの場合
        NETWORKREQUESTSTATUS_NULL_EXCEPTION         = -50001    // 接続NULL例外エラー      


	}
};


} // namespace
