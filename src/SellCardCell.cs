using UnityEngine;
using System;

/// <summary>
/// One slot of the sell window: the card put there, its icon sliding to another place, and a tap
/// that takes the card out again.
/// </summary>
public class SellCardCell : MonoBehaviour
{
	[SerializeField]
	private GameObject m_icon;
	[SerializeField]
	private GameObject m_chara;
	[SerializeField]
	private exSpriteFont m_priceLabel;

	private SellCardWindow m_window;
	private Action m_onTranslated;

	public int Index { get; set; }
	public EditCardInfo CurrentInfo { get; private set; }
	public bool IsEmpty { get { return CurrentInfo == null; } }

	public void Entry( SellCardWindow window )
	{
		m_window = window;
	}

	public void Initialize( EditCardInfo info )
	{
		CurrentInfo = info;
		Refresh();
	}

	public void InitializeAsEmpty()
	{
		CurrentInfo = null;
		Refresh();
	}

	// Takes the card that is on its way here; the mover's completion shows it.
	public void SetReceivableIconTrans( EditCardInfo info )
	{
		CurrentInfo = info;
	}

	public void Refresh()
	{
		m_icon.SetActive( !IsEmpty );
		if( IsEmpty ) return;
		m_chara.renderer.material.mainTexture = CurrentInfo.smallTex;
		m_priceLabel.text = CurrentInfo.price.ToString( "#,0" );
		m_priceLabel.Commit();
	}

	public void IconTranslate( Transform target, Action onComplete )
	{
		StopTranslation();
		m_onTranslated = onComplete;
		iTween.MoveTo( m_icon, iTween.Hash(
			"position", target.position,
			"time", 0.2f,
			"oncomplete", "OnTranslated",
			"oncompletetarget", gameObject ) );
	}

	// A slide in progress ends at once, as if it had arrived.
	public void StopTranslation()
	{
		iTween.Stop( m_icon );
		if( m_onTranslated != null )
		{
			OnTranslated();
		}
	}

	void OnTranslated()
	{
		m_icon.transform.localPosition = Vector3.zero;
		Action onComplete = m_onTranslated;
		m_onTranslated = null;
		onComplete();
	}

	void OnPressCell( EX2D_Button button )
	{
		if( IsEmpty ) return;
		m_window.OnRemove( this );
	}
}
