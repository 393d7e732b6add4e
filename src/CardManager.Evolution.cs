/*
 * Handles the evolution and mix screens' drop box, where one base card and up to eight material
 * cards are chosen. Dropping a card on the evolution box goes to DropBoxEvolCardSet, which fills
 * the EvolSet slots with card-info indexes. DropBoxEvolInit then redraws the box, and
 * CardEvolStart checks the result through GetEvolSubmitError and IsEvolSubmitOK before showing a
 * confirm dialog. Confirming sends the request, and a chain of three image-download callbacks ends
 * by starting the evolution movie. The mix half works the same way on MixSet: it rebuilds or
 * reuses the box objects, snapshots the base card's stats and totals the material experience.
 */
using System;
using System.Collections;

using UnityEngine;


public partial class CardManager : EL_Singleton<CardManager>
{
	
	/// <summary>
	/// Runs when the player submits an evolution. If the check passes, it locks hits with the
	/// shadow layer and opens a confirm dialog whose close callback is onEvolConfirm. Otherwise it
	/// maps the error code to a warning dialog.
	/// </summary>
	private void CardEvolStart()
	{
		Debug.Log("/================/CardEvolStart/================/");
		if( IsEvolSubmitOK ())
		{
			// SetRendaSafe and the hit shadow are set up before the dialog opens, so further
			// touches cannot reach the cards behind it while the player decides.
			SetRendaSafe(1);
			
			CreateCardsHitShadow();
			
			string dialog_title;
			string dialog_body;
			
			dialog_title=GameString.GetString("CARD_EVOL_DIALOG_TITLE");
			dialog_body = GameString.GetString("CARD_EVOL_DIALOG_BODY");

			// The dialog prefab is instantiated first so that DialogManager.GetInstance() has a
			// live dialog to configure in the following calls.
			Instantiate (Resources.Load("Prefabs/System/Dialog"));
			DialogManager.GetInstance().SetDialogInfo
			(
				2
				,dialog_title	//title
				,dialog_body	//body
			);
			DialogManager.GetInstance().SetAutoDestroy(true);
			DialogManager.GetInstance().SetOnCloseCompleteDelegate(onEvolConfirm);
		}
		else
		{
			// A result of 0 can still land here when IS_EVOL_SUBMIT_OK is false or the money check
			// in IsEvolSubmitOK fails. In that case, as with codes 1, 2, 7 and 8, dialog_body
			// stays empty and no dialog is shown.
			int result=GetEvolSubmitError();
			//fail_check
			Debug.Log("GetEvolSubmitError status:"+GetEvolSubmitError());
						
			string dialog_title=GameString.GetString("CARD_EVOL_DIALOG_TITLE");
			string dialog_body=string.Empty;
			
			// Codes 3 (no materials) and 4 (material count differs from the required count) share
			// the "no card" warning. For example, a base needing 3 materials with 2 placed returns
			// 4.
			if( result == 4 || result == 3)
			{
				dialog_body=GameString.GetString("CARD_EVOL_DIALOG_WARNING_NOCARD");
			}
			else if(result == 5)
			{
				dialog_body=GameString.GetString("CARD_EVOL_DIALOG_WARNING_NOMONEY");
			}
			else if(result == 6)
			{
				dialog_body=GameString.GetString("CARD_EVOL_DIALOG_WARNING_MAXLV");
			}
			
			// When no warning text applies, nothing will ever call onEvolErrorConfirm, so touch
			// input has to be released right here or the screen would stay locked.
			if( dialog_body != string.Empty)
			{
				Instantiate (Resources.Load("Prefabs/System/Dialog"));
				DialogManager.GetInstance().SetDialogInfo
				(
					1
					,dialog_title	//title
					,dialog_body	//body
				);
				DialogManager.GetInstance().SetAutoDestroy(true);
				DialogManager.GetInstance().SetOnCloseCompleteDelegate(onEvolErrorConfirm);
			}
			else
			{
				//タッチ再稼働
				m_touchLock = false;
			}
		}
	}

	/// <summary>
	/// Sends the evolution request, then clears the submit button state so it cannot be pressed
	/// again while the request is pending.
	/// </summary>
	private void GoEvolution()
	{
		CardManagerNetworkRequest_Evol();

		submitStatusReset();
	}
	
	/// <summary>
	/// Close callback of the confirm dialog. On OK the request goes out and the screen fades out;
	/// EvolMovInit fades it back in later. On cancel the hit shadow created in CardEvolStart is
	/// removed so the card list can be touched again.
	/// </summary>
	private void onEvolConfirm(int result)
	{
		//ユーザー操作
		if( result == 1 )		//OKだった場合
		{
			//進化リクエスト
			GoEvolution();
			FaderManager.GetInstance().FadeOut_Master (null);
		}
		else					//NGだった場合
		{
			//タッチ再稼働
			m_touchLock = false;
			
			//細工用
			DeleteCardsHitShadow();
		}
	}
	
	/// <summary>
	/// Close callback of the warning dialog; the result value is ignored because every close leads
	/// to the same cleanup.
	/// </summary>
	private void onEvolErrorConfirm(int result)
	{
		DeleteCardsHitShadow();
		//タッチ再稼働
		m_touchLock = false;
	}
	
	/// <summary>
	/// Starts the evolution movie: it plays the gacha BGM, parents the movie prefab under this
	/// object at identity position and scale, disables the UI camera so the UI is not drawn over
	/// it, and fades in from the fade-out begun in onEvolConfirm.
	/// </summary>
	private void EvolMovInit()
	{
		SoundManager.GetInstance().Play(SoundManager.BGM.Gacha);
		
		scene_obj = (GameObject)Instantiate(Resources.Load("Prefabs/Card/_Hoshi/Evol_mov"));
		scene_obj.transform.parent = gameObject.transform;
		scene_obj.transform.localPosition = Vector3.zero;
		scene_obj.transform.localScale = Vector3.one;
		GameManager.GetInstance().UICamera.enabled=false;
		FaderManager.GetInstance().FadeIn_Master (null);
	}
	
	/// <summary>
	/// Rebuilds the evolution box. With a base card set, its image is loaded first and
	/// delegateDropBoxEvolInit runs as the load callback; with no base card it runs at once.
	/// </summary>
	private void DropBoxEvolInit()
	{
		Debug.Log("DropBoxEvolInit===========================================");
		Debug.Log("==========================================================");
		Debug.Log("==========================================================");
		EVOL_IMAGE_LOAD_COMPLETE=false;
		
		if( EvolSet[0] != 0)
		{
			int get_idx=getUserCardIdx(EvolSetCardID[0]);
			
			// The delegate is assigned before loadImageEvol is called so that it is already in
			// place when the load completes.
			m_loadImageDelegate = delegateDropBoxEvolInit;
			loadImageEvol(((UserCardData)userCardList[get_idx]).cardId);
		}
		else
		{
			delegateDropBoxEvolInit();
		}
	}
	
	/// <summary>
	/// Destroys and recreates the whole box container, then places one large background at slot 0
	/// and eight small ones in a 4x2 grid. It then places cards over them from EvolSet, and finally
	/// may start the after-image download chain.
	/// </summary>
	private void delegateDropBoxEvolInit()
	{
		//削除
		GameObject.Destroy(DropBoxContainerObj);
		
		//コンテナ作成
		DropBoxContainerMake();
		
		//送信ボタン状態のチェック
		if( IsEvolSubmitOK() == true)
		{
			submitStatusOK();
		}
		else
		{
			submitStatusReset();
		}

		//作成(元カード)############################
		//初期化
		int m_cnt=0;
		int m_row=0;
		int sc_c=1;
		
		//カードの土台を作成
		DropBoxcards_back = new GameObject[9];
		// Layout trace: m_row starts at 0 and sc_c at 1. Slot 0 uses a fixed position and bumps
		// m_row to 1. Slots 1 to 4 get x = -152 + 85*m_row, that is -67, 18, 103 and 188, with y =
		// 195 - 85 = 110. When m_row reaches 5 it wraps to 1 and sc_c becomes 2, so slots 5 to 8
		// repeat those x values at y = 25.
		for(int i=0;i<9;i++)
		{
			if( i != 0)
			{
				DropBoxcards_back[i]= (GameObject)Instantiate(Resources.Load("Prefabs/Card/Cards_Card_N"));
				DropBoxcards_back[i].transform.parent = DropBoxContainerObj.transform;
				DropBoxcards_back[i].transform.localPosition = new Vector3(-152f+(m_row*85),195f+(sc_c*-85),LAYER_1);
				DropBoxcards_back[i].transform.localScale = new Vector3(1f,1f,1f);
				DropBoxcards_back[i].name = "Cards_Card_N";
			}
			else
			{
				DropBoxcards_back[i]= (GameObject)Instantiate(Resources.Load("Prefabs/Card/Cards_Card_LN"));
				DropBoxcards_back[i].transform.parent = DropBoxContainerObj.transform;
				DropBoxcards_back[i].transform.localPosition = new Vector3(-178f,90f,LAYER_1);
				DropBoxcards_back[i].transform.localScale = new Vector3(1f,1f,1f);
				DropBoxcards_back[i].name = "Cards_Card_LN";
			}
			m_row++;
			
			if( m_row == 5 )
			{
				m_row=1;
				sc_c++;
			}
			
		}
		
		//カードの土台にカード実装(素材)
		m_cnt=0;
		m_row=0;
		sc_c=1;
		DropBoxcards = new GameObject[9];
		// This second pass repeats the same grid arithmetic at LAYER_2, so each card sits directly
		// over its background from the first pass.
		for(int i2=0;i2<9;i2++)
		{
			m_cnt=0;
			//DropBox:カード表示準備
			{
				
				Debug.Log("DropBoxEvolInit-i:"+i2);
				

				if( i2 != 0  )		//[0]番目じゃない時はカード登録(通常サイズ)
				{
					Debug.Log("EvolSet[i]"+EvolSet[i2]);
					// A filled material slot is named by its slot number (1 to 8) in decimal,
					// which is how later handlers tell which slot a touched card belongs to.
					if( EvolSet[i2] != 0)
					{
						DropBoxcards[i2]= (GameObject)Instantiate(Resources.Load("Prefabs/Card/Cards_Card_sell"));
					
						DropBoxcards[i2].transform.parent = DropBoxContainerObj.transform;
						DropBoxcards[i2].transform.localPosition = new Vector3(-152f+(m_row*85),195f+(sc_c*-85),LAYER_2);
						DropBoxcards[i2].transform.localScale = new Vector3(1f,1f,1f);
						
						//ボックスのカードに[i]を書き込み
						m_cnt=i2;
						string m_name = m_cnt.ToString("D");
						DropBoxcards[i2].name=m_name;
						
					}
					else
					{
						// An empty material slot still shows a blank card when the base card's
						// evolSozai entry for that slot (index i2-1) is positive. A required but
						// missing material therefore stays visible, while unused slots are left
						// bare.
						if( EvolSet[0] != 0)
						{
							if(m_cardInfoList[getCardInfoIdx(EvolSetCardID[0])].evolSozai[i2-1] > 0)
							{
								//もう一つ空カードを表示
								DropBoxcards[i2]= (GameObject)Instantiate(Resources.Load("Prefabs/Card/Cards_Card_sell"));
								DropBoxcards[i2].transform.parent = DropBoxContainerObj.transform;
								DropBoxcards[i2].transform.localPosition = new Vector3(-152f+(m_row*85),195f+(sc_c*-85),LAYER_2);
								DropBoxcards[i2].transform.localScale = new Vector3(1f,1f,1f);
								m_cnt=i2;		
								string m_name = m_cnt.ToString("D");
								DropBoxcards[i2].name=m_name;
							}
						}
					}
				}
				else
				{
					Debug.Log("!!!!==================!!!!");
					
					//先頭のカードを作成する処理
					Debug.Log("EvolSet[i] :"+EvolSet[i2]);
					// Unlike the material slots, the base card object is named by its card-info
					// index from getCardInfoIdx rather than by its slot number.
					if( EvolSet[i2] != 0)
					{
						DropBoxcards[i2]= (GameObject)Instantiate(Resources.Load("Prefabs/Card/Cards_Card_L1"));
						
						DropBoxcards[i2].transform.parent = DropBoxContainerObj.transform;
						DropBoxcards[i2].transform.localPosition = new Vector3(-175f,90f,LAYER_2);
						DropBoxcards[i2].transform.localScale = new Vector3(1f,1f,1f);
						
						m_cnt=getCardInfoIdx(EvolSetCardID[i2]);

						string m_name = m_cnt.ToString("D");
						DropBoxcards[i2].name=m_name;
						
					}
					else
					{
						
						// With no base card, a cover part is shown over the box in place of the
						// large card.
						dropbox_parts = new GameObject[1];
						dropbox_parts[0] = (GameObject)Instantiate(Resources.Load("Prefabs/Card/_Parts/Sozai_Cover"));
						dropbox_parts[0].transform.parent = DropBoxContainerObj.transform;
						dropbox_parts[0].transform.localPosition = new Vector3(0,80,LAYER_2);
					}
					
				}
				m_row++;
				if( m_row == 5 )
				{
					m_row=1;
					sc_c++;
				}
			}
		}
		
		//ヘッダーの作成
		CreateDropBoxHeader(InType.DboxHeaderEvol,DropBoxContainerObj);
		
		// When the evolution effect is pending, the first download is the after-evolution middle
		// image; its callback chains to the big image and then to the before images.
		if( IsCardEvolEffect == true)
		{
			string[] m_path = new string[1];
			m_path[0]=Cards.GetImagePath( evolMiddleImagename_dump );
			NetworkRequestManager.GetInstance().requestImagesByPath (
				m_path						//downloadPath
				,OnEvolMiddleImagesByPathComplete	//RecievedAllTextures
				,0									//id
			);
			
		}
		
	}
	
	/// <summary>
	/// Removes the evolution selection when the touch position hits a box object. The base and the
	/// materials are both cleared, so removing any one card empties the whole set. The box, the
	/// card list and the submit button are then refreshed.
	/// </summary>
	public void CardEvolCardRemove(Vector3 in_cardpos,string in_name)
	{
		Debug.Log("|----DropBoxEvolCardSet-----|");
		Debug.Log("|--------------------------|");
		
		
		//選ばれた箱を調べる(u_は素材ボックスではありません)
		string u_name="";
		// An empty string from the raycast means nothing in the box was hit, and the method then
		// does nothing.
		u_name=CardManager_RaycastHit(in_cardpos);
		
		string getname=u_name;
		Debug.Log("CardEvolCardRemove:"+getname);
		// EvolParamSet runs before DropBoxEvolInit, so the redraw works from the game variables as
		// they are after the clear.
		if( u_name != "")//下記の条件が全てOKならば
		{
			//外部アクション変数のクリア
			EvolBaseClear();
			EvolSubClear();
			
			//ゲーム内変数　作成
			EvolParamSet();
			
			DropBoxEvolInit();
			
			CardList_Init(false);
			
			CardManager_SEPlay(5);
			
			IS_EVOL_SUBMIT_OK = false;
			
			if( IsEvolSubmitOK() == true)
			{
				submitStatusOK();
			}
			else
			{
				submitStatusReset();
			}	
		}
		
	}
	
	/// <summary>
	/// Sets the dropped card as the evolution base and fills every material slot automatically from
	/// the player's cards. It then recomputes the parameters, redraws the box and the list, and
	/// plays a sound.
	/// </summary>
	public void DropBoxEvolCardSet(string in_name)
	{
		
		Debug.Log("|----DropBoxEvolCardSet-----|");
		Debug.Log("|--------------------------|");
		
		
		string getname=in_name;
		
		int hand_num;
		
		// The name must be a decimal card-info index; int.Parse throws FormatException for
		// anything else.
		hand_num=int.Parse(getname);
		
		Debug.Log("c_num:"+hand_num);

		
		IS_EVOL_SUBMIT_OK = false;
		
		// Only cards with a next-evolution ID above 0 can become a base; any other drop leaves the
		// selection unchanged apart from IS_EVOL_SUBMIT_OK having been cleared just above.
		if( (getCardsEvolNextID(hand_num) > 0) )//下記の条件が全てOKならば
		{
			//外部アクション変数のクリア
			EvolBaseClear();
			EvolSubClear();
			
			//ベースカードを追加
			m_cardInfoList[hand_num].evolParam=1;
			// evolParam marks selection roles on card-info entries: 1 for the base, and 1+j for
			// the material in slot j (2 to 9).
			EvolSet[0]=hand_num;
			EvolSetCardID[0]=m_cardInfoList[hand_num].id;
			
			//進化金額をセット
			evol_base_cost = m_cardInfoList[getCardInfoIdx(EvolSetCardID[0])].evolMoney;
			
			Debug.Log("EvolSet[0] : "+EvolSet[0]);
			
			EVOL_IMAGE_LOAD_COMPLETE=false;
			RequestImagesByPath(getCardInfoIdx(EvolSetCardID[0]));
			
			int j,i;
			
			//指定さてた素材を使用して打った手札の中から一番Lvの低い物を指定する

			for(j=1;j<9;j++)
			{
				bool is_in_deck = false;
				bool is_in_favorite = false;
				// Per slot j (1 to 8), candidates are all cards whose cardID equals the base's
				// evolSozai[j-1]. Deck and favorite cards are never candidates; they are only
				// remembered so the slot can report why it stayed empty.
				ArrayList matchId = new ArrayList();
				
				EvolSet[j]=0;
				EvolSetCardID[j]=0;
				EvolSetCardParam[j].uniqueID = -1;
				EvolSetCardParam[j].type = EVOL_CARD_PARAM.NONE;
				
				//マッチングさせる(進化素材ID)
				for(i=1;i<=getCardsCount();i++)
				{
					if( m_cardInfoList[i].cardID == m_cardInfoList[hand_num].evolSozai[(j-1)] )
					{

						bool is_selected=false;
						//デッキに入っている場合は飛ばす
						if( GetIsInDeck (i))
						{
							// The k loop starts at 0 so an ID already reported for an earlier
							// slot, or stored for the base, is not reported again. Later matches
							// overwrite earlier ones, so the last unreported blocked card wins.
							bool isChecked = false;
							for(int k=0; k < j; k++)
							{
								if( EvolSetCardParam[k].uniqueID == m_cardInfoList[i].id)
								{
									isChecked = true;
									break;
								}
							}
							if( !isChecked )
							{
								EvolSetCardParam[j].uniqueID = m_cardInfoList[i].id; 
							}
							is_in_deck = true;
						}
						else if(m_cardInfoList[i].favorite != 0)
						{
							bool isChecked = false;
							for(int k=0; k < j; k++)
							{
								if( EvolSetCardParam[k].uniqueID == m_cardInfoList[i].id)
								{
									isChecked = true;
									break;
								}
							}
							if( !isChecked )
							{
								EvolSetCardParam[j].uniqueID = m_cardInfoList[i].id;
							}
							is_in_favorite = true;
						}
						else
						{
							//実装チェック
							for(int k=0;k<j;k++)
							{
								// A card already placed in slot 0 to j-1 is skipped. This keeps
								// the base out of its own materials and stops one card from
								// filling two slots that need the same cardID.
								if( EvolSet[k] == i )
								{
									is_selected=true;
								}
							}
							//未実装ならば配列に格納
							if(is_selected==false)
							{
								matchId.Add(i);
							}
						}
					}
				}
	 
				// With no free candidate, a recorded blocked card sets the slot's type. DECK wins
				// over FAVORITE when both kinds were seen, and the type stays NONE when no blocked
				// card was recorded.
				if( matchId.Count <= 0 )
				{
					if( EvolSetCardParam[j].uniqueID != -1)
					{
						if( is_in_deck )
						{
							EvolSetCardParam[j].type = EVOL_CARD_PARAM.DECK;
						}
						else if( is_in_favorite )
						{
							EvolSetCardParam[j].type = EVOL_CARD_PARAM.FAVORITE;
						}
					}
				}
				else
				{
					//手札を展開して見つかった対象の中からLvが低い者を選択
					int comp_lv = getCardsLVs((int)matchId[0]);
					// Picks the candidate with the lowest level, so stronger copies are kept.
					// Because the comparison is strict, ties keep the earliest index; for levels
					// [3, 1, 1] the second candidate is chosen.
					int low_lv_smaterial = (int)matchId[0];
					for(int ta=1; ta<matchId.Count; ta++)
					{
						int now_lv_smaterial = getCardsLVs((int)matchId[ta]);
						if( now_lv_smaterial < comp_lv)
						{
							low_lv_smaterial = (int)matchId[ta];
							comp_lv = now_lv_smaterial;
						}
					}
					
					//選択した進化素材をデータ化
					int hand_evols = low_lv_smaterial;
					
					//進化ボックスにカードを格納
					bool is_selected=false;
					//j番目の配列の時は0番目を見て空きなら出す
					Debug.Log("DropBoxEvolCardSet::CardsIds[j] :"+hand_evols);
					// This check covers slots 1 to j-1 only; the base was already excluded while
					// collecting candidates.
					for(int k=1;k<j;k++)
					{
						if( EvolSet[k] == hand_evols )
						{
							is_selected=true;
							break;
						}
					}
					if(is_selected==false)
					{
						EvolSet[j]=hand_evols;
						EvolSetCardID[j]=m_cardInfoList[hand_evols].id;
						m_cardInfoList[hand_evols].evolParam=1+j;
						
						EvolSetCardParam[j].uniqueID = m_cardInfoList[hand_evols].id;
						
						// Set once any material is placed, so a partial set still counts here;
						// GetEvolSubmitError code 4 is what rejects it.
						IS_EVOL_SUBMIT_OK = true;
					}
					
				}
			}
			
			
			// EvolParamSet must run after all slots are filled and before DropBoxEvolInit, which
			// reads the updated state to redraw.
			EvolParamSet();
			
			DropBoxEvolInit();
			
			CardList_Init(false);
			
			CardManager_SEPlay(4);
			
		}
		
	}
	
	/// <summary>
	/// True only when IS_EVOL_SUBMIT_OK is set, GetEvolSubmitError returns 0 and UserMoney covers the total
	/// evolution cost.
	/// </summary>
	bool IsEvolSubmitOK()
	{
		//素材ボックスの中身を確認
		bool result = IS_EVOL_SUBMIT_OK;
		
		//進化OKの条件をチェック
		if( GetEvolSubmitError() != 0)
		{
			result = false;
		}
		
		//進化コストを確認
		if( UserMoney >= getTotalEvolCost() )
		{
			// The money check and the IS_EVOL_SUBMIT_OK check are evaluated even after an error
			// code has cleared result; they can only turn result false, never back to true.
			if( IS_EVOL_SUBMIT_OK == true )
			{
				
			}
			else
			{
				result = false;
			}
		}
		else
		{
			result = false;
		}
		
		//決定権返却
		return result;
	}
	
	void evolCheckState()
	{
	}
	
	void mixCheckState()
	{
	}
	
	/// <summary>
	/// Last step of the image chain: it stores the before-evolution middle textures, resets every
	/// completion and request flag so a later evolution can start the chain again, and starts the
	/// movie once. IsCardEvolEffect is cleared first, so a repeated callback does not start the
	/// movie twice.
	/// </summary>
	private void OnEvolBeforeMiddleImagesByPathComplete(int result, Texture2D[] textureArray) 
	{
		// A result below 1 returns with the flags unchanged, so the chain stops here and the movie
		// never starts.
		if(result < 1)
		{
			return;
		}
		
		CardsMiddleTex_Dump=textureArray;
		BEFORE_EVOL_IMAGE_MIDDLE_COMPLETE = true;
		
		if(BEFORE_EVOL_IMAGE_MIDDLE_COMPLETE)
		{
			//進化後のパーツ
			AFTER_EVOL_IMAGE_MIDDLE_COMPLETE=false;
			AFTER_EVOL_IMAGE_BIG_COMPLETE=false;
		
			
			//リクエスト中止
			Is_AFTER_EVOL_IMAGE_BIG_REQUEST=false;
			Is_BEFORE_EVOL_IMAGE_MIDDLE_REQUEST=false;
			BEFORE_EVOL_IMAGE_MIDDLE_COMPLETE=false;
			
			if( IsCardEvolEffect)
			{
				IsCardEvolEffect = false;
				EvolMovInit();
				IS_EVOL_SUBMIT_OK = false;
			}
		}
	}
	
	//ビッグカード完了　ミドルカード対象
	private void OnEvolBigImagesByPathComplete(int result, Texture2D[] textureArray) 
	{
		
		if(result < 1)
		{
			return;
		}
		
		// Index 0 is read, so a successful result must carry at least one texture.
		evolafter_big_textureArray = textureArray;
		afterEvoltex_big=evolafter_big_textureArray[0];
		AFTER_EVOL_IMAGE_BIG_COMPLETE=true;
		
		if(AFTER_EVOL_IMAGE_BIG_COMPLETE)
		{
			// Is_BEFORE_EVOL_IMAGE_MIDDLE_REQUEST stops a repeated callback from sending a second
			// request for the before images.
			if( Is_BEFORE_EVOL_IMAGE_MIDDLE_REQUEST==false )
			{
				//前のイメージが落ちていない場合はリクエストを発行
				Is_BEFORE_EVOL_IMAGE_MIDDLE_REQUEST=true;
				
				// One path is requested per name in beforeEvolCardsMiddleName_dump, up to
				// dump_evol_before_count entries; that count has to match the filled part of the
				// name array.
				string[] m_path = new string[dump_evol_before_count];
				for(int ix=0;ix<dump_evol_before_count;ix++)
				{
					Debug.Log("EvolSet_dump-------==========-----------:"+beforeEvolCardsMiddleName_dump[ix]);
					m_path[ix]= Cards.GetImagePath( beforeEvolCardsMiddleName_dump[ix] );
				}
				NetworkRequestManager.GetInstance().requestImagesByPath (
					m_path					//downloadPath
					,OnEvolBeforeMiddleImagesByPathComplete	//RecievedAllTextures
					,0								//id
				);
				
			}
		}
	}
	
	//ミドルカード完了　ミドルカード対象
	private void OnEvolMiddleImagesByPathComplete(int result, Texture2D[] textureArray) 
	{
		// First step of the image chain started in delegateDropBoxEvolInit; it keeps the
		// after-evolution middle texture and then asks for the big one.
		if(result < 1)
		{
			return;
		}
		
		evolafter_middle_textureArray = textureArray;
		afterEvoltex_middle=evolafter_middle_textureArray[0];
		AFTER_EVOL_IMAGE_MIDDLE_COMPLETE=true;
		
		if(AFTER_EVOL_IMAGE_MIDDLE_COMPLETE)
		{
			// Is_AFTER_EVOL_IMAGE_BIG_REQUEST keeps the big-image request to one until
			// OnEvolBeforeMiddleImagesByPathComplete clears it.
			if( Is_AFTER_EVOL_IMAGE_BIG_REQUEST==false )
			{
				//前のイメージが落ちていない場合はリクエストを発行
				Is_AFTER_EVOL_IMAGE_BIG_REQUEST=true;
				
				string[] m_path = new string[1];
				m_path[0]= Cards.GetImagePath( evolbigImagename_dump );
				NetworkRequestManager.GetInstance().requestImagesByPath (
					m_path					//downloadPath
					,OnEvolBigImagesByPathComplete	//RecievedAllTextures
					,0								//id
				);
				
			}
		}
	}
	
	
	//現在進化セットに裏っかわれている素材の種類数を求める
	//配列の２番目以降をカウント
	public int GetEvolSubCount()
	{
		// Counts filled material slots 1 to 8; for example, EvolSet {b, 5, 0, 9, 0, 0, 0, 0, 0}
		// gives 2.
		int count=0;
		for (int j=1;j<9;j++)
		{
			if( EvolSet[j] != 0)
			{
				count++;
			}
		}
		return count;
	}
	
	//必要とされている素材の種類数を求める
	//配列の２番目以降をカウント
	private int GetEvolSubCount_Full()
	{
		// Counts the base's evolSozai entries above 0 among the first eight, reading
		// m_cardInfoList at EvolSet[0] directly.
		int count=0;
		
		// The count is cached in evol_subcount_full_dump once it is nonzero and reused until that
		// field is set back to 0. A count of 0 is never cached, so it is recomputed on every call.
		if( evol_subcount_full_dump == 0)
		{
			for (int j=1;j<9;j++)
			{
				if( m_cardInfoList[EvolSet[0]].evolSozai[(j-1)] > 0)
				{
					count++;
				}
			}
			evol_subcount_full_dump=count;
		}
		else
		{
			count=evol_subcount_full_dump;
		}
		
		return count;
	}
	
 
	/// <summary>
	/// Returns the first failing check in order: 1 no base, 2 base cannot evolve, 3 no materials, 4
	/// material count differs from the required count, 5 cost above UserMoney, 6 base below max
	/// level. After those pass, the material loop can set 7 or 8; 0 means every check passed.
	/// </summary>
	int GetEvolSubmitError()
	{
		int ret_int=0;
		
		Debug.Log("GetEvolSubmitError()================================>>");
		
		//1.ベースカードが進化先IDがありかつレベルマックスか
		if(EvolSet[0] != 0)		//ベースカードが存在する
		{
			if(getCardsEvolNextID(EvolSet[0])>0)		//進化可能なベースカード
			{
				//2.素材が足りているか
				if( GetEvolSubCount() != 0)
				{
					if( GetEvolSubCount() == GetEvolSubCount_Full())
					{
						//3.購入金額分あるのか
						if( getTotalEvolCost() <= UserMoney)
						{
							// Evolution needs the base at or above its maxLv; for example, level
							// 40 of 50 yields 6.
							if(m_cardInfoList[EvolSet[0]].nowLv >= m_cardInfoList[EvolSet[0]].maxLv)
							{
							
								//4.必要素材でベースカードを表しきれているかどうか
								for(int j=1;j<9;j++)
								{
									Debug.Log("EvolSet["+j+"]"+EvolSet[j]);
									// The loop does not stop at the first hit: a later slot
									// overwrites the code, and within one slot a deck hit (8)
									// overwrites a base match (7).
									if( EvolSet[j] == EvolSet[0] )		//ベースカードと素材が同じだったら
									{
										ret_int=7;//エラー処理番号
									}
									
									if( GetIsInDeck(EvolSet[j]) )		//デッキに入っていたら
									{
										ret_int=8;//エラー処理番号
									}
								}
							}
							else
							{
								ret_int=6;//エラー処理番号
							}
						}
						else
						{
							ret_int=5;//エラー処理番号
						}
					}
					else
					{
						ret_int=4;//エラー処理番号
					}
				}
				else
				{
					ret_int=3;//エラー処理番号
				}
			}
			else
			{
				ret_int=2;//エラー処理番号
			}
		}
		else
		{
			ret_int=1;//エラー処理番号	ベースカードがない
		}
		
		Debug.Log("GetEvolSubmitError ret : "+ret_int);
		return ret_int;
	}
		
	
	//カード数取得
	public int getCountDump()
	{
		// subcount_dump is set by MixParamSet to the mix material count at that moment.
		return subcount_dump;
	}
	
	/// <summary>
	/// The mix cost is the per-material base cost times the number of materials; for example, 100
	/// with 3 materials gives 300, and no materials gives 0.
	/// </summary>
	private int getTotalMixCost()
	{
		Debug.Log("---getTotalMixCost---");
		Debug.Log("base = " + mix_base_cost.ToString());
		Debug.Log("count = " + GetMixSubCount().ToString());
		Debug.Log("total = " + (mix_base_cost * GetMixSubCount()).ToString());
		Debug.Log("---------------------");
		return mix_base_cost*GetMixSubCount();
	}
	
	private int getTotalMixExp()
	{
		return mix_sozai_total_exp;
	}
	
	
	/// <summary>
	/// Prepares the data for the mix animation. It snapshots the base card's stats, records the
	/// image names and race of every slot, and sums the experience the materials will give.
	/// </summary>
	private void MixParamSet()
	{
		int m_dump=MixSet[0];
		MixBase_CardID=MixSetCardID[0];
		// One before image is kept for the base plus one per material, filling
		// beforeMixCardsMiddleName_dump indexes 0 to GetMixSubCount().
		dump_mix_before_count=GetMixSubCount()+1;
		
		beforeMixCardsMiddleName_dump[0] = m_cardInfoList[m_dump].imageNameMiddle;
		
		//種族属性をストック
		int r;
		// All nine slots are read here, including empty ones whose MixSet value is 0.
		for(r=0;r<9;r++)
		{
			CardsRaceDump[r]=GetCardsRace(MixSet[r]);
			Debug.Log("i"+ r.ToString() +" |CardsRaceDump :"+ CardsRaceDump[r]);
		}
		
		
		//現在のカード情報->合成アニメーション前データセット
		ArrayList dump_beforeData=new ArrayList();
		// The snapshot order (HP, attack, level, total exp, current-level exp, next exp, max
		// level) is what the getMixBefore getters index into; changing it shifts every getter.
		dump_beforeData.Add( m_cardInfoList[m_dump].nowHp );
		dump_beforeData.Add( m_cardInfoList[m_dump].attack );
		dump_beforeData.Add( m_cardInfoList[m_dump].nowLv );
		dump_beforeData.Add( m_cardInfoList[m_dump].totalExp );
		dump_beforeData.Add( m_cardInfoList[m_dump].nowExp );
		dump_beforeData.Add( m_cardInfoList[m_dump].nextExp );
		dump_beforeData.Add( m_cardInfoList[m_dump].maxLv );
		BeforeMixCardData=dump_beforeData;
		
		
		//経験値入手情報
		float mixtotalExp;
		mixtotalExp=0;
		mix_sozai_total_exp=0;
		
		//画像ロードリストを作る
		ArrayList cardsImageSequenceList=new ArrayList();
		
		// Slots 1 to GetMixSubCount() are read, so the materials must occupy the leading slots
		// with no gaps.
		for(int j=1;j<=GetMixSubCount();j++)
		{
			Debug.Log("mix-id:"+MixSetCardID[j].ToString());
			
			//進化前イメージ　番号保存		
			beforeMixCardsMiddleName_dump[j] = m_cardInfoList[MixSet[j]].imageNameMiddle;
			
			//合成データ追加
			cardsImageSequenceList.Add(MixSetCardID[j]);
			
			//基礎配合経験値を足す
			if( GetCardsTypes(MixSet[j]) == GetCardsTypes(MixSet[0]) )
			{
				// A material whose type equals the base's type gives finalAttrCompoExp; any other
				// gives finalCompoExp.
				mixtotalExp += (m_cardInfoList[MixSet[j]].finalAttrCompoExp);
			}
			else
			{
				mixtotalExp += (m_cardInfoList[MixSet[j]].finalCompoExp);
			}
			


			Debug.Log("|");
			Debug.Log("|");
			
			Debug.Log("mixtotalExp : "+mixtotalExp.ToString());
			
			Debug.Log("|");
			Debug.Log("|");
			
		}
		
		// The float sum is rounded up once at the end; for example, 10.2 + 5.5 = 15.7 becomes 16.
		mix_sozai_total_exp=Mathf.CeilToInt(mixtotalExp);
		
		Debug.Log("CardsNextEXPs  : "+m_cardInfoList[MixSet[0]].nextExp);
		Debug.Log("CardsTotalEXPs : "+m_cardInfoList[MixSet[0]].totalExp);
		Debug.Log("CardsNowLvExp  : "+m_cardInfoList[MixSet[0]].nowExp);
		
		Debug.Log("NextLv."+((m_cardInfoList[MixSet[0]].nextExp)-(m_cardInfoList[MixSet[0]].nowExp)-((m_cardInfoList[MixSet[0]].totalExp)-(m_cardInfoList[MixSet[0]].nowExp))));
		Debug.Log("Finish."+(mix_sozai_total_exp+m_cardInfoList[MixSet[0]].totalExp));
		
		Debug.Log("datacount:"+cardsImageSequenceList.Count);
		MixSozaiList_CardID=cardsImageSequenceList;
		subcount_dump = GetMixSubCount();

	}
	
	/// <summary>
	/// mixParam 1 marks the base card, so only that mark is cleared here; MixSubClear clears the
	/// rest.
	/// </summary>
	public void MixBaseClear()
	{
		MixBase_CardID=0;
		MixSet[0]=0;
		MixSetCardID[0]=0;
		
		for(int i=1;i<=getCardsCount();i++)
		{
			if(getCardsMixParam(i)==1)
			{
				m_cardInfoList[i].mixParam=0;
			}
		}
	}
	
	
	public void MixSubClear()
	{
		for(int i=1;i<=getCardsCount();i++)
		{
			// Clears every mark except the base's value of 1, so running MixBaseClear and
			// MixSubClear together clears all marks.
			if(getCardsMixParam(i)!=1)
			{
				m_cardInfoList[i].mixParam=0;
			}
		}
		
		for(int j=1;j<=8;j++)
		{
			MixSet[j]=0;
			MixSetCardID[j]=0;
		}
		
		if(MixSozaiList_CardID!=null)
		{
			Debug.Log("MixSozaiList_CardID reset");
			MixSozaiList_CardID=null;
		}
		
		
		mix_sozai_total_exp=0;
	}
	
	
	//モードの状態を取得する関数群
	public int MIX_MODE_STATUS_BASE()
	{
		return 0;	//基本モード
	}
	
	public int MIX_MODE_STATUS_SOZAI()
	{
		return 1;	//素材モード
	}
	
	public int getMIX_MODE()
	{
		// MIX_MODE is 1 while a base card is set and 0 otherwise, matching MIX_MODE_STATUS_SOZAI
		// and MIX_MODE_STATUS_BASE.
		return MIX_MODE;
	}
	
	/// <summary>
	/// Destroys and rebuilds the mix box from MixSet, setting MIX_MODE from whether a base card is
	/// present; the grid arithmetic matches the evolution box.
	/// </summary>
	private void DropBoxMixInit()
	{
		//削除
		GameObject.Destroy(DropBoxContainerObj);
		
		//コンテナ作成
		DropBoxContainerMake();
		
		//送信ボタン状態のチェック
		if( CardMixIsOK() == true)
		{
			submitStatusOK();
		}
		else
		{
			submitStatusReset();
		}
		
		SortMixReSet();
		
		/*-----DropBoxにカードをセットする----------*/
		//初期化
		int m_cnt=0;
		int m_row=1;
		int m_lavel=0;
		
		//カードの置キャンバスを作成
		DropBoxcards_back = new GameObject[9];
		
		// m_lavel starts at 0 and m_row at 1. Slot 0 has a fixed position, slots 1 to 4 land at x
		// = -67, 18, 103, 188 and y = 110, and slots 5 to 8 land at the same x values with y = 25.
		for(int i=0;i<9;i++)
		{
			
			if( i != 0)
			{
				DropBoxcards_back[i]= (GameObject)Instantiate(Resources.Load("Prefabs/Card/Cards_Card_N"));
				DropBoxcards_back[i].transform.parent = DropBoxContainerObj.transform;
				DropBoxcards_back[i].transform.localPosition = new Vector3(-152f+(m_lavel*85),195f+(m_row*-85),LAYER_1);
				DropBoxcards_back[i].transform.localScale = new Vector3(1f,1f,1f);
				DropBoxcards_back[i].name="Cards_Card_N";
			}
			else
			{
				//ここにプールカードがセットされる		カード(省略版)を作る
				DropBoxcards_back[i]= (GameObject)Instantiate(Resources.Load("Prefabs/Card/Cards_Card_LN"));
				DropBoxcards_back[i].transform.parent = DropBoxContainerObj.transform;
				DropBoxcards_back[i].transform.localPosition = new Vector3(-176.5f,90f,LAYER_1);
				DropBoxcards_back[i].transform.localScale = new Vector3(1f,1f,1f);
				// The next statement stores the world position of the base slot in
				// m_deckCardDropBoxPos, taken after parenting so it reflects the new container.
				DropBoxcards_back[i].name="Cards_Card_LN";
				
				//表示座標をストックしておく
				m_deckCardDropBoxPos = DropBoxcards_back[i].transform.position;
			}
			m_lavel++;
			
			
			if( m_lavel == 5 )
			{
				m_lavel=1;
				m_row++;
			}
			
		}
		
			
		//カードを実装する
		m_lavel=0;
		m_row=1;
		
		DropBoxcards = new GameObject[9];
		for(int i=0;i<9;i++)
		{
			m_cnt=0;
			int identifier;
			{
				
			
				if( i != 0  )		//MixSet[0](ベースカード)じゃない時はカード登録(通常サイズ)
				{
					if( MixSet[i] != 0)
					{
						DropBoxcards[i]= (GameObject)Instantiate(Resources.Load("Prefabs/Card/Cards_Card_sell"));
						
						DropBoxcards[i].transform.parent = DropBoxContainerObj.transform;
						// Material objects are named MixSet[i] + 20000 and the base object
						// MixSet[0] + 10000; for example, index 42 becomes "20042" as a material
						// and "10042" as the base. The two ranges tell the roles apart while
						// indexes stay below 10000.
						m_cnt=20000;
						DropBoxcards[i].transform.localPosition = new Vector3(-152f+(m_lavel*85),195f+(m_row*-85),LAYER_2);
						DropBoxcards[i].transform.localScale = new Vector3(1f,1f,1f);
						
						//ボックスのカードに識別番号を書き込み
						identifier = MixSet[i];
						identifier += m_cnt;
						string m_name = identifier.ToString("D");
						DropBoxcards[i].name=m_name;
						
					}
				}
				else
				{
	
					if( MixSet[i] != 0 )			//セットされたカードがあれば-L
					{
						//実態バージョンモード
						MIX_MODE=1;
						
						//プールカード素材
						DropBoxcards[i]= (GameObject)Instantiate(Resources.Load("Prefabs/Card/Cards_Card_L1"));
						
						DropBoxcards[i].transform.parent = DropBoxContainerObj.transform;
						m_cnt=10000;
						DropBoxcards[i].transform.localPosition = new Vector3(-175.5f,90f,LAYER_2);
						DropBoxcards[i].transform.localScale = new Vector3(1f,1f,1f);
						
						//ボックスのカードに識別番号を書き込み
						identifier = MixSet[i];
						identifier += m_cnt;
						string m_name = identifier.ToString("D");
						DropBoxcards[i].name=m_name;
					}
					else
					{
						// With no base card, the cover part sits at LAYER_4 over the empty base
						// area.
						MIX_MODE=0;
						
						//ここやめるとカードがダブって表示される
						dropbox_parts = new GameObject[1];
						dropbox_parts[0] = (GameObject)Instantiate(Resources.Load("Prefabs/Card/_Parts/Sozai_Cover"));
						dropbox_parts[0].transform.parent = DropBoxContainerObj.transform;
						dropbox_parts[0].transform.localPosition = new Vector3(0,80,LAYER_4);
					}
				}
				
				m_lavel++;
				if( m_lavel == 5 )
				{
					m_lavel=1;
					m_row++;
				}
				
				
			}
		}
		
		//ヘッダーの作成
		CreateDropBoxHeader(InType.DboxHeaderMix,DropBoxContainerObj);
		/*-/-DropBoxにカードをセットする----------*/
		
		//チュートリアム実行システムの初期化
		CardTutorial.GetInstance().TutorialDialogInit();
	}
	
	//リストの開いたなしの場合に項目数だけセットする搬送ボックス
	private void DropBoxMixInitSmallCard()
	{
		
		//送信ボタン状態のチェック
		if( CardMixIsOK() == true)
		{
			submitStatusOK();
		}
		else
		{
			submitStatusReset();
		}
		
		SortMixReSet();
		
		//各枠にオブジェクトがあるか確認をする	あったら生成を省く
		
		
		//初期化
		int m_cnt=0;
		int m_row=1;
		int m_lavel=0;
		
		//カードの置キャンバスを作成	表示確認済み
		if(DropBoxcards_back!=null){}else{DropBoxcards_back = new GameObject[9];}
		// Unlike DropBoxMixInit, this version neither destroys the container nor touches slot 0.
		// It reuses existing background and card objects, creates only the missing ones, and moves
		// and renames each of them to its slot.
		for(int i=0;i<9;i++)
		{
			if( i != 0)
			{
				if(DropBoxcards_back[i]==null){DropBoxcards_back[i]= (GameObject)Instantiate(Resources.Load("Prefabs/Card/Cards_Card_N"));}
				
				DropBoxcards_back[i].transform.parent = DropBoxContainerObj.transform;
				DropBoxcards_back[i].transform.localPosition = new Vector3(-152f+(m_lavel*85),195f+(m_row*-85),LAYER_1);
				DropBoxcards_back[i].transform.localScale = new Vector3(1f,1f,1f);
				DropBoxcards_back[i].name="Cards_Card_N";
			}
			m_lavel++;
			
			
			if( m_lavel == 5 )
			{
				m_lavel=1;
				m_row++;
			}
		}
		
		//カードを実装する
		m_lavel=0;
		m_row=1;
		
		// Existing material cards are reset through CardsSell.Initialize before being
		// repositioned, so any state from being dragged is cleared.
		if(DropBoxcards!=null)//DropBoxcardsがnullでない場合はもうあるので生成しない
		{
			//通常カードモード
			for(int i=0;i<DropBoxcards.Length;i++)
			{
				if(i!=0)
				{
					if(DropBoxcards[i]!=null)
					{
						//通常カードモード時のDropBoxcards[i]のステータスを強制的に通常設置状態にする
						DropBoxcards[i].GetComponent<CardsSell>().Initialize();
					}
				}
			}
		}
		else
		{
			//通常カードモード(初回起動-> ここから)
			DropBoxcards = new GameObject[9];
		}
		
		for(int i=0;i<9;i++)
		{
			m_cnt=0;
			if( i != 0  )		//MixSet[0](ベースカード)じゃない時はカード登録(通常サイズ)
			{
				if(MixSet[i]!=0)
				{
					// Material naming uses the same 20000 offset as DropBoxMixInit, so handlers
					// decode both builds the same way.
					if(DropBoxcards[i]==null){DropBoxcards[i]= (GameObject)Instantiate(Resources.Load("Prefabs/Card/Cards_Card_sell"));}
					
					DropBoxcards[i].transform.parent = DropBoxContainerObj.transform;
					DropBoxcards[i].transform.localPosition = new Vector3(-152f+(m_lavel*85),195f+(m_row*-85),LAYER_2);
					DropBoxcards[i].transform.localScale = new Vector3(1f,1f,1f);
					
					//ボックスのカードに識別番号を書き込み
					m_cnt=20000;
					int identifier = MixSet[i];
					identifier += m_cnt;
					string m_name = identifier.ToString("D");
					DropBoxcards[i].name=m_name;
				}
				
			}//----[1]以降に対しての処理-----
			
			
			
			m_lavel++;
			
			
			if( m_lavel == 5 )
			{
				m_lavel=1;
				m_row++;
			}
			
		}//---ループ---
		
		
		//ヘッダーの作成
		CreateDropBoxHeader(InType.DboxHeaderMix,DropBoxContainerObj);
		
		//チュートリアムの表示
		CardTutorial.GetInstance().TutorialDialogInit();
	}

	
	//型取り配合データに変換して返す
	public int getMixBeforeHP()
	{
		// These getters read the snapshot built by MixParamSet, which must have run first; indexes
		// 0 to 5 are HP, attack, level, total exp, current-level exp and next exp.
		return (int)BeforeMixCardData[0];
	}
	
	public int getMixBeforeATK()
	{
		return (int)BeforeMixCardData[1];
	}
	
	public int getMixBeforeLV()
	{
		return (int)BeforeMixCardData[2];
	}
	
	public int getMixBeforeEXP()
	{
		return (int)BeforeMixCardData[3];
	}
	
	public int getMixBeforeNowLvExp()
	{
		return (int)BeforeMixCardData[4];
	}
	
	public int getMixBeforeNextEXPs()
	{
		return (int)BeforeMixCardData[5];
	}
	
	//同じ処理を使いまわし
	public int getMixAfterHP()
	{
		// The after getters read AfterMixCardData at indexes 0 to 2 and return them as HP, attack
		// and level.
		return (int)AfterMixCardData[0];
	}
	
	public int getMixAfterATK()
	{
		return (int)AfterMixCardData[1];
	}
	
	public int getMixAfterLV()
	{
		return (int)AfterMixCardData[2];
	}
	
}
