/*
 * Coordinates the raid screens and the start of a raid battle. ChangeScene arms a small state
 * machine, optionally after a master fade-out; Update then destroys the current screen prefab and
 * builds the next one under this object, for the portal, the room list or the room. The setters
 * hold data that these screens and the battle start read: user status, portal data, quest, deck
 * number, room list, room and member list. Entering the room also creates and connects
 * RaidManager. startRaidBattle requests step data, and OnRaidStep either shows error dialogs, with
 * a stamina-to-crystal retry chain, or fills GameManager and PlayersStatus. It then loads member
 * card icons before switching to the quest scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RaidSceneManager : EL_Singleton<RaidSceneManager>
{
    public enum SCENE
    {
        NONE,
        PORTAL,
        ROOM_LIST,
        ROOM,
        RANKING,
        RULES,
    }

    public enum STATE
    {
        NONE,
        CHANGE_SCENE_FADE_OUT,
        CHANGE_SCENE_EXEC,
    }

    public const int ERROR_SHORTAGE_ACTION      = -1;   // AP不足
    public const int ERROR_DECK_COST_OVER       = -2;   // デッキコストオーバー
    /// <summary>
    /// Shares -1 with ERROR_SHORTAGE_ACTION. The two are checked in different callbacks
    /// (OnUsingCrystalComplete and OnRaidStep), so the values never meet.
    /// </summary>
    public const int ERROR_SHORTAGE_CRYSTAL     = -1;   // クリスタル不足
    public const int ERROR_DEFENDER_INVALID_ENEMY = -121203; // ディフェンダー不正エネミー

    [SerializeField]
    private GameObject m_bg = null;     // 背景画像

    /// <summary>
    /// cur_scene is the screen last built; next_scene is the target that ChangeScene_Impl consumes
    /// and resets to NONE.
    /// </summary>
    private SCENE cur_scene;
    private SCENE next_scene;
    /// <summary>
    /// Root of the current screen prefab; destroyed and replaced on each change.
    /// </summary>
    private GameObject scene_obj;

    private UserStatusData userStatusData;
    private RaidPortalData raidPortalData;
    private QuestData current_quest_data;
    private int deckNo;
    private RaidRoomListData raidRoomListData;
    private RaidRoomData raidRoomData;
    /// <summary>
    /// The same list object RaidRoomManager sorted. LoadDefenceMemberIcon and its callback both
    /// walk it with the same filter.
    /// </summary>
    private List<RaidRoomInfoData.RoomMemberData> memberDataList;

    /// <summary>
    /// Set on entering ROOM; CloseWebSocket acts only while this is non-null.
    /// </summary>
    private GameObject m_raidManagerObj;

    /// <summary>
    /// Moves NONE to CHANGE_SCENE_FADE_OUT (waiting on the fade) to CHANGE_SCENE_EXEC (swap at the
    /// next Update) and back to NONE.
    /// </summary>
    private STATE state;

    protected override void Initialize()
    {
        // Runs once when the singleton initializes, putting the game in defender quest mode.
        EL_Singleton<GameManager>.GetInstance().SetQuestMode(GameManager.QUEST_MODE.DEFENDER);
    }

    // 初期化
    public void Init()
    {
        // On resume, the flag is cleared and the background keeps its current state; otherwise the
        // background starts hidden.
        if (EL_Singleton<GameManager>.GetInstance().IsResumeGame()) {
            EL_Singleton<GameManager>.GetInstance().SetResumeGame(false);
        } else {
            m_bg.SetActive(false);
        }

        SoundManager sndMng = EL_Singleton<SoundManager>.GetInstance();
        sndMng.Play(SoundManager.BGM.RaidPortal);
    }

    // Update is called once per frame
    private void Update()
    {
        switch (state) {
            case STATE.CHANGE_SCENE_EXEC:

                // Reset before the swap, so a ChangeScene issued while the new screen is being
                // built is accepted rather than dropped.
                state = STATE.NONE;
                    ChangeScene_Impl();

                    // フェードイン
                if (EL_Singleton<FaderManager>.GetInstance().isFade(FaderManager.TYPE.MASTER))
                {
                    // Fades in only if the master fader is currently faded, so an immediate change
                    // with no fade in effect shows the new screen directly.
                    EL_Singleton<FaderManager>.GetInstance().FadeIn_Master();
                }
                break;
        }
    }


    /// <summary>
    /// シーン遷移
    /// </summary>
    public void ChangeScene(SCENE scene, bool is_immediate = false)
    {
        // Requests made while a change is pending are dropped, not queued.
        if (state != STATE.NONE) {
            return;
        }

        if (is_immediate) {
            // No fade-out; the swap happens at the next Update.
            state = STATE.CHANGE_SCENE_EXEC;
            next_scene = scene;
        } else {
            state = STATE.CHANGE_SCENE_FADE_OUT;
            // next_scene is written only once the fade-out finishes.
            EL_Singleton<FaderManager>.GetInstance().FadeOut_Master(delegate ()
            {
                state = STATE.CHANGE_SCENE_EXEC;
                next_scene = scene;
            });
        }
    }

    private void ChangeScene_Impl()
    {
        // Only PORTAL, ROOM_LIST and ROOM build a screen. Any other value leaves the current
        // screen in place and the state back at NONE.
        switch (next_scene)
        {
        case SCENE.PORTAL:
        {
            // 前のシーンオブジェクトを破棄
            GameObject.Destroy(scene_obj);

            // シーンのオブジェクトを作成
            scene_obj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/RaidPortal"));
            // Vector3.back places the screen at local z -1 under this object.
            scene_obj.transform.parent        = this.gameObject.transform;
            scene_obj.transform.localPosition = Vector3.back;
            scene_obj.transform.localScale    = Vector3.one;

            cur_scene  = SCENE.PORTAL;
            next_scene = SCENE.NONE;

            m_bg.SetActive(false);
            // The portal opens with whatever setRaidPortalData last stored.
            scene_obj.GetComponent<RaidPortal>().Open(raidPortalData);

            EL_Singleton<GameManager>.GetInstance().InvokeTopMenu(true);
            EL_Singleton<GameManager>.GetInstance().InvokeBottomMenu(BottomMenuManager.ID.NONE, true);

            break;
        }

        case SCENE.ROOM_LIST:
        {
                // 前のシーンオブジェクトを破棄
                GameObject.Destroy(scene_obj);

                // シーンのオブジェクトを作成
                scene_obj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/RaidRoomList"));
                scene_obj.transform.parent = this.gameObject.transform;
                scene_obj.transform.localPosition = Vector3.back;
                scene_obj.transform.localScale = Vector3.one;

                cur_scene = SCENE.ROOM_LIST;
                next_scene = SCENE.NONE;

                m_bg.SetActive(true);
                // Quest data is passed before the room list is opened with the stored list data.
                scene_obj.GetComponent<RaidRoomList>().setQuestData(current_quest_data);
                scene_obj.GetComponent<RaidRoomList>().OpenRoomList(raidRoomListData);

                EL_Singleton<GameManager>.GetInstance().InvokeTopMenu(true);
                EL_Singleton<GameManager>.GetInstance().DestroyBottomMenu();

                break;
            }

        case SCENE.ROOM:
        {
            // 前のシーンオブジェクトを破棄
            GameObject.Destroy(scene_obj);

                // シーンのオブジェクトを作成
                scene_obj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/RaidRoom"));
                scene_obj.transform.parent = this.gameObject.transform;
                scene_obj.transform.localPosition = Vector3.back;
                scene_obj.transform.localScale = Vector3.one;

                cur_scene = SCENE.ROOM;
                next_scene = SCENE.NONE;

                m_bg.SetActive(true);
                // Room data is set before UpdateMember, which requests room info using it.
                EL_Singleton<RaidRoomManager>.GetInstance().setRaidRoomData(raidRoomData);
                EL_Singleton<RaidRoomManager>.GetInstance().UpdateMember();

                // The RaidManager prefab is instantiated, then the RaidManager singleton is moved
                // under WorkManager and connected to this room. The instance is kept for
                // CloseWebSocket.
                m_raidManagerObj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/RaidManager"));
                EL_Singleton<RaidManager>.GetInstance().transform.parent = EL_Singleton<WorkManager>.GetInstance().transform;
                EL_Singleton<RaidManager>.GetInstance().Connect(raidRoomData);
                
                EL_Singleton<GameManager>.GetInstance().DestroyTopMenu();
                break;
            }
        }
    }

    // レイドイベント
    public void startRaidBattle()
    {
        // Needs setUserStatusData and setDeckNo first. The result goes to OnRaidStep; retries from
        // the error dialog pass true instead of false.
        NetworkRequestManager.GetInstance().RequestRaidStepData(userStatusData.userId, deckNo, new NetworkRequestManager.DelegateRaidStep(OnRaidStep), false);
    }

    
    // クエストステップ取得イベント
    private void OnRaidStep(int resultu, QuestStepData questStepData, ArrayList _userDeckDataList, ArrayList _quiz, UserStatusData userStatusData, RaidStepData raidData)
    {
        // Known error codes are checked first, any other negative result is treated as a network
        // error, and only a non-negative result starts the battle.
        if (resultu == ERROR_SHORTAGE_ACTION) {  // AP不足
            // スタミナ不足
            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Cancel);
            Instantiate(Resources.Load("Prefabs/System/Dialog"));
            // The message is formatted with the player's current crystal count; closing goes to
            // OnStaminaDialogComplete.
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(
                2,
                null,
                string.Format(GameString.GetString("STAGE_ERROR_MP"), EL_Singleton<PlayersStatus>.GetInstance().Crystal)
            );
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(OnStaminaDialogComplete);
        }

        else if (resultu == ERROR_DECK_COST_OVER) {  // デッキコストオーバー
            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Cancel);
            Instantiate(Resources.Load("Prefabs/System/Dialog"));
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(
                2,
                null,
                GameString.GetString("STAGE_ERROR_DECK_COST")
                );
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            // Answer 1 opens the card deck screen; any other answer ends in the empty
            // OnQuestConfirmComplete.
            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate (int result)
            {
                // OKならカードデッキ画面へ
                if (result == 1)
                {
                    EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.CARD_MAIN);
                }

                else
                {
                    OnQuestConfirmComplete();
                }
            });
        }

        else if (resultu == ERROR_DEFENDER_INVALID_ENEMY) {
            // 指定エネミーではありません
            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Cancel);
            Instantiate(Resources.Load("Prefabs/System/Dialog"));
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(
                1,
                null,
                "Invalid Enemy."
                );
            // No close handler is set, so the flow stops once the dialog closes.
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
        }

        else if (resultu < 0)
        {
            Debug.LogError("Fatal error:" + resultu);
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
                2,
                resultu,
                delegate (int _result)
                    {
                        // In this dialog 0 gives up and any other answer retries. userStatusData
                        // here is this callback's parameter, not the field.
                        if (_result == 0)
                        {
                            OnQuestConfirmComplete();
                        }
                        else
                        {
                            NetworkRequestManager.GetInstance().RequestRaidStepData(userStatusData.userId, deckNo, new NetworkRequestManager.DelegateRaidStep(OnRaidStep), true);
                        }
                    }
                );
        }


        else
        {
            PlayersStatus pStatus = EL_Singleton<PlayersStatus>.GetInstance();
            // Stores the status returned with the step data.
            pStatus.SetUserStatusData(userStatusData, true);
            pStatus.SetupLastExpData();
            pStatus.saversIndex = -1;
            pStatus.quizLog.Clear();
            pStatus.ResetPvnMySaveData();

            GameManager mng = EL_Singleton<GameManager>.GetInstance();
            mng.SetMainDeckNo(deckNo);
            mng.SetCurrentQuestStepData(questStepData);
            // Helper fields are cleared because a raid battle uses the defence icons instead.
            mng.currentHelper = null;
            mng.currentHelperJSONObject = null;

            if (EL_Singleton<PlayersStatus>.GetInstance().currentStageId == 10)
            {
                mng.currentHelper = null;
            }

            mng.currentHelpUserStatusData = null;
            mng.currentHelpUserStatusJSONObject = null;

            mng.SetUserDeckDataList(_userDeckDataList);
            mng.SetCurrentQuizDataList(_quiz);

            pStatus.isSaverFollow = 0;
            pStatus.isSaverFollower = 0;

            // The quest's text is copied into stageTitle before the quest is stored in
            // GameManager.
            current_quest_data.stageTitle = current_quest_data.text;
            mng.SetCurrentQuestData(current_quest_data);
            mng.defenderTotalDamageNum = 0;

            // Keeps the raid step response for the battle scene.
            mng.m_RaidStepData = raidData;

            // Scene change waits until the member icons have loaded.
            LoadDefenceMemberIcon();
        }
    }

    private void LoadDefenceMemberIcon()
    {
        List<string> iconList = new List<string>();

        // Must use the same filter as OnLoadDefenceMemberIconComplete, because textures are
        // matched to members by position. For example, with members A (valid), B (memberID 0) and
        // C (valid), paths are [A, C], so texList[0] is A and texList[1] is C.
        foreach(RaidRoomInfoData.RoomMemberData data in memberDataList)
        {
            // 未ログイン or カードデータがないなら無視
            if (data.memberID == 0)
            {
                continue;
            }
            if (data.cardData == null)
            {
                continue;
            }

            Debug.Log("Raid member cardData : " + data.cardData);

            iconList.Add(Utils.GetCardIconPath(data.cardData.smallImg));
        }

        // The result arrives in OnLoadDefenceMemberIconComplete.
        NetworkRequestManager.GetInstance().requestImagesByPath(iconList, OnLoadDefenceMemberIconComplete, 0);
    }

    private void OnLoadDefenceMemberIconComplete(int result, Texture2D[] texList)
    {
        // On failure, retry reloads all icons; any other choice goes to the FATAL scene.
        if (result < 0)
        {
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
                2,
                result,
                delegate (int ret)
                {
                    if (ret == 1)
                    {
                        LoadDefenceMemberIcon();
                    }
                    else
                    {
                        EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                    }
                }
            );
            return;
        }

        List<CommonIconData> defenceIconList = new List<CommonIconData>();

        // Indexes texList in step with the path list built from the same list, assuming
        // memberDataList has not changed since the request.
        int count = 0;
        foreach (RaidRoomInfoData.RoomMemberData data in memberDataList)
        {
            if (data.memberID == 0)
            {
                continue;
            }
            if (data.cardData == null)
            {
                continue;
            }
            CommonIconData setData = new CommonIconData();
            Debug.Log("@@@@@ card ID : " + data.cardData.cardId);
            setData.cardID = data.cardData.cardId;
            setData.attr = data.cardData.attr;
            setData.image = texList[count];

            defenceIconList.Add(setData);
            count++;
        }

        // Cheat state is reset and the in-game flag set before the player data is saved and the
        // scene changes.
        EL_Singleton<GameManager>.GetInstance().SetDefenceIconList(defenceIconList);

        // チートパターンのクリア
        EL_Singleton<GameManager>.GetInstance().cheatPattern = GameManager.CheatPattern.None;

        // チートログのリストクリア
        if (EL_Singleton<CheatManager>.GetInstance() != null)
            EL_Singleton<CheatManager>.GetInstance().SendLogListClear();

        EL_Singleton<GameManager>.GetInstance().SetGotoInGame(true);
        EL_Singleton<PlayersStatus>.GetInstance().ClearBuffData();
        EL_Singleton<PlayersStatus>.GetInstance().SaveMultiDeckData();

        // プレイヤセーブ
        EL_Singleton<PlayersStatus>.GetInstance().SaveAllPlayerStatus();
        // After the switch, the portal BGM is stopped and the quest's bgmId, cast to the BGM enum,
        // is played.
        EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.QUEST);

        SoundManager sndMng = EL_Singleton<SoundManager>.GetInstance();
        sndMng.StopBGM();
        sndMng.Play((SoundManager.BGM)current_quest_data.bgmId);
    }

    /// <summary>
    /// Empty, so every path that ends here leaves the player on the current screen.
    /// </summary>
    private void OnQuestConfirmComplete()
    {
    }

    // スタミナ不足ダイアログ
    private void OnStaminaDialogComplete(int result)
    {
        // Answer 1 spends crystals to recover stamina; any other answer ends the flow.
        if (result == 1) {
            // クリスタル使用
            NetworkRequestManager.GetInstance().requestUsingCrystal(3, OnUsingCrystalComplete);
        } else {
            OnQuestConfirmComplete();
        }
    }

    // クリスタル使用
    private void OnUsingCrystalComplete(int result, UserStatusData userStatusData)
    {
        // -1 means not enough crystals; closing that dialog goes to OnShopDialogComplete.
        if (result == ERROR_SHORTAGE_CRYSTAL) {  // クリスタル不足
            // クリスタル不足
            Instantiate(Resources.Load("Prefabs/System/Dialog"));
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(
                2,
                null,
                GameString.GetString("STAGE_NO_CRYSTAL")
                );
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(OnShopDialogComplete);
        } else if (result < 0) {
            Debug.LogError("Fatal error:" + result);
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
                2,
                result,
                delegate (int _result) {
                    // 0 gives up; any other answer repeats the crystal request.
                    if (_result == 0) {
                        OnQuestConfirmComplete();
                    } else {
                        NetworkRequestManager.GetInstance().requestUsingCrystal(3, OnUsingCrystalComplete);
                    }
                }
            );
        } else {
            PlayersStatus pStatus = EL_Singleton<PlayersStatus>.GetInstance();
            // Stores the updated status returned by the crystal request.
            pStatus.SetUserStatusData(userStatusData, true);

            // スタミナ回復完了ダイアログ
            Instantiate(Resources.Load("Prefabs/System/Dialog"));
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(
                1,
                null,
                GameString.GetString("STAGE_HEAL_MP")
                );
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            // Any button re-requests step data, so the battle start is retried with the restored
            // stamina. userStatusData is this callback's parameter.
            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate (int _result) {
                NetworkRequestManager.GetInstance().RequestRaidStepData(userStatusData.userId, deckNo, new NetworkRequestManager.DelegateRaidStep(OnRaidStep), false);
            });

            SoundManager sndMng = EL_Singleton<SoundManager>.GetInstance();
            sndMng.Play(SoundManager.SE.Recovery);
        }
    }

    // ショップダイアログ完了
    private void OnShopDialogComplete(int result)
    {
        // Only answer 1 opens the shop; both paths then reach OnQuestConfirmComplete.
        if (result == 1) {
            // クリスタルショップを開く
            OnShopOpen();
            GameObject shopListObj = (GameObject)Instantiate(Resources.Load("Prefabs/Shop/ShopList"));
            // The shop list is parented under the GUI manager at local z -450.
            shopListObj.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
            shopListObj.transform.localPosition = new Vector3(0, 0, -450);

            EL_Singleton<ShopManager>.GetInstance().Init(delegate () {
                OnShopClosed();
            });
        }

        OnQuestConfirmComplete();
    }

    private void OnShopOpen()
    {
    }

    private void OnShopClosed()
    {
    }

    public void setDrawBG(bool isEnable)
    {
        if (m_bg != null)
        {
            // Toggles only the renderer, not the object's active state, and does nothing when no
            // background is assigned.
            m_bg.renderer.enabled = isEnable;
        }
    }

    public void setUserStatusData(UserStatusData data)
    {
        userStatusData = data;
    }

    public void setRaidPortalData(RaidPortalData data)
    {
        raidPortalData = data;
    }

    public void setSelectedQuestData(QuestData data)
    {
        current_quest_data = data;
    }

    public void setDeckNo(int no)
    {
        deckNo = no;
    }

    public void setRaidRoomListData(RaidRoomListData data)
    {
        raidRoomListData = data;
    }

    public void setRaidRoomData(RaidRoomData data)
    {
        raidRoomData = data;
    }

    public void setMemberDataList(List<RaidRoomInfoData.RoomMemberData> list)
    {
        memberDataList = list;
        // Also forwards the list to RaidManager, so both hold the same list object.
        EL_Singleton<RaidManager>.GetInstance().SetMemberDataList(list);
    }

    public bool checkLeader(int userId)
    {
        // True when the given ID is the local user's; needs setUserStatusData first.
        return userStatusData.userId == userId;
    }

    public void CloseWebSocket()
    {
        // Does nothing when no raid manager was created. The field is nulled afterwards, so repeat
        // calls are harmless.
        if (m_raidManagerObj != null)
        {
            EL_Singleton<RaidManager>.GetInstance().Close();
            GameObject.Destroy(m_raidManagerObj);
            m_raidManagerObj = null;
        }
    }

    public SCENE GetCurrentScene()
    {
        // Updated only when a swap completes, so it still reports the old screen during a
        // fade-out.
        return cur_scene;
    }
}
