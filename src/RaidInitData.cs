/*
 * Collects genre-selection entries from an init packet: each element of the user list becomes a
 * Selector whose member id is parsed from a string field, and Selector.Serialize writes that id
 * back as a string under the same key for RaidInitModel to send.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RaidInitData : ReceiveDataBase
{
	/// <summary>
	/// ジャンル選択リスト
	/// </summary>
	public List<Selector> genreSelectList = new List<Selector>();

	public RaidInitData()
	{
	}

	public override void Deserialize(JSONObject jsonObj)
	{
		// ユーザデータのデシリアライズ
		if (jsonObj.HasField(WebSocketBase.PKT_K_USER_LIST))
		{
			ArrayList list = jsonObj.GetField(WebSocketBase.PKT_K_USER_LIST).list;
			foreach (JSONObject obj in list)
			{
				Selector info = new Selector();
				// long.Parse throws when an element lacks this field or holds a non-numeric
				// string.
				info.memberID = long.Parse(obj.GetString(WebSocketBase.PKT_K_SELECT_LIST, string.Empty));

				// The list is not cleared first, so deserializing twice appends to the earlier
				// entries.
				genreSelectList.Add(info);
			}
		}
	}


	/// <summary>
	/// ジャンル選択クラス
	/// </summary>
	public class Selector
	{
		public long memberID;

		public Selector()
		{
		}

		public JSONObject Serialize()
		{
			JSONObject obj = new JSONObject(JSONObject.Type.OBJECT);
			obj.AddField(WebSocketBase.PKT_K_SELECT_LIST, memberID.ToString());

			return obj;
		}
	}
}
