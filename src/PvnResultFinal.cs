/*
 * Fills the three text fields of the PvN final result from the player's result and the rank before
 * and after, and runs the close callback once when tapped.
 */
using UnityEngine;
using System;

/// The PvN final result: the player's order and scores and the rank before and after; tapping closes it.
public class PvnResultFinal : MonoBehaviour
{
	public SysFontText orderText;
	public SysFontText scoreText;
	public SysFontText rankText;
	private Action onClosed;

	public void Open(PvnUserResultData result, PvnData before, PvnData after, int rankPoint, QuestManager.QuestResult questResult, QuestManager.LoseType loseType, Action _onClosed)
	{
		onClosed = _onClosed;
		// A win shows the order; any other result shows the lose type's enum name.
		orderText.Text = questResult == QuestManager.QuestResult.Win ? result.order.ToString() : loseType.ToString();
		scoreText.Text = result.qScore + " / " + result.tScore;
		string beforeName = before != null ? before.name : string.Empty;
		// A null after keeps the before name, e.g. "A > A (5)".
		string afterName = after != null ? after.name : beforeName;
		rankText.Text = beforeName + " > " + afterName + " (" + rankPoint + ")";
	}

	private void OnPushClose(EX2D_Button button)
	{
		Action cb = onClosed;
		// Clearing it first makes later taps do nothing.
		onClosed = null;
		if (cb != null)
		{
			cb();
		}
	}
}
