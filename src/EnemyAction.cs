/// One action of an enemy's turn; Enemy starts it, updates it while attacking and asks whether it has ended.
public class EnemyAction
{
	protected Enemy enemy;

	public EnemyAction()
	{
	}

	public EnemyAction(Enemy _enemy)
	{
		enemy = _enemy;
	}

	public virtual void Start()
	{
	}

	public virtual void Update()
	{
	}

	public virtual bool IsEnd()
	{
		return true;
	}
}
