using UnityEngine;

/// The skill name plate that appears over an enemy when it uses a skill.
public class EnemySkillEffect : MonoBehaviour
{
	public exSpriteFont skillName;
	private Transform target;

	public void SetTarget(Transform _target)
	{
		target = _target;
		LateUpdate();
	}

	public void SetText(string text)
	{
		skillName.text = text;
		skillName.Commit();
	}

	void LateUpdate()
	{
		if (target != null)
		{
			transform.position = target.position + Vector3.up;
		}
	}
}
