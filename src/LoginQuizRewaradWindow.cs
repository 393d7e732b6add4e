/*
 * Fills the reward window with the total of correct answers, up to five upcoming rewards with card
 * icons, and a newline-joined list of rewards already earned. Close presses are passed to a
 * callback set by SetOnClose.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//ログインクイズ報酬ウインドウ: 累計正解数、次の報酬 (先頭5件、カードはアイコン付き) と獲得済みの報酬を見せる
public class LoginQuizRewaradWindow : MonoBehaviour
{
	private const int TOP_REWARD_MAX = 5;

	[SerializeField]
	private SysFontText m_correctTotalText;
	//次の報酬の行 (必要正解数と報酬名)
	[SerializeField]
	private SysFontText[] m_nextRewardTexts;
	[SerializeField]
	private GameObject[] m_nextRewardIcons;
	//獲得済みの報酬
	[SerializeField]
	private SysFontText m_achievedText;

	private Action m_onClose;

	public void initialize(int correctTotal, Texture2D[] topRewardTextures, List<LoginQuizRewardManager.RewardData> achievedList, List<LoginQuizRewardManager.RewardData> nextList)
	{
		m_correctTotalText.Text = correctTotal.ToString();

		//アイコンは先頭5件のうちカード報酬の分だけ、その順に届く
		int textureIndex = 0;
		for (int i = 0; i < m_nextRewardTexts.Length; i++)
		{
			// A row shows only within the first five and within nextList; with 3 rewards, rows 0-2
			// show and the rest hide.
			bool show = i < TOP_REWARD_MAX && i < nextList.Count;
			m_nextRewardTexts[i].gameObject.SetActive(show);
			if (i < m_nextRewardIcons.Length)
			{
				m_nextRewardIcons[i].SetActive(false);
			}
			if (!show)
			{
				continue;
			}
			LoginQuizRewardManager.RewardData data = nextList[i];
			m_nextRewardTexts[i].Text = data.m_rewardNum + ": " + data.m_rewardMainText;
			// textureIndex advances only for card rewards, so the second card reward among the
			// first five gets the second texture; a missing or null texture leaves the icon
			// hidden.
			if (data.m_cardData != null && topRewardTextures != null && textureIndex < topRewardTextures.Length)
			{
				Texture2D icon = topRewardTextures[textureIndex++];
				if (i < m_nextRewardIcons.Length && icon != null)
				{
					m_nextRewardIcons[i].SetActive(true);
					m_nextRewardIcons[i].renderer.material.mainTexture = icon;
				}
			}
		}

		string achieved = "";
		foreach (LoginQuizRewardManager.RewardData data in achievedList)
		{
			// Joined with newlines and no trailing one; an empty list gives empty text.
			achieved += (achieved.Length > 0 ? "\n" : "") + data.m_rewardNum + ": " + data.m_rewardMainText;
		}
		m_achievedText.Text = achieved;
	}

	public void SetOnClose(Action onClose)
	{
		m_onClose = onClose;
	}

	private void OnPressedClose(EX2D_Button button)
	{
		// Disables the pressed button before calling onClose.
		button.ButtonEnable = false;
		if (m_onClose != null)
		{
			m_onClose();
		}
	}
}
