/*
 * Runs the room-list screen for one raid difficulty taken from questData, which must be set
 * through setQuestData before the update or create handlers run. Refreshing requests the list
 * again and shows a message with the update button swapped for its disabled version until the
 * reply arrives. Creating a room stores the new room in RaidSceneManager and switches to the room
 * scene, offering a retry on network errors; back returns to the portal.
 */
using System;
using UnityEngine;

/// <summary>
/// レイドの部屋リスト。
/// </summary>
public class RaidRoomList : MonoBehaviour
{
  [SerializeField]
  private RoomListManager roomListManager;

  [SerializeField]
  private GameObject m_messageDialog;

  [SerializeField]
  private GameObject m_updateButton;

  [SerializeField]
  private GameObject m_updateButtonOff;

  private QuestData questData;

	/// <summary>
	/// 画面の戻るボタンを押したときの処理。
	/// </summary>
  private void OnBackButton ()
  {
    EL_Singleton<RaidSceneManager>.GetInstance().ChangeScene(RaidSceneManager.SCENE.PORTAL, false);
  }

	/// <summary>
	/// 更新ボタンを押したときの処理。
	/// </summary>
	/// <param name="button">押したボタン。</param>
  private void OnUpdateButton (EX2D_Button button)
  {
    NetworkRequestManager.GetInstance().RequestRaidGetRoomList(new System.Action<int, RaidRoomListData>(this.OnRaidRoomListUpdate), this.questData.raidDif);
    // The message and the disabled update button stay up until OnRaidRoomListUpdate swaps them
    // back.
    this.m_messageDialog.SetActive(true);
    this.m_updateButton.SetActive(false);
    this.m_updateButtonOff.SetActive(true);
  }

	/// <summary>
	/// 部屋の一覧更新。
	/// </summary>
	/// <param name="result">結果。</param>
	/// <param name="raidRoomListData">データ。</param>
  private void OnRaidRoomListUpdate(int result, RaidRoomListData raidRoomListData)
  {
    // The reply is passed straight to the list manager, then the state set in OnUpdateButton is
    // restored.
    OpenRoomList(raidRoomListData);
    this.m_messageDialog.SetActive(false);
    this.m_updateButton.SetActive(true);
    this.m_updateButtonOff.SetActive(false);
  }

	/// <summary>
	/// 部屋を作成ボタンを押したときの処理。
	/// </summary>
	/// <param name="button">押したボタン。</param>
  private void OnMakeRoomButton(EX2D_Button button)
  {
    NetworkRequestManager.GetInstance().RequestRaidCreateRoom(new System.Action<int, RaidRoomData>(this.OnRaidCreateRoom), this.questData.raidDif);
  }

	/// <summary>
	/// 部屋を作成した時の処理。
	/// </summary>
	/// <param name="result">結果。</param>
	/// <param name="raidRoomData">作成した部屋のデータ。</param>
	private void OnRaidCreateRoom(int result, RaidRoomData raidRoomData)
  {
    if(result < 0)
    {
      EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(2, result, (System.Action<int>) (_result =>
      {
        // A dialog result of 0 abandons creation; any other result sends the same create request
        // again.
        if(_result == 0)
          return;
        NetworkRequestManager.GetInstance().RequestRaidCreateRoom(new System.Action<int, RaidRoomData>(this.OnRaidCreateRoom), this.questData.raidDif);
      }));
    }
    else
    {
      // The room is stored before the scene change so the room scene can read it.
      EL_Singleton<RaidSceneManager>.GetInstance().setRaidRoomData(raidRoomData);
      EL_Singleton<RaidSceneManager>.GetInstance().ChangeScene(RaidSceneManager.SCENE.ROOM, false);
    }
  }

	/// <summary>
	/// クエストデータをセットする。
	/// </summary>
	/// <param name="data">データ。</param>
	public void setQuestData(QuestData data)
	{
		questData = data;
	}

	/// <summary>
	/// 部屋のリスト情報を開く。
	/// </summary>
	/// <param name="data">データ。</param>
	public void OpenRoomList(RaidRoomListData data)
	{
		roomListManager.Open(data);
	}

}
