/*
 * Shows an ad dialog that scales in from zero, enables its market and close buttons only once that
 * tween completes, and reports and opens the market when the market button is pressed. Closing
 * destroys the dialog and invokes the stored completion callback once.
 */
using UnityEngine;

public class ResultAdDialog : MonoBehaviour
{
	[SerializeField]
	private GameObject			m_adObject;

	[SerializeField]
	private EX2D_Button			m_marketButton;
	[SerializeField]
	private EX2D_Button			m_closeButton;

	private System.Action		m_dialogCompleted;

	private int					m_adID				= 0;
	private bool				m_isSendGA			= false;

	private string				m_marketStr			= string.Empty;
	
	public void Initialize(Texture2D _adTex, Texture2D _marketTex, Texture2D _closeTex, string marketStr, bool isSendGA, int adID, System.Action _delegate)
	{
		m_adID				= adID;
		m_isSendGA			= isSendGA;

		m_adObject.renderer.material.mainTexture						= _adTex;

		m_marketButton.gameObject.renderer.material.mainTexture			= _marketTex;
		m_closeButton.gameObject.renderer.material.mainTexture			= _closeTex;

		m_marketStr														= marketStr;

		m_dialogCompleted												= _delegate;

		m_marketButton.ButtonEnable										= false;
		m_closeButton.ButtonEnable										= false;

		// x and y start at 0 so the 0.2 second ScaleTo below grows the dialog to full size;
		// OnInitializeComplete re-enables the buttons when it ends.
		gameObject.transform.localScale									= new Vector3(0f, 0f, 1f);

		iTween.ScaleTo(gameObject, iTween.Hash("x", 1, "y", 1, "time", 0.2f, "islocal", true, "easetype", iTween.EaseType.linear, "oncomplete", "OnInitializeComplete", "oncompletetarget", gameObject));
	}

	void OnInitializeComplete()
	{
		m_marketButton.ButtonEnable										= true;
		m_closeButton.ButtonEnable										= true;
	}

	void OnPressedMarket()
	{
		// The page view is tracked only when isSendGA was true, but the ad post and market launch
		// happen on every press.
		if (m_isSendGA == true)
		{
			Native.TrackPageView("/ad/" + m_adID);
		}
		EL_Singleton<AsyncManager>.GetInstance().PostSubData(AsyncManager.PostType.AD, m_adID.ToString());
		Native.LaunchMarket(m_marketStr);
	}

	void OnPressedClose()
	{
		m_marketButton.ButtonEnable										= false;
		m_closeButton.ButtonEnable										= false;

		// Destroy is deferred to the end of the frame, so the callback below still runs; clearing
		// it makes a second close call a no-op.
		Destroy(this.gameObject);

		if (null != m_dialogCompleted)
		{
			m_dialogCompleted();
			m_dialogCompleted											= null;
		}
	}
}
