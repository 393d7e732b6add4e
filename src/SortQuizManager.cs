/*
 * Runs one sorting quiz in which the four answers of a QuizData appear on shuffled buttons, and
 * the player must tap them into four slots in data order before a 20 second timer runs out. Update
 * drives an integer state machine (INIT, INVOKE, PRE, QUIZ, then COLLECT or INCOLLECT, OUT,
 * FINISH), while button handlers fill slots and judge the result. SetSortQuizInf must supply the
 * quiz before PRE reads it. Each outcome, a timeout included, is added to the quiz log and
 * treasure results and saved. Retiring sends the quiz log to the server, with retries through
 * network error dialogs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SortQuizManager : EL_Singleton<SortQuizManager>
{
    /// <summary>
    /// Indices 0 to 3 match the button names Answer1 to Answer4 that OnAnswerPressed maps back to
    /// an index.
    /// </summary>
    public GameObject[] answer = new GameObject[4];
    public SysFontText[] answerText = new SysFontText[4];
    public GameObject[] slot = new GameObject[4];
    public GameObject panel;
    public SysFontText questionText;
    public GameObject window;
    public GameObject slots;
    public GameObject seikai;
    public GameObject fuseikai;
    /// <summary>
    /// label[i] is the chip that flies from answer button i into the next free slot.
    /// </summary>
    public GameObject[] label = new GameObject[4];
    public exSprite cancelButton; 
    public SysFontText difficultyText;
    public SysFontText genreText;
    public GameObject timeBar;
    public SysFontText timeDidit;

    exSprite timeBarExSprite;

    /// <summary>
    /// True while answer button i has not been placed yet.
    /// </summary>
    bool[] active_slot = new bool[4];
    /// <summary>
    /// Holds, for each slot, the answer-data index placed there, or -1 while empty.
    /// </summary>
    int[] answerSort = new int[4];
    /// <summary>
    /// Button i shows quizData.answer[collectSort[i]].
    /// </summary>
    int[] collectSort = new int[4];

    /// <summary>
    /// Set as the panel starts leaving: true after a correct order, false after a wrong order or a
    /// timeout.
    /// </summary>
    public bool isCollect;

    QuizData quizData;
    /// <summary>
    /// time is the seconds left in the quiz; timeSpawn counts down the pauses between phases.
    /// </summary>
    float time;
    float timeSpawn;

    /// <summary>
    /// Next slot to fill, from 0; reaching 4 ends the answer.
    /// </summary>
    int currentSlot;

    public int state;
    /// <summary>
    /// Remembers the state that was active when the retire menu opened, so it can be restored.
    /// </summary>
    int state_bk;
    public const int STATE_INIT = 0;
    public const int STATE_INVOKE = 1;
    public const int STATE_QUIZ = 2;
    public const int STATE_PRE = 3;
    public const int STATE_COLLECT = 4;
    public const int STATE_INCOLLECT = 5;
    public const int STATE_OUT = 6;
    public const int STATE_FINISH = 7;
    public const int STATE_MENU = 8;
    public const int STATE_RETIRE = 9;

    GameObject retireMenu;

    enum CONNECT_MODE {
    	NONE = -1,
    	QUIZ = 0,
    	RETIRE = 1,
    }
    /// <summary>
    /// Tells the network error retry handler which request to repeat.
    /// </summary>
    CONNECT_MODE connectMode = CONNECT_MODE.NONE;
    static Dictionary<string, int> anr;
    /// <summary>
    /// Static, so the retry count is shared by every instance of this class.
    /// </summary>
    static int nerErrorCount = 0;


    /// <summary>
    /// Caches the time bar sprite, which Update writes during INIT and QUIZ.
    /// </summary>
    protected override void Initialize()
    {
        timeBarExSprite = timeBar.GetComponent<exSprite>();
    }

    /// <summary>
    /// Hides all panels, clears texts and slot markers, and returns the state machine to INIT.
    /// </summary>
    public void Init()
    {
        Utils.DeactivateChildren(panel, false);
        Utils.DeactivateChildren(window, false);
        Utils.DeactivateChildren(seikai, false);
        Utils.DeactivateChildren(fuseikai, false);
        state = STATE_INIT;

        for (int i = 0; i < 4; i++)
        {
            // Answer buttons are parked at x=800 and the slots at x=-800 so that Invoke can slide
            // both to x=0.
            answer[i].transform.localPosition = new Vector3(800, answer[i].transform.localPosition.y, answer[i].transform.localPosition.z);
            answerText[i].Text = string.Empty;
            active_slot[i] = true;
            Utils.DeactivateChildren(label[i], false);
        }

        slots.transform.localPosition = new Vector3(-800, slots.transform.localPosition.y, slots.transform.localPosition.z);
        questionText.Text = string.Empty;

        currentSlot = 0;
    }

    void Update()
    {
        switch (state)
        {
            case STATE_INIT:
                {
                    // A scale of 18.75 is the full bar and stands for the whole 20 seconds.
                    timeBarExSprite.width = 16f;
                    timeBar.transform.localScale = new Vector3(18.75f, 1, 1);

                    state = STATE_INVOKE;
                }
                break;
            case STATE_INVOKE:
                {
                    // Invoke starts the entry animations; PRE then waits 0.5 seconds before
                    // showing the question.
                    Invoke();
                    timeSpawn = 0.5f;
                    state = STATE_PRE;
                }
                break;
            case STATE_PRE:
                {
                    timeSpawn -= Time.deltaTime;
                    if (timeSpawn < 0)
                    {
                        // Reveals the question one character every 0.05 seconds; a 40-character
                        // text takes 2 seconds, with OnTextUpdate receiving values from 0 to 40.
                        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", quizData.text.Length, "time", quizData.text.Length * 0.05f, "easetype", iTween.EaseType.linear, "onupdate", "OnTextUpdate"));

                        for (int i = 0; i < 4; i++)
                        {
                            // Starts as [3,2,1,0]; the nested loop then swaps entry i with entries
                            // 1 to 3 on random coin flips.
                            collectSort[i] = 3 - i;
                            answerSort[i] = -1;
                        }

                        for (int i = 0; i < 4; i++)
                        {
                            for (int j = 1; j < 4; j++)
                            {
                                if (Random.Range(0, 2) == 0)
                                {
                                    int temp = collectSort[i];
                                    collectSort[i] = collectSort[j];
                                    collectSort[j] = temp;
                                }
                            }
                        }

                        for (int i = 0; i < 4; i++)
                        {
                            // With collectSort [2,0,3,1], button 0 shows answer 2, button 1 shows
                            // answer 0, and so on.
                            answerText[i].Text = quizData.answer[collectSort[i]];
                        }

                        time = 20f;
                        state = STATE_QUIZ;
                    }
                }
                break;
            case STATE_QUIZ:
                {
                    quizTime();

                    timeDidit.Text = time.ToString("f2");
                    timeBarExSprite.width = 16f;
                    // The bar shrinks in proportion to the time left; with 10 seconds left the
                    // scale is 10 / 20 * 18.75 = 9.375.
                    timeBar.transform.localScale = new Vector3(time / 20f * 18.75f, 1, 1);
                }
                break;	
            case STATE_COLLECT:
                {
                    // The answer handler set timeSpawn to 2, so the result shows for 2 seconds.
                    // timeSpawn is left below zero here, so OUT ends on the next frame.
                    timeSpawn -= Time.deltaTime;
                    if (timeSpawn < 0)
                    {
                        state = STATE_OUT;
                        panel.animation.Play("Out");
                        Utils.DeactivateChildren(window, false);
                        isCollect = true;
                    }
                }
                break;
            case STATE_INCOLLECT:
                {
                    timeSpawn -= Time.deltaTime;
                    if (timeSpawn < 0)
                    {
                        // INCOLLECT gives OUT a fresh 0.5 seconds before FINISH.
                        timeSpawn = 0.5f;
                        state = STATE_OUT;
                        panel.animation.Play("Out");
                        Utils.DeactivateChildren(window, false);
                        isCollect = false;
                    }
                }
                break;
            case STATE_OUT:
                {
                    timeSpawn -= Time.deltaTime;
                    if (timeSpawn < 0)
                    {
                        state = STATE_FINISH;
                    }
                }
                break;	
            case STATE_MENU:
                {
                    // The quiz timer keeps running while the retire menu is open, so opening the
                    // menu does not pause the countdown.
                    if(state_bk == STATE_QUIZ){
	                    quizTime();
	                }
                    RetireMenu rm = (RetireMenu)retireMenu.GetComponent("RetireMenu");
                    // 1 means retire and 0 means resume; any other value leaves the menu waiting
                    // for the next frame.
                    int ret = rm.CheckResult();
                    if (ret == 1) {
						state = STATE_RETIRE;	
						// Retiring removes the treasure box and returns to GUILD_MAIN in PVN mode
						// or AREA otherwise; the return skips the rest of Update.
						EL_Singleton<QuestManager>.GetInstance()
							.DestroyTreasureBox();	
						EL_Singleton<GameManager>.GetInstance().ChangeScene(EL_Singleton<GameManager>.GetInstance().GetQuestMode() == GameManager.QUEST_MODE.PVN? GameManager.SceneState.GUILD_MAIN :GameManager.SceneState.AREA);	
						return;
                    } else if(ret == 0) {
						// Resuming restores the saved state and removes the menu object.
						state = state_bk;		
						Object.Destroy(retireMenu);
						retireMenu = null;
                    }
                }
                break;                                              
        }
    }

    /// <summary>
    /// Counts the quiz timer down by the frame time and, at zero, treats the timeout as a wrong
    /// answer.
    /// </summary>
    void quizTime()
    {
        time -= Time.deltaTime;
        if (time < 0)
        {
            // Time is clamped to 0 so the readout and bar show empty, not a negative value.
            time = 0;
            state = STATE_INCOLLECT;
            Utils.DeactivateChildren(fuseikai, true);
            fuseikai.animation.Play();
            EL_Singleton<SoundManager>.GetInstance().
				Play(SoundManager.SE.NG ,-1);
            timeSpawn = 2f;
        	QuizLogData qld = new QuizLogData(AbstractNetworkAction.userId,
        	quizData.id, quizData.type, (int)quizData.genre, 0);
        	EL_Singleton<PlayersStatus>.GetInstance().quizLog.Add(qld);
			TreasureResultData trd = new TreasureResultData(EL_Singleton<QuestManager>
			.GetInstance().currentStep-1, 0);
			EL_Singleton<QuestManager>.GetInstance().treasureArrayList.Add(trd);
        	EL_Singleton<PlayersStatus>.GetInstance().SaveAllPlayerStatus();
            
            // When time runs out with the retire menu open, the dialog is force-closed; state is
            // already INCOLLECT, so Update stops polling the menu.
            if(retireMenu && EL_Singleton<DialogManager>.GetInstance() 
                && EL_Singleton<DialogManager>.GetInstance().GetDialog()){
                EL_Singleton<DialogManager>.GetInstance().GetDialog().ForceClose();
            }
        }
    }

    void OnTextUpdate(float val)
    {
        // The tween value is cast to int, truncating; at val 12.7 the first 12 characters are
        // shown.
        questionText.Text = quizData.text.Substring(0, (int)val);
    }

    public void SetSortQuizInf(QuizData _data)
    {
        quizData = _data;
        // Each "@@" marker becomes a line break before the text is measured for the reveal tween.
        quizData.text = quizData.text.Replace("@@", "\n");
    }

    void Invoke()
    {
        Utils.DeactivateChildren(panel, true);
        panel.animation.Play("In");
        Utils.DeactivateChildren(window, true);

        // The window opens by scaling y from 0 to 1 over 0.5 seconds.
        window.transform.localScale = new Vector3(1, 0, 1);
        iTween.ScaleTo(window.gameObject, iTween.Hash("y", 1, "time", 0.5f));

        for (int i = 0; i < 4; i++)
        {
            // Buttons slide in one after another, starting 0, 0.05, 0.1 and 0.15 seconds late.
            iTween.MoveTo(answer[i].gameObject, iTween.Hash("x", 0, "islocal", true, "time", 0.5f, "delay", 0.05f * i));
        }

        iTween.MoveTo(slots.gameObject, iTween.Hash("x", 0, "islocal", true, "time", 0.5f));
    }

    void OnCancelPressed(EX2D_Button _button)
    {
        // Cancel works only during QUIZ; it empties every slot, hides the labels, and undims and
        // re-enables all four buttons.
        if (state != STATE_QUIZ)
        {
            return;
        }

        for (int i = 0; i < 4; i++)
        {
            active_slot[i] = true;
            Utils.DeactivateChildren(label[i], false);
            answerSort[i] = -1;
            answer[i].GetComponent<exSprite>().color = new Color(1, 1, 1);
            answer[i].GetComponent<exSprite>().Commit();
            answer[i].GetComponent<EX2D_Button>().ButtonScaleAction = true;
            currentSlot = 0;
        }
    }

    /// <summary>
    /// Places the pressed button's answer in the next slot and judges the order once all four slots
    /// are filled.
    /// </summary>
    void OnAnswerPressed(EX2D_Button _button)
    {
        if (state != STATE_QUIZ)
        {
            return;
        }

        int answerKey = 0;

        // A button whose name matches none of these cases is treated as key 0.
        switch (_button.name)
        {
            case "Answer1": answerKey = 0; break;
            case "Answer2": answerKey = 1; break;
            case "Answer3": answerKey = 2; break;
            case "Answer4": answerKey = 3; break;
        }

        // Each button can fill only one slot until the slots are cleared by cancel.
        if (!active_slot[answerKey])
        {
            return;
        }

        // Per-slot offsets from each slot's world position: the outer slots sit 5 units lower, the
        // inner ones 3.
        Vector3[] relativePos = new Vector3[]{ 
            new Vector3(0, -5.0f, -10.0f),
            new Vector3(0, -3.0f, -10.0f),
            new Vector3(0, -3.0f, -10.0f),
            new Vector3(0, -5.0f, -10.0f)
        };

        active_slot[answerKey] = false;
        // Stores the answer-data index, not the button index; with collectSort [2,0,3,1], pressing
        // button 1 first puts 0 in slot 0.
        answerSort[currentSlot] = collectSort[answerKey];
        Utils.DeactivateChildren(label[answerKey], true);
        // The label starts at 0.7 scale at local (-185,0,-10) and tweens over 0.3 seconds to full
        // size at the slot.
        label[answerKey].transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
        label[answerKey].transform.localPosition = new Vector3(-185, 0, -10);
        iTween.ScaleTo(label[answerKey].gameObject, iTween.Hash("scale", Vector3.one, "time", 0.3f, "islocal", true));
        iTween.MoveTo(label[answerKey].gameObject, iTween.Hash("position", slot[currentSlot].transform.position + relativePos[currentSlot], "time", 0.3f,"easetype", iTween.EaseType.easeInOutQuad));
        // The used button is dimmed to half grey, its press scaling is turned off and its running
        // tween stopped, and its scale is reset to 1.
        answer[answerKey].GetComponent<exSprite>().color = new Color(0.5f, 0.5f, 0.5f);
        answer[answerKey].GetComponent<exSprite>().Commit();
        answer[answerKey].GetComponent<EX2D_Button>().ButtonScaleAction = false;
        iTween.Stop(answer[answerKey].gameObject);
        answer[answerKey].transform.localScale = new Vector3(1, 1, 1);

        currentSlot++;

        // The order is correct only if answerSort is [0,1,2,3]; with collectSort [2,0,3,1] that
        // requires pressing buttons 1, 3, 0 and 2.
        if (currentSlot == 4)
        {
            state = STATE_COLLECT;
            for (int i = 0; i < 4; i++)
            {
                if (answerSort[i] != i)
                {
                    state = STATE_INCOLLECT;
                    break;
                }
            }

            // On success, result 1 is logged and saved like a failure, then success effects play.
            if (state == STATE_COLLECT)
            {
                Utils.DeactivateChildren(seikai, true);
                seikai.animation.Play();
                EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.OK_1, -1);

                QuizLogData qld = new QuizLogData (AbstractNetworkAction.userId, quizData.id, quizData.type, (int)quizData.genre, 1);
                EL_Singleton<PlayersStatus>.GetInstance().quizLog.Add (qld);
                
				TreasureResultData trd = new TreasureResultData(EL_Singleton<QuestManager>
					.GetInstance().currentStep-1, 1);
				EL_Singleton<QuestManager>.GetInstance().treasureArrayList.Add(trd);
				EL_Singleton<PlayersStatus>.GetInstance().SaveAllPlayerStatus();

                for (int i = 0; i < 4; i++)
                {
                    // A PanelSweep effect is parented to each label at z -10 so it follows the
                    // label.
                    GameObject spawn = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Battle/Effect/PanelSweep"));
                    spawn.transform.parent = label[i].gameObject.transform;
                    spawn.transform.localPosition = new Vector3(0, 0, -10);
                }

                // The slots collapse vertically after 0.5 seconds, and the labels fly to world y
                // 2290 and shrink to zero, starting at 1.2, 1.3, 1.4 and 1.5 seconds.
                iTween.ScaleTo(slots.gameObject, iTween.Hash("y", 0, "time", 0.7f, "delay", 0.5f, "easetype", iTween.EaseType.easeInOutQuad));

                for (int i = 0; i < 4; i++)
                {
                    iTween.MoveTo(label[i].gameObject, iTween.Hash("position", new Vector3(0.0f, 2250.0f+40.0f, 0.0f), "time", 0.4f, "delay", 1.2f + 0.1 * i, "easetype", iTween.EaseType.easeInBack));
                    iTween.ScaleTo(label[i].gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.4f, "delay", 1.2f + 0.1 * i, "easetype", iTween.EaseType.easeInBack));
                }
            }
            else
            {
                // On failure, result 0 is logged and saved, as on a timeout.
                Utils.DeactivateChildren(fuseikai, true);
                fuseikai.animation.Play();
                EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.NG, -1);

                QuizLogData qld = new QuizLogData (AbstractNetworkAction.userId, quizData.id, quizData.type, (int)quizData.genre, 0);
                EL_Singleton<PlayersStatus>.GetInstance().quizLog.Add (qld);

				TreasureResultData trd = new TreasureResultData(EL_Singleton<QuestManager>
					.GetInstance().currentStep-1, 0);
				EL_Singleton<QuestManager>.GetInstance().treasureArrayList.Add(trd);
				EL_Singleton<PlayersStatus>.GetInstance().SaveAllPlayerStatus();

				        // Each label drops to local y -600 while spinning a full turn in a random
				        // direction; the slots follow 0.2 seconds later with a random 30 degree
				        // tilt.
				        iTween.MoveTo(label[0].gameObject, iTween.Hash("y", -600f, "time", 1.0f, "islocal", true, "easetype", iTween.EaseType.easeInExpo));
				        iTween.RotateAdd(label[0].gameObject, iTween.Hash("z", Random.Range(0, 2) == 0 ? -360.0f : 360.0f, "time", 1.0f, "islocal", true, "easetype", iTween.EaseType.easeInExpo));

				        iTween.MoveTo(label[1].gameObject, iTween.Hash("y", -600f, "time", 1.0f, "islocal", true, "easetype", iTween.EaseType.easeInExpo));
				        iTween.RotateAdd(label[1].gameObject, iTween.Hash("z", Random.Range(0, 2) == 0 ? -360.0f : 360.0f, "time", 1.0f, "islocal", true, "easetype", iTween.EaseType.easeInExpo));
	
				        iTween.MoveTo(label[2].gameObject, iTween.Hash("y", -600f, "time", 1.0f, "islocal", true, "easetype", iTween.EaseType.easeInExpo));
				        iTween.RotateAdd(label[2].gameObject, iTween.Hash("z", Random.Range(0, 2) == 0 ? -360.0f : 360.0f, "time", 1.0f, "islocal", true, "easetype", iTween.EaseType.easeInExpo));
	
				        iTween.MoveTo(label[3].gameObject, iTween.Hash("y", -600f, "time", 1.0f, "islocal", true, "easetype", iTween.EaseType.easeInExpo));
				        iTween.RotateAdd(label[3].gameObject, iTween.Hash("z", Random.Range(0, 2) == 0 ? -360.0f : 360.0f, "time", 1.0f, "islocal", true, "easetype", iTween.EaseType.easeInExpo));

		    	        iTween.MoveTo(slots.gameObject, iTween.Hash("y", -600.0f, "time", 1.0f, "delay", 0.2f, "islocal", true, "easetype", iTween.EaseType.easeInExpo));
		    	        iTween.RotateAdd(slots.gameObject, iTween.Hash("z", Random.Range(0, 2) == 0 ? -30.0f : 30.0f, "time", 1.0f, "delay", 0.2f, "islocal", true, "easetype", iTween.EaseType.easeInExpo));
            }

            // Both outcomes wait 2 seconds in COLLECT or INCOLLECT before Update moves to OUT.
            timeSpawn = 2f;
        }
    }

    public void OnMenuPressed()
    {
        // The menu opens only during QUIZ, so state_bk always holds STATE_QUIZ here; the menu is
        // created as a child at z -200.
        if (state != STATE_QUIZ)
        {
            return;
        }
        state_bk = state;
        state = STATE_MENU;

        retireMenu = (GameObject)Object.Instantiate(Resources.Load("Prefabs/System/RetireMenu"));
        retireMenu.transform.parent = transform;
        retireMenu.transform.localPosition = new Vector3(0.0f, 0.0f, -200.0f);
        retireMenu.GetComponent<RetireMenu>().Init();
    }

    /// <summary>
    /// Sends the quiz log as a retire result. connectMode is set first so the error handler repeats
    /// the same request; PVN and EVENT use their own requests, and all other modes use the battle
    /// log request.
    /// </summary>
    public void RetireQuest()
    {
		connectMode = CONNECT_MODE.RETIRE;
        switch (EL_Singleton<GameManager>.GetInstance().GetQuestMode())
        {
            default:
            	NetworkRequestManager.GetInstance()
            	.requestBattleLogSendResult(false, EL_Singleton<PlayersStatus>.GetInstance().quizLog, string.Empty, string.Empty, 0, new ArrayList(0),
				new NetworkRequestManager.BattleLogSendDelegate(DelegateRetire));

                break;
		    case GameManager.QUEST_MODE.PVN:
		    NetworkRequestManager.GetInstance()
				.requestPvnLogSendResult(false, EL_Singleton<PlayersStatus>.GetInstance().quizLog, string.Empty, string.Empty, 
				new ArrayList(0),	new NetworkRequestManager.PvnLogSendDelegate(DelegatePvnRetire));
				break;

		    case GameManager.QUEST_MODE.EVENT:
				NetworkRequestManager.GetInstance()
            		.requestEventDungeonLogSendResult(false, EL_Singleton<PlayersStatus>.GetInstance().quizLog, string.Empty, string.Empty, 0, new ArrayList(0),
					new NetworkRequestManager.BattleLogSendDelegate(DelegateRetire));
				break;
        }
    }

    /// <summary>
    /// Network callback for the battle and event requests; a negative result opens the error
    /// dialog, and any other result leaves the quest.
    /// </summary>
    void DelegateRetire(int result, RewardData _qReward, RewardData _sReward, RewardData _aReward, RewardData _tReward, RewardAdData adData, UserStatusData _user, ArrayList levelDataList)
    {
        // 通信結果によってリトライ
        if (result < 0)
        {
            Debug.LogError("Fatal error:");
            OpenNetworkErrorDialog(result);
            return;
        }
        // Marks the exit from the in-game flow before changing to GUILD_MAIN in PVN mode or AREA
        // otherwise.
        EL_Singleton<GameManager>.GetInstance().SetGotoOutGame(true);
        EL_Singleton<GameManager>.GetInstance().ChangeScene(EL_Singleton<GameManager>.GetInstance().GetQuestMode() == GameManager.QUEST_MODE.PVN? GameManager.SceneState.GUILD_MAIN :GameManager.SceneState.AREA);
    }

    /// <summary>
    /// PVN callback: the same error handling, but it always returns to GUILD_MAIN and does not call
    /// SetGotoOutGame.
    /// </summary>
    void DelegatePvnRetire(int result, RewardData _data, UserStatusData _usd,
	    PvnUserResultData _purd, ArrayList _list, ArrayList levelDataList, PvnEvResultData evResultData)
    {
        // 通信結果によってリトライ
        if (result < 0)
        {
            Debug.LogError("Fatal error:");
            OpenNetworkErrorDialog(result);
            return;
        }

        EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.GUILD_MAIN);
    }

    void OpenNetworkErrorDialog(int result)
    {
        // Closing the error dialog calls DelegateCloseNetworkErrorDialog with the button result.
        EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(1, result, DelegateCloseNetworkErrorDialog);
    }

    void DelegateCloseNetworkErrorDialog(int _result)
    {
		Debug.Log (string.Format("\n\n!!!SortQuizManager DelegateCloseNetworkErrorDialog({0})\n\n", connectMode));
        // The count is checked before it is incremented, so closes at counts 0 to 3 proceed, and
        // the fifth close reaches 4, resets the count and goes to FATAL.
        if(nerErrorCount > 3){
        	nerErrorCount = 0;
			EL_Singleton<GameManager>.GetInstance()
				.ChangeScene(GameManager.SceneState.FATAL);
        	return;
        }
        nerErrorCount++;
        // 通信リトライで終了
        if(_result == 1){
            switch(connectMode){
            // The QUIZ mode only logs an error and sends no request.
            case CONNECT_MODE.QUIZ:
            	Debug.LogError("request Additional Quiz in sort quiz, please tell this error to kenji sato or network team.");
            	break;
            case CONNECT_MODE.RETIRE:

				// Repeats the same mode-to-request mapping as RetireQuest, with the same
				// callbacks.
				switch(EL_Singleton<GameManager>.GetInstance().GetQuestMode()){
				default:
	            	NetworkRequestManager.GetInstance()
	            		.requestBattleLogSendResult(false, EL_Singleton<PlayersStatus>.GetInstance().quizLog, string.Empty,
						string.Empty, 0, new ArrayList(0),
						new NetworkRequestManager.BattleLogSendDelegate(DelegateRetire));
					break;
			    case GameManager.QUEST_MODE.PVN:
			    NetworkRequestManager.GetInstance()
					.requestPvnLogSendResult(false, EL_Singleton<PlayersStatus>.GetInstance().quizLog, string.Empty, string.Empty, 
					new ArrayList(0),	new NetworkRequestManager.PvnLogSendDelegate(DelegatePvnRetire));
					break;
			    case GameManager.QUEST_MODE.EVENT:
					NetworkRequestManager.GetInstance()
	            		.requestEventDungeonLogSendResult(false, EL_Singleton<PlayersStatus>.GetInstance().quizLog, string.Empty, string.Empty, 0, new ArrayList(0),
						new NetworkRequestManager.BattleLogSendDelegate(DelegateRetire));
					break;
        	    }
				break;
            }
        // 通信中止で終了
        }else if(_result == 0){
            EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
        }

    }
}
