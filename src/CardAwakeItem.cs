using UnityEngine;

/// <summary>
/// One row of the card awake dialog: the awake skill's ball, name and text, lit when the card has
/// reached it.
/// </summary>
public class CardAwakeItem : MonoBehaviour
{
	[SerializeField]
	private CardAwakeBall m_ball;
	[SerializeField]
	private SysFontText m_nameText;
	[SerializeField]
	private SysFontText m_detailText;

	public void SetItem( SkillData awakeSkill, bool isOn )
	{
		m_ball.SetBall( awakeSkill, isOn );
		m_nameText.Text = awakeSkill.name;
		m_detailText.Text = awakeSkill.text;
		m_nameText.FontColor = isOn ? Color.white : Color.gray;
	}
}
