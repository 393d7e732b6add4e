/*
 * Opens the room list, takes the first room the player picks and asks the server to join it. A
 * successful join stores the room data and switches the raid scene to the room. A failure shows a
 * network error dialog: its retry sends the same request again, and its other answer lets the
 * player pick again.
 */
using UnityEngine;

public class RoomListManager : MonoBehaviour {
	
	public RoomList roomList;
	public TouchCollision touchCollision;
	
	private bool isRoomSelected;
	
	//	選んだルームのID
	private int selectedRoomId = -1;
	
	public void Close() {
		Destroy(transform.parent.gameObject);
	}
	
	public void Open(RaidRoomListData data) {
		roomList.Initialize();
		roomList.Setup();
		roomList.transform.localScale = Vector3.one;
		
		isRoomSelected = false;
		
		roomList.SetHelperListData(
			data,
			(RaidRoomListData.RoomListInfo roomData) => {
				// Latches the first pick so further taps cannot send a second join request; only a
				// declined error dialog clears it.
				if(!isRoomSelected) {
					isRoomSelected = true;
					selectedRoomId = roomData.roomID;
					selectedRoomDBId = roomData.dbID;
					
					OnRoomCloseComplete();
				}
			}
		);
		roomList.OpenList(0.3f);
		
		touchCollision.gameObject.SetActive(true);
		
		BoxCollider collider = touchCollision.GetComponentInChildren<BoxCollider>();
		if(collider != null) {
			// This is the visible width of the orthographic UI camera. For example, an
			// orthographic size of 320 on a 1136x640 screen gives 640 × 1.775 = 1136, so the touch
			// area spans the screen.
			float width = (EL_Singleton<GameManager>.GetInstance().UICamera.orthographicSize * 2.0f) * (Screen.width / (float)Screen.height);
			var size = collider.bounds.size;
			collider.size = new Vector3(width, size.y, size.z);
		}

		touchCollision.gameObject.SetActive(true);

		touchCollision.Initialize(roomList.gameObject, "OnTouch", "OnSwipe", 16);
	}
	
	private void OnRoomCloseComplete() {
		// Touch input stays off while the join request is pending.
		touchCollision.gameObject.SetActive(false);
		Debug.Log("OnRoomCloseComplete");
		
		NetworkRequestManager.GetInstance().RequestRaidJoinRoom(OnReceiveRaidJoinRoom, selectedRoomId, selectedRoomDBId);
	}
	
	private int selectedRoomDBId = -1;

	void OnReceiveRaidJoinRoom(int result, RaidRoomData data) {
		if(result == 1) {
			//	ルームに入る
			EL_Singleton<RaidSceneManager>.GetInstance().setRaidRoomData(data);
			
			//	シーン変更
			EL_Singleton<RaidSceneManager>.GetInstance().ChangeScene(RaidSceneManager.SCENE.ROOM);
		} else {
			Debug.LogError("RequestRaidJoinRoom Error : " + result);
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
				2,
				result,
				(ret) => {
					if(ret == 1) {
						NetworkRequestManager.GetInstance().RequestRaidJoinRoom(OnReceiveRaidJoinRoom, selectedRoomId, selectedRoomDBId);
					} else {
						isRoomSelected = false;
						touchCollision.gameObject.SetActive(true);
					}
				}
				);
		}
	}
}
