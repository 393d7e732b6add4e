using UnityEngine;
using System;

/// <summary>
/// The submit and back buttons shared by the card screen's windows.
/// </summary>
public class EditCardCommonUI : MonoBehaviour
{
	public enum SubmitType
	{
		DECK = 0,
		MIX,
		EVOL,
		SELL,
	}

	[SerializeField]
	private EX2D_Button m_submitButton;
	[SerializeField]
	private EX2D_Button m_backButton;
	[SerializeField]
	private exSprite m_submitSprite;

	private Action m_onSubmit;
	private Action m_onBack;
	private bool m_isSubmitEnable;
	private bool m_isBlock;

	public void Setup( Action onSubmit, Action onBack )
	{
		m_onSubmit = onSubmit;
		m_onBack = onBack;
	}

	// The submit button is named after its window's action and greyed while it can't be used.
	public void RefreshSubmitBtn( SubmitType type, bool isEnable )
	{
		m_isSubmitEnable = isEnable;
		m_submitButton.AliasName = type.ToString();
		m_submitSprite.color = isEnable ? Color.white : Color.gray;
		m_submitSprite.Commit();
		RefreshButtons();
	}

	public void BlockTouch( bool isBlock )
	{
		m_isBlock = isBlock;
		RefreshButtons();
	}

	void RefreshButtons()
	{
		m_submitButton.ButtonEnable = m_isSubmitEnable && !m_isBlock;
		m_backButton.ButtonEnable = !m_isBlock;
	}

	void OnSubmitButton( EX2D_Button button )
	{
		if( !m_submitButton.ButtonEnable || m_onSubmit == null ) return;
		m_onSubmit();
	}

	void OnBackButton( EX2D_Button button )
	{
		if( !m_backButton.ButtonEnable || m_onBack == null ) return;
		m_onBack();
	}
}
