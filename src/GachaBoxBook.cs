/*
 * Shows a collection of gacha box cards as a paged grid of 5x5 icons, and animates page changes by
 * sliding two icon containers past each other. preLoad requests the card list from the server. On
 * success the page count is set, page 0's icon textures are loaded one by one, and the left
 * container is filled. A page change fills the right container with the target page and slides it
 * in while the left one slides out. When the slide ends, the left container is refilled, both
 * containers go back to their places, and that page's textures are loaded into the left icons.
 * m_buttonLock blocks navigation during list loads, slides and an open card status view.
 */
using UnityEngine;
using System.Collections.Generic;

public class GachaBoxBook : IPictBookScene 
{
	[SerializeField]
	GameObject			m_iconCtrlLeft;

	[SerializeField]
	GameObject			m_iconCtrlRight;

	[SerializeField]
	GameObject			m_arrowRight;

	[SerializeField]
	GameObject			m_arrowLeft;

	[SerializeField]
	GameObject			m_moveTop;

	[SerializeField]
	GameObject			m_moveLast;

	[SerializeField]
	EX2D_Button			m_swipeCtrl;

	[SerializeField]
	exSpriteFont		m_pageText;

	[SerializeField]
	exSpriteFont		m_titleText;



	//カード用情報
	private List<GachaBoxBookCardData> m_cardList;
	/// <summary>
	/// There are two sets of 25 icons. The left set is what shows at rest; the right set holds the
	/// incoming page only while a slide runs.
	/// </summary>
	private List<GameObject>	m_leftIconObj		= new List<GameObject>();
	private List<GameObject>	m_rightIconObj		= new List<GameObject>();

	private int					m_cardCount;
	private int					m_rewardNo;

	/// <summary>
	/// setPageData copies the old m_curPage here. movePage frees this page's cached textures only
	/// at the next move, so the page being shown keeps its own textures.
	/// </summary>
	private int					m_prevPage;
	private int					m_curPage;
	private int					m_maxPage;
	private int					m_nextPage;

	/// <summary>
	/// These remember the last texture request, so each per-image callback maps to the right slots
	/// and a failed batch can be retried with the same page and callback.
	/// </summary>
	private int					m_loadPageNo;

	private int					m_viewCardID;
	private Texture2D[]			m_viewTexture;

	private bool				m_buttonLock;
	public	int					gachaBoxRefId;


	private SortType			m_sortType;

	private System.Action		m_loadTextureAction;

	/// <summary>
	/// arrive is the left container's resting place and leaveRight is the right container's.
	/// leaveLeft mirrors leaveRight to the other side: arrive x 0 with leaveRight x 500 gives
	/// leaveLeft x -500.
	/// </summary>
	private Vector3				m_arrivePos;
	private Vector3				m_leaveLeftPos;
	private Vector3				m_leaveRightPos;

	private bool				m_isSwipe;
	private Vector3				m_swipePressPos;
	private int					m_pressID;
	private bool				m_isLock;

	private static readonly int	ICON_WIDTH		= 5;
	private static readonly int	ICON_HEIGHT		= 5;
	/// <summary>
	/// 25 cards make up one page, and each container holds one icon per card slot.
	/// </summary>
	private static readonly int	ICON_PAGE_MAX	= ICON_WIDTH * ICON_HEIGHT;
	private static readonly float	ICON_OFFSET_X		= 90.0f;
	private static readonly float	ICON_OFFSET_Y		= -104.0f;
	private static readonly float	ICON_MOVE_TIME		= 0.2f;
	/// <summary>
	/// A release must move at least this far horizontally to count as a swipe, and must move less
	/// than this in total to still count as a tap.
	/// </summary>
	private static readonly float	SWIPE_LENGTH		= 40;


	/// <summary>
	/// This is cleared on every press and set again only by a short tap released on the same icon.
	/// Icons read it through isIconPressed.
	/// </summary>
	private bool			m_iconTouch				= true;

	private GameObject		m_statusObj				= null;



	/// <summary>
	/// Takes the slide positions from where the containers are placed, then builds 25 icons under
	/// each container in row-major order. The setPageData(0) call runs while m_maxPage is still 0,
	/// so the page text and arrows are refreshed again once the list arrives.
	/// </summary>
	public override void initialize()
	{
		m_arrivePos		= m_iconCtrlLeft.transform.localPosition;
		m_leaveRightPos	= m_iconCtrlRight.transform.localPosition;
		m_leaveLeftPos	= new Vector3( m_arrivePos.x - m_leaveRightPos.x, m_arrivePos.y, m_leaveRightPos.z );

		m_titleText.text	= GameString.GetString("GACHA_BOX_CARD_LIST_TITLE");

		for( int y=0; y<ICON_HEIGHT; y++ )
		{
			for( int x=0; x<ICON_WIDTH; x++)
			{
				//画像表示用書き換え用テクスチャのセット
				GameObject iconObjLeft		= Instantiate( Resources.Load("Prefabs/PictBook/PictBookCardIcon") ) as GameObject;
				GameObject iconObjRight 	= Instantiate( Resources.Load("Prefabs/PictBook/PictBookCardIcon") ) as GameObject;

				iconObjLeft.transform.parent		= m_iconCtrlLeft.transform;
				// Index y*5+x goes to grid cell (x, y). For example, index 7 sits at (180, -104).
				iconObjLeft.transform.localPosition	= new Vector3( ICON_OFFSET_X * x, ICON_OFFSET_Y * y , -1.0f );
				iconObjLeft.transform.localScale	= Vector3.one;

				iconObjRight.transform.parent		= m_iconCtrlRight.transform;
				iconObjRight.transform.localPosition= new Vector3( ICON_OFFSET_X * x, ICON_OFFSET_Y * y , -1.0f);
				iconObjRight.transform.localScale	= Vector3.one;

				m_leftIconObj.Add( iconObjLeft );
				m_rightIconObj.Add( iconObjRight );
			}
		}

		setPageData( 0 );
	}

	public override void preLoad()
	{
		// This stays LOADING until firstLoadFinish or onListMoveComplete sets it back to IDLE.
		m_loadState	= LoadState.LOADING;
		reqLoadCardList();
	}

	public override void onFadeInComplete()
	{
		// Navigation stays locked from reqLoadCardList until this runs after the fade-in.
		m_buttonLock	= false;
	}


	public void setDispIcon( bool isDisp )
	{
		m_iconCtrlLeft.SetActive( isDisp );
		m_iconCtrlRight.SetActive( isDisp );
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// This is the shared entry for every page button and swipe. It locks input, records the
	/// target, drops the previous page's cached textures and unloads unused assets, then starts the
	/// slide. It returns at once when the target equals the current page, for example pressing Top
	/// while on page 0.
	/// </summary>
	private void movePage( int curPage, int nextPage )
	{
		if( curPage == nextPage )
		{
			return;
		}

		m_buttonLock		= true;
		m_nextPage			= nextPage;

		if( m_curPage != m_prevPage )
		{
			//前のページが生きていたら消す
			releaseOldTexture( m_prevPage );
			//前のページで使われたテクスチャを破棄する
			Resources.UnloadUnusedAssets();
		}

		moveCardIconList();
	}

	private void setPageData( int pageNo )
	{
		m_prevPage		= m_curPage;
		m_curPage		= pageNo;
		// The page number shown is 1-based, so page index 2 of 4 pages shows "3/4".
		m_pageText.text	= (m_curPage+1) + "/" + m_maxPage;

		// The arrows and jump buttons hide at the ends, which matches the bounds checks in the
		// button handlers.
		m_arrowLeft.SetActive( m_curPage > 0 );
		m_arrowRight.SetActive( m_curPage < m_maxPage - 1 );
		m_moveTop.SetActive( m_curPage > 0 );
		m_moveLast.SetActive( m_curPage < m_maxPage - 1 );
	}

	/// <summary>
	/// Direction picks where the incoming container starts. Moving forward starts it on the right
	/// and sends the outgoing one left; moving back does the reverse. The incoming icons are filled
	/// before the tween so they show during the slide, using whatever textures are already cached
	/// on the card data.
	/// </summary>
	private void moveCardIconList()
	{
		GameObject prevListObj	= m_iconCtrlLeft;
		GameObject nextListObj	= m_iconCtrlRight;
				
		Vector3 leavePos;

		if( m_curPage < m_nextPage )
		{
			nextListObj.transform.localPosition = m_leaveRightPos;
			leavePos = m_leaveLeftPos;
		}
		else
		{
			nextListObj.transform.localPosition = m_leaveLeftPos;
			leavePos = m_leaveRightPos;
		}

		updateIconObject( m_rightIconObj, (m_nextPage * (ICON_WIDTH * ICON_HEIGHT) ));

		prevListObj.transform.localPosition	= m_arrivePos;

		iTween.MoveTo( prevListObj, iTween.Hash( "x", leavePos.x, "islocal", true, "time", ICON_MOVE_TIME, "easeType", iTween.EaseType.linear ));
		// Only the incoming tween has a completion callback, and both tweens share the same time,
		// so onListMoveComplete runs once when the slide ends.
		iTween.MoveTo( nextListObj, iTween.Hash( "x", m_arrivePos.x , "islocal", true, "time", ICON_MOVE_TIME, "oncomplete", "onListMoveComplete",
													"oncompletetarget", this.gameObject, "easeType", iTween.EaseType.linear ));
	}

	/// <summary>
	/// Puts the layout back to rest. The left container gets the new page and returns to its
	/// resting place, and the right container is parked on the right again, so every slide starts
	/// from the same layout.
	/// </summary>
	void onListMoveComplete()
	{
		updateIconObject( m_leftIconObj, (m_nextPage* (ICON_WIDTH * ICON_HEIGHT) ) );
		m_iconCtrlLeft.transform.localPosition	= m_arrivePos;
		m_iconCtrlRight.transform.localPosition	= m_leaveRightPos;
		
		setPageData( m_nextPage );

		//テクスチャ切り替え
		loadCardTexture( m_nextPage, null );
		// Input unlocks before the textures arrive. The requests keep filling the left icons, and
		// any later page button cancels them before moving.
		m_buttonLock					= false;

		m_loadState						= LoadState.IDLE;
	}

	private void reqLoadCardList()
	{
		m_buttonLock	= true;
		loadCardList();
	}
	private void loadCardList()
	{
		NetworkRequestManager.GetInstance().requestGachaBoxBookCardList( completeLoadList );
	}

	/// <summary>
	/// On failure, the error dialog either goes to the fatal scene or retries loadCardList. On
	/// success, the page count is a ceiling division: 26 cards give (26-1)/25+1 = 2 pages, and 25
	/// cards give 1. An empty list also gives 1, because -1/25 truncates to 0.
	/// </summary>
	private void completeLoadList( int result, int cardCount, List<GachaBoxBookCardData> cardList )
	{
		if( result < 0 )// 失敗
		{
			networkFatalError( result, () => { loadCardList(); } );
			return;
		}
		else
		{
			m_cardCount			= cardCount;
			m_cardList			= cardList;

			m_maxPage			= (m_cardList.Count - 1) / (ICON_WIDTH * ICON_HEIGHT)+1;

			setPageData( 0 );

			loadCardTexture( 0, firstLoadFinish );
			EL_Singleton<AchievementManager>.GetInstance().UnlockPictBookAchievement( cardCount );
		}
	}

	/// <summary>
	/// Collects the small icon paths for up to 25 cards on pageNo, skipping slots past the end of
	/// the list, and requests them in sequence. Each image arrives through completeSingleTexture,
	/// and the batch ends in completeLoadTexture. A page with no cards goes straight to completion,
	/// so the callback still runs.
	/// </summary>
	private void loadCardTexture( int pageNo, System.Action _action )
	{
		System.Collections.Generic.List<string> imgList = new System.Collections.Generic.List<string>();

		int offset = pageNo * ICON_PAGE_MAX;

		m_loadPageNo		= pageNo;
		m_loadTextureAction = _action;

		for( int i=0; i<ICON_PAGE_MAX; i++)
		{
			if( (offset+i) < m_cardList.Count )
			{
				imgList.Add( Utils.GetCardIconPath( m_cardList[offset+i].originalCardData.smallImg ) );
			}
		}

		if( imgList.Count > 0 )
		{
			NetworkRequestManager.GetInstance().requestImagesByPathSuccessively( imgList.ToArray(), completeLoadTexture, completeSingleTexture );
		}
		else
		{
			//完了コールバック処理を行うだけ
			completeLoadTexture( 0, null );
		}
	}
	
	/// <summary>
	/// index counts only the requested images, which are the page's cards in order, so the loop
	/// walks the slots until it reaches the index-th existing card. For example, index 3 on page 1
	/// goes to card 28 and left icon slot 3. The texture is cached on the card data so
	/// updateIconObject can reuse it on later slides.
	/// </summary>
	void completeSingleTexture( int index, Texture2D tex )
	{
		int offset	= m_loadPageNo * ICON_PAGE_MAX;
		int loadIdx	= 0;	
		
		for( int j = 0; j < ICON_PAGE_MAX; j++ )
		{
			if( (offset+j) < m_cardList.Count )
			{
				if( loadIdx == index )
				{
					m_cardList[offset+j].originalCardData.smallTexture = tex;
					//画像表示を行う
					PictBookCardIcon iconClass	= (PictBookCardIcon)m_leftIconObj[j].GetComponent(typeof(PictBookCardIcon));
					PictBookCardData data		= m_cardList[offset+j].originalCardData;
					iconClass.setCard( data.collectID, data.cardId, data.smallTexture, data.attr, data.race!=0, (Consts.RARITY)data.rarity, (m_cardList[offset+j].status==1) );

					return;
				}
				loadIdx++;
			}
		}
	}

	/// <summary>
	/// On failure, the whole page request is repeated with the remembered page and callback. On
	/// success, the stored callback runs once and is then cleared.
	/// </summary>
	void completeLoadTexture( int result, Texture2D[] texList )
	{
		if( result < 0 )// 失敗
		{
			networkFatalError( result, () => { loadCardTexture( m_loadPageNo, m_loadTextureAction ); } );
			return;
		}

		if( m_loadTextureAction != null )
		{
			m_loadTextureAction();
			m_loadTextureAction = null;
		}
	}

	/// <summary>
	/// Removes the card list's references to one page's small textures before the asset unload in
	/// movePage, and stops at the end of the list.
	/// </summary>
	private void releaseOldTexture( int releasePageNo )
	{
		int offset					= releasePageNo * ICON_PAGE_MAX;
		for( int i=0; i<ICON_PAGE_MAX; i++)
		{
			if( (offset+i) < m_cardList.Count )
			{
				PictBookCardData data		= m_cardList[offset+i].originalCardData;
				data.smallTexture = null;
			}
			else
			{
				break;
			}
		}
	}

	/// <summary>
	/// Runs after page 0's texture batch completes, so the first fill already has the textures
	/// cached.
	/// </summary>
	private void firstLoadFinish()
	{
		updateIconObject( m_leftIconObj, 0);
		m_loadState	= LoadState.IDLE;
	}

	/// <summary>
	/// A dialog result of 0 goes to the fatal scene; any other result runs the retry action.
	/// </summary>
	private void networkFatalError( int result, System.Action _retry )
	{
		EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog( DialogManager.TYPE.AUTOMATIC_LOGIN, result, (int _result) => { if(_result == 0){ EL_Singleton<GameManager>.GetInstance().ChangeScene( GameManager.SceneState.FATAL );}else{ _retry(); } } );
	}

	/// <summary>
	/// Fills the icons in list order with cards starting at offset, stopping at the end of the
	/// list, and re-activates each icon it uses. It also wires each icon's tap handler and its
	/// press and release handlers.
	/// </summary>
	private void updateIconObject( List<GameObject> objList, int offset = 0 )
	{
		int loopIdx	= offset;
		int drawCnt	= 0;

	    foreach( GameObject obj in objList )
	    {
			if( loopIdx >= m_cardList.Count )
			{
				break;
			}

	    	PictBookCardIcon iconClass	= (PictBookCardIcon)obj.GetComponent(typeof(PictBookCardIcon));
			iconClass.gameObject.SetActive(true);

			iconClass.setViewStatus( OnPressedCardIcon );

			iconClass.setTouchAction( 
				iconOnPressed,
				iconOnReleased,
				isIconPressed
			);

			//表示用コールバック登録
			PictBookCardData data	= m_cardList[loopIdx].originalCardData;
			iconClass.setCard( data.collectID, data.cardId, data.smallTexture, data.attr, data.race!=0, (Consts.RARITY)data.rarity, (m_cardList[loopIdx].status==1) );
			loopIdx++;
			drawCnt++;
	    }

		//表示しないカードを非アクティブにする
		int restCount	= drawCnt % (ICON_WIDTH * ICON_HEIGHT);
		if( restCount > 0 )
		{
			for( ; restCount<(ICON_WIDTH * ICON_HEIGHT); restCount++)
			{
				objList[restCount].gameObject.SetActive(false);
			}
		}

		EL_Singleton<FaderManager>.GetInstance().FadeIn_MaskingMenu(null);
	}

	/// <summary>
	/// Each navigation handler ignores presses while locked and cancels the running sequential
	/// image request before moving, so that page's loads stop.
	/// </summary>
	private void OnNextButton( EX2D_Button button )
	{
		if( m_buttonLock )
		{
			return;
		}

		// This is ignored on the last page. The Prev handler likewise ignores page 0.
		if( (m_curPage + 1) >= m_maxPage )
		{
			return;
		}

		NetworkRequestManager.GetInstance().cancelImageByPathSuccessively();
		movePage( m_curPage, m_curPage+1 );
	}

	private void OnPrevButton( EX2D_Button button )
	{
		if( m_buttonLock )
		{
			return;
		}

		if( (m_curPage - 1) < 0 )
		{
			return;
		}

		NetworkRequestManager.GetInstance().cancelImageByPathSuccessively();
		movePage( m_curPage, m_curPage-1 );
	}

	/// <summary>
	/// No bounds check is needed here, since movePage returns early when the target is already
	/// current.
	/// </summary>
	private void OnTopButton( EX2D_Button button )
	{
		if( m_buttonLock )
		{
			return;
		}

		NetworkRequestManager.GetInstance().cancelImageByPathSuccessively();
		movePage( m_curPage, 0 );
	}

	private void OnLastButton( EX2D_Button button )
	{
		if( m_buttonLock )
		{
			return;
		}

		NetworkRequestManager.GetInstance().cancelImageByPathSuccessively();
		movePage( m_curPage, m_maxPage-1 );
	}

	/// <summary>
	/// Looks up the card and locks navigation until the status view closes. It drops the textures
	/// of the previous status view, then requests the card image and the large character image. A
	/// rarity of at least 9 takes its card image from the extra image path.
	/// </summary>
	private void OnPressedCardIcon( int cardID )
	{
		Debug.Log("OnPressedCardIcon");
		PictBookCardData data = getCardData( cardID );
		if( data == null )
		{
			return;
		}

		m_buttonLock		= true;
		m_viewCardID		= cardID;

		if( m_viewTexture != null )
		{
			m_viewTexture		= null;
			//不要になったテクスチャの開放
			Resources.UnloadUnusedAssets();
		}

		// The slots are indexed by CardImage so the returned array lines up with the reads in
		// viewCardStatus.
		string[] imageList	= new string[2];
		
		if( data.rarity >= 9 )
		{
			imageList[(int)CardImage.CARD]	= Cards.GetExtraImagePath(data.middleImg);	
		}
		else
		{
			imageList[(int)CardImage.CARD]	= Utils.GetBigCardImagePath(data.middleImg);
		}

		imageList[(int)CardImage.BIG]	= Utils.GetBigCharaImagePath(data.bigImg);

		NetworkRequestManager.GetInstance().requestImagesByPath(imageList, loadStatusTextureComplete );
	}

	/// <summary>
	/// Keeps the textures so the next icon press can drop them before loading new ones.
	/// </summary>
	private void loadStatusTextureComplete( int result, Texture2D[] texList )
	{
		m_viewTexture	= texList;
		viewCardStatus( m_viewCardID, texList );
	}

	/// <summary>
	/// Builds the status panel in front of the book at z -400 and fills it from the card's final
	/// data. Level and experience are passed as -1 and the bonus values as 0.
	/// </summary>
	private void viewCardStatus( int cardID, Texture2D[] texList )
	{
		PictBookCardData data = getCardData( cardID );

		m_statusObj = (GameObject)Instantiate( Resources.Load("Prefabs/Card/cardstatusview") );
		m_statusObj.transform.parent = base.gameObject.transform;
		m_statusObj.transform.localPosition = new Vector3(0,0,-400);
		m_statusObj.transform.localScale = Vector3.one;
		
		cardStatusView.SetupInfo info = new cardStatusView.SetupInfo();
		info.lv_now			= -1;
		info.lv_max			= data.maxLevel;
		info.exp_now		= -1;
		info.exp_next		= -1;
		info.hp				= data.maxHealth;
		info.atk			= data.maxAttack;
		info.cost			= data.cost;
		info.cardNo			= 0;
		info.elem			= data.attr;
		info.evolNum		= data.evoNow;
		info.evolMax		= data.evoMax;
		info.name			= data.name;
		info.card			= texList[(int)CardImage.CARD];
		info.bigImage		= texList[(int)CardImage.BIG];
		info.breedName		= data.breedName;
		// The awake skill level is the number of awake skills, or 0 when there are none.
		info.awakeSkillLevel = data.AwakeSkills != null ? data.AwakeSkills.Length : 0;
		info.awakeSkills	= data.AwakeSkills;
		//情報の補正
		info.hpAddition		= 0;
		info.atkAddition	= 0;
		info.costBoost		= 0;
		info.rarity			= data.rarity;
		info.isExtra		= data.rarity >= 9 ? true : false;

		if( data.answerSkillData != null )
		{
			info.skill_1		= data.answerSkillData.name;
			info.skill_1_detail	= data.answerSkillData.text;
		}
		else
		{
			info.skill_1		= GameString.GetString("GACHA_SKILL_NONE");
			info.skill_1_detail	= string.Empty;
		}

		if( data.spSkillData != null )
		{
			info.skill_2 			= data.spSkillData.name;
			info.skill_2_detail		= data.spSkillData.text;
			info.skill_2_timing		= (int)data.spSkillData.timing;
		}
		else
		{
			info.skill_2			= GameString.GetString("GACHA_SKILL_NONE");
			info.skill_2_detail		= string.Empty;
			info.skill_2_timing		= 0;
		}
		info.race					= 0;

		m_statusObj.GetComponent<cardStatusView>().Setup( info, OnCardStatusViewCloseComplete, cardStatusView.TYPE.PICTBOOK );
	}

	/// <summary>
	/// A press records the icon's id and start position and clears m_iconTouch through
	/// OnPressedSwipe.
	/// </summary>
	private void iconOnPressed( PictBookCardIcon obj )
	{
		Debug.Log("iconOnPressed");
		m_pressID = obj.GetCardID();
		OnPressedSwipe( obj.GetTouchPos() );
	}

	/// <summary>
	/// The release first checks for a horizontal swipe, which may start a page move and set
	/// m_buttonLock. The tap check below then requires the same icon, no lock, and a total move
	/// under 40. A press at (0,0) released at (30,20) moves about 36, so it counts as a tap.
	/// </summary>
	private void iconOnReleased( PictBookCardIcon obj )
	{
		Debug.Log("iconOnReleased");
		Vector3 releasedPos = obj.GetTouchPos();
		OnReleasedSwipe( releasedPos );

		//押下と離した時のIDが一緒の物はタッチとして判定する
		bool isSameId = (m_pressID == obj.GetCardID());
		//スワイプ処理を行っていなかったら
		//一定値移動していたらスワイプ処理を行ったことにする
		float xdiff		= releasedPos.x - m_swipePressPos.x;
		float ydiff		= releasedPos.y - m_swipePressPos.y;
		float swipeLen	= Mathf.Sqrt( Mathf.Pow( xdiff, 2.0f) + Mathf.Pow( ydiff, 2.0f) );

		if( isSameId && !m_buttonLock && swipeLen < SWIPE_LENGTH )
		{
			//スワイプ用の座標を見てそれがちゃんとそこから動いてなかったらタッチと判定する
			m_iconTouch = true;
		}
	}


	private bool isIconPressed()
	{
		Debug.Log("isIconPressed");
		return m_iconTouch;
	}

	private void OnPressedSwipe( Vector3 pos )
	{
		m_isSwipe		= true;
		m_iconTouch		= false;
		m_swipePressPos	= pos;
	}
	
	/// <summary>
	/// Moving right by more than 40 goes to the previous page, and moving left by more than 40 goes
	/// to the next page. A press at x 100 released at x 150 gives 100 &lt; 110, so it goes back one
	/// page.
	/// </summary>
	private void OnReleasedSwipe( Vector3 pos )
	{
		if( m_isSwipe )
		{
			if( m_swipePressPos.x < (pos.x - SWIPE_LENGTH) )
			{
				OnPrevButton(null);
			}
			else if( m_swipePressPos.x > (pos.x + SWIPE_LENGTH) )
			{
				OnNextButton(null);
			}

			m_isSwipe	= false;
		}
	}

	/// <summary>
	/// Matches on the original card id but returns the final card data, which is what
	/// viewCardStatus shows. If ids repeat, the first match wins; null means no card matched.
	/// </summary>
	private PictBookCardData getCardData( int cardID )
	{
		foreach( GachaBoxBookCardData data in m_cardList )
		{
			if( data.originalCardData.cardId == cardID )
			{
				return data.finalCardData;
			}
		}

		return null;
	}

	/// <summary>
	/// The status view's close callback is the only place that unlocks after an icon tap.
	/// </summary>
	private void OnCardStatusViewCloseComplete( int result )
	{
		m_buttonLock	= false;
	}

	private enum	CardImage
	{
		CARD	= 0,	//カード画像
		BIG,			//大型画像
		MAX,
	}

	public enum		SortType
	{
		ID		= 0,
	}

	/// <summary>
	/// Cancels pending icon loads and always allows the manager to leave.
	/// </summary>
	public override bool onBackButtonPressed()
	{
		NetworkRequestManager.GetInstance().cancelImageByPathSuccessively();
		return true;
	}

	private void OnBackButton( EX2D_Button btn )
	{
		if( m_isLock )
		{
			return;
		}

		EL_Singleton<GachaManager>.GetInstance().ChangeScene( GachaManager.SCENE.MENU, false );
	}
}
