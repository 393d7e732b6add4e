/*
 * Drives the reveal overlays: touch prompt, name window and rank logo, all hidden in Awake.
 * OpenTouch shows the prompt and pulses its alpha between touch_moji_alpha and 1 in an endless
 * ping-pong loop. OpenWindow sets the text and collapses the window, then after window_delay_time
 * grows its width to full over window_time. OpenRarity waits rarity_delay_time and then shows the
 * logo for the rarity. The delays are public fields, so callers can set them before calling the
 * Open methods, as GachaEventCrystal does.
 */
using UnityEngine;

public class GachaEventUI : MonoBehaviour {
	[SerializeField]
	GameObject	obj_touch;
	[SerializeField]
	exSprite	obj_touch_moji;

	[SerializeField]
	GameObject	obj_window;
	[SerializeField]
	SysFontText	text_window;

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

	public float	touch_moji_time	= 1.0f;
	public float	touch_moji_alpha	= 0.5f;

	public float	window_delay_time	= 4.0f;
	public float	window_time	= 0.25f;

	public float	rarity_delay_time	= 4.0f;

	// Use this for initialization
	void Awake () {
		// シーンUIを非表示
		Utils.DeactivateChildren(obj_touch, false);
		Utils.DeactivateChildren(obj_window, false);
		Utils.DeactivateChildren(obj_rarity, false);
	}

	// Use this for initialization
	void Start () {
		Utils.AnimationPlayAll(obj_rarity, false, null);
	}
	
	public void OpenTouch()
	{
		Utils.DeactivateChildren(obj_touch, true);

		// Tween values land in OnTouchMojiUpdate; for example, with alpha 0.5 and time 1, alpha
		// swings 0.5 → 1 → 0.5 each two seconds.
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", touch_moji_alpha,
			"to", 1.0f,
			"time", touch_moji_time,
			"onupdate", "OnTouchMojiUpdate",
			"looptype", iTween.LoopType.pingPong));
	}

	public void CloseTouch() {
		Utils.DeactivateChildren(obj_touch, false);
	}

	void OnTouchMojiUpdate(float param) {
		obj_touch_moji.color = new Color(1, 1, 1, param);
	}

	public void OpenWindow(string text) {
		Utils.DeactivateChildren(obj_window, true);

		// A zero x-scale keeps the window invisible during the delay while its text is already
		// set.
		obj_window.transform.localScale = new Vector3(0.0f, 1, 1);
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 0,
			"to", 1,
			"time", window_delay_time,
			"onupdate", "dummy",
			"oncomplete", "OnWindowDelayComplete"));

		text_window.Text = text;
	}

	void OnWindowDelayComplete() {
		obj_window.transform.localScale = new Vector3(0.0f, 1, 1);
		iTween.ScaleTo(obj_window, iTween.Hash("x", 1, "islocal", true, "time", window_time, "easetime", iTween.EaseType.linear));
	}

	public void OpenRarity(Consts.RARITY rarity) {
		if(rarity<Consts.RARITY.B_PLUS)
		{
			return;
		}
		// The rarity is carried to the completion callback through oncompleteparams; the tween
		// value itself is discarded.
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 0,
			"to", 1,
			"time", rarity_delay_time,
			"onupdate", "dummy",
			"oncomplete", "OnRarityDelayComplete",
			"oncompleteparams", rarity));
	}

	void OnRarityDelayComplete(Consts.RARITY rarity) {
		Utils.DeactivateChildren(obj_rarity, true);
		Utils.AnimationPlayAll(obj_rarity, true, null);
		
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.GachaLogo,-1);

		Utils.DeactivateChildren(obj_rarity_B,       rarity == Consts.RARITY.B);
		Utils.DeactivateChildren(obj_rarity_BPlus,   rarity == Consts.RARITY.B_PLUS);
		Utils.DeactivateChildren(obj_rarity_A,       rarity == Consts.RARITY.A);
		Utils.DeactivateChildren(obj_rarity_APlus,   rarity == Consts.RARITY.A_PLUS);
		// Every rarity from S upward shares the S logo.
		Utils.DeactivateChildren(obj_rarity_S,       rarity >= Consts.RARITY.S);
	}

	// Update is called once per frame
	void Update () {
	}
}
