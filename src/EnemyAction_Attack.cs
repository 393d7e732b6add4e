/// An enemy's attack: a normal attack, or one the AI aims (single or all cards, with its own power).
public class EnemyAction_Attack : EnemyAction
{
	public bool isResume = false;
	public Character target = null;
	public int targetType = -1;
	public int attackValue = 0;

	public EnemyAction_Attack()
	{
	}

	public EnemyAction_Attack(Enemy _enemy) : base(_enemy)
	{
	}

	public override void Start()
	{
		enemy.SetupAttack(isResume, target, targetType, attackValue);
	}

	public override bool IsEnd()
	{
		Enemy.State state = enemy.GetState();
		return state != Enemy.State.Attack && state != Enemy.State.AttackAll;
	}
}
