/*
 * Drives the card screen tutorials: talk scenes and one-button dialogs whose completion advances
 * tutorial state stored in PlayersStatus. Each Try method first checks the current TutorialID or a
 * per-feature status flag; when the check fails it returns without calling its callback, so
 * callers continue only on a match. The main chain moves the tutorial ID to CARD_DECK,
 * CARD_POWERUP, CARD_SALE and FRIEND_OPEN, and each step is sent through SetTutorialProgress
 * before the callback runs. The enhancement part steps through MixStep, and a single finger
 * pointer object is created, moved and destroyed to guide the player.
 */
using UnityEngine;
using System;

public class EditCardTutorialManager : EL_Singleton<EditCardTutorialManager>
{
	enum MixStep
	{
		SELECT_BASE = 0,
		SELECT_MATERIAL,
		EXECUTE,
		DONE,
	}

	/// <summary>
	/// Current stage of the enhancement tutorial. Each TalkMix method runs only at its own stage
	/// and advances the stage by one once its talk finishes, so the methods have to be called in
	/// order.
	/// </summary>
	MixStep	m_mixStep;
	GameObject m_pointer;

	#region Singleton
	protected override void Initialize()
	{

	}
	#endregion

	#region Properties
	Consts.TUTORIAL_ID TutorialID { get { return EL_Singleton<PlayersStatus>.GetInstance().TutorialId; } }
	#endregion

	void Talk( string scriptName, Action onFinish )
	{
		// The talk prefab is placed under this object at z -410. TalkManager.Open receives this
		// object and the script name, and onFinish runs when the talk ends.
		GameObject obj = (GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/Talk/Talk"));
		obj.transform.parent = transform;
		obj.transform.localPosition = new Vector3(0f, 0f, -410f);
		EL_Singleton<TalkManager>.GetInstance().Open(scriptName, gameObject, () => {
			onFinish();
		}, true, null);
	}
	
	#region Intro
	/// <summary>
	/// Runs only while TutorialID is CARD_2 or CARD_DECK. If the deck status is already 1, the talk
	/// and the progress request are both skipped and onSuccess is called at once. Otherwise the
	/// status is set to 1 only after SetTutorialProgress completes.
	/// </summary>
	public void TryTalkIntro( Action onSuccess )
	{
		if( TutorialID != Consts.TUTORIAL_ID.CARD_2
		   && TutorialID != Consts.TUTORIAL_ID.CARD_DECK ) return;
		if( EL_Singleton<PlayersStatus>.GetInstance().GetCardTutorialStatus_Deck() == 1 )
		{
			onSuccess();
			return;
		}

		Talk("card_2", () => {
			
			EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress( Consts.TUTORIAL_ID.CARD_DECK, 0, () => {
				EL_Singleton<PlayersStatus>.GetInstance().SetCardTutorialStatus_Deck(1);
				onSuccess();
			}, true);
		});
	}
	#endregion

	#region Deck
	/// <summary>
	/// Same pattern one stage later: it checks for CARD_DECK and the power-up status, and advances
	/// the tutorial to CARD_POWERUP.
	/// </summary>
	public void TryTalkAboutDeck( Action onSuccess )
	{
		if( TutorialID != Consts.TUTORIAL_ID.CARD_DECK ) return;
		if( EL_Singleton<PlayersStatus>.GetInstance().GetCardTutorialStatus_PowerUp() == 1 )
		{
			onSuccess();
			return;
		}

		Talk("card_deck", () => {
			
			EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress( Consts.TUTORIAL_ID.CARD_POWERUP, 0, () => {
				EL_Singleton<PlayersStatus>.GetInstance().SetCardTutorialStatus_PowerUp(1);
				onSuccess();
			}, true);
		});
	}
	#endregion

	#region Mix
	public bool IsTutorialMix()
	{
		return TutorialID == Consts.TUTORIAL_ID.CARD_POWERUP;
	}

	/// <summary>
	/// No talk is shown here; it succeeds only while the ID is CARD_POWERUP.
	/// </summary>
	public void TryTalkAboutMix( Action onSuccess )
	{
		if( TutorialID != Consts.TUTORIAL_ID.CARD_POWERUP ) return;
		onSuccess();
	}

	public void TalkMixSelectBase( Action onFinish )
	{
		// Setting SELECT_BASE first restarts the sequence on every call, which leaves the
		// TutorialID as the only condition checked.
		m_mixStep = MixStep.SELECT_BASE;
		if( TutorialID != Consts.TUTORIAL_ID.CARD_POWERUP
		   || m_mixStep != MixStep.SELECT_BASE ) return;

		// Any pointer left over from the previous stage is removed before the talk appears.
		EL_Singleton<EditCardTutorialManager>.GetInstance().DestroyFingerPoint();

		Talk("card_powerup_1", () => {
			++m_mixStep;
			onFinish();
		});
	}

	public void TalkMixSelectMaterial( Action onFinish )
	{
		if( TutorialID != Consts.TUTORIAL_ID.CARD_POWERUP
		   || m_mixStep != MixStep.SELECT_MATERIAL ) return;

		EL_Singleton<EditCardTutorialManager>.GetInstance().DestroyFingerPoint();
		
		Talk("card_powerup_2", () => {
			++m_mixStep;
			onFinish();
		});
	}

	public void TalkMixExecute( Action onFinish )
	{
		if( TutorialID != Consts.TUTORIAL_ID.CARD_POWERUP
		   || m_mixStep != MixStep.EXECUTE ) return;

		EL_Singleton<EditCardTutorialManager>.GetInstance().DestroyFingerPoint();
		
		Talk("card_powerup_3", () => {
			++m_mixStep;
			onFinish();
		});
	}

	/// <summary>
	/// Checks for CARD_SALE rather than CARD_POWERUP. It can run once the ID has moved on to
	/// CARD_SALE, as TryRequestDoneMixTutorialStep does, and once the three earlier talks have
	/// brought the stage to DONE.
	/// </summary>
	public void TalkMixDone( Action onFinish )
	{
		if( TutorialID != Consts.TUTORIAL_ID.CARD_SALE
		   || m_mixStep != MixStep.DONE ) return;

		EL_Singleton<EditCardTutorialManager>.GetInstance().DestroyFingerPoint();
		
		Talk("card_powerup_4", () => {
			++m_mixStep;
			onFinish();
		});
	}

	/// <summary>
	/// Unlike the Try methods above, this one always calls onFinish. It calls it directly when the
	/// ID is not CARD_POWERUP, and otherwise after progress has been set to CARD_SALE.
	/// </summary>
	public void TryRequestDoneMixTutorialStep( Action onFinish )
	{
		if( TutorialID != Consts.TUTORIAL_ID.CARD_POWERUP )
		{
			onFinish();
			return;
		}

		EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress( Consts.TUTORIAL_ID.CARD_SALE, 0, () => {
			onFinish();
		}, true);
	}
	#endregion

	#region Sell
	public void TryTalkAboutSell( Action onSuccess )
	{
		if( TutorialID != Consts.TUTORIAL_ID.CARD_SALE ) return;

		Talk("card_sale", () => {

			EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress( Consts.TUTORIAL_ID.FRIEND_OPEN, 0, () => {
				onSuccess();
			}, true);

		});
	}
	#endregion

	#region Evol
	/// <summary>
	/// Plays until the evol status becomes 1, regardless of which tutorial is current. The script
	/// choice depends on the ordering of the TutorialID enum: IDs at or past EVENT_GLASS get the
	/// second script.
	/// </summary>
	public void TryTalkAboutEvol( Action onSuccess )
	{
		if( EL_Singleton<PlayersStatus>.GetInstance().GetCardTutorialStatus_Evol() == 1 ) return;

		string name = "card_evol_1";
		if( TutorialID >= Consts.TUTORIAL_ID.EVENT_GLASS) name = "card_evol_2";

		Talk( name, () => {
			EL_Singleton<PlayersStatus>.GetInstance().SetCardTutorialStatus_Evol(1);
			onSuccess();
		});
	}
	#endregion

	#region SimpleTutoDeck
	/// <summary>
	/// Shows a one-button dialog only while the deck status is not 1. Closing the dialog sets the
	/// status to 1 whatever the result, so the dialog appears once. The mix and sell variants below
	/// follow the same pattern with their own flags.
	/// </summary>
	public void TrySimpleDeckTutorialDialog()
	{
		if( EL_Singleton<PlayersStatus>.GetInstance().GetCardTutorialStatus_Deck() == 1 ) return;
		
		string title =  GameString.GetString("TUTO_CARD_DIALOG_DECK_TITLE");
		string message =  GameString.GetString("TUTO_CARD_DIALOG_DECK_BODY");
		UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/System/Dialog"));
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( DialogManager.DialogType.TYPE_YES_ONLY, title, message );
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( ( int result ) => { OnFinishSimpleDeck( result ); } );
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );
	}

	void OnFinishSimpleDeck( int result )
	{
		EL_Singleton<PlayersStatus>.GetInstance().SetCardTutorialStatus_Deck(1);
	}
	#endregion

	#region SimpleTutoMix
	public void TrySimpleMixTutorialDialog()
	{
		if( EL_Singleton<PlayersStatus>.GetInstance().GetCardTutorialStatus_PowerUp() == 1 ) return;
		
		string title =  GameString.GetString("TUTO_CARD_DIALOG_POWERUP_TITLE");
		string message =  GameString.GetString("TUTO_CARD_DIALOG_POWERUP_BODY");
		UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/System/Dialog"));
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( DialogManager.DialogType.TYPE_YES_ONLY, title, message );
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( ( int result ) => { OnFinishSimpleMix( result ); } );
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );
	}
	
	void OnFinishSimpleMix( int result )
	{
		EL_Singleton<PlayersStatus>.GetInstance().SetCardTutorialStatus_PowerUp(1);
	}
	#endregion

	#region SimpleTutoSell
	public void TrySimpleSellTutorialDialog()
	{
		if( EL_Singleton<PlayersStatus>.GetInstance().GetCardTutorialStatus_Sell() == 1 ) return;
		
		string title =  GameString.GetString("TUTO_CARD_DIALOG_SELL_TITLE");
		string message =  GameString.GetString("TUTO_CARD_DIALOG_SELL_BODY");
		UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/System/Dialog"));
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( DialogManager.DialogType.TYPE_YES_ONLY, title, message );
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( ( int result ) => { OnFinishSimpleSell( result ); } );
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );
	}
	
	void OnFinishSimpleSell( int result )
	{
		EL_Singleton<PlayersStatus>.GetInstance().SetCardTutorialStatus_Sell(1);
	}
	#endregion

	#region FingerPoint
	public void DestroyFingerPoint()
	{
		if( m_pointer == null ) return;
		UnityEngine.Object.Destroy( m_pointer );
		m_pointer = null;
	}

	/// <summary>
	/// Reuses an existing pointer by re-parenting it, so at most one pointer exists. relative is a
	/// local offset under target.
	/// </summary>
	public void FingerPoint( Transform target, Vector3 relative )
	{
		if( m_pointer != null )
		{
			m_pointer.transform.parent = target;
			m_pointer.transform.localPosition = relative;
			return;
		}
		m_pointer = (GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/Tutorial/Finger"));
		m_pointer.transform.parent = target;
		m_pointer.transform.localPosition = relative;
	}
	
	/// <summary>
	/// The pointer starts at frm plus frmRelative in local space. It then moves linearly, in a
	/// loop, over 0.9 seconds to the world position of to plus toRelative, so toRelative is a
	/// world-space offset.
	/// </summary>
	public void FingerPointToPoint( Transform frm, Vector3 frmRelative, Transform to, Vector3 toRelative )
	{
		FingerPoint( frm, frmRelative );

		iTween.MoveTo( m_pointer.gameObject, iTween.Hash(
			"position", to.transform.position + toRelative,
			"time", 0.9f,
			"easeType", iTween.EaseType.linear,
			"looptype", iTween.LoopType.loop) );
	}
	#endregion
}
