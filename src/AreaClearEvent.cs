/*
 * Shows the area-clear window with the area name, the reward card's picture and name, and the
 * crystal count, and plays a sound. A close press destroys the object and then calls the stored
 * callback. Start sets the window's visibility only if Open has not already run. So a caller can
 * let it appear by itself through isAutoOpen, or keep it hidden and fill it later with Open.
 */
using UnityEngine;

//エリアクリア演出: エリア名と報酬 (カード・クリスタル) を見せ、タップで閉じる
public class AreaClearEvent : MonoBehaviour
{
	public delegate void OnCompleteDelegate();

	//trueなら生成されただけで窓を開く。falseなら Open を待つ
	public bool isAutoOpen = true;

	[SerializeField]
	private GameObject m_window;
	[SerializeField]
	private SysFontText m_areaName;
	[SerializeField]
	private SysFontText m_rewardName;
	[SerializeField]
	private SysFontText m_crystalText;
	[SerializeField]
	private GameObject m_rewardCard;

	private OnCompleteDelegate m_onComplete;
	private bool m_isOpen;

	void Start()
	{
		if (!m_isOpen)
		{
			m_window.SetActive(isAutoOpen);
		}
	}

	public void Open(AreaData areaData, OnCompleteDelegate onComplete)
	{
		m_onComplete = onComplete;
		m_isOpen = true;
		m_window.SetActive(true);

		m_areaName.Text = areaData.name;
		CardData card = areaData.rewardCard;
		// The card picture is shown only when there is a card and it has a texture; the name line
		// below still shows the card's name without a texture.
		m_rewardCard.SetActive(card != null && card.middleTexture != null);
		if (card != null && card.middleTexture != null)
		{
			m_rewardCard.renderer.material.mainTexture = card.middleTexture;
		}
		m_rewardName.Text = card != null ? card.name : "";
		// Zero or fewer crystals hides the crystal text, but the text is still set.
		m_crystalText.gameObject.SetActive(areaData.crystal > 0);
		m_crystalText.Text = areaData.crystal.ToString();
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Good);
	}

	/// <summary>
	/// m_isOpen is cleared first, so a second press does nothing. The callback still runs after
	/// Destroy, because Unity removes the object at the end of the frame.
	/// </summary>
	private void OnPressedClose(EX2D_Button button)
	{
		if (!m_isOpen)
		{
			return;
		}
		m_isOpen = false;
		Destroy(gameObject);
		if (m_onComplete != null)
		{
			m_onComplete();
		}
	}
}
