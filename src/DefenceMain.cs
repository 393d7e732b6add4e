/*
 * Runs the defence battle field scene. It builds the field map and UI, fetches room and enemy data
 * over the network, then keeps polling for fresh enemy data on a timer. Initialize runs first.
 * LoadNetworkData then either requests room info first (DelegateDefenceRoomInfo) or goes straight
 * to LoadDefenceDataAuto. DelegateLoadDataFirst starts the enemy manager, reports readiness
 * through the callback it was given and moves the scene to RUN. From then on Update accumulates
 * real time and calls DataUpdate, whose response lands in DelegateDataUpdate, which refreshes
 * enemies and logs and picks the next wait.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class DefenceMain : IDefenceScene
{
		// シーン状態
		private	enum	State
		{
			INIT,
			RUN
		}

    [SerializeField]
    private Camera m_viewCamera;
    [SerializeField]
    private GameObject m_fieldParent;
    [SerializeField]
    private GameObject m_charaManager;
    [SerializeField]
    private GameObject m_touchCollision;
    [SerializeField]
    private GameObject m_objRoot;

		/// <summary>
		/// Stays INIT until the first data load succeeds, and Update does nothing before then. This
		/// means the enemy manager is never updated before StartUpScene has initialized it.
		/// </summary>
		private	State		m_state = State.INIT;

    private DefenceUI m_ui;
    private GameObject m_enemyWindow;
    private GameObject m_fieldMap;

    private DefenceField m_field;
    private DefenceEnemyManager m_enemyManager = new DefenceEnemyManager();

    /// <summary>
    /// True while a reload started by DataUpdate is in flight. It stops Update from sending another
    /// request and tells FinalizeScene to dispose the pending one.
    /// </summary>
    private bool m_dataUpdate = false;
    private bool m_isTimer = false;
    /// <summary>
    /// Set when the last reload failed or returned no enemies. It stops the empty-field check in
    /// Update from firing every frame, leaving only the m_keepTime wait.
    /// </summary>
    private bool m_waitReload = false;
    private float m_loadTime = 0f;
    private float m_loadInterval;
    /// <summary>
    /// Seconds to wait before the next automatic reload. It is 120 until the first response, then
    /// the server interval or half of it, as chosen in DelegateDataUpdate.
    /// </summary>
    private float m_keepTime = 120f;

		private		const	float		SCORE_UPDATE_TIME	= 5f;
		private		bool 		m_isUITimer = true;
		private		float		m_passTimer = 0f;
		/// <summary>
		/// Counts down by frame time. At zero updateUIParams runs and the countdown restarts at
		/// SCORE_UPDATE_TIME.
		/// </summary>
		private 	float 		m_uiUpdateTime = SCORE_UPDATE_TIME;

    public DefenceUI GetUI()           { return m_ui; }
    public DefenceField getField()     { return m_field; }
    public Camera getViewCamera()      { return m_viewCamera; }

    // Use this for initialization
    public override void Initialize () {
        // The field and UI are created here, before LoadNetworkData is called, because
        // StartUpScene needs m_field and the data callbacks write to m_ui.
        m_isTimer = false;
        CreateFieldObject();
        CreateUI();

        //ゲームの状態をディフェンダー戦に設定
        GameManager.GetInstance().SetQuestMode(GameManager.QUEST_MODE.DEFENDER);

        SoundManager.GetInstance().Play(SoundManager.BGM.PvNBoss);
    }

    /// <summary>
    /// シーン破棄
    /// </summary>
    public override void FinalizeScene(){
        // Only a reload started by DataUpdate and not yet answered is disposed; the first load
        // does not set this flag.
        if(m_dataUpdate){
            NetworkRequestManager.GetInstance().DisposeDefenceMain();
        }
    }

    // Network更新
    public override void LoadNetworkData(Action act ){
        // Networkサーバーと通信する
        m_networkCallBack = act;

        // When the flag is set, room info (reload interval and room ID) is fetched first and the
        // defence data load follows in DelegateDefenceRoomInfo. Otherwise the stored room info is
        // reused.
        if(GameManager.GetInstance().IsLoadRoomInfo){
            NetworkRequestManager.GetInstance().requestDefenceRoomInfo( DelegateDefenceRoomInfo );
        }else{
            DefenceManager.GetInstance().LoadDefenceDataAuto( DelegateLoadDataFirst );
        }
    }

		/// <summary>
		/// Network Delegate
		/// </summary>
		/// <param name="_result">Result.</param>
		/// <param name="_roomInfo">Room info.</param>
		private	void	DelegateDefenceRoomInfo( int _result, DefenceRoomInfoData _roomInfo ){
				// A negative result is a network error. A dialog answer of 0 leaves for the FATAL
				// scene, and any other value resends the same request with this same handler.
				if( _result < 0 ){
						// ネットワークエラーダイアログ表示
					  DialogManager.GetInstance().InvokeNetworkErrorDialog( 2, _result, ( int _ret ) => {
							if( _ret == 0 ){
                //通信をリトライせずに自動的にフィールドイベントマップへ戻る
                GameManager.GetInstance().ChangeScene( GameManager.SceneState.FATAL );
							}else{
                  NetworkRequestManager.GetInstance().requestDefenceRoomInfo( DelegateDefenceRoomInfo );
              }
          } );
					return;
				}

					// データ保存
				GameManager.GetInstance().DefenceAutoLoadInterval = _roomInfo.autoInterval;
				DefenceManager.GetInstance().GetRoomInfo().roomID = _roomInfo.roomID;
				GameManager.GetInstance().IsLoadRoomInfo = false;
				
					// リクエスト
				DefenceManager.GetInstance().LoadDefenceDataAuto( DelegateLoadDataFirst );
		}

		/// <summary>
		/// Raises the load complete event.
		/// </summary>
		/// <param name="result">Result.</param>
		private void DelegateLoadDataFirst(int result)
		{
				// Same retry rule as DelegateDefenceRoomInfo, but the retry repeats only the
				// defence data load.
				if( result < 0 ){
						// ネットワークエラーダイアログ表示
					  DialogManager.GetInstance().InvokeNetworkErrorDialog( 2, result, ( int _ret ) => {
							if( _ret == 0 ){
                //通信をリトライせずに自動的にフィールドイベントマップへ戻る
                GameManager.GetInstance().ChangeScene( GameManager.SceneState.FATAL );
							}else{
                  DefenceManager.GetInstance().LoadDefenceDataAuto( DelegateLoadDataFirst );
              }
						} );

						return;
				}

				// UI更新
				// UIの情報を更新
				updateUIParams();
				
				// シーン開始
				StartUpScene();
				
				// 準備完了を通知
				DelegateDataUpdate( result );
				// The callback from LoadNetworkData runs only after StartUpScene has placed the
				// enemies, so whatever the caller does next sees a populated field.
				m_networkCallBack.Invoke();
				
				m_state = State.RUN;
		}

    public override void OnFadeInCompleted()
    {
    }

		// 演出開始処理
		public void	StartUpScene()
		{
				// 得られた敵モンスター情報でエネミー管理クラスを初期化
				m_enemyManager.Initialize( m_field, m_objRoot, CreateEnemyWindow );
				m_enemyManager.updateEnemies();

				// タイマースタート
				m_isTimer = true;
				// Resetting the reference time here keeps the first Update from counting the
				// loading time toward the reload wait.
				m_passTimer = Time.realtimeSinceStartup;
		}

		// Update is called once per frame
		void Update ()
		{
				if( m_state == State.INIT ){
						return;
				}
		
				m_enemyManager.Update();
				
				if(m_isTimer == true){
						// Adds real seconds, which Time.timeScale does not affect. While m_isTimer
						// is false, m_passTimer is not advanced. So when the timer resumes, the
						// first frame adds all the time since it stopped.
						m_loadTime += Time.realtimeSinceStartup - m_passTimer;
						m_passTimer = Time.realtimeSinceStartup;
				}

				if(m_dataUpdate == false){
						// Reloads when the wait has run out, or at once when the field is empty,
						// unless the last response already left it empty. Example: an interval of
						// 60 with enemies present gives a 60 s poll, while an empty result gives a
						// 30 s poll.
						if( m_loadTime >= m_keepTime || (m_enemyManager.IsEnemyEmpty() && m_waitReload == false) ){
								m_loadTime = 0f;
								m_isTimer = false;
								DataUpdate();
						}
				}

				// UI更新
				if( m_isUITimer == true ){
						// Uses scaled frame time, unlike the reload timer, so it slows or stops
						// with Time.timeScale.
						m_uiUpdateTime -= Time.deltaTime;
				
						if( m_uiUpdateTime <= 0f ){
								updateUIParams();
								m_uiUpdateTime = SCORE_UPDATE_TIME;
						}
				}
		}

    public void DataUpdate(){
        // Set before the request so Update cannot start a second one. DelegateDataUpdate clears it
        // on both success and failure.
        m_dataUpdate = true;
        DefenceManager.GetInstance().LoadDefenceDataAuto(DelegateDataUpdate);
    }

    private void CreateFieldObject()
    {
        var path            = "Models/EventMap/";
        var fileName        = "ev_fieldmap01";

       // エリアマップオブジェクト
        m_fieldMap = (UnityEngine.GameObject)Instantiate(Resources.Load(path + fileName));
       
        // Reparented under m_fieldParent with position and scale reset, so the map takes its
        // placement from that parent.
        m_fieldMap.transform.parent = m_fieldParent.transform;
        m_fieldMap.transform.localPosition = Vector3.zero;
        m_fieldMap.transform.localScale = Vector3.one;
 
        // The prefab must carry a DefenceField component, whose Initialize runs before any enemy
        // is placed on it.
        m_field = (DefenceField)m_fieldMap.GetComponent(typeof(DefenceField));
        m_field.Initialize();
    }

    private void CreateUI()
    {
        var prefab = Resources.Load("Prefabs/Event/Defence/DefenceUI");
        var uiObject = (UnityEngine.GameObject)Instantiate(prefab as UnityEngine.GameObject);

        uiObject.transform.parent = this.gameObject.transform;

        uiObject.transform.localPosition = new Vector3(0, 2000, 0);
        uiObject.transform.localScale = Vector3.one;

        m_ui = (DefenceUI)uiObject.GetComponent(typeof(DefenceUI));
        m_ui.Initialize(this.DelegateOpenMiniMap);

        // Each server log becomes a looping, normal-frame entry. Its text is the time string
        // followed directly by the log text with no separator. A null list gives an empty log.
        var logs = new List<DefenceLogCtrl.LogData>();
        var logList = DefenceManager.GetInstance().GetLogList();
        if (logList != null) {
            foreach (var log in logList){
                var new_log = new DefenceLogCtrl.LogData();
                new_log.m_logText = log.time + log.logText;
                new_log.m_dispType = DefenceLogCtrl.LogData.DispType.LOOP;
                new_log.m_frameType = DefenceLogCtrl.LogData.FrameType.NORMAL;
                logs.Add(new_log);
            }
        }
        m_ui.setLogs(logs);
    }
    
    private GameObject CreateEnemyWindow(GameObject obj, Vector3 offset){
        GameObject windowObj;
        Vector3 worldPos = obj.transform.position + offset;
        Vector3 screenPos = m_viewCamera.WorldToScreenPoint(worldPos);

        // WorldToScreenPoint gives pixels from the bottom-left corner, and subtracting half the UI
        // screen size moves the origin to the centre. Example: on a 1280x720 UI screen, pixel
        // (1000, 500) becomes (360, 140).
        screenPos = new Vector3(screenPos.x - GameManager.GetInstance().UICamera.GetScreenWidth()/2f,
                                screenPos.y - GameManager.GetInstance().UICamera.GetScreenHeight()/2f,
                                screenPos.z);
        
        windowObj = (UnityEngine.GameObject)Instantiate(Resources.Load("Prefabs/Event/Defence/DefenceEnemyWindow"));
        // Parented under the UI so the centred coordinates act as local offsets. The window
        // controller then receives the target object and the view camera.
        windowObj.transform.parent = this.m_ui.transform;
        windowObj.transform.localPosition = new Vector3(screenPos.x, screenPos.y, screenPos.z);
        windowObj.transform.localScale = new Vector3(1f,1f,1f);

        var ctrl = (DefenceEnemyWindow)windowObj.GetComponent(typeof(DefenceEnemyWindow));
        ctrl.Initialize(obj, m_viewCamera);
        return windowObj;
    }

    public void DestroyEnemyWindow()
    {
    }

    /// <summary>
    /// データ更新本体
    /// </summary>
    public void DelegateDataUpdate(int result)
    {
        // Reads the interval that DelegateDefenceRoomInfo stored. If it is under 5 seconds, only
        // the GameManager value is raised to 60. m_loadInterval keeps the short value for the
        // waits set below in this call.
        m_loadInterval = GameManager.GetInstance().DefenceAutoLoadInterval;
        m_isTimer = true;

        if(m_loadInterval < 5f){
            Debug.LogError("Load Interval is Very Short : " + m_loadInterval.ToString() + "sec.");
            GameManager.GetInstance().DefenceAutoLoadInterval = 60f;
        }

        // A failed reload keeps the old enemies and retries after half the interval; for example,
        // 60 s gives a 30 s retry. m_waitReload stops the empty-field check from retrying sooner.
        if( result < 0 ){
            Debug.Log("NetworkRequestFailed! Retry Time : " + m_loadInterval * 0.5f);
            m_waitReload = true;
            m_keepTime = m_loadInterval * 0.5f;
        } else {
            Debug.Log("NetworkRequestComplete! Update Enemy Data.");

            m_enemyManager.updateEnemies();

            var logs = new List<DefenceLogCtrl.LogData>();
            var logList = DefenceManager.GetInstance().GetLogList();
            if (logList != null) {
                foreach (var log in logList){
                    var new_log = new DefenceLogCtrl.LogData();
                    new_log.m_logText = log.time + log.logText;
                    new_log.m_dispType = DefenceLogCtrl.LogData.DispType.LOOP;
                    new_log.m_frameType = DefenceLogCtrl.LogData.FrameType.NORMAL;
                    logs.Add(new_log);
                }
            }
            m_ui.setLogs(logs);

            // An empty result also polls at half the interval. When enemies are present the full
            // interval is used and the empty-field check is re-armed.
            if(m_enemyManager.IsEnemyEmpty() == true){
                m_waitReload = true;
                m_keepTime = m_loadInterval * 0.5f;
            }else{
                m_waitReload = false;
                m_keepTime = m_loadInterval;
            }
        }

        m_dataUpdate = false;
    }

		/// <summary>
		/// UIの情報を更新
		/// </summary>
    private void updateUIParams()
    {
        var roomInfoData = DefenceManager.GetInstance().GetRoomInfo();
        // Restarts the UI countdown every time the parameters are refreshed, including the call
        // made by the first load.
        m_uiUpdateTime = SCORE_UPDATE_TIME;
        m_isUITimer = true;
    }

		/// <summary>
		/// チュートリアルからの呼び出し用
		/// </summary>
    private void OnTutorialComplete()
    {
    }

    private void DelegateOpenMiniMap() {
        var mapObjList = new List<DefenceMiniMap.MapObject>();

        // 表示対象リストを作成
        var objList = m_enemyManager.GetEnemyObjList();
        // IDs are assigned fresh on every open, starting at 1 and following the order of the enemy
        // manager's object list.
        var uniqueID = 1;
        foreach (var obj in objList){
            var mapObject = new DefenceMiniMap.MapObject();
            mapObject.uniqueID = uniqueID;
            mapObject.obj = obj;
            mapObjList.Add(mapObject);
            uniqueID++;
        }

        // ミニマップのオブジェクトを作る
        var miniMap = ((UnityEngine.GameObject)Instantiate(Resources.Load("Prefabs/Event/Defence/DefenceMiniMap")));

        miniMap.transform.parent = this.m_ui.transform;
        miniMap.transform.localPosition = new Vector3(0f,0f,-400f);
        // The map area is a 160 by 160 rect whose x is the object root's x and whose y is the
        // object root's z plus 60.
        miniMap.GetComponent<DefenceMiniMap>().Open(mapObjList,new Rect(m_objRoot.transform.position.x, m_objRoot.transform.position.z + 60f, 160f, 160f));
    }
}
