using UnityEngine;

/// <summary>
/// The card screen's tutorial: the player's tutorial step, the compose tutorial's mode (2001 base,
/// 2003 material), the pointing finger, and the talks and dialogs of EditCardTutorialManager as
/// the card manager enters each mode.
/// </summary>
public class CardTutorial : EL_Singleton<CardTutorial>
{
	private const int MODE_MIX_BASE = (int)CARD_MANAGER.CARD_TUTORIAL_MODE.TUTORIAL_MODE_POWERUP;
	private const int MODE_MIX_MATERIAL = 2003;

	private int m_cardTutorialMode;
	private int m_checkedMode = -1;
	private GameObject m_finger;
	private Vector3 m_fingerFrom;
	private Vector3 m_fingerTo;

	// True while a tutorial talk holds the screen; the menu's buttons stay off meanwhile.
	public bool IsChangeScene { get; private set; }

	protected override void Initialize()
	{
	}

	EditCardTutorialManager Tutorial { get { return EL_Singleton<EditCardTutorialManager>.GetInstance(); } }

	public int getTutorialStatus()
	{
		return (int)EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId();
	}

	public int getCardTutorialMode()
	{
		return m_cardTutorialMode;
	}

	public void setCardTutorialMode( int mode )
	{
		m_cardTutorialMode = mode;
	}

	public bool IsTutorialDeck()
	{
		return getTutorialStatus() == (int)ALO.TUTORIALID.CARD_MENU_VIEW_IN;
	}

	public bool IsTutorialPowerUp()
	{
		return getTutorialStatus() == (int)ALO.TUTORIALID.CARD_MENU_VIEW_POWERUP_BTN;
	}

	// Runs every frame from the card manager; acts once each time its mode changes.
	public void TutorialStartCheck()
	{
		int mode = EL_Singleton<CardManager>.GetInstance().GetMode();
		if( mode == m_checkedMode ) return;
		m_checkedMode = mode;

		Consts.TUTORIAL_ID id = EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId();
		switch( mode )
		{
		case CardManager.CARD_MODE_MENULIST:
			if( id == Consts.TUTORIAL_ID.CARD_2 || id == Consts.TUTORIAL_ID.CARD_DECK )
			{
				IsChangeScene = true;
				Tutorial.TryTalkIntro( OnTalkEnd );
			}
			break;
		case CardManager.CARD_MODE_SETDECK:
			if( id == Consts.TUTORIAL_ID.CARD_DECK )
			{
				IsChangeScene = true;
				Tutorial.TryTalkAboutDeck( OnTalkEnd );
			}
			break;
		case CardManager.CARD_MODE_MIX:
			if( m_cardTutorialMode == MODE_MIX_BASE )
			{
				Tutorial.TalkMixSelectBase( () => {} );
			}
			break;
		case CardManager.CARD_MODE_SELL:
			if( id == Consts.TUTORIAL_ID.CARD_SALE )
			{
				IsChangeScene = true;
				Tutorial.TryTalkAboutSell( OnTalkEnd );
			}
			break;
		case CardManager.CARD_MODE_EVOL:
			if( EL_Singleton<PlayersStatus>.GetInstance().GetCardTutorialStatus_Evol() != 1 )
			{
				IsChangeScene = true;
				Tutorial.TryTalkAboutEvol( OnTalkEnd );
			}
			break;
		}
	}

	void OnTalkEnd()
	{
		IsChangeScene = false;
		// A talk may move the step on (card_2 to CARD_DECK), and the menu sets its buttons only as it
		// starts: it is made again, so that its buttons follow the new step.
		CardMenu menu = (CardMenu)FindObjectOfType( typeof( CardMenu ) );
		if( menu == null ) return;
		GameObject again = (GameObject)Instantiate( EL_Singleton<CardManager>.GetInstance().CardMenuList, menu.transform.position, menu.transform.rotation );
		again.transform.parent = menu.transform.parent;
		Destroy( menu.gameObject );
	}

	// The simple card tutorial explains each mode once, in a dialog.
	public void TutorialDialogInit()
	{
		if( !EL_Singleton<PlayersStatus>.GetInstance().IsSimpleCardTutorial ) return;
		switch( EL_Singleton<CardManager>.GetInstance().GetMode() )
		{
		case CardManager.CARD_MODE_SETDECK:	Tutorial.TrySimpleDeckTutorialDialog();	break;
		case CardManager.CARD_MODE_MIX:		Tutorial.TrySimpleMixTutorialDialog();	break;
		case CardManager.CARD_MODE_SELL:	Tutorial.TrySimpleSellTutorialDialog();	break;
		}
	}

	// The compose tutorial talks as the base (2001) and then the material (2003) are set.
	public void CardManagerTalkSubs( int mode )
	{
		if( mode == MODE_MIX_BASE )
		{
			Tutorial.TalkMixSelectMaterial( () => { setCardTutorialMode( MODE_MIX_MATERIAL ); } );
		}
		else if( mode == MODE_MIX_MATERIAL )
		{
			Tutorial.TalkMixExecute( () => { setCardTutorialMode( 0 ); } );
		}
	}

	#region Finger
	public bool getIsFingerEnable()
	{
		return m_finger != null;
	}

	public void CardTutorialFingerInit( Vector3 from, Vector3 to )
	{
		CardTutorialFingerDestroy();
		m_finger = (GameObject)Instantiate( Resources.Load( "Prefabs/Tutorial/Finger" ) );
		m_finger.transform.parent = transform;
		m_fingerFrom = from;
		m_fingerTo = to;
		resetFingerMove();
	}

	// Puts the finger back at its start; it moves on to its end in a loop when the two differ.
	public void resetFingerMove()
	{
		if( m_finger == null ) return;
		iTween.Stop( m_finger );
		m_finger.transform.position = m_fingerFrom;
		if( m_fingerFrom != m_fingerTo )
		{
			iTween.MoveTo( m_finger, iTween.Hash( "position", m_fingerTo, "time", 0.9f,
				"easeType", iTween.EaseType.linear, "looptype", iTween.LoopType.loop ) );
		}
	}

	public void setActiveFinger( bool isActive )
	{
		if( m_finger != null ) m_finger.SetActive( isActive );
	}

	public void CardTutorialFingerDestroy()
	{
		if( m_finger == null ) return;
		Destroy( m_finger );
		m_finger = null;
	}
	#endregion
}
