/*
 * Orders the card list, rebuilds the two-page card grid and builds the drop box that cards are
 * dragged into for deck set, mix, evolution or sell. The sort mode is stored in PlayersStatus and
 * read back clamped to 0–8; reqSort changes it and then rebuilds the icon page. Card entries live
 * in m_cardInfoList at indices 1 to getCardsCount, and the sell, mix and evolution slot arrays
 * hold those indices, so they are rewritten after any reorder. CardList_Init creates the
 * containers, pages, card objects and pager, then calls DropBoxInit, which picks a per-mode setup.
 * DropBoxHit raycasts under a dropped card and routes it to the matching per-mode handler.
 */
using UnityEngine;
public partial class CardManager : EL_Singleton<CardManager> {
	#region SORT
	/// <summary>
	/// Runs insertSort passes in the order card ID, chara ID, then the mode's own key. The last
	/// pass decides the main order; the earlier passes only affect how equal keys end up if
	/// insertSort leaves equal items where they are.
	/// </summary>
	private void sortObject()
	{
		if(getSortMode() == 0)
		{
			#region TUTORIAL_Check
			// During the early tutorial steps the list goes back to page 0 and uses the tutorial
			// ordering instead of the get ID sort.
			if(EL_Singleton<CardTutorial>.GetInstance().getTutorialStatus() <= 21)
			{
				setListPage(0);
				BubbleSortTUTORIAL();
			}
			else
			{
				insertSort(m_cardInfoList, 1, 1, m_ascending, sortCompGetID);
			}
			#endregion TUTORIAL
		}
		else if(getSortMode() == 1)
		{
			insertSort(m_cardInfoList, 1, 1, m_ascending, sortCompCardID);
			insertSort(m_cardInfoList, 1, 1, m_ascending, sortCompCharaID);
			insertSort(m_cardInfoList, 1, 1, m_ascending, sortCompAtk);
		}
		else if(getSortMode() == 2)
		{
			insertSort(m_cardInfoList, 1, 1, m_ascending, sortCompCardID);
			insertSort(m_cardInfoList, 1, 1, m_ascending, sortCompCharaID);
			insertSort(m_cardInfoList, 1, 1, m_ascending, sortCompHp);
		}
		else if(getSortMode() == 3)
		{
			insertSort(m_cardInfoList, 1, 1, m_ascending, sortCompCardID);
			insertSort(m_cardInfoList, 1, 1, m_ascending, sortCompCharaID);
			insertSort(m_cardInfoList, 1, 1, m_ascending, sortCompCost);
		}
		else if(getSortMode() == 4)
		{
			insertSort(m_cardInfoList, 1, 1, m_ascending, sortCompCardID);
			insertSort(m_cardInfoList, 1, 1, m_ascending, sortCompCharaID);
			insertSort(m_cardInfoList, 1, 1, m_ascending, sortCompLv);
		}
		else if(getSortMode() == 5)
		{
			insertSort(m_cardInfoList, 1, 1, m_ascending, sortCompCardID);
			insertSort(m_cardInfoList, 1, 1, m_ascending, sortCompCharaID);
			insertSort(m_cardInfoList, 1, 1, m_ascending, sortCompAttr);
		}
		else if(getSortMode() == 6)
		{
			insertSort(m_cardInfoList, 1, 1, m_ascending, sortCompCardID);
			insertSort(m_cardInfoList, 1, 1, m_ascending, sortCompCharaID);
			insertSort(m_cardInfoList, 1, 1, m_ascending, sortCompFav);
		}
		else if(getSortMode() == 7)
		{
			insertSort(m_cardInfoList, 1, 1, m_ascending, sortCompCardID);
			insertSort(m_cardInfoList, 1, 1, m_ascending, sortCompCharaID);
			insertSort(m_cardInfoList, 1, 1, m_ascending, sortCompRace);
		}
		else if(getSortMode() == 8)
		{
			insertSort(m_cardInfoList, 1, 1, m_ascending, sortCompCardID);
			insertSort(m_cardInfoList, 1, 1, m_ascending, sortCompCharaID);
			insertSort(m_cardInfoList, 1, 1, m_ascending, sortCompRarity);
		}
		else
		{
			insertSort(m_cardInfoList, 1, 1, m_ascending, sortCompCardID);
			insertSort(m_cardInfoList, 1, 1, m_ascending, sortCompCharaID);
		}
	}
	
	/// <summary>
	/// Returns a string key rather than display text; mode 0 and the fallback branch share the same
	/// key.
	/// </summary>
	public string getSortText()
	{
		string finalStr = string.Empty;
		if(getSortMode() == 0)
		{
			finalStr = "sort_get_title";
		}
		else if(getSortMode() == 1)
		{
			finalStr = "sort_atack_title";
		}
		else if(getSortMode() == 2)
		{
			finalStr = "sort_hp_title";
		}
		else if(getSortMode() == 3)
		{
			finalStr = "sort_cost_title";
		}
		else if(getSortMode() == 4)
		{
			finalStr = "sort_level_title";
		}
		else if(getSortMode() == 5)
		{
			finalStr = "sort_attribute_title";
		}
		else if(getSortMode() == 6)
		{
			finalStr = "sort_fav_title";
		}
		else if(getSortMode() == 7)
		{
			finalStr = "sort_material_title";
		}
		else if(getSortMode() == 8)
		{
			finalStr = "sort_rare_title";
		}
		else
		{
			finalStr = "sort_get_title";
		}
		return finalStr;
	}
	
	// ソート後に、参照情報を入れ直す.
	private void SortSellReSet()
	{
		// sellParam is a 1-based slot number and 0 means the card is in no slot. Example: the card
		// now at index 4 with sellParam 2 gives SellSet[1] = 4.
		for(int i=1;i <= getCardsCount();i++)
		{
			if(m_cardInfoList[i].sellParam != 0)
			{
				Debug.Log("CardsSellParam:" + m_cardInfoList[i].sellParam);
				SellSet[m_cardInfoList[i].sellParam-1] = i;
			}
		}
	}	
	private void SortMixReSet()
	{
		// Same mapping as the sell reset: MixSet[mixParam-1] receives the card's current list
		// index, and cards with mixParam 0 are skipped.
		for(int i=1;i <= getCardsCount();i++)
		{
			if(m_cardInfoList[i].mixParam != 0)
			{
				Debug.Log("CardsMixParam:" + m_cardInfoList[i].mixParam);
				MixSet[m_cardInfoList[i].mixParam-1] = i;
			}
		}
	}	
	private void SortEvolReSet()
	{
		// Same mapping for evolution slots; it must run after the list is reordered, or EvolSet
		// keeps indices that now point at other cards.
		for(int i=1;i <= getCardsCount();i++)
		{
			if(m_cardInfoList[i].evolParam != 0)
			{
				int param = m_cardInfoList[i].evolParam-1;
				EvolSet[param] = i;
			}
		}
	}
	
	// ソート切り替え.
	public void reqSort()
	{
		// Cycles through modes 0–8. Example: mode 8 gives 9, which is at least 9, so the request
		// is for mode 0.
		reqSort((this.getSortMode()+1>=9)?0:this.getSortMode()+1);
	}
	public void reqSort(int mode)
	{
		// Touch is locked before the rebuild. The sort button flag set here is read by
		// CardList_Init, which in EVOL mode then keeps the existing drop box instead of recreating
		// it.
		m_touchLock = true;
		this.setSortButton(true);
		this.CardManager_SEPlay((int)CARD_SOUND_ENUM.eSoundSortSwap);
		this.changeSortMode(mode);
		this.InitCardIconPage(true);
	}
	private void changeSortMode(int mode)
	{
		// While IsSortStart is already true, the request is ignored and the mode stays as it is.
		if(!IsSortStart)
		{
			IsSortStart = true;
			this.setSortMode(mode);
		}
	}
	private void changeSortModeInc()
	{
		Debug.Log("changeSortMode:" + getSortMode());
		if(!IsSortStart)
		{
			IsSortStart = true;
			// The incremented value is written to PlayersStatus first, so 9 is briefly stored
			// before the wrap sets it to 0.
			this.setSortMode(this.getSortMode() + 1);
			Debug.Log("changeSortMode:" + getSortMode());
			if(getSortMode() >= 9)
			{
				this.setSortMode(0);
			}
		}
	}
	public int getSortMode()
	{
		// The persisted value, not m_sortMode, is the source; anything outside 0–8 reads as 0, so
		// callers only ever see 0 to 8.
		int sort = EL_Singleton<PlayersStatus>.GetInstance().GetCardSortMode();
		if(sort < 0 || sort >= 9)
		{
			sort = 0;
		}
		return sort;
	}
	private void setSortMode(int _sortMode)
	{
		// Keeps the field and the persisted setting in step.
		m_sortMode = _sortMode;
		EL_Singleton<PlayersStatus>.GetInstance().SetCardSortMode(m_sortMode);
	}
	private void BubbleSortCardID()
	{
		// For each i, j walks from the end down to i+1 and swaps neighbours when the earlier key
		// is smaller. The largest remaining card ID rises to index i, which gives descending
		// order.
		for(int i=1;i <= getCardsCount();i++)
		{
			for(int j=getCardsCount();j > i;j--)
	    	{
				if(m_cardInfoList[j-1].cardID < m_cardInfoList[j].cardID)
				{
					setSortParam(i,j);
				}
			}
		}
	}
	private void BubbleSortGetID()
	{
		for(int i=1;i <= getCardsCount();i++)
		{
			for(int j=getCardsCount();j > i;j--)
	    	{
				if(m_cardInfoList[j-1].id < m_cardInfoList[j].id)
				{
					setSortParam(i,j);
				}
			}
		}
	}
	private void BubbleSortATK()
	{
		for(int i=1;i <= getCardsCount();i++)
		{
			for(int j=getCardsCount();j > i;j--)
	    	{
				if(m_cardInfoList[j-1].attack < m_cardInfoList[j].attack)
				{
					setSortParam(i,j);
				}
			}
		}
	}
	private void BubbleSortHP()
	{
		for(int i=1;i <= getCardsCount();i++)
		{
			for(int j=getCardsCount();j > i;j--)
	    	{
				if(m_cardInfoList[j-1].nowHp < m_cardInfoList[j].nowHp)
				{
					setSortParam(i,j);
				}
			}
		}
	}
	private void BubbleSortCOST()
	{
		for(int i=1;i <= getCardsCount();i++)
		{
			for(int j=getCardsCount();j > i;j--)
	    	{
				if(m_cardInfoList[j-1].cost < m_cardInfoList[j].cost)
				{
					setSortParam(i,j);
				}
			}
		}
	}
	private void BubbleSortLV()
	{
		for(int i=1;i <= getCardsCount();i++)
		{
			for(int j=getCardsCount();j > i;j--)
	    	{
				if(m_cardInfoList[j-1].nowLv < m_cardInfoList[j].nowLv)
				{
					setSortParam(i,j);
				}
			}
		}
	}
	private void BubbleSortATTR()
	{
		for(int i=1;i <= getCardsCount();i++)
		{
			for(int j=getCardsCount();j > i;j--)
	    	{
				// This comparison uses greater-than, unlike the other bubble sorts, so type ends
				// up in ascending order.
				if(m_cardInfoList[j-1].type > m_cardInfoList[j].type)
				{
					setSortParam(i,j);
				}
			}
		}
	}
	private void BubbleSortFav()
	{
		for(int i=1;i <= getCardsCount();i++)
		{
			for(int j=getCardsCount();j > i;j--)
	    	{
				if(m_cardInfoList[j-1].favorite < m_cardInfoList[j].favorite)
				{
					setSortParam(i,j);
				}
			}
		}
	}
	private void BubbleSortTUTORIAL()
	{
		// Reorders only when there are more cards than one page holds; otherwise the list is left
		// as it is.
		if(getCardsCount() > PageCardsLimit)
		{
			for(int i=1;i <= getCardsCount();i++)
			{
				for(int j=getCardsCount();j > i;j--)
				{
					// Swaps also on equal values, so cards move toward higher deck order first.
					// Cards with order 0, which CardList_Init treats as not in a deck, end up
					// last.
					if(m_cardInfoList[j-1].getDeckOrder(m_curDeckNo) <= m_cardInfoList[j].getDeckOrder(m_curDeckNo))
					{
						setSortParam(i,j);
					}
				}
			}
			// The second pass starts at index 6, so entries 1–5 keep their deck-order places and
			// only the rest are sorted by rarity, highest first.
			for(int i=6;i <= getCardsCount();i++)
			{
				for(int j=getCardsCount();j > i;j--)
				{
					if(m_cardInfoList[j-1].rarity >= m_cardInfoList[j].rarity)
					{
						setSortParam(i,j);
					}
				}
			}
		}
	}
	private void setSortParam(int i,int j)
	{
		// Swaps entries j-1 and j; i plays no part. With one card or none, nothing moves.
		if(getCardsCount() > 1)
		{
			CardInfo tmp = m_cardInfoList[j];
			m_cardInfoList[j] = m_cardInfoList[j-1];
			m_cardInfoList[j-1] = tmp;
		}
	}
	#endregion SORT
	
	// すべての参照情報を初期化.
	private void AllParamClear(int j)
	{
		// Clears entry j only when j is inside the array, so an index past the end does nothing.
		if(this.m_cardInfoList.Length > j)
		{
			this.m_cardInfoList[j].clearParam();
		}
	}
	
	// 配置すべきカードが存在するかどうか.
	public bool GetIsNoCard(int c_num)
	{
		bool IsNoObj= false;
		// Example: with 12 cards, slot 13 gives true, meaning that slot shows an empty frame.
		if(c_num > this.getCardsCount())
		{
			IsNoObj = true;
		}
		return IsNoObj;
	}
	
	// カード一覧作成.
	public void CardList_Init(bool IsInitMake = true)
	{
		EL_Singleton<GameManager>.GetInstance().DestroyTopMenu();
		Debug.Log("Mode:" + m_cardMode);
		
		Debug.Log("|-----CardList_Init-----|");
		
		// Without a full rebuild, only unused assets are freed; the flags at the end are still
		// set.
		if(IsInitMake == false)
		{
			Resources.UnloadUnusedAssets();
		}
		else
		{
			if(this.CardListBack_Obj != null)
			{
				// The existing back object is moved under the manager itself, so it is not a child
				// of the old container during the rebuild. The null check below then reuses it
				// instead of loading a new one.
				this.CardListBack_Obj.transform.parent = this.gameObject.transform;
			}
			
			EL_Singleton<CardTutorial>.GetInstance().CardTutorialFingerDestroy();
			
			// コンテナ.
			this.CardList_Destroy();
			this.CMLContainerObj = (GameObject)Object.Instantiate(this.CardMenuListContainer);
			this.CMLContainerObj.transform.position = new Vector3(this.gameObject.transform.position.x,
				this.gameObject.transform.position.y - 180f,
				this.gameObject.transform.position.z);
			this.CMLContainerObj.transform.parent = this.gameObject.transform;
			
			// 背景.
			if(this.CardListBack_Obj == null)
			{
				this.CardListBack_Obj = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Card/_Parts/CardListBack"));
			}
			this.CardListBack_Obj.transform.parent = this.CMLContainerObj.transform;
			this.CardListBack_Obj.transform.localPosition = new Vector3(0f,85f,LAYER_0);
			
			// カード格納一覧.
			CardListCardsObj = (GameObject)Object.Instantiate(this.CardListCards);
			CardListCardsObj.transform.parent = CMLContainerObj.transform;
			CardListCardsObj.transform.localPosition = new Vector3(0f,0f,0f);
			
			string objname = "CardListCards";
			CardListCardsObj.gameObject.name = objname;
			
			// Two page objects are made, the second 600 units to the right, so paging can slide
			// between them.
			this.m_cardListPage[0] = (GameObject)Object.Instantiate(this.CardListCards);
			this.m_cardListPage[0].transform.parent = CardListCardsObj.transform;
			this.m_cardListPage[0].transform.localPosition = new Vector3(0f,0f,LAYER_4);
			
			this.m_cardListPage[1] = (GameObject)Object.Instantiate(this.CardListCards);
			this.m_cardListPage[1].transform.parent = CardListCardsObj.transform;
			this.m_cardListPage[1].transform.localPosition = new Vector3(600f,0f,LAYER_4);
			
			// カード.
			int card = 0;
			// The array holds two pages. Each page runs PageCardsLimit/5 rows of PageCardsLimit/3
			// columns; for a limit of 15 that is 3 rows of 5, with x from -180 to 180 in steps of
			// 90.
			this.cards = new GameObject[PageCardsLimit*2];
			for(int c=0;c<2;c++)
			{
				for(int j=0;j<PageCardsLimit/5;j++)
				{
		        	for(int i=0;i<PageCardsLimit/3;i++)
					{
						// Object k shows list entry k+1 across both pages; objects past the card
						// count are set up with 0 as empty frames.
						int info_num =  card+1;
						this.cards[card] = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Card/Cards_Card1"));
						this.cards[card].transform.parent = this.m_cardListPage[c].transform;
			            this.cards[card].transform.localPosition = new Vector3(-180f + (i*90f),
							LAYER_1-(j*90f), 0);
			            this.cards[card].transform.localScale = Vector3.one;
			            Cards c_cards = (Cards)this.cards[card].GetComponent(typeof(Cards));
						c_cards.initialize();
						if(info_num <= getCardsCount())
						{
							c_cards.setup(info_num);
							// Outside SET mode, each card's 1-based order in every deck writes its
							// list number into m_deckSet at [deck, order-1]. EvolSet is refilled
							// in the same way.
							if(m_cardMode != (int)CardMode.SET)
							{
								for(int d=0;d<MAX_DECK_LIMIT;d++)
								{
									int deck_order = this.m_cardInfoList[info_num].getDeckOrder(d);
									if(deck_order != 0)
									{
										m_deckSet[d,(deck_order-1)].listNo = info_num;
									}
								}
								if(m_cardInfoList[info_num].evolParam != 0)
								{
									this.EvolSet[m_cardInfoList[info_num].evolParam-1] = info_num;
								}
							}
						}
						else
						{
							c_cards.setup(0);
						}
						card++;
			        }
				}
			}
			Resources.UnloadUnusedAssets();
			
			// The sell sound is consumed so it plays once per flag set.
			if(m_cardMode == (int)CardMode.SELL && SELL_SOUND)
			{
				SELL_SOUND = false;
				this.CardManager_SEPlay((int)CARD_SOUND_ENUM.eSoundNGconfirm);
			}
			
			this.CardListCardsObj.transform.localPosition = new Vector3(0f,-7f,0f);
			
			// ページャ
			this.PagerContainerObj = (GameObject)Object.Instantiate(this.PagerContainer);
			this.PagerContainerObj.transform.parent = this.CMLContainerObj.transform;
			this.PagerContainerObj.transform.localPosition = new Vector3(0,-52f,LAYER_2);
			this.m_pagerContainerCtrl = (PagerButtonContainer)this.PagerContainerObj.GetComponent(typeof(PagerButtonContainer));
			
			// 矢印左
			this.PagerArrowL = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Card/_Parts/ArrowL"));
			this.PagerArrowL.transform.parent = this.CMLContainerObj.transform;
			this.PagerArrowL.transform.position = new Vector3(-225f,this.PagerContainerObj.transform.position.y + 170f,LAYER_4);
			this.PagerArrowL.renderer.enabled = false;
			// 矢印右
			this.PagerArrowR = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Card/_Parts/ArrowR"));
			this.PagerArrowR.transform.parent = this.CMLContainerObj.transform;
			this.PagerArrowR.transform.position = new Vector3(225f,this.PagerContainerObj.transform.position.y + 170f,LAYER_4);
			this.PagerArrowR.renderer.enabled = false;
			
			// ドロップボックス.
			if(m_cardMode == (int)CardMode.EVOL)
			{
				// ソート変更.
				if(this.getSortButton())
				{
					this.setSortButton(false);
				}
				else
				{
					this.DropBoxInit();
				}
			}
			else
			{
				this.setSortButton(false);
				this.DropBoxInit();
			}
			
			if(m_cardMode == (int)CardMode.SET)
			{
				// デッキのバックアップ.
				this.BackupDeckSet();
			}
			EL_Singleton<CardTutorial>.GetInstance().CardTutorialFingerDestroy();
			// Fade-in runs only when the list was opened from a menu action, and the flag is
			// cleared so it runs once.
			if(this.IsForMenuAction == true)
			{
				this.IsForMenuAction = false;
				EL_Singleton<FaderManager>.GetInstance().FadeIn_Master(null);
			}
		}
		IS_CARDSTATUSVIEW = false;
		IsListMove = true;
	}
	
	private int getCardsIndexFromInfoListNo(int infoNo)
	{
		// Linear search over the card objects for the one whose Cards index equals infoNo; returns
		// -1 when no object holds that number.
		for(int i=0;i<this.cards.Length;i++)
		{
			Cards c = (Cards)cards[i].GetComponent(typeof(Cards));
			if(c.getIndex() == infoNo)
			{
				return i;
			}
		}
		return (-1);
	}
	
	public string GetPagerText_CardsCount()
	{
		return this.getCardsCount() + " / " + CardsLimit;
	}
	public string GetPagerText_PagerCount()
	{
		// Both values are 0-based and shown 1-based. Example: ListPage 0 and GetPagerLimit 2 give
		// "1 / 3".
		return (this.ListPage+1).ToString() + " / " + (GetPagerLimit()+1).ToString();
	}
	
	// ドロップボックスを破棄.
	public void DropBox_Destroy()
	{
		Debug.Log("|-----DropBox_Destroy-----|");
		Object.Destroy(this.DropBoxObj);
	}
	// ドロップボックスを作成.
	public void DropBoxInit()
	{
		Debug.Log("|-----DropBoxInit-----|");
		// The old drop box is destroyed first, so only one exists. Modes without a case keep an
		// empty drop box placed 160 units above the manager.
		this.DropBox_Destroy();
		DropBoxObj = (GameObject)Object.Instantiate(DropBox);
		this.DropBoxObj.transform.position = new Vector3(this.gameObject.transform.position.x,
			this.gameObject.transform.position.y + 160f,
			this.gameObject.transform.position.z);
		this.DropBoxObj.transform.parent = this.gameObject.transform;
		switch(this.GetMode())
		{
			case (int)CardMode.SET:
			DropBoxDeckInit();
			break;
			case (int)CardMode.MIX:
			DropBoxMixInit();
			break;
			case (int)CardMode.EVOL:
			DropBoxEvolInit();
			break;
			case (int)CardMode.SELL:
			DropBoxSellInit();
			break;
			default:
			break;
		}
		Resources.UnloadUnusedAssets();
	}
	
	#region STATUS
	// 送信ボタンステータスの状態チェック.
	public int getSubmitButtonStatus()
	{
		return (m_submitButtonState);
	}
	private void submitStatusOK()
	{
		m_submitButtonState = (int)SUBMIT_STATUS.OK;
	}
	private void submitStatusReset()
	{
		m_submitButtonState = (int)SUBMIT_STATUS.NOSET;
	}
	public bool getIsRedTrans()
	{
		return(this.IsRedTrans);
	}
	#endregion SET STATUS
	
	#region DROP_BOX
	private void CreateDropBoxHeader(InType inType, GameObject in_parent)
	{
		// The first switch creates the header objects and the second fills their text and
		// positions. Index 0 of DropBoxHeaderfont is never filled, and the reparent loop starts at
		// 1. The deck case sizes the array to 1, so none of its entries are reparented.
		int param_font_num = 0;
		
		switch(inType)
		{
			case InType.DboxHeaderDeck:
				param_font_num = 1;
				DropBoxHeaderfont = new GameObject[param_font_num];
				param_text = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Card/_Fonts/headerfont_1"));
				deck_num_text = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Card/_Fonts/headerfont_1"));
				break;
			case InType.DboxHeaderMix:
				param_font_num = 3;
				// Mix reuses objects that already exist and creates only the missing ones, while
				// evolution and sell replace them on every call.
				if(DropBoxHeaderfont == null || DropBoxHeaderfont.Length != param_font_num)
				{
					DropBoxHeaderfont = new GameObject[param_font_num];
				}
				if(DropBoxHeaderfont[2] == null)
				{
					DropBoxHeaderfont[2] = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Card/_Fonts/headerfont_money"));
				}
				if(DropBoxHeaderfont[1] == null)
				{
					DropBoxHeaderfont[1] = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Card/_Icons/icon_money"));
				}
				if(param_text == null)
				{
					param_text = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Card/_Fonts/headerfont_2"));
				}
				if(mix_exp_param_text == null)
				{
					mix_exp_param_text = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Card/_Fonts/headerfont_3"));
				}
				break;
			case InType.DboxHeaderEvol:
				param_font_num = 3;
				DropBoxHeaderfont = new GameObject[param_font_num];
				DropBoxHeaderfont[2] = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Card/_Fonts/headerfont_money"));
				DropBoxHeaderfont[1] = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Card/_Icons/icon_money"));
				param_text = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Card/_Fonts/headerfont_2"));
				break;
			case InType.DboxHeaderSell:
				param_font_num = 3;
				DropBoxHeaderfont = new GameObject[param_font_num];
				DropBoxHeaderfont[2] = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Card/_Fonts/headerfont_money"));
				DropBoxHeaderfont[1] = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Card/_Icons/icon_money"));
				param_text = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Card/_Fonts/headerfont_4"));
				break;
			default:
				break;
		}
		
		// Only indices 1 and 2 get a parent here; param_text is reparented on its own, and deck
		// and mix text objects are attached in the second switch.
		for(int i=1;i<param_font_num;i++)
		{
			DropBoxHeaderfont[i].transform.parent = in_parent.transform;
		}
		param_text.transform.parent = in_parent.transform;
		
		switch(inType)
		{
			case InType.DboxHeaderDeck:
				param_text.transform.localPosition = new Vector3(225f,184f,LAYER_2);
				param_text.GetComponentInChildren<exSpriteFont>().text = GameString.GetString("CARD_COST")+GetTotalDeckCost() + " / " + m_deckCostLimit;
				// IsRedTrans marks an over-limit total. Example: deck cost 12 with a limit of 10
				// sets it to true.
				if(GetTotalDeckCost() <= m_deckCostLimit)
				{
					IsRedTrans = false;
				}
				else
				{
					IsRedTrans = true;
				}
				deck_num_text.transform.parent = in_parent.transform;
				deck_num_text.transform.localPosition = new Vector3(45f,184f,LAYER_2);
				deck_num_text.GetComponentInChildren<exSpriteFont>().text = GameString.GetString("CARD_DECK_NAME") + (this.m_curDeckNo+1).ToString();
				break;
			case InType.DboxHeaderMix:
				mix_exp_param_text.transform.parent = in_parent.transform;
				mix_exp_param_text.GetComponentInChildren<exSpriteFont>().text = GameString.GetString("CARD_GET_EXP")+this.getTotalMixExp().ToString("#,0");
				DropBoxHeaderfont[2].GetComponentInChildren<exSpriteFont>().text = UserMoney.ToString("#,0");
				DropBoxHeaderfont[2].GetComponentInChildren<exSpriteFont>().Commit();
				param_text.GetComponentInChildren<exSpriteFont>().text = GameString.GetString("CARD_VALUE_TOTAL")+this.getTotalMixCost().ToString("#,0");
				// Red when the mix cost exceeds the player's money; "#,0" groups thousands, so
				// 12345 shows as 12,345 with the current culture's separator.
				if(this.getTotalMixCost() <= UserMoney)
				{
					IsRedTrans = false;
				}
				else
				{
					IsRedTrans = true;
				}
				DropBoxHeaderfont[2].transform.localPosition = new Vector3(18f,174f,LAYER_2);
				DropBoxHeaderfont[1].transform.localPosition = new Vector3(-108f,180f,LAYER_2);
				param_text.transform.localPosition = new Vector3(225f,195f,LAYER_2);
				mix_exp_param_text.transform.localPosition = new Vector3(225f,177f,LAYER_2);
				break;
			case InType.DboxHeaderEvol:
				DropBoxHeaderfont[2].GetComponentInChildren<exSpriteFont>().text = UserMoney.ToString("#,0");
				DropBoxHeaderfont[2].GetComponentInChildren<exSpriteFont>().Commit();
				// The amount is appended to whatever text the prefab already has rather than
				// replacing it.
				param_text.GetComponentInChildren<exSpriteFont>().text += this.getTotalEvolCost().ToString("#,0");
				if(this.getTotalEvolCost() <= UserMoney)
				{
					IsRedTrans = false;
				}
				else
				{
					IsRedTrans = true;
				}
				DropBoxHeaderfont[2].transform.localPosition = new Vector3(18f,174f,LAYER_2);
				DropBoxHeaderfont[1].transform.localPosition = new Vector3(-108f,180f,LAYER_2);
				param_text.transform.localPosition = new Vector3(225f,184f,LAYER_2);
				break;
			case InType.DboxHeaderSell:
				DropBoxHeaderfont[2].GetComponentInChildren<exSpriteFont>().text = UserMoney.ToString("#,0");
				DropBoxHeaderfont[2].GetComponentInChildren<exSpriteFont>().Commit();
				param_text.GetComponentInChildren<exSpriteFont>().text += this.totalCardsSellPrice.ToString("#,0");
				param_text.GetComponentInChildren<exSpriteFont>().Commit();
				// Selling never marks the header red, whatever the totals are.
				IsRedTrans = false;
				DropBoxHeaderfont[2].transform.localPosition = new Vector3(-28f,174f,LAYER_2);
				DropBoxHeaderfont[1].transform.localPosition = new Vector3(-153f,180f,LAYER_2);
				param_text.transform.localPosition = new Vector3(225f,184f,LAYER_2);
				break;
			default:
				break;
		}
	}
	public void DropBoxHit(Vector3 in_cardpos,string in_name="")
	{
		Debug.Log("--------------------DropBoxHit--------------------");
		Debug.Log("DropBoxHit:" + in_cardpos);
		Debug.Log("DropBoxHit:" + in_name);
		// Callers must pass the card's list number as in_name; int.Parse throws a FormatException
		// for non-numeric text, including the empty default.
		int infoNo = int.Parse(in_name);
		// The card's world position goes to a screen point and back to a UI camera ray, so the hit
		// is whatever lies under the dropped card. hitname is the hit object's parent name, and
		// _hitname is the collider's own name.
		Ray mouseRay = EL_Singleton<GameManager>.GetInstance().UICamera.ScreenPointToRay(
			EL_Singleton<GameManager>.GetInstance().UICamera.WorldToScreenPoint(in_cardpos));
		RaycastHit mouseRayHit;
		string hitname = string.Empty;
		string _hitname = string.Empty;
		if(Physics.Raycast(mouseRay,out mouseRayHit,1000) 
			&& (mouseRayHit.collider.gameObject.transform.parent != null))
		{
			hitname = mouseRayHit.collider.gameObject.transform.parent.gameObject.name;
			_hitname = mouseRayHit.collider.gameObject.name;
			Debug.Log("hitname:" + hitname);
		}
		// Drops onto the listed UI objects are ignored. A miss leaves both names empty, which
		// passes this filter, but then no branch below matches, so nothing happens.
		if(hitname != "UICameraDialog" 
			&& hitname != "BottomMenuManager" 
			&& hitname != "SortManager" 
			&& hitname != "dropbox_submit(Clone)" 
			&& hitname != "CardListBack(Clone)" 
			&& hitname != "PagerButtonContainer(Clone)" 
			)
		{
			if(GetMode() == (int)CardMode.SET)
			{
				// Slot names map to 1-based deck positions. Example: NOSET_2 gives b_num 3.
				if(hitname == "NOSET_0" || hitname == "NOSET_1" || hitname == "NOSET_2" || hitname == "NOSET_3" || hitname == "NOSET_4")
		        {
		        	int b_num = 0;
		        	if(hitname == "NOSET_0")
					{
		        		b_num = 1;
		        	}
					else if(hitname == "NOSET_1")
					{
		        		b_num = 2;
		        	}
					else if(hitname == "NOSET_2")
					{
		        		b_num = 3;
		        	}
					else if(hitname == "NOSET_3")
					{
		        		b_num = 4;
		        	}
					else if(hitname == "NOSET_4")
					{
		        		b_num = 5;
		        	}
		        	if(b_num != 0)
					{
			        	DropBoxDeckCardSet(in_cardpos,in_name,b_num);
		        	}
		        }
				else if(_hitname != string.Empty && _hitname == "CardBodyL")
				{
		        	// Dropping onto a large card body only changes the deck when the dragged card
		        	// is not yet in the current deck.
		        	if(m_cardInfoList[infoNo].getDeckOrder(m_curDeckNo) == 0)
					{
		            	DropBoxDeckChange(in_cardpos,in_name);
					}
				}
			}
			else if(GetMode() == (int)CardMode.EVOL)
			{
				if(hitname == "Cards_Card_LN" || hitname == "Cards_Card_N")
				{
					DropBoxEvolCardSet(in_name);
				}
				else if(_hitname != string.Empty && _hitname != "CardBodyS" && _hitname != "CardBodyY")
				{
					if(m_cardInfoList[MixParamPurge(infoNo)].evolParam == 0)
					{
						DropBoxEvolCardSet(in_name);
					}
				}
			}
			else if(GetMode() == (int)CardMode.MIX)
			{
				if(hitname == "Cards_Card_LN" || hitname == "Cards_Card_N" || hitname == "NC_1")
				{
					DropBoxMixCardSet(in_cardpos,in_name);
				}
				else if(_hitname != string.Empty && _hitname != "CardBodyS" && _hitname != "CardBodyY")
				{
					// Mix also accepts NC_1 as a target; a card that already has a mix slot is not
					// added again through this branch.
					if(getCardsMixParam(MixParamPurge(infoNo)) == 0)
					{
						DropBoxMixCardSet(in_cardpos,in_name);
					}
				}
			}
			else if(GetMode() == (int)CardMode.SELL)
			{
				if(hitname == "Cards_Card_LN" || hitname == "Cards_Card_N" || hitname == "NC_1")
				{
					DropBoxSellCardSet(in_cardpos,in_name);
				}
				else if(_hitname != string.Empty && _hitname != "CardBodyS" && _hitname != "CardBodyY")
				{
					// Unlike mix and evolution, sell checks the parsed list number directly,
					// without MixParamPurge.
					if(m_cardInfoList[infoNo].sellParam == 0)
					{
						DropBoxSellCardSet(in_cardpos,in_name);
					}
				}
			}
		}
		Debug.Log("--------------------DropBoxHit--------------------");
	}
	#endregion CardManager
}
