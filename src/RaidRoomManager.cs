/*
 * Runs the raid room waiting screen. Room info from the server becomes a list of member rows
 * sorted by login time: existing rows are reused and tweened to new slots, new rows slide in from
 * the right, and departed rows slide out to the left. The local user gets the start button when
 * first in that order, and the wait label otherwise. setRaidRoomData must be called before
 * UpdateMember. The back button closes the raid socket and, for a leader who is alone, closes the
 * room before returning to the room list. The start button locks the room and then hands off to
 * RaidManager and RaidSceneManager to begin the battle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RaidRoomManager : EL_Singleton<RaidRoomManager>
{
    /// <summary>
    /// Row n sits at y = MEMBER_BASE_Y - MEMBER_HEIGHT * n, minus MEMBER_OFFSET for every row after
    /// the first. For example, row 0 is at 194, row 1 at 194 - 96 - 21 = 77, and row 2 at 194 - 192
    /// - 21 = -19.
    /// </summary>
    private const int MEMBER_BASE_Y = 194;
    private const int MEMBER_HEIGHT = 96;
    private const int MEMBER_OFFSET = 21;

    [SerializeField]
    exSpriteFont[] m_receptionLabels = new exSpriteFont[4];
    /// <summary>
    /// Step counter for the dot animation, kept in the range 0 to 3.
    /// </summary>
    private int m_receptionLabelDots;

    [SerializeField]
    GameObject memberList;
    [SerializeField]
    GameObject memberListItem;
    /// <summary>
    /// Rows currently on screen in display order; replaced wholesale on each successful room info
    /// response.
    /// </summary>
    private List<RaidMemberListItem> m_memberListObject = new List<RaidMemberListItem>();
    [SerializeField]
    GameObject startButton;
    [SerializeField]
    GameObject waitLabel;
    /// <summary>
    /// Set from the last room info response; true when the local user was first in login order.
    /// OnBackButton reads it.
    /// </summary>
    private bool isLeader;

    RaidRoomData raidRoomData;

    protected override void Initialize()
    {
        // Fades the wait label's alpha toward 0 over one second and back, looping indefinitely.
        iTween.ColorTo(this.waitLabel, iTween.Hash("color", new Color(1f, 1f, 1f, 0f), "time", 1f, "looptype", iTween.LoopType.pingPong, "easetype", iTween.EaseType.easeInQuad));
        // Started by name, so the string must match the coroutine method's name.
        StartCoroutine("updateReceptionLabel");
    }

    IEnumerator updateReceptionLabel()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.5f);

            string dotsLabel = string.Empty;
            // Every half second the labels show "", ".", "..", "..." in turn, so one full cycle
            // takes two seconds; all labels get the same text.
            int dots = m_receptionLabelDots % 4;
            if (dots == 1)
            {
                dotsLabel = ".";
            }
            if (dots == 2)
            {
                dotsLabel = "..";
            }
            if (dots == 3)
            {
                dotsLabel = "...";
            }

            int max = m_receptionLabels.Length;
            for (int i = 0; i < max; i++)
            {
                m_receptionLabels[i].text = dotsLabel;
            }

            m_receptionLabelDots++;
            if (m_receptionLabelDots > 3)
            {
                m_receptionLabelDots = 0;
            }
        }
    }

    private void OnBackButton()
    {
        // The socket is closed before either path, so no more room events arrive while leaving.
        EL_Singleton<RaidSceneManager>.GetInstance().CloseWebSocket();

        // 他にプレイヤーがいない時はルームを閉じてから動く
        if (isLeader && m_memberListObject.Count == 1)
        {
            // This runs only when the local user leads and its row is the only one shown.
            // OnRequestRaidCloseRoom changes scene whatever the result.
            NetworkRequestManager.GetInstance().RequestRaidCloseRoom(OnRequestRaidCloseRoom);
        }
        else
        {
            EL_Singleton<RaidSceneManager>.GetInstance ().ChangeScene(RaidSceneManager.SCENE.ROOM_LIST);
        }
    }

    private void OnRequestRaidCloseRoom(int result, RaidCloseRoomData data)
    {
        EL_Singleton<RaidSceneManager>.GetInstance().ChangeScene(RaidSceneManager.SCENE.ROOM_LIST);
    }

    public void setRaidRoomData(RaidRoomData data)
    {
        // Must be set before UpdateMember, which otherwise only logs an error.
        raidRoomData = data;
    }

    public void UpdateMember()
    {
        if (raidRoomData != null)
        {
            // The response is handled by OnRequestRaidGetRoomInfo.
            NetworkRequestManager.GetInstance().RequestRaidGetRoomInfo(OnRequestRaidGetRoomInfo, raidRoomData.roomID, raidRoomData.dbID);
        }
        else
        {
            Debug.LogError("raidRoomData is null");
        }
    }

    void OnRequestRaidGetRoomInfo(int result, RaidRoomInfoData raidRoomInfoData)
    {
        // On failure the current rows, start button and wait label stay as they were.
        if (result < 0 || raidRoomInfoData == null)
        {
            Debug.LogError("RaidGetRoomInfo failed: " + result);
            return;
        }

        List<RaidMemberListItem> newMemberList = new List<RaidMemberListItem>();

        List<RaidRoomInfoData.RoomMemberData> memberDataList = raidRoomInfoData.memberList;
        // Sorted in place, earliest loginTime first. This same list object is handed to
        // RaidSceneManager, which later walks it to load battle icons.
        memberDataList.Sort(CompareByLoginID);
        EL_Singleton<RaidSceneManager>.GetInstance().setMemberDataList(memberDataList);
        int oldListNum = m_memberListObject.Count;
        int posIndex = 0;

        int max = memberDataList.Count;
        int leaderID = 0;
        for (int i = 0; i < max; i++)
        {
            // Entries with memberID 0 or no card data are skipped and use up no position, so shown
            // rows stay contiguous from slot 0.
            if (memberDataList[i].memberID == 0 ||
                memberDataList[i].cardData == null)
            {
                continue;
            }

            // isMe is true when the entry's userID equals the local user's ID.
            memberDataList[i].isMe = EL_Singleton<RaidSceneManager>.GetInstance().checkLeader(memberDataList[i].userID);

            bool isMatch = false;
            for (int j = 0; j < oldListNum; j++)
            {
                // A row whose memberID is already shown is reused rather than rebuilt.
                if (memberDataList[i].memberID == m_memberListObject[j].GetMemberId())
                {
                    // 順番が変わっているならtween移送 要素の更新
                    if (m_memberListObject[j].GetPosIndex() != posIndex)
                    {
                        m_memberListObject[j].SetPosIndex(posIndex);
                        // Only y is tweened, to the slot for the row's new position.
                        iTween.MoveTo(m_memberListObject[j].gameObject, iTween.Hash("y", (MEMBER_BASE_Y - MEMBER_HEIGHT * posIndex - (posIndex > 0 ? MEMBER_OFFSET : 0)), "time", 0.2f, "islocal", true, "easetype", iTween.EaseType.easeInOutQuad));
                    }

                    // 1プレイヤーだけはリーダー表記
                    if (posIndex == 0)
                    {
                        // The first shown row is labelled leader, and its user becomes leaderID.
                        m_memberListObject[j].UpdateLeaderLabel(true);
                        leaderID = memberDataList[i].userID;
                    }
                    newMemberList.Add(m_memberListObject[j]);
                    posIndex++;

                    isMatch = true;
                    break;
                }
            }

            // リストにないメンバーなら追加
            if (isMatch)
            {
                continue;
            }

            // A new row starts 600 units right of its slot and slides to x 0. For example,
            // position 1 starts at (600, 77, -10).
            GameObject item = (GameObject)Instantiate(memberListItem);
            item.transform.parent = memberList.transform;
            item.transform.localPosition = new Vector3(600, MEMBER_BASE_Y - MEMBER_HEIGHT * posIndex - (posIndex > 0 ? MEMBER_OFFSET : 0), -10);
            item.transform.localScale = Vector3.one;
            item.transform.localRotation = Quaternion.identity;

            iTween.MoveTo(item, iTween.Hash("x", 0, "time", 0.2f, "islocal", true, "easetype", iTween.EaseType.easeInOutQuad));

            bool isLeader = false;
            if (posIndex == 0)
            {
                isLeader = true;
            }
            RaidMemberListItem script = item.GetComponent<RaidMemberListItem>();
            script.SetData(memberDataList[i], isLeader, posIndex, null, null);
            newMemberList.Add(script);

            // リーダーかどうか
            // ※リーダーがいない場合、リストでは必ずここを通っているはず
            if (isLeader)
            {
                leaderID = memberDataList[i].userID;
            }

            posIndex++;
        }

        // 古いリストループ
        for (int i = 0; i < oldListNum; i++)
        {
            // 新しいメンバリストに入っているかチェック
            bool isMatch = false;
            // Compares against the whole server list, skipped entries included.
            for (int j = 0; j < max; j++)
            {
                if (m_memberListObject[i].GetMemberId() == memberDataList[j].memberID)
                {
                    isMatch = true;
                    break;
                }
            }

            // 入っていないなら、このリストは舞台から去った場合なため、アウトアニメーションする
            if (!isMatch)
            {
                // Slides the row out to x -600; iTween then calls OnMoveOutComplete on that row's
                // own object.
                iTween.MoveTo(m_memberListObject[i].gameObject, iTween.Hash("x", -600, "time", 0.2f, "islocal", true, "easetype", iTween.EaseType.easeInOutQuad, "oncomplete", "OnMoveOutComplete", "oncompletetarget", m_memberListObject[i].gameObject));
            }
        }

        m_memberListObject.Clear();
        // Rows that slid out are not in the new list, so they are no longer tracked here.
        m_memberListObject = newMemberList;

        // リーダー(最初にログインしたプレイヤー)じゃない場合、待機
        if (EL_Singleton<RaidSceneManager>.GetInstance().checkLeader(leaderID))
        {
            // If no entry qualified, leaderID stays 0 and is compared as is.
            startButton.SetActive(true);
            waitLabel.SetActive(false);
            isLeader = true;
        } else
        {
            startButton.SetActive(false);
            waitLabel.SetActive(true);
            isLeader = false;
        }
    }

    private int CompareByLoginID(RaidRoomInfoData.RoomMemberData a, RaidRoomInfoData.RoomMemberData b)
    {
        // Earlier login sorts first; for example, loginTime 100 against 130 gives -30, so a comes
        // before b.
        return (int)(a.loginTime - b.loginTime);
    }

    private void OnStartButton()
    {
        // The outcome arrives in OnRequestRaidLockRoom.
        NetworkRequestManager.GetInstance().RequestRaidLockRoom(OnRequestRaidLockRoom);
    }

    private void OnRequestRaidLockRoom(int result, RaidLockRoomData data)
    {
        // Only result 1 counts as success. Then the quiz list is sent, raid step data is
        // requested, the disconnect handler is unlinked, and finally all members are told to
        // start.
        if (result == 1)
        {
            EL_Singleton<RaidManager>.GetInstance().SendQuizSelectList();
            EL_Singleton<RaidSceneManager>.GetInstance().startRaidBattle();
            EL_Singleton<RaidManager>.GetInstance().UnlinkDisconnectEvent();
            // メンバー全員にGameStartを通知
            EL_Singleton<RaidManager>.GetInstance().sendStartBattle();
        } else {
            // リトライダイアログ
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(2, result, delegate(int ret)
            {
                // Choosing retry starts over from the lock request; any other choice goes to the
                // FATAL scene.
                if (ret == 1)
                {
                    this.OnStartButton();
                }
                else
                {
                    EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                }
            });
        }
    }
}
