/*
 * A dialog that shows an account name and a custom button label, then reports the user's choice of
 * back or password through a one-shot callback. Open stores the callback and enables the buttons.
 * Close disables them, invokes the callback and destroys the dialog's GameObject.
 */
using UnityEngine;

public class AdvancedConfirmGoogle : MonoBehaviour
{
	public enum STATE
	{
		MAIN,
		EXIT,
	}

	public enum RESULT
	{
		BACK,
		PASSWORD,
	}

	[SerializeField]
	private SysFontText	m_TextAccount;
	[SerializeField]
	private SysFontText	m_TextButton;
	
	private System.Action<RESULT>	m_OnCompleteHandle;

	// Open
	public void	Open( string button_text, string account, System.Action<RESULT> onCompleteHandle)
	{

		m_OnCompleteHandle	= onCompleteHandle;
		
		m_TextButton.Text	= button_text;
		m_TextAccount.Text	= account;
		
		ChangeState( STATE.MAIN);
	}

	// Close.
	public void Close(RESULT result)
	{
		// Buttons are disabled before the callback runs, so the dialog takes no second press while
		// it closes.
		ChangeState( STATE.EXIT);

		//  コールバック呼ぶ.
		if( m_OnCompleteHandle != null)
		{
			m_OnCompleteHandle( result);
			// The handler is cleared after the call, so a repeated Close cannot report a result
			// twice.
			m_OnCompleteHandle	= null;
		}

		Destroy(gameObject);
	}

	/// <summary>
	/// パスワードを忘れた時のボタンを選択
	/// </summary>
	private void	OnPressedPasswordChange( EX2D_Button button)
	{
		Close( RESULT.PASSWORD);
	}

	//  キャンセル選択
	private void	OnPressedBack( EX2D_Button button)
	{
		Close( RESULT.BACK);
	}

	// ステート変更
	private void	ChangeState( STATE state)
	{
		// Buttons are enabled only in MAIN and disabled for every other state.
		EX2D_Button[]	tBtns	= GetComponentsInChildren<EX2D_Button>();
		if( tBtns != null)
		{
			foreach( var tBtn in tBtns)
			{
				tBtn.ButtonEnable	= ( state == STATE.MAIN);
			}
		}
	}
}
