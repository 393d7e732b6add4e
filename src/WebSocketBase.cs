using UnityEngine;

/// <summary>
/// WebSocket 基底クラス
/// </summary>
[System.Serializable]
public class WebSocketBase
{
	public static CLIENT_TYPE GetClientType()
	{
#if UNITY_IOS
		return CLIENT_TYPE.IOS;
#else
		return CLIENT_TYPE.ANDROID;
#endif
	}

	public enum CLIENT_TYPE
	{
		NONE = 0,
		ANDROID = 1,
		IOS = 2,
	}

	public long FromID { get; set; }	//!< 送信者
	public PACKET_TYPE PacketType { get; set; }
	public int SeqNo { get; set; }
	public int Promise { get; set; }
	public bool Resent { get; set; }
	public bool IsHybrid { get; set; }
	public float LastTime { get; set; }
	public CLIENT_TYPE ClientType { get; set; }
	public string Version { get; set; }

	public int UniqueID { get; set; }

	/// <summary>
	/// このパケットに対するレスポンス
	/// 0	：	レスポンスなし
	/// 0以上：	以目の応答に対する応答とみなす
	/// </summary>
	public int AckNo { get; set; }

	//! 受信者
	private System.Collections.Generic.List<long> m_toID = new System.Collections.Generic.List<long>();

	public System.Collections.Generic.List<long> ToID
	{
		get { return this.m_toID; }
	}

	/// <summary>
	/// オブジェクトをJSON文字列にシリアライズして返す
	/// </summary>
	public virtual string Serialize(JSONObject obj)
	{
		Debug.Log("Warining... Send Base Packet Data.");

		if (obj == null)
		{
			obj = new JSONObject(JSONObject.Type.OBJECT);
		}

		obj.AddField(PKT_K_FROM_USER, FromID.ToString());

		string val = string.Empty;
		for (int i = 0; i < ToID.Count; i++)
		{
			val += ToID[i].ToString();
			if (i != ToID.Count - 1)
			{
				val += ",";
			}
		}
		obj.AddField(PKT_K_TO_USER, val);

		obj.AddField(PKT_K_SEQUENCE_NO, SeqNo);
		obj.AddField(PKT_K_IS_PROMISE, Promise);
		obj.AddField(PKT_K_PACKET_TYPE, (int)PacketType);

		if (IsHybrid)
		{
			obj.AddField(PKT_K_HYBRID, 1);
		}

		if (AckNo > 0)
		{
			obj.AddField(PKT_K_ACK_ID, AckNo);
		}

		return obj.ToString();
	}

	/// <summary>
	/// パケット
	/// </summary>
	public const string PKT_K_FROM_USER = "f";					//!< 送信者
	public const string PKT_K_LOGIN_TINE = "ut";				//!< 親が送信したログイン時間
	public const string PKT_K_TO_USER = "t";					//!< 受信者
	public const string PKT_K_PACKET_TYPE = "c";				//!< パケットの種類
	public const string PKT_K_SEQUENCE_NO = "s";				//!< シーケンス番号
	public const string PKT_K_IS_PROMISE = "p";					//!< パケット保証フラグ
	public const string PKT_K_IS_RETRY = "r";					//!< リトライ実行中フラグ
	public const string PKT_K_CLIENT_TYPE = "ct";				//!< クライアントタイプ
	public const string PKT_K_APP_VER = "apv";					//!< アプリケーションバージョン
	public const string PKT_K_LAST_TIME = "lt";					//!< 最終更新時間
	public const string PKT_K_ACK_ID = "ack";					//!< レスポンス番号

	public const string PKT_K_HYBRID = "h";                     //!< ハイブリッドフラグ

	
	public const string PKT_K_ROOM_ID = "g";					//!< ルームID

	public const string PKT_K_DB_ID = "db";						//!< ユーザID

	public const string PKT_K_MESSAGE = "bdy";					//!< メッセージ本文

	public const string PKT_K_ATK_DMG = "ad";                   //!< 攻撃ダメージ送信
	public const string PKT_K_SUB_ID = "sid";					//!< セルユーザのサブ番号
	public const string PKT_K_CONTINUE = "co";					//!< 継続確認

	public const string PKT_K_LOGIN_STATUS = "ls";				//!< ログインステータス
	public const string PKT_K_MEMBER_QUIZ = "mq";				//!< クルーがクイズに回答したかどうか
	public const string PKT_K_RAID_QUIZ_NO = "rqn";				//!< クイズNO
	public const string PKT_K_RAID_QUIZ_IS_START = "rqs";       //!< クイズが開始されたかどうか
	public const string PKT_K_RAID_QUIZ_IS_ANSWER = "rqa";      //!< 「みんな」がクイズに回答し終わったかどうか
	public const string PKT_K_RAID_QUIZ_COLLECT_NUM = "rqcn";	//!< クイズ正解回数
	public const string PKT_K_RAID_QUIZ_MEMBER_LIST = "rqm";	//!< クイズに答えたメンバーリスト
	public const string PKT_K_RAID_QUIZ_GAUGE = "rqg";			//!< クイズゲージ
	public const string PKT_K_ENEMY_HP = "eh";								//!< 敵のHP
	public const string PKT_K_ENEMY_AILMENT = "ea";							//!< 敵の状態異常

	public const string PKT_K_SHOUT_TYPE = "st";                //!< 鼓舞の種類

	public const string PKT_K_SS_TYPE = "sst";                  //!< 奥義の種類


	public const string PKT_K_SS_PANEL_ATTR1 = "sspat1";        //!< パネルの属性1
	public const string PKT_K_SS_PANEL_ATTR2 = "sspat2";        //!< パネルの属性2
	public const string PKT_K_SS_PANEL_ATTR3 = "sspat3";        //!< パネルの属性3
	public const string PKT_K_SS_PANEL_ATTR4 = "sspat4";        //!< パネルの属性4

	public const string PKT_K_SS_PARAM_1 = "ssp1";              //!< スキルパラメータ1

	public const string PKT_K_IS_DEAD = "di";                   //!< 死亡したかどうか

	public const string PKT_K_USER_LIST = "r_ul";				//!< ユーザーマスタリスト
	public const string PKT_K_GENRE_NO = "r_gn";				//!< ジャンルNO
	public const string PKT_K_SELECT_LIST = "r_sl";				//!< ジャンル選択リスト
	public const string PKT_K_ANSWER_NO = "r_an";				//!< クイズ回答ジャンルNO
	public const string PKT_K_MEMBER_STATE = "r_ms";			//!< メンバーの状態

	public const string PKT_K_PACKET_TYPE_DETAIL = "d";			//!< パケットのType
}
