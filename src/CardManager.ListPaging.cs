/*
 * Builds and drives the paged card list: the drop box area, per-mode submission, paging between
 * two alternating page containers, block-wise card data loading, the card status view, sorting
 * helpers and local deck slot state. Each page change goes through setListPage, which records the
 * previous page and raises ListPageUpdate. movePageNext then either fills a container from data
 * already loaded or requests a new block first, and either path ends in a tween through
 * CardManager_iTweenCardListMove. m_touchLock and IsCardListMove are set when a move starts and
 * are cleared in this code only by CardListMoveHandler when a tween completes. Update consumes
 * IsListMove to refresh the pager arrows and pulls ListPage back when it passes GetPagerLimit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class CardManager : EL_Singleton<CardManager>
{
	//
	void DropBoxContainerMake(){
		//
		Destroy(DropBoxArrowL);
		// Objects from an earlier call are destroyed first, so rebuilding replaces the drop box
		// parts instead of stacking copies.
		Destroy(DropBoxArrowR);
		Destroy(DropBoxContainerObj);
		Destroy(DropBoxBackObj);
		Destroy(SubmitButtonGUIObj);
		//
		//
		DropBoxContainerObj = Instantiate(DropBoxContainer)as GameObject;
		// The container sits 170 units above this manager's world position, and the other parts
		// are placed relative to it or to the manager.
		DropBoxContainerObj.transform.transform.position = new Vector3(this.gameObject.transform.position.x , this.gameObject.transform.position.y + 170.0f, this.gameObject.transform.position.z);
		DropBoxContainerObj.transform.parent = DropBoxObj.transform;
				// The deck arrows exist only in deck-setting mode; in other modes the destroyed
				// references are not recreated.
				if(m_cardMode == CARD_MODE_SETDECK){
					DropBoxArrowL = Instantiate(Resources.Load("Prefabs/Card/_Parts/ArrowL"))as GameObject;
					DropBoxArrowL.transform.parent = DropBoxObj.transform;
					DropBoxArrowL.transform.position = new Vector3(-225.0f , DropBoxContainerObj.transform.position.y + LAYER_2, LAYER_4);
					// The left arrow shows only when a previous deck exists; the right arrow shows
					// while m_curDeckNo + 1 < currentDeckLimit, so deck 2 with a limit of 3 hides
					// it.
					DropBoxArrowL.renderer.enabled = (m_curDeckNo > 0) ? true:false;
					DropBoxArrowR = Instantiate(Resources.Load("Prefabs/Card/_Parts/ArrowR"))as GameObject;
					DropBoxArrowR.transform.parent = DropBoxObj.transform;
					DropBoxArrowR.transform.position = new Vector3(225.0f , DropBoxContainerObj.transform.position.y + LAYER_2, LAYER_4);
					DropBoxArrowR.renderer.enabled = (m_curDeckNo + 1 < currentDeckLimit) ? true:false;
				}
				//
			DropBoxBackObj = Instantiate(Resources.Load("Prefabs/Card/_Parts/dropboxback" + m_cardMode))as GameObject;
			// The back prefab loaded on the line above is chosen by appending m_cardMode to its
			// path, so each mode needs a prefab under that name.
			DropBoxBackObj.transform.transform.position = new Vector3(this.gameObject.transform.position.x + 2.0f , this.gameObject.transform.position.y + 272.0f, LAYER_0 );
			DropBoxBackObj.transform.parent = DropBoxContainerObj.transform;
			//
			SubmitButtonGUIObj = Instantiate(Resources.Load("Prefabs/Card/_Parts/dropbox_submit"))as GameObject;
			SubmitButtonGUIObj.transform.transform.position = new Vector3(this.gameObject.transform.position.x + 120.0f , this.gameObject.transform.position.y + 125.0f, LAYER_2 );
			SubmitButtonGUIObj.transform.parent = DropBoxObj.transform;
		//
	}
	/// <summary>
	/// Reads the button created by DropBoxContainerMake, so it must not run before that method.
	/// </summary>
	public Vector3 getSubmitButtonPos(){
		return SubmitButtonGUIObj.gameObject.transform.position;
	}
	//===================================================
	//
	private void RequestImagesByPath(int in_IDs)
	{
		Debug.Log("in_IDs:" + in_IDs);
		
		// Counts the non-empty material names among the eight slots of this card's evolSozaiName.
		int evolMaterialNum = 0;
		for(int i = 0 ; i < 8 ; i ++){
			Debug.Log("CardsEvolSozaiName[in_IDs][i] : " + m_cardInfoList[in_IDs].evolSozaiName[i]);
			if(m_cardInfoList[in_IDs].evolSozaiName[i] != string.Empty){
				evolMaterialNum ++;
			}
		}
		//
		if(evolMaterialNum > 0){
			
			// Paths come from the first evolMaterialNum slots. With names in slots 0 and 1 the
			// count is 2, and slots 0 and 1 become the two paths.
			string[] path = new string[evolMaterialNum];
			
			for(int i = 0 ; i < path.Length ; i ++){
				path[i] = Cards.GetImagePath(m_cardInfoList[in_IDs].evolSozaiName[i]);
				//
				Debug.Log("path:" + path[i]);
			}
			//
			NetworkRequestManager.GetInstance().requestImagesByPath(path, OnImagesByPathComplete , 0);
		}
		//
	}
	
	/// <summary>
	/// The result code is not checked; the textures are stored and EVOL_IMAGE_LOAD_COMPLETE is
	/// raised for code that polls it.
	/// </summary>
	private void OnImagesByPathComplete(int result, Texture2D[] textureArray) {
		evol_sozai_textureArray = textureArray;
		EVOL_IMAGE_LOAD_COMPLETE = true;
	}
	//
	public bool GetIsSubmitBack(){
		return IsSubmitAndBack;
	}
	//
	public void OnSubmitButton(bool IsSubmit = false, int submitStatus = 1){
		//
		Debug.Log ("---OnSubmitButton---" + IsSubmit.ToString() + "," + submitStatus);
		// Deck (1), mix (2) and sell (4) ignore the press when submitStatus is 0, while evolve (3)
		// proceeds regardless. Every branch that proceeds locks touch and stores IsSubmit before
		// starting its process.
		if(GetMode() == 1){	// 編成
				if(submitStatus == 0) return;
				m_touchLock = true;
				IsSubmitAndBack = IsSubmit;
				//
				CardSetDeckStart();
		}else if(GetMode() == 2){	// 合成
				if(submitStatus == 0) return;
				m_touchLock = true;
				IsSubmitAndBack = IsSubmit;
				//
				CardMixStart();
		}else if(GetMode() == 3){	// 進化
				m_touchLock = true;
				IsSubmitAndBack = IsSubmit;
				//
				CardEvolStart();
		}else if(GetMode() == 4){	// 売却
				// In sell mode a zero status does nothing at all.
				if(submitStatus == 0){
				
				
				}else {
					m_touchLock = true;
                	IsSubmitAndBack = IsSubmit;
                	CardSellStart();
				}
		}
	}
	//===================================================
	//===================================================
	void createMenu(){
		
		Debug.Log(" lllllllll createMenu lllllllll ");
		// The menu list is created 20 units below this manager and parented under CMLContainerObj.
		CMLobj = Instantiate(CardMenuList)as GameObject;
	
		CMLobj.transform.localScale = Vector3.one;
		CMLobj.transform.localScale = new Vector3(1,1,1);

		CMLobj.transform.transform.position = new Vector3(this.gameObject.transform.position.x, this.gameObject.transform.position.y - 20, 0);
		CMLobj.transform.parent = CMLContainerObj.transform;
	}
	
    public void SetMenuModeDump( int mode ){

    	// GoCardListInit applies this stored mode through SetMode.
    	MenuModeDump = mode;
    }

    public void SetLoadMode( int mode ){

    	m_loadMode = mode;
    }

    // カード一覧表示開始処理
    private void GoCardListInit(){

        // The mode is restored before SortInit rebuilds the list, and the pager buttons are set
        // only after it, because GetPagerLimit depends on the sorted data.
        SetMode(MenuModeDump);
        //card database build up
		SortInit();
		//
		m_pagerContainerCtrl.setTopButton((ListPage == 0) ? false : true);
		// The last-page button hides when ListPage equals GetPagerLimit, so the limit is the index
		// of the last page, not a page count.
		m_pagerContainerCtrl.setLastButton((ListPage == GetPagerLimit()) ? false : true);
		m_refreshIcon = false;
		//
		if(m_sortDialog != null){
        	((CardSortCtrl)m_sortDialog.GetComponent(typeof(CardSortCtrl))).setSortButtons(true);
		}
    }
    //====[ control ]
    //
    public bool getListPageUpdate(){
    	return ListPageUpdate;
    }
    public void ListPageUpdate_false(){
    	ListPageUpdate = false;
    }
    public void ListPageUpdate_true(){
    	ListPageUpdate = true;
    }
    /// <summary>
    /// Keeping the old page in m_prevListPage lets delegateLoadImageFromPageChange tell a one-page
    /// slide from a jump; the new page is returned.
    /// </summary>
    private int setListPage(int in_page){
    	//
    	ListPageUpdate_true();
    	//
    	m_prevListPage = ListPage;
    	return ListPage = in_page;
    }
    //
    public void cardListMove(int in_param){
    	//
    	Debug.Log("cardListMove");
    	// Input is dropped while a move is running. in_param 1 moves back a page and any other
    	// value moves forward.
    	if(!IsCardListMove){
			if(in_param == 1){
			   //touch left
			   	if (ListPage > 0){
			      	m_touchLock = true;
			      	setListPage(ListPage - 1);//set
			  		IsListMove = true;//on start listmove
			  		if(m_cardMode == CARD_MODE_MIX){
			  			// During the mix tutorial in modes 2001 or 2003, going back hides the
			  			// finger unless the list returned to page 0. Going forward hides it in
			  			// both modes.
			  			if(EL_Singleton<CardTutorial>.GetInstance().getCardTutorialMode() == 2001 || EL_Singleton<CardTutorial>.GetInstance().getCardTutorialMode() == 2003){
			  				if(ListPage != 0){
			  					EL_Singleton<CardTutorial>.GetInstance().setActiveFinger(false);
			  				}else{
			  				
			  				}
			  			}
			  		}
			  		// Direction 1 tells movePageNext this is a backward move.
			  		movePageNext(1);//normal
			   	}
			}else{
			   //touch right
			   	if (ListPage < GetPagerLimit()){
				    //next
					m_touchLock = true;
					setListPage(ListPage + 1);//set
					IsListMove = true;//on start listmove
					movePageNext(0);
					if(m_cardMode == CARD_MODE_MIX){
						if(EL_Singleton<CardTutorial>.GetInstance().getCardTutorialMode() == 2001 ||  EL_Singleton<CardTutorial>.GetInstance().getCardTutorialMode() == 2003){
								EL_Singleton<CardTutorial>.GetInstance().setActiveFinger(false);
						}
					}
				}
			}
		}
	}
	//
	public void setIconPage(int pageNo)
	{
		// Jumping to the page already shown does nothing, so no lock is taken that a tween would
		// have to release.
		if(pageNo == ListPage){
			return;
		}
		m_touchLock = true;
		//
		IsListMove = true;//on start listmove
		IsCardListMove = true;
		//
		setListPage(pageNo);
		// m_cardPageMoveLR becomes 1 when pageNo starts a load block, else 0. If LOAD_ICON_PAGES
		// were 3, page 6 gives 1 and page 7 gives 0.
		m_cardPageMoveLR = (pageNo % LOAD_ICON_PAGES == 0) ? 1 : 0;//check next or back page
		// Integer division rounds down to the block start, so page 7 with blocks of 3 loads from
		// page 6.
		pageNo = (pageNo / LOAD_ICON_PAGES) * LOAD_ICON_PAGES;//check  first page index
		//
	    loadNextPageData(pageNo);
		//
	}
	//				
	//
	private void movePageNext(int lr){
		IsCardListMove = true;
		//
		bool IsDataLoad = false;
		int loadPageNo = 0;
		// Forward moves need a load when the new page opens a block, and loading starts at that
		// page. Backward moves need one when the new page closes a block, and loading starts at
		// that block's first page. With blocks of 3, moving forward to 3 loads pages 3 to 5, and
		// moving back to 2 loads pages 0 to 2.
		if(lr == 0){
			if(ListPage % LOAD_ICON_PAGES == 0){
				IsDataLoad = true;
				loadPageNo = ListPage;
			}
		}else{
			if(ListPage % LOAD_ICON_PAGES == LOAD_ICON_PAGES - 1){
				IsDataLoad = true;
				loadPageNo = (ListPage / LOAD_ICON_PAGES) * LOAD_ICON_PAGES;
			}
		}
		//
		if (IsDataLoad) {
			m_cardPageMoveLR = lr;
            loadNextPageData(loadPageNo);
        } else {
		   //show card icon
	       setCardIconPage(ListPage % 2, ListPage * PageCardsLimit);//changed
	       pageMove(lr);
		   
		   m_pagerContainerCtrl.setTopButton((ListPage == 0) ? false : true);
		   m_pagerContainerCtrl.setLastButton((ListPage == GetPagerLimit()) ? false : true);
	   }
	}
    
	// ページに応じたデータの読み込みを行う
    private void loadNextPageData(int pageNo)
    {
        // ページに応じて読み込むカード範囲を指定
        setLoadImageRange(pageNo * PageCardsLimit, PageCardsLimit * LOAD_ICON_PAGES, (m_cardPageMoveLR == 1) ? false :true);

        // カードデータ読み込みリクエスト
        CardManagerNetworkRequest_UserCardImageData_S(delegateLoadImageFromPageChange);
		//
    }

    // ページ切り替えによる情報取得
    private void delegateLoadImageFromPageChange()
    {
        // カード一覧情報を初期化
        CardList_Init(false);

        // カードのアイコン取得
        setCardIconPage((ListPage + 1) % 2, ((m_cardPageMoveLR == 0) ? (ListPage - 1 ) : (ListPage + 1)) * PageCardsLimit);
        // The line above refills the other container with the page just left, ListPage - 1 after a
        // forward move and ListPage + 1 after a backward one, so the outgoing page keeps its cards
        // after CardList_Init. This line fills the incoming page.
        setCardIconPage(ListPage % 2, ListPage * PageCardsLimit);

        // A change of more than one page, such as a setIconPage jump from 1 to 5, is shown without
        // the side-by-side slide.
        if(ListPage - m_prevListPage > 1 || ListPage - m_prevListPage < -1)
        {
            pageMoveSkip();
        }
        else
        {
            pageMove(m_cardPageMoveLR);
        }
		m_pagerContainerCtrl.setTopButton((ListPage == 0) ? false : true);
		m_pagerContainerCtrl.setLastButton((ListPage == GetPagerLimit()) ? false : true);
    }

    // カードアイコンの設定を行う
    private void setCardIconPage(int target,int topCardNo)
    {
		// The cards array holds both containers' slots back to back, and target (0 or 1) selects
		// which half by offsetting by PageCardsLimit.
		int baseCardNo = target * PageCardsLimit;

		//現在のページより表示できないページを指定している場合抜ける
        if(GetPagerLimit() < target)
            return;

        for(int i = 0; i < PageCardsLimit; ++i)
        {
        	//
            Cards attachCard = (Cards)cards[baseCardNo + i].GetComponent(typeof(Cards));
            // Card numbers are 1-based. Numbers past getCardsCount set up slot 0. With topCardNo
            // 30 and 32 cards, the first two slots get 31 and 32 and the rest get 0.
            int cardNo = topCardNo + 1 + i;
            attachCard.setup((cardNo <= getCardsCount()) ? cardNo : 0);
            //
        }
    }

    // ページの移動処理
    private void pageMove(int lr)
    {
        // The outgoing container has the opposite parity to ListPage, and the incoming one has the
        // same parity.
        GameObject in_obj_now = m_cardListPage[(ListPage + 1)%2];
        GameObject in_obj_next = m_cardListPage[ListPage%2];
        // On a forward move, if the outgoing container sits right of centre, the two containers
        // swap local positions before the incoming one is placed.
        if(lr == 0)
        {
        	//cardlist intermediate stop resolution
            if(in_obj_now.transform.localPosition.x > 1.0f)
            {
                Vector3 tmp = in_obj_next.transform.localPosition;
                in_obj_next.transform.localPosition = in_obj_now.transform.localPosition;
                in_obj_now.transform.localPosition = tmp;
            }
        }
        // lr * 2 - 1 maps 0 to -1 and 1 to +1. A forward move places the incoming page 600 units
        // right of the outgoing one and slides the outgoing one 600 left, and a backward move
        // mirrors this.
        in_obj_next.transform.localPosition = new Vector3(in_obj_now.transform.localPosition.x -  600 * (lr * 2 - 1), in_obj_now.transform.localPosition.y, in_obj_now.transform.localPosition.z );
    
		// Two tweens start here, so CardListMoveHandler runs once for each tween that completes.
		CardManager_iTweenCardListMove(in_obj_now, in_obj_now.transform.localPosition.x + 600 * (lr * 2 - 1), 0.3f, ListMoveParams.LIST_MOVE_PARAM_NONE);
		CardManager_iTweenCardListMove(in_obj_next, 0.0f, 0.3f, ListMoveParams.LIST_MOVE_PARAM_NONE);
    }
    private void pageMoveSkip()
    {
        GameObject old = m_cardListPage[(ListPage + 1)%2];
        GameObject next = m_cardListPage[ListPage%2];
        // Only the incoming container is tweened. The outgoing one is parked at once at ±600 on
        // the side opposite the incoming one's start.
        if(ListPage > m_prevListPage)
        {
            next.transform.localPosition = new Vector3(600.0f, next.transform.localPosition.y, next.transform.localPosition.z);
            old.transform.localPosition = new Vector3(-600.0f, old.transform.localPosition.y, old.transform.localPosition.z);

        }
        else
        {
            next.transform.localPosition = new Vector3(-600.0f, next.transform.localPosition.y, next.transform.localPosition.z);
            old.transform.localPosition = new Vector3(600.0f, old.transform.localPosition.y, old.transform.localPosition.z);
        }

        // The single tween's completion releases the lock taken by setIconPage.
        CardManager_iTweenCardListMove(next, 0.0f, 0.3f, ListMoveParams.LIST_MOVE_PARAM_NONE);
    }
    //
    private void CardManager_iTweenCardListMove(GameObject in_obj, float in_x = 0.0f, float in_time = 0.0f, ListMoveParams param = 0
    ){
        // Only x is tweened, using easeOutExpo over in_time seconds. On completion iTween sends
        // CardListMoveHandler to this gameObject with param.
        iTween.MoveTo(in_obj
                      ,iTween.Hash(
                           "x",in_x,
                           "time",in_time,
						   "easeType",iTween.EaseType.easeOutExpo,
						   "oncomplete","CardListMoveHandler",
						   "oncompletetarget",this.gameObject,
						   "oncompleteparams",	param
                           ));
    }
    //
    private void CardListMoveHandler( CardManager.ListMoveParams param)
    {
        // Ends the move started by cardListMove, setIconPage or an Update correction, reopening
        // touch input and paging.
        m_touchLock = false;
		IsCardListMove = false;
		
		if(param == CardManager.ListMoveParams.LIST_MOVE_PARAM_TUTO_POWER1_DISP){
			EL_Singleton<CardTutorial>.GetInstance().resetFingerMove();			
		}
    }
    //
    private void setTutorialFingerPowerup1(){
    }
    //====[ iTween ]
    //---[ Move ]
    //カードWindowスワイプ
    public void CardManager_iTweenDropBoxCardReMove_1(GameObject in_obj, float in_y = 0.0f, float in_x = 0.0f, float in_time = 0.0f
    )
    {
	     // Moves both x and y with easeInOutExpo and registers no completion callback.
	     iTween.MoveTo(in_obj
	                   ,iTween.Hash(	// iTweenのパラメーター
	                        "y", in_y,//y
	                        "x",in_x,//x
	                        "time",in_time,
	                        "easeType",iTween.EaseType.easeInOutExpo)
	                   );
    }
    //切り替え時に閉じるとき
    public void CardManager_iTweenDropBoxCardReMove_2(GameObject in_obj, float in_y = 0.0f, float in_x = 0.0f, float in_time = 0.0f,string in_handle = "",int in_complete_param = 0
    )
    {
	     // Like the variant above, but on completion it sends the message named by in_handle to
	     // this gameObject with in_complete_param.
	     iTween.MoveTo(in_obj
	                   ,iTween.Hash(	// iTweenのパラメーター
	                        "y",in_y,//y
	                        "x",in_x,//x
	                        "time",in_time,
	                        "easeType",iTween.EaseType.easeInOutExpo,
	                   		"oncomplete",in_handle,
	                   		"oncompleteparams",in_complete_param,
	                   		"oncompletetarget",this.gameObject
	                   		)
	                   );
    }
	//====[ Gray_Check! ]
	//=====[ cardStatusView ]
	//
	public void cardStatusViewInit(int in_id){
		
		// The status view is blocked in menu-list mode and while a view is already open or
		// loading.
		if(m_cardMode == CARD_MODE_MENULIST){//other modescan't run this program
			return;
		}
		//
		if(IS_CARDSTATUSVIEW){
			Debug.Log("|------------cardStatusViewInit xxx--------------|");
			return;
		}
		//
		Debug.Log("|----cardStatusViewInit----|");
		//
		status_view_id = 0;
		//
		m_isBackEnable = false;
		//
		//Clear Unused AssetData
		Resources.UnloadUnusedAssets();
		// The flag is raised before the download, so taps made while the images load are ignored.
		IS_CARDSTATUSVIEW = true;//nowing CardStatusView
		status_view_id = in_id;
		//
		string[] path = new string[1];
		path[0] = Cards.GetImagePath(m_cardInfoList[in_id].imageNameMiddle);
		// The loads are chained: middle image, then big image in its callback, then
		// cardStatusViewPlay. status_view_id carries the card index across the callbacks.
		NetworkRequestManager.GetInstance().requestImagesByPath(path, OnImagesByPathCompleteMiddleImage , 0);
		//
	}
	//
	private void OnImagesByPathCompleteMiddleImage(int result, Texture2D[] textureArray) {
		//
		if(result < 1){
			// A result below 1 counts as a failure and clears the flag, so a later tap can retry.
			IS_CARDSTATUSVIEW = false;//now no CardStatusView
		}else{
			IS_CARDSTATUSVIEW = true;//nowing CardStatusView
			StatusView_textureArrayMiddle = textureArray;// Texture2D[]
			//
			string[] path = new string[1];
			path[0] = Cards.GetImagePath(m_cardInfoList[status_view_id].imageNameBig);
			//
			NetworkRequestManager.GetInstance().requestImagesByPath(path, OnImagesByPathCompleteBigImage , 0);
		}
	}
	//
	private void OnImagesByPathCompleteBigImage(int result, Texture2D[] textureArray) {
		//
		if(result < 1){
			// A failed big-image load also clears the flag, and the middle texture already stored
			// stays unused.
			IS_CARDSTATUSVIEW = false;//now no CardStatusView
		}else{
			//
			IS_CARDSTATUSVIEW = true;//nowing CardStatusView
			StatusView_textureArrayBig = textureArray;// Texture2D[]
			cardStatusViewPlay();
		}
	}
	//
	public void cardStatusViewPlay(){
		
		//get content place pos
		int container_no = status_view_id;
		// The index survives in container_no and then in the window's name, which is parsed back
		// and passed to MixParamPurge to get the card index used below.
		status_view_id = 0;
		IS_CARDSTATUSVIEW = true;
		cardStatusWindow = Instantiate(Resources.Load("Prefabs/Card/cardstatusview"))as GameObject;
		cardStatusWindow.transform.parent = this.gameObject.transform;
		cardStatusWindow.transform.localPosition = new Vector3(0 ,0 ,LAYER_4 * 4);
		cardStatusWindow.transform.localScale = Vector3.one;
		cardStatusWindow.gameObject.name = container_no.ToString();
		//get cardswindow scrollcontainer cards
		int in_card_no = MixParamPurge(int.Parse((cardStatusWindow.gameObject.name)));
		//
		cardStatusView.SetupInfo set_info = new cardStatusView.SetupInfo();
		// Every stat is looked up by the purged index, not by the raw status_view_id.
		set_info.lv_now  = getCardsLVs(in_card_no);
		set_info.lv_max  = getCardsMaxLVs(in_card_no);
		set_info.exp_now = getCardsTotalExp(in_card_no);
		//
		set_info.exp_next = getNextRestExp(in_card_no);
		//
		set_info.hp      = getCardsHPs(in_card_no);
		set_info.atk     = getCardsATKs(in_card_no);
		set_info.cost    = getCardsCosts(in_card_no);
		set_info.cardNo  = in_card_no;
		set_info.elem    = GetCardsTypes(in_card_no);
		//
		set_info.evolNum = getCardsEvolNum(in_card_no);
		set_info.evolMax = getCardsEvolMax(in_card_no);
		//
		set_info.name    = m_cardInfoList[in_card_no].name;
		set_info.card    = StatusView_textureArrayMiddle[0];
		set_info.bigImage = StatusView_textureArrayBig[0];
		//
		set_info.breedName = getCardsBreedName(in_card_no);
		//for arm
		if(m_cardInfoList[in_card_no].skillTypeAS != SKILL_TYPE_INVALID){
			// The arm skill is shown only when its type differs from SKILL_TYPE_INVALID. Otherwise
			// the "GACHA_SKILL_NONE" text with an empty detail is shown.
			set_info.skill_1 = m_cardInfoList[in_card_no].skillNameAS;
			set_info.skill_1_detail = m_cardInfoList[in_card_no].skillTextAS;
		}else{
			set_info.skill_1 = GameString.GetString("GACHA_SKILL_NONE");
			set_info.skill_1_detail = string.Empty;
		}
		//for soul
		if(m_cardInfoList[in_card_no].skillTypeSP != SKILL_TYPE_INVALID){
			set_info.skill_2 = m_cardInfoList[in_card_no].skillNameSP;
			set_info.skill_2_detail = m_cardInfoList[in_card_no].skillTextSP;
			//
			set_info.skill_2_timing = m_cardInfoList[in_card_no].skillTimingSP;
		}else{
			set_info.skill_2 = GameString.GetString("GACHA_SKILL_NONE");
			set_info.skill_2_detail = string.Empty;
			// Without a soul skill, the timing is reset to 0 along with the name and detail.
			set_info.skill_2_timing = 0;
		}
		//
		set_info.race = GetCardsRace(in_card_no);
		//
		cardStatusWindow.GetComponent<cardStatusView>().Setup(set_info, new cardStatusView.OnCloseCompleteDelegate(OnCardStatusViewCloseComplete), cardStatusView.TYPE.NORMAL, null);
		
		// Both texture arrays are read at index 0 above and must hold an element. Clearing those
		// slots after Setup drops this manager's references before UnloadUnusedAssets runs.
		StatusView_textureArrayMiddle[0] = null;
		StatusView_textureArrayBig[0] = null;
		//Clear Unused AssetData
		Resources.UnloadUnusedAssets();
		
	}
	//
	public bool getIsCardStatusView(){
		return IS_CARDSTATUSVIEW;
	}
	//
	void OnCardStatusViewCloseComplete(int result){

		Debug.Log ("OnCardStatusViewCloseComplete : " + result);
		// Only result 0 closes the view for this manager, clearing the flag and re-enabling back.
		// Other results leave the view marked open.
		if(result == 0){
			//
			IS_CARDSTATUSVIEW = false;//now no CardStatusView
			//
			m_isBackEnable = true;
		}else{
		
		}
	}
	//
    public void SetFavorite(int cardNo, bool isFavorite)
    {
		//
        m_cardInfoList[cardNo].favorite = ((isFavorite) ? 1 : 0);
        // Stored locally as 1 or 0, and forwarded to PlayersStatus by the card's id rather than
        // its list index.
        EL_Singleton<PlayersStatus>.GetInstance().setFavoriteCard(m_cardInfoList[cardNo].id, isFavorite);
    }
    //=====[ Sound ]
    public void CardManager_SEPlay(int in_param){
    	//
    	if(in_param == 0){
    		
    	}else if(in_param == 1){
			// Codes 1 and 8 play Decide, 2 and 5 Cancel, 3 and 4 Set, and 7 Buy; 0, 6 and any
			// other value play nothing.
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Decide, -1);
		}else if(in_param == 2){
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Cancel, -1);
		}else if(in_param == 3){
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Set, -1);
		}else if(in_param == 4){
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Set, -1);
		}else if(in_param == 5){
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Cancel, -1);
		}else if(in_param == 6){
		}else if(in_param == 7){
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Buy, -1);
		}else if(in_param == 8){
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Decide, -1);
		}else{
		
		}
    	
    	
    }
	
	//====[ rendaSafe ]
	private IEnumerator RendaSafe(float time)
	{
		yield return new WaitForSeconds(time);
		
		// Clears the guard raised by SetRendaSafe once the wait ends.
		IsRendaSafe = false;
		Debug.Log(" !!!!!!!!!!!!!!!!! RendaSafe false !!!!!!!!!!!!!!!!! ");
	}
	//
	public bool getIsRendaSafe(){
		return IsRendaSafe;
	}
	public void SetRendaSafe(float time = 1.0f)
	{
		Debug.Log("!+!+!+!+!+!+!+!+! RendaSafe Start !+!+!+!+!+!+!+!+!");
		// Each call starts its own coroutine by name. A second call during the wait adds another
		// coroutine, and the first one to finish clears the flag.
		IsRendaSafe = true;
		StartCoroutine("RendaSafe" , time);
	}
	// CardsHitShadowを作る
	private void CreateCardsHitShadow(){
		//
		m_isBackEnable = false;
		// Back is disabled while the shadow exists, and DeleteCardsHitShadow re-enables it when
		// the shadow is destroyed.
		cardsHitShadow = Instantiate(Resources.Load("Prefabs/Card/_Parts/CardsHitShadow"))as GameObject;
		cardsHitShadow.transform.parent = this.transform;
		//
		cardsHitShadow.transform.localPosition = new Vector3(this.gameObject.transform.position.x ,this.gameObject.transform.position.y - 2000.0f ,-400);
	}
	// CardsHitShadowを削除する
	public void DeleteCardsHitShadow(){
		//
		m_isBackEnable = true;
		Destroy(cardsHitShadow);
	}
	//====[ call picture-book ]
	public void BootPictBook(){
		//
		EL_Singleton<FaderManager>.GetInstance().FadeOut_Master(delegate() {
				//
				CardList_Destroy();
				// Runs only after the fade-out finishes. The card list and top menu are destroyed
				// before the picture book is created and initialised.
				EL_Singleton<GameManager>.GetInstance().DestroyTopMenu();
				//
				m_pictBookMain = Instantiate(Resources.Load("Prefabs/PictBook/PictBookMain"))as GameObject;
				//
				m_pictBookMain.transform.parent = this.gameObject.transform;
				m_pictBookMain.transform.localPosition = new Vector3(0,0,0);
				//	
				EL_Singleton<PictBookManager>.GetInstance().Init();
				StartCoroutine("pictureBookLoad");
		});
		//
	}
	IEnumerator pictureBookLoad(){
			//
			while(!EL_Singleton<PictBookManager>.GetInstance().isRunning()){
				// Polls every 0.01 seconds until PictBookManager reports it is running, and only
				// then fades back in.
				yield return new WaitForSeconds(0.01f);
				//
			}
			//
			EL_Singleton<FaderManager>.GetInstance().FadeIn_Master(null);
	}
	//====[ sort card ]
	//
	private void shellSort<T>(T[] obj, shellCompare<T> _compare)
	{
		// The gap halves from size / 2 down to 1, with one gapped insertion pass per gap.
		int size = obj.Length;
		for (int gap = size / 2; gap > 0; gap /= 2)
		{
			shellInsertSort(obj, gap, _compare);
		}
	}
	private void shellInsertSort<T>(T[] obj, int gap, shellCompare<T> _compare)
	{
		int size = obj.Length;
		for (int i = gap; i < size; ++i)
		{
			for (int j = i - gap; j >= 0; j -= gap)
			{
				if (j == 0 || j + gap == 0)
				{
					continue;
				}
				// A true compare means the earlier element belongs after the later one, so they
				// swap and the walk continues backward; the first false stops it.
				if (_compare(obj[j], obj[j + gap]))
				{
					T temp = obj[j];
					obj[j] = obj[j + gap];
					obj[j + gap] = temp;
				}
				else
				{
					break;
				}
			}
		}
	}
	//
	private void insertSort<T>(T[] obj, int offset, int start, bool ascend, shellCompare<T> _compare)
	{
		int size = obj.Length;
		for (int i = start; i < size; ++i)
		{
			T temp = obj[i];
			int j = 0;
			for (j = i; j > offset; --j)
			{
				// Shifting stops once the compare result equals ascend. Elements never move below
				// offset, and insertion begins at start.
				if (_compare(temp, obj[j - 1]) == ascend)
				{
					break;
				}
				obj[j] = obj[j - 1];
			}
			obj[j] = temp;
		}
	}
	//====[ CompareHandle ]
	//
	private bool sortCompGetID(CardInfo src, CardInfo dst)
	{
		// Each comparator returns true when src should come after dst, so with shellSort the
		// greater-than comparators give ascending order.
		return src.id > dst.id;
	}
	//
	private bool sortCompCardID(CardInfo src, CardInfo dst){
		return src.cardID > dst.cardID;
	}
	//
	private bool sortCompCharaID(CardInfo src, CardInfo dst){
		return src.charaID > dst.charaID;
	}
	//
	private bool sortCompAtk(CardInfo src, CardInfo dst){
		return src.attack > dst.attack;
	}
	//
	private bool sortCompHp(CardInfo src, CardInfo dst){
		return src.nowHp > dst.nowHp;
	}
	//
	private bool sortCompCost(CardInfo src, CardInfo dst){
		return src.cost > dst.cost;
	}
	//
	private bool sortCompLv(CardInfo src, CardInfo dst){
		return src.nowLv > dst.nowLv;
	}
	//
	private bool sortCompAttr(CardInfo src, CardInfo dst){
		// Attribute uses less-than, so it orders in the opposite direction to the other
		// comparators.
		return src.type < dst.type;
	}
	//
	private bool sortCompFav(CardInfo src, CardInfo dst){
		return src.favorite > dst.favorite;
	}
	//
	private bool sortCompRace(CardInfo src, CardInfo dst){
		return src.race > dst.race;
	}
	//
	private bool sortCompRarity(CardInfo src, CardInfo dst){
		return src.rarity > dst.rarity;
	}
	//
	//====[ Event_Annotation ]
	
	protected override void Initialize()
	{
        // The two caches and every new-deck texture slot are created here, before any list or deck
        // code reads them.
        m_mixBaseTexture = new TextureLocalCache();
        m_evolBaseTexture = new TextureLocalCache();

        for (int i = 0; i < m_newDeckImage.Length; ++i)
        {
            m_newDeckImage[i] = new LocalTexture();
        }

        InitializeDeckParam();
	}

	private void Start()
	{
		// One load covers a whole block: the cards per page multiplied by the pages per block.
		m_loadImageNum = PageCardsLimit * LOAD_ICON_PAGES;
		//
		m_ascending = EL_Singleton<PlayersStatus>.GetInstance().GetCardAscendingMode();
	}

	private void Update()
	{
	
        // IsListMove is a one-shot request set by each page change and consumed here to refresh
        // the pager arrows.
        if(IsListMove){
			IsListMove = false;
			//
			// 合成・進化時の左右矢印
			if (PagerArrowL != null)
			{
			            if(ListPage == 0){
				       PagerArrowL.renderer.enabled = false;
			            }else{
				       PagerArrowL.renderer.enabled = true;
			            }
			}
			//
			if (PagerArrowR != null)
			{
			    	    if(ListPage == GetPagerLimit()){
				       PagerArrowR.renderer.enabled = false;
			            }else{
				       PagerArrowR.renderer.enabled = true;
			                }
			}
			//
		}
		//is last page?
		//loadPageはロードが終了しした段階でデータのないページが存在するためリフレッシュアイコン中はスキップ
		if(!IsCardListMove){
	   	 	// When the list shrinks below the current page, one page back is taken per idle frame
	   	 	// until ListPage is within the limit. The check is skipped while m_refreshIcon is set.
	   	 	if(ListPage > GetPagerLimit() && !m_refreshIcon)
	    	{
				//is back last page
				
				setListPage(ListPage -1);//renewal listPage
				IsListMove = true;//on start listmove
				movePageNext(0);
			}
		}
		//
		
		EL_Singleton<CardTutorial>.GetInstance().TutorialStartCheck();
		
	}

	//====[ Deck System ]
    //====[ private ]
    private int MAX_DECK_LIMIT{ get { return EL_Singleton<GameManager>.GetInstance().GetMaxDeckNum(); } }	// デッキ上限数
    //
	private void InitializeDeckParam(){
		//
        m_deckSet = new LocalDeckSet[MAX_DECK_LIMIT,DECK_CARD_LIMIT];
		//
        for (int i = 0; i < MAX_DECK_LIMIT; ++i)
        {
            // Each slot gets its own object, so clearing one deck row leaves the others untouched.
            for (int j = 0; j < DECK_CARD_LIMIT; ++j){
                m_deckSet[i,j] = new LocalDeckSet();
            }
        }

	}
	//====[ public ]
	public Vector3 GetDropBoxPos(){
		//
		return m_deckCardDropBoxPos;
	}
    //
    private int setDeckCostLimit()
    {
        // The cost limit is re-read from PlayersStatus on every call.
        m_deckCostLimit = EL_Singleton<PlayersStatus>.GetInstance().UserCostMax;
        return m_deckCostLimit;
    }
    //
    private int GetTotalDeckCost(){
    	//
    	int num = 0;
    	//
    	for (int i = 0; i < DECK_CARD_LIMIT; ++i){
        	// A slot's cost counts only when its card's order for this deck equals the 1-based
        	// slot position. Slot 2 adds cost only if getDeckOrder returns 3.
        	CardInfo card = m_cardInfoList[m_deckSet[m_curDeckNo , i].listNo];
        	if (card.getDeckOrder(m_curDeckNo) == (i + 1)){
            	num += card.cost;
            }
		}
        return num;
    }
    //
    private void ClearDeckSet(){
    	//
    	for (int i = 0; i < DECK_CARD_LIMIT; ++i)
    	{
        	// listNo 0 marks an empty slot, which is what GetDeckCardCount tests.
        	m_deckSet[m_curDeckNo , i].listNo = 0;
    	}
    }
    //
    public int GetDeckCardCount(){
    	//
    	int count = 0;
		//
		for(int i = 0 ; i < DECK_CARD_LIMIT ; i ++){
			// Counts the non-empty slots of the current deck, ignoring order and cost.
			if(m_deckSet[m_curDeckNo,i].listNo != 0){
   				count ++;
   			}
   		}
   	return count;
   	}
   	
   	//
	private bool isLocalDeckChange(){
		//
		if (
			m_deckSet[m_curDeckNo , 0].listNo != 0 &&
			GetTotalDeckCost() <= m_deckCostLimit
		){
            	// The change flag is reported only when the first slot holds a card and the total
            	// cost fits the limit. Otherwise false is returned.
            	return m_isLocalDeckChange;
		}
		
        	return false;
	}
	//
	public void LocalDeckChangeOK(){
		//
		submitStatusOK();
		// Marks the submit status OK and records that the local deck has changed.
		m_isLocalDeckChange = true;
	}
	//
	private void LocalDeckChangeDisable(){
		// Resets the submit status and clears both the deck-change flag and the evolve-submit
		// flag.
		submitStatusReset();
        	m_isLocalDeckChange = false;
        	//
        	IS_EVOL_SUBMIT_OK = false;
	}
	public void LocalDeckChangeParamClear(){
		//
		ClearDeckSet();
		// Unlike LocalDeckChangeDisable, this also empties the current deck's slots first.
		submitStatusReset();
        m_isLocalDeckChange = false;
        	IS_EVOL_SUBMIT_OK = false;
	}
	//
	private void updateGameDeck(){
		//
		int[] deckParam = new int[DECK_CARD_LIMIT];
		//
		for(int i = 0 ; i < DECK_CARD_LIMIT ; i ++){
			// Card IDs are sent in slot order, and empty slots pass whatever cardID they hold.
			deckParam[i] = m_deckSet[m_curDeckNo , i].cardID;
		}
		//
        	EL_Singleton<GameManager>.GetInstance().GameManagerSetDeck(deckParam);
	}
	//
	private void SetDeckNo(int deckNo){
            // Choosing the current deck is a no-op. Otherwise the deck being left has its slot IDs
            // and list numbers zeroed before the switch.
            if(deckNo == m_curDeckNo)
                return;
            for(int i = 0; i < DECK_CARD_LIMIT ; ++i)
            {
                m_deckSet[m_curDeckNo , i].cardID = 0;
                m_deckSet[m_curDeckNo , i].listNo = 0;
            }
			m_curDeckNo = deckNo;
	}
}
