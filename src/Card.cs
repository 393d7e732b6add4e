/*
 * Runs one deck card in battle: its HP and HP text, timed buffs, the answer skill that fires at a
 * combo count, the special skill charged over turns, and the ball that carries its attacks. When
 * the quiz makes the card Active, CalculateContructDamage picks targets, computes every hit ahead
 * of time and adds it to each enemy's contractDamage. Summon then launches the ball, and OnBallHit
 * applies the stored hits one at a time, relaunching while any remain, before the card drops back
 * to Idle. HP and skill charge live in param, and effects on the whole deck, the quiz or the
 * enemies go through the DeckManager, QuizManager and EnemyManager singletons. SetUserDeckData
 * must run first, since most methods read param and ball.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// A deck card in battle: its HP, buffs, answer skill, special skill, and the ball it sends at the enemies when its attribute is answered.
public class Card : Character
{
	/// <summary>
	/// Idle and Active follow the quiz turn. Attack lasts from Summon until the return tween after
	/// the last hit. SpecialSkill lasts through DoSpecialSkill, which then restores the earlier
	/// state.
	/// </summary>
	public enum State
	{
		Idle,
		Active,
		Attack,
		SpecialSkill,
	}

	/// <summary>
	/// All spreads the answer-skill bonus over the targets in CalculateFinalDamage, and the type is
	/// passed on to Enemy.AddDamage.
	/// </summary>
	public enum AttackType
	{
		Single,
		All,
	}

	/// <summary>
	/// A card holds at most one buff of each type, because SetupBuff removes the old one first.
	/// </summary>
	public enum BuffType
	{
		AttackBoost,
		Guard,
		Poison,
		Provoking,
		Regeneration,
		SkillStun,
		Stun,
		WeakenAttribute,
	}

	/// <summary>
	/// value is a flat amount when valueType is SkillData.PARAM_VALUE and a percent otherwise. attr
	/// is a bit set tested with 1 &lt;&lt; attribute. turn counts down, and the buff is removed at
	/// zero.
	/// </summary>
	public class Buff
	{
		public BuffType type;
		public float value;
		public int valueType;
		public int attr;
		public int turn;
	}

	/// 攻撃1回分 (事前計算)
	private class Hit
	{
		public Enemy enemy;
		/// <summary>
		/// Fixed when the hit is calculated, so the ball applies exactly the amount that was added
		/// to the enemy's contractDamage.
		/// </summary>
		public int damage;
	}

	/// <summary>
	/// Per-card record holding HP, attack, attribute, skills and special-skill charge; every HP
	/// change and charge change is written here.
	/// </summary>
	public UserDeckData param;
	public State state = State.Idle;
	public List<Buff> buffs = new List<Buff>();

	public Ball ball;
	public GameObject CardBody;
	public GameObject CardHPBG;
	public GameObject cardObject;
	public exSpriteFont hpFont;

	/// 通常攻撃の対象 (必殺技の間は null)
	public Enemy target { get; private set; }
	/// <summary>
	/// Off until ValidateDamageShake. AddDamage shakes the body only when both this and its shake
	/// argument are true.
	/// </summary>
	public bool isDamageShakeEnable = false;

	/// <summary>
	/// The answer-skill bonus is added up by SetupAnswerSkill with +=, so InitAnswerSkill must run
	/// before each turn's SetupAnswerSkill or the bonus keeps growing.
	/// </summary>
	public float attackUpPercentageAS = 0f;
	public int attackUpValueAS = 0;
	/// <summary>
	/// Seed of the damage spread. Each CalculateFinalDamage call replaces it with the next number
	/// from its own generator, so the same starting seed gives the same series of rolls.
	/// </summary>
	public int attackSeed = 0;
	/// <summary>
	/// Set by SetupAnswerSkill and cleared by InitAnswerSkill; while it is false,
	/// CalculateFinalDamage adds no answer-skill bonus.
	/// </summary>
	public bool IsValidAnswerSkill { get; private set; }

	/// <summary>
	/// Local heights of cardObject: at rest, and raised while the card is put forward for its
	/// attribute.
	/// </summary>
	private const float IDLE_Y = 10f;
	private const float ACTIVE_Y = 40f;

	/// <summary>
	/// Seat position saved by SetupPosition and used by SetDefaultPos; it is the zero vector until
	/// SetupPosition runs.
	/// </summary>
	private Vector3 defaultPos;
	/// <summary>
	/// Set by InitAttack. Power in CalculateFinalDamage is attack times this, truncated, so attack
	/// 150 at 1.5 gives 225.
	/// </summary>
	private float attackPercent = 1f;
	/// <summary>
	/// Attack shape from the answer skill: a single target and 1 round unless SetupAnswerSkill sets
	/// otherwise.
	/// </summary>
	private AttackType attackTypeAS = AttackType.Single;
	private int attackNumAS = 1;
	/// <summary>
	/// Hits waiting for the ball, in landing order. CalculateContructDamage fills it and OnBallHit
	/// takes them from the front.
	/// </summary>
	private List<Hit> hits = new List<Hit>();
	/// <summary>
	/// Becomes true once the ready effect has played for the current charge, so CheckSpSkillOk
	/// plays it only once. SetupSpecialSkill or SetSpSkillOk clears it again.
	/// </summary>
	private bool spSkillOk = false;
	private State stateBeforeSpecialSkill = State.Idle;
	private GameObject asLabel;
	/// <summary>
	/// Optional listener told of every landed hit as a RaidDamageInfo; when it is null, nothing is
	/// reported.
	/// </summary>
	private Action<RaidDamageInfo> damageAction;

	#region Character
	/// <summary>
	/// A card with no param counts as dead, so a seat that was never set up is skipped by the
	/// attack and damage code.
	/// </summary>
	public override bool IsDead()
	{
		return param == null || param.currentHp <= 0;
	}

	/// <summary>
	/// Without param the attribute is -1.
	/// </summary>
	public override int GetAttr()
	{
		return param == null ? -1 : param.attr;
	}

	public override int GetHP()
	{
		return param == null ? 0 : (int)param.currentHp;
	}

	public override int GetMaxHP()
	{
		return param == null ? 0 : (int)param.health;
	}
	#endregion

	#region Setup
	/// <summary>
	/// Binds the card to its data and resets battle state: the ball points back to this card, a new
	/// random seed is drawn, the card goes Idle, and all buffs are cleared. The body texture
	/// changes only when param has a small texture.
	/// </summary>
	public void SetUserDeckData(UserDeckData _param)
	{
		param = _param;
		ball.card = this;
		attackSeed = UnityEngine.Random.Range(0, int.MaxValue);
		state = State.Idle;
		buffs.Clear();
		if (param.smallTexture != null)
		{
			CardBody.renderer.material.mainTexture = param.smallTexture;
		}
		RefreshHp();
	}

	/// 席の位置に置いて表示する
	public void SetupPosition(Vector3 pos)
	{
		defaultPos = pos;
		gameObject.SetActive(true);
		transform.localPosition = pos;
		cardObject.transform.localPosition = new Vector3(0f, IDLE_Y, 0f);
	}

	/// <summary>
	/// Tweens the whole card back to the seat saved by SetupPosition.
	/// </summary>
	public void SetDefaultPos(float time, iTween.EaseType easeType)
	{
		iTween.MoveTo(gameObject, iTween.Hash("position", defaultPos, "islocal", true, "time", time, "easetype", easeType));
	}

	public void ValidateDamageShake()
	{
		isDamageShakeEnable = true;
	}

	public void SetDamageAction(Action<RaidDamageInfo> action)
	{
		damageAction = action;
	}

	/// <summary>
	/// Writes "current/max", for example "0/1200", and hides cardObject once HP is 0.
	/// </summary>
	private void RefreshHp()
	{
		hpFont.text = GetHP().ToString() + "/" + GetMaxHP().ToString();
		hpFont.Commit();
		cardObject.SetActive(GetHP() > 0);
	}
	#endregion

	#region Active
	/// 出題された属性のカードを前に出す (move が false なら位置はそのまま)
	public void SetAttackActive(bool active, bool move)
	{
		// A dead card keeps its state and does not move.
		if (IsDead())
		{
			return;
		}
		state = active ? State.Active : State.Idle;
		if (move)
		{
			iTween.MoveTo(cardObject, iTween.Hash("y", active ? ACTIVE_Y : IDLE_Y, "islocal", true, "time", 0.3f, "easetype", iTween.EaseType.easeOutQuad));
		}
	}

	public bool isAttackActive()
	{
		return state == State.Active;
	}

	/// 出題パネルへの線を引く
	public void SetGenreLine(Vector3 pos)
	{
		ball.line.gameObject.SetActive(true);
		ball.line.SetVertexCount(2);
		// A two-point line from this card's world position to pos; ForceReversePosition hides it
		// again.
		ball.line.SetPosition(0, transform.position);
		ball.line.SetPosition(1, pos);
	}

	public void ForceReversePosition()
	{
		// The running tween is completed first, so it cannot move cardObject after the card is put
		// back at rest height.
		iTween.Complete(cardObject);
		cardObject.transform.localPosition = new Vector3(0f, IDLE_Y, 0f);
		ball.line.gameObject.SetActive(false);
	}

	public void InitAttack(float percent)
	{
		attackPercent = percent;
	}

	public void AddCollect(int num)
	{
		// A card without a special skill never charges.
		if (param.spSkillData == null)
		{
			return;
		}
		// Charge grows by num but stops at the skill's timing. For example, timing 5, charge 4 and
		// num 3 give 5, and CheckSpSkillOk then plays the ready effect once.
		param.currentSPTurn = Mathf.Min((int)param.spSkillData.timing, param.currentSPTurn + num);
		CheckSpSkillOk();
	}
	#endregion

	#region Answer skill
	public bool CanInvokeAnswerSkill(int comboNum)
	{
		SkillData skill = param.answerSkillData;
		// The skill must exist, its type must not be None, and the combo must reach
		// skill.comboNum; comboNum 3 needs a combo of 3 or more.
		return skill != null && skill.type != (int)SkillData.Type.None && comboNum >= skill.comboNum;
	}

	public void InitAnswerSkill()
	{
		// Clears every per-turn answer-skill value that SetupAnswerSkill adds to or sets.
		IsValidAnswerSkill = false;
		attackUpPercentageAS = 0f;
		attackUpValueAS = 0;
		attackTypeAS = AttackType.Single;
		attackNumAS = 1;
	}

	/// 自分の攻撃に掛かる回答スキル
	public void CalculateAnswerSkillParams(out float percentage, out int value, out AttackType attackType, out int attackNum, out int targetCount)
	{
		percentage = 0f;
		value = 0;
		attackType = AttackType.Single;
		attackNum = 1;
		targetCount = 1;
		SkillData skill = param.answerSkillData;
		// This makes no combo check; CalculateFinalDamage adds the bonus only once the combo is
		// reached. Party-targeted skills and skills that are not attacks give this card no bonus
		// of its own; CalculateSupportAnswerSkillParam covers them.
		if (skill == null || skill.target == SkillData.TARGET_PARTY || !IsAttackSkill((SkillData.Type)skill.type))
		{
			return;
		}
		// A percent skill gives param/100 as a rate and a value skill gives the flat param; a 30
		// percent skill gives 0.3.
		ParamToAttackUp(skill, out percentage, out value);
		if (skill.target == SkillData.TARGET_ALL)
		{
			attackType = AttackType.All;
			// For an All skill, targetCount reports the number of enemies still alive, never less
			// than 1.
			targetCount = Mathf.Max(1, AliveEnemies().Count);
		}
		if ((SkillData.Type)skill.type == SkillData.Type.RushAttack)
		{
			// RushAttack repeats the attack param2 times, and always at least once.
			attackNum = Mathf.Max(1, skill.param2);
		}
	}

	/// 味方に掛かる回答スキル (target 0: 自分, 1: 味方全体)
	public void CalculateSupportAnswerSkillParam(int comboNum, out float attackRate, out int attackUpValue, out int hpEffect, out int hpRateOrValue, out int target, out int attributes)
	{
		attackRate = 0f;
		attackUpValue = 0;
		hpEffect = 0;
		hpRateOrValue = 0;
		SkillData skill = param.answerSkillData;
		// target and attributes are filled even when the skill cannot fire, so callers can still
		// read them. Below the combo count, every effect output stays zero.
		target = (skill != null && skill.target == SkillData.TARGET_PARTY) ? 1 : 0;
		attributes = skill == null ? 0 : SkillAttrBits(skill);
		if (skill == null || !CanInvokeAnswerSkill(comboNum))
		{
			return;
		}
		SkillData.Type type = (SkillData.Type)skill.type;
		if (type == SkillData.Type.Recover)
		{
			// For Recover, hpEffect carries the paramType (flat value or percent) and
			// hpRateOrValue carries the amount.
			hpEffect = skill.paramType;
			hpRateOrValue = skill.param;
		}
		else if (target == 1 && IsAttackSkill(type))
		{
			// Only attack skills on the whole party give the party an attack rise here.
			ParamToAttackUp(skill, out attackRate, out attackUpValue);
		}
	}

	/// DeckManager が順に呼ぶ回答スキルの発動
	public void SetupAnswerSkill()
	{
		// Set before anything else, so the damage calculated later this turn includes the bonus.
		IsValidAnswerSkill = true;
		SkillData skill = param.answerSkillData;
		int combo = EL_Singleton<QuestManager>.GetInstance().comboNum;
		float percentage;
		int value;
		int targetCount;
		// The own bonus is added to the fields, while attackTypeAS and attackNumAS are
		// overwritten.
		CalculateAnswerSkillParams(out percentage, out value, out attackTypeAS, out attackNumAS, out targetCount);
		attackUpPercentageAS += percentage;
		attackUpValueAS += value;
		float attackRate;
		int attackUpValue, hpEffect, hp, target, attributes;
		CalculateSupportAnswerSkillParam(combo, out attackRate, out attackUpValue, out hpEffect, out hp, out target, out attributes);
		DeckManager deck = EL_Singleton<DeckManager>.GetInstance();
		// The party boost and its effect run only when there is something to add.
		if (target == 1 && (attackRate > 0f || attackUpValue > 0))
		{
			deck.AttackUpParty(attributes, attackRate, attackUpValue);
			deck.AttackUpPartyEffect(attributes);
		}
		// hp is above zero only for a Recover skill that reached its combo. Party recovery goes to
		// every living card whose attribute is in the skill's attribute bits.
		if (hp > 0)
		{
			if (target == 1)
			{
				foreach (Card c in deck.GetAliveCards())
				{
					if (Utils.ContainsAttr(attributes, c.param.attr))
					{
						deck.Recover(c, hpEffect, hp, param.attr, false);
					}
				}
			}
			else
			{
				deck.Recover(this, hpEffect, hp, param.attr, false);
			}
		}
		if ((SkillData.Type)skill.type == SkillData.Type.Guard)
		{
			if (target == 1)
			{
				deck.GuardParty(skill.param2, skill.paramType, skill.param);
			}
			else
			{
				deck.Guard(this, skill.param2, skill.paramType, skill.param);
			}
		}
		// The effect shows only when this card's own attack rose.
		if (percentage > 0f || value > 0)
		{
			AnswerAttackUpEffect();
		}
		ShowAsLabel();
	}

	private void ShowAsLabel()
	{
		// Any earlier label is destroyed first, so at most one ASLabel child exists.
		// FirstUpdateByTurn and death remove it.
		DestroyAsLabelAnimation();
		asLabel = new GameObject("ASLabel");
		asLabel.transform.parent = cardObject.transform;
		asLabel.transform.localPosition = Vector3.zero;
		asLabel.AddComponent<ASLabelAnimation>();
	}

	public void DestroyAsLabelAnimation()
	{
		if (asLabel != null)
		{
			Destroy(asLabel);
			asLabel = null;
		}
	}
	#endregion

	#region Attack
	/// 攻撃対象を決めてダメージを事前計算し、敵に予約する
	public void CalculateContructDamage()
	{
		// Cleared first, so a card that is not Active or is dead ends with no hits and no target.
		// Summon then returns it to Idle.
		hits.Clear();
		target = null;
		if (state != State.Active || IsDead())
		{
			return;
		}
		List<Enemy> enemies = AliveEnemies();
		if (enemies.Count == 0)
		{
			return;
		}
		List<Enemy> targets = new List<Enemy>();
		// An All attack hits every alive enemy once per round.
		if (attackTypeAS == AttackType.All)
		{
			targets.AddRange(enemies);
		}
		else
		{
			// 倒れる予定の無い敵を優先する
			Enemy first = enemies.Find(e => !e.IsDeathContruct());
			// When every enemy is already due to die, the first alive one is still hit.
			targets.Add(first != null ? first : enemies[0]);
		}
		int combo = EL_Singleton<QuestManager>.GetInstance().comboNum;
		int total = 0;
		// Each of attackNumAS rounds hits every target. RushAttack 3 on one enemy gives 3 hits,
		// and an All skill against 2 enemies in 1 round gives 2.
		for (int k = 0; k < attackNumAS; k++)
		{
			foreach (Enemy enemy in targets)
			{
				Hit hit = new Hit();
				hit.enemy = enemy;
				// The seed is passed by reference and advances on every hit, so each hit gets its
				// own spread.
				hit.damage = CalculateFinalDamage(enemy, IsValidAnswerSkill, combo, GetHP(), targets.Count, attackUpPercentageAS, attackUpValueAS, ref attackSeed);
				// Added to the enemy before the ball lands; OnBallHit later applies the same
				// amount.
				enemy.contractDamage += hit.damage;
				total += hit.damage;
				hits.Add(hit);
			}
		}
		target = targets[0];
		// The ball carries the total of all hits and the card's attribute.
		ball.contructDamage = total;
		ball.damageAttr = param.attr;
	}

	/// 1回の攻撃のダメージ: 攻撃力 × 攻撃倍率に、回答スキル・バフの上昇分と属性相性を掛ける
	public int CalculateFinalDamage(Enemy enemy, bool isValidAS, int comboNum, int hp, int targetCount, float percentageAS, int valueAS, ref int seed)
	{
		float percentage = 0f;
		int value = 0;
		// The answer-skill bonus counts only when SetupAnswerSkill marked it valid this turn and
		// the combo is reached.
		if (isValidAS && CanInvokeAnswerSkill(comboNum))
		{
			SkillData skill = param.answerSkillData;
			bool valid = true;
			if ((SkillData.Type)skill.type == SkillData.Type.AttributeCritical)
			{
				// AttributeCritical adds its bonus only against enemies whose attribute is in the
				// skill's bits.
				valid = Utils.ContainsAttr(SkillAttrBits(skill), enemy.GetAttr());
			}
			if (valid)
			{
				// 対象数補正: 全体攻撃は対象数で割る
				percentage += percentageAS / Mathf.Max(1, targetCount);
				// Integer division: a flat 100 spread over 3 targets adds 33 per hit.
				value += valueAS / Mathf.Max(1, targetCount);
			}
		}
		Buff boost = GetBuff(BuffType.AttackBoost);
		// AttackBoost applies only when the enemy's attribute bit is in the buff's attr.
		if (boost != null && ((1 << enemy.GetAttr()) & boost.attr) != 0)
		{
			AddBuffValue(boost, ref percentage, ref value, 1);
		}
		Buff weaken = GetBuff(BuffType.WeakenAttribute);
		// WeakenAttribute tests the card's own attribute and subtracts the buff's value.
		if (weaken != null && ((1 << param.attr) & weaken.attr) != 0)
		{
			AddBuffValue(weaken, ref percentage, ref value, -1);
		}
		// The next seed is drawn first, then the spread comes from the same generator. NextDouble
		// lies in [0, 1), so adjust lies between 0.9 and just under 1.1.
		System.Random random = new System.Random(seed);
		seed = random.Next();
		float adjust = 0.9f + 0.2f * (float)random.NextDouble();
		int power = (int)(param.attack * attackPercent);
		return Utils.CaluculatePlayerDamage(power, 1, percentage, value, param.attr, enemy.GetAttr(), adjust);
	}

	/// サポート位置 (pos) を通って敵へ攻撃の玉を飛ばす
	public void Summon(Vector3 pos)
	{
		// Without hits there is nothing to throw, and the card just goes Idle.
		if (hits.Count == 0)
		{
			state = State.Idle;
			return;
		}
		// Attack lasts until OnAttackEnd.
		state = State.Attack;
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Decide);
		LaunchBall(pos);
	}

	private void LaunchBall(Vector3 pos)
	{
		// Aims at the enemy of the first waiting hit. Its battle-camera screen point becomes a
		// UI-camera world point, so the whole path lies in UI space.
		Enemy enemy = hits[0].enemy;
		Vector3 screen = GameManager.GetInstance().BattleCamera.WorldToScreenPoint(enemy.transform.position);
		Vector3 to = GameManager.GetInstance().UICamera.ScreenToWorldPoint(screen);
		Vector3[] path = new Vector3[] { cardObject.transform.position, pos, to };
		ball.card = this;
		// The path runs from the card through pos to the enemy in 0.6 seconds, and OnBallHit on
		// this gameObject is named as its end callback.
		ball.Setup(ball.lineVertexNum, path, 0.6f, "OnBallHit", null, gameObject);
	}

	private void OnBallHit()
	{
		// Nothing is left to apply when no hits wait.
		if (hits.Count == 0)
		{
			return;
		}
		Hit hit = hits[0];
		hits.RemoveAt(0);
		// The report uses the attribute and amount that the enemy returns, not hit.damage.
		Enemy.Damage d = hit.enemy.AddDamage(this, hit.damage, param.attr, attackTypeAS, false, false);
		if (damageAction != null)
		{
			RaidDamageInfo info = new RaidDamageInfo();
			info.type = (int)RaidDamageInfo.Type.Normal;
			info.attr = d.attr;
			info.damage = d.val;
			damageAction(info);
		}
		if (hits.Count > 0)
		{
			// Further hits relaunch from 100 units above the card, so rush and All attacks fly one
			// ball after another.
			LaunchBall(cardObject.transform.position + Vector3.up * 100f);
			return;
		}
		// After the last hit the card drops to rest height, and OnAttackEnd ends the Attack state.
		iTween.MoveTo(cardObject, iTween.Hash("y", IDLE_Y, "islocal", true, "time", 0.3f, "oncomplete", "OnAttackEnd", "oncompletetarget", gameObject));
	}

	private void OnAttackEnd()
	{
		// Checked so that a state set in the meantime, such as SpecialSkill, is not overwritten.
		if (state == State.Attack)
		{
			state = State.Idle;
		}
	}
	#endregion

	#region Damage and recover
	/// 敵からのダメージ (fixedDamage ならバフで変わらない)
	public void AddDamage(int attr, int val, int attackerId, bool fixedDamage, bool showEffect, bool shake)
	{
		if (IsDead())
		{
			return;
		}
		Buff guard = GetBuff(BuffType.Guard);
		// Guard reduces damage that is not fixed when the attacker's attribute bit is in the
		// guard's attr; attr -1 is never guarded.
		if (!fixedDamage && guard != null && attr >= 0 && ((1 << attr) & guard.attr) != 0)
		{
			if (guard.valueType == SkillData.PARAM_VALUE)
			{
				// A value guard subtracts a flat amount. A percent guard subtracts that share, so
				// 1000 damage against 30 becomes 1000 - 300 = 700.
				val -= (int)guard.value;
			}
			else
			{
				val -= (int)(val * guard.value / 100f);
			}
		}
		// Damage is never negative, and HP never falls below 0.
		val = Mathf.Max(0, val);
		param.currentHp = Mathf.Max(0, param.currentHp - val);
		Debug.Log("damage," + attackerId + "," + val + "," + param.id);
		if (showEffect)
		{
			Punch();
		}
		if (shake && isDamageShakeEnable)
		{
			iTween.ShakePosition(CardBody, iTween.Hash("x", 5f, "y", 5f, "time", 0.3f));
		}
		// On death the card leaves Active or Attack and loses its answer-skill label.
		if (IsDead())
		{
			state = State.Idle;
			DestroyAsLabelAnimation();
		}
		RefreshHp();
	}

	public void RecoverHp(int val, int attr, bool isSuperSkill)
	{
		if (IsDead())
		{
			return;
		}
		// Capped at max HP; a negative val heals nothing, and a dead card is not healed here.
		param.currentHp = Mathf.Min((int)param.health, param.currentHp + Mathf.Max(0, val));
		RefreshHp();
	}

	public void AddGuard(int attr, int type, int value)
	{
		// A one-turn guard that replaces any earlier guard.
		SetupBuff(BuffType.Guard, value, type, attr, 1);
	}

	public void PoisonDamage()
	{
		Buff poison = GetBuff(BuffType.Poison);
		if (poison == null)
		{
			return;
		}
		// Percent poison rounds up, so 5 percent of 1001 HP (50.05) deals 51.
		int val = poison.valueType == SkillData.PARAM_VALUE ? (int)poison.value : Mathf.CeilToInt(param.health * poison.value / 100f);
		// Sent with attr -1 and as fixed damage, so Guard never reduces it.
		AddDamage(-1, val, param.id, true, true, true);
	}

	public void DoRegeneration()
	{
		Buff regeneration = GetBuff(BuffType.Regeneration);
		if (regeneration == null)
		{
			return;
		}
		// Percent regeneration is truncated, so 10 percent of 1005 gives 100, which DeckManager
		// heals as a flat value.
		int val = regeneration.valueType == SkillData.PARAM_VALUE ? (int)regeneration.value : (int)(param.health * regeneration.value / 100f);
		EL_Singleton<DeckManager>.GetInstance().Recover(this, SkillData.PARAM_VALUE, val, param.attr, false);
	}

	/// HP を戻して復活させる (toNormal ならバフも状態も初期に戻す)
	public void SetResurrection(int hp, bool toNormal)
	{
		// HP is set directly, which brings a dead card back. toNormal also clears buffs and
		// returns the card to Idle.
		param.currentHp = hp;
		if (toNormal)
		{
			DestroyBuffs();
			state = State.Idle;
		}
		RefreshHp();
	}

	public bool IsValidResurrection()
	{
		// True when any deck card is dead, whatever this card's own state.
		return EL_Singleton<DeckManager>.GetInstance().GetDeadCount() > 0;
	}
	#endregion

	#region Buff
	public void SetupBuff(BuffType type, float value, int valueType, int attr, int turn)
	{
		// The old buff of this type goes first, so a new one replaces it rather than stacking; a
		// turn count of 0 or less only clears it.
		DestroyBuff(type);
		if (turn <= 0)
		{
			return;
		}
		Buff buff = new Buff();
		buff.type = type;
		buff.value = value;
		buff.valueType = valueType;
		buff.attr = attr;
		buff.turn = turn;
		buffs.Add(buff);
	}

	public Buff GetBuff(BuffType type)
	{
		return buffs.Find(b => b.type == type);
	}

	private void DestroyBuff(BuffType type)
	{
		buffs.RemoveAll(b => b.type == type);
	}

	public void DestroyBuffs()
	{
		buffs.Clear();
	}

	/// ターンの始めにバフのターンを1つ減らし、切れたものを消す
	public void FirstUpdateByTurn()
	{
		foreach (Buff buff in buffs)
		{
			buff.turn--;
		}
		// A buff with turn 1 reaches 0 here and is removed, so a one-turn buff lasts until the
		// next turn starts.
		buffs.RemoveAll(b => b.turn <= 0);
		DestroyAsLabelAnimation();
		CheckSpSkillOk();
	}

	/// レイドではバフのターンを攻撃の回数で数える
	public void RaidBuffCountPlayerAttacked()
	{
		// In raids AttackBoost counts player attacks, while Guard and Regeneration count enemy
		// attacks.
		CountDownBuff(BuffType.AttackBoost);
	}

	public void RaidBuffCountEnemyAttacked()
	{
		CountDownBuff(BuffType.Guard);
		CountDownBuff(BuffType.Regeneration);
	}

	private void CountDownBuff(BuffType type)
	{
		Buff buff = GetBuff(type);
		// The turn is decremented first, and the buff is removed once it reaches 0.
		if (buff != null && --buff.turn <= 0)
		{
			DestroyBuff(type);
		}
	}

	private static void AddBuffValue(Buff buff, ref float percentage, ref int value, int sign)
	{
		// Value buffs change the flat part, and percent buffs change the rate by value/100;
		// percent 20 with sign -1 takes 0.2 off.
		if (buff.valueType == SkillData.PARAM_VALUE)
		{
			value += sign * (int)buff.value;
		}
		else
		{
			percentage += sign * buff.value / 100f;
		}
	}
	#endregion

	#region Effects
	/// <summary>
	/// Every effect method here plays the same short scale punch.
	/// </summary>
	public void AttackUpEffect()
	{
		Punch();
	}

	public void AnswerAttackUpEffect()
	{
		Punch();
	}

	public void RegenerationEffect()
	{
		Punch();
	}

	public void SetupSpecialSkillChargeEffect()
	{
		Punch();
	}

	public void SetupSpSkillOkEffect()
	{
		spSkillOk = true;
		Punch();
	}

	private void Punch()
	{
		// The body jumps to 1.2 scale and tweens back to 1 in 0.3 seconds.
		CardBody.transform.localScale = Vector3.one * 1.2f;
		iTween.ScaleTo(CardBody, iTween.Hash("scale", Vector3.one, "islocal", true, "time", 0.3f));
	}
	#endregion

	#region Special skill
	public SkillData.Type GetSpecialSkillType()
	{
		return param.spSkillData == null ? SkillData.Type.None : (SkillData.Type)param.spSkillData.type;
	}

	private bool IsSpecialSkillReady()
	{
		// Ready once the charge reaches the skill's timing.
		return param.spSkillData != null && param.currentSPTurn >= param.spSkillData.timing;
	}

	private void CheckSpSkillOk()
	{
		if (!spSkillOk && IsSpecialSkillReady())
		{
			SetupSpSkillOkEffect();
		}
	}

	public void ForceActiveSpecialSkill()
	{
		if (param.spSkillData != null)
		{
			// Fills the charge without playing the effect; CheckSpSkillOk plays it at the next
			// AddCollect or turn start.
			param.currentSPTurn = param.spSkillData.timing;
		}
	}

	public void SetSpSkillOk(bool ok)
	{
		spSkillOk = ok;
	}

	/// パネル属性変更の属性 (Consts.ATTR_*)。属性の無いスキルは -1 (ランダム)
	public int GetPanelChangeAttr()
	{
		// Maps the skill's attribute bit set to a Consts attribute; a bit set with no case gives
		// -1.
		switch (SkillAttrBits(param.spSkillData))
		{
			case Consts.CARD_ATTR_BIT_F: return Consts.ATTR_F;
			case Consts.CARD_ATTR_BIT_W: return Consts.ATTR_W;
			case Consts.CARD_ATTR_BIT_T: return Consts.ATTR_T;
			case Consts.CARD_ATTR_BIT_FW: return Consts.ATTR_FW;
			case Consts.CARD_ATTR_BIT_FT: return Consts.ATTR_FT;
			case Consts.CARD_ATTR_BIT_WT: return Consts.ATTR_WT;
			case Consts.CARD_ATTR_BIT_FW | Consts.CARD_ATTR_BIT_T: return Consts.ATTR_FWT;
		}
		return -1;
	}

	/// カードのタップ: 必殺技が使えれば確認を、溜まっていなければ説明を出す
	private void OnPushCard(EX2D_Button button)
	{
		// Taps are ignored on a dead card, while a special skill is running, or when the card has
		// none.
		if (IsDead() || state == State.SpecialSkill || param.spSkillData == null)
		{
			return;
		}
		QuizManager quiz = EL_Singleton<QuizManager>.GetInstance();
		Buff stun = GetBuff(BuffType.SkillStun);
		// Skill stun comes first, even when the skill is ready, and the dialog gets the turns
		// still left.
		if (stun != null)
		{
			quiz.CallStunSSDialog(stun.turn);
		}
		else if (IsSpecialSkillReady())
		{
			quiz.OpenSpecialSkillDialog(this);
		}
		else
		{
			quiz.CallSSInfoDialog(this);
		}
	}

	public void SetupSpecialSkill()
	{
		// If the card is already in SpecialSkill, Idle is saved instead, so the card does not
		// return to SpecialSkill afterwards.
		stateBeforeSpecialSkill = state == State.SpecialSkill ? State.Idle : state;
		state = State.SpecialSkill;
		// The charge drops to 0 and the ready flag clears, so the effect can play again at the
		// next full charge.
		param.currentSPTurn = 0;
		spSkillOk = false;
		StartCoroutine(DoSpecialSkill());
	}

	private IEnumerator DoSpecialSkill()
	{
		SkillData skill = param.spSkillData;
		SkillData.Type type = (SkillData.Type)skill.type;
		QuizManager quiz = EL_Singleton<QuizManager>.GetInstance();
		DeckManager deck = EL_Singleton<DeckManager>.GetInstance();
		// PercentageAttack also counts as an attack, both for the window move and for the default
		// branch.
		bool isAttack = IsAttackSkill(type) || type == SkillData.Type.PercentageAttack;
		int bits = SkillAttrBits(skill);
		// A skill without attribute bits affects all three attributes.
		int targetBits = bits != 0 ? bits : Consts.CARD_ATTR_BIT_FW | Consts.CARD_ATTR_BIT_T;
		target = null;
		quiz.MoveWindowForSpecialSkill(isAttack);
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.SpecialSkill);
		// Half-second pauses before and after the effect.
		yield return new WaitForSeconds(0.5f);

		switch (type)
		{
			case SkillData.Type.Recover:
				// A skill on itself or one target heals this card; any other target heals the
				// party.
				if (skill.target == SkillData.TARGET_OWN || skill.target == SkillData.TARGET_ONE)
				{
					deck.Recover(this, skill.paramType, skill.param, param.attr, true);
				}
				else
				{
					deck.RecoverParty(skill.paramType, skill.param, param.attr, true);
				}
				break;
			case SkillData.Type.Guard:
				deck.SetupSpecialGuard(targetBits, skill.param, skill.paramType, skill.param2, skill.param3);
				break;
			case SkillData.Type.AttackBoost:
				deck.SetupSpecialAttackBoost(targetBits, skill.param, skill.paramType, skill.param2, skill.param3);
				break;
			case SkillData.Type.Regeneration:
				deck.SetupSpecialRegeneration(targetBits, skill.param, skill.paramType, skill.param3);
				break;
			case SkillData.Type.Provocation:
				// The taunt always lasts at least one turn.
				SetupBuff(BuffType.Provoking, skill.param, skill.paramType, 7, Mathf.Max(1, skill.param3));
				break;
			case SkillData.Type.Resurrection:
				foreach (Card c in deck.cards)
				{
					if (c.IsDead())
					{
						// A percent revive is taken from each card's own max HP, so 1200 HP at 50
						// gives 600, and at least 1 HP is restored. toNormal is false, so buffs
						// are kept.
						int hp = skill.paramType == SkillData.PARAM_VALUE ? skill.param : (int)c.param.health * skill.param / 100;
						c.SetResurrection(Mathf.Max(1, hp), false);
					}
				}
				break;
			case SkillData.Type.Slowly:
				foreach (Enemy enemy in AliveEnemies())
				{
					enemy.SetSlowly(skill.param);
					enemy.RefreshAttackTurnSpr();
				}
				break;
			case SkillData.Type.Poison:
				foreach (Enemy enemy in AliveEnemies())
				{
					enemy.SetupBuff(Enemy.BuffType.Poison, skill.param, skill.paramType, 7, skill.param3);
				}
				break;
			case SkillData.Type.ChangeAttribute:
				quiz.ChangeQuizAttr(GetPanelChangeAttr(), skill.param2, skill.param3);
				break;
			case SkillData.Type.ShufflePanel:
				// -1 asks the quiz for random panel attributes.
				quiz.ChangeQuizAttr(-1, skill.param2, skill.param3);
				break;
			case SkillData.Type.GoodGenre:
				quiz.RequestGoodGenreQuizData(quiz.ApplyGoodGenreQuiz);
				break;
			default:
				if (isAttack)
				{
					SpecialAttack(skill, type);
				}
				break;
		}

		yield return new WaitForSeconds(0.5f);
		// The earlier state comes back before the quiz is told the skill has finished.
		state = stateBeforeSpecialSkill;
		quiz.FinishSSkill(isAttack);
	}

	/// 必殺技の攻撃: 全体なら生きている敵全員、それ以外は1体
	private void SpecialAttack(SkillData skill, SkillData.Type type)
	{
		List<Enemy> enemies = AliveEnemies();
		if (enemies.Count == 0)
		{
			return;
		}
		// Unless the skill hits all, one enemy is chosen, preferring one that is not already due
		// to die.
		if (skill.target != SkillData.TARGET_ALL)
		{
			Enemy first = enemies.Find(e => !e.IsDeathContruct());
			enemies = new List<Enemy>() { first != null ? first : enemies[0] };
		}
		int bits = SkillAttrBits(skill);
		foreach (Enemy enemy in enemies)
		{
			SkillData.ContructParam cp = new SkillData.ContructParam();
			cp.card = this;
			cp.type = type;
			// A skill without attribute bits deals damage with attr -1.
			cp.attr = bits == 0 ? -1 : param.attr;
			cp.value1 = skill.param;
			// A percent skill scales attack with integer math, so attack 800 at 250 deals 800 *
			// 250 / 100 = 2000.
			cp.damage = skill.paramType == SkillData.PARAM_VALUE ? skill.param : (int)param.attack * skill.param / 100;
			Buff boost = GetBuff(BuffType.AttackBoost);
			if (boost != null)
			{
				// AttackBoost is added here without the enemy-attribute test used for normal
				// attacks.
				AddBuffValue(boost, ref cp.percentageUp, ref cp.valueUp, 1);
			}
			enemy.AddSSDamage(cp);
			enemy.CheckSkillCounter(this, type);
		}
	}
	#endregion

	private static bool IsAttackSkill(SkillData.Type type)
	{
		// PercentageAttack is not in this list; DoSpecialSkill checks it separately.
		return type == SkillData.Type.Attack || type == SkillData.Type.RushAttack || type == SkillData.Type.AttributeCritical
			|| type == SkillData.Type.HPReduceAttack || type == SkillData.Type.ComboPowerUp || type == SkillData.Type.DyingPowerUp;
	}

	private static void ParamToAttackUp(SkillData skill, out float percentage, out int value)
	{
		percentage = skill.paramType == SkillData.PARAM_PERCENT ? skill.param / 100f : 0f;
		value = skill.paramType == SkillData.PARAM_VALUE ? skill.param : 0;
	}

	private static int SkillAttrBits(SkillData skill)
	{
		// A missing skill gives 0; otherwise the fire, thunder and water flags go to Utils.ToAttr
		// in that order.
		return skill == null ? 0 : Utils.ToAttr(skill.fire, skill.thunder, skill.water);
	}

	private static List<Enemy> AliveEnemies()
	{
		// A new list on every call, so later deaths do not change a list already taken.
		List<Enemy> list = new List<Enemy>();
		foreach (Enemy enemy in EL_Singleton<EnemyManager>.GetInstance().GetAllEnemy())
		{
			if (!enemy.IsDead())
			{
				list.Add(enemy);
			}
		}
		return list;
	}
}
