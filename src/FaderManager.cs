using UnityEngine;
using System;

/// <summary>
/// The screen fades, resident in scene "Main": MASTER covers scene changes, MASKING_MENU covers the menus.
/// A fade runs over its time on frames and calls back when it ends. Also shows the connecting cat until
/// the open requests are answered.
/// </summary>
public class FaderManager : EL_Singleton<FaderManager>
{
	public enum TYPE {
		MASTER,
		MASKING_MENU,
	}
	public delegate void OnFaderCompleteDelegate();

	// The times callers give these fades when they name one (QuizManager, GachaMenu).
	private const float MASTER_TIME = 0.5f;
	private const float MASKING_MENU_TIME = 0.2f;

	private class Fader {
		public float alpha;		// 0 = clear, 1 = covered
		public float target;
		public float speed;		// alpha per second
		public Color color;
		public bool fading;
		public Action onComplete;
	}
	private Fader[] faders = { new Fader(), new Fader() };

	[SerializeField]
	private GameObject connectNeco;
	private bool isConnectNeco;

	protected override void Initialize(){
	}

	public bool isFading(TYPE type)
	{
		return faders[(int)type].fading;
	}

	// Covered, or being covered.
	public bool isFade(TYPE type)
	{
		return faders[(int)type].target >= 1f;
	}

	public void FadeOut_Master(OnFaderCompleteDelegate onComplete = null)
	{
		FadeOut(TYPE.MASTER, MASTER_TIME, Color.black, onComplete == null ? null : new Action(onComplete));
	}

	public void FadeIn_Master(Action onComplete = null)
	{
		FadeIn(TYPE.MASTER, MASTER_TIME, Color.black, onComplete);
	}

	public void FadeOut_MaskingMenu(Action onComplete)
	{
		FadeOut(TYPE.MASKING_MENU, MASKING_MENU_TIME, Color.black, onComplete);
	}

	public void FadeIn_MaskingMenu(Action onComplete)
	{
		FadeIn(TYPE.MASKING_MENU, MASKING_MENU_TIME, Color.black, onComplete);
	}

	public void FadeOut(TYPE type, float time, Color color, Action onComplete = null)
	{
		Run(type, 1f, time, color, onComplete);
	}

	public void FadeIn(TYPE type, float time, Color color, Action onComplete = null)
	{
		Run(type, 0f, time, color, onComplete);
	}

	// Clears at once; the pending callback belongs to the screen being left and is dropped.
	public void Clear(TYPE type)
	{
		Fader f = faders[(int)type];
		f.alpha = f.target = 0f;
		f.fading = false;
		f.onComplete = null;
	}

	public void OpenConnectNeco()
	{
		isConnectNeco = true;
		if (connectNeco != null) connectNeco.SetActive(true);
	}

	// A new fade of a type replaces the one running, callback included. A fade to where the fader already is completes at once.
	private void Run(TYPE type, float target, float time, Color color, Action onComplete)
	{
		Fader f = faders[(int)type];
		if (f.alpha == target) {
			f.target = target;
			f.fading = false;
			f.onComplete = null;
			if (onComplete != null) onComplete();
			return;
		}
		f.target = target;
		f.speed = time > 0f ? 1f / time : float.MaxValue;
		f.color = color;
		f.onComplete = onComplete;
		f.fading = true;
	}

	void Update()
	{
		foreach (Fader f in faders) {
			if (!f.fading) continue;
			float step = f.speed * Time.deltaTime;
			f.alpha = f.alpha < f.target ? Mathf.Min(f.alpha + step, f.target) : Mathf.Max(f.alpha - step, f.target);
			if (f.alpha != f.target) continue;
			f.fading = false;
			Action onComplete = f.onComplete;
			f.onComplete = null;
			if (onComplete != null) onComplete();
		}
		if (isConnectNeco && !AbstractNetworkAction.IsConnecting()) {
			isConnectNeco = false;
			if (connectNeco != null) connectNeco.SetActive(false);
		}
	}
}
