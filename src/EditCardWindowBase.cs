using UnityEngine;

/// <summary>
/// Base of the card screen's windows: the card list they take cards from, the shared submit and
/// back buttons, and the touch block while a request runs.
/// </summary>
public class EditCardWindowBase : MonoBehaviour
{
	[SerializeField]
	protected EditCardCommonUI m_commonUI;

	protected EditCardManager m_inventory;

	protected virtual void Awake()
	{
		m_inventory = EL_Singleton<EditCardManager>.GetInstance();
	}

	protected void SetupCommonUI()
	{
		m_commonUI.Setup( OnSubmit, OnBack );
		m_commonUI.BlockTouch( false );
	}

	protected void RefreshSubmitBtn( EditCardCommonUI.SubmitType type, bool isEnable )
	{
		m_commonUI.RefreshSubmitBtn( type, isEnable );
	}

	protected void BlockTouch( bool isBlock )
	{
		m_commonUI.BlockTouch( isBlock );
	}

	protected virtual void OnSubmit()
	{
	}

	protected virtual void OnBack()
	{
	}
}
