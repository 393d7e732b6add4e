/*
 * Shows one quest's title, text, rating and required action cost, and on click hands that quest to
 * a RaidPortal if one was given.
 */
using UnityEngine;

public class RaidLevelButton : MonoBehaviour
{
	[SerializeField]
	SysFontText titleText;
	[SerializeField]
	SysFontText commentText;
	[SerializeField]
	SysFontText lvText;
	[SerializeField]
	SysFontText costText;
	
	private QuestData questData;
	private RaidPortal m_raidPortal;

	public void SetData(QuestData data, RaidPortal callbackTarget)
	{
		questData = data;
		m_raidPortal = callbackTarget;
		titleText.Text = data.title;
		commentText.Text = data.text;
		lvText.Text = data.pvnRatingInfo;
		// The cost line is built from a localized format string filled with the quest's
		// requiredAction.
		costText.Text = string.Format(GameString.GetString("STAGE_REQUIRE_MP"), data.requiredAction);
	}

	void OnClick(EX2D_Button button)
	{
		Debug.Log("RaidLevelButton OnClick");
		// Unity's object-to-bool check is false for a null or destroyed portal, so a button set up
		// with no target only logs the click.
		if (m_raidPortal)
		{
			m_raidPortal.SelectedQuestData(questData);
		}
	}
}
