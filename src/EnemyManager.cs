/*
 * Owns the fixed enemy slots of the battle field. InitEnemyDataList fills the leading slots from a
 * step's data and disables the rest. On the enemy turn, StartEnemyActions collects the living
 * enemies at attack turn 0, and a coroutine runs them one by one, waiting for every enemy to be
 * idle or disabled before each. A falling drop enemy reserves a treasure box that appears where it
 * fell and adds a card drop when opened; the box can also be restored from resume data.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// Holds the enemy slots of the battle field, sets them up from a step's enemy data and runs the enemies' turns and treasure.
public class EnemyManager : EL_Singleton<EnemyManager>
{
	public enum TreasureState
	{
		None = 0,
		Apper,
		ApperedIdle,
		Opened,
	}

	/// 敵の枠 (prefab の子)
	public Enemy[] enemys;
	public Shader m_ShaderBg;
	public Shader m_ShaderTurn;

	/// <summary>
	/// Set when the box appears and cleared when it is opened; AttachTreasure and OpenTreasureBox
	/// both check it so neither runs twice.
	/// </summary>
	public bool isDropped = false;
	public TreasureState treasureState = TreasureState.None;
	public int treasureDroppedEnemyIndex = -1;

	/// <summary>
	/// Number of leading slots filled from the step's data; GetAllEnemy never looks at a slot
	/// beyond it.
	/// </summary>
	private int enemyCount = 0;
	/// <summary>
	/// True from StartEnemyActions until its coroutine ends or FinishBattle runs, which also covers
	/// the gaps between one enemy's action and the next.
	/// </summary>
	private bool isAttacking = false;
	private GameObject treasureBox;

	protected override void Initialize()
	{
	}

	public new void Init()
	{
		isDropped = false;
		treasureState = TreasureState.None;
		treasureDroppedEnemyIndex = -1;
		isAttacking = false;
		enemyCount = 0;
		// Every slot is reset, used or not.
		foreach (Enemy enemy in enemys)
		{
			enemy.Init();
		}
	}

	/// 敵データを枠に入れる。データの無い枠は使わない
	public void InitEnemyDataList(ArrayList enemyDataList)
	{
		// Data beyond the slot count is ignored.
		enemyCount = Mathf.Min(enemyDataList.Count, enemys.Length);
		for (int i = 0; i < enemys.Length; i++)
		{
			Enemy enemy = enemys[i];
			if (i >= enemyCount || enemyDataList[i] == null)
			{
				enemy.SetState(Enemy.State.Disable);
				enemy.gameObject.SetActive(false);
				continue;
			}
			enemy.gameObject.SetActive(true);
			enemy.SetEnemyData((EnemyData)enemyDataList[i]);
			if (enemy.param.currentHp <= 0)
			{
				// 再開時に倒されていた敵
				enemy.SetState(Enemy.State.Disable);
				// The object stays active, but its children are hidden.
				Utils.DeactivateChildren(enemy.gameObject, false);
				continue;
			}
			// Staggered entry: slot 2 starts 0.4 s after slot 0.
			enemy.SetupEntry(0.2f * i);
		}
	}

	public Enemy[] GetAllEnemy()
	{
		List<Enemy> list = new List<Enemy>();
		for (int i = 0; i < enemyCount; i++)
		{
			if (enemys[i] != null && enemys[i].param != null)
			{
				list.Add(enemys[i]);
			}
		}
		return list.ToArray();
	}

	private List<Enemy> GetAliveEnemy()
	{
		List<Enemy> list = new List<Enemy>();
		foreach (Enemy enemy in GetAllEnemy())
		{
			if (!enemy.IsDead())
			{
				list.Add(enemy);
			}
		}
		return list;
	}

	public void CompleteEnemyEntry()
	{
		foreach (Enemy enemy in GetAllEnemy())
		{
			// Skips the entry: tweens jump to their end and enemies still entering become Idle.
			iTween.Complete(enemy.gameObject);
			enemy.StopEntryParticle();
			if (enemy.GetState() == Enemy.State.Entry)
			{
				enemy.SetState(Enemy.State.Idle);
			}
		}
	}

	public void SetRaidPos()
	{
		// レイドボスは1体だけ中央に置く
		enemys[0].transform.localPosition = Vector3.zero;
	}

	public void RotateEnemy(float angle, float time, iTween.EaseType easeType)
	{
		foreach (Enemy enemy in GetAliveEnemy())
		{
			iTween.RotateTo(enemy.gameObject, iTween.Hash("x", angle, "time", time, "easetype", easeType));
		}
	}

	public bool IsFinish()
	{
		// A raid boss at 0 HP waits for its death sequence (QuizManager's RaidEnemyDie states), which ends the raid.
		return GetAliveEnemy().Count == 0 && !EL_Singleton<GameManager>.GetInstance().IsDefender();
	}

	public int GetEventEnemyHp()
	{
		List<Enemy> list = GetAliveEnemy();
		// The first living enemy's HP, or 0 when none is alive.
		return list.Count > 0 ? list[0].GetHP() : 0;
	}

	public bool IsFinishEnemyDamage()
	{
		foreach (Enemy enemy in GetAllEnemy())
		{
			if (!enemy.IsDamageEnd())
			{
				return false;
			}
		}
		return true;
	}

	/// このターンの敵の攻撃で攻撃する敵がいるか (攻撃ターンが1以下)
	public bool IsAttacker()
	{
		foreach (Enemy enemy in GetAliveEnemy())
		{
			if (enemy.GetAttackTurn() <= 1)
			{
				return true;
			}
		}
		return false;
	}

	public bool IsAttacking()
	{
		if (isAttacking)
		{
			return true;
		}
		foreach (Enemy enemy in GetAllEnemy())
		{
			Enemy.State s = enemy.GetState();
			if (s == Enemy.State.Attack || s == Enemy.State.AttackAll || s == Enemy.State.Skill)
			{
				return true;
			}
		}
		return false;
	}

	public bool IsIdleOrDisableAll()
	{
		foreach (Enemy enemy in GetAllEnemy())
		{
			if (!enemy.IsIdleOrDisable())
			{
				return false;
			}
		}
		return true;
	}

	/// 敵の攻撃ターンを1つ進める
	public void ProgressEnemyAttackTurn()
	{
		foreach (Enemy enemy in GetAliveEnemy())
		{
			enemy.progressAttackTurn();
			enemy.RefreshAttackTurnSpr();
		}
	}

	/// ターンを進め、攻撃ターンが0になった敵が順に行動する
	public void EnemyAttack()
	{
		ProgressEnemyAttackTurn();
		StartEnemyActions(false);
	}

	public bool IsValidResumeEnemyAttack()
	{
		foreach (Enemy enemy in GetAliveEnemy())
		{
			// Resume does not progress the turns, so only enemies already at 0 act.
			if (enemy.GetAttackTurn() == 0)
			{
				return true;
			}
		}
		return false;
	}

	public void SetupResumeEnemyAttack()
	{
		StartEnemyActions(true);
	}

	private void StartEnemyActions(bool is_resume)
	{
		// The attackers are fixed here; an enemy whose turn reaches 0 later waits for the next
		// call.
		List<Enemy> attackers = new List<Enemy>();
		foreach (Enemy enemy in GetAliveEnemy())
		{
			if (enemy.GetAttackTurn() == 0)
			{
				attackers.Add(enemy);
			}
		}
		if (attackers.Count == 0)
		{
			// With no attacker, isAttacking is left as it was and no coroutine starts.
			return;
		}
		isAttacking = true;
		StartCoroutine(DoEnemyActions(attackers, is_resume));
	}

	private IEnumerator DoEnemyActions(List<Enemy> attackers, bool is_resume)
	{
		foreach (Enemy enemy in attackers)
		{
			// 前の敵の行動が終わるまで待つ
			while (!IsIdleOrDisableAll())
			{
				yield return null;
			}
			// A game over stops the remaining enemies; isAttacking is still cleared below.
			if (EL_Singleton<DeckManager>.GetInstance().IsGameOver())
			{
				break;
			}
			// An enemy that died while earlier ones acted is skipped.
			if (enemy.IsDead())
			{
				continue;
			}
			enemy.SetupAction(is_resume);
			// When the action that was set up is neither a skill nor a valid attack, the enemy
			// does nothing this time.
			if (!enemy.IsSkillAction() && !enemy.IsValidAttack())
			{
				continue;
			}
			enemy.DoAction();
			// One frame passes after DoAction before the next idle check.
			yield return null;
		}
		isAttacking = false;
	}

	public bool HasCounter()
	{
		foreach (Enemy enemy in GetAllEnemy())
		{
			if (enemy.HasCounter())
			{
				return true;
			}
		}
		return false;
	}

	public bool IsCountering()
	{
		foreach (Enemy enemy in GetAllEnemy())
		{
			if (enemy.IsCountering())
			{
				return true;
			}
		}
		return false;
	}

	public void DoCounter()
	{
		foreach (Enemy enemy in GetAllEnemy())
		{
			if (enemy.HasCounter())
			{
				enemy.DoCounter();
			}
		}
	}

	public bool CheckAngryModeTiming()
	{
		bool ret = false;
		// There is no early exit: every living enemy gets its own check and may switch to angry
		// mode.
		foreach (Enemy enemy in GetAliveEnemy())
		{
			if (enemy.CheckAngryModeTiming())
			{
				ret = true;
			}
		}
		return ret;
	}

	public bool PoisonEnemyExists()
	{
		foreach (Enemy enemy in GetAliveEnemy())
		{
			if (enemy.GetBuff(Enemy.BuffType.Poison) != null)
			{
				return true;
			}
		}
		return false;
	}

	public void PoisonDamage()
	{
		foreach (Enemy enemy in GetAliveEnemy())
		{
			enemy.PoisonDamage();
		}
	}

	/// 遅延をかけられる敵がいるか
	public bool IsValidSlowly()
	{
		foreach (Enemy enemy in GetAliveEnemy())
		{
			if (!enemy.IsAbnormalStatus(Enemy.Status.Slowly))
			{
				// True when at least one living enemy is not yet slowed.
				return true;
			}
		}
		return false;
	}

	public void FirstUpdateByTurn()
	{
		foreach (Enemy enemy in GetAllEnemy())
		{
			enemy.FirstUpdateByTurn();
		}
	}

	public void DestroyBuffAll()
	{
		foreach (Enemy enemy in GetAllEnemy())
		{
			enemy.DestroyBuffs();
		}
	}

	public void DeleteTargetEffect()
	{
		foreach (Enemy enemy in GetAllEnemy())
		{
			enemy.DeleteTargetEffect();
		}
	}

	public void ResetSameAttack()
	{
		foreach (Enemy enemy in GetAllEnemy())
		{
			enemy.isSameAttackOk = true;
		}
	}

	public void ResetContractDamage()
	{
		foreach (Enemy enemy in GetAllEnemy())
		{
			enemy.ResetContractDamage();
		}
	}

	public void FinishBattle()
	{
		isAttacking = false;
		// Stopping the coroutine would leave isAttacking set, which is why it is reset above.
		StopAllCoroutines();
		DeleteTargetEffect();
	}

	#region Treasure
	/// 倒れ始めた敵がこのステップのドロップ敵なら、宝箱を落とす予約をする
	public void SetTreasureContract(Enemy enemy)
	{
		// Only the first drop enemy to fall reserves the box; the index stays until Init.
		if (treasureDroppedEnemyIndex != -1 || enemy.param == null)
		{
			return;
		}
		int dropEnemyId = EL_Singleton<QuestManager>.GetInstance().GetDropEnemyId();
		// A drop id of 0 or less means this step drops nothing.
		if (dropEnemyId <= 0 || enemy.param.id != dropEnemyId)
		{
			return;
		}
		treasureDroppedEnemyIndex = System.Array.IndexOf(enemys, enemy);
	}

	/// 倒れた敵の位置に予約した宝箱を出す
	public void AttachTreasure(Enemy enemy)
	{
		// Only for the reserved slot, and only once per drop.
		if (treasureDroppedEnemyIndex == -1 || enemys[treasureDroppedEnemyIndex] != enemy || isDropped)
		{
			return;
		}
		isDropped = true;
		treasureState = TreasureState.Apper;
		CreateTreasureBox(enemy);
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Treasure_Appear, -1);
		// The box starts one unit above the enemy and bounces down onto its position in 0.5 s;
		// OnTreasureAppered then marks it idle.
		iTween.MoveBy(treasureBox, iTween.Hash("y", -1f, "time", 0.5f, "easetype", iTween.EaseType.easeOutBounce, "oncomplete", "OnTreasureAppered", "oncompletetarget", gameObject));
	}

	private void CreateTreasureBox(Enemy enemy)
	{
		treasureBox = (GameObject)Instantiate(Resources.Load("Models/Quest/TreasureBox"));
		// Local scale is set after parenting, so the box ends up at unit scale under this object.
		treasureBox.transform.parent = transform;
		treasureBox.transform.position = enemy.transform.position + Vector3.up;
		treasureBox.transform.localScale = Vector3.one;
	}

	private void OnTreasureAppered()
	{
		treasureState = TreasureState.ApperedIdle;
	}

	public void SetupTreasureFromResumeLoadData()
	{
		treasureState = (TreasureState)EL_Singleton<PlayersStatus>.GetInstance().GetTreasureState();
		treasureDroppedEnemyIndex = EL_Singleton<PlayersStatus>.GetInstance().GetTreasureDroppedEnemyIndex();
		// Nothing is rebuilt when no box was reserved or its saved state is None.
		if (treasureDroppedEnemyIndex == -1 || treasureState == TreasureState.None)
		{
			return;
		}
		// 中断前に出ていた宝箱を置き直す
		isDropped = true;
		treasureState = TreasureState.ApperedIdle;
		CreateTreasureBox(enemys[treasureDroppedEnemyIndex]);
		// Cancels the one-unit lift of CreateTreasureBox so the box sits at the enemy with no
		// bounce; any saved state other than None comes back as ApperedIdle.
		treasureBox.transform.position += Vector3.down;
	}

	/// 宝箱を開けて中身をドロップに加える
	public void OpenTreasureBox()
	{
		if (!isDropped || treasureState == TreasureState.Opened)
		{
			return;
		}
		treasureState = TreasureState.Opened;
		isDropped = false;
		QuestStep step = EL_Singleton<QuestManager>.GetInstance().currentQuestStep;
		// Adds a card drop using the current step's val, or 0 when there is no step.
		EL_Singleton<DropManager>.GetInstance().SetDropItem(TreasureItem.TYPE_CARD, step != null ? step.val : 0);
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Treasure_Open, -1);
		GameObject item = (GameObject)Instantiate(Resources.Load("Models/Quest/TreasureItem"));
		item.transform.parent = treasureBox.transform;
		item.transform.localPosition = new Vector3(0, 0.5f, 0.0f);
		item.GetComponent<TreasureItem>().SetType(TreasureItem.TYPE_CARD);
		// The item is a child of the box, so both are removed after 2.5 s.
		Destroy(treasureBox, 2.5f);
	}
	#endregion
}
