/*
 * Pages through a guild event ranking history ten rows at a time, fetching the rows and one banner
 * image per row from the network. initialize builds a fixed pool of ten row objects and requests
 * page 1. Each load runs the history request, then the banner request, then the stored completion
 * callback, and any network failure opens a retry-or-cancel dialog. A page change slides the
 * current rows off to one side in a staggered sequence, refills the pool with the new page, then
 * slides the rows in from the other side. m_state keeps loads from overlapping, and m_touchBlock
 * ignores input while a load or animation runs.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GuildEventRankHistory : MonoBehaviour
{
    public delegate void DelegateLoadComplete(bool isSuccess);
    private delegate void DelegateLoadHistoryComplete();
    private delegate void DelegateLoadImageComplete();
    private delegate void DelegateObjectMoveComplete();
    private delegate void ReqMoveObj(GameObject obj, bool lr, bool isDelegate);

    private enum State
    {
        INIT,
        LOAD,
        LOAD_END,
        MAIN,
        ERROR
    }
    public enum Type
    {
        MAIN_MENU,
        RANKING
    }
    /// <summary>
    /// Arguments for one staggered run of seqMoveObject, bundled into one value because the
    /// coroutine is started by name with a single argument.
    /// </summary>
    private struct SeqMoveParam
    {
        public bool lr;
        public ReqMoveObj action;
        public float time;
        public int count;
    }

    [SerializeField] private EX2D_Button m_backButton;
    [SerializeField] private EX2D_Button m_arrowRButton;
    [SerializeField] private EX2D_Button m_arrowLButton;
    [SerializeField] private SysFontText m_pageText;
    [SerializeField] private GameObject m_transCtrl;

    [SerializeField] private exSpriteFont m_errorText;   // エラーメッセージ

    private DelegateLoadComplete m_delegateLoadComplete;
    private DelegateLoadImageComplete m_delegateLoadImageComplete;
    private DelegateLoadHistoryComplete m_delegateLoadHistoryComplete;
    private DelegateObjectMoveComplete m_delegateObjMoveComplete;

    private State m_state;
    private Type m_type;
    private bool m_touchBlock;
    /// <summary>
    /// m_loadPage and m_loadNum are kept so that a retry after a failed request repeats the same
    /// page.
    /// </summary>
    private int m_loadPage;
    private int m_loadNum;
    /// <summary>
    /// Resting y of the scrolled container; setupHistoryData restores it so each new page starts at
    /// the top.
    /// </summary>
    private float m_baseSwipePosY;

    private int m_maxPage;
    private int m_curPage;
    private int m_addPage;
    /// <summary>
    /// True when moving to a later page, or by zero pages; old rows then leave to the left and new
    /// rows come in from the right.
    /// </summary>
    private bool m_moveRight;

    private string[] m_bannerPath;
    private Texture2D[] m_bannerImages;
    private List<PvnEventHistoryData> m_historyData;
    /// <summary>
    /// Row count of the previous page, used to animate out exactly the rows that were on screen.
    /// </summary>
    private int m_prevCount;
    private GuildEventRankHistoryObj[] m_historyObj = new GuildEventRankHistoryObj[OBJ_MAX];
    private static readonly int OBJ_MAX = 10;
    private static readonly float OBJ_BASE_Y = 200.0f;
    private static readonly float OBJ_OFFSET_Y = 144.0f;
    private static readonly float OBJ_MOVE_TIME = 0.2f;

    /// <summary>
    /// delegateLoadHistory later shows or hides this message after each load, depending on whether
    /// the data came back enabled.
    /// </summary>
    void Awake()
    {
        // エラーメッセージの表示はデフォルトで消しておく
        m_errorText.gameObject.SetActive(true);
        m_errorText.text = GameString.GetString("PVN_EV_RANKING_DOWN_MESSAGE");
        m_errorText.gameObject.SetActive(false);
    }
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public bool isLoading()
    {
        return (m_state == State.LOAD);
    }

    public bool isError()
    {
        return (m_state == State.ERROR);
    }

    public void initialize(Type type)
    {
        m_type = type;
        m_state = State.INIT;
        m_curPage = 1;
        // Captured before any swipe so every later page can reset to it.
        m_baseSwipePosY = m_transCtrl.transform.localPosition.y;
        setPageButton(false);
        // Input stays blocked until the first page has finished sliding in.
        m_touchBlock = true;

        for (int i = 0; i < OBJ_MAX; i++)
        {
            GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Guild/GuildEventHistoryObj"));
            
            m_historyObj[i] = (GuildEventRankHistoryObj)obj.GetComponent(typeof(GuildEventRankHistoryObj));

            Vector3 pos = m_historyObj[i].transform.localPosition;
            obj.transform.parent = m_transCtrl.gameObject.transform;
            // Rows stack downward 144 units apart, starting 200 above the container origin;
            // setPosLR then parks each one 1000 units to the right until it is animated in.
            m_historyObj[i].transform.localPosition = new Vector3(pos.x, pos.y - OBJ_OFFSET_Y * i + OBJ_BASE_Y, pos.z);
            m_historyObj[i].setPosLR(true);
        }

        // On success delegateLocalRequestPage calls sceneStart; on failure it switches to the
        // fatal scene.
        requestLoad(1, new DelegateLoadComplete(delegateLocalRequestPage));
    }

    public void requestLoad(int pageNo, DelegateLoadComplete _delegate)
    {
        // A request made while another is in flight is dropped, and its callback is never called.
        if (m_state == State.LOAD)
        {
            return;
        }
        m_delegateLoadComplete = _delegate;
        loadPage(pageNo, OBJ_MAX, new DelegateLoadHistoryComplete(loadPageComplete));
    }

    public void sceneStart()
    {
        m_state = State.MAIN;
        setupHistoryData();
        reqMoveObjAll(true, new ReqMoveObj(reqAppearObj), m_historyData.Count, new DelegateObjectMoveComplete(delegateMoveAllObject));
    }

    private void pageMove(int addPage)
    {
        m_moveRight = (addPage < 0) ? false : true;
        m_addPage = addPage;
        requestLoad(m_curPage + addPage, new DelegateLoadComplete(reqPageMove));
    }

    private void reqPageMove(bool isSuccess)
    {
        if (!isSuccess)
        {
            GameManager.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
        }
        else
        {
            // Only the previous page's row count is animated out. m_historyData already holds the
            // new page at this point, but the rows keep their old textures and text until
            // setupHistoryData runs in pageDisappearComplete.
            reqMoveObjAll(!m_moveRight, new ReqMoveObj(reqDisappearObj), m_prevCount, new DelegateObjectMoveComplete(pageDisappearComplete));
        }
    }

    private void pageDisappearComplete()
    {
        // In the paging path, state returns to MAIN only here, so loadPage refuses further
        // requests until the old rows have left.
        m_state = State.MAIN;
        m_curPage += m_addPage;

        setupHistoryData();
        reqMoveObjAll(m_moveRight, new ReqMoveObj(reqAppearObj), m_historyData.Count, new DelegateObjectMoveComplete(pageAppearComplete));
    }

    private void pageAppearComplete()
    {
        m_touchBlock = false;
        EX2D_SwipeController.SetEnable(true, gameObject);
    }

    private void setupHistoryData()
    {
        for (int i = 0; i < OBJ_MAX; i++)
        {
            // Rows beyond the data count are hidden, so a page with rank-filtered entries shows
            // fewer than ten rows.
            if (i < m_historyData.Count)
            {
                m_historyObj[i].gameObject.SetActive(true);
                m_historyObj[i].setData(m_bannerImages[i], m_historyData[i].pvnEventDate, m_historyData[i].point, m_historyData[i].rank);
                // Parked to the right; reqAppearObj sets the real starting side before tweening
                // the row to x 0.
                m_historyObj[i].transform.localPosition = new Vector3(transform.position.x + 1000.0f, m_historyObj[i].transform.localPosition.y, m_historyObj[i].transform.localPosition.z);
            }
            else
            {
                m_historyObj[i].gameObject.SetActive(false);
                m_historyObj[i].setPosLR(true);
            }
        }

        m_arrowLButton.gameObject.SetActive(m_curPage > 1);
        m_arrowLButton.ButtonEnable = (m_curPage > 1);
        m_arrowRButton.gameObject.SetActive(m_curPage < m_maxPage);
        m_arrowRButton.ButtonEnable = (m_curPage < m_maxPage);
        m_pageText.Text = m_curPage + "/" + m_maxPage;
        m_transCtrl.transform.localPosition = new Vector3(m_transCtrl.transform.localPosition.x, m_baseSwipePosY, m_transCtrl.transform.localPosition.z);

        float posMax = m_transCtrl.transform.localPosition.y;
        // Extends the scroll range for long pages: 10 rows give 144 * 5 + 160 = 880 units and 5
        // rows give 160. 3 rows give -288, which Mathf.Max turns into no scrolling.
        float addPos = OBJ_OFFSET_Y * (m_historyData.Count - 5) + ((m_historyData.Count < 5) ? 0.0f : 160.0f);
        EX2D_SwipeController.SetSwipeInfo(new EX2D_SwipeController.SwipeInfo()
        {
            target = m_transCtrl,
            pos_min = new Vector2(0.0f, posMax),
            pos_max = new Vector2(0.0f, Mathf.Max(posMax, posMax + addPos))
        });

        EX2D_SwipeController.SetEnable(true, gameObject);
    }

    private void reqMoveObjAll(bool lr, ReqMoveObj _action, int count, DelegateObjectMoveComplete _delegate = null)
    {
        m_delegateObjMoveComplete = _delegate;
        // With nothing to animate, the completion callback runs at once, so the page flow still
        // advances on an empty page.
        if (count <= 0)
        {
            objectMoveComplete();
            return;
        }

        SeqMoveParam param = new SeqMoveParam();
        param.lr = lr;
        param.action = _action;
        param.time = 0.02f;
        param.count = count;

        StartCoroutine("seqMoveObject", param);
    }

    private IEnumerator seqMoveObject(SeqMoveParam param)
    {
        for (int i = 0; i < param.count; i++)
        {
            // Only the last row reports completion, so the whole move counts as finished when its
            // tween ends. With ten rows and a 0.02 s stagger, that row starts at 0.18 s and ends
            // at about 0.38 s.
            param.action.Invoke(m_historyObj[i].gameObject, param.lr, (i == (param.count - 1)));
            yield return new WaitForSeconds(param.time);
        }
    }

    private void reqAppearObj(GameObject obj, bool fromRight, bool isDelegate)
    {
        // Convert.ToInt32(b) * 2 - 1 maps true to +1 and false to -1, so the row starts 1000 units
        // right or left of the parent's world x and then tweens to local x 0.
        obj.transform.localPosition = new Vector3(transform.position.x + (Convert.ToInt32(fromRight) * 2 - 1) * 1000.0f, obj.transform.localPosition.y, obj.transform.localPosition.z);
        if (isDelegate)
        {
            // iTween calls objectMoveComplete by name on this object, so that method name must
            // stay in step with the string.
            iTween.MoveTo(obj, iTween.Hash(
                "x", 0.0f,
                "islocal", true,
                "time", OBJ_MOVE_TIME,
                "oncomplete", "objectMoveComplete",
                "oncompletetarget", gameObject,
                "easeType", iTween.EaseType.linear
                ));
        }
        else
        {
            iTween.MoveTo(obj, iTween.Hash(
                "x", 0.0f,
                "islocal", true,
                "time", OBJ_MOVE_TIME,
                "easeType", iTween.EaseType.linear
                ));
        }
    }

    private void reqDisappearObj(GameObject obj, bool toRight, bool isDelegate)
    {
        if (isDelegate)
        {
            iTween.MoveTo(obj, iTween.Hash(
                "x", transform.position.x + (Convert.ToInt32(toRight) * 2 - 1) * 1000.0f,
                "islocal", true,
                "time", OBJ_MOVE_TIME,
                "oncomplete", "objectMoveComplete",
                "oncompletetarget", gameObject,
                "easeType", iTween.EaseType.linear
                ));
        }
        else
        {
            iTween.MoveTo(obj, iTween.Hash(
                "x", transform.position.x + (Convert.ToInt32(toRight) * 2 - 1) * 1000.0f,
                "islocal", true,
                "time", OBJ_MOVE_TIME,
                "easeType", iTween.EaseType.linear
                ));
        }
    }

    private void objectMoveComplete()
    {
        if (m_delegateObjMoveComplete != null)
        {
            m_delegateObjMoveComplete();
        }
    }

    private void setPageButton(bool isEnable)
    {
        m_arrowRButton.gameObject.SetActive(isEnable);
        m_arrowRButton.ButtonEnable = isEnable;
        m_arrowLButton.gameObject.SetActive(isEnable);
        m_arrowLButton.ButtonEnable = isEnable;
    }

    private void createHistoryList(List<PvnEventHistoryData> historyList)
    {
        // Counted before the list is replaced, so reqPageMove can animate out the rows of the
        // previous page.
        m_prevCount = (m_historyData != null) ? m_historyData.Count : 0;
        m_historyData = new List<PvnEventHistoryData>();

        for (int i = 0; i < historyList.Count; i++)
        {
            // Entries with rank 0 are dropped, so banner and row indices follow the filtered list
            // rather than the raw response.
            if(historyList[i].rank != 0)
            {
                m_historyData.Add(historyList[i]);
            }
        }
    }

    /*
     * イベント
     */
    private void OnPressedBack(EX2D_Button button)
    {
        // One gate shared by the back button and both arrows; it is cleared only when a page
        // finishes sliding in.
        if (m_touchBlock == true)
        {
            return;
        }
        m_touchBlock = true;

        EX2D_SwipeController.SetEnable(false, gameObject);
        if (m_type == Type.MAIN_MENU)
        {
            GameManager.GetInstance().ChangeScene(GameManager.SceneState.GUILD_MAIN);
        }
        else
        {
            // Outside the main menu, this loads daily ranking page 1, then its images, then
            // switches the guild scene.
            GuildManager.GetInstance().loadRankingData(GuildManager.RankingType.DAILY, 1, delegateLoadRankingDataComplete);
        }
    }

    private void OnPressedArrowR(EX2D_Button button)
    {
        if (m_touchBlock == true)
        {
            return;
        }
        m_touchBlock = true;

        EX2D_SwipeController.SetEnable(false, gameObject);
        pageMove(1);
    }

    private void OnPressedArrowL(EX2D_Button button)
    {
        if (m_touchBlock == true)
        {
            return;
        }
        m_touchBlock = true;

        EX2D_SwipeController.SetEnable(false, gameObject);
        pageMove(-1);
    }

    /*
     * ページ読み込み
     */
    private void loadPage(int pageNo, int num = 10, DelegateLoadHistoryComplete _delegate = null)
    {
        // LOAD_END and ERROR reject a load as well as LOAD; LOAD_END lasts from a finished load
        // until sceneStart or pageDisappearComplete sets MAIN.
        if (m_state != State.MAIN && m_state != State.INIT)
        {
            return;
        }

        m_state = State.LOAD;
        m_loadPage = pageNo;
        m_loadNum = num;
        m_delegateLoadHistoryComplete = _delegate;
        loadPageExec();
    }

    private void loadPageExec()
    {
        NetworkRequestManager.GetInstance().requestPvnEventHistory(m_loadPage, m_loadNum, delegateLoadHistory);
    }

    /*
     * バナーイメージ読み込み
     */
    private void loadBannerImage(List<PvnEventHistoryData> history, DelegateLoadImageComplete _delegate)
    {
        m_delegateLoadImageComplete = _delegate;

        // With no rows there is no image request: both callbacks run at once and m_bannerImages is
        // null, which setupHistoryData never indexes when the count is zero.
        if ((history == null) || (history.Count <= 0))
        {
            m_bannerImages = null;
            if (m_delegateLoadImageComplete != null)
            {
                m_delegateLoadImageComplete();
            }
            if (m_delegateLoadComplete != null)
            {
                m_delegateLoadComplete(true);
            }
            return;
        }

        m_bannerPath = new string[history.Count];

        for (int i = 0; i < history.Count; i++)
        {
            // One path per filtered row, so the returned textures line up with m_historyData by
            // index.
            m_bannerPath[i] = "/pvn/banner/" + history[i].bannerImg + ".png";
        }

        loadBannerImageExec();
    }

    private void loadBannerImageExec()
    {
        NetworkRequestManager.GetInstance().requestImagesByPath(m_bannerPath, delegateLoadBanner, 0);
    }

    /*
     * 通信
     */
    private void delegateLoadHistory(int status, bool isEnable, int totalRecords, List<PvnEventHistoryData> historyList)
    {
        if (status < 0)
        {
            // Cancel (result 0) marks the view as failed and reports false; any other answer
            // re-sends the same page request.
            DialogManager.GetInstance().InvokeNetworkErrorDialog(DialogManager.NetworkErrorType.RETRY_CANCEL, status, (_result) =>
            {
                if (_result == 0)
                {
                    m_state = State.ERROR;
                    if (null != m_delegateLoadComplete)
                    {
                        m_delegateLoadComplete(false);
                    }
                }
                else
                {
                    loadPageExec();
                }
            });
            return;
        }

        if (isEnable == false)
        {
            // Disabled data is treated as an empty page: one total page, and the error message is
            // shown.
            totalRecords = 0;
            historyList = null;
        }

        // 20 records give 2 pages, so an exact multiple of ten adds no empty last
        // page. No records still gives one page.
        m_maxPage = ((totalRecords - 1) / OBJ_MAX) + 1;

        // エラー表示
        m_errorText.gameObject.SetActive(!isEnable);

        if (historyList == null)
        {
            m_historyData = new List<PvnEventHistoryData>();
        }
        else
        {
            createHistoryList(historyList);
        }
        if (null != m_delegateLoadHistoryComplete)
        {
            m_delegateLoadHistoryComplete();
        }
    }

    private void delegateLoadBanner(int result, Texture2D[] textureArray)
    {
        // Same retry-or-cancel handling as the history request, except that a retry re-sends the
        // stored banner paths.
        if (result < 0)
        {
            DialogManager.GetInstance().InvokeNetworkErrorDialog(DialogManager.NetworkErrorType.RETRY_CANCEL, result, (_result) =>
            {
                if (_result == 0)
                {
                    m_state = State.ERROR;
                    if (null != m_delegateLoadComplete)
                    {
                        m_delegateLoadComplete(false);
                    }
                }
                else
                {
                    loadBannerImageExec();
                }
            });
            return;
        }
        // The textures are stored before the callbacks run, so setupHistoryData can read them.
        m_bannerImages = textureArray;
        if (m_delegateLoadImageComplete != null)
        {
            m_delegateLoadImageComplete();
        }
        if (m_delegateLoadComplete != null)
        {
            m_delegateLoadComplete(true);
        }
    }

    /*
     * デリゲート
     */
    private void delegateLocalRequestPage(bool isSuccess)
    {
        if (!isSuccess)
        {
            GameManager.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
        }
        else
        {
            sceneStart();
        }
    }

    private void delegateMoveAllObject()
    {
        m_touchBlock = false;
    }

    private void loadPageComplete()
    {
        loadBannerImage(m_historyData, loadImageComplete);
    }

    private void loadImageComplete()
    {
        // loadImageComplete runs before m_delegateLoadComplete in both banner paths, so the view
        // is out of LOAD by the time the page callback fires.
        m_state = State.LOAD_END;
    }

    private void delegateLoadRankingDataComplete()
    {
        GuildManager.GetInstance().loadRankingImg(delegateLoadRankingImageComplete);
    }

    private void delegateLoadRankingImageComplete()
    {
        GuildManager.GetInstance().ChangeScene(GuildManager.SCENE.EVENT_RANKING, false);
    }

}
