/// <summary>
/// JSON用ラッパー
/// </summary>
public class RaidModelBase : WebSocketBase
{
	//! ルームID
	public int RoomID { get; set; }
	public int DBID { get; set; }

	public PACKET_TYPE_DETAIL PacketDetail { get; set; }

	//! メッセージ
	System.Collections.Generic.Dictionary<string, string> m_message = new System.Collections.Generic.Dictionary<string, string>();

	public System.Collections.Generic.Dictionary<string, string> message
	{
		get { return m_message; }
		set { m_message = value; }
	}

	/// <summary>
	/// Each Raid model adds its payload fields to obj first and then calls this, so the shared
	/// header is appended after the payload and the finished string is returned here, not by
	/// WebSocketBase.Serialize.
	/// </summary>
	public override string Serialize(JSONObject obj)
	{
		if (obj == null)
		{
			obj = new JSONObject(JSONObject.Type.OBJECT);
		}

		obj.AddField(PKT_K_ROOM_ID, RoomID);
		obj.AddField(PKT_K_DB_ID, DBID);
		obj.AddField(PKT_K_FROM_USER, FromID.ToString());

		// Recipients are joined with commas and no trailing separator: ToID [5, 7] gives "5,7", a
		// single id gives "5", an empty list sends an empty string.
		string val = string.Empty;
		for (int i = 0; i < ToID.Count; i++ )
		{
			val += ToID[i].ToString();
			if (i != ToID.Count - 1)
			{
				val += ",";
			}
		}
		obj.AddField( PKT_K_TO_USER, val );

		obj.AddField(PKT_K_SEQUENCE_NO, SeqNo);
		obj.AddField(PKT_K_IS_PROMISE, Promise);
		obj.AddField(PKT_K_PACKET_TYPE, (int)PacketType);
		obj.AddField(PKT_K_PACKET_TYPE_DETAIL, (int)PacketDetail);

		// Hybrid and ack fields are written only when set, so a receiver must read their absence
		// as off or zero.
		if (IsHybrid)
		{
			obj.AddField(PKT_K_HYBRID, 1);
		}

		if (AckNo > 0)
		{
			obj.AddField(PKT_K_ACK_ID, AckNo);
		}


		// Messages go into a nested object under the message key; an empty dictionary omits the
		// key.
		if (message.Count > 0)
		{
			JSONObject msg = new JSONObject(JSONObject.Type.OBJECT);

			foreach (string key in message.Keys)
			{
				msg.AddField(key,message[key]);
			}

			obj.AddField(PKT_K_MESSAGE, msg);
		}

		return obj.ToString();
	}
}
