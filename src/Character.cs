using UnityEngine;

/// Base of the battle characters: the deck's Card and the enemy side's Enemy.
public class Character : MonoBehaviour
{
	public virtual bool IsDead()
	{
		return GetHP() <= 0;
	}

	public virtual int GetAttr()
	{
		return -1;
	}

	public virtual int GetHP()
	{
		return 0;
	}

	public virtual int GetMaxHP()
	{
		return 0;
	}
}
