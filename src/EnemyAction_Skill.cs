/// An enemy's skill, used on the characters the AI chose.
public class EnemyAction_Skill : EnemyAction
{
	public Character[] characters;
	public Enemy.SkillTargetOption option = Enemy.SkillTargetOption.SkillOnly;

	public EnemyAction_Skill()
	{
	}

	/// <summary>
	/// Keeps the targets and option chosen by EnemyAI; Start hands them to Enemy.SetupSkill.
	/// </summary>
	public EnemyAction_Skill(Enemy _enemy, Character[] _characters, Enemy.SkillTargetOption _option) : base(_enemy)
	{
		characters = _characters;
		option = _option;
	}

	public override void Start()
	{
		enemy.SetupSkill(characters, option);
	}

	/// <summary>
	/// The action ends once the enemy leaves the Skill state, which EnemyManager.IsAttacking also
	/// counts as attacking.
	/// </summary>
	public override bool IsEnd()
	{
		return enemy.GetState() != Enemy.State.Skill;
	}
}
