using UnityEngine;

/// <summary>
/// One card of the card list: its small image, and a cover while the card is chosen elsewhere or
/// can't be chosen.
/// </summary>
public class InventoryCardCell : MonoBehaviour
{
	[SerializeField]
	private GameObject m_chara;
	[SerializeField]
	private GameObject m_cover;

	public EditCardInfo Info { get; private set; }

	public void Initialize( EditCardInfo info, bool isDisable )
	{
		Info = info;
		// The cell is told when the card's small image arrives.
		info.EntryRefreshCharaOnUpdateSmallTex( this );
		m_cover.SetActive( isDisable || info.IsSelected );
		RefreshChara();
	}

	public void RefreshChara()
	{
		m_chara.renderer.material.mainTexture = Info.smallTex;
	}
}
