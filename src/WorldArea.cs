/*
 * Shows one world-map area as an icon, a name and extra sprites, placed at the coordinates in its
 * AreaData and drawn according to a progress state. SetInfo must run first, because UpdateParts,
 * the one-argument SetButtonEnable and the press forwarding all read the stored index, data and
 * handler. A state change can also be animated: iTween drives a value from event_anim_in_scale to
 * 1, redraws the parts when the tween starts, scales sprites on each update, and then calls the
 * caller's completion delegate.
 */
using UnityEngine;

public class WorldArea : MonoBehaviour 
{
	public exSprite sprite_icon;
	public exSprite sprite_name;
	public exSprite sprite_fukidashi;
	public exSprite sprite_state;
	public EX2D_Button button_icon;

	/// <summary>
	/// area_index selects an entry here, so only indices 0 to 4 are valid. Sprite names are built
	/// from it: for index 2 the icon is "forest_on" or "forest_off" and the name sprite is
	/// "forest_name".
	/// </summary>
	private string[] area_name = new string[] {"harbor", "royal_capital", "forest", "water", "thunder"};

	private int area_index;
	private AreaData area_data;

	public delegate void OnChangeStateAnimationCompleteDelegate();
	private OnChangeStateAnimationCompleteDelegate onChangeStateAnimationCompleteDelegate;

	public float event_anim_in_scale;
	public float event_anim_time;
	public float event_anim_delay;

	public void SetInfo(int _index, AreaData _data, System.Action<AreaData> _onPressHandle)
	{
		area_index = _index;
		area_data = _data;

		onPressHandle = _onPressHandle;

		// Each area gets its own depth, -10 per index step: index 0 sits at z -10 and index 4 at z
		// -50.
		gameObject.transform.localPosition = new Vector3((float)area_data.x, (float)area_data.y, -10f * (area_index + 1));

		UpdateParts((Consts.PROGRESS)area_data.state);
	}

	public void UpdateParts(Consts.PROGRESS state)
	{
		// A state outside the switch leaves this false, so the area is drawn like LOCKED without
		// touching its child sprites.
		bool is_on = false;
		switch (state)
		{
		case Consts.PROGRESS.LOCKED:
			is_on = false;
			Utils.DeactivateChildren(sprite_fukidashi.gameObject, false);
			Utils.DeactivateChildren(sprite_state.gameObject, false);
			break;
		case Consts.PROGRESS.NEW:
			is_on = true;
			Utils.DeactivateChildren(sprite_fukidashi.gameObject, false);
			// NEW is the only state that passes true for the state sprite's children; the
			// fukidashi sprite gets false in every case.
			Utils.DeactivateChildren(sprite_state.gameObject, true);
			break;
		case Consts.PROGRESS.NORMAL:
			is_on = true;
			Utils.DeactivateChildren(sprite_fukidashi.gameObject, false);
			Utils.DeactivateChildren(sprite_state.gameObject, false);
			break;
		case Consts.PROGRESS.JUST_CLEARD:
			is_on = true;
			Utils.DeactivateChildren(sprite_fukidashi.gameObject, false);
			Utils.DeactivateChildren(sprite_state.gameObject, false);
			break;
		case Consts.PROGRESS.CLEARD:
			is_on = true;
			Utils.DeactivateChildren(sprite_fukidashi.gameObject, false);
			Utils.DeactivateChildren(sprite_state.gameObject, false);
			break;
		}

		string name = area_name[area_index] + "_" + (is_on ? "on" : "off");

		// The sprite index is looked up by name in the icon's current atlas, so that atlas must
		// hold both the "_on" and "_off" entries for every area.
		sprite_icon.SetSprite(sprite_icon.atlas, sprite_icon.atlas.GetIndexByName(name));
		sprite_icon.Commit();

		SetButtonEnable(is_on, state);

		if (is_on)
		{
			Utils.DeactivateChildren(sprite_name.gameObject, true);

			string name_text = area_name[area_index] + "_name";

			sprite_name.SetSprite(sprite_name.atlas, sprite_name.atlas.GetIndexByName(name_text));
			sprite_name.Commit();
		}
		else
		{
			Utils.DeactivateChildren(sprite_name.gameObject, false);
		}
	}

	/// <summary>
	/// Uses the state stored by SetInfo rather than the displayed one, which can differ after
	/// UpdateParts is called with another state.
	/// </summary>
	public void SetButtonEnable(bool _isEnable)
	{
		SetButtonEnable(_isEnable, (Consts.PROGRESS)area_data.state);
	}
	public void SetButtonEnable(bool _isEnable, Consts.PROGRESS state)
	{
		switch (state) 
		{
		case Consts.PROGRESS.LOCKED:
			button_icon.ButtonEnable = false;
			break;
		default:
			// An area set up with a null press handler stays disabled here even when _isEnable is
			// true.
			button_icon.ButtonEnable = _isEnable && onPressHandle != null;
			break;
		}

		// This tutorial step enables the button in every state, LOCKED included, and overrides
		// both branches above.
		if (EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId() == Consts.TUTORIAL_ID.FRIEND_OPEN && EL_Singleton<PlayersStatus>.GetInstance().GetTutorialIdSub() == 1) {
			button_icon.ButtonEnable = true;
		}
	}

	private System.Action<AreaData> onPressHandle= null;
	/// <summary>
	/// Ignores the button argument and passes this area's stored AreaData to the handler, doing
	/// nothing when no handler was given.
	/// </summary>
	private void OnPressedButton(EX2D_Button button)
	{
		if (onPressHandle != null)
		{
			onPressHandle(area_data);
		}
	}

	public void ChangeStateAnimationStart(Consts.PROGRESS new_state, OnChangeStateAnimationCompleteDelegate handle)
	{
		onChangeStateAnimationCompleteDelegate = handle;

		// Only NEW and JUST_CLEARD animate. Any other state calls the completion delegate at once
		// and does not redraw the parts. iTween finds the named callbacks by method name on this
		// GameObject, so renaming them stops the animation steps.
		switch (new_state)
		{
		case Consts.PROGRESS.NEW:
			iTween.ValueTo (gameObject, iTween.Hash
			(
				"from", event_anim_in_scale,
				"to", 1,
				"time", event_anim_time,
				"delay", event_anim_delay,
				"easetype", iTween.EaseType.easeInOutBack, 
				"onstart", "OnChangeStateAnimationStart",
				"onstartparams", new_state,
				"onupdate", "OnChangeStateAnimationNewUpdate", 
				"oncomplete", "OnChangeStateAnimationComplete"
			));
			break;
		case Consts.PROGRESS.JUST_CLEARD:
			iTween.ValueTo (gameObject, iTween.Hash
				(
					"from", event_anim_in_scale,
					"to", 1,
					"time", event_anim_time,
					"delay", event_anim_delay,
					"easetype", iTween.EaseType.easeInOutBack, 
					"onstart", "OnChangeStateAnimationStart",
					"onstartparams", new_state,
					"onupdate", "OnChangeStateAnimationClearUpdate", 
					"oncomplete", "OnChangeStateAnimationComplete"
				));
			break;
		default:
			OnChangeStateAnimationComplete();
			break;
		}
	}

	private void OnChangeStateAnimationStart(Consts.PROGRESS state)
	{
		UpdateParts(state);
	}
	/// <summary>
	/// Scales the icon, name and state sprites together with the tweened value, growing them from
	/// event_anim_in_scale to full size.
	/// </summary>
	private void OnChangeStateAnimationNewUpdate(float param)
	{
		sprite_icon.gameObject.transform.localScale = new Vector3(param, param, 1);
		sprite_name.gameObject.transform.localScale = new Vector3(param, param, 1);
		sprite_state.gameObject.transform.localScale = new Vector3(param, param, 1);
	}
	private void OnChangeStateAnimationClearUpdate(float param)
	{
		sprite_fukidashi.gameObject.transform.localScale = new Vector3(param, param, 1);
	}
	/// <summary>
	/// The delegate stays stored after it runs and is replaced on the next
	/// ChangeStateAnimationStart.
	/// </summary>
	private void OnChangeStateAnimationComplete()
	{
		if (onChangeStateAnimationCompleteDelegate != null)
		{
			onChangeStateAnimationCompleteDelegate();
		}
	}

	/// <summary>
	/// Moves the root and all four sprites to the given layer. WorldEvent passes 15.
	/// </summary>
	public void SetLayer(int layer)
	{
		gameObject.layer = layer;
		sprite_icon.gameObject.layer = layer;
		sprite_name.gameObject.layer = layer;
		sprite_fukidashi.gameObject.layer = layer;
		sprite_state.gameObject.layer = layer;
	}

	private void Start(){
		// Needs an object named "BGParent" in the scene when this tutorial step is active, because
		// GameObject.Find returns null and reading its transform would throw.
		if (EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId () == Consts.TUTORIAL_ID.FRIEND_OPEN && EL_Singleton<PlayersStatus>.GetInstance().GetTutorialIdSub() == 1) {
			Force_Guid.load_finger(GameObject.Find("BGParent").transform,new Vector3(-86.10213f,-93.91016f,-468.7588f),new Vector3(0,0,0),2,new Vector3(0,0,0));
		}
	}
}
