/*
 * Extends CardData with an enemy's battle stats, an optional skill and AI, and raid settings, all
 * filled by json2Card from one JSON object. Several stat keys live in mutable static strings,
 * which changeVariableNameForEnemyData rewrites to short names when the short JSON format is in
 * use. Because these fields are static, the rewrite carries over to every later parse. A missing
 * current HP or current turn is derived from the base values, and the starting turn is randomised
 * unless the player is a defender.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyData : CardData
{
	public const int TARGET_SINGLE = 2;

	public const int TARGET_ALL = 3;

	public int id;

	public int level;

	public int hp;

	public int attack;

	public int turn;

	public int target;

	public int currentHp;

	public int currentTurn;

	public Enemy.Status status;

	public EnemySkillData skill;

	public EnemyAIData ai;

	// RAID
	public int raidAtkSec;

	public string raidModelName;

	public List<string> raidModelTexList = new List<string>();

	public int raidEnemyType;

	public int raidPenalty;

	public int raidToFaintCount;

	public int raidFaintTime;

	public float raidFaintDamage;

	/// <summary>
	/// Raid keys are readonly instance strings, so the short-name swap never touches them.
	/// </summary>
	private readonly string RAID_ATK_TIME = "atkTiming";

	private readonly string RAID_ENEMY_TYPE = "cprType";

	private readonly string RAID_MODEL_NAME = "cprModel";

	private readonly string RAID_TEX_NAME = "cprTex";

	private readonly string RAID_PENALTY = "cprMsPn";

	private readonly string RAID_TO_FAINT_COUNT = "cprToFntCnt";

	private readonly string RAID_FAINT_TIME = "cprFntTm";

	private readonly string RAID_FAINT_DAMAGE = "cprFntDmg";

	/// <summary>
	/// These are public static rather than const so they can be replaced with short names at run
	/// time.
	/// </summary>
	public static string LEVEL = "level";

	public static string HP = "hp";

	public static string ATTACK = "attack";

	public static string TURN = "turn";

	public static string TARGET = "target";

	public static string CURRENT_HP = "currentHp";

	public static string CURRENT_TURN = "currentTurn";

	public static string STATUS = "status";

	public static string SKILL = "enemySkill";

	public static string AI = "enemyAI";

	public EnemyData()
	{
	}

	public void SetupBySaveJson()
	{
	}

	public void json2Card(JSONObject jsonObject)
	{
		// The short-name swap comes before any key is read, the id's included.
		if (isShortJsonVersion())
		{
			changeVariableNameForEnemyData();
		}
		id = getJsonIntField(jsonObject, CardData.ID);
		json2CardData(jsonObject);
		level = getJsonIntField(jsonObject, LEVEL);
		hp = getJsonIntField(jsonObject, HP);
		attack = getJsonIntField(jsonObject, ATTACK);
		turn = getJsonIntField(jsonObject, TURN);
		target = getJsonIntField(jsonObject, TARGET);
		if (jsonObject.HasField(CURRENT_HP))
		{
			currentHp = getJsonIntField(jsonObject, CURRENT_HP);
		}
		else
		{
			// Without a saved currentHp, the enemy starts at full hp.
			currentHp = hp;
		}
		if (jsonObject.HasField(CURRENT_TURN))
		{
			currentTurn = getJsonIntField(jsonObject, CURRENT_TURN);
		}
		else if (EL_Singleton<GameManager>.GetInstance().IsDefender())
		{
			// When GameManager reports IsDefender, the base turn count is kept, so the countdown
			// has no random offset.
			currentTurn = turn;
		}
		else
		{
			// Unity's integer Random.Range excludes its maximum, so this adds -1, 0 or +1. With
			// turn 3 the result is 2, 3 or 4.
			currentTurn = turn + Random.Range(-1, 2);
		}
		// Clamps the value to at least 1. Turn 1 with a -1 offset gives 0, which becomes 1, and a
		// saved currentTurn of 0 is also raised to 1.
		currentTurn = Mathf.Max(1, currentTurn);
		status = Enemy.Status.None;
		if (jsonObject.HasField(STATUS))
		{
			status = (Enemy.Status)getJsonIntField(jsonObject, STATUS);
		}
		// skill is reset to null on every call, but ai is replaced only when its key exists, so an
		// earlier AI survives a record without one.
		skill = null;
		if (jsonObject.HasField(SKILL))
		{
			skill = new EnemySkillData();
			skill.json2Skill(jsonObject.GetField(SKILL));
		}
		if (jsonObject.HasField(AI))
		{
			ai = new EnemyAIData();
			ai.json2EnemyAIData(jsonObject.GetField(AI));
		}
		// Raid fields are optional, and a missing key keeps the field's current value.
		if (jsonObject.HasField(RAID_ATK_TIME))
		{
			raidAtkSec = getJsonIntField(jsonObject, RAID_ATK_TIME);
		}
		if (jsonObject.HasField(RAID_MODEL_NAME))
		{
			raidModelName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, RAID_MODEL_NAME));
		}
		// One texture name is read per call and appended, so the list grows if json2Card runs
		// again on the same instance.
		if (jsonObject.HasField(RAID_TEX_NAME))
		{
			string item = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, RAID_TEX_NAME));
			raidModelTexList.Add(item);
		}
		if (jsonObject.HasField(RAID_ENEMY_TYPE))
		{
			raidEnemyType = getJsonIntField(jsonObject, RAID_ENEMY_TYPE);
		}
		if (jsonObject.HasField(RAID_PENALTY))
		{
			raidPenalty = getJsonIntField(jsonObject, RAID_PENALTY);
		}
		if (jsonObject.HasField(RAID_TO_FAINT_COUNT))
		{
			raidToFaintCount = getJsonIntField(jsonObject, RAID_TO_FAINT_COUNT);
		}
		if (jsonObject.HasField(RAID_FAINT_TIME))
		{
			raidFaintTime = getJsonIntField(jsonObject, RAID_FAINT_TIME);
		}
		if (jsonObject.HasField(RAID_FAINT_DAMAGE))
		{
			raidFaintDamage = getJsonFloatField(jsonObject, RAID_FAINT_DAMAGE);
		}
	}

	public void printEnemyData()
	{
		Debug.Log("id: " + id + ", level: " + level + ", hp: " + hp + ", currentHp: " + currentHp + ", attack: " + attack + ", turn: " + turn + ", target: " + target);
	}

	public override bool validateData()
	{
		if (id > 0)
		{
			return true;
		}
		return false;
	}

	private void changeVariableNameForEnemyData()
	{
		// These assignments change static fields shared by every instance, CardData.ID included,
		// so the short names stay in force after this call.
		CardData.ID = "a";
		LEVEL = "ah";
		ATTACK = "aj";
	}
}
