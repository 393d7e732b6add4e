/*
 * Shows a rank logo for a rarity. Awake hides the logo root. OpenRarity stops its animations,
 * ignores rarities below B_PLUS, stores the rarity and starts a zero-delay coroutine. The
 * coroutine shows the root, plays its animations and the logo sound, and activates only the child
 * that matches; rarity S and above share the S object. CloseRarity destroys this object.
 */
using UnityEngine;
using System.Collections;

public class GachaEventRankUI : MonoBehaviour {
	[SerializeField]
	GameObject	obj_rarity;

	[SerializeField]
	GameObject	obj_rarity_B;
	[SerializeField]
	GameObject	obj_rarity_BPlus;
	[SerializeField]
	GameObject	obj_rarity_A;
	[SerializeField]
	GameObject	obj_rarity_APlus;
	[SerializeField]
	GameObject	obj_rarity_S;

	Consts.RARITY m_rarity;

	// Use this for initialization
	void Awake () {
		Utils.DeactivateChildren(obj_rarity, false);
	}

	// Use this for initialization
	void Start () {
	}
	
	public void OpenRarity(Consts.RARITY rarity) {
		Utils.AnimationPlayAll(obj_rarity, false, null);

		// Below B_PLUS nothing is shown, and m_rarity keeps its previous value.
		if(rarity<Consts.RARITY.B_PLUS)
		{
			return;
		}
		m_rarity = rarity;

		// Started by name with a zero delay; the coroutine still resumes on a later frame, not
		// inside this call.
		StartCoroutine ("OnRarityDelayComplete",0f);
	}

	public void CloseRarity() {
		Destroy (gameObject);
	}

	IEnumerator OnRarityDelayComplete(float time)
	{
		yield return new WaitForSeconds(time);
		Utils.DeactivateChildren(obj_rarity, true);
		Utils.AnimationPlayAll(obj_rarity, true, null);
		
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.GachaLogo,-1);

		Utils.DeactivateChildren(obj_rarity_B,       m_rarity == Consts.RARITY.B);
		Utils.DeactivateChildren(obj_rarity_BPlus,   m_rarity == Consts.RARITY.B_PLUS);
		Utils.DeactivateChildren(obj_rarity_A,       m_rarity == Consts.RARITY.A);
		Utils.DeactivateChildren(obj_rarity_APlus,   m_rarity == Consts.RARITY.A_PLUS);
		// S uses >=, so every rarity from S upward shows the same logo.
		Utils.DeactivateChildren(obj_rarity_S,       m_rarity >= Consts.RARITY.S     );
	}

	// Update is called once per frame
	void Update () {
	}
}
