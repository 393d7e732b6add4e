/*
 * Drives the area map screen, where the player picks a stage or opens the guild's event dungeons.
 * SetStageData builds the stage markers, an optional guild marker, the swipe limits, the cat and
 * the area effects, then calls ChangeState to choose what should happen first. Update then runs a
 * per-frame state machine that waits for the master fade before starting clear events and tutorial
 * talks, or before reopening the last stage or event dungeon. Opening a stage runs InvokeStage,
 * DelegateQuestDataList, OnImagesByPathComplete, RequestHelperCardTexture and InvokeStage_Impl,
 * and ends in OnCloseStageComplete. The guild path runs InvokeGuild, OnRequestListEventComplete,
 * InvokeGuild_Impl, OnEventQuestCloseComplete, an optional prologue, OnListEventDungeonDelegate
 * and OnEventLevelCloseComplete. Suspend and Resume disable and re-enable input between these
 * steps.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Story;

/// <summary>
/// Reached through EL_Singleton&lt;AreaManager&gt;. Many steps run later as callbacks from talks,
/// dialogs, fades and network requests, so the fields below carry state between frames and between
/// those callbacks.
/// </summary>
public class AreaManager : EL_Singleton<AreaManager> {
	
	/// <summary>
	/// Horizontal range for the BG layer's local x. It serves as the swipe clamp in SetStageData
	/// and also sets the arrow visibility at the end of Update: the left arrow shows while x &lt;
	/// 240 and the right arrow while x &gt; -240.
	/// </summary>
	private const float BG_LIMIT_LEFT = -240;
	private const float BG_LIMIT_RIGHT = 240;

    public const int TUTORIAL_BATTLE_STAGE_INDEX = 0;
    public const int TUTORIAL_EVENT_BATTLE_STAGE_INDEX = 2;
    public const int TUTORIAL_BATTLE_STAGE_ID = 1;
    public const int TUTORIAL_EVENT_BATTLE_STAGE_ID = 3;

	public GameObject BG;
	public GameObject BG_map;
	/// <summary>
	/// Sized to the full stage list in SetStageData, but only the first stageNum slots get markers
	/// there. The remaining slots stay null until the EVENT_WIZ_CAT tutorial fills them, which is
	/// why SetActive skips null entries.
	/// </summary>
	public GameObject[] StageObj;
	public GameObject GuildObj;
	
	private AreaData m_AreaData;
	private StageData[] m_StageData;
	/// <summary>
	/// Number of stage markers created by SetStageData. It is capped at 3 while the tutorial is
	/// before EX_1_07_OPEN, and IMMEDIATE_OPEN_STAGE searches only this many stages.
	/// </summary>
	private int stageNum = 0;
	private CatMessageData[] catMessageData;
	
	public GameObject BackButton;
	/// <summary>
	/// Read from the back button in Init. BackButtonAnimation slides the button back to this x, so
	/// Init must run before SetActive is first called.
	/// </summary>
	private float BackButtonPositionX;
	/// <summary>
	/// Captured in SetStageData right after the cat is placed at x = 0. CatAnimation uses it as the
	/// cat's shown position.
	/// </summary>
	private float CatPositionX;
	
	private Vector3 posBGPress;
	
	public GameObject ArrowLeft;
	public GameObject ArrowRight;
	
	private GameObject cat;
    private GameObject finger;
	
	public delegate void OnPrologueEndDelegate();
	public enum STATE
	{
		INIT,
		MAIN,
		STAGE_CLEAR_EVENT_BEGIN,
		STAGE_CLEAR_EVENT_EXEC,
		AREA_CLEAR_EVENT_BEGIN,
		AREA_CLEAR_EVENT_EXEC,
		TUTORIAL_AREA,
		TUTORIAL_NEWPLAYER_OPEN,
		TUTORIAL_CARD_OPEN,
		TUTORIAL_FRIEND_OPEN,
        TUTORIAL_CARD_EVOL_OPEN,
        TUTORIAL_TOURNAMENT_OPEN,
		TUTORIAL_EVENT_BOSS,
		TUTORIAL_EVENT_WIZ_CAT,
		TUTORIAL_EX,
		TUTORIAL_EXEC,
		IMMEDIATE_OPEN_STAGE,
		IMMEDIATE_OPEN_EVENT_DUNGEON,
        PROLOGUE
	}
	
	/// <summary>
	/// Holds the result of the yes/no dialog opened by OnEventCardMenuConfirm or
	/// OnEventFriendMenuConfirm. The friend_open talk callback compares it with
	/// SELECTED_RESULT_CUSTOM to choose its branch.
	/// </summary>
	private int tutorial_result;
	public string catsTalk;
	/// <summary>
	/// True when the scene was entered from a quest. The INIT state uses it to warn when the card
	/// count exceeds the limit.
	/// </summary>
	private bool isQuestReturn = false;
	
	private GameObject currentStage;
	private int currentStageIndex;
	
	/// <summary>
	/// -1 means nothing to reopen. ChangeState fills this only when no other state is pending, and
	/// the INIT case of Update turns it into IMMEDIATE_OPEN_STAGE.
	/// </summary>
	private int immediateOpenStageId = -1;
	/// <summary>
	/// -1 means none. Any value &gt;= 0 makes INIT choose IMMEDIATE_OPEN_EVENT_DUNGEON, even over a
	/// pending stage reopen.
	/// </summary>
	private int immediateOpenEventDungeonId = -1;
	/// <summary>
	/// Index of the dungeon picked in OnEventQuestCloseComplete. It is kept so that the retry path
	/// in OnListEventDungeonDelegate can request the same dungeon again.
	/// </summary>
	private int dungeon_index;
	
	private GameObject stage = null;
	private GameObject guild = null;
	
	private string m_TutorialFileName;
	
	/// <summary>
	/// Single slot for the continuation of RequestHelperCardTexture, because the image request
	/// finishes asynchronously. A second call before the first completes replaces the stored
	/// action.
	/// </summary>
	private Action OnRequestHelperTextureCompleteAction = null;
	
	private STATE m_State;
	private GameObject clear_event_obj;
	/// <summary>
	/// Stage index read from GameManager in ChangeState, where -1 means no clear is pending. It
	/// chooses between the area clear (boss stage) and stage clear events, and it is passed to
	/// StageClearEvent.
	/// </summary>
	private int clear_stage_index;
	
    protected override void Initialize()
    {
    }

	/// <summary>
	/// Puts the map back at x = 0, inside the swipe range, and records the back button's resting x
	/// that later slide animations return to.
	/// </summary>
	public void Init(){
		BG.transform.localPosition = Vector3.zero;
		BackButtonPositionX = BackButton.transform.localPosition.x;
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.BGM.Main);
	}

	/// <summary>
	/// The cat is instantiated in SetStageData without a parent, so it is not destroyed along with
	/// this object and has to be destroyed here.
	/// </summary>
	private void OnDestroy()
	{
		Destroy(cat);
	}
	
	/// <summary>
	/// Builds the whole map from area and stage data and ends by calling ChangeState. The pending
	/// event state must be chosen only after the markers, the cat and the tutorial progress are in
	/// place.
	/// </summary>
	public void SetStageData(AreaData area_data, StageData[] stageData, string _catsTalk)
	{
		m_AreaData = area_data;
		catsTalk = _catsTalk;
		
		BG_map.renderer.material.mainTexture = m_AreaData.getTexture();
		
		m_StageData = stageData;
		
		Consts.TUTORIAL_ID tutorialId = EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId();
		int tutorialIdSub = EL_Singleton<PlayersStatus>.GetInstance().GetTutorialIdSub();
		// Before the EX_1_07_OPEN tutorial step only three stages are shown. With 8 stages,
		// stage_max is 3 before that step and 8 after it. The Min on the next line keeps a 2-stage
		// area at 2.
		int stage_max = (tutorialId < Consts.TUTORIAL_ID.EX_1_07_OPEN) ? 3 : m_StageData.Length;
		this.stageNum = Mathf.Min(stage_max, m_StageData.Length);
		// Sized to all stages rather than stageNum, so the EVENT_WIZ_CAT tutorial can later create
		// markers for slots stageNum through Length-1 in this same array.
		StageObj = new GameObject[m_StageData.Length];
		for(int i = 0; i < this.stageNum; i++){
			StageObj[i] = (GameObject)Instantiate(Resources.Load("Prefabs/Area/AreaStage"));
			StageObj[i].transform.parent = BG.transform;
			StageObj[i].GetComponent<AreaStage>().SetInfo(i, m_StageData[i]);
		}
		
		// Once the tutorial has reached EX_1_07_OPEN, the guild marker is created here. Before
		// that step it only appears at the end of the EVENT_WIZ_CAT tutorial.
		if (tutorialId >= Consts.TUTORIAL_ID.EX_1_07_OPEN) {
			GuildObj = (GameObject)Instantiate(Resources.Load("Prefabs/Area/AreaGuild"));
			GuildObj.transform.parent = BG.transform;
			GuildObj.transform.localPosition = new Vector3((float)m_AreaData.guildX, (float)m_AreaData.guildY, -20.0f);
			GuildObj.transform.localScale = Vector3.one;
			GuildObj.GetComponent<AreaGuild>().Open(new Action( InvokeGuild ));
		}
		
		// Lets the player drag BG horizontally only. x is clamped to -240..240, and the hard
		// limits equal the normal bounds.
		EX2D_SwipeController.SwipeInfo _SwipeInfo = new EX2D_SwipeController.SwipeInfo();
		_SwipeInfo.target = BG;
		_SwipeInfo.pos_max = new Vector2(BG_LIMIT_RIGHT,0);
		_SwipeInfo.pos_min = new Vector2(BG_LIMIT_LEFT,0);
		_SwipeInfo.pos_max_limit = _SwipeInfo.pos_max;
		_SwipeInfo.pos_min_limit = _SwipeInfo.pos_min;
		_SwipeInfo.type = EX2D_SwipeController.SwipeInfo.TYPE.X;
		EX2D_SwipeController.SetSwipeInfo(_SwipeInfo);
		
		// The cat stays hidden until Update's INIT case shows it. CatPositionX is captured from
		// the position set here.
		cat = (GameObject)Instantiate(Resources.Load("Prefabs/System/Neko/Neko"));
		cat.transform.localPosition = new Vector3(0,1720,-200);
		// ウィズの喋りをdumpに記録.
		EL_Singleton<PlayersStatus>.GetInstance().SetWizMessageDump(catsTalk);
		cat.GetComponent<NekoManager>().setNekoMessage(catsTalk, -1, 0);
		cat.SetActive(false);
		CatPositionX = cat.transform.localPosition.x;
		
		BackButton.SetActive(false);
		
        // Puts the pointing finger on the first stage for the early quest tutorial, or on the
        // third stage for the event boss battle tutorial.
        if (isTutorialTrriger(Consts.TUTORIAL_ID.HELPER_SELECT) || isTutorialTrriger(Consts.TUTORIAL_ID.BATTLE_1)){
			SetTutorialFingerQuest();
		}else if (isTutorialTrriger(Consts.TUTORIAL_ID.EVENT_BOSS_BATTLE)){
			SetTutorialFingerEventBossBattle();
		}
		// At TOURNAMENT_OPEN sub 0, once the third stage's state is 3 or more, the sub step is
		// advanced to 1. That value makes isTutorialTrriger(TOURNAMENT_OPEN) and
		// OnCloseStageComplete treat the tournament tutorial as due. This reads m_StageData[2], so
		// the area needs at least three stages when this condition is tested.
		if(tutorialId == Consts.TUTORIAL_ID.TOURNAMENT_OPEN && tutorialIdSub < 1 && m_StageData[2].state >= 3) {
			EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress(Consts.TUTORIAL_ID.TOURNAMENT_OPEN, 1, null, false);
		}
		if (area_data.effEnable) {
			BootAreaEffect(area_data.id);
		}
		// クエストから戻ってきたらtrue
		isQuestReturn = EL_Singleton<PlayersStatus>.GetInstance().currentStageId >= 0;
		ChangeState();
	}
	
	/// <summary>
	/// Places decorative prefabs under BG so that they scroll with the map. Area ids not listed in
	/// the switch get no effects.
	/// </summary>
	private void BootAreaEffect(int areaId) {
		switch(areaId) {
		case Consts.MAP_ID.MORNING :
			GameObject objMorn = (GameObject)Instantiate(Resources.Load("Prefabs/Area/AreaSmoke"));
			objMorn.transform.parent = BG.transform;
			objMorn.transform.localPosition = new Vector3(-176, 0.0f, -10.0f);		
			break;
		case Consts.MAP_ID.EVENING :
			Vector2[] posEve = new [] {new Vector2(215.5f, -56.8f),
				new Vector2(332.0f, -180.0f),
				new Vector2(157, 192),
				new Vector2(-172, 183),
				new Vector2(-154, 24.5f)
			};
			foreach(Vector2 p in posEve) {
				// Range(0, 2) returns the integer 0 or 1, so each of the five smoke spots appears
				// with about a 50% chance on every visit.
				if(UnityEngine.Random.Range(0, 2) == 1) {
					GameObject objEve = (GameObject)Instantiate(Resources.Load("Prefabs/Area/AreaSmoke"));
					objEve.transform.parent = BG.transform;
					objEve.transform.localPosition = new Vector3(p.x, p.y, -10.0f);
				}
			}
			break;
		case Consts.MAP_ID.DAY :
			Vector2[] waterF = new []{
				new Vector2(-351.7f, -12.12f),
				new Vector2(323.28f,  -158.3f),
				new Vector2(441.2f,  27.8f)
			};
			int waterFallIndex = 0;
			foreach(Vector2 p in waterF) {
				// The prefab name takes the running index, so the three positions load
				// AreaWaterFall0, AreaWaterFall1 and AreaWaterFall2 in that order.
				GameObject wObj = (GameObject)Instantiate(Resources.Load("Prefabs/Area/AreaWaterFall" + waterFallIndex));
				wObj.transform.parent = BG.transform;
				wObj.transform.localPosition = new Vector3(p.x, p.y, -10.0f);
				waterFallIndex++;
			}
			Vector2[] sprash = new [] {
				new Vector2(-350.8f, -104.4f),
				new Vector2(316.5f, -272.1f),
				new Vector2(415, -251.8f)
			};
			foreach(Vector2 p in sprash) {
				GameObject wsObj = (GameObject)Instantiate(Resources.Load("Prefabs/Area/AreaSprash"));
				wsObj.transform.parent = BG.transform;
				wsObj.transform.localPosition = new Vector3(p.x, p.y, -10.0f);
			}
			break;
		case Consts.MAP_ID.NIGHT :
			Vector3 ssP = new Vector3(184.5f, -218.2f, -8.8f);
			GameObject ssObj = (GameObject)Instantiate(Resources.Load("Prefabs/Area/AreaSprash_S"));
			ssObj.transform.parent = BG.transform;
			ssObj.transform.localPosition = ssP;

			Vector3 ctP = new Vector3( 66.8f, -35.75f, -11.0f);//JP 彨 x = 67 y = -35.5 事前に決めた waf の x だと少しズレてるが, 表示上は問題ない.
			Vector3 ctS = new Vector3(  0.76f,  0.785f, 1 );
			GameObject ctObj = (GameObject)Instantiate(Resources.Load("Prefabs/Effect/clockTower"));
			ctObj.transform.parent = BG.transform;
			ctObj.transform.localPosition = ctP;
			ctObj.transform.localScale = ctS;
			
			Vector3[] eLPos = new Vector3[] {
						new Vector3( -272.3f,  189.5f, -8f ),
						new Vector3(150f, 203.2f, -8f )//JP's swf x = 112
			};
			Vector3[] eLLimit = new Vector3[] {
						new Vector3( -115.8f, -132.9f, -8f ),
						new Vector3(70.4f, -94.6f, -8f )
			};
			// Two lifts are created. Each one moves along the rail from its start position to its
			// limit. The second lift swaps its sprite to area_object_3, and SetLoop receives 15
			// for the first lift and 30 for the second.
			for(int i = 0; i < 2; i++){
				GameObject eLObj = (GameObject)Instantiate(Resources.Load("Prefabs/Effect/Elevator_5"));
				Lift eL = eLObj.GetComponent<Lift>();
				eLObj.transform.parent = BG.transform;
				eLObj.transform.localPosition = eLPos [ i ];
				if( i == 1 ){
					exSprite ss = eLObj.GetComponent<exSprite>();
					ss.SetSprite( ss.atlas, ss.atlas.GetIndexByName( "area_object_3" ) );
				}
				eL.SetRail( eLPos [ i ], eLLimit [ i ] );
				eL.SetLoop(true, 15*(i+1));
				eL.Play(false);
			}
			
			Vector3 cP = new Vector3( 67.41f, 96.3f, -25.0f + 1.25f );
			Vector3 cR = new Vector3( 350.3f, 294.34f, 6.95f );
			GameObject cObj = (GameObject)Instantiate(Resources.Load("Prefabs/Effect/Clock"));
			cObj.transform.parent = BG.transform;
			cObj.transform.localPosition = cP;
			cObj.transform.localRotation = Quaternion.Euler(cR);

			Vector3[] sP = new [] {
						new Vector3(-263, -244, -10),
						new Vector3(-170, -273, -10)
			};
			Vector3 sW = new Vector3( 0, 0, -10 );

			foreach(Vector3 p in sP) {
				GameObject objSm = (GameObject)Instantiate(Resources.Load("Prefabs/Effect/Smoke"));
				objSm.transform.parent = BG.transform;
				objSm.transform.localPosition = p;
			}
			GameObject smWin = (GameObject)Instantiate(Resources.Load("Prefabs/Effect/SmokeWind"));
			smWin.transform.parent = BG.transform;
			smWin.transform.localPosition = sW;
			break;
		}
	}

	/// <summary>
	/// Chooses the next pending event, and is called again after each event finishes. The checks
	/// run in a fixed order, and a later assignment overrides an earlier one: a stage clear talk
	/// returns at once, then the area clear, then a tutorial trigger, then a tutorial event file,
	/// and a non-boss stage clear wins over all of these. INIT is left only when nothing is
	/// pending.
	/// </summary>
	private void ChangeState()
	{	
		m_State = STATE.INIT;
		
		clear_stage_index = EL_Singleton<GameManager>.GetInstance().GetStageClearIndex();
		
		if (EL_Singleton<GameManager>.GetInstance().HasStageClearTalk()) {
			m_State = STATE.PROLOGUE;
			
			string talkText = EL_Singleton<GameManager>.GetInstance().GetStageClearTalkText();
			string talkImg = EL_Singleton<GameManager>.GetInstance().GetStageClearTalkImg();
			
			// After the prologue the talk is cleared and ChangeState runs again, so the remaining
			// checks are evaluated only once the talk has been shown.
			ShowPrologue(talkText, talkImg, true, new OnPrologueEndDelegate(()=>{
				EL_Singleton<GameManager>.GetInstance().ClearStageClearTalk();
				ChangeState();
			}));
			
			return;
		}
		
		// A cleared boss stage selects the area clear event. A later tutorial or event file in
		// this method can still override it.
		if(clear_stage_index >= 0 && m_StageData[clear_stage_index].boss == true){
			m_State = STATE.AREA_CLEAR_EVENT_BEGIN;
		}
		
		Consts.TUTORIAL_ID _id = Consts.TUTORIAL_ID.MAX;
		// Only the first id for which isTutorialTrriger returns true is kept. If none triggers,
		// _id stays MAX and no case matches. A triggering id with no case below, such as
		// HELPER_SELECT, also leaves m_State unchanged.
		for (Consts.TUTORIAL_ID id = Consts.TUTORIAL_ID.NONE; (int)id < 102; id++) {
			if (isTutorialTrriger(id)) {
				_id = id;
				break;
			}
		}
		switch (_id) {
			case Consts.TUTORIAL_ID.AREA 				: m_State = STATE.TUTORIAL_AREA; break;
			case Consts.TUTORIAL_ID.DUMMY_13 			: 
				Debug.Log("jdoe change oder jdoe change oder jdoe change oder jdoe change oder");
				m_State = STATE.TUTORIAL_NEWPLAYER_OPEN; break;
			case Consts.TUTORIAL_ID.CARD_OPEN 			: m_State = STATE.TUTORIAL_CARD_OPEN; break;
			case Consts.TUTORIAL_ID.FRIEND_OPEN 		: m_State = STATE.TUTORIAL_FRIEND_OPEN; break;
			case Consts.TUTORIAL_ID.CARD_EVOL_OPEN 		: m_State = STATE.TUTORIAL_CARD_EVOL_OPEN; break;
			case Consts.TUTORIAL_ID.TOURNAMENT_OPEN 	: m_State = STATE.TUTORIAL_TOURNAMENT_OPEN; break;
			case Consts.TUTORIAL_ID.EVENT_BOSS	 		: m_State = STATE.TUTORIAL_EVENT_BOSS; break;
			case Consts.TUTORIAL_ID.EVENT_WIZ_CAT 		: m_State = STATE.TUTORIAL_EVENT_WIZ_CAT; break;
		}
		
		Consts.TUTORIAL_ID currentId = EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId();
		// チュートリアルイベントテキスト
		string fileName = EL_Singleton<GameManager>.GetInstance().GetEventFileNameArea(m_AreaData.id - 1, currentId, m_StageData);
		// A non-empty tutorial event file overrides both the tutorial state and the area clear
		// state chosen above.
		if (!string.IsNullOrEmpty(fileName)) {
			m_TutorialFileName = fileName;
			m_State = STATE.TUTORIAL_EX;
		}
		
		// A cleared non-boss stage takes precedence over everything chosen above. Its clear event
		// calls ChangeState again when it completes, so the overridden tutorial is picked up
		// afterwards.
		if(clear_stage_index >= 0 && m_StageData[clear_stage_index].boss == false){
			m_State = STATE.STAGE_CLEAR_EVENT_BEGIN;
		}
		
		// previous scene from quest, then return MAIN
		int stage_id = EL_Singleton<PlayersStatus>.GetInstance().currentStageId;
		// The stage id is consumed here so that later ChangeState calls do not reopen the stage
		// again.
		EL_Singleton<PlayersStatus>.GetInstance().SetStageId(-1);
		// Reopening the last stage only happens when nothing else is pending. The event, PvN and
		// event defence stages are excluded.
		if (m_State == STATE.INIT &&
			stage_id != Consts.STAGE_ID_EVENT && stage_id != Consts.STAGE_ID_PVN &&
			stage_id != Consts.STAGE_ID_EVENT_DEFENCE) {
			// Example: returning from stage 12 with no pending event gives immediateOpenStageId =
			// 12, and Update then opens that stage once the fade ends.
			immediateOpenStageId = stage_id;
		}
		
		// The dungeon id is consumed the same way: it is read, then reset to -1 in GameManager,
		// and kept only when no other state is pending.
		int dungeon_id = EL_Singleton<GameManager>.GetInstance().immediateOpenEventDungeonId;
		EL_Singleton<GameManager>.GetInstance().immediateOpenEventDungeonId = -1;
		if (m_State == STATE.INIT) {
			immediateOpenEventDungeonId = dungeon_id;
		}
		
		RenderSettings.ambientLight = Color.white;
	}

	// Update is called once per frame
	void Update () {
		switch(m_State){
		case STATE.INIT:
			// A pending dungeon open is checked after the stage reopen, so it wins when both are
			// set.
			m_State = immediateOpenStageId < 0 ? STATE.MAIN : STATE.IMMEDIATE_OPEN_STAGE;
			if (immediateOpenEventDungeonId >= 0) m_State = STATE.IMMEDIATE_OPEN_EVENT_DUNGEON;
			
			BackButton.SetActive(true);
			cat.SetActive(true);
			
			PlayersStatus _pstat = EL_Singleton<PlayersStatus>.GetInstance();
			
			if(isQuestReturn)
            {
                // After a quest, the player is warned when the card count is over the maximum.
                // Choosing yes moves to the card scene, and any other answer just closes the
                // dialog.
                if (_pstat.UserNowCard > _pstat.UserMaxCard)
                {
                    GameObject dialog = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
                    EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.DIALOGTYPE.WARNNING_YESNO, null, GameString.GetString("STAGE_ERROR_CARD_NUM"));
                    EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
                    EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int result) {
                        // 「はい」.
                        if(result == DialogManager.RESULT_YES) {
                            EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.CARD_MAIN);
                            return;
                        }
                    });
                }
            }
			break;
		case STATE.IMMEDIATE_OPEN_STAGE:
			if(EL_Singleton<FaderManager>.GetInstance().isFading(FaderManager.TYPE.MASTER)) break;
			if (m_StageData != null) {
				// Only the created markers are searched. If the remembered id is not among them,
				// nothing opens and the state still becomes MAIN.
				for (int i = 0; i < stageNum; i++) {
					if (m_StageData[i].id == immediateOpenStageId) {
						InvokeStage(i);
						break;
					}
				}
			}
			m_State = STATE.MAIN;
			break;
		case STATE.IMMEDIATE_OPEN_EVENT_DUNGEON:
			if(EL_Singleton<FaderManager>.GetInstance().isFading(FaderManager.TYPE.MASTER)) break;
			InvokeGuild();
			m_State = STATE.MAIN;
			break;
		case STATE.AREA_CLEAR_EVENT_BEGIN:
			if(EL_Singleton<FaderManager>.GetInstance().isFading(FaderManager.TYPE.MASTER)) break;
			// The state is advanced before the work so that this block runs only once. The old
			// event object is destroyed before a new one is created.
			m_State = STATE.AREA_CLEAR_EVENT_EXEC;
			Destroy(clear_event_obj);
			clear_event_obj = (GameObject)Instantiate(Resources.Load("Prefabs/Area/AreaClearEvent"));
			clear_event_obj.transform.parent = gameObject.transform;
			clear_event_obj.transform.localPosition = new Vector3(0, 0, -450);
			clear_event_obj.GetComponent<AreaClearEvent>().isAutoOpen = false;
			// The clear index is reset so that the next ChangeState does not start this event
			// again.
			EL_Singleton<GameManager>.GetInstance().SetStageClearIndex(-1);
			clear_event_obj.GetComponent<AreaClearEvent>().Open(m_AreaData, new AreaClearEvent.OnCompleteDelegate(()=>{
				// The area clear event always leaves the area and goes back to the world scene.
				EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.WORLD);
			}));
			break;
		case STATE.STAGE_CLEAR_EVENT_BEGIN:
			if(EL_Singleton<FaderManager>.GetInstance().isFading(FaderManager.TYPE.MASTER)) break;
			m_State = STATE.STAGE_CLEAR_EVENT_EXEC;
			Destroy(clear_event_obj);
			clear_event_obj = (GameObject)Instantiate(Resources.Load("Prefabs/Stage/StageClearEvent"));
			clear_event_obj.transform.parent = gameObject.transform;
			clear_event_obj.transform.localPosition = new Vector3(0, 0, -450);
			clear_event_obj.GetComponent<StageClearEvent>().isAutoOpen = false;
			EL_Singleton<GameManager>.GetInstance().SetStageClearIndex(-1);
			
			Texture2D[] _npc_textures = EL_Singleton<GameManager>.GetInstance().GetStageClearTexture();
			// When the stage clear event completes it calls ChangeState, so a tutorial that was
			// overridden earlier runs next.
			clear_event_obj.GetComponent<StageClearEvent>().Open(clear_stage_index, _npc_textures, m_StageData[clear_stage_index].crystal, new StageClearEvent.OnCompleteDelegate(ChangeState));
			break;
		case STATE.TUTORIAL_AREA:
			if(EL_Singleton<FaderManager>.GetInstance().isFading(FaderManager.TYPE.MASTER)) break;
			m_State = STATE.TUTORIAL_EXEC;
			GameObject Tutorial_Area = (GameObject)Instantiate(Resources.Load("Prefabs/Talk/Talk"));
			Tutorial_Area.transform.parent = transform;
			Tutorial_Area.transform.localPosition = new Vector3(0,0,-410);
			// After the area talk, the progress is set to HELPER_SELECT, the finger is placed on
			// the first stage and the next state is chosen.
			EL_Singleton<TalkManager>.GetInstance().Open("area", gameObject, delegate {
				EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress(Consts.TUTORIAL_ID.HELPER_SELECT, 0, delegate {
					SetTutorialFingerQuest();
					ChangeState();
				});
			});
			break;
		case STATE.TUTORIAL_NEWPLAYER_OPEN:
			// m_State is not changed here. The guide step is moved from 0 to 1 once, so later
			// frames in this state do nothing.
			if(Force_Guid.guid_step == 0) {
				Force_Guid.Set_Guid_Step(Force_Guid.guid_step + 1);
			}
			break;
		case STATE.TUTORIAL_CARD_OPEN:
			if(EL_Singleton<FaderManager>.GetInstance().isFading(FaderManager.TYPE.MASTER)) break;
			m_State = STATE.TUTORIAL_EXEC;
			// Records progress at FRIEND_OPEN sub 1, then points the finger at a fixed spot on the
			// BG_map object found by name.
			EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress(Consts.TUTORIAL_ID.FRIEND_OPEN, 1, delegate {
				ChangeState();
				EL_Singleton<PlayersStatus>.GetInstance().IsSimpleCardTutorial = true;
			}, true);
			Force_Guid.load_finger(GameObject.Find("BG_map").transform, new Vector3( -118.4551f, -91.77329f, -446.5366f), new Vector3(0f ,0f , 0f), 9, new Vector3( 0f , 0f , 0f));
			break;
		case STATE.TUTORIAL_FRIEND_OPEN:
			if(EL_Singleton<FaderManager>.GetInstance().isFading(FaderManager.TYPE.MASTER)) break;
			m_State = STATE.TUTORIAL_EXEC;
			GameObject Tutorial_Friend_Open = (GameObject)Instantiate(Resources.Load("Prefabs/Talk/Talk"));
			Tutorial_Friend_Open.transform.parent = transform;
			Tutorial_Friend_Open.transform.localPosition = new Vector3(0,0,-410);
			EL_Singleton<TalkManager>.GetInstance().Open("friend_open", gameObject, delegate {
				// Branches on the dialog answer stored in tutorial_result. The custom result moves
				// to the friend scene with FRIEND progress; any other answer advances to
				// CARD_EVOL_OPEN and continues on this map.
				if(tutorial_result == CustomDefine.SELECTED_RESULT_CUSTOM) {
					EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress(Consts.TUTORIAL_ID.FRIEND, 0, delegate {
						EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FRIEND_MAIN);
					});
				} else {
					EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress(Consts.TUTORIAL_ID.CARD_EVOL_OPEN, 0, delegate {
						ChangeState();
					});
				}
			});
			break;
        case STATE.TUTORIAL_CARD_EVOL_OPEN:
            if(EL_Singleton<FaderManager>.GetInstance().isFading(FaderManager.TYPE.MASTER)) break;
            m_State = STATE.TUTORIAL_EXEC;
            GameObject Tutorial_CardEvol_Open = (GameObject)Instantiate(Resources.Load("Prefabs/Talk/Talk"));
            Tutorial_CardEvol_Open.transform.parent = transform;
            Tutorial_CardEvol_Open.transform.localPosition = new Vector3(0,0,-410);
            EL_Singleton<TalkManager>.GetInstance().Open("card_evol_open", gameObject, delegate {
                EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress(Consts.TUTORIAL_ID.TOURNAMENT_OPEN, 0, delegate {
                    ChangeState();
                });
            });
            break;
        case STATE.TUTORIAL_TOURNAMENT_OPEN:
            if(EL_Singleton<FaderManager>.GetInstance().isFading(FaderManager.TYPE.MASTER)) break;
            m_State = STATE.TUTORIAL_EXEC;
            GameObject Tutorial_Tournament_Open = (GameObject)Instantiate(Resources.Load("Prefabs/Talk/Talk"));
            Tutorial_Tournament_Open.transform.parent = transform;
            Tutorial_Tournament_Open.transform.localPosition = new Vector3(0,0,-410);
            EL_Singleton<TalkManager>.GetInstance().Open("tournament_open", gameObject, delegate {
				// コネクトで進行度消して終了するはずなので.
				EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress(Consts.TUTORIAL_ID.TOURNAMENT, 0, delegate {
                	EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.GUILD_MAIN);
				});
            });
            break;
		case STATE.TUTORIAL_EVENT_BOSS:
			if(EL_Singleton<FaderManager>.GetInstance().isFading(FaderManager.TYPE.MASTER)) break;
			m_State = STATE.TUTORIAL_EXEC;
			GameObject Tutorial_Event_Boss = (GameObject)Instantiate(Resources.Load("Prefabs/Talk/Talk"));
			Tutorial_Event_Boss.transform.parent = transform;
			Tutorial_Event_Boss.transform.localPosition = new Vector3(0,0,-410);
			EL_Singleton<TalkManager>.GetInstance().Open("event_boss", gameObject, delegate {
				EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress(Consts.TUTORIAL_ID.EVENT_BOSS_BATTLE, 0, delegate {
					SetTutorialFingerEventBossBattle();
					ChangeState();
				});
			});
			break;
		case STATE.TUTORIAL_EVENT_WIZ_CAT:
			if(EL_Singleton<FaderManager>.GetInstance().isFading(FaderManager.TYPE.MASTER)) break;
            // The tutorial clear achievement is unlocked before the talk opens.
            EL_Singleton<AchievementManager>.GetInstance().UnlockTutorialClearAchievement();
			m_State = STATE.TUTORIAL_EXEC;
			GameObject Tutorial_Event_Wiz_Cat = (GameObject)Instantiate(Resources.Load("Prefabs/Talk/Talk"));
			Tutorial_Event_Wiz_Cat.transform.parent = transform;
			Tutorial_Event_Wiz_Cat.transform.localPosition = new Vector3(0,0,-410);
			EL_Singleton<TalkManager>.GetInstance().Open("event_wiz_cat", gameObject, delegate {
				EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress(Consts.TUTORIAL_ID.EX_1_07_OPEN, 0, delegate {
					int tmp = 0;
					// Creates the markers that SetStageData held back, starting at stageNum. Each
					// one starts with x and y scale 0 and grows to 1 over 0.25 s, staggered by
					// 0.05 s. For example, with stageNum 3 and 8 stages, slots 3 to 7 start at 0,
					// 0.05, 0.1, 0.15 and 0.2 s.
					for(int i = stageNum; i < StageObj.Length; i++){
						StageObj[i] = (GameObject)Instantiate(Resources.Load("Prefabs/Area/AreaStage"));
						StageObj[i].transform.parent = BG.transform;
						StageObj[i].GetComponent<AreaStage>().SetInfo(i, m_StageData[i]);
						StageObj[i].transform.localScale = Vector3.forward;
				        iTween.ScaleTo(StageObj[i], iTween.Hash("x",1, "y",1, "islocal",true, "time",0.25f, "delay",0.05f * tmp));
				        
				        tmp++;
					}
					
					// The guild marker appears with the same grow-in animation and is wired to
					// InvokeGuild.
					GuildObj = (GameObject)Instantiate(Resources.Load("Prefabs/Area/AreaGuild"));
					GuildObj.transform.parent = BG.transform;
					GuildObj.transform.localPosition = new Vector3((float)m_AreaData.guildX, (float)m_AreaData.guildY, -20.0f);
					GuildObj.transform.localScale = Vector3.forward;
			        iTween.ScaleTo(GuildObj, iTween.Hash("x",1, "y",1, "islocal",true, "time",0.25f));
					GuildObj.GetComponent<AreaGuild>().Open(new Action( InvokeGuild ));
					ChangeState();
				});
			});
			break;
		case STATE.TUTORIAL_EX:
			if(EL_Singleton<FaderManager>.GetInstance().isFading(FaderManager.TYPE.MASTER)) break;
			m_State = STATE.TUTORIAL_EXEC;
			GameObject Tutorial_1_1 = (GameObject)Instantiate(Resources.Load("Prefabs/Talk/Talk"));
			Tutorial_1_1.transform.parent = transform;
			Tutorial_1_1.transform.localPosition = new Vector3(0,0,-410);
			EL_Singleton<TalkManager>.GetInstance().Open(m_TutorialFileName, gameObject, delegate {
				// After the event talk, the tutorial id advances by one from its current value
				// with sub step 0, and ChangeState then checks for the next event.
				EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress( EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId() + 1 , 0, delegate {
					ChangeState();	
				});
			});
			break;
			
		};
		
		// Each arrow is shown only while the map can still be dragged toward that side.
		ArrowLeft.SetActive(BG.transform.localPosition.x < BG_LIMIT_RIGHT);
		ArrowRight.SetActive(BG.transform.localPosition.x > BG_LIMIT_LEFT);
	}

	/// <summary>
	/// Asks a yes/no question about the card tutorial, stores the answer in tutorial_result, and
	/// then advances the talk.
	/// </summary>
	private void OnEventCardMenuConfirm(TalkManager manager)
	{
		GameObject dialog = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.DIALOGTYPE.WARNNING_YESNO, null , GameString.GetString("TUTORIAL_CARD_CONF"));
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int result) {
			tutorial_result = result;
			manager.Next();
		});
	}
	
	/// <summary>
	/// Does the same for the friend tutorial. The friend_open talk callback in Update reads the
	/// stored answer.
	/// </summary>
	private void OnEventFriendMenuConfirm(TalkManager manager)
	{
		GameObject dialog = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.DIALOGTYPE.WARNNING_YESNO, null , GameString.GetString("TUTORIAL_FRIEND_CONF"));
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int result) {
			tutorial_result = result;
			manager.Next();
		});
	}

	/// <summary>
	/// Starts opening the stage at this index into m_StageData. The screen is masked, the quest
	/// list is requested, and input is disabled until OnCloseStageComplete resumes it or the scene
	/// changes.
	/// </summary>
	public void InvokeStage(int _index)
	{
		EL_Singleton<FaderManager>.GetInstance().FadeOut_MaskingMenu(null);
		
		currentStageIndex = _index;
		NetworkRequestManager.GetInstance().requestQuestDataList(m_StageData[currentStageIndex].id, AbstractNetworkAction.userId, DelegateQuestDataList);
		Suspend();
	}
	
	/// <summary>
	/// Handles the quest list for the stage in currentStageIndex. On a network error, cancel closes
	/// with an error result and retry requests the same stage again. On success it builds the
	/// per-quest card data and the list of image paths to download.
	/// </summary>
	private void DelegateQuestDataList(int result, ArrayList list) {
		// ネットワークエラー
		if(result < 0){
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.DIALOGTYPE.ERROR, result, delegate(int _result) {
				// エラーダイアログから戻る
				if(_result == DialogManager.RESULT_CANCEL){
					OnCloseStageComplete(CustomDefine.SELECTED_RESULT_ERROR);
				// 再試行
				}else{
					NetworkRequestManager.GetInstance().requestQuestDataList(m_StageData[currentStageIndex].id, AbstractNetworkAction.userId, DelegateQuestDataList);
				}
			});
			return;
		}

		// クエときだけ解除.
		m_StageData[currentStageIndex].questNew = false;
		StageObj[currentStageIndex].GetComponent<AreaStage>().SetInfo(currentStageIndex, m_StageData[currentStageIndex]);

		// 現在のクエステージを記録.
		EL_Singleton<GameManager>.GetInstance().SetCurrentStageData(m_StageData[currentStageIndex]);
		// 初カードダイアログ情報取得.
		// リストをクリアして情報が合わなくなる事を防ぐ.
		EL_Singleton<GameManager>.GetInstance().caiCardDataList.Clear();
		CardData cardData;
		int i = 0;
		int j = 0;
		int count = 0;
		// caiCardDataList is filled by list position: a skipped (state 0) quest keeps an empty entry,
		// so index i stays the quest's index in the full list.
		for(i = 0; i < list.Count; ++i) {
			QuestData questData = (QuestData)list[i];
			EL_Singleton<GameManager>.GetInstance().caiCardDataList.Insert(i, new List<CardData>());
			if(questData.state == 0) continue;
			Debug.Log("iiiiiiiiiiiiiiiii++++++++++++++++++++++++" + i);
				for(j = 0; j < 10; ++j) {
					// Scans m_CaiInfoList[0] through [9]. Each card whose quest id list contains
					// this quest is added, so a card that lists the same quest twice is added
					// twice. count totals every card added.
					foreach(cai card in EL_Singleton<GameManager>.GetInstance().m_CaiInfoList[j]) {
						foreach(int id in card.m_quid) {
							if(id == questData.id) {
								cardData = new CardData();
								cardData.name = card.m_name;
								cardData.attr = card.m_attr;
								cardData.rarity = card.m_rarity;
								EL_Singleton<GameManager>.GetInstance().caiCardDataList[i].Add(cardData);
								count++;
							}
						}
					}
				}
		}
		// The tip is enabled only when at least one card matched any quest.
		if(count == 0) {
			EL_Singleton<GameManager>.GetInstance().isCaiTipOpen = false;
		} else {
			EL_Singleton<GameManager>.GetInstance().isCaiTipOpen = true;
		}
		Debug.Log("count ==+++++++++++++++++++++++++++++++" + count);
		
		// Slot 0 holds the stage NPC image, followed by one small card image per matched card in
		// quest order. For example, with count 3 there are 4 paths. OnImagesByPathComplete relies
		// on this same order.
		string[] path_array = new string[count + 1];
		path_array[0] = Utils.GetNpcPath(EL_Singleton<GameManager>.GetInstance().GetCurrentStageData().npcImg);
		Debug.Log("path_array[ count ]++++++++++++++++++=" + path_array[0]);
		int piccount = 1;
		Debug.Log("list.Countlist.Count++++++++++++++" + list.Count);
		for(i = 0; i < list.Count; i++){
			QuestData questData = (QuestData)list[i];
			if(questData.state == 0) continue;
			Debug.Log("GameManager.GetInstance().caiCardDataList[ i ].Count++++++++++++++" + EL_Singleton<GameManager>.GetInstance().caiCardDataList[i].Count);
			foreach(CardData card in EL_Singleton<GameManager>.GetInstance().caiCardDataList[i]) {
				Debug.Log("card.name++++++" + card.name);
				path_array[piccount] = "card/small/" + card.name + ".png";
				Debug.Log("patharray[piccount]]++++++++++++++++++=" + path_array[piccount]);
				piccount++;
				
			}
		}

		// The quest list is stored before the images are requested, so it is already in
		// GameManager when the stage opens.
		EL_Singleton<GameManager>.GetInstance().SetQuestDataList(list);
		NetworkRequestManager.GetInstance().requestImagesByPath( path_array, OnImagesByPathComplete, 0 );
	}
	
	/// <summary>
	/// Splits the downloaded textures by position: slot 0 becomes the NPC texture, and slots 1 and
	/// up go to the cards in the order used to build path_array. Skipped quests have empty lists
	/// and use no slots, which keeps the two in step.
	/// </summary>
	private void OnImagesByPathComplete(int result, Texture2D[] textureArray){
		Debug.Log("-----------------------------------------OnImagesByPathComplete");
		Texture2D[] _cards;
		int i = 0;
		_cards = new Texture2D[1];
		_cards[0] = textureArray[0];
		Debug.Log("-----------------------------------------OnImagesByPathComplete1");
		int count = 1;

		for(i = 0; i < EL_Singleton<GameManager>.GetInstance().caiCardDataList.Count; i++) {
			foreach(CardData card in EL_Singleton<GameManager>.GetInstance().caiCardDataList[i]) {
				Debug.Log("-----------------------------------------OnImagesByPathComplete2");
				card.smallTexture = textureArray[count];
				Debug.Log("-----------------------------------------OnImagesByPathComplete3");
				count++;
			}
		}
		EL_Singleton<GameManager>.GetInstance().SetCurrentStageNpcTexture(_cards);
		Debug.Log("-----------------------------------------OnImagesByPathComplete4");

		RequestHelperCardTexture( ()=>{
			InvokeStage_Impl();
		});
		Debug.Log("OnImagesByPathComplete end");
	}
	
	/// <summary>
	/// Requests small images only for helpers whose leader card has no texture yet. If every helper
	/// already has one, the callback runs at once, before this method returns.
	/// </summary>
	private void RequestHelperCardTexture(Action callback){
		OnRequestHelperTextureCompleteAction = callback;
		
		List<string> req_list = new List<string>();
		
		HelperData[] helpers = EL_Singleton<GameManager>.GetInstance().GetHelpers();
		foreach( var helper in helpers ){
			if(helper.leaderCard.smallTexture == null){
				req_list.Add( Cards.GetImagePath(helper.leaderCard.smallImg) );
			}
		}
		
		if(req_list.Count > 0){
			NetworkRequestManager.GetInstance().requestImagesByPath( req_list.ToArray(), OnRequestHelperCardTextureComplete, 0 );
		}else{
			OnRequestHelperTextureCompleteAction.Invoke();
		}
	}
	
	/// <summary>
	/// Gives the textures, in order, to the helpers that still lack one, matching the order of the
	/// request. For example, with 5 helpers where only helpers 1 and 3 are missing, they get
	/// textures 0 and 1, and the loop stops when index reaches 2.
	/// </summary>
	private void OnRequestHelperCardTextureComplete(int result, Texture2D[] textureArray){
		int index = 0;
		HelperData[] helpers = EL_Singleton<GameManager>.GetInstance().GetHelpers();
		for(int i = 0; i < helpers.Length; ++i)
		{
			if(helpers[i].leaderCard.smallTexture == null){
				helpers[i].leaderCard.smallTexture = textureArray[index];
				index++;
			}
			if(index >= textureArray.Length) break;
		}
		EL_Singleton<GameManager>.GetInstance().SetHelpers(helpers);
		
		OnRequestHelperTextureCompleteAction.Invoke();
	}
	
	/// <summary>
	/// Creates the stage screen in front of the map and registers OnCloseStageComplete before
	/// StageManager.Init runs.
	/// </summary>
	private void InvokeStage_Impl()
	{
		stage = (GameObject)Instantiate(Resources.Load("Prefabs/Stage/Stage"));
		stage.transform.parent = gameObject.transform;
		stage.transform.localPosition = new Vector3(0, 0, -410);
		
		EL_Singleton<StageManager>.GetInstance().SetCloseStageCompleteDelegate(new StageManager.OnCloseStageCompleteDelegate(OnCloseStageComplete));
		EL_Singleton<StageManager>.GetInstance().Init();
		Debug.Log("InvokeStage_Impl end");
	}
	
	/// <summary>
	/// The mask is always removed. At TOURNAMENT_OPEN sub 1, the end of the fade also sets the
	/// tournament tutorial state so that Update starts it. A negative result returns to the map;
	/// any other result starts the quest.
	/// </summary>
	private void OnCloseStageComplete(int result)
	{
		Debug.Log("OnCloseStageComplete start");
		Consts.TUTORIAL_ID _id = EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId();
		int _subId = EL_Singleton<PlayersStatus>.GetInstance().GetTutorialIdSub();
		bool isTutorial = _id == Consts.TUTORIAL_ID.TOURNAMENT_OPEN && _subId == 1;
		Debug.Log("OnCloseStageComplete isTutorial:"+isTutorial);
		if(isTutorial)
		{
			EL_Singleton<FaderManager>.GetInstance().FadeIn_MaskingMenu(delegate{
				m_State = STATE.TUTORIAL_TOURNAMENT_OPEN;
			});
		}
		else
		{
			EL_Singleton<FaderManager>.GetInstance().FadeIn_MaskingMenu(null);
		}
		Debug.Log("OnCloseStageComplete result"+result);
		if(result < 0){
			Destroy(stage);
			stage = null;
			Resume();
		}else{
			EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.QUEST);
			EL_Singleton<SoundManager>.GetInstance().StopBGM();
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.JINGLE.QuestStart);
		}
	}
	
	/// <summary>
	/// Masks the screen, requests the event list and disables input. The flow continues in
	/// OnRequestListEventComplete.
	/// </summary>
	public void InvokeGuild() {
		EL_Singleton<FaderManager>.GetInstance().FadeOut_MaskingMenu(null);
		NetworkRequestManager.GetInstance().requestListEvent(new NetworkRequestManager.ListEventDelegate(OnRequestListEventComplete));
		Suspend();
	}
	
	/// <summary>
	/// On a network error, cancel closes the guild flow and retry repeats the same request. On
	/// success the dungeon list is stored in GameManager before the dungeon list screen opens.
	/// </summary>
	private void OnRequestListEventComplete(int result, List<DungeonData> dungeonDataList){
		// ネットワークエラー
		if(result < 0){
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.DIALOGTYPE.ERROR, result, delegate(int _result) {
				// エラーダイアログから戻る
				if(_result == DialogManager.RESULT_CANCEL){
					OnEventQuestCloseComplete(CustomDefine.SELECTED_RESULT_ERROR);
				// 再試行
				}else{
					NetworkRequestManager.GetInstance().requestListEvent(new NetworkRequestManager.ListEventDelegate(OnRequestListEventComplete));
				}
			});
			return;
		}
		
		EL_Singleton<GameManager>.GetInstance().SetDungeonDataList(dungeonDataList);
		
		InvokeGuild_Impl();
	}
	
	/// <summary>
	/// Reuses the existing guild screen if there is one, otherwise creates it. It then shows the
	/// stored dungeon list and routes the choice to OnEventQuestCloseComplete.
	/// </summary>
	private void InvokeGuild_Impl(){
		List<DungeonData> dungeonDataList = EL_Singleton<GameManager>.GetInstance().GetDungeonDataList();
		if(guild == null){
			guild = (GameObject)Instantiate(Resources.Load("Prefabs/Guild/GuildEventQuest"));
			guild.transform.parent = gameObject.transform;
			guild.transform.localPosition = new Vector3(0, 0, -410);
		}
		guild.GetComponent<GuildEventQuest>().Open(dungeonDataList, OnEventQuestCloseComplete);
	}
	
	/// <summary>
	/// A negative result closes the guild and restores the map. Any other value is an index into
	/// the dungeon list. The chosen dungeon's title and text become a temporary current StageData,
	/// and its levels are requested after its talk, if it has one, has been shown.
	/// </summary>
	private void OnEventQuestCloseComplete(int _result)
	{
		if(_result < 0){
			EL_Singleton<FaderManager>.GetInstance().FadeIn_MaskingMenu(null);
			Destroy(guild);
			guild = null;
			Resume();
		}else{
			dungeon_index = _result;
			
			List<DungeonData> dungeonDataList = EL_Singleton<GameManager>.GetInstance().GetDungeonDataList();
			DungeonData dungeon_data = dungeonDataList[dungeon_index];
			StageData tmpStageData = new StageData();
			tmpStageData.name = dungeon_data.title;
			tmpStageData.text = dungeon_data.text;
			
			EL_Singleton<GameManager>.GetInstance().SetCurrentStageData(tmpStageData);
			
			if (dungeon_data.talkText != null && dungeon_data.talkText.Length > 0) {
				ShowPrologue(dungeon_data.talkText, dungeon_data.talkImg, false, new OnPrologueEndDelegate(()=>{
					// The dungeon's talk fields are emptied before the level request is sent.
					dungeon_data.talkText = string.Empty;
					dungeon_data.talkImg = string.Empty;
					
					NetworkRequestManager.GetInstance().requestListEventDungeon(dungeon_data.id, new NetworkRequestManager.ListEventDungeonDelegate(OnListEventDungeonDelegate));
				}));
			} else {
				NetworkRequestManager.GetInstance().requestListEventDungeon(dungeon_data.id, new NetworkRequestManager.ListEventDungeonDelegate(OnListEventDungeonDelegate));
			}
		}
	}
	
	/// <summary>
	/// On a network error, retry re-reads the dungeon at dungeon_index and requests its levels
	/// again. On success, helper textures are loaded first, then the level list is stored and shown
	/// on the guild screen, and the choice goes to OnEventLevelCloseComplete.
	/// </summary>
	private void OnListEventDungeonDelegate(int result, ArrayList questDataEventDungeonList){
		if(result < 0){
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.DIALOGTYPE.ERROR, result, delegate(int _result) {
				// エラーダイアログから戻る
				if(_result == DialogManager.RESULT_CANCEL){
					OnEventQuestCloseComplete(CustomDefine.SELECTED_RESULT_ERROR);
				// 再試行
				}else{
					List<DungeonData> dungeonDataList = EL_Singleton<GameManager>.GetInstance().GetDungeonDataList();
					DungeonData dungeon_data = dungeonDataList[dungeon_index];
					NetworkRequestManager.GetInstance().requestListEventDungeon(dungeon_data.id, new NetworkRequestManager.ListEventDungeonDelegate(OnListEventDungeonDelegate));
				}
			});
			return;
		}
		
		RequestHelperCardTexture( ()=>{
			EL_Singleton<GameManager>.GetInstance().SetQuestDataList(questDataEventDungeonList);
			
			if(guild == null){
				guild = (GameObject)Instantiate(Resources.Load("Prefabs/Guild/GuildEventQuest"));
				guild.transform.parent = gameObject.transform;
				guild.transform.localPosition = new Vector3(0, 0, -410);
			}
			
			guild.GetComponent<GuildEventQuest>().Open(questDataEventDungeonList, OnEventLevelCloseComplete);
		});
	}

	/// <summary>
	/// A pipe-separated image list becomes download paths; for example "a|b" gives talk/a.png and
	/// talk/b.png. If the number of textures returned differs from the number of names, a retry
	/// dialog runs the whole method again. Otherwise the textures are stored before the talk
	/// starts. With no images the talk starts at once.
	/// </summary>
	private void ShowPrologue(string _talkText, string _talkImg, bool _needFadeOut, OnPrologueEndDelegate _callback) {
		if (_talkImg == null) _talkImg = string.Empty;	// Mono Bugでワロタ
		
		if (_talkImg != null && _talkImg.Length > 0) {
			string[] splitted = _talkImg.Split(new Char[]{'|'});
			string[] path_array = new string[splitted.Length];
			for (int i = 0; i < splitted.Length; i++) path_array[i] = "talk/" + splitted[i] + ".png";
			
			NetworkRequestManager.GetInstance().requestImagesByPath( path_array, (result, textureArray)=>{
				if(_talkImg.Split(new Char[]{'|'}).Length != textureArray.Length){
					EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.DIALOGTYPE.RETRY, result, delegate(int _result) {
						ShowPrologue (_talkText, _talkImg, _needFadeOut, _callback);
					});
				}else{
					// npc画像取得
					EL_Singleton<GameManager>.GetInstance().SetCurrentPrologueTexture( textureArray );
					StartPrologue(_talkText, _needFadeOut, _callback);
				}
			}, 0);
		} else {
			StartPrologue(_talkText, _needFadeOut, _callback);
		}
	}
	/// <summary>
	/// Opens a Talk prefab with an empty file name and passes the talk text directly. The callback
	/// runs when the talk ends.
	/// </summary>
	private void StartPrologue(string _talkText, bool _needFadeOut, OnPrologueEndDelegate _callback) {
		GameObject Tutorial_1_1 = (GameObject)Instantiate(Resources.Load("Prefabs/Talk/Talk"));
		Tutorial_1_1.transform.parent = transform;
		Tutorial_1_1.transform.localPosition = new Vector3(0,0,-410);
		TalkManager tm = EL_Singleton<TalkManager>.GetInstance();
		tm.Open(string.Empty, gameObject, delegate {
			_callback();
		}, _needFadeOut, _talkText);
	}
	
	/// <summary>
	/// Reopens the level list on the guild screen from the quest data already stored in
	/// GameManager, creating the screen if it is missing.
	/// </summary>
	private void ShowEventDungeonQuestList()
	{
		if(guild == null){
			guild = (GameObject)Instantiate(Resources.Load("Prefabs/Guild/GuildEventQuest"));
			guild.transform.parent = gameObject.transform;
			guild.transform.localPosition = new Vector3(0, 0, -410);
		}
		guild.GetComponent<GuildEventQuest>().Open(EL_Singleton<GameManager>.GetInstance().GetQuestDataList(),OnEventLevelCloseComplete);
	}
	/// <summary>
	/// A negative result returns to the dungeon list instead of closing the guild. Any other result
	/// removes the mask and starts the quest with the jingle.
	/// </summary>
	public void OnEventLevelCloseComplete(int result)
	{
		if(result < 0){
			InvokeGuild_Impl();
		}else{
			EL_Singleton<FaderManager>.GetInstance().FadeIn_MaskingMenu(null);
			
			EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.QUEST);
			EL_Singleton<SoundManager>.GetInstance().StopBGM();
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.JINGLE.QuestStart);
		}
	}
	/// <summary>
	/// Enables or disables all map input together: the back button (with a slide animation), the
	/// cat, every button under each created stage marker, and the guild marker's buttons. Empty
	/// stage slots are skipped.
	/// </summary>
	public void SetActive(bool flg){
		BackButtonAnimation(flg);
		BackButton.GetComponent<EX2D_Button>().ButtonEnable = flg;
		cat.SetActive(flg);
		for (int i = 0; i < StageObj.Length; i++){
			if(StageObj[i] == null) continue;
			EX2D_Button[] b = StageObj[i].GetComponentsInChildren<EX2D_Button>();
			if (b == null) continue;
			foreach(EX2D_Button _b in b){
				_b.ButtonEnable = flg;
			}
		}
		if(GuildObj != null){
			EX2D_Button[] b = GuildObj.GetComponentsInChildren<EX2D_Button>();
			if (b != null) {
				foreach(EX2D_Button _b in b){
					_b.ButtonEnable = flg;
				}
			}
		}
	}
	private void BackButtonAnimation(bool isIn){
		// Slides in to the recorded x, or 1000 units to the left of it when hiding. For example,
		// from -200 the hidden position is -1200.
		iTween.MoveTo(BackButton.gameObject,iTween.Hash("x",isIn?BackButtonPositionX:BackButtonPositionX-1000,"time", 0.3f, "easetype", iTween.EaseType.easeInOutQuad, "islocal", true));
	}
	private void CatAnimation(bool isIn){
		iTween.MoveTo(cat.gameObject,iTween.Hash("x",isIn?CatPositionX:CatPositionX-1000,"time", 0.3f, "easetype", iTween.EaseType.easeInOutQuad, "islocal", true));
	}
	
	private void OnBannerPressed(EX2D_Button button)
	{
		
	}
	
	private void OnBackButton(EX2D_Button button)
	{
		// The back button leaves the area for the world scene.
		EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.WORLD);
	}
	
	public void Suspend()
	{
		SetActive(false);
	}
	public void Resume()
	{
		SetActive(true);
	}
	
	/// <summary>
	/// HELPER_SELECT and BATTLE_1 share a range check from NEWPLAYER_OPEN up to FRIEND_OPEN,
	/// excluding DUMMY_13 and CARD_OPEN. FRIEND_OPEN, CARD_EVOL_OPEN and the boss ids only fire in area 1 and
	/// index m_StageData[1] or [2].
	/// </summary>
	public bool isTutorialTrriger(Consts.TUTORIAL_ID id)
	{
		// These are read on every call, so the answer always reflects the current progress.
		// Several cases index m_StageData[1] or [2], so those need an area with enough stages; the
		// m_AreaData.id == 1 check comes first and short-circuits for other areas.
		Consts.TUTORIAL_ID _id = EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId();
		int _subid = EL_Singleton<PlayersStatus>.GetInstance().GetTutorialIdSub();
		switch(id)
		{
			case Consts.TUTORIAL_ID.AREA				: return _id == id;
			case Consts.TUTORIAL_ID.HELPER_SELECT		:
			case Consts.TUTORIAL_ID.BATTLE_1			: return _id >= Consts.TUTORIAL_ID.NEWPLAYER_OPEN && _id < Consts.TUTORIAL_ID.FRIEND_OPEN && _id != Consts.TUTORIAL_ID.DUMMY_13 && _id != Consts.TUTORIAL_ID.CARD_OPEN;
			case Consts.TUTORIAL_ID.DUMMY_13			: 
				Debug.Log("1111111111111111111111111111111111111111111111111111111111DUMMY_13");
				return _id == id;
			case Consts.TUTORIAL_ID.CARD_OPEN			: return _id == id;
			case Consts.TUTORIAL_ID.FRIEND_OPEN			: return _id == id && m_AreaData.id == 1 && m_StageData[1].state > 0;
			case Consts.TUTORIAL_ID.CARD_EVOL_OPEN		: return _id == id && m_AreaData.id == 1 && m_StageData[2].state > 0;
			case Consts.TUTORIAL_ID.TOURNAMENT_OPEN		: return _id == id && _subid == 1;
			case Consts.TUTORIAL_ID.EVENT_BOSS			:
			// Both event boss ids require the third stage to have been cleared at least 3 times,
			// or its iconType to be 3.
			case Consts.TUTORIAL_ID.EVENT_BOSS_BATTLE	: return _id == id && m_AreaData.id == 1 && (m_StageData[2].questClearTotal >= 3 || m_StageData[2].iconType == 3);
			case Consts.TUTORIAL_ID.EVENT_WIZ_CAT		: return _id == id;
			default : return false;
		}
	}
	
	/// <summary>
	/// Any previous finger is destroyed first, so only one exists. The new finger is attached to
	/// the first stage marker, and the step guide prefab is attached under the finger, so both move
	/// with that marker.
	/// </summary>
	private void SetTutorialFingerQuest()
	{
		Destroy(finger);
		if (StageObj.Length > 0) {
			finger = (GameObject)Instantiate(Resources.Load("Prefabs/Tutorial/Finger"));
			GameObject fingerBtn = StageObj [ 0 ];
			finger.transform.parent = fingerBtn.transform;
			finger.transform.localPosition = new Vector3(0, 15.94373f, -100);

			//▽　チュートリアルガイド　使用オブジェクトの挿絵　▽ ここから
			GameObject guid_load = (GameObject)Instantiate(Resources.Load("Prefabs/Guides/Guid_Step2"));
			guid_load.transform.parent = finger.transform;
			//▲　チュートリアルガイド　使用オブジェクトの挿絵　▲ ここまで

		}
	}
	
	/// <summary>
	/// Any previous finger is destroyed, and a new one is placed on the third stage marker. This
	/// happens only when the array has at least three slots.
	/// </summary>
	private void SetTutorialFingerEventBossBattle()
	{
		Destroy(finger);
		if (StageObj.Length > 2) {
			finger = (GameObject)Instantiate(Resources.Load("Prefabs/Tutorial/Finger"));
			GameObject fingerBtn = StageObj [ 2 ];
			finger.transform.parent = fingerBtn.transform;
			finger.transform.localPosition = new Vector3(0, 0, -100);
		}
	}
}
