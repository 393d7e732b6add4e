using UnityEngine;

/// <summary>
/// The card screen's evolve step as the evolve movie reads it: the evolved card's name from the card
/// manager.
/// </summary>
public class EvolCardScene : EL_Singleton<EvolCardScene>
{
	protected override void Initialize()
	{
	}

	public string AfterEvolName
	{
		get { return EL_Singleton<CardManager>.GetInstance().get_after_evol_cardname(); }
	}

	// The card manager has already rebuilt its list with the evolved card.
	public void OnCompleteEvolAnimation()
	{
		Debug.Log( "Evol animation complete: " + AfterEvolName );
	}
}
