using UnityEngine;
using System;

/// <summary>
/// The card screen that CARD_MAIN loads: it starts the card manager held by the same prefab and
/// answers the EditCard parts (sort, sound, category, inventory) from it.
/// </summary>
public class EditCardManager : EL_Singleton<EditCardManager>
{
	// CardManager's sort modes
	public enum SortType
	{
		NONE = (int)CardManager.SORT_STYLE.NONE,
		ATK = (int)CardManager.SORT_STYLE.ATK,
		HP = (int)CardManager.SORT_STYLE.HP,
		COST = (int)CardManager.SORT_STYLE.COST,
		LV = (int)CardManager.SORT_STYLE.LV,
		ATTR = (int)CardManager.SORT_STYLE.ATTR,
		FAVORITE = (int)CardManager.SORT_STYLE.FAVORITE,
		RACE = (int)CardManager.SORT_STYLE.RACE,
		RARITY = (int)CardManager.SORT_STYLE.RARITY,
	}

	// CardManager.CardManager_SEPlay numbers
	public enum SE
	{
		CARD_SET = (int)CardManager.CARDMANAGER_SOUND.CARD_SET,
		CARD_REMOVE = (int)CardManager.CARDMANAGER_SOUND.CARD_REMOVE,
		CARD_SELL = (int)CardManager.CARDMANAGER_SOUND.CARD_SELL,
		SORT = (int)CardManager.CARDMANAGER_SOUND.CARD_SORT,
	}

	private Action m_onPushSortButton;

	CardManager Cards { get { return EL_Singleton<CardManager>.GetInstance(); } }

	protected override void Initialize()
	{
	}

	// The menu that the card manager makes and drops is the card menu prefab, as its field would
	// name it in the prefab.
	void Start()
	{
		Cards.CardMenuList = (GameObject)Resources.Load( "Prefabs/Card/CardMenuList" );
		Cards.Init();
	}

	public EditCardBase.Category CurrentCategory
	{
		get { return (EditCardBase.Category)Cards.GetMode(); }
	}

	public void PlaySound( SE se )
	{
		Cards.CardManager_SEPlay( (int)se );
	}

	public SortType GetSortType()
	{
		return (SortType)Cards.getSortMode();
	}

	public bool GetSortAscending()
	{
		return Cards.getSortAscending();
	}

	public void SetSortAscending( bool isAscending )
	{
		Cards.setSortAscending( isAscending );
	}

	public void Sort( SortType type )
	{
		if( m_onPushSortButton != null )
		{
			m_onPushSortButton();
		}
		Cards.reqSort( (int)type );
	}

	#region Inventory
	public void SetOnPushSortButton( Action onPush )
	{
		m_onPushSortButton = onPush;
	}

	// Redraws the card list page.
	public void Refresh()
	{
		Cards.InitCardIconPage();
	}

	public InventoryCardCell SearchCell( EditCardInfo info )
	{
		foreach( InventoryCardCell cell in GetComponentsInChildren<InventoryCardCell>() )
		{
			if( cell.Info != null && cell.Info.id == info.id )
			{
				return cell;
			}
		}
		return null;
	}
	#endregion
}
