/*
 * Parses a damage update: a current HP value and, when "memberResult" is present, one DamageInfo
 * per array element that pairs a user id with that user's "addDamage".
 */
using System.Collections;
using System.Collections.Generic;

public class DefenceRecvDamageData : AbstractData
{
	public class DamageInfo
	{
		public int userID;

		public int damage;

		public DamageInfo()
		{
		}
	}

	public int currentHP;

	public List<DamageInfo> damageList = new List<DamageInfo>();

	public DefenceRecvDamageData()
	{
	}

	public override void json2Data(JSONObject obj)
	{
		currentHP = getJsonIntField(obj, "currentHp");
		if (obj.HasField("memberResult"))
		{
			// damageList is never cleared, so parsing a second object into the same instance
			// appends after the earlier entries.
			ArrayList list = obj.GetField("memberResult").list;
			foreach (JSONObject item in list)
			{
				DamageInfo damageInfo = new DamageInfo();
				damageInfo.userID = getJsonIntField(item, "userId");
				damageInfo.damage = getJsonIntField(item, "addDamage");
				damageList.Add(damageInfo);
			}
		}
	}

	public override bool validateData()
	{
		return true;
	}
}
