/*
 * Runs the event field's log ticker, back button and bottom buttons, with one block flag for the
 * back button and one for the bottom buttons. Each flag both disables its buttons and makes their
 * press handlers return early. Initialize stores the mini map callback and unblocks both groups,
 * and a back press blocks itself before changing to the portal scene.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// UI of the defence event field: the log ticker, the back button and the bottom buttons (mini map).
/// </summary>
public class DefenceUI : MonoBehaviour {

	#region SerializeField
	[SerializeField]
	private DefenceLogCtrl m_logCtrl;

	[SerializeField]
	private EX2D_Button m_backButton;

	[SerializeField]
	private EX2D_Button[] m_bottomButtons;
	#endregion

	private Action m_openMiniMap;
	private bool m_isBackBlock;
	private bool m_isBottomBlock;


	public void Initialize( Action openMiniMap ) {
		m_openMiniMap = openMiniMap;
		SetBackButtonBlock( false );
		SetBottomButtonBlock( false );
	}

	public void setLogs( List<DefenceLogCtrl.LogData> logs ) {
		m_logCtrl.SetLog( logs );
	}

	public void SetBackButtonBlock( bool isBlock ) {
		m_isBackBlock = isBlock;
		m_backButton.ButtonEnable = !isBlock;
	}

	public void SetBottomButtonBlock( bool isBlock ) {
		m_isBottomBlock = isBlock;
		foreach( var button in m_bottomButtons ) {
			button.ButtonEnable = !isBlock;
		}
	}

	private void OnPressedBack( EX2D_Button button ) {
		if( m_isBackBlock ) {
			return;
		}
		// Set before the scene change so that more taps during the change are ignored.
		m_isBackBlock = true;
		DefenceManager.GetInstance().ChangeScene( DefenceManager.Scene.PORTAL );
	}

	private void OnPressedMiniMap( EX2D_Button button ) {
		if( m_isBottomBlock ) {
			return;
		}
		// A null callback makes the mini map button do nothing.
		if( m_openMiniMap != null ) {
			m_openMiniMap();
		}
	}
}
