/*
 * Shows a full-screen texture that closes on a background tap through a master fade-out. It then
 * runs the caller's callback once and destroys itself.
 */
using UnityEngine;
using System;

public class ComingSoon : MonoBehaviour {
	[SerializeField]
	private MeshRenderer m_MeshRenderer;
	[SerializeField]
	private Transform m_AdjustWindow;
	private Action m_OnComplete;

	public void Open(Texture2D texture,Action onComplete)
	{
		m_OnComplete = onComplete;
		m_MeshRenderer.material.mainTexture = texture;
		var aspect = Camera.main.aspect;
		//0.75はunityのポスターモードの時の縦横比
		var adjestAspect = aspect / 0.75f;
		m_AdjustWindow.localScale = new Vector3(adjestAspect,adjestAspect,1.0f);
	}

	void OnPressedBG (EX2D_Button button)
	{
		Close();
	}

	public void Close(){
		EL_Singleton<FaderManager>.GetInstance().FadeOut_Master(
			() => {
				Finalize();
		}
		) ;
	}

	void Finalize ()
	{
		if (m_OnComplete != null)
		{
			m_OnComplete();
			m_OnComplete = null;
		}
		Destroy(gameObject);
	}
}
