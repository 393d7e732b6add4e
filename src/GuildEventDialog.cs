/*
 * Shows one guild event reward with an optional banner. On the close tap it destroys itself and
 * then reports to the caller's close action.
 */
using UnityEngine;
using System;

//ギルドイベント報酬ダイアログ: 日別順位・個人スコア・総合順位の報酬を見せ、タップで閉じる
public class GuildEventDialog : MonoBehaviour
{
	public enum RewardType
	{
		DAILY,
		SCORE,
		TOTAL,
	}

	[SerializeField]
	private GameObject m_banner;
	[SerializeField]
	private SysFontText m_valueText;
	[SerializeField]
	private SysFontText m_dateText;
	//報酬がプレゼントBOXに入った時の表示
	[SerializeField]
	private GameObject m_presentAdded;

	private Action m_onClose;

	//value は DAILY/TOTAL なら順位、SCORE なら得点。date は DAILY のみ
	public void initialize(RewardType type, bool present, int value, int date, Texture2D banner, Action onClose)
	{
		m_onClose = onClose;

		m_banner.SetActive(banner != null);
		if (banner != null)
		{
			m_banner.renderer.material.mainTexture = banner;
		}
		m_valueText.Text = value.ToString();
		m_dateText.gameObject.SetActive(type == RewardType.DAILY);
		m_dateText.Text = date.ToString();
		m_presentAdded.SetActive(present);
	}

	private void OnPressedClose(EX2D_Button button)
	{
		// The action is taken and cleared first so that it runs at most once. Destroy takes effect
		// only at the end of the frame, so the callback still runs on a live object.
		Action onClose = m_onClose;
		m_onClose = null;
		Destroy(gameObject);
		if (onClose != null)
		{
			onClose();
		}
	}
}
