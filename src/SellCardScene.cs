using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// The card screen's sell step: sends the chosen cards to /card/sell and refreshes the player's
/// status before the window goes on.
/// </summary>
public class SellCardScene : EL_Singleton<SellCardScene>
{
	private ArrayList m_sellIds;
	private Action m_onComplete;

	protected override void Initialize()
	{
	}

	public void RequestSell( EditCardInfo[] infos, Action onComplete )
	{
		m_onComplete = onComplete;
		m_sellIds = new ArrayList();
		foreach( EditCardInfo info in infos )
		{
			m_sellIds.Add( info.id );
		}
		Request();
	}

	void Request()
	{
		NetworkRequestManager.GetInstance().requestCardSell( m_sellIds, OnSell, ( int state ) => { ShowError( state, Request ); } );
	}

	void RequestUserStatus()
	{
		EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData( OnUserStatus );
	}

	void OnSell( int sales, int totalMoney, ArrayList userCardDataList )
	{
		Debug.Log( "CardSell: " + m_sellIds.Count + " cards for " + sales + ", money " + totalMoney );
		RequestUserStatus();
	}

	void OnUserStatus( int result )
	{
		if( result < 0 )
		{
			ShowError( result, RequestUserStatus );
			return;
		}
		m_onComplete();
	}

	// As the card manager does: 0 gives up to the fatal screen, anything else retries.
	void ShowError( int state, Action retry )
	{
		EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog( 2, state, ( int result ) => {
			if( result == 0 )
			{
				EL_Singleton<GameManager>.GetInstance().ChangeScene( GameManager.SceneState.FATAL );
			}
			else
			{
				retry();
			}
		} );
	}
}
