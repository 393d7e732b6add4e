/*
 * Runs the card sort dialog. Each sort button calls Execute with a SortType, which asks
 * EditCardManager to sort, calls the completion callback and moves the highlight from the previous
 * button to the new one. Initialize must run first: it stores the callback and highlights the
 * current sort type and direction as held by EditCardManager. The ascending and descending buttons
 * store the direction and then force a re-sort with the unchanged type.
 */
using UnityEngine;

public class EditCardSortDialog : MonoBehaviour
{
	[SerializeField]
	GameObject m_sortNew;
	[SerializeField]
	GameObject m_sortAtk;
	[SerializeField]
	GameObject m_sortElem;
	[SerializeField]
	GameObject m_sortCost;
	[SerializeField]
	GameObject m_sortHp;
	[SerializeField]
	GameObject m_sortLv;
	[SerializeField]
	GameObject m_sortFav;
	[SerializeField]
	GameObject m_sortRace;
	[SerializeField]
	GameObject m_sortRarity;
	[SerializeField]
	GameObject m_sortAscendig;
	[SerializeField]
	GameObject m_sortDescending;
	[SerializeField]
	EX2D_Button m_dialogClose;
	[SerializeField]
	SysFontText m_sortMessage;

	/// <summary>
	/// Button currently shown as selected. Execute compares against it to ignore a tap on the type
	/// that is already active.
	/// </summary>
	private GameObject m_curObj;
	private System.Action m_onCompleteSort;

	public void Initialize( System.Action onCompleteSort )
	{
		m_onCompleteSort = onCompleteSort;
		EditCardManager.SortType type = EL_Singleton<EditCardManager>.GetInstance().GetSortType();
		m_curObj = GetSortButton( type );
		SetButtonSprite( m_curObj, true );

		bool isAsc = EL_Singleton<EditCardManager>.GetInstance().GetSortAscending();
		SetButtonSprite( m_sortAscendig, isAsc );
		SetButtonSprite( m_sortDescending, !isAsc );

		m_sortMessage.Text = GameString.GetString( "CARD_SORT_MESSAGE" );
	}

	void onButtonClose()
	{
		UnityEngine.Object.Destroy( gameObject );
	}

	void onSortNew()
	{
		Execute( EditCardManager.SortType.NONE );
	}
	
	void onSortAttack()
	{
		Execute( EditCardManager.SortType.ATK );
	}
	
	void onSortElement()
	{
		Execute( EditCardManager.SortType.ATTR );
	}
	
	void onSortCost()
	{
		Execute( EditCardManager.SortType.COST );
	}
	
	void onSortHp()
	{
    Execute( EditCardManager.SortType.HP );
	}
	
	void onSortLevel()
	{
    Execute( EditCardManager.SortType.LV );
	}
	
	void onSortFavorite()
	{
		Execute( EditCardManager.SortType.FAVORITE );
	}

	void onSortRace()
	{
		Execute( EditCardManager.SortType.RACE );
	}
	
	void onSortRarity()
	{
		Execute( EditCardManager.SortType.RARITY );
	}
	
	void onSortAscending()
	{
		// Force is true only when the direction actually changes. Tapping the direction that is
		// already active re-sorts nothing and only resets the two direction sprites.
		bool isForce = !EL_Singleton<EditCardManager>.GetInstance().GetSortAscending();
		EL_Singleton<EditCardManager>.GetInstance().SetSortAscending( true );
		Execute( EL_Singleton<EditCardManager>.GetInstance().GetSortType(), isForce );
		SetButtonSprite( m_sortAscendig, true );
		SetButtonSprite( m_sortDescending, false );
	}

	void onSortDescending()
	{
		bool isForce = EL_Singleton<EditCardManager>.GetInstance().GetSortAscending();
		EL_Singleton<EditCardManager>.GetInstance().SetSortAscending( false );
		Execute( EL_Singleton<EditCardManager>.GetInstance().GetSortType(), isForce );
		SetButtonSprite( m_sortAscendig, false );
		SetButtonSprite( m_sortDescending, true );
	}

	/// <summary>
	/// Without force, choosing the selected type returns early, with no sound and no sort. All
	/// buttons are disabled around the sort and the callback. Every call here is synchronous, so
	/// they are re-enabled before the method returns.
	/// </summary>
	void Execute( EditCardManager.SortType type, bool force = false )
	{
		GameObject obj = GetSortButton( type );
		if( !force && obj == m_curObj )
		{
			return;
		}

		LockButton( true );

		EL_Singleton<EditCardManager>.GetInstance().PlaySound( EditCardManager.SE.SORT );
		EL_Singleton<EditCardManager>.GetInstance().Sort( type );
		if( m_onCompleteSort != null )
		{
			m_onCompleteSort();
		}
		
		// The highlight moves only after the sort and the callback have run. The previous button
		// is reset before the new one is set, so when force re-picks the same button it still ends
		// up highlighted.
		SetButtonSprite( m_curObj, false );
		m_curObj = obj;
		SetButtonSprite( m_curObj, true );

		LockButton( false );
	}

	/// <summary>
	/// A selected button gets the first sprite and a height of 56; an unselected one gets the
	/// second sprite and a height of 48. Both sprites are looked up by name in the sprite's own
	/// atlas.
	/// </summary>
	void SetButtonSprite( GameObject obj, bool isEnable )
	{
		exSprite playSprite = ( exSprite )obj.GetComponent( typeof( exSprite ) );

		if( isEnable )
		{
			playSprite.SetSprite( playSprite.atlas, playSprite.atlas.GetIndexByName( "4_btn_card_ok" ), false );
			playSprite.height = ( float )56;
		}
		else
		{
			playSprite.SetSprite( playSprite.atlas, playSprite.atlas.GetIndexByName( "2_btn_sort" ), false );
			playSprite.height = ( float )48;
		}
	}

	/// <summary>
	/// Any type not listed falls back to m_sortNew.
	/// </summary>
	GameObject GetSortButton( EditCardManager.SortType type )
	{
		switch( type )
		{
		case EditCardManager.SortType.NONE:		return m_sortNew;
		case EditCardManager.SortType.ATK:		return m_sortAtk;
		case EditCardManager.SortType.ATTR:		return m_sortElem;
		case EditCardManager.SortType.COST:		return m_sortCost;
		case EditCardManager.SortType.HP:		return m_sortHp;
		case EditCardManager.SortType.LV:		return m_sortLv;
		case EditCardManager.SortType.FAVORITE:	return m_sortFav;
		case EditCardManager.SortType.RACE:		return m_sortRace;
		case EditCardManager.SortType.RARITY:	return m_sortRarity;
		}
		return m_sortNew;
	}

	public void LockButton( bool isEnable )
	{
		// Indices 0 to 8 are cast to SortType and resolved through GetSortButton, so only the type
		// buttons are toggled. The two direction buttons are left as they are.
		for( int i = 0; i < 9; ++i )
		{
			EX2D_Button button = ( EX2D_Button )GetSortButton( ( EditCardManager.SortType )i ).GetComponent( typeof( EX2D_Button ) );
			button.ButtonEnable = !isEnable;
		}

		m_dialogClose.ButtonEnable = !isEnable;
	}
}
