/*
 * Builds a scrollable list of friend rows from the friend manager's current friend info and sends
 * each row's button events to one callback supplied by the caller. Open stores the callback and
 * then builds the page. Each row is created off to the side and slides into place with a staggered
 * tween. Rows stack downward by their measured height plus a gap, and the total height sets how
 * far the swipe controller may scroll.
 */
using UnityEngine;

public class FriendSearchResult : MonoBehaviour {

	public delegate void OnEvent( bool flag);

	public float list_default_y = 120;
	public float list_line_height = 5;
	public float swipe_max_y_offset = -400;
	public float dbg_list_time = 0.5f;
	public float dbg_list_delay = 0.075f;
	public float dbg_list_delay_offset = 0.0f;
	public float dbg_list_default_pos = 600.0f;
	[SerializeField]
	GameObject swipe_target;
	
	GameObject[] obj_list;
	OnEvent onEvent;

	// Use this for initialization
	void Start () {
	}

	void BuildPage()
	{
		FriendManager.FriendInfo info = EL_Singleton<FriendManager>.GetInstance().GetFriendInfo();
		float total_height = 0.0f;
		// obj_list stays null until BuildPage runs, and SetButtonEnable relies on that to do
		// nothing before Open.
		obj_list = new GameObject[info.data_list.Count];
		for(int i = 0; i < info.data_list.Count; i++)
		{
			obj_list[i] = Instantiate(Resources.Load("Prefabs/Friend/FriendList")) as GameObject;
			obj_list[i].transform.parent = swipe_target.transform;
			// Each row sits at list_default_y minus the heights and gaps of all earlier rows. With
			// the defaults and rows 100 high, the second row sits at 120 - 105 = 15.
			obj_list[i].transform.localPosition = new Vector3(dbg_list_default_pos,list_default_y - total_height,-1);
			// The delay grows with the index, so the rows arrive in a cascade. With the defaults,
			// row 3 starts moving at 0.075 * 3 = 0.225 s.
			iTween.MoveTo(obj_list[i],iTween.Hash("x",0,"islocal",true,"time",dbg_list_time,"delay",dbg_list_delay * i + dbg_list_delay_offset,"easetype",iTween.EaseType.easeOutQuart));

			FriendList friend_list = obj_list[i].GetComponent<FriendList>();
			total_height += friend_list.GetHeight();
			total_height += list_line_height;

			FriendData data = (FriendData)info.data_list[i];

			friend_list.Setup(data,info.texture_array[i],false,false,false);
			friend_list.SetButtonType(FriendList.BUTTON_TYPE.FOLLOW,FriendList.BUTTON_STATE.ENABLE);
			// Every ON handler calls the callback with true and every OFF handler calls it with
			// false.
			friend_list.SetDelegate(OnEventON, OnEventOFF, OnEventON, OnEventOFF, OnEventON, OnEventOFF);
		}

		// The scroll limit is the total height plus swipe_max_y_offset, clamped at zero. With the
		// default offset, a list shorter than 400 units cannot scroll.
		EX2D_SwipeController.SetSwipeInfo(new EX2D_SwipeController.SwipeInfo(){target = swipe_target,pos_max = new Vector2(0,System.Math.Max(0,total_height + swipe_max_y_offset))});
	}

	public void Open( OnEvent handle )
	{
		onEvent = handle;
		BuildPage();
	}

	void OnEventON()
	{
		if( onEvent != null ){
			onEvent(true);
		}
	}

	void OnEventOFF()
	{
		if(onEvent != null){
			onEvent(false);
		}
	}

	// Update is called once per frame
	void Update () {

	}

	void OnBackButton(EX2D_Button button)
	{
		if(ProfileManager.isEnable()){ return; }
		EL_Singleton<FriendManager>.GetInstance().ChangeScene(FriendManager.SCENE.SEARCH,false);
	}

	public void SetButtonEnable(bool _isButtonEnable){
		// Calls made before Open do nothing, because no rows exist yet.
		if(obj_list == null){ return; }
		foreach(GameObject obj in obj_list){
			obj.GetComponent<FriendList>().SetButtonEnable(_isButtonEnable);
		}
	}
}
