/// <summary>
/// Sends a member's answer number and, when atkData holds damage entries, the serialized damage
/// list in the same packet, followed by the base routing fields.
/// </summary>
public class RaidMemberAnswerModel : RaidModelBase
{
	public RaidMemberAnswerData data = new RaidMemberAnswerData();
	public RaidMemberAttackData atkData = new RaidMemberAttackData();

	public RaidMemberAnswerModel()
	{
	}

	public override string Serialize(JSONObject obj)
	{
		if (obj == null)
		{
			obj = new JSONObject(JSONObject.Type.OBJECT);
		}

		// 回答データ
		obj.AddField(PKT_K_ANSWER_NO, data.answerNo);

		// An empty list leaves the attack-damage key out entirely instead of sending an empty
		// container.
		if (atkData.damageList.Count > 0)
		{
			JSONObject dmgList = new JSONObject(JSONObject.Type.OBJECT);
			foreach (RaidDamageInfo info in atkData.damageList)
			{
				dmgList.Add(info.Serialize());
			}
			obj.AddField(PKT_K_ATK_DMG, dmgList);
		}

		return base.Serialize(obj);
	}
}
