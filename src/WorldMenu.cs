/*
 * Drives the world map screen. On Start it builds one marker per area record under the background.
 * When the banner data is valid, it also sets up an event banner drawn through its own pair of
 * cameras. It adds an event area during a defence event and shows the tutorial finger or talk for
 * the current tutorial step. Update runs a small state machine: INIT plays any queued external
 * dialogs before settling in MAIN, and TUTORIAL waits for the master fade before opening the talk.
 * Each frame Update also recomputes whether the banner is visible. ChangeState is where area
 * buttons and the login quiz button are switched, and the press handlers move to EXIT or an
 * overlay state before changing scene or opening a menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WorldMenu : MonoBehaviour
{
	private const float BG_LIMIT_LEFT = -240.0f;
    private const float BG_LIMIT_RIGHT = 240.0f;

    /// <summary>
    /// INIT is transient: the first Update that sees it moves on to EXTERNAL_DIALOG or MAIN. Since
    /// INIT is the enum's first value, a freshly started menu begins in it unless Start picks
    /// TUTORIAL.
    /// </summary>
    public enum STATE
    {
        INIT,
        MAIN,
        TUTORIAL,
        TUTORIAL_EXEC,
        EXTERNAL_DIALOG,		// 外部アナウンスダイアログ実行
        EVENT_DIALOG,			// イベントダイアログ実行
		LOGIN_QUIZ,				// ログインクイズ進行中
		BANNER_SHOP,			// バナーショップ
        EXIT,
    }

    [SerializeField]
    private GameObject BG;

    [SerializeField]
    private GameObject WorldMap;

    [SerializeField]
    private GameObject Cloud;

    private GameObject obj_banner = null;

    private Renderer renderer_banner_cloth = null;

    private Renderer renderer_banner_frame = null;

    [SerializeField]
    private EX2D_Button obj_banner_button;

    [SerializeField]
    private EX2D_Button m_loginQuizBtn;

    private Camera camera_banner_2d = null;
    private Camera camera_banner_3d = null;

    /// <summary>
    /// One marker per area record, in the area list's order, so entry 0 is the first area;
    /// SetTutorialFinger attaches the finger to that entry.
    /// </summary>
    private List<GameObject> obj_world_area = new List<GameObject>();

    private GameObject finger;

    private List<GameObject> m_eventAreaObj = new List<GameObject>();
    
    private Texture2D m_BannerTexture = null;

    private GuildEventDialog m_rankResult = null;

    private Game.World.Event.Manager m_worldDialogManager = new Game.World.Event.Manager();

    private STATE state;
	
	/// <summary>
	/// Indexes both the banner texture array and the banner record list; OnPressedBanner follows
	/// the link type of the record at this index. Start sets it to 0.
	/// </summary>
	private int activeBannerIndex;

    private void Start()
    {
        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.BGM.Main);

        // チュートリアルステップの確認
        Consts.TUTORIAL_ID step = EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId();

        //「WorldAreaのプレハブ」の生成、AreaDataを利用して背景図を生成
        bool initParent = EL_Singleton<BottomMenuManager>.GetInstance().CheckButtonEnableQuest();
        // Area markers are built only when the quest button is enabled; validBanner below also
        // requires this.
        if (initParent == true)
        {
            ArrayList areaList = EL_Singleton<GameManager>.GetInstance().GetAreaDataList();
            for (int index = 0; index < areaList.Count; ++index)
            {
                AreaData area_data = (AreaData)areaList[index] as AreaData;
                GameObject area = (GameObject)Instantiate(Resources.Load("Prefabs/World/WorldArea"));
                area.transform.parent = BG.transform;
                area.GetComponent<WorldArea>().SetInfo(index, area_data, OnPressedWorldArea);

                obj_world_area.Add(area);
            }
        }

		// バナー設定
		activeBannerIndex = 0;
		// Banners are only considered once the tutorial has reached FIRST_DONE; before that the
		// list is null, which makes validBanner false.
		List<BannerData> bannerlist = step >= Consts.TUTORIAL_ID.FIRST_DONE ? EL_Singleton<GameManager>.GetInstance().GetEventBannerList() : null;
		Texture2D[] bannerTextureList = EL_Singleton<GameManager>.GetInstance().GetEventBannerTexture();
		// Textures and records must pair up one to one because the same index picks both. For
		// example, 3 records with 3 textures is valid, while 3 records with 2 textures hides the
		// banner button and creates no cameras.
		bool validBanner = initParent && bannerlist != null && bannerTextureList!=null && bannerTextureList.Length==bannerlist.Count;

        if (validBanner)
        {
            // バナー用2Dカメラ
            camera_banner_2d = ((GameObject)Instantiate(Resources.Load("Prefabs/Camera/EventCamera2D"))).GetComponent<Camera>();
            // バナー用3Dカメラ
            camera_banner_3d = ((GameObject)Instantiate(Resources.Load("Prefabs/Camera/EventCamera3D"))).GetComponent<Camera>();

			// The banner object is built in this onStart callback rather than here. Until it runs,
			// obj_banner stays null, so Update skips the banner visibility branch.
			SimpleEvent banner_event = camera_banner_3d.gameObject.AddComponent< SimpleEvent >();
			banner_event.onStart += delegate {

				// バナー
				Vector3 banner_3d_pos = EL_Singleton<GameManager>.GetInstance().UICamera.WorldToViewportPoint(obj_banner_button.gameObject.transform.position);
				// Takes the button's height in the UI camera's viewport and finds the right edge
				// (viewport x 1) of the 3D camera at that height. The negated camera z is used as
				// depth to reach the z 0 plane where the banner is placed.
				Vector3 banner_x = camera_banner_3d.ViewportToWorldPoint(new Vector3(1.0f, banner_3d_pos.y, -camera_banner_3d.transform.position.z));
				const float LIMIT_X = 3.8f;
				// x is capped at 3.8; for example, a right edge at 5.2 puts the banner at 3.8,
				// while 2.0 is kept.
				Vector3 pos = new Vector3(Mathf.Min(banner_x.x, LIMIT_X), banner_x.y, 0.0f);
				obj_banner = (GameObject)Instantiate(Resources.Load("Prefabs/World/WorldEventBanner"), pos, Quaternion.identity);
				obj_banner.transform.parent = this.transform;

				renderer_banner_cloth = obj_banner.GetComponentInChildren<ClothRenderer>();
				renderer_banner_frame = obj_banner.GetComponentInChildren<MeshRenderer>();

				// イベントバナー
				Utils.DestroyTexture( ref m_BannerTexture );
				// Instantiate copies the texture, so the copy shown here belongs to this menu and
				// is freed in OnDestroy. The previous copy is destroyed first so repeated calls do
				// not pile up.
				m_BannerTexture = (Texture2D)Instantiate( bannerTextureList[activeBannerIndex] );
				renderer_banner_cloth.material.mainTexture = m_BannerTexture;
				// Clamp keeps the texture from repeating at the cloth's edges.
				renderer_banner_cloth.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
			};
        }

        obj_banner_button.gameObject.SetActive(validBanner);

		// The quiz button starts hidden; only UpdateLoginQuizBtn shows it, when MAIN is entered or
		// a quiz starts.
		m_loginQuizBtn.gameObject.SetActive( false );

        InitializeEventArea();

		// AREA_OPEN goes through the TUTORIAL state to open a talk; the three later steps only
		// show the finger. Any other step adds nothing.
		switch (step)
		{
			case Consts.TUTORIAL_ID.AREA_OPEN:		// 魔区解放の説明
				ChangeState( STATE.TUTORIAL );
				break;
			case Consts.TUTORIAL_ID.AREA:			// 次は地点を選べ
			case Consts.TUTORIAL_ID.BATTLE_1:		// 次はクエストを開始だ
			case Consts.TUTORIAL_ID.EVENT_BOSS_BATTLE:	// イベント案内
				SetTutorialFinger();
				break;
			default:
				break;
		}

        // Initialised after the state has been chosen, so the first Update in INIT can ask it for
        // queued dialogs.
        m_worldDialogManager.Initialize();
    }

    private void InitializeEventArea()
    {
        bool isDefenceEvent = EL_Singleton<PlayersStatus>.GetInstance().isDefenceEvent;
        if (isDefenceEvent == false)
        {
            return;
        }

        GameObject eventArea = (GameObject)Instantiate(Resources.Load("Prefabs/World/WorldEventArea"));
        eventArea.transform.parent = BG.transform;
        (eventArea.GetComponent(typeof(WorldEventArea)) as WorldEventArea).Initialize(new Vector3(-175.0f, 0.0f, -1.0f), OnPressedEventArea);
        m_eventAreaObj.Add(eventArea);
    }

    /// <summary>
    /// The banner cameras were instantiated as separate objects and are not children of this one,
    /// so they are destroyed here along with the texture copy.
    /// </summary>
    private void OnDestroy()
    {
        if (camera_banner_2d != null)
        {
            Destroy(camera_banner_2d.gameObject);
        }

        if (camera_banner_3d != null)
        {
            Destroy(camera_banner_3d.gameObject);
        }

        Utils.DestroyTexture(ref m_BannerTexture);
    }

    private void Update()
    {
        switch (state)
        {
            case STATE.INIT:
                // 外部ダイアログが来ていれば再生
                if (m_worldDialogManager.checkRest())
                {
                    ChangeState(STATE.EXTERNAL_DIALOG);

                    // When execute returns false, the state goes back to INIT so the queue is
                    // checked again next frame. onDialogExit also returns to INIT, so queued
                    // dialogs play one after another until checkRest is false and MAIN is reached.
                    if (!m_worldDialogManager.execute(this.gameObject, onDialogExit))
                    {
                        ChangeState(STATE.INIT);
                    }
                }
                else
                {
                    ChangeState(STATE.MAIN);
                }
                break;
            case STATE.MAIN:
                break;
            case STATE.EXTERNAL_DIALOG:
                break;
            case STATE.TUTORIAL:
                // フェード中以外になったら表示
                if (EL_Singleton<FaderManager>.GetInstance().isFading(FaderManager.TYPE.MASTER))
                {
                    break;
                }

                // The state is switched before the talk opens so that later frames do not open it
                // again.
                ChangeState(STATE.TUTORIAL_EXEC);

                GameObject talk = (GameObject)Instantiate(Resources.Load("Prefabs/Talk/Talk"));
                talk.transform.parent = this.transform;
                talk.transform.localPosition = new Vector3(0.0f, 0.0f, -410.0f);
                EL_Singleton<TalkManager>.GetInstance().Open("area_open", this.gameObject, delegate
                {
                    // 次
                    SetTutorialFinger();

                    // After the talk, progress is saved as AREA. Its callback returns to INIT,
                    // which checks for dialogs and then enters MAIN, where the area buttons are
                    // enabled.
                    EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress(Consts.TUTORIAL_ID.AREA, 0, delegate
                    {
                        ChangeState(STATE.INIT);
                    });
                });
                break;
			case STATE.LOGIN_QUIZ:
				break;
		}

        if (obj_banner != null)
        {
            // Topメニュー表示中はバナー消失
            TopMenu.MENU_MODE topMenuMode = EL_Singleton<TopMenu>.GetInstance().GetMenuMode();
            // The banner shows only while the top menu is disabled and no guild ranking result is
            // held.
            renderer_banner_cloth.enabled = topMenuMode == TopMenu.MENU_MODE.DISABLE && m_rankResult == null; // ギルドランキングでバナー禁止
            renderer_banner_frame.enabled = topMenuMode == TopMenu.MENU_MODE.DISABLE && m_rankResult == null;

            bool isShopPage = EL_Singleton<ShopManager>.GetInstance() != null;
            // These conditions override the line above and hide the banner in transitional or
            // overlay states, while a shop manager exists, or when WorldManager disables banners.
            // Because this runs every frame, the banner reappears once they clear.
            if (state == STATE.EXTERNAL_DIALOG || state == STATE.INIT || state == STATE.LOGIN_QUIZ || state == STATE.BANNER_SHOP || isShopPage || EL_Singleton<WorldManager>.GetInstance().BannerEnable == false)
            {
                renderer_banner_cloth.enabled = false;
                renderer_banner_frame.enabled = false;
            }
        }
    }

    private void onDialogExit()
    {
        ChangeState(STATE.INIT);
    }

    private void SetTutorialFinger()
    {
        // 前壊し
        Object.Destroy(finger);
        // 次
        finger = (GameObject)Instantiate(Resources.Load("Prefabs/Tutorial/Finger"));

        // The finger hangs 45.94 units above the first area marker, and the guide made next is
        // parented to the finger so it moves and is destroyed with it.
        GameObject worldArea = obj_world_area[0];
        finger.transform.parent = worldArea.gameObject.transform;
        finger.transform.localPosition = new Vector3(0.0f, 45.94409f, -100.0f);

        GameObject guid = (GameObject)Instantiate(Resources.Load("Prefabs/Guides/Guid_Step1"));
        guid.transform.parent = finger.transform;
    }

    private void OnPressedBanner(EX2D_Button button)
    {
		Debug.Log( "OnPressedBanner" );
		
		List<BannerData> bannerlist = EL_Singleton<GameManager>.GetInstance().GetEventBannerList();
		switch( bannerlist[activeBannerIndex].type )
		{
		case BannerData.LinkType.EventDungeon:
	
			// ArrayListからエリアデータを取得
			ArrayList areaList = EL_Singleton<GameManager>.GetInstance().GetAreaDataList();
			if( areaList == null )
			{
				return;
			}
			// currentAreaId counts from 1, so id 3 selects list index 2. After the checks, the
			// immediate-open flag is set before InvokeArea so the area opens straight into the
			// event dungeon.
			int index = EL_Singleton<PlayersStatus>.GetInstance().currentAreaId - 1;
			if( (index) >= areaList.Count )
			{
				return;
			}
			AreaData area_data = (AreaData)areaList[index] as AreaData;
			if( area_data == null )
			{
				return;
			}
	        // シーン遷移Start
	        ChangeState(STATE.EXIT);
	
	        // 直接イベント挑面へ遷移フラグON
	        EL_Singleton<GameManager>.GetInstance().immediateOpenEventDungeonId = 1;
	        // SE再生
	        EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.Decide );			
            // カーテンを閉じる
        	EL_Singleton<WorldManager>.GetInstance().InvokeArea(area_data);
			break;
		
		case BannerData.LinkType.Gacha:
			ChangeState(STATE.EXIT);

			// SE再生
			EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.Decide );		
			EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.GACHA_MAIN);
			break;
			
		case BannerData.LinkType.News:
			// SE再生
			EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.Decide );
			// 新着情報を表示
	        Instantiate(Resources.Load("Prefabs/System/Notification"));
	        // The news page address is built from the network host plus the news path.
	        EL_Singleton<NotificationManager>.GetInstance().Open( AbstractNetworkAction.HOST + "/news/show/", GameString.GetString("NOTIFY_NEWS") );
			break;
		
		case BannerData.LinkType.Shop:
			// BANNER_SHOP hides the banner and disables area buttons until the callback passed to
			// ShopManager.Init returns the menu to INIT.
			ChangeState(STATE.BANNER_SHOP);
			// SE再生
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Decide);
			GameObject shop = (GameObject)Instantiate(Resources.Load("Prefabs/Shop/ShopList"));
			// The shop list is parented under the GUI manager and placed at z -450.
			shop.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
			shop.transform.localPosition = new Vector3(0.0f, 0.0f, -450.0f);
			// ネットワーク問い合わせ
			EL_Singleton<ShopManager>.GetInstance().Init(delegate
            {
                ChangeState(STATE.INIT);
            });
			break;
			
		case BannerData.LinkType.Guild:
			ChangeState(STATE.EXIT);
	
			// SE再生
			EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.Decide );
			EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.GUILD_MAIN);
			break;
		}
    }

    private void OnPressedWorldArea(AreaData _area_data)
    {
        Debug.Log("OnPressedWorldArea");

		// The record stores its progress as an int, which is cast to compare against the enum.
		Consts.PROGRESS areaState = (Consts.PROGRESS)_area_data.state;
	    switch( areaState )
        {
            // Locked areas ignore the press.
            case Consts.PROGRESS.LOCKED:
                break;
            default:
                if (areaState == Consts.PROGRESS.NEW)
                {
                    // A NEW area is marked NORMAL on the shared record before the scene is left.
                    _area_data.state = (int)Consts.PROGRESS.NORMAL;
                }

                // シーン遷移Start
                if (obj_banner != null)
                {
                    obj_banner.SetActive(false);
                }

                iTween.ScaleTo(BG.gameObject, iTween.Hash("scale", Vector3.one * 1.25f, "time", 1.5f));
                // The target is (-x - area.x, y - area.y). For example, with the background at (0,
                // 0) and the area at (100, 50), it moves to (-100, -50). The move lasts 10 s,
                // while the 1.25 zoom above lasts 1.5 s.
                iTween.MoveTo(BG.gameObject, iTween.Hash("position", new Vector3(-BG.transform.position.x - _area_data.x, BG.transform.position.y - _area_data.y, BG.transform.position.z), "time", 10.0f));
                ChangeState(STATE.EXIT);

                // SE再生
                EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Decide);

                // カーテンを閉じる
                EL_Singleton<WorldManager>.GetInstance().InvokeArea(_area_data);
                break;
        }
    }

    private void OnPressedEventArea()
    {
        Debug.Log("OnPressedEventArea.");
        ChangeState(STATE.EXIT);

        // SE再生
        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Decide);

        // The event area leads straight to the raid battle scene.
        EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.RAID_BATTLE);
    }

    private void OnPressLoginQuiz()
    {
        GameObject loginQuizPrefab = (GameObject)Instantiate(Resources.Load("Prefabs/LoginQuiz/LoginQuizManager"));
        Vector3 defaultPosition = loginQuizPrefab.transform.localPosition;
        loginQuizPrefab.transform.parent = this.transform;
        // The prefab's own y is kept; x is centred and z is set to -400 so it sits in front of the
        // map.
        loginQuizPrefab.transform.localPosition = new Vector3(0.0f, defaultPosition.y, -400.0f);

        LoginQuizManager loginQuizManager = loginQuizPrefab.GetComponent<LoginQuizManager>();
        loginQuizManager.Setup(OnStartLoginQuiz, OnCompleteLoginQuiz);
    }

    private void OnStartLoginQuiz()
    {
        // The button is refreshed before entering LOGIN_QUIZ. That state falls into ChangeState's
        // default branch, which disables the area buttons, and Update hides the banner.
        UpdateLoginQuizBtn();
        ChangeState(STATE.LOGIN_QUIZ);
    }

    private void OnCompleteLoginQuiz()
    {
        // Completion goes straight to MAIN, which skips INIT's dialog check, re-enables the areas
        // and refreshes the quiz button.
        ChangeState(STATE.MAIN);
    }

    private void UpdateLoginQuizBtn()
    {
        // The button shows only when all three flags are true; whether it can be pressed depends
        // on the playable flag alone.
        m_loginQuizBtn.gameObject.SetActive(
            EL_Singleton<PlayersStatus>.GetInstance().IsActiveLoginQuiz &&
            EL_Singleton<PlayersStatus>.GetInstance().IsHoldLoginQuiz &&
            EL_Singleton<PlayersStatus>.GetInstance().IsPlayableLoginQuiz
        );

        bool isActiveBtn = EL_Singleton<PlayersStatus>.GetInstance().IsPlayableLoginQuiz;
        m_loginQuizBtn.ButtonEnable = isActiveBtn;
    }

    private void ChangeState(STATE _state)
    {
        // The state is stored before the side effects, so Update sees the new state on the next
        // frame.
        state = _state;
        switch (state)
        {
            case STATE.MAIN:
                foreach (GameObject area in obj_world_area)
                {
                    area.GetComponent< WorldArea >().SetButtonEnable(true);
                }

                UpdateLoginQuizBtn();
                break;
            // EXIT only hides the quiz button and leaves the area buttons' enabled state as it
            // was.
            case STATE.EXIT:
                m_loginQuizBtn.gameObject.SetActive( false );
                break;
            default:
                foreach (GameObject area in obj_world_area)
                {
                    area.GetComponent< WorldArea >().SetButtonEnable(false);
                }
                break;
        }
    }
}
