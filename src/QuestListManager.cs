/*
 * Plays the exit of the quest list. SelectQuest slides every other row off to x 500, with each row
 * starting 0.1 s after the one before it. It moves the chosen row to the first row's height and
 * hides the scroll bar. iTween then calls OnSelectComplete, which clears the stored callback
 * before it calls it, so the callback runs only once.
 */
using UnityEngine;
using System;

//クエスト (難易度) 選択のスクロールリスト: 選んだ行を先頭の位置へ寄せ、他の行は退場させる
public class QuestListManager : ScrollList
{
	private Action m_onSelectComplete;

	public void SetAllButton(bool enable)
	{
		foreach (ScrollListItem item in m_scrollObjList)
		{
			foreach (EX2D_Button button in item.GetComponentsInChildren<EX2D_Button>())
			{
				button.ButtonEnable = enable;
			}
		}
	}

	//行が無ければすぐ onComplete。あれば選んだ行の移動が終わってから
	public void SelectQuest(Action onComplete, int index)
	{
		m_onSelectComplete = onComplete;
		if (index < 0 || index >= m_scrollObjList.Count)
		{
			OnSelectComplete();
			return;
		}
		float topY = m_scrollObjList[0].transform.localPosition.y;
		for (int i = 0; i < m_scrollObjList.Count; i++)
		{
			if (i == index)
			{
				// With 4 rows the chosen row waits 0.3 s, the same delay as index 3, before it
				// moves.
				iTween.MoveTo(m_scrollObjList[i].gameObject, iTween.Hash("y", topY, "islocal", true, "time", 0.2f, "delay", (m_scrollObjList.Count - 1) * 0.1f,
					"easetype", iTween.EaseType.linear, "oncomplete", "OnSelectComplete", "oncompletetarget", gameObject));
			}
			else
			{
				iTween.MoveTo(m_scrollObjList[i].gameObject, iTween.Hash("x", 500, "islocal", true, "time", 0.2f, "delay", i * 0.1f, "easetype", iTween.EaseType.linear));
			}
		}
		m_scrollBarRoot.gameObject.SetActive(false);
	}

	private void OnSelectComplete()
	{
		Action onComplete = m_onSelectComplete;
		m_onSelectComplete = null;
		if (onComplete != null)
		{
			onComplete();
		}
	}
}
