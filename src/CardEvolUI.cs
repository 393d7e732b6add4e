using UnityEngine;

/// <summary>
/// The evolve movie's result panel: opens with the evolved card's title.
/// </summary>
public class CardEvolUI : MonoBehaviour
{
	[SerializeField]
	private GameObject m_window;
	[SerializeField]
	private SysFontText m_titleText;

	void Awake()
	{
		m_window.transform.localScale = new Vector3( 1.0f, 0.0f, 1.0f );
	}

	public void Open( string title )
	{
		m_titleText.Text = title;
		iTween.ScaleTo( m_window, iTween.Hash( "y", 1.0f, "islocal", true, "easetype", iTween.EaseType.easeInOutQuad, "time", 0.3f ) );
	}
}
