using UnityEngine;
using System.Collections;

/// <summary>
/// The card screen's compose step as the compose movie reads it: the base card before and after
/// the compose, its level-ups and awake level, taken from the card manager's list.
/// </summary>
public class MixCardScene : EL_Singleton<MixCardScene>
{
	public class AwakeLevelUpInfo
	{
		public bool isAwakeSkillUp;
		public int oldAwakeSkillLevel;
		public int newAwakeSkillLevel;
	}

	// The base card chosen last (mixParam 1 in the card list), kept as the server sent it.
	private int m_baseId;
	private JSONObject m_baseJson;

	CardManager Cards { get { return EL_Singleton<CardManager>.GetInstance(); } }

	protected override void Initialize()
	{
	}

	void Update()
	{
		if( Cards == null || Cards.m_cardInfoList == null || Cards.GetMode() != CardManager.CARD_MODE_MIX ) return;
		foreach( CardManager.CardInfo info in Cards.m_cardInfoList )
		{
			if( info.mixParam == 1 )
			{
				m_baseId = info.id;
				m_baseJson = info.userDeckData.LastUserDeckJSONObject;
				return;
			}
		}
	}

	static EditCardInfo ToInfo( JSONObject json )
	{
		UserCardData data = new UserCardData();
		data.json2UserCard( json );
		return new EditCardInfo( data );
	}

	public EditCardInfo GetBeforeMixBase()
	{
		return ToInfo( m_baseJson );
	}

	// After the compose the card list holds the base card's new values under the same id.
	public EditCardInfo GetAfterMixBase()
	{
		foreach( CardManager.CardInfo info in Cards.m_cardInfoList )
		{
			if( info.id == m_baseId && info.userDeckData != null )
			{
				return ToInfo( info.userDeckData.LastUserDeckJSONObject );
			}
		}
		return GetBeforeMixBase();
	}

	public ArrayList GetAfterLevelData()
	{
		return Cards.getAfterlevelData();
	}

	public AwakeLevelUpInfo GetAwakeLevelUpInfo()
	{
		AwakeLevelUpInfo info = new AwakeLevelUpInfo();
		info.oldAwakeSkillLevel = GetBeforeMixBase().awakeSkillLevel;
		info.newAwakeSkillLevel = GetAfterMixBase().awakeSkillLevel;
		info.isAwakeSkillUp = info.newAwakeSkillLevel > info.oldAwakeSkillLevel;
		return info;
	}

	// The power-up tutorial ends with the first compose.
	public void OnCompleteMixAnimation()
	{
		Debug.Log( "Mix animation complete: " + m_baseId );
		EditCardTutorialManager tutorial = EL_Singleton<EditCardTutorialManager>.GetInstance();
		tutorial.TryRequestDoneMixTutorialStep( () => {
			tutorial.TalkMixDone( () => {} );
		} );
	}
}
