/*
 * Runs a stage's quest-selection window as a chain of iTween animations, with each animation's
 * completion callback moving a small state machine forward. Open lays out one row per visible
 * quest. Choosing a row opens the helper list, tapping a helper shows the deck and action buttons,
 * and an action button runs local checks before requesting quest step data from the server. The
 * state field gates QuestSelected, the action buttons and OnBackButton, so a tap only counts in
 * the state that expects it, and going back steps one screen at a time. Rows and their resting
 * positions sit in two parallel lists indexed by row, while a quest is identified by its index in
 * GameManager's full quest list. The owner hears the outcome through the delegate set with
 * SetCloseStageCompleteDelegate: the quest index on success, -1 on closing, or the invalid-enemy
 * code.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Game;

/// <summary>
/// Init must be called after the window is instantiated, since Start only places tutorial fingers
/// and never builds the quest list.
/// </summary>
public class StageManager : EL_Singleton<StageManager> {
	
	public const int TUTORIAL_BATTLE_QUEST_INDEX = 0;
	public const int TUTORIAL_EVENT_BATTLE_QUEST_INDEX = 3;

	/// <summary>
	/// The ERROR_* values are matched against request result codes: the first two and the defender
	/// code against the quest step response, ERROR_SHORTAGE_CRYSTAL only against the crystal
	/// request's result.
	/// </summary>
	public const int ERROR_SHORTAGE_ACTION = -1;
	public const int ERROR_DECK_COST_OVER = -2;
	public const int ERROR_SHORTAGE_CRYSTAL = -1;
	public const int ERROR_DEFENDER_INVALID_ENEMY = -121203;

	/// <summary>
	/// States in order of progress: INIT until the opening animation ends, MAIN while quest rows
	/// are tappable, HELPER_SELECT while the helper list is open, DIALOG while the deck and action
	/// buttons are shown, CONFIRM while a quest start is being checked or requested.
	/// </summary>
	public enum STATE {
		INIT = 0,
		MAIN,
		HELPER_SELECT,
		DIALOG,
		CONFIRM,
	};
	private STATE state = STATE.INIT;
	
	public GameObject Explain = null;
	public GameObject QuestList = null;
	public GameObject BackButton = null;
	public DeckSelector Deck = null;
	[SerializeField]
	public GameObject HelperIcon = null; 
	[SerializeField]
	public GameObject charaObject=null;
	[SerializeField]
	public exSprite frameSprite=null;
	[SerializeField]
	public exSprite ssCardEffect=null;
	public DeckSelector DeckCai = null;
	public HelperListManager helperList = null;
	/// <summary>
	/// Row layout: the row for quest i rests at y = quest_list_y - i * quest_line_height, so with
	/// the defaults quest 2 sits at -130 - 2 * 87.5 = -305; skipped quests leave gaps.
	/// </summary>
	public float quest_list_y = -130.0f;
	public float quest_line_height = 87.5f;
	
	public GameObject ButtonYes = null;
	public GameObject ButtonNo = null;

	public GameObject ButtonChallenge = null;
	public GameObject ButtonMopUp = null;
	public GameObject ButtonAuto = null;

	/// <summary>
	/// Which button set the dialog uses, picked per quest by SetStageButton: three-button mode
	/// shows Challenge, MopUp and Auto, two-button mode shows Yes and No.
	/// </summary>
	public enum BTN_MODE {
		MODE_2_BUTTONS = 0,
		MODE_3_BUTTONS,
	};
	private BTN_MODE btnMode = BTN_MODE.MODE_2_BUTTONS;

	public TouchCollision touchCollision = null;
	public GameObject helperTitleObject = null;
	public exSpriteFont helperTitle = null;
	public SysFontText titleText = null;
	public SysFontText exlainText = null;

	public GameObject obj_npc = null;
	
	/// <summary>
	/// Receives the quest index when a quest starts, -1 when the window closes, or
	/// ERROR_DEFENDER_INVALID_ENEMY.
	/// </summary>
	public delegate void OnCloseStageCompleteDelegate(int result);
	
	/// <summary>
	/// Tutorial finger on a quest row; hidden while a quest is selected and shown again when the
	/// list is back in MAIN.
	/// </summary>
	private GameObject finger = null;
	/// <summary>
	/// Tutorial finger used while the helper list is up; destroyed when a helper is chosen or the
	/// list is left.
	/// </summary>
	private GameObject selectHelperFinger = null;
	
	/// <summary>
	/// One instantiated row per quest whose state is not 0, in quest-list order; stageQuest_pos
	/// holds each row's resting position at the same row index, so both lists must stay the same
	/// length.
	/// </summary>
	private List<GameObject> stageQuest = null;
	private List<Vector2> stageQuest_pos = null;
	
	private GameObject m_defenceBG = null;
	/// <summary>
	/// Defence members from the quest step response, used to build icon paths and later paired by
	/// index with the downloaded textures.
	/// </summary>
	private List<DefenceQuestMemberData> m_defQuestMemberList = null;
	
	private bool isEnable = true;
	
	/// <summary>
	/// Index into GameManager's full quest list, handed back to the owner when the quest starts.
	/// </summary>
	public int current_quest_index = -1;
	// The chosen quest's row in stageQuest, which holds no row for a skipped (state 0) quest.
	private int current_quest_row = -1;
	private QuestData current_quest_data = null;
	private OnCloseStageCompleteDelegate onCloseStageCompleteDelegate = null;
	/// <summary>
	/// User id of the chosen helper, sent with the quest step request and used to reposition the
	/// helper list when going back.
	/// </summary>
	private int selectedHelperUserId = -1;
	
	/// <summary>
	/// Set by the first helper tap so later taps are ignored until DialogToHelperSelect clears it.
	/// </summary>
	private bool isHelperSelected = false;

    public Camera overlayCamera;
    public Camera scrollViewCamera;

	protected override void Initialize()
	{
	
	}
	
	public void Init()
	{
		// Buttons are disabled before the opening animation starts, so nothing can be pressed
		// until OnOpenComplete enables them.
		SetEnable(false);
		Open();
	}
	
	// Use this for initialization
	private void Start () {
		// Tutorial steps that point at a spot in the stage window; each moves its tutorial to the
		// next sub-step right away, so the finger is placed only once for that step.
		if(EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId() == Consts.TUTORIAL_ID.DUMMY_13
		  && EL_Singleton<PlayersStatus>.GetInstance().GetTutorialIdSub() == 2){
			
			Force_Guid.load_finger(GameObject.Find("Stage(Clone)").transform,new Vector3(-12.66211f,-42.78503f,-57.91711f),new Vector3(0f, 0f, 0f),9,new Vector3(0f, 0f, 0f));
			EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress(Consts.TUTORIAL_ID.DUMMY_13,3);
		}
		if(EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId() == Consts.TUTORIAL_ID.FRIEND_OPEN
		  && EL_Singleton<PlayersStatus>.GetInstance().GetTutorialIdSub() == 1){
			Force_Guid.load_finger(GameObject.Find("Stage(Clone)").transform,new Vector3(-12.66211f,-130.8278f,-57.91711f),new Vector3(0f, 0f, 0f),13,new Vector3(0f, 0f, 0f));
			EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress(Consts.TUTORIAL_ID.FRIEND_OPEN,2);
		}
	
	}
	
	public void Close() {
		// Destroying the parent removes the whole window, this object included.
		Destroy(this.transform.parent.gameObject);
	}
	
	/// <summary>
	/// Action mode of the last pressed button (0 Yes, 1 Auto, 2 MopUp), written back into
	/// GameManager before each quest step request.
	/// </summary>
	private int attmode = 0;
	
	// Update is called once per frame
	private void Update () {
		
	}
	
	
	/// <summary>
	/// Builds the rows off-screen and collapses or shifts the other parts, then starts the opening
	/// chain: Explain scales in, then QuestList grows, then the rows slide in. Defender mode hides
	/// the list and the explanation, and its back-button tween ends the opening instead.
	/// </summary>
	private void Open() {
		ArrayList quests = EL_Singleton<GameManager>.GetInstance().GetQuestDataList();
		stageQuest = new List<GameObject>();
		stageQuest_pos = new List<Vector2>();
		StageData stage_data = EL_Singleton<GameManager>.GetInstance().GetCurrentStageData();
		
		for(int i=0;i<quests.Count;i++) {
			QuestData quest_data = (QuestData)quests[i];
			
			// A quest with state 0 gets no row, but i still advances, so later rows keep their
			// list-based y and a row's position can differ from its quest index.
			if(quest_data.state == 0 )	continue;
			
			GameObject q = (GameObject)Instantiate(Resources.Load("Prefabs/Stage/StageQuest"));
			// The stored x of 0 is where the row comes to rest; it is first placed at x 500 and
			// slides in from there.
			Vector2 p = new Vector2(0.0f, quest_list_y - i * quest_line_height);

			q.transform.parent = QuestList.transform;
			q.transform.localPosition = new Vector3(500.0f,p.y,-10.0f);
			q.transform.localScale = Vector3.one;
			// The row is given its full-list index i, the same numbering QuestSelected's _index
			// uses.
			q.GetComponent<StageQuest>().SetQuestInfo(i,stage_data,quest_data);
			stageQuest.Add(q);
			stageQuest_pos.Add(p);
		}
		
		titleText.Text = stage_data.name;
		// "@@" in the stage text marks a line break.
		exlainText.Text = stage_data.text.Replace("@@","\n");
		//>リソースが取れなかったらNPC関連処理スキップ
		Texture2D[] npctex = EL_Singleton<GameManager>.GetInstance().GetCurrentStageNpcTexture();
		// With no NPC texture array, or a null first entry, the NPC object is hidden instead of
		// drawn.
		if (npctex == null || npctex[0] == null) {
			obj_npc.SetActive(false);
		} else {
			obj_npc.renderer.material.mainTexture = npctex[0];
			obj_npc.renderer.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
		}

		// These are the collapsed states the opening tweens grow from: QuestList has zero height,
		// Explain has zero size and the back button is pushed 500 left; OnQuestListComplete or the
		// defender branch moves it back by +500.
		QuestList.transform.localScale = new Vector3(1.0f,0.0f,1.0f);
		Explain.transform.localScale = Vector3.zero;
		BackButton.transform.localPosition += Vector3.right * -500;
		
		Deck.gameObject.SetActive(false);
		DeckCai.gameObject.SetActive(false);
		
		// 2013/06/04
		// チュートリアル中はデッキタップ操作を封じる
		if( EL_Singleton<PlayersStatus>.GetInstance().TutorialId < Consts.TUTORIAL_ID.CARD_OPEN ){
			// The check uses the enum's numeric order, so every tutorial id below CARD_OPEN locks
			// both deck selectors.
			Deck.lockDeck = true;
			DeckCai.lockDeck = true;
		}

		
		// Defender mode skips the quest list: the window shifts up 19.5, the deck shifts up 75 and
		// a defence background is added; OnOpenComplete later selects quest 0 without a tap.
		if(EL_Singleton<GameManager>.GetInstance().IsDefender()) {
			QuestList.SetActive(false);
			Explain.SetActive(false);
			this.transform.localPosition += Vector3.up * 19.5f;
			Deck.transform.localPosition += Vector3.up * 75.0f;
			m_defenceBG = (GameObject)Instantiate(Resources.Load("Prefabs/Event/Defence/DefenceQuestBG"));
			m_defenceBG.transform.parent = this.transform;
			m_defenceBG.transform.localPosition = new Vector3(0.0f,75.0f,0.0f);
			m_defenceBG.transform.localScale = Vector3.one;
			iTween.MoveTo(BackButton.gameObject, iTween.Hash("x", BackButton.transform.localPosition.x + 500, "islocal",true, "time", 0.2f, "easetype", iTween.EaseType.easeInOutQuad, "oncomplete", "OnStageQuestComplete","oncompletetarget",gameObject));
		}
		else {
			iTween.ScaleTo(Explain.gameObject, iTween.Hash("scale", Vector3.one, "islocal",true, "time", 0.2f, "easetype", iTween.EaseType.easeInOutQuad, "oncomplete", "OnExplainComplete","oncompletetarget",gameObject));
		}
	}
	
	private void OnExplainComplete() {
		iTween.ScaleTo(QuestList.gameObject, iTween.Hash("y", 1, "time", 0.2f, "easetype", iTween.EaseType.easeInOutQuad, "oncomplete", "OnQuestListComplete","oncompletetarget",gameObject));
	}
	
	private void OnQuestListComplete() {
		for(int i=0;i<stageQuest.Count;i++) {
			// Rows slide to x 0, each starting 0.1 s after the one before, so with four rows the
			// last starts at 0.3 s and ends at 0.5 s. Only the last row names OnStageQuestComplete
			// as its callback; with no rows no tween names it, and the state stays INIT.
			iTween.MoveTo(stageQuest[i].gameObject, iTween.Hash("x", 0, "islocal",true, "time", 0.2f, "delay", i * 0.1f, "easetype", iTween.EaseType.linear, "oncomplete", i == stageQuest.Count - 1 ? "OnStageQuestComplete" : "dummy","oncompletetarget",gameObject));
		}
		
		iTween.MoveTo(BackButton.gameObject, iTween.Hash("x", BackButton.transform.localPosition.x + 500, "islocal",true, "time", 0.2f, "easetype", iTween.EaseType.easeInOutQuad));
	}
	
	private void OnStageQuestComplete() {
		OnOpenComplete();
	}
	
	private void OnOpenComplete() {
		// Only from here on are quest taps accepted and buttons enabled.
		state = STATE.MAIN;
		SetEnable(true);
		
		// チュートリアル
		StageData stageData = EL_Singleton<GameManager>.GetInstance().GetCurrentStageData();
		// The tutorial finger is placed only when an AreaManager exists: HELPER_SELECT or BATTLE_1
		// points at the first row on stage 1, EVENT_BOSS_BATTLE at the fourth row on stage 3, and
		// the Count checks keep the row index in range.
		if( EL_Singleton<AreaManager>.GetInstance() != null ){
			
			if( EL_Singleton<AreaManager>.GetInstance().isTutorialTrriger(Consts.TUTORIAL_ID.HELPER_SELECT) || EL_Singleton<AreaManager>.GetInstance().isTutorialTrriger(Consts.TUTORIAL_ID.BATTLE_1) ){
				Destroy(finger);
				if( stageQuest.Count > 0 && stageData.id == 1 ){	
					finger = (GameObject)Instantiate(Resources.Load("Prefabs/Tutorial/Finger"));
					GameObject quest = stageQuest[0];
					finger.transform.parent = quest.transform;
					finger.transform.localPosition = new Vector3(0,0,-15f);
				}
			} else if(EL_Singleton<AreaManager>.GetInstance().isTutorialTrriger(Consts.TUTORIAL_ID.EVENT_BOSS_BATTLE)){
				Destroy(finger);
				if( stageQuest.Count > 3 && stageData.id == 3 ){
					finger = (GameObject)Instantiate(Resources.Load("Prefabs/Tutorial/Finger"));
					GameObject quest = stageQuest[3];
					finger.transform.parent = quest.transform;
					finger.transform.localPosition = new Vector3(0,0,-15f);
				}
			}
		}
		
		if(EL_Singleton<GameManager>.GetInstance().IsDefender()) {
			// The state is MAIN by now, which QuestSelected requires.
			QuestSelected(0);
		}
	}
	
	/// <summary>
	/// _index counts every quest, skipped ones included; FindIndex turns it into a row position and
	/// gives -1 when no row carries that index. Example: with quest 0 skipped, tapping quest 2
	/// gives row 1.
	/// </summary>
	public void QuestSelected(int _index) {
		if(state != STATE.MAIN) return;
		ArrayList quests = EL_Singleton<GameManager>.GetInstance().GetQuestDataList();
		current_quest_index = _index;
		current_quest_row = stageQuest.FindIndex(q => q.GetComponent<StageQuest>().index == _index);
        Debug.Log("current_quest_indexcurrent_quest_index=" + current_quest_index);
		current_quest_data = (QuestData)quests[current_quest_index];

		// Buttons are laid out for this quest before the dialog opens, and the btnMode set here
		// steers every later button step.
		SetStageButton();
		
		state = STATE.HELPER_SELECT;
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Decide);
		if (finger != null) {
			finger.SetActive(false);
		}
		
		OpenDialog();
	}
	
	/// <summary>
	/// Disables every row button so no second quest can be picked, then slides the selected row out
	/// to the left and the others to the right; the selected row's tween calls OnOpenListComplete,
	/// which opens the helper list.
	/// </summary>
	private void OpenDialog() {
		foreach(GameObject go in stageQuest) {
			EX2D_Button b = go.GetComponentInChildren<EX2D_Button>();
			if(b!=null) {
				b.ButtonEnable = false;
			}
		}
		
		// Defender mode opens the helper list at once, before the row tweens below start.
		if(EL_Singleton<GameManager>.GetInstance().IsDefender()) {
			OnOpenListComplete();
		}
		
		for(int i=0;i<stageQuest.Count;i++) {
			if(i == current_quest_row) {
				iTween.MoveTo(stageQuest[i], iTween.Hash("x", -500, "islocal", true, "time", 0.2f, "delay", i * 0.1f, "easetype", iTween.EaseType.linear, "oncomplete", "OnOpenListComplete","oncompletetarget",gameObject));
			} else {
				iTween.MoveTo(stageQuest[i], iTween.Hash("x", 500, "islocal", true, "time", 0.2f, "delay", i * 0.1f, "easetype", iTween.EaseType.linear));
			}
		}
	}
	
	private void OnOpenListComplete() {
		OpenHelperList();
	}
	
	/// <summary>
	/// Prepares and fills the helper list, widens the touch area to the screen and attaches swipe
	/// handling; the tutorial step decides whether a talk scene or a pointing finger comes first.
	/// </summary>
	private void OpenHelperList() {
		helperList.Initialize();
		helperList.Setup();
		
		helperList.transform.localScale = Vector3.one;
		
		isHelperSelected = false;

		HelperData[] helpers = EL_Singleton<GameManager>.GetInstance().GetHelpersWithoutExpired();
		// Only the first tap acts: the flag blocks the rest until DialogToHelperSelect resets it.
		// The dialog set-up runs straight away, not after the 0.3 s close.
		helperList.SetHelperListData(helpers, (helperData) => {
			if (!isHelperSelected) {
				isHelperSelected = true;
				Destroy(selectHelperFinger);
				selectedHelperUserId = helperData.status.userId;
				helperList.CloseList(0.3f, helperData.status.userId, -170.0f);
				OnHelperCloseComplete(helperData);
			}
		});
		
		helperList.OpenList(0.3f);

		touchCollision.gameObject.SetActive(true);
		BoxCollider touchBox = touchCollision.GetComponentInChildren<BoxCollider>();
		if(touchBox != null) {
			// Visible width in world units is twice the orthographic size times the aspect ratio;
			// for example, size 320 on a 1136x640 screen gives 640 * 1.775 = 1136.
			float sceen_width = EL_Singleton<GameManager>.GetInstance().UICamera.orthographicSize * 2.0f * ((float)Screen.width / (float)Screen.height);
			Vector3 originalSize = touchBox.bounds.size;
			touchBox.size = new Vector3(sceen_width, originalSize.y, originalSize.z);		// screen size
		}

        // Up to HELPER_SELECT the talk scene plays first, and touch handling is only set up in its
        // callback; up to BATTLE_1 a finger is shown without talk; higher ids get no finger.
        if (EL_Singleton<PlayersStatus>.GetInstance().TutorialId <= Consts.TUTORIAL_ID.HELPER_SELECT)
        {
			OpenHelperSelectTutorial(() => {
				if (selectHelperFinger != null) {
					Destroy(selectHelperFinger);
				}
				selectHelperFinger = (GameObject)Instantiate(Resources.Load("Prefabs/Tutorial/Finger"));
				selectHelperFinger.transform.parent = this.transform;
				selectHelperFinger.transform.position = new Vector3(-2000f, 0f, -10f);

				touchCollision.gameObject.SetActive(true);
				touchCollision.Initialize(helperList.gameObject, "OnTouch", "OnSwipe", 16.0f);
			});
		}
		else {
			if (EL_Singleton<PlayersStatus>.GetInstance().TutorialId <= Consts.TUTORIAL_ID.BATTLE_1)
			{
				if (selectHelperFinger != null) {
					Destroy(selectHelperFinger);
				}
				selectHelperFinger = (GameObject)Instantiate(Resources.Load("Prefabs/Tutorial/Finger"));
				selectHelperFinger.transform.parent = this.transform;
				selectHelperFinger.transform.position = new Vector3(-2000f, 0f, -10f);
			}
			touchCollision.gameObject.SetActive(true);
			touchCollision.Initialize(helperList.gameObject, "OnTouch", "OnSwipe", 16.0f);
		}
	
		helperTitleObject.SetActive(true);
		helperTitle.text = GameString.GetString("HELPER_SELECT_TITLE");
		helperTitle.Commit();
	
	}
	
	/// <summary>
	/// Runs from the helper tap: hides the touch area and title, enters DIALOG, opens the decks,
	/// and shows the helper's leader card with a frame picked from its attribute and rarity.
	/// </summary>
	private void OnHelperCloseComplete(HelperData helperData) {

		touchCollision.gameObject.SetActive(false);
		helperTitleObject.SetActive(false);
	
		state = STATE.DIALOG;
		OpenDeckCai();

		charaObject.renderer.material.mainTexture=helperData.leaderCard.smallTexture;

		string frameName = Utils.GetFrameName(helperData.leaderCard.attr, helperData.leaderCard.rarity);
		frameSprite.SetSprite(frameSprite.atlas, frameSprite.atlas.GetIndexByName(frameName));
	
		// Rarity 9 and above gets the extra card effect.
		if(helperData.leaderCard.rarity>=9)	ssCardEffect.gameObject .SetActive(true);
		else ssCardEffect.gameObject .SetActive(false);

		OnSelectHelperComplete();
	}
	
	/// <summary>
	/// Shows the deck and readies the current mode's buttons with zero width, so OnOpenDeckComplete
	/// can scale them in. The selected row slides back to x 0 just below the first row's resting y.
	/// </summary>
	private void OnSelectHelperComplete() {
		Deck.gameObject.SetActive(true);
		Deck.InitDeck(() => { OnOpenDeckComplete(); });
	
		if(btnMode == BTN_MODE.MODE_3_BUTTONS) {
			ButtonChallenge.transform.localScale = new Vector3(0.0f,1.0f,1.0f);
			ButtonMopUp.transform.localScale = new Vector3(0.0f,1.0f,1.0f);
			ButtonAuto.transform.localScale = new Vector3(0.0f,1.0f,1.0f);
			ButtonChallenge.GetComponent<EX2D_Button>().ButtonEnable = true;
			ButtonMopUp.GetComponent<EX2D_Button>().ButtonEnable = true;
			ButtonAuto.GetComponent<EX2D_Button>().ButtonEnable = true;
		} else {
			ButtonYes.transform.localScale = new Vector3(0.0f,1.0f,1.0f);
			ButtonNo.transform.localScale = new Vector3(0.0f,1.0f,1.0f);
			ButtonYes.GetComponent<EX2D_Button>().ButtonEnable = true;
			ButtonNo.GetComponent<EX2D_Button>().ButtonEnable = true;
		}
		
		Vector3 quest_pos = stageQuest[current_quest_row].transform.localPosition;
		// Example: if the first shown row rests at y -130, the selected row is placed at -150,
		// whatever its own slot.
		quest_pos.y = stageQuest_pos[0].y - 20.0f;
		stageQuest[current_quest_row].transform.localPosition = quest_pos;

		iTween.MoveTo(stageQuest[current_quest_row].gameObject, iTween.Hash("x", 0.0f, "islocal",true, "time", 0.2f, "easetype", iTween.EaseType.linear));
		
		// The helper icon slides in to x 175; DialogToHelperSelect sends it back to 800.
		iTween.MoveTo(HelperIcon, iTween.Hash("x", 175.0f, "islocal",true, "time", 0.2f, "easetype", iTween.EaseType.linear));
	}
	
	/// <summary>
	/// Opens the deck and, when GameManager's isCaiTipOpen is set, the second selector DeckCai; the
	/// init completion of either selector scales the buttons in.
	/// </summary>
	private void OpenDeckCai()
	{
		Deck.gameObject.SetActive(true);
		Deck.InitDeck(() => { OnOpenDeckComplete(); });
		
		Vector3 quest_pos = stageQuest[current_quest_row].transform.localPosition;
		quest_pos.y = stageQuest_pos[0].y - 20.0f;
		
		if(EL_Singleton<GameManager>.GetInstance().isCaiTipOpen)
		{
			DeckCai.gameObject.SetActive(true);
			DeckCai.InitDeckCai(() => { OnOpenDeckComplete(); });
		}
		
		// 2013/12/08
		// ここで位置をずらしてるので、↑ここより上にないといけない。
		// なければ、デッキ下部のカバー画像がdeckと一緒に移動してしまう。
		stageQuest[current_quest_row].transform.localPosition = quest_pos;
		
		if(btnMode == BTN_MODE.MODE_3_BUTTONS) {
			ButtonChallenge.transform.localScale = new Vector3(0.0f,1.0f,1.0f);
			ButtonMopUp.transform.localScale = new Vector3(0.0f,1.0f,1.0f);
			ButtonAuto.transform.localScale = new Vector3(0.0f,1.0f,1.0f);
			ButtonChallenge.GetComponent<EX2D_Button>().ButtonEnable = true;
			ButtonMopUp.GetComponent<EX2D_Button>().ButtonEnable = true;
			ButtonAuto.GetComponent<EX2D_Button>().ButtonEnable = true;
		} else {
			ButtonYes.transform.localScale = new Vector3(0.0f,1.0f,1.0f);
			ButtonNo.transform.localScale = new Vector3(0.0f,1.0f,1.0f);
			ButtonYes.GetComponent<EX2D_Button>().ButtonEnable = true;
			ButtonNo.GetComponent<EX2D_Button>().ButtonEnable = true;
		}
	}
	
	private void OnOpenDeckComplete() {
		// Grows the current mode's buttons from the zero width set in OnSelectHelperComplete and
		// OpenDeckCai.
		if(btnMode == BTN_MODE.MODE_3_BUTTONS) {
			iTween.ScaleTo(ButtonChallenge, iTween.Hash("x", 1, "islocal",true, "time", 0.1f, "easetype",iTween.EaseType.linear));
			iTween.ScaleTo(ButtonMopUp, iTween.Hash("x", 1, "islocal",true, "time", 0.1f, "easetype",iTween.EaseType.linear));
			iTween.ScaleTo(ButtonAuto, iTween.Hash("x", 1, "islocal",true, "time", 0.1f, "easetype",iTween.EaseType.linear));
		} else {
			iTween.ScaleTo(ButtonYes, iTween.Hash("x", 1, "islocal",true, "time", 0.1f, "easetype",iTween.EaseType.linear));
			iTween.ScaleTo(ButtonNo, iTween.Hash("x", 1, "islocal",true, "time", 0.1f, "easetype",iTween.EaseType.linear));
		}
	}
	
	private void OnCloseDeckComplete() {
		this.Deck.gameObject.SetActive(false);
		this.DeckCai.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Called by the last row's tween in HelperSelectToMain; only then does the state return to
	/// MAIN, so quest taps stay blocked during the slide-back.
	/// </summary>
	private void OnCloseStageQuestComplete()
	{
		if (finger != null) {
			finger.SetActive(true);
		}
		
		state = STATE.MAIN;
		GameObject BG = QuestList.transform.FindChild("BG").gameObject;
		BG.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
	}
	
	public void OnPressedYes(EX2D_Button button)
	{
		// Like MopUp and Auto, Yes only answers in DIALOG and writes its mode both to GameManager
		// and to attmode before confirming.
		if(state != STATE.DIALOG) return;
		EL_Singleton<GameManager>.GetInstance().attmode = 0;
		attmode = 0;
		QuestConfirm();
	}
	
	public void OnPressedNo(EX2D_Button button)
	{
		if(state != STATE.DIALOG) return;
		// Defender mode has no quest list to go back to, so No closes the whole window through the
		// MAIN branch of OnBackButton.
		if(EL_Singleton<GameManager>.GetInstance().IsDefender()) {
			ButtonYes.GetComponent<EX2D_Button>().ButtonEnable = false;
			ButtonNo.GetComponent<EX2D_Button>().ButtonEnable = false;
			state = STATE.MAIN;
			OnBackButton(null);
		}
		else {
			DialogToHelperSelect();
		}
	}
	
	public void OnPressedMopUp(EX2D_Button button)
	{
		if(state != STATE.DIALOG) return;
		EL_Singleton<GameManager>.GetInstance().attmode = 2;
		attmode = 2;
		QuestConfirm();
	}
	
	public void OnPressedAuto(EX2D_Button button)
	{
		if(state != STATE.DIALOG) return;
		EL_Singleton<GameManager>.GetInstance().attmode = 1; 
		attmode = 1;
		QuestConfirm();
	}
	
	/// <summary>
	/// Steps back one screen: MAIN closes the window, HELPER_SELECT returns to the quest list and
	/// DIALOG returns to the helper list; INIT and CONFIRM ignore the press.
	/// </summary>
	private void OnBackButton(EX2D_Button button)
	{
		if(state == STATE.MAIN)
		{
			CloseWindow();
		}
		else if(state == STATE.HELPER_SELECT)
		{
			HelperSelectToMain();
		}
		else if(state == STATE.DIALOG)
		{
			DialogToHelperSelect();
		}
	}
	
	/// <summary>
	/// Reads five flag bits of stageBtn: bit 0 Challenge, bit 1 Auto, bit 2 MopUp, bit 3 placed on
	/// Yes, bit 4 placed on No. Any of the first three picks three-button mode; otherwise Yes and
	/// No are laid out from the last two bits.
	/// </summary>
	private void SetStageButton()
	{
        Debug.Log("current_quest_data stageBtn=" + current_quest_data.stageBtn);
		int btnChallenge = current_quest_data.stageBtn & 0x01;
		int btnAuto = (current_quest_data.stageBtn & 0x02) >> 1;
		int btnMopUp = (current_quest_data.stageBtn & 0x04) >> 2;
		int btnShowBoss = (current_quest_data.stageBtn & 0x08) >> 3;
		int btnRaid = (current_quest_data.stageBtn & 0x10) >> 4;
		
		int btnNum = btnChallenge + btnMopUp + btnAuto;
		int btnBossNum = btnShowBoss + btnRaid;
		
		// Example: stageBtn 0x05 sets Challenge and MopUp, so btnNum is 2 and they land at x -80
		// and 80 while Auto goes to x -500. stageBtn 0x18 gives btnNum 0 and btnBossNum 2, so Yes
		// sits at -80 and No at 80.
		if(btnNum > 0)
		{
			btnMode = BTN_MODE.MODE_3_BUTTONS;
		}
		else
		{
			btnMode = BTN_MODE.MODE_2_BUTTONS;
		}
		
		if(btnMode == BTN_MODE.MODE_3_BUTTONS) {
			// In either mode the set that is not used is moved 500 left of where it currently is;
			// the shift is relative, not an absolute position.
			ButtonYes.transform.localPosition += Vector3.right * -500;
			ButtonNo.transform.localPosition += Vector3.right * -500;
			
			// A lone shown button keeps this default centre position, x 0.
			Vector3 challengePos = new Vector3(0.0f, -145.0f, -1.0f);
			Vector3 autoPos = new Vector3(0.0f, -145.0f, -1.0f);
			Vector3 mopupPos = new Vector3(0.0f, -145.0f, -1.0f);	
			
			if(btnChallenge > 0)
			{
				if(btnNum == 3)
				{
					challengePos = new Vector3(-140.0f, -145.0f, -1.0f);
				}
				else  if(btnNum == 2)
				{
					challengePos = new Vector3(-80.0f, -145.0f, -1.0f);
				}
			}
			else
			{
				// A hidden button goes to (-500, 0, 0), away from the button row at y -145.
				challengePos = Vector3.right * -500;
			}
			
			if(btnMopUp > 0)
			{
				if(btnNum == 3)
				{
					mopupPos = new Vector3(0.0f, -145.0f, -1.0f);
				}
				else if(btnNum == 2)
				{
					if(btnChallenge > 0)
					{
						mopupPos = new Vector3(80.0f, -145.0f, -1.0f);
					}
					else
					{
						mopupPos = new Vector3(-80.0f, -145.0f, -1.0f);
					}
				}
			}
			else
			{
				mopupPos = Vector3.right * -500;
			}
			
			if(btnAuto > 0)
			{
				if(btnNum == 3)
				{
					autoPos = new Vector3(140.0f, -145.0f, -1.0f);
				}
				else if(btnNum == 2)
				{
					autoPos = new Vector3(80.0f, -145.0f, -1.0f);
				}
			}
			else
			{
				autoPos = Vector3.right * -500;
			}
			
			ButtonChallenge.transform.localPosition = challengePos;
			ButtonMopUp.transform.localPosition = mopupPos;
			ButtonAuto.transform.localPosition = autoPos;

		} else {
			ButtonChallenge.transform.localPosition += Vector3.right * -500;
			ButtonMopUp.transform.localPosition += Vector3.right * -500;
			ButtonAuto.transform.localPosition += Vector3.right * -500;
			
			Vector3 yesPos = new Vector3(0.0f, -145.0f, -1.0f);
			Vector3 noPos = new Vector3(0.0f, -145.0f, -1.0f);

			//ボスボタンがある
			if(btnShowBoss > 0)
			{
				if(btnBossNum == 2)
				{
					yesPos = new Vector3(-80.0f, -145.0f, -1.0f);
				}
				else
				{
					yesPos = new Vector3(0.0f, -145.0f, -1.0f);
				}
			}
			else
			{
				yesPos = Vector3.right * -500;
			}
			//レイドボタンがある
			if(btnRaid > 0)
			{
				if(btnBossNum == 2){
					noPos = new Vector3(80.0f, -145.0f, -1.0f);
				}
				else
				{
					noPos = new Vector3(0.0f, -145.0f, -1.0f);
				}
			}
			else
			{
				noPos = Vector3.right * -500;
			}

			ButtonYes.transform.localPosition = yesPos;
			ButtonNo.transform.localPosition = noPos;
		}

	}
	
	/// <summary>
	/// Starts a 0.3 s vertical collapse that calls OnCloseStageComplete at the end; SetEnable(true)
	/// runs right after the tween starts, not when it ends.
	/// </summary>
	private void CloseWindow()
	{
		SetEnable(false);
		iTween.ScaleTo(gameObject, iTween.Hash("y", 0, "time", 0.3f, "easetype", iTween.EaseType.easeInOutQuad, "oncomplete", "OnCloseStageComplete" ));
		SetEnable(true);
	}
	
	/// <summary>
	/// Reverses OpenDialog: closes the helper list and returns every row to its stored resting
	/// position. The selected row moves at once and the others start 0.1 s apart; the state changes
	/// only when the last row finishes.
	/// </summary>
	private void HelperSelectToMain()
	{
		helperList.CloseList(0.3f);
		helperTitleObject.SetActive(false);

		for(var i=0;i<stageQuest.Count;i++)
		{
			Vector3 pos = stageQuest[i].transform.localPosition;
			pos.y = stageQuest_pos[i].y;
			stageQuest[i].transform.localPosition = pos;
			iTween.MoveTo(stageQuest[i].gameObject, iTween.Hash("x", stageQuest_pos[i].x, "islocal",true, "time", 0.2f, "delay", i == current_quest_row ? 0.0f : i * 0.1f, "easetype", iTween.EaseType.linear, "oncomplete", i == stageQuest.Count - 1 ? "OnCloseStageQuestComplete" : "dummy","oncompletetarget",gameObject));

			EX2D_Button b = stageQuest[i].GetComponentInChildren<EX2D_Button>();
			// Row buttons disabled in OpenDialog are enabled again.
			if(b!=null) b.ButtonEnable = true;
		}
		
		if (selectHelperFinger != null) {
			Destroy(selectHelperFinger);
		}
		
	}
	
	/// <summary>
	/// Leaves the dialog for the helper list: both deck selectors close, and buttons stay disabled
	/// until DeckCai's close callback enables them. The helper list is repositioned around the
	/// chosen helper, and the selected row slides back to x -500.
	/// </summary>
	private void DialogToHelperSelect()
	{
		SetEnable(false);
		
		Deck.CloseAnimation(() => {
			Deck.gameObject.SetActive(false);
			// Both close callbacks set HELPER_SELECT, so the state changes when the first of them
			// runs.
			state = STATE.HELPER_SELECT;
		});
		DeckCai.CloseCaiAnimation(()=>{
			DeckCai.gameObject.SetActive(false);
			SetEnable(true);
			state = STATE.HELPER_SELECT;
		});
		iTween.MoveTo(HelperIcon, iTween.Hash("x", 800.0f, "islocal",true, "time", 0.2f, "easetype", iTween.EaseType.linear));
		if(btnMode == BTN_MODE.MODE_3_BUTTONS) {
			iTween.ScaleTo(ButtonChallenge, iTween.Hash("x", 0.0f, "islocal",true, "time", 0.1f, "easetype", iTween.EaseType.linear));
			iTween.ScaleTo(ButtonAuto, iTween.Hash("x", 0.0f, "islocal",true, "time", 0.1f, "easetype", iTween.EaseType.linear));
			iTween.ScaleTo(ButtonMopUp, iTween.Hash("x", 0.0f, "islocal",true, "time", 0.1f, "easetype", iTween.EaseType.linear));
		}
		else {
			iTween.ScaleTo(ButtonYes, iTween.Hash("x", 0.0f, "islocal",true, "time", 0.1f, "easetype", iTween.EaseType.linear));
			iTween.ScaleTo(ButtonNo, iTween.Hash("x", 0.0f, "islocal",true, "time", 0.1f, "easetype", iTween.EaseType.linear));
		}
		
		helperList.Reposition(0.2f, selectedHelperUserId);
		
		// back from confirm
		isHelperSelected = false;
		helperTitleObject.SetActive(true);
		 
		touchCollision.gameObject.SetActive(true);
		
		// back stage quest
		iTween.MoveTo(stageQuest[current_quest_row].gameObject, iTween.Hash("x", -500, "islocal",true, "time", 0.2f, "easetype", iTween.EaseType.linear));
		
		// The helper-select finger is recreated only during BATTLE_1.
		if(EL_Singleton<PlayersStatus>.GetInstance().TutorialId == Consts.TUTORIAL_ID.BATTLE_1)
		{
			if (selectHelperFinger != null) {
					Destroy(selectHelperFinger);
				}
				selectHelperFinger = (GameObject)Instantiate(Resources.Load("Prefabs/Tutorial/Finger"));
				selectHelperFinger.transform.parent = this.transform;
				selectHelperFinger.transform.position = new Vector3(-2000f, 0f, -10f);
		}
	}
	
	public void OnCloseStageComplete() {
		if(onCloseStageCompleteDelegate != null ) {
			// -1 tells the owner the window closed without starting a quest.
			onCloseStageCompleteDelegate(-1);
		}
	}
	
	private void OnComplete() {
		Destroy(gameObject);
	}
	
	public void SetCloseStageCompleteDelegate(OnCloseStageCompleteDelegate handle) {
		onCloseStageCompleteDelegate = handle;
	}
	
	/// <summary>
	/// Enabling touches only the buttons of the current btnMode, so the hidden set stays disabled;
	/// disabling turns off all five.
	/// </summary>
	public void SetEnable(bool _isEnable) {
		isEnable = _isEnable;
		
		if(_isEnable)
		{
			if(btnMode == BTN_MODE.MODE_3_BUTTONS) {
				ButtonChallenge.GetComponent<EX2D_Button>().ButtonEnable = isEnable;
				ButtonAuto.GetComponent<EX2D_Button>().ButtonEnable = isEnable;
				ButtonMopUp.GetComponent<EX2D_Button>().ButtonEnable = isEnable;
			}
			else {
				ButtonYes.GetComponent<EX2D_Button>().ButtonEnable = isEnable;
				ButtonNo.GetComponent<EX2D_Button>().ButtonEnable = isEnable;
			}
		}
		else
		{
			ButtonYes.GetComponent<EX2D_Button>().ButtonEnable = isEnable;
			ButtonNo.GetComponent<EX2D_Button>().ButtonEnable = isEnable;
			ButtonChallenge.GetComponent<EX2D_Button>().ButtonEnable = isEnable;
			ButtonAuto.GetComponent<EX2D_Button>().ButtonEnable = isEnable;
			ButtonMopUp.GetComponent<EX2D_Button>().ButtonEnable = isEnable;
		}
		
		
	}
	
	public bool IsEnable() {
		return isEnable;
	}
	
	private static Action<int>	fn_confirm;
	/// <summary>
	/// Checks run in order and the first that fails wins: too many cards, then required stamina
	/// above the maximum, then required rank above guild rank, then the device check. Each failure
	/// path ends in OnQuestConfirmComplete or a scene change, and the quest step is requested only
	/// when all pass. Until then the deck is locked and the buttons are disabled.
	/// </summary>
	private void QuestConfirm() {
		PlayersStatus playersStatus = EL_Singleton<PlayersStatus>.GetInstance();
		state = STATE.CONFIRM;
		Deck.lockDeck = true;
		SetEnable(false);
		
		// The device check runs first, but its result is only acted on after the three player
		// checks.
		Game.Error.Code error = Game.Device.Injustice.Check();
		
		//現状CardMAXを超えた場合はケース消滅により、ゲーム中断（ゲームオーバーチックな処理）となり、
		//ユーザーにとってリスキーな状態なのに積極的にトレーニングを止める手段が少ないので、クエスト開始前に解決。
		if (playersStatus.UserNowCard > playersStatus.UserMaxCard) {
			EL_Singleton<SoundManager>.GetInstance().Play (SoundManager.SE.Cancel);
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(2, null, GameString.GetString("STAGE_ERROR_CARD_NUM"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			// Dialog result 1 leads to the card scene; any other result returns to the dialog.
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int result) => {
				if(result == 1)
				{
					EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.CARD_MAIN);
				}
				else
				{
					OnQuestConfirmComplete();
				}
			});
		}else if(current_quest_data.requiredAction > playersStatus.MaxStamina) {	// スタミナの数値より、スタミナが少ないか消えそう
			EL_Singleton<SoundManager>.GetInstance().Play (SoundManager.SE.Cancel);
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(1, null, GameString.GetString("STAGE_ERROR_MP_MAX"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int result) => {
				OnQuestConfirmComplete();
			});
		}else if(current_quest_data.requiredRating > playersStatus.GuildRank) {	// ギルドランクより、クエストランクが高い 
			EL_Singleton<SoundManager>.GetInstance().Play (SoundManager.SE.Cancel);
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(1, null, GameString.GetString("STAGE_ERROR_RANK"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int result) => {
				OnQuestConfirmComplete();
			});
			// A further close delegate is set right after the first; when it runs, it also
			// restores the dialog and places the tutorial finger on the first row at local
			// position (-170, 230).
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int result) => {
				OnQuestConfirmComplete();
			
				// チュートリアル
				Destroy(finger);
				finger = (GameObject)Instantiate(Resources.Load("Prefabs/Tutorial/Finger"));
				GameObject quest = stageQuest[0];
				finger.transform.parent = quest.transform;
				finger.transform.localPosition = new Vector3(-170, 230, -15.0f);

			});
			// During TOURNAMENT_OPEN this rank failure moves that tutorial to sub-step 1.
			Consts.TUTORIAL_ID id = EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId();
			if(id == Consts.TUTORIAL_ID.TOURNAMENT_OPEN)
			{
				EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress(Consts.TUTORIAL_ID.TOURNAMENT_OPEN, 1);
			}
			
		// Menuに行く前に、理不尽チェックを済ませる
		} else if ((int)error != 0) {
			
			// A nonzero device check ends in the FATAL scene, whatever the dialog returns.
			EL_Singleton<DialogManager>.GetInstance().InvokeCommonErrorDialog(
				1, (int)error, (int ret) => {
					EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
				}
			);
		} else {
			EL_Singleton<GameManager>.GetInstance().attmode=attmode;
			NetworkRequestManager.GetInstance().requestQuestStepData(current_quest_data, AbstractNetworkAction.userId, Deck.currentDeckNo, EL_Singleton<GameManager>.GetInstance().GetHelperVersion(), selectedHelperUserId, OnQuestStepDataComplete);
		}
		
	}
	
	/// <summary>
	/// Handles the quest step response: each named error code gets its own dialog, other negative
	/// codes offer retry or cancel, and any result of 0 or more stores the response in
	/// PlayersStatus and GameManager and hands the quest index to the owner.
	/// </summary>
	private void OnQuestStepDataComplete(int resultu, QuestStepData data, UserCardData helperLeaderCard,
        ArrayList _userDeckDataList, ArrayList _quiz,
		UserStatusData userStatusData, UserStatusData helpUserStatusData,
		bool isHelperFollow, bool isHelperFollower, List<DefenceQuestMemberData> questMember) {
		
		if (resultu == ERROR_SHORTAGE_ACTION) {
			
			EL_Singleton<SoundManager>.GetInstance().Play (SoundManager.SE.Cancel);
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			// The message is formatted with the player's crystal count; closing it goes to
			// OnStaminaDialogComplete, where result 1 sends the crystal request.
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(2, null, string.Format(GameString.GetString("STAGE_ERROR_MP"), EL_Singleton<PlayersStatus>.GetInstance().Crystal));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(OnStaminaDialogComplete);
			
		}
		else if (resultu == ERROR_DECK_COST_OVER) {
			
			EL_Singleton<SoundManager>.GetInstance().Play (SoundManager.SE.Cancel);
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(2, null, GameString.GetString("STAGE_ERROR_DECK_COST"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int result) => {
				if(result == 1)
				{
					EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.CARD_MAIN);
				}
				else
				{
					OnQuestConfirmComplete();
				}
			});
			
		} else if (resultu == ERROR_DEFENDER_INVALID_ENEMY) {
			
			EL_Singleton<SoundManager>.GetInstance().Play (SoundManager.SE.Cancel);
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(1, null, "Invalid Enemy.");
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int ret) => {
				// The owner receives the error code itself, and the window does not return to the
				// dialog.
				onCloseStageCompleteDelegate(resultu);
			});
			
		} else if (resultu < 0) {
			
			Debug.LogError("Fatal error:"+resultu);
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(2, resultu, (int _result) => {
				// Result 0 cancels back to the dialog; any other result repeats the same request
				// with the extra true argument.
				if(_result == 0)
				{
					OnQuestConfirmComplete();
					return;
				}
				NetworkRequestManager.GetInstance().requestQuestStepData(current_quest_data, AbstractNetworkAction.userId, Deck.currentDeckNo, EL_Singleton<GameManager>.GetInstance().GetHelperVersion(), selectedHelperUserId, OnQuestStepDataComplete, true);
			});
			
		} else {
			// On success, the player status from the response replaces the local one and per-quest
			// records are reset before the data is stored for the battle.
			PlayersStatus players = EL_Singleton<PlayersStatus>.GetInstance();
			players.SetUserStatusData(userStatusData, true);
			players.SetupLastExpData();
			players.saversIndex = -1;
			players.quizLog.Clear();
			
			// 2014/09/02-一時金庫-
			players.ResetPvnMySaveData();

			GameManager gameManager = EL_Singleton<GameManager>.GetInstance();
			gameManager.SetMainDeckNo(Deck.currentDeckNo);
			gameManager.SetCurrentQuestStepData(data);
			
			// Defender quests carry no helper, so every helper field is cleared; otherwise
			// helperLeaderCard and helpUserStatusData are dereferenced and must be present.
			if(EL_Singleton<GameManager>.GetInstance().IsDefender()) {
				gameManager.currentHelper = null;
				gameManager.currentHelperJSONObject = null;
				gameManager.currentHelpUserStatusData = null;
				gameManager.currentHelpUserStatusJSONObject = null;
			}
			else {
                gameManager.currentHelper = helperLeaderCard;
				gameManager.currentHelperJSONObject = helperLeaderCard.LastUserDeckJSONObject;
				gameManager.currentHelpUserStatusData = helpUserStatusData;
				gameManager.currentHelpUserStatusJSONObject = helpUserStatusData.LastUserStatusJSONObject;
			}
			// When PlayersStatus.currentStageId is 10, the helper card is dropped while its JSON
			// and user status stay stored.
			if(EL_Singleton<PlayersStatus>.GetInstance().currentStageId == 10){
				gameManager.currentHelper = null;
			}

			gameManager.SetUserDeckDataList(_userDeckDataList);
			gameManager.SetCurrentQuizDataList(_quiz);
			players.isSaverFollow = isHelperFollow ? 1 : 0;	//助っ人のフォロー状態をクライアント側に覚えさせときます。
			players.isSaverFollower = isHelperFollower ? 1 : 0;	//助っ人のフォロワー状態をクライアント側に覚えさせときます。
			
			StageData stageData = gameManager.GetCurrentStageData();
			players.SetStageId(stageData.id);
			current_quest_data.stageTitle = stageData.name;
			gameManager.SetCurrentQuestData(current_quest_data);
			
			// defenderはここで初期化
			gameManager.defenderTotalDamageNum = 0;
			
			// Defender quests continue in LoadDefenceMemberIcon, whose completion repeats the
			// remaining hand-off steps; the return keeps them from also running here.
			m_defQuestMemberList = questMember;
			if (gameManager.IsDefender()) {
				LoadDefenceMemberIcon();
				return;
			}
			// cheat
			gameManager.cheatPattern = GameManager.CheatPattern.None;
			if (CheatManager.GetInstance ( ) != null)
			{
				CheatManager.GetInstance ( ).SendLogListClear ( );
			}
			
			gameManager.SetGotoInGame(true); // must set before change scene none
			
			// Buffs are cleared and the deck and status saved before the owner is told which quest
			// starts.
			players.ClearBuffData();

			players.SaveMultiDeckData( );
			
			players.SaveAllPlayerStatus(false);
			
			if(onCloseStageCompleteDelegate != null ) {
				onCloseStageCompleteDelegate(current_quest_index);
			}
		}
	}
	
	/// <summary>
	/// Builds one icon path per defence member in list order and requests all the images at once.
	/// </summary>
	private void LoadDefenceMemberIcon() {
		List<string> iconPath = new List<string>();
		for(int i=0;i<m_defQuestMemberList.Count;i++) {
			iconPath.Add(Utils.GetCardIconPath(m_defQuestMemberList[i].imageName));
		}
		
		NetworkRequestManager.GetInstance().requestImagesByPath(iconPath, OnLoadDefenceMemberIconComplete);
	}
	
	/// <summary>
	/// On error, retry result 1 loads again and anything else goes to the FATAL scene. On success,
	/// texture i is paired with member i, then the same hand-off steps as the non-defender path of
	/// OnQuestStepDataComplete run.
	/// </summary>
	private void OnLoadDefenceMemberIconComplete(int result, Texture2D[] texList) {
		if(result < 0) {
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(2, result, (int ret) => {
				if(ret == 1) {
					LoadDefenceMemberIcon();
				}
				else {
					EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
				}
			});
			
			return;
		}
		
		List<CommonIconData> list = new List<CommonIconData>();
		for(int i=0;i<m_defQuestMemberList.Count;i++) {
			CommonIconData data = new CommonIconData();
			data.cardID = m_defQuestMemberList[i].cardID;
			data.attr = m_defQuestMemberList[i].cardAttr;
			data.image = texList[i];
			list.Add(data);
		}
		EL_Singleton<GameManager>.GetInstance().SetDefenceIconList(list);
		
		// cheat
		EL_Singleton<GameManager>.GetInstance().cheatPattern = GameManager.CheatPattern.None;
		if (CheatManager.GetInstance ( ) != null)
		{
			CheatManager.GetInstance ( ).SendLogListClear ( );
		}
		
		EL_Singleton<GameManager>.GetInstance().SetGotoInGame(true); // must set before change scene none
		
		EL_Singleton<PlayersStatus>.GetInstance().ClearBuffData();

		EL_Singleton<PlayersStatus>.GetInstance().SaveMultiDeckData( );

		EL_Singleton<PlayersStatus>.GetInstance().SaveAllPlayerStatus(false);
		
		if(onCloseStageCompleteDelegate != null ) {
			onCloseStageCompleteDelegate(current_quest_index);
		}
	}
	
	private void OnStaminaDialogComplete(int result) {
		// Result 1 sends the crystal request; any other result returns to the dialog.
		if (result == 1) { // 普通 0 , 1
			NetworkRequestManager.GetInstance().requestUsingCrystal(3, OnUsingCrystalComplete);
		} else {
			OnQuestConfirmComplete();
		}
	}
	
	/// <summary>
	/// ERROR_SHORTAGE_CRYSTAL offers the shop, and other negative results allow retry or cancel.
	/// Success stores the new status and, once the recovery dialog closes, sends the quest step
	/// request again with the same quest, deck, helper and mode. The state stays CONFIRM until a
	/// path ends in OnQuestConfirmComplete.
	/// </summary>
	private void OnUsingCrystalComplete(int result, UserStatusData userStatusData) {
		if (result == ERROR_SHORTAGE_CRYSTAL) {
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(2, null, GameString.GetString("STAGE_NO_CRYSTAL"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(OnShopDialogComplete);
		} else if (result < 0) {
			Debug.LogError("Fatal error:"+result);
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(2, result, (int _result) => {
				if(_result == 0)
				{
					OnQuestConfirmComplete();
					return;
				}
				NetworkRequestManager.GetInstance().requestUsingCrystal(3, OnUsingCrystalComplete);
			});
			
		} else {
			EL_Singleton<PlayersStatus>.GetInstance().SetUserStatusData(userStatusData, true);
			
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(1, null, GameString.GetString("STAGE_HEAL_MP"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int _result) => {
				EL_Singleton<GameManager>.GetInstance().attmode = attmode;
				NetworkRequestManager.GetInstance().requestQuestStepData(current_quest_data, AbstractNetworkAction.userId, Deck.currentDeckNo, EL_Singleton<GameManager>.GetInstance().GetHelperVersion(), selectedHelperUserId, OnQuestStepDataComplete);
			});
			// The recovery sound plays at once, while the dialog is still open.
			EL_Singleton<SoundManager>.GetInstance().Play (SoundManager.SE.Recovery);
		}
	}
	
	/// <summary>
	/// Result 1 opens the shop over the window, hiding the scroll view camera and the selected row
	/// until ShopManager's close callback. In every case the dialog state is restored at once,
	/// while the shop may still be open.
	/// </summary>
	private void OnShopDialogComplete(int result) {
		if(result == 1)
		{
			OnShopOpen();
			
			GameObject shopList = (GameObject)Instantiate(Resources.Load("Prefabs/Shop/ShopList"));
			shopList.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
			shopList.transform.localPosition = new Vector3(0.0f,0.0f,-450.0f);

			EL_Singleton<ShopManager>.GetInstance().Init(() => {
				OnShopClosed();
			});
		}
		
		OnQuestConfirmComplete();
	}
	
	/// <summary>
	/// Common return from any cancelled or failed start: back to DIALOG with the deck unlocked and
	/// the current mode's buttons enabled.
	/// </summary>
	private void OnQuestConfirmComplete() {
		state = STATE.DIALOG;
		Deck.lockDeck = false;
		SetEnable(true);
	}
	
	/// <summary>
	/// Plays the helper_select talk on the overlay camera, then restores the GUI camera and records
	/// BATTLE_1 sub-step 0 before running callback, so touch handling is set up only once the
	/// progress call reports back.
	/// </summary>
	private void OpenHelperSelectTutorial(Action callback) {
		EL_Singleton<EX2D_GUIController>.GetInstance().SetGUICamera(overlayCamera);
		
		GameObject tlk = (GameObject)Instantiate(Resources.Load("Prefabs/Talk/Talk"));
		tlk.transform.parent = transform;
		tlk.transform.localPosition = new Vector3(-2000f, -2000f, 0f);
		
		EL_Singleton<TalkManager>.GetInstance().Open("helper_select", gameObject, () => {
			EL_Singleton<EX2D_GUIController>.GetInstance().ResetGUICamera();
			EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress(Consts.TUTORIAL_ID.BATTLE_1, 0, () => {
				callback();
			}, true);
		}, true);
	}
	
	/// <summary>
	/// Hides the quest rows' camera and the selected row while the shop is open; OnShopClosed
	/// undoes both.
	/// </summary>
	private void OnShopOpen()
	{
		scrollViewCamera.enabled = false;
		
		stageQuest[current_quest_row].SetActive(false);
	}
	
	private void OnShopClosed()
	{
		scrollViewCamera.enabled = true;

		stageQuest[current_quest_row].SetActive(true);
	}
}
