/*
 * Describes one enemy skill: id and name, a type and target stored as plain ints, a target count,
 * three attribute values, a parameter type, three parameters and a description. json2Skill and
 * ToJson use the same keys, so a skill written by ToJson can be read back. validateData requires
 * an id above zero.
 */
using UnityEngine;

public class EnemySkillData : AbstractData
{
	/// <summary>
	/// Default enum numbering applies: Recover is 0 and DamageBlock is 12, so the value 4 is
	/// StunPlayer.
	/// </summary>
	public enum Type
	{
		Recover,
		MultipleAttack,
		HPRatioAttack,
		WeakenAttribute,
		StunPlayer,
		SkillStunPlayer,
		Guard,
		AttackCounter,
		SkillCounter,
		ChargeUp,
		Poison,
		AttributeCritical,
		DamageBlock
	}

	public enum Target
	{
		Player,
		Enemy
	}

	public enum ParamType
	{
		None,
		Percent,
		Value
	}

	public int id;

	public string name;

	public int type;

	public int target;

	public int targetNum;

	public int fire;

	public int water;

	public int thunder;

	public int paramType;

	public int param1;

	public int param2;

	public int param3;

	public string description;

	public EnemySkillData()
	{
	}

	public void json2Skill(JSONObject jsonObject)
	{
		id = getJsonIntField(jsonObject, "id");
		name = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "name"));
		type = getJsonIntField(jsonObject, "type");
		target = getJsonIntField(jsonObject, "target");
		targetNum = getJsonIntField(jsonObject, "targetNum");
		// The JSON keys "attrFire", "attrWater" and "attrThunder" feed fire, water and thunder.
		fire = getJsonIntField(jsonObject, "attrFire");
		water = getJsonIntField(jsonObject, "attrWater");
		thunder = getJsonIntField(jsonObject, "attrThunder");
		paramType = getJsonIntField(jsonObject, "paramType");
		param1 = getJsonIntField(jsonObject, "param1");
		param2 = getJsonIntField(jsonObject, "param2");
		param3 = getJsonIntField(jsonObject, "param3");
		// description is read from the "info" key, and ToJson writes it back under that key.
		description = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "info"));
	}

	public JSONObject ToJson()
	{
		JSONObject jSONObject = new JSONObject(JSONObject.Type.OBJECT);
		jSONObject.AddField("id", id);
		jSONObject.AddField("name", name);
		jSONObject.AddField("type", type);
		jSONObject.AddField("target", target);
		jSONObject.AddField("targetNum", targetNum);
		jSONObject.AddField("attrFire", fire);
		jSONObject.AddField("attrWater", water);
		jSONObject.AddField("attrThunder", thunder);
		jSONObject.AddField("paramType", paramType);
		jSONObject.AddField("param1", param1);
		jSONObject.AddField("param2", param2);
		jSONObject.AddField("param3", param3);
		// name and description are written as currently stored, after the Unicode conversion
		// json2Skill applied on the way in.
		jSONObject.AddField("info", description);
		return jSONObject;
	}

	public void printSkillData()
	{
		Debug.Log("id: " + id + ", SkillName: " + name);
	}

	public override bool validateData()
	{
		if (id > 0)
		{
			return true;
		}
		return false;
	}
}
