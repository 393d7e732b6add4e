/*
 * Drives the quiz mascot. Initialize hides the Hum object, enables the cat collider and wraps the
 * cat_fix child in a Cat, which later Play calls go through. Hum swaps textures instead of
 * animating but is not selected here. Translate moves the whole object with iTween and runs a
 * one-shot callback when the move ends.
 */
using UnityEngine;

public class LoginQuizWizController : MonoBehaviour {

	[SerializeField] private GameObject m_catRoot;
	[SerializeField] private Collider m_catCollider;
	[SerializeField] private GameObject m_hum;

	private interface IWiz
	{
		void Initialize();
		void PlayCorrect();
		void PlayMiss();
	}

	private class Hum : IWiz
	{
		private GameObject m_humObj;
		public Hum(GameObject hum){ 
			m_humObj = hum; 
		}

		public void Initialize()
		{
			SetTexture("wiz256_wink");
		}
		public void PlayCorrect()
		{
			SetTexture("wiz256_nyaha");
		}
		/// <summary>
		/// A miss leaves the texture unchanged.
		/// </summary>
		public void PlayMiss()
		{
		}

		private void SetTexture(string textureName)
		{
			// Loads from Resources/Textures/NPC; a missing name gives a null texture.
			m_humObj.renderer.material.mainTexture = Resources.Load("Textures/NPC/" + textureName) as Texture;
		}
	}

	private class Cat : IWiz
	{
		private GameObject m_catObj;
		private LoginQuizNekoAnimation m_animation;
		public Cat(GameObject cat){ 
			m_catObj = cat; 
		}

		public void Initialize()
		{
			m_animation = m_catObj.GetComponent<LoginQuizNekoAnimation>();
			m_animation.Play(LoginQuizNekoAnimation.NEKO_ANIM_TYPE.LOOP_1);

		}

		public void PlayCorrect()
		{
			m_animation.Play(LoginQuizNekoAnimation.NEKO_ANIM_TYPE.NYAO);

		}

		public void PlayMiss()
		{
			m_animation.Play(LoginQuizNekoAnimation.NEKO_ANIM_TYPE.JITOME);
		}
	}

	public void Initialize()
	{

		// Must run before PlayCorrect or PlayIncorrect, since m_wiz is null until then.
		m_hum.SetActive(false);
		m_catCollider.gameObject.SetActive(true);

		// FindChild looks only at direct children of the cat root.
		m_wiz = new Cat( m_catRoot.transform.FindChild("cat_fix").gameObject);

		m_wiz.Initialize();
	}

	public void SetUntouchable()
	{
		m_catCollider.gameObject.SetActive(false);
	}

	public void PlayCorrect()
	{
		m_wiz.PlayCorrect();
	}

	public void PlayIncorrect()
	{
		m_wiz.PlayMiss();
	}

	private IWiz m_wiz;

	public void Translate(Vector3 localPos, float time, System.Action onComplete)
	{
		// Only one callback is kept; a new Translate before the previous move ends replaces it.
		m_onCompleteTrans = onComplete;
		// iTween calls OnCompleteTrans by name on this object, so that method must keep its name.
		iTween.MoveTo(this.gameObject, iTween.Hash("islocal", true, "position", localPos, "oncomplete","OnCompleteTrans", "time", time, "easetype", iTween.EaseType.easeInOutBack));
	}

	private System.Action m_onCompleteTrans;

	/// <summary>
	/// The callback is cleared before it runs so it fires at most once per move.
	/// </summary>
	void OnCompleteTrans()
	{
		System.Action onComplete = m_onCompleteTrans;
		m_onCompleteTrans = null;
		if( onComplete != null )
		{
			onComplete();
		}
	}

}
