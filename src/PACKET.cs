using System.IO.Compression;

using UnityEngine;

using Ionic.Zlib;

	/// <summary>
	/// サーバーとのパケット中継で使用する
	/// パケットで使用する基盤クラス群です
	/// </summary>

public enum PACKET_TYPE
{
	/// <summary>
	/// Negative values mark a local failure on the Unity side rather than a real packet.
	/// </summary>
	ERROR_CONNECT_FAILED	= -1,	/// Unity側で通信できなくなった時に発生する
	NONE					=  0,
	REGISTER				=  1,	/// ゲーム起動時の事前準備で使用するパケットタイプ
	ACK						=  2,

	GROUP_BROAD_CAST		= 20,

	QUIZ_NETWORK			= 91,

	HEARTBEAT				= 1000,	/// Heartbeat用
}

/// <summary>
/// Values travel inside packets, so renumbering breaks agreement with the server.
/// </summary>
public enum PACKET_TYPE_DETAIL
{
	ERROR				= -1,	/// Unity側で通信できなくなった時に発生する 
	NONE				=  0,

	START_BATTLE		=  1,	/// バトル開始
	ATTACK_DAMAGE		=  2,	/// 攻撃ダメージ
	MEMBER_RAID_QUIZ	=  3,	/// 全員部屋　メンバークイズ
	DIED				=  4,	/// プレイヤー全員死亡
	CONTINUE			=  5,	/// 1P残機が残っていてコンテニュー決定
	GROUP_SHOUT			=  6,	/// グループ会話
	ANSWER_RAID_QUIZ	=  7,	/// レイドクイズ統合用
	SPECIAL_SKILL		=  8,	/// 必殺技が発動
	SYNC_ENEMY			=  9,	/// 敵の同期を送信
	SYNC_RAID_GAUGE		= 10,	/// クイズ終了後にゲージ増減を送信
	SYNC_RAID_TOTAL_ANSWER = 11,    /// クイズ終了後に合計回答数を送信
	RAID_QUIZ_START		= 12,    /// クイズ開始
	RAID_QUIZ_READY		= 13,    /// クイズ準備完了送信
	BATTLE_FINISH		= 14,
	ROOM_CLOSE			= 15,    /// テストプレイ文字を表示するためだけ
	PLAYER_DAMAGE		= 16,    /// プレイヤーのダメージ
	INIT_DATA			= 17,    /// 初期情報送信
	GENRE_SELECT		= 18,    /// ジャンル選択が使われました
	MEMBER_ANSWER		= 19,    /// メンバーが回答した
	SYNC_QUIZ_RESULT	= 20,    /// クイズ結果同期　回答結果次第では不要
	SS_PANEL_CHANGE		= 21,    /// SSインターバル計算の

	MEMBER_INFO			= 22,    /// メンバー情報を送信

	/// <summary>
	/// Values from here up are reserved for the server; client-sent details stay below.
	/// </summary>
	SERVER_PACKET_START_ID		= 100000,	/// この間からサーバーだけが使用できるパケット

	// サーバーアクセス
	MEMBER_LOGIN_STATUS	= 100003,	/// サーバーが送信必須のパケットだから、Statusの文字を追加しておこう

	// サーバーが送信
	SERVER_INIT			= 100004,		/// サーバーのみ送信

	// クライアント側で使用するステータス
	MEMBER_LOGIN_STATUS_LOCAL	= 100005,	/// プレイヤーフローが分かりやすくする用に追加

}
