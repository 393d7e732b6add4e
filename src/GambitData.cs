/*
 * Describes one battle gambit rule as a target, a condition, an action, an interval, a count and a
 * value. json2GambitData reads it from JSON and ToJson writes it back under the same keys, so the
 * two round-trip. The enums are stored as ints.
 */
using UnityEngine;

public class GambitData : AbstractData {

	/// <summary>
	/// Enum values are saved as ints, so reordering members changes what stored data means. Max
	/// ends each enum and equals the count of real members, which is 8 here.
	/// </summary>
	public enum Actions
	{
		NextAnd = 0,
		NextOr,
		Attack,
		Skill_Target_Skill,
		Skill_Target_Skill_AI,
		SKill_Target_AI,
		AttackSingle,
		AttackAll,
		Max
	}

	public enum Conditions
	{
		AliveRandom = 0,
		HP_Equal_100per,
		HP_Less_75per,
		HP_Less_50per,	
		HP_Less_25per,
		HP_Max_Value,
		HP_Min_Value,
		Attr_Fire,
		Attr_Water,
		Attr_Thunder,
		Attr_Good,
		Attr_Bad,
		AliveAll,
		All,
		Max
	}

	public enum Target
	{
		Mine = 0,
		Other,
		Friend,
		FriendAndMe,
		Prev,
		Max
	}

	public GambitData.Target target = GambitData.Target.Mine;
	public GambitData.Conditions condition = GambitData.Conditions.AliveRandom;
	public GambitData.Actions action = GambitData.Actions.Attack;
	public int actionInterval = 0;
	public int actionCount = 0;
	public int value = 0;


    // メソッド

    public GambitData(){

	}

	override public bool validateData()
	{
		return true;
	}

	public void json2GambitData(JSONObject json)
	{
		// A missing key defaults to 0, i.e. Mine, AliveRandom and NextAnd, not the field
		// initialisers such as Attack. An out-of-range int is cast without any check.
		this.target = (GambitData.Target)json.GetInt( "Target", 0 );
		this.condition = (GambitData.Conditions)json.GetInt( "Condition", 0 );
		this.action = (GambitData.Actions)json.GetInt( "Action", 0 );
		this.actionInterval = json.GetInt( "ActionInterval", 0 );
		this.actionCount = json.GetInt( "ActionCount", 0 );
		this.value = json.GetInt( "Value", 0 );
	}

	public JSONObject ToJson()
	{
		// The keys here must match those read in json2GambitData for saved rules to load back.
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);

		json.AddField( "Target", (int)this.target );
		json.AddField( "Condition", (int)this.condition );
		json.AddField( "Action", (int)this.action );
		json.AddField( "ActionInterval", this.actionInterval );
		json.AddField( "ActionCount", this.actionCount );
		json.AddField( "Value", this.value );
		return json;
	}
}
