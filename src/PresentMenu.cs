/*
 * Shows one page of the player's presents as a scrolling list and sends accept requests for one
 * present, for a type-7 random present, or for every present on the page. The state field gates
 * input: MAIN allows presses, and REQ is set while a request runs. REQ is cleared only after the
 * page list is fetched again and rebuilt. Each accept reply becomes a RESULT value, which picks
 * the sound and dialog shown before BuildPage redraws the page. Force_Guid.gift_step advances when
 * the menu opens and when everything is collected.
 */
using UnityEngine;
using System.Collections;

public class PresentMenu : MonoBehaviour
{
    private const int ERROR_CARD = 2; // 持ち上限
    private const int ERROR_CRYSTAL = 3; // クリスタル上限
    private const int RECEIVE_ALL = 1;   // 全部受け取り
    private const int RECEIVE_SINGLE = 2; //受け取り時

    /// <summary>
    /// MAIN accepts button presses; REQ blocks them while a request is pending.
    /// </summary>
    public enum STATE{
        MAIN,
        REQ
    }

    /// <summary>
    /// Records which accept path sent the last request; it picks the success dialog and whether
    /// BuildPage keeps the scroll position.
    /// </summary>
    public enum TYPE{
		NORMAL,
        COLLECTIVE,   // 全部受け取り
        RANDOMPRESENT, // 引き換えカードの時
    }

    /// <summary>
    /// Outcome of an accept request, derived in OnPresentAcceptComplete from the per-present status
    /// codes.
    /// </summary>
    private enum RESULT{
        SUCCESS,
        ERROR_CRYSTAL,
        ERROR_CARD,
        ERROR_MULTI,  // 複数受け取りの時
        ERROR_ALL,
    }

    private STATE state;

    [SerializeField]
    private GameObject obj_page;

    [SerializeField]
    private SysFontText text_page;

    [SerializeField]
    private GameObject obj_arrow_l;

    [SerializeField]
    private GameObject obj_arrow_r;

    [SerializeField]
    private GameObject obj_arrow_top;

    [SerializeField]
    private GameObject obj_arrow_end;

    [SerializeField]
    private GameObject swipe_target;

    [SerializeField]
	private GameObject obj_collective_button;

    [SerializeField]
	private GameObject obj_not_found;

    /// <summary>
    /// Row objects of the current page; each BuildPage destroys and recreates them.
    /// </summary>
    private GameObject[] obj_list;
    private int page_now = 1;

    /// <summary>
    /// Local y of the first row; each later row sits lower by the heights of the rows above it plus
    /// list_line_height.
    /// </summary>
    public float list_default_y = 120;
    public float list_line_height = 5;
    /// <summary>
    /// Added to the total list height to get the furthest scroll; e.g. a list 500 high scrolls up
    /// to 160, while one 200 high gives -140, clamped to 0, so it cannot scroll.
    /// </summary>
    public float swipe_max_y_offset = -340;

    private TYPE type;

    private ArrayList presentAcceptList;

    /// <summary>
    /// Ids of the last accept request, kept so the retry after a network error resends the same
    /// ones.
    /// </summary>
    private int[] present_array;

	/// <summary>
	/// This menu's own copies of GameManager's present textures, destroyed on each rebuild and on
	/// destroy.
	/// </summary>
	private System.Collections.Generic.List<Texture2D> present_texture;

	/// <summary>
	/// Set to RECEIVE_ALL or RECEIVE_SINGLE before each accept request; being static, it keeps the
	/// last value beyond this instance.
	/// </summary>
	public static int present_receive_mode;

    /// <summary>
    /// Unregisters this menu from GameManager and frees the texture copies.
    /// </summary>
    void OnDestroy(){
        EL_Singleton<GameManager>.GetInstance().SetNowPresentMenu(null);
		Utils.DestroyTexture(ref present_texture);
    }

    void Start(){
		this.BuildPage();
		// Tutorial step 3: replaces the guide finger with one placed on this menu and moves on to
		// step 4.
		if (Force_Guid.gift_step == 3) {
			Destroy(GameObject.Find("Finger(Clone)"));
			Force_Guid.load_finger (GameObject.Find ("PresentMenu(Clone)").transform, new Vector3(-1.855438f, 143.6169f, -468.7588f), new Vector3(0, 180, 180), 7, new Vector3(0, 0, 0));
			Force_Guid.gift_step = 4;
		}
        EL_Singleton<GameManager>.GetInstance().SetNowPresentMenu(this);
    }

	private void BuildPage(bool isPageButton = false){

        if(obj_list != null){
            for(int i=0;i<obj_list.Length;i++){
                Destroy(obj_list[i]);
                obj_list[i] = null;
            }
        }

        ArrayList presentList = EL_Singleton<GameManager>.GetInstance().GetPresentList();
        int page_max = EL_Singleton<GameManager>.GetInstance().GetPresentPageMax();

		// Each texture is cloned so that this menu can destroy its copies without touching
		// GameManager's list. Row i uses texture i, so the texture list must be at least as long
		// as the present list.
		System.Collections.Generic.List<Texture2D> _presetTex = EL_Singleton<GameManager>.GetInstance().GetPresentTexture();
		Utils.DestroyTexture( ref present_texture);
		present_texture = new System.Collections.Generic.List<Texture2D>();
        foreach(Texture2D _tex in _presetTex){
        	present_texture.Add((Texture2D)Instantiate( _tex ));
        }

        obj_list = new GameObject[presentList.Count];

        float list_height = 0;
        for(int i=0;i<presentList.Count;i++){
            obj_list[i] = (GameObject)Instantiate(Resources.Load("Prefabs/Present/PresentList"));
            obj_list[i].transform.parent = swipe_target.gameObject.transform;
            // E.g. with list_default_y 120, rows 100 high and a gap of 5, the rows land at y 120,
            // 15 and -90.
            obj_list[i].transform.localPosition = new Vector3(0,list_default_y-list_height,-1);
            PresentData _data = (PresentData)presentList[i];
            // Type 7 rows are random presents, and their presses go to OnPressedRandomPresent.
            if(_data.type == 7){
                obj_list[i].GetComponent<PresentList>().Setup(
                    i,
                    _data,
					present_texture[i],
                    this.OnPressedRandomPresent
                ); 
            }else{
                obj_list[i].GetComponent<PresentList>().Setup(
                    i,
                    _data,
					present_texture[i],
                    this.OnPressedList
                );                
            }
            list_height += obj_list[i].GetComponent<PresentList>().GetHeight();
            list_height += list_line_height;
        }

        // With an empty list, only the not-found message is shown.
        obj_collective_button.SetActive(presentList.Count>0);
        obj_not_found.SetActive(presentList.Count<=0);
        obj_page.SetActive(presentList.Count>0);

        text_page.Text = page_now + "/" + page_max;
        obj_arrow_l.SetActive(page_now > 1);
        obj_arrow_r.SetActive(page_now < page_max);
        obj_arrow_top.SetActive(page_now > 1);
        obj_arrow_end.SetActive(page_now < page_max);
        Vector3 _targetPos = swipe_target.transform.localPosition;
        // When a rebuild is not a page move and type is NORMAL, the current scroll is kept but
        // pulled back if it is past the new maximum. Page moves and the collective and random
        // paths reset it to the top.
        if(!isPageButton && type == TYPE.NORMAL){
            if(_targetPos.y > list_height + swipe_max_y_offset){
                _targetPos.y = Mathf.Max(0,list_height + swipe_max_y_offset);
            }
        }else{
            _targetPos.y = 0;
        }
        swipe_target.transform.localPosition = _targetPos;

        // Tells the swipe controller which object to move and how far it may scroll.
        EX2D_SwipeController.SetSwipeInfo(new EX2D_SwipeController.SwipeInfo(){
            target = swipe_target,
            pos_max = new Vector2(0,Mathf.Max(0,list_height + swipe_max_y_offset))
        });

    }

	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// Unlike the list press, this path does not check state.
    /// </summary>
    public void OnPressedRandomPresentFromDialog(PresentData data){
        present_receive_mode = RECEIVE_SINGLE;       
        GetRandomPresent(data);
    }

    private void OnPressedRandomPresent(int id,PresentData data){
        if(state != STATE.MAIN){return;}
        present_receive_mode = RECEIVE_SINGLE;       
        GetRandomPresent(data);
    }

    private void GetRandomPresent(PresentData data){
        
        // The present is stored in GameManager because AcceptComplete later reads its rpText for
        // the result dialog.
        EL_Singleton<GameManager>.GetInstance().SetRecevicedPresentData(data);
        EL_Singleton<GameManager>.GetInstance().SetRandomPresentTexture(null);
        type = TYPE.RANDOMPRESENT;
        state = STATE.REQ;
        present_array = new int[]{data.id};

		string[] paths = new string[]{ data.rpiconPath };
		// The accept request is sent from this image callback, so it waits until the icon download
		// finishes.
		NetworkRequestManager.GetInstance().requestImagesByPath( paths, this.DelegateRandomPresentTexture, 0);

        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Decide,-1);

    }

	/// <summary>
	/// Runs whether or not the icon arrives; a failure only logs and leaves the random-present
	/// texture null, and the accept request is sent either way.
	/// </summary>
	private void DelegateRandomPresentTexture( int result, Texture2D[] textureArray ){
		if( result < 0 || textureArray == null || textureArray.Length <= 0 ) {
			Debug.LogError( "DelegateRandomPresentTexture:" + result );
		} else {
			EL_Singleton<GameManager>.GetInstance().SetRandomPresentTexture(textureArray[0]);
		}
        //決定した後リクエスト
        NetworkRequestManager.GetInstance().requestPresentAccept( AbstractNetworkAction.userId, present_array, this.OnPresentAcceptComplete);
    }

    private void OnPressedList(int id,PresentData data){
        if(state != STATE.MAIN){return;}
        present_receive_mode = RECEIVE_SINGLE;       

        // Clears random-present data left from an earlier random accept.
        EL_Singleton<GameManager>.GetInstance().SetRecevicedPresentData(null);
        EL_Singleton<GameManager>.GetInstance().SetRandomPresentTexture(null);
        
        type = TYPE.NORMAL;
        state = STATE.REQ;
        present_array = new int[]{data.id};
        
        NetworkRequestManager.GetInstance().requestPresentAccept( AbstractNetworkAction.userId, present_array, this.OnPresentAcceptComplete);
        
        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Decide,-1);

    }

    private void OnPressedCollective(EX2D_Button button){
        if(state != STATE.MAIN){return;}
        present_receive_mode = RECEIVE_ALL;       
        EL_Singleton<GameManager>.GetInstance().SetRecevicedPresentData(null);
        EL_Singleton<GameManager>.GetInstance().SetRandomPresentTexture(null);
        // Every id in GameManager's current list, which is the page being shown, goes into a
        // single request.
        ArrayList presentList = EL_Singleton<GameManager>.GetInstance().GetPresentList();
        if(presentList == null || presentList.Count <= 0){return;}

        ArrayList idArray = new ArrayList();
        int manyResource = 0;

        for(int j=0;j<presentList.Count;j++){
            PresentData _data = (PresentData)presentList[j];
            idArray.Add(_data.id);
            if(_data.type == 4){
				manyResource ++;
            }
        }
        if(idArray.Count <= 0){return;}

        present_array = new int[idArray.Count];
        for(int j=0;j<present_array.Length;j++){
            present_array[j] = (int)idArray[j];
        }            

        type = TYPE.COLLECTIVE;
        state = STATE.REQ;
        
        NetworkRequestManager.GetInstance().requestPresentAccept( AbstractNetworkAction.userId, present_array, this.OnPresentAcceptComplete);
        
        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Decide,-1);

		// Tutorial step 4: moves the guide finger to the object named Quest and goes to step 5.
		if(Force_Guid.gift_step == 4){
			Destroy(GameObject.Find ("Finger(Clone)"));
			Force_Guid.load_finger (GameObject.Find ("Quest").transform, new Vector3(1.529999f, 32.56812f, -158.7588f), new Vector3(0, 0, 0), 8, new Vector3(0, 0, 0));
			Force_Guid.gift_step = 5;
		}

    }

    /// <summary>
    /// On a negative result, the error dialog's button 0 switches to the FATAL scene and any other
    /// button repeats the same request; state stays REQ meanwhile.
    /// </summary>
    private void OnPresentAcceptComplete(int result,ArrayList _presentAcceptList){

		// 失敗 //
        if(result < 0){
            Debug.LogError("Fatal error:" + result);
            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Cancel,-1);
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(2,result,(int _result)=>{

				// はいを押したら強制終了 //
                if(_result == 0){
                    EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);

				// ／再度進行 //
                }else{
                    NetworkRequestManager.GetInstance().requestPresentAccept( AbstractNetworkAction.userId, present_array, this.OnPresentAcceptComplete);
                }
            });
            return;
        }

        presentAcceptList = _presentAcceptList;

        // Only status 1 counts as received; other statuses are failures or holding limits.
        int accept_num = 0;
        for(int i=0;i<presentAcceptList.Count;i++){
            PresentAcceptData _data = (PresentAcceptData)presentAcceptList[i];

			// 失敗状態と持ち上限状態の場合個数のカウントに入れない //
            if(_data.status != 1){continue;}
            accept_num ++;
        }

        // A reply with one present of status 2 or 3 gives the card or crystal limit error.
        // Otherwise, except on the random path, a reply with nothing received gives ERROR_ALL, and
        // a partial one gives ERROR_MULTI; e.g. 5 sent and 3 received reports ERROR_MULTI with 3.
        // An empty reply also gives ERROR_ALL.
        AcceptComplete(accept_num, 
            presentAcceptList.Count == 1 && ((PresentAcceptData)presentAcceptList[0]).status == 2 ? RESULT.ERROR_CARD :
            presentAcceptList.Count == 1 && ((PresentAcceptData)presentAcceptList[0]).status == 3 ? RESULT.ERROR_CRYSTAL :
            accept_num <= 0 && type != TYPE.RANDOMPRESENT ? RESULT.ERROR_ALL :
            accept_num != presentAcceptList.Count && type != TYPE.RANDOMPRESENT ? RESULT.ERROR_MULTI : RESULT.SUCCESS);

    }  

    /// <summary>
    /// Assumes 10 presents per page: it counts the pages left after the accept, moves page_now back
    /// if that page is gone, then fetches that page again and shows the dialog for the result.
    /// </summary>
    private void AcceptComplete(int _accept_num, RESULT result){
        
        int present_num = EL_Singleton<GameManager>.GetInstance().GetPresentNum() - _accept_num;
        // E.g. 21 presents with 1 received leaves 20, so (19/10)+1 gives 2 pages and page 3 falls
        // back to 2; 0 left gives (-1/10)+1 = 1, because integer division truncates toward zero.
        int pages = ((present_num - 1) / 10)+1;
        if(pages < page_now){
            page_now = pages;
        }                
        
        // The dialog waits for the fresh list, so the BuildPage run on close draws the updated
        // page.
        EL_Singleton<GameManager>.GetInstance().requestPresentList(page_now,()=>{
            switch(result){

                case RESULT.ERROR_CARD:
                    EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Cancel,-1);
                    Instantiate(Resources.Load("Prefabs/System/Dialog"));
                    EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(2,null,GameString.GetString("PRESENT_ERROR_CARD"));                    
                    EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
                    EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int _result)=>{
						// はいを押されたときだけ持カード画面に移る //
                        if(_result == 1){
                            EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.CARD_MAIN);
						// いいえを押されたら再度画面の更新 //
                        }else{
							OnPresentGetComplete();
                        }
                    });
                    break;

                case RESULT.ERROR_CRYSTAL:
                    EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Cancel,-1);
                    Instantiate(Resources.Load("Prefabs/System/Dialog"));
                    EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(1,null,GameString.GetString("PRESENT_ERROR_CRYSTAL"));                    
                    EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
                    EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int _result)=>{
                        OnPresentGetComplete();
                    });
                    break;

                case RESULT.ERROR_MULTI:
                    EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Cancel,-1);
                    Instantiate(Resources.Load("Prefabs/System/Dialog"));
                    EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(1,null,string.Format(GameString.GetString("PRESENT_ERROR_MULTI"),_accept_num));                    
                    EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
                    EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int _result)=>{
                        OnPresentGetComplete();
                    });
                    break;

                    case RESULT.ERROR_ALL:
                    EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Cancel,-1);
                    Instantiate(Resources.Load("Prefabs/System/Dialog"));
                    EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(1,null,GameString.GetString("PRESENT_ERROR_ALL"));                    
                    EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
                    EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int _result)=>{
                        OnPresentGetComplete();
                    });
                    break;

                default:
                    EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Good,-1);
                    // Collective accepts report the received count, random presents show the
                    // present's rpText, and a normal single accept rebuilds without a dialog.
                    if(type == TYPE.COLLECTIVE){
                        Instantiate(Resources.Load("Prefabs/System/Dialog"));
						EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(1,null,string.Format(GameString.GetString("PRESENT_GET"),_accept_num));                    
                        EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
                        EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int _result)=>{
                            OnPresentGetComplete();
                        });
                    }else if(type == TYPE.RANDOMPRESENT){
                        Instantiate(Resources.Load("Prefabs/System/Dialog"));
						EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(4,null,EL_Singleton<GameManager>.GetInstance().GetRecevicedPresentData().rpText);                    

                        EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
                        EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int _result)=>{
                            OnPresentGetComplete();
                        });
                    }else{
                        OnPresentGetComplete();
                    }  
                    break;
            }
        });
    }

    /// <summary>
    /// Reopens input and redraws; passing no page flag keeps the scroll position after a normal
    /// accept.
    /// </summary>
    private void OnPresentGetComplete(){
        state = STATE.MAIN;        
        this.BuildPage();
    }

    private void OnPressedArrowTop(EX2D_Button button){
        this.PageMove(1);
    }
    private void OnPressedArrowEnd(EX2D_Button button){
        this.PageMove(EL_Singleton<GameManager>.GetInstance().GetPresentPageMax());
    }
    private void OnPressedArrowL(EX2D_Button button){
        this.PageMove(page_now-1);
    }
    private void OnPressedArrowR(EX2D_Button button){
        this.PageMove(page_now+1);
    }

    /// <summary>
    /// There is no range check here; the arrows are shown only when their target page exists. Input
    /// stays blocked until the requested page arrives, which is then drawn scrolled to the top.
    /// </summary>
    private void PageMove(int nextPage){       
        if(state != STATE.MAIN){return;}
        state = STATE.REQ;

        page_now = nextPage;
        EL_Singleton<GameManager>.GetInstance().requestPresentList(page_now,()=>{
            state = STATE.MAIN;        
            this.BuildPage(true);
        });        
    }
}
