/*
 * Keeps the defender mode's shared state and moves between its sub-scenes: portal, main field,
 * member list, ranking and history. Init creates its helper objects once. It then picks the main
 * field when returning from a result, or the portal otherwise, and runs a create, Initialize,
 * LoadNetworkData, fade-in sequence. ChangeScene repeats that sequence behind a fade-out.
 * LoadDefenceDataAuto wraps the automatic data request; its response updates the clock, enemy
 * list, log list and room ID before the result goes to the caller. RequestBattle and its callbacks
 * build a stage for one enemy and then either enter the quest scene or tear the stage down.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;



public class DefenceManager : EL_Singleton<DefenceManager>
{
		// 状態
		public	enum	State{
				IDLE = 0,			// 待機中
				RUN	,				// 実行中
				CHANGE,				// シーン切り替え中
		}

		// シーンナンバー
		public	enum	Scene{
				PORTAL = 0,			// ポータル
				MAIN,				// メイン
				MEMBER,				// メンバーリスト
				RANKING,			// ランキング
				HISTORY,			// 戦闘履歴
				MAX
		};

    /// <summary>
    /// Option values read from local save data; the shout flag is the only option held.
    /// </summary>
    public  class DefenceOptData
    {
        public bool isShout;

        public DefenceOptData() { }

        // ローカルセーブのファイル読み込み
        public void LoadSaveData()
        {
            // Defaults to 1 when nothing is saved, so shouting is on until a 0 is stored; any
            // non-zero value counts as on.
            isShout  = (Game.SaveData.GetInt(DefenceOption.SAVE_NAME_SHOUT, 1) != 0);
        }

        public void SetShout(bool isEnable)
        {
            isShout = isEnable;
        }
    }

		private	State				m_state;					// 状態
		private	Scene				m_scene;					// 表示シーン

		private	GameObject			m_obj;						// オブジェクト
    private GameObject      m_friendObject; //フレンドクラス
		private	IDefenceScene		m_sceneObj;					// シーンオブジェクト
		/// <summary>
		/// Holds only the latest LoadDefenceDataAuto callback. A second call before the response
		/// arrives replaces the first, and only the newer one is invoked.
		/// </summary>
		private Action<int>         m_networkCallBack = null;   // ネットワークレスポンスのコールバック

		private DefenceOptData      m_optionData = new DefenceOptData();

		// 現在の日時
    private DateTime        m_nowTime;
    /// <summary>
    /// Real time at the previous Update. The gap is added to m_nowTime so the clock keeps moving
    /// between server responses.
    /// </summary>
    private float m_passTimer = 0f;

		// モンスター情報リスト
		private	List<DefenceEnemyData>	m_enemyList;

    // ログリスト
    private List<DefenceLogData> m_logList;

    // 報酬情報
    private DefenceRewardData m_rewardData;

    // ネットワーク接続用レイドマネージャー
    private RaidManager m_raidMng;

    private GameObject m_stageManager;
    private List<DefenceQuestMemberData> m_memberList;
    /// <summary>
    /// Enemy and room chosen by RequestBattle, kept for error retries and for OnCloseStageComplete.
    /// </summary>
    private int m_enemyUniqueID;
    private long m_roomID;
    /// <summary>
    /// One StageData object, reused for every battle request and overwritten field by field in
    /// OnRecieveDefenderQuestData.
    /// </summary>
    private StageData commonStageData = new StageData();


		/// <summary>
		/// 現在の日時
		/// </summary>
		/// <returns></returns>
		public DateTime GetNowTime(){
					return m_nowTime;
		}

		/// <summary>
		/// 状態を取得.
		/// </summary>
		/// <returns></returns>
		public DefenceManager.State GetState(){
					return m_state;
		}

		/// <summary>
		/// ルーム情報を取得.
		/// </summary>
		/// <returns></returns>
		public DefenceRoomInfoData GetRoomInfo(){
					// Room info lives on GameManager, so writes through this getter, such as
					// roomID, are seen by DefenceMain too.
					return GameManager.GetInstance().m_defRoomInfo;
		}

		/// <summary>
		/// モンスター情報リスト取得
		/// </summary>
		/// <returns>The enemy list.</returns>
		public List<DefenceEnemyData> GetEnemyList(){
				return m_enemyList;
		}

		public List<DefenceLogData> GetLogList(){
				return m_logList;
		}

		/// <summary>
		/// 報酬情報
		/// </summary>
		/// <returns></returns>
		public DefenceRewardData GetRewardData(){
					return m_rewardData;
		}

		/// <summary>
		/// オプション情報
		/// </summary>
		/// <returns></returns>
		public DefenceOptData GetOptionData()
    {
        return m_optionData;
    }

		/// <summary>
		/// シーン情報取得
		/// </summary>
		/// <returns></returns>
		public IDefenceScene GetSceneObj(){
					return m_sceneObj;
		}

		/// <summary>
		/// 初期化
		/// </summary>
		protected override void Initialize()
		{
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public void Init()
    {
        // ネットワーク接続用レイドマネージャー
        if(m_raidMng == null){
            // Prefabから作成して、インスタンスを作成する
            var prefab = Resources.Load("Prefabs/Battle/RaidBattle/RaidManager");
            // Created only when none exists yet. The raid manager is parented under WorkManager
            // and its web socket is initialized and connected here.
            m_raidMng = ((UnityEngine.GameObject)Instantiate( prefab as UnityEngine.GameObject )).GetComponent<RaidManager>();

            // 子供になる
            m_raidMng.transform.parent = WorkManager.GetInstance().transform;
            m_raidMng.GetWebSocket().Initialize();
            m_raidMng.GetWebSocket().Connect("raid-server.example:8080");
        }

				// オプションの読み込み
				m_optionData.LoadSaveData();
        // Created once and hidden by zero scale instead of being deactivated.
        if(m_friendObject == null ) {
            var prefab = Resources.Load("Prefabs/Friend/FriendMain");
            m_friendObject = (UnityEngine.GameObject)Instantiate( prefab as UnityEngine.GameObject);
            // 子供になる
            m_friendObject.transform.parent = this.transform;
            // 非表示のままにする
            m_friendObject.transform.localScale = Vector3.zero;
        }

				// 時間設定
				m_nowTime = System.DateTime.Now;
				// Resets the reference time so the first Update adds only the time since Init, not
				// the time since startup.
				m_passTimer = Time.realtimeSinceStartup;

				// Returning from a result goes straight to the main field and clears the flag;
				// otherwise the portal is shown.
				if(GameManager.GetInstance().IsChangeResult == true){
						m_scene = Scene.MAIN;
						CreateMainScene();
						GameManager.GetInstance().IsChangeResult = false;
				}else{
						m_scene = Scene.PORTAL;
						CreatePortalScene();
				}

				// The prefab must carry an IDefenceScene component. Initialize must run before
				// LoadNetworkData, since DefenceMain builds its field and UI there.
				m_sceneObj = (IDefenceScene)m_obj.GetComponent(typeof(IDefenceScene));

				// 初期化
				m_sceneObj.Initialize();
				// The fade-in and the switch to RUN wait for the scene's own data load to call
				// back, so the state is not RUN until that load has succeeded.
				m_sceneObj.LoadNetworkData( () => {
						// フェードイン
						FaderManager.GetInstance().FadeIn_Master( () => {

                //マスキングフェードを黒にする
                FaderManager.GetInstance().Clear(FaderManager.TYPE.MASKING_MENU);

								// ボトムメニューのステート制御
								m_sceneObj.OnFadeInCompleted();
								
								// 実行中
								m_state = State.RUN;
						} );
				} );
    }

    /// <summary>
    /// Finalizes the current scene, which lets DefenceMain dispose a pending reload.
    /// </summary>
    public void Exit() {
        if(m_sceneObj != null) {
            m_sceneObj.FinalizeScene();
        }
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start () {
    }
		
		//### Update to be called every frame. ###//
		void Update () {
				// 実時間を計測
				float p_nowTime = Time.realtimeSinceStartup;
				// Advances the server-based clock by real elapsed seconds. Example: 2.5 real
				// seconds after a response, it reads the server time plus 2.5 s, until the next
				// response overwrites it.
				float time = p_nowTime - m_passTimer;
						m_passTimer = p_nowTime;
						m_nowTime = m_nowTime.AddSeconds(time);
		}
		
		//### Request to change Scene. ###

    /// <summary>
    /// Changes the scene.
    /// </summary>
    /// <param name="scene">Scene.</param>
    public void ChangeScene(DefenceManager.Scene scene){
				// Asking for the scene already shown does nothing, not even a fade.
				if(scene == m_scene){
						return;
				}

				// ステート変更
				m_state = State.CHANGE;

				// シーン移動
				FaderManager.GetInstance().FadeOut_Master( () => { 
						// Runs only after the fade-out completes. The old scene is finalized and
						// destroyed, and unused assets are unloaded, before the new prefab is
						// loaded.
						m_scene = scene;
						
						// シーン破棄
						if(m_sceneObj != null){
								m_sceneObj.FinalizeScene();
						}

						// オブジェクト破棄
						GameObject.Destroy(m_obj);
						// シーン作成
						UnityEngine.Resources.UnloadUnusedAssets();
		
						// Each case creates m_obj and sets the top and bottom menus for that
						// scene.
						switch( scene ){
								case Scene.PORTAL:
										CreatePortalScene();
										break;
				
								case Scene.MAIN:
										CreateMainScene();
										break;
				
								case Scene.MEMBER:
										CreateMemberScene();
										break;
				
								case Scene.RANKING:
										CreateRankingScene();
										break;
								case Scene.HISTORY:
										CreateHistoryScene();
										break;
		
						}

						m_sceneObj = (IDefenceScene)m_obj.GetComponent(typeof(IDefenceScene));
		
						// 初期化
						m_sceneObj.Initialize();
						// Unlike Init, the masking fader is not cleared before OnFadeInCompleted.
						m_sceneObj.LoadNetworkData( () => {
								// フェードイン
								FaderManager.GetInstance().FadeIn_Master( () => {
										// ボトムメニューのステート制御
										m_sceneObj.OnFadeInCompleted();
								
										// 実行中
										m_state = State.RUN;
								} );
						} );
				} );
    }

		// ポータルシーン生成
		private void	CreatePortalScene()
		{
        var path         = "Prefabs/Event/Defence/";
        var prefab       = Resources.Load(path + "DefencePortal");
        m_obj            = (GameObject)Instantiate(prefab as GameObject);
        m_obj.transform.parent = this.gameObject.transform;
        // Only the portal is placed 2000 units up; the other scenes sit at the manager's origin.
        m_obj.transform.localPosition = new Vector3(0, 2000, 0);
        m_obj.transform.localScale = Vector3.one;
				// The portal shows the top menu and hides the bottom one. Main hides the top and
				// destroys the bottom. Member, ranking and history destroy both.
				GameManager.GetInstance().InvokeTopMenu(true);
				GameManager.GetInstance().InvokeBottomMenu(BottomMenuManager.ID.NONE, false);
		}

		// メインシーン生成
		private void	CreateMainScene()
		{
        var path         = "Prefabs/Event/Defence/";
        var prefab       = Resources.Load(path + "DefenceMain");
        m_obj            = (GameObject)Instantiate(prefab as GameObject);
        m_obj.transform.parent = this.gameObject.transform;
        m_obj.transform.localPosition = Vector3.zero;
        m_obj.transform.localScale = Vector3.one;
				GameManager.GetInstance().InvokeTopMenu(false);
				GameManager.GetInstance().DestroyBottomMenu();
		}

		// チームシーン生成
		private void	CreateMemberScene()
		{
        var path         = "Prefabs/Event/Defence/";
        var prefab       = Resources.Load(path + "DefenceMember");
        m_obj            = (GameObject)Instantiate(prefab as GameObject);
        m_obj.transform.parent = this.gameObject.transform;
        m_obj.transform.localPosition = Vector3.zero;
        m_obj.transform.localScale = Vector3.one;
				GameManager.GetInstance().DestroyTopMenu();
				GameManager.GetInstance().DestroyBottomMenu();
		}

		// ランキングシーン生成
		private void	CreateRankingScene()
		{
        var path         = "Prefabs/Event/Defence/";
        var prefab       = Resources.Load(path + "DefenceRanking");
        m_obj            = (GameObject)Instantiate(prefab as GameObject);
        m_obj.transform.parent = this.gameObject.transform;
        m_obj.transform.localPosition = Vector3.zero;
        m_obj.transform.localScale = Vector3.one;
				GameManager.GetInstance().DestroyTopMenu();
				GameManager.GetInstance().DestroyBottomMenu();
		}
		private void	CreateHistoryScene()
		{
        var path         = "Prefabs/Event/Defence/";
        var prefab       = Resources.Load(path + "DefenceHistory");
        m_obj            = (GameObject)Instantiate(prefab as GameObject);
        m_obj.transform.parent = this.gameObject.transform;
        m_obj.transform.localPosition = Vector3.zero;
        m_obj.transform.localScale = Vector3.one;
				GameManager.GetInstance().DestroyTopMenu();
				GameManager.GetInstance().DestroyBottomMenu();
		}

		// ディフェンダーシーンから離脱
		public void	ExitDefenceScene()
		{
				GameManager.GetInstance().ChangeScene( GameManager.SceneState.WORLD );
		}

		//### Defence Data ###

		// データロード
		public void	LoadDefenceDataAuto(Action<int> act){

				m_networkCallBack = act;

				NetworkRequestManager.GetInstance().requestDefenceMainAuto( LoadDefenceDataAutoComplete );
		}

		// ロードデータ完了
		private void	LoadDefenceDataAutoComplete( int result , DefenceRoomData _roomData, List<DefenceEnemyData> _enemyList , List<DefenceLogData> _logList )
		{
				
						// データ保存
						if(result >= 0){
								// On success, the server time resets the local clock, which Update
								// then advances.
								m_nowTime = _roomData.nowTime;
								m_enemyList = _enemyList;

								// 前と継続するルームの場合は値を引き継ぐ
								if(GetRoomInfo().roomID == _roomData.roomID){
										// For the same room, each new enemy matching an old one by
										// enemyID is flagged isSceneOver and inherits its
										// savedRouteNo; the first match wins. Example: old IDs 3
										// and 7 with new IDs 7 and 9 flag only enemy 7. A changed
										// room ID or no old list leaves every enemy unflagged.
										if(GameManager.GetInstance().m_defOldEnemyList != null){
												// 前回キープしたエネミー情報から、今回のエネミー情報をキープをチェック。同じものがなければイベントシーンは発生させない
												foreach (DefenceEnemyData data in m_enemyList) {
														foreach (DefenceEnemyData data2 in GameManager.GetInstance().m_defOldEnemyList) {
																if(data.enemyID == data2.enemyID){
																		data.isSceneOver = true;
																		data.savedRouteNo = data2.savedRouteNo;
																		break;
																}
														}
												}
										}
								}

								// The new list becomes the reference for the next response. The
								// room ID is updated only after the comparison, so a room change
								// is detected once.
								GameManager.GetInstance().m_defOldEnemyList = m_enemyList;
								GetRoomInfo().roomID = _roomData.roomID;
								// Logs are replaced only on success. The callback below runs on
								// failure too, with enemies, logs and clock left as they were.
								m_logList = _logList;
						}

				// コールバック
				m_networkCallBack.Invoke(result);
		}

    // ---表示-----------------------------------------------------

    public int EnemyUniqueID {
        get { return m_enemyUniqueID; }
    }

    public long RoomID {
        get { return m_roomID; }
    }

    //戦闘依頼(inspectorからの呼び出し）
    public void RequestBattle(long roomID,int enemy_id)
    {
        // Stores the target before the request so an error retry resends the same room and enemy.
        // Any stage left from an earlier request is destroyed first.
        m_enemyUniqueID = enemy_id;
        m_roomID = roomID;

        if (m_stageManager != null) {
            GameObject.Destroy(m_stageManager.gameObject);
            m_stageManager = null;
        }

        // 戦闘情報のリクエスト
        NetworkRequestManager.GetInstance().RequestDefenderQuestData(m_roomID, m_enemyUniqueID, OnRecieveDefenderQuestData);
    }


    private void OnRecieveDefenderQuestData(int result, QuestData questData, List<DefenceQuestMemberData> memberData) {
        // On error, a dialog answer of 0 abandons the battle through OnCloseStageComplete(-1),
        // which unblocks the UI; any other value resends the request.
        if(result < 0){
            DialogManager.GetInstance().InvokeNetworkErrorDialog( 2, result, ( int _ret ) => {
                if( _ret == 0 ){
                    OnCloseStageComplete(-1);
                } else {
                    // もう一度
                    NetworkRequestManager.GetInstance().RequestDefenderQuestData(m_roomID, m_enemyUniqueID, OnRecieveDefenderQuestData);
                }
            });
        }else {

            m_memberList = memberData;

            //StageData作成
            commonStageData.id = m_enemyUniqueID;
            commonStageData.worldId = 0;
            commonStageData.areaId = 0;
            commonStageData.name = "test";
            commonStageData.text = string.Empty;
            commonStageData.prevStageId = 0;
            commonStageData.iconType = 0;
            commonStageData.x = 0;
            commonStageData.y = 0;
            commonStageData.crystal = 1;
            commonStageData.state = 2;
            commonStageData.npcImg = string.Empty;
            commonStageData.questNew = false;
            commonStageData.questClearTotal = 0;
            commonStageData.boss = false;

            GameManager.GetInstance().SetCurrentStageData(commonStageData);

            //Quest用（ダミー);
            ArrayList arrayList = new ArrayList();
            // The quest list holds just the one quest returned by the server.
            arrayList.Add(questData);
            GameManager.GetInstance().SetQuestDataList(arrayList);

            // The stage prefab is parented here. StageManager is told to call OnCloseStageComplete
            // on close before Init starts it.
            m_stageManager = (UnityEngine.GameObject)Instantiate(Resources.Load("Prefabs/Stage/Stage"));
            m_stageManager.transform.parent = this.gameObject.transform;
            m_stageManager.transform.localPosition = new Vector3(0, 2000, -410);
            StageManager.GetInstance().SetCloseStageCompleteDelegate(this.OnCloseStageComplete);
            StageManager.GetInstance().Init();
        }
    }

    //endregion --------------------------------------------------------------------------

    //region close stage methods ----------------------------------------------------------

    private void OnCloseStageComplete(int result) {
        // Requires the current scene object to be DefenceMain; the cast throws for any other
        // scene.
        var ui = (DefenceMain)m_sceneObj;
         // 戦闘ボタンブロック解除
        ui.GetUI().SetBottomButtonBlock(false);

        // バックボタンブロック解除
        ui.GetUI().SetBackButtonBlock(false);

        // A negative result closes the stage and stays on the defence field. Otherwise the chosen
        // enemy is recorded on PlayersStatus, the game moves to the quest scene and the BossM BGM
        // starts.
        if(result < 0){
            if (m_stageManager != null) {
                StageManager.GetInstance().Close();
                m_stageManager = null;
            }
        }else{
            PlayersStatus.GetInstance().currentGateEnemyId = m_enemyUniqueID;

            GameManager.GetInstance().ChangeScene(GameManager.SceneState.QUEST);

            // サウンド変更
            SoundManager.GetInstance().StopBGM();
            SoundManager.GetInstance().Play(SoundManager.BGM.BossM);
        }
    }
}
