/*
 * Picks one action per turn by walking the gambit list in order, using the angry list once angry
 * mode is on and that list exists. The first ordinary gambit that has targets, uses left, a passed
 * interval and a buildable action wins. NextAnd and NextOr gambits only link to the gambit after
 * them. Setup must run before the other methods, because they read data. When no gambit wins, the
 * enemy does a plain attack with no set target.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// Chooses an enemy's action each turn from the gambits of its EnemyAIData: the first gambit whose target and condition hold gives the action.
public class EnemyAI
{
	private Enemy enemy;
	private EnemyAIData data;
	public bool isAngryMode = false;

	private int turnCount = 0;
	/// <summary>
	/// Keyed by gambit instance; an entry is written only when that gambit's action is actually
	/// created.
	/// </summary>
	private Dictionary<GambitData, int> useCount = new Dictionary<GambitData, int>();
	private Dictionary<GambitData, int> lastUseTurn = new Dictionary<GambitData, int>();

	public EnemyAI(Enemy _enemy)
	{
		enemy = _enemy;
	}

	public void Setup(EnemyAIData _data)
	{
		data = _data;
		// Copied from the data, so an enemy can start already angry, and CheckAngryModeTiming then
		// returns false.
		isAngryMode = data.isAngryMode;
	}

	/// 怒りモードに入るタイミングなら怒りモードにして true
	public bool CheckAngryModeTiming()
	{
		if (isAngryMode || data.angryGambits == null || data.toAngryType != (int)EnemyAIData.ToAngryType.LessHP)
		{
			return false;
		}
		// Angry at or below toAngryValue percent HP, never when dead; e.g. max 1000 and value 30:
		// HP 300 gives 30000 <= 30000 and switches, HP 301 does not.
		if (enemy.GetHP() <= 0 || enemy.GetHP() * 100 > enemy.GetMaxHP() * data.toAngryValue)
		{
			return false;
		}
		isAngryMode = true;
		return true;
	}

	public List<EnemyAction> CreateActionList()
	{
		// Counts from 1 on the first call; IsUsable measures intervals against it.
		turnCount++;
		List<EnemyAction> list = new List<EnemyAction>();
		GambitData[] gambits = (isAngryMode && data.angryGambits != null) ? data.angryGambits : data.gambits;
		Character[] prev = new Character[0];
		bool skipNext = false;
		bool orMatched = false;
		foreach (GambitData gambit in gambits)
		{
			bool chained = gambit.action == GambitData.Actions.NextAnd || gambit.action == GambitData.Actions.NextOr;
			// A failed NextAnd skips the next gambit; if that one is itself NextAnd or NextOr the
			// skip carries on, so the chain is dropped up to and including its first ordinary
			// gambit.
			if (skipNext)
			{
				// NextAnd が成立しなかったので、続く規則を1つ飛ばす
				skipNext = chained;
				continue;
			}
			// After a matched NextOr, this gambit reuses that result and ignores its own target
			// and condition.
			Character[] result = orMatched ? prev : Filter(GetTargets(gambit.target, prev), gambit.condition);
			orMatched = false;
			if (gambit.action == GambitData.Actions.NextAnd)
			{
				skipNext = result.Length == 0;
				prev = result;
				continue;
			}
			if (gambit.action == GambitData.Actions.NextOr)
			{
				orMatched = result.Length > 0;
				prev = result;
				continue;
			}
			// Kept even when empty, so a Prev target in the next gambit sees this result.
			prev = result;
			if (result.Length == 0 || !IsUsable(gambit))
			{
				continue;
			}
			EnemyAction action = CreateAction(gambit, result);
			if (action == null)
			{
				continue;
			}
			useCount[gambit] = GetUseCount(gambit) + 1;
			lastUseTurn[gambit] = turnCount;
			list.Add(action);
			return list;
		}
		list.Add(new EnemyAction_Attack(enemy));
		return list;
	}

	private int GetUseCount(GambitData gambit)
	{
		int count;
		return useCount.TryGetValue(gambit, out count) ? count : 0;
	}

	/// 使用回数 (0 は無制限) と使用間隔 (ターン数) を満たすか
	private bool IsUsable(GambitData gambit)
	{
		// Interval example: interval 3 after a use on turn 2 blocks turns 3 and 4 (1 and 2 < 3)
		// and frees turn 5.
		if (gambit.actionCount > 0 && GetUseCount(gambit) >= gambit.actionCount)
		{
			return false;
		}
		int last;
		if (gambit.actionInterval > 0 && lastUseTurn.TryGetValue(gambit, out last) && turnCount - last < gambit.actionInterval)
		{
			return false;
		}
		return true;
	}

	private EnemyAction CreateAction(GambitData gambit, Character[] targets)
	{
		// The first Card among the targets, or null when they are all enemies; attacks aim at it.
		Card card = targets.OfType<Card>().FirstOrDefault();
		switch (gambit.action)
		{
			case GambitData.Actions.Attack:
			case GambitData.Actions.AttackSingle:
			case GambitData.Actions.AttackAll:
				{
					EnemyAction_Attack attack = new EnemyAction_Attack(enemy);
					attack.target = card;
					if (gambit.action == GambitData.Actions.AttackSingle)
					{
						attack.targetType = EnemyData.TARGET_SINGLE;
					}
					else if (gambit.action == GambitData.Actions.AttackAll)
					{
						attack.targetType = EnemyData.TARGET_ALL;
					}
					// A plain Attack leaves targetType at -1; for all three kinds the gambit's
					// value becomes attackValue.
					attack.attackValue = gambit.value;
					return attack;
				}
			case GambitData.Actions.Skill_Target_Skill:
				return CreateSkill(targets, Enemy.SkillTargetOption.SkillOnly);
			case GambitData.Actions.Skill_Target_Skill_AI:
				return CreateSkill(targets, Enemy.SkillTargetOption.SkillAndAI);
			case GambitData.Actions.SKill_Target_AI:
				return CreateSkill(targets, Enemy.SkillTargetOption.AIOnly);
		}
		return null;
	}

	private EnemyAction CreateSkill(Character[] targets, Enemy.SkillTargetOption option)
	{
		// A null return makes CreateActionList move on to the next gambit.
		if (!enemy.HasSkillValidTarget(targets, option))
		{
			return null;
		}
		return new EnemyAction_Skill(enemy, targets, option);
	}

	private Character[] GetTargets(GambitData.Target target, Character[] prev)
	{
		Enemy[] enemys = EnemyManager.GetInstance().GetAllEnemy();
		switch (target)
		{
			case GambitData.Target.Mine:
				return new Character[] { enemy };
			case GambitData.Target.Other:
				return DeckManager.GetInstance().cards.Where(c => c != null && c.param != null).ToArray();
			case GambitData.Target.Friend:
				return enemys.Where(e => e != enemy).ToArray();
			case GambitData.Target.FriendAndMe:
				return enemys;
			case GambitData.Target.Prev:
				return prev;
		}
		return new Character[0];
	}

	private Character[] Filter(Character[] source, GambitData.Conditions condition)
	{
		// Dead characters are dropped for every condition except All, which returns the source
		// unchanged.
		Character[] alive = source.Where(c => c.GetHP() > 0).ToArray();
		switch (condition)
		{
			case GambitData.Conditions.AliveRandom:
				return alive.Length == 0 ? alive : new Character[] { alive[Random.Range(0, alive.Length)] };
			case GambitData.Conditions.HP_Equal_100per:
				return alive.Where(c => c.GetHP() >= c.GetMaxHP()).ToArray();
			case GambitData.Conditions.HP_Less_75per:
				// Integer percent test: max 200 and HP 150 give 15000 < 15000, which is false, so
				// exactly 75% does not count.
				return alive.Where(c => c.GetHP() * 100 < c.GetMaxHP() * 75).ToArray();
			case GambitData.Conditions.HP_Less_50per:
				return alive.Where(c => c.GetHP() * 100 < c.GetMaxHP() * 50).ToArray();
			case GambitData.Conditions.HP_Less_25per:
				return alive.Where(c => c.GetHP() * 100 < c.GetMaxHP() * 25).ToArray();
			case GambitData.Conditions.HP_Max_Value:
				// OrderBy is stable, so on a tie the first character in source order is taken.
				return alive.OrderByDescending(c => c.GetHP()).Take(1).ToArray();
			case GambitData.Conditions.HP_Min_Value:
				return alive.OrderBy(c => c.GetHP()).Take(1).ToArray();
			case GambitData.Conditions.Attr_Fire:
				return alive.Where(c => c.GetAttr() == Consts.ATTR_F).ToArray();
			case GambitData.Conditions.Attr_Water:
				return alive.Where(c => c.GetAttr() == Consts.ATTR_W).ToArray();
			case GambitData.Conditions.Attr_Thunder:
				return alive.Where(c => c.GetAttr() == Consts.ATTR_T).ToArray();
			case GambitData.Conditions.Attr_Good:
				return alive.Where(c => Affinity(c) > Consts.AISHOU_NORMAL).ToArray();
			case GambitData.Conditions.Attr_Bad:
				return alive.Where(c => Affinity(c) < Consts.AISHOU_NORMAL).ToArray();
			case GambitData.Conditions.AliveAll:
				return alive;
			case GambitData.Conditions.All:
				return source;
		}
		return new Character[0];
	}

	/// この敵の攻撃が相手の属性にどれだけ効くか
	private float Affinity(Character target)
	{
		int a = enemy.GetAttr();
		int b = target.GetAttr();
		// Attributes outside ATTR_F to ATTR_T count as neutral; inside that range they index the
		// AISHOU table directly.
		if (a < Consts.ATTR_F || a > Consts.ATTR_T || b < Consts.ATTR_F || b > Consts.ATTR_T)
		{
			return Consts.AISHOU_NORMAL;
		}
		return Consts.AISHOU[a, b];
	}
}
