/*
 * Plays world-map events in order. It builds one WorldArea per area, drawn as LOCKED, then zooms
 * and pans its own camera to each event's area. A NEW event plays the area's NEW animation and
 * then shows a dialog. Any other state shows a dialog first and then plays the JUST_CLEARD
 * animation. After the last event the camera zooms and pans back, and the completion delegate
 * runs. SetEventDataList must be called before Start, which begins event 0 at once; an empty list
 * throws on that first index. All callbacks read the current event through current_event_index.
 */
using UnityEngine;
using System;
using System.Collections;

public class WorldEvent : MonoBehaviour
{
	public class EventData
	{
		public Consts.PROGRESS	state;
		/// <summary>
		/// Indexes both the GameManager area list and area_obj, so it must be below the number of
		/// areas.
		/// </summary>
		public int				area_index;
	}
	private ArrayList event_data_list;
	private int current_event_index;

	[SerializeField]
	private GameObject			BG;
	private GameObject			event_camera;
	private GameObject[]		area_obj;

    /// <summary>
    /// The zoom-in target is zoom_default times this rate. With a default orthographic size of 5
    /// and a rate of 0.5 the camera tweens to 2.5, which shows half the height and so zooms in.
    /// </summary>
    public float camera_zoom_rate = 0.5f;
	public float camera_zoom_in_time = 2f;
    public float camera_zoom_out_time = 1f;
    public float camera_move_time = 1f;
	public float camera_move_delay = 0.5f;

	private float zoom_default;
	/// <summary>
	/// Tracks the live camera size so that each new zoom tween starts from where the last one
	/// stopped.
	/// </summary>
	private float zoom_param;

    public delegate void OnCompleteDelegate();
	private OnCompleteDelegate onCompleteDelegate;

    public void SetEventDataList(ArrayList list)
    {
        event_data_list = list;
	}

    void Start()
    {
		// マップで音変わるのでBGMだけ再生しなおす
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.BGM.Main);

        ArrayList area_data_list = EL_Singleton<GameManager>.GetInstance().GetAreaDataList();
        area_obj = new GameObject[area_data_list.Count];
		for(int i=0; i<area_data_list.Count; i++)
		{
			AreaData area_data = (AreaData)area_data_list[i];
            area_obj[i] = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/World/WorldArea"));
            area_obj[i].transform.parent = BG.transform;
			// A null press handler keeps these buttons disabled, unless the tutorial override
			// enables them. Forcing LOCKED overrides the state that SetInfo drew, so each event
			// can reveal its area.
			area_obj[i].GetComponent<WorldArea>().SetInfo(i, area_data, null);
			area_obj[i].GetComponent<WorldArea>().SetLayer(15);
			area_obj[i].GetComponent<WorldArea>().UpdateParts(Consts.PROGRESS.LOCKED);
		}
		event_camera = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/World/WorldEventCamera"));
        // The camera prefab's own orthographic size becomes the zoom level that StartExit returns
        // to.
        zoom_default = event_camera.GetComponent<Camera>().orthographicSize;
		zoom_param = zoom_default;

		StartEvent(0);
	}

    void OnDestroy()
    {
		// The event camera is instantiated without a parent, so it would outlive this object if it
		// were not destroyed here.
		Destroy(event_camera);
    }

    void Update()
    {
    }

    public void SetCompleteDelegate(OnCompleteDelegate handle)
    {
		onCompleteDelegate = handle;
    }

    void StartEvent(int event_index)
	{
		current_event_index = event_index;

		// 取得したデータから、表示する場所、解放か解放済みかを判定

        EventData	data = (EventData)event_data_list[current_event_index];

		// 地域データを取得して、そこに向かってビューを移動させる
        ArrayList area_data_list = EL_Singleton<GameManager>.GetInstance().GetAreaDataList();
        AreaData	area_data = (AreaData)area_data_list[data.area_index];

		// The zoom tween and the move run for the same time, but only the zoom has an oncomplete,
		// and that callback drives the sequence.
		iTween.ValueTo(gameObject, iTween.Hash
		(
			"from", zoom_param, 
			"to", zoom_default * camera_zoom_rate, 
			"time", camera_zoom_in_time, 
			"easetype", iTween.EaseType.easeOutQuad, 
			"onupdate", "OnEventCameraZoomUpdate",
			"oncomplete", "OnEventCameraZoomInComptete"

		));
		// The target is the UI camera's local position plus the area offset that WorldArea.SetInfo
		// used. With the UI camera at (0,0) and an area at (120,-40), the camera moves to
		// (120,-40).
		iTween.MoveTo(event_camera.gameObject, iTween.Hash
		(
			"x", EL_Singleton<GameManager>.GetInstance().UICamera.transform.localPosition.x + area_data.x,
			"y", EL_Singleton<GameManager>.GetInstance().UICamera.transform.localPosition.y + area_data.y,
			"islocal", true,
			"time", camera_zoom_in_time, 
			"easetype", iTween.EaseType.easeOutQuad
		));

		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.ZoomIn);
	}
	private void OnEventCameraZoomUpdate(float param)
	{
		zoom_param = param;
		event_camera.GetComponent<Camera>().orthographicSize = zoom_param;
	}
	private void OnEventCameraZoomInComptete()
	{
		EventData data = (EventData)event_data_list[current_event_index];

		// Only NEW takes the animation-first path; every other state is handled as cleared.
		if (data.state == Consts.PROGRESS.NEW)
		{
			area_obj[data.area_index].GetComponent<WorldArea>().ChangeStateAnimationStart(Consts.PROGRESS.NEW, OnEvantNewAreaAnimationComplete);
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.NewArea); 
		}
		else
		{
			GameObject obj = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));

			// The place key is built from the zero-padded area index, so index 3 gives
			// "AREA_03_0", and that place string fills the message template.
			String place = GameString.GetString(String.Format("AREA_{0:D2}_0", data.area_index));
			String msg = String.Format(GameString.GetString("WORLD_EVENT_CLEAR"), place);
			String title = GameString.GetString("WORLD_EVENT_TITLE");
			
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(1, title, msg);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(OnEvantOldAreaDialogCloseComplete);
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		}
	}
	private void OnEvantOldAreaDialogCloseComplete(int result)
	{
		EventData	data = (EventData)event_data_list[current_event_index];
		area_obj[data.area_index].GetComponent<WorldArea>().ChangeStateAnimationStart(Consts.PROGRESS.JUST_CLEARD, OnEvantComplete);
	}
	private void OnEvantNewAreaAnimationComplete()
	{
		EventData	data = (EventData)event_data_list[current_event_index];

		GameObject obj = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
		
		String place = GameString.GetString(String.Format("AREA_{0:D2}_0", data.area_index));
		String msg = String.Format(GameString.GetString("WORLD_EVENT_NEW"), place);
		String title = GameString.GetString("WORLD_EVENT_TITLE");
		
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(1, title, msg);
		// The dialog result is ignored and the sequence always moves on.
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((result) => {
			OnEvantComplete();
		});
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
	}
	private void OnEvantComplete()
	{
		// Advances while events remain. With two events, finishing index 1 gives 2 < 2, which is
		// false, so the exit starts.
		if (current_event_index + 1 < event_data_list.Count)
		{
			StartEvent(current_event_index + 1);
		}
		else
		{
			StartExit();
		}
	}

	private void StartExit()
	{
		// Reverses the zoom from the current size back to the default and returns the camera to
		// the UI camera's position, again over a shared duration.
		iTween.ValueTo(gameObject, iTween.Hash
		(
			"from", zoom_param, 
			"to", zoom_default, 
			"time", camera_zoom_out_time, 
			"easetype", iTween.EaseType.easeOutQuad, 
			"onupdate", "OnEventCameraZoomUpdate",
			"oncomplete", "OnExitComptete"

		));
        
        iTween.MoveTo(event_camera.gameObject, iTween.Hash
		(
			"x", EL_Singleton<GameManager>.GetInstance().UICamera.transform.localPosition.x,
			"y", EL_Singleton<GameManager>.GetInstance().UICamera.transform.localPosition.y,
			"islocal", true,
			"time", camera_zoom_out_time, 
			"easetype", iTween.EaseType.easeOutQuad
		));
	}
	private void OnExitComptete()
	{
		// Nothing runs at the end unless SetCompleteDelegate was called before the sequence
		// finishes.
		if (onCompleteDelegate != null)
		{
			onCompleteDelegate();
		}
	}
}
