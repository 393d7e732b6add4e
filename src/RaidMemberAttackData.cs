/*
 * Gathers damage entries from an attack packet, deserializing each element of the attack-damage
 * field into a RaidDamageInfo.
 */
using System.Collections.Generic;

public class RaidMemberAttackData : ReceiveDataBase
{
	/// <summary>
	/// ダメージリスト
	/// </summary>
	public List<RaidDamageInfo> damageList = new List<RaidDamageInfo>();

	public RaidMemberAttackData()
	{
	}

	public override void Deserialize(JSONObject jsonObj)
	{
		// Without the key the list is untouched; it is never cleared, so repeated calls append.
		if (jsonObj.HasField(WebSocketBase.PKT_K_ATK_DMG))
		{
			JSONObject dmgList = jsonObj.GetField(WebSocketBase.PKT_K_ATK_DMG);
			foreach (JSONObject item in dmgList.list)
			{
				RaidDamageInfo info = new RaidDamageInfo();
				info.Deserialize(item);
				damageList.Add(info);
			}
		}
	}
}
