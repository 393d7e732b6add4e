/*
 * Runs the deck-building drop box of the card screen. It keeps m_deckSet, which holds a list index
 * into m_cardInfoList and a card ID for each deck and slot, in step with each card's deck order,
 * and redraws the slot cards after drops, removals and swaps. Edits stay local until
 * CardSetDeckStart packs the slots and sends them through NetworkRequestManager, and the success
 * callbacks rebuild GameManager's deck data. Switching decks restores the backup, so unsent edits
 * are dropped, then slides a second drop box in over half a second while isChangeing blocks
 * further switches. The evolution helpers at the end read and clear the EvolSet tables, where slot
 * 0 is the base card and slots 1 to 8 are materials.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public partial class CardManager : EL_Singleton<CardManager>
{
	// -------------------------------------------------------
	/// <summary>
	/// デッキボックス初期化
	/// </summary>
	private void DropBoxDeckInit()
	{
		// Removes the touch-blocking shadow that CardSetDeckStart raises before sending a deck
		// change.
		DeleteCardsHitShadow();
	
		// データが置き換わってドロップボックス自体を作り直したので一回DestroyしてPrefabを再度GenerateGameObject
		Destroy(DropBoxContainerObj);

		DropBoxContainerMake();

		// サーバーから取得したデッキデータをゲーム内デッキにセットする
		for (int i = 0; i < MAX_DECK_LIMIT; i ++)
		{
			for (int j = 0; j < DECK_CARD_LIMIT; j ++)
			{
				// Rebuilds every deck from the per-card orders. Slot j gets the first card k whose
				// order in deck i is j + 1, and listNo 0 with cardID 0 means empty. The search
				// starts at list index 1, so 0 can mark an empty slot. For example, a card at list
				// index 7 with order 3 in deck 1 lands in m_deckSet[1, 2].
				m_deckSet[i , j].listNo = 0; 
				m_deckSet[i , j].cardID = 0;

				for (int k = 1; k <= CardsCount; k ++)
				{
					if (m_cardInfoList[k].getDeckOrder(i) == j + 1)
					{
						m_deckSet[i , j].listNo = k;
						m_deckSet[i , j].cardID = m_cardInfoList[k].id;
						break;
					}
				}
			}
		}

		// クリックしたデッキの中身を作る
		for (int i = 0; i < DECK_CARD_LIMIT; i ++)
		{
			string deckPosName;

			// Each slot object is destroyed and remade. A filled slot gets the card prefab named
			// by its list index, which the drop and remove handlers read back with int.Parse. An
			// empty slot gets the empty prefab named NOSET_ plus the slot number.
			Destroy(m_deckCard[i]);

			if (m_deckSet[m_curDeckNo , i].listNo != 0)
			{
				m_deckCard[i] = (GameObject) Instantiate(Resources.Load("Prefabs/Card/Cards_Card_L1"));
				deckPosName = m_deckSet[m_curDeckNo , i].listNo.ToString("D");
			}
			else
			{
				m_deckCard[i] = (GameObject) Instantiate(Resources.Load("Prefabs/Card/Cards_Card_LN"));
				deckPosName = "NOSET_" + i.ToString("D"); 
			}
			m_deckCard[i].gameObject.name = deckPosName;
			m_deckCard[i].transform.parent= DropBoxContainerObj.transform;

			// Slot 0 is the leader: it is drawn at full scale at (-176.5, 90) and its position is
			// kept in m_deckCardDropBoxPos. The others step 85 units right from -152 at 0.8 scale,
			// so slot 1 sits at x -67 and slot 4 at x 188.
			if (i != 0)
			{
				m_deckCard[i].transform.localPosition = new Vector3(-152.0f + i * 85.0f, 70.0f, LAYER_2);
				m_deckCard[i].transform.localScale = new Vector3(0.8f, 0.8f, 1.0f);
			}
			else
			{
				m_deckCard[i].transform.localPosition = new Vector3(-176.5f, 90.0f, LAYER_2);
				m_deckCard[i].transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
				m_deckCardDropBoxPos = m_deckCard[i].transform.localPosition;
			}
		}
		CreateDropBoxHeader(InType.DboxHeaderDeck, DropBoxContainerObj);

		// チュートリアル定義
		EL_Singleton<CardTutorial>.GetInstance( ).TutorialDialogInit( );
	}
	
	//=====================================================================
	/// <summary>
	/// 裏に回ってるドロップボックス用の箱（次のデッキ表示などに使う）
	/// </summary>
	public void CreateSubDropBox( )
	{
		// Builds the incoming drop box 650 units right of this object, under DropBoxObj;
		// _DeckChange repositions it before sliding it in.
		subDropBoxContainerObj = (GameObject)Instantiate(DropBoxContainer);
		subDropBoxContainerObj.transform.position = new Vector3(gameObject.transform.position.x + 650, gameObject.transform.position.y + 170, gameObject.transform.position.z);
		subDropBoxContainerObj.transform.parent = DropBoxObj.transform;

		// The back prefab is chosen by appending m_cardMode to the resource path.
		subDropBoxBackObj = (GameObject)Instantiate(Resources.Load("Prefabs/Card/_Parts/dropboxback" + m_cardMode));
		subDropBoxBackObj.transform.parent = subDropBoxContainerObj.transform;
		subDropBoxBackObj.transform.position = new Vector3( gameObject.transform.position.x + 650, gameObject.transform.position.y + 272, LAYER_0 );

		//合計コストが超過していたら赤くする
		if (GetTotalDeckCost( ) > m_deckCostLimit)
		{
			// IsRedTrans marks the cost as over whenever the current deck's total exceeds
			// m_deckCostLimit.
			IsRedTrans = true;
		}
		else
		{
			IsRedTrans = false;
		}

		sub_param_text = (GameObject) Instantiate( Resources.Load( "Prefabs/Card/_Fonts/headerfont_1" ) );
		sub_param_text.transform.parent = subDropBoxContainerObj.transform;
		sub_param_text.transform.localPosition = new Vector3(225.0f, 184.0f, LAYER_2);
		exSpriteFont headerFont3 = sub_param_text.GetComponentInChildren<exSpriteFont>();
		// The prefab's own text is kept as a prefix and the cost is appended as total / limit,
		// e.g. 23 / 20 when over; _DeckChange later overwrites it with the CARD_COST string.
		string costTxt = headerFont3.text;
		headerFont3.text = costTxt + GetTotalDeckCost( ) + " / "+ m_deckCostLimit;
		
		
		sub_deck_num_text = (GameObject) Instantiate( Resources.Load( "Prefabs/Card/_Fonts/headerfont_1" ) );
		sub_deck_num_text.transform.parent = subDropBoxContainerObj.transform;
		sub_deck_num_text.transform.localPosition = new Vector3( 45.0f, 184.0f, LAYER_2 );
		sub_deck_num_text.GetComponentInChildren<exSpriteFont>( ).text = GameString.GetString("CARD_DECK_NAME") + (m_curDeckNo + 1);
	}

	// カードのデッキインOK
	public void DropBoxDeckCardSet(Vector3 in_cardpos, string in_name , int in_deckpos)
	{
		Debug.Log ("|----DropBoxDeckCardSet----|");
		Debug.Log ("|--------------------------|");
		
		Debug.Log("in_name:" + in_name );
		Debug.Log("in_deckpos:" + in_deckpos );
		
		// in_name is the dragged card's object name, a list index, and in_deckpos is a 1-based
		// slot, so slot 1 is the leader at m_deckSet index 0. A card already in the current deck
		// is ignored, which keeps one card from filling two slots.
		int cardNo = int.Parse(in_name);
		
		// デッキに入ってないカードなら
		if (m_cardInfoList[cardNo].getDeckOrder(m_curDeckNo) == 0)
		{
			// カードの並び順を保存する
			m_cardInfoList[cardNo].setDeckOrder(in_deckpos , m_curDeckNo);
			m_deckSet[m_curDeckNo , in_deckpos - 1].listNo = cardNo;
			m_deckSet[m_curDeckNo , in_deckpos - 1].cardID = m_cardInfoList[cardNo].id;
		
			updateGameDeck();
	
			// The OK state follows one rule here and in the other handlers: with no leader the
			// cost display is cleared, otherwise OK shows only while the total cost is within
			// m_deckCostLimit.
			m_isDeckCostOver = (GetTotalDeckCost() > m_deckCostLimit);
		
			// デッキが空じゃなかったら
			if (m_deckSet[m_curDeckNo , 0].listNo != 0)
			{
			
				// コスト制限を超えてなければOKを表示
				if (m_isDeckCostOver == false)
				{
					LocalDeckChangeOK();
				}
				// リミット超えてればOK非表示
				else
				{
					LocalDeckChangeDisable();
				}
			}
			// デッキが空
			else
			{

				// コストカットの表示とその値を消す
				LocalDeckChangeParamClear();
			}
		
			// The redraw is not done here. setupDropBoxDeck is stored as m_loadImageDelegate
			// before loadMiddleImageDeck starts, whereas a removal redraws at once.
			m_loadImageDelegate = setupDropBoxDeck;
			loadMiddleImageDeck( );
		}
	
	
	}


	// デッキから抜く
	public void CardDeckCardRemove(Vector3 in_cardpos, string in_name)
	{
		string hit_cardname = string.Empty;
		// The card to remove is found by a raycast at in_cardpos and the name of the object it
		// hits; an empty name means nothing was hit.
		hit_cardname = CardManager_RaycastHit(in_cardpos);
	
		if (hit_cardname != string.Empty)
		{
			string hitname = hit_cardname;

			int cardNo = int.Parse(hitname);

			// Only orders 1 to 5 are acted on, so a card outside the current deck does nothing.
			int cardDeckNo = m_cardInfoList[cardNo].getDeckOrder(m_curDeckNo);

			// 何番目かチェック
			if (1 <= cardDeckNo && cardDeckNo <= 5)
			{
				// 外して並び番号を0に戻す
				m_deckSet[m_curDeckNo, cardDeckNo - 1].listNo = 0; 
				m_deckSet[m_curDeckNo, cardDeckNo - 1].cardID = 0; 
				// Both sides are cleared, the slot and the card's own order, because
				// DropBoxDeckInit rebuilds the slots from the orders.
				m_cardInfoList[cardNo].setDeckOrder(0  , m_curDeckNo );
				updateGameDeck();
			
				m_isDeckCostOver = (GetTotalDeckCost() > m_deckCostLimit);

				// 変更の処理
				if(cardDeckNo != 1 && m_deckSet[m_curDeckNo , 0].listNo != 0)
				{
					// リミット超えてなければOK表示
					if (!m_isDeckCostOver)
					{
						LocalDeckChangeOK();
					}
					// リミット超えてればOK非表示
					else
					{
						LocalDeckChangeDisable();
					}
				}
				// リーダーが外された、またはデッキが空の場合
				else
				{
				
					// Removing the leader, order 1, always lands here even if other slots still
					// hold cards, since the leader slot is then empty.
					LocalDeckChangeParamClear();
				}	
			
				//表示を全体的に直す
				DropBoxDeckInit();
				// Redraws straight away and plays sound 5, unlike adds and swaps, which go through
				// setupDropBoxDeck and sound 4.
				CardList_Init(false);

				// サウンドを再生する
				CardManager_SEPlay(5);
			}
		}

	}

	// デッキの整列：入れ替え
	public void DropBoxDeckChange(Vector3 in_cardpos, string in_name)
	{
		Debug.Log ("|----DropBoxDeckChange-----|");
		Debug.Log ("|--------------------------|");
		
		string hit_cardname = string.Empty;
		// The target is the deck card under in_cardpos and the dragged card is in_name. Only a
		// target with a non-zero order in the current deck takes part.
		hit_cardname = CardManager_RaycastHit(in_cardpos);

		//----------------------------------------
		if(hit_cardname != string.Empty)
		{
			int hit_cardno = int.Parse(hit_cardname);

			int tmp_hit_no = m_cardInfoList[hit_cardno].getDeckOrder(m_curDeckNo);

			// ヒットしたカードがデッキに入っていれば
			if(tmp_hit_no != 0)
			{			
				string in_cardname = in_name;
				int in_cardno = int.Parse(in_cardname);

				// tmp_hit_sublistno is the list index stored in the target's slot. Only a dragged
				// card from outside the deck replaces it: the dragged card takes the target's
				// order and slot, and the target's order drops to 0. For example, dropping list
				// card 12 on the card in slot 3 gives card 12 order 3 at m_deckSet index 2, and
				// the old card leaves the deck. A dragged card already in the deck changes
				// nothing.
				int tmp_hit_sublistno = m_deckSet[m_curDeckNo , tmp_hit_no - 1 ].listNo;


				Debug.Log("set cardNo:" + m_cardInfoList[in_cardno].getDeckOrder(m_curDeckNo));
				Debug.Log("delete cardNo:" + m_cardInfoList[tmp_hit_sublistno].getDeckOrder(m_curDeckNo));


				// 移動元が1枚目で、移動先が空いてる場合は動かさない
				if ( (  m_cardInfoList[ in_cardno ].getDeckOrder( m_curDeckNo ) == 1
						&&
						m_cardInfoList[ tmp_hit_sublistno ].getDeckOrder( m_curDeckNo ) == 0
					 ) == false )
				{
					// 移動するカードがデッキに入っていなければ
					if(m_cardInfoList[ in_cardno ].getDeckOrder( m_curDeckNo ) == 0)
					{

						// カードの並び順を保存する
						m_cardInfoList[ in_cardno ].setDeckOrder( tmp_hit_no  , m_curDeckNo );

						//ここのn番目保存処理をやる(InputListNoと入れ替わるイメージで考える）
						m_deckSet[ m_curDeckNo , tmp_hit_no - 1 ].listNo = in_cardno;
						m_deckSet[ m_curDeckNo , tmp_hit_no - 1 ].cardID = m_cardInfoList[ in_cardno ].id;

						updateGameDeck();

						m_isDeckCostOver = ( GetTotalDeckCost() > m_deckCostLimit );

						// デッキが空じゃなかったら
						if (m_deckSet[ m_curDeckNo , 0 ].listNo != 0)
						{

							// コスト制限を超えてなければOKを表示
							if (m_isDeckCostOver == false)
							{
						
								LocalDeckChangeOK();
							}
							// リミット越えてればOK非表示
							else
							{
							
								LocalDeckChangeDisable();
							}

						}
						// デッキが空
						else
						{
							// コストカットの表示とその値を消す
							LocalDeckChangeParamClear();
						}
						// 交換した1枚移動させる

						m_cardInfoList[ tmp_hit_sublistno ].setDeckOrder( 0 , m_curDeckNo );

	

						// As with a plain drop, the redraw is left to setupDropBoxDeck through
						// m_loadImageDelegate.
						m_loadImageDelegate = setupDropBoxDeck;
						loadMiddleImageDeck( );
					}
				}
			}
		}
	}

	/// <summary>
	/// Deferred redraw after adds and swaps: it rebuilds the drop box and the card list, then plays
	/// sound 4.
	/// </summary>
	private void setupDropBoxDeck()
	{
		DropBoxDeckInit();
		CardList_Init( false );

		//ローカルでの差し替え、設定終了
		CardManager_SEPlay ( 4 );
	}
	/// <summary>
	/// セットリストのセット
	/// セットのネットワーク通信
	/// </summary>
	private void CardSetDeckStart()
	{
		// デッキモードなら
		if (GetMode() == cardMode.DECK)
		{
			// カードがローカル変更されてれば
			if (isLocalDeckChange())
			{
				// SetRendaSafe(1.0f) is called and the touch-blocking shadow is raised before any
				// request goes out; DropBoxDeckInit removes the shadow on the next redraw.
				SetRendaSafe(1.0f);

				// タッチ防止のシャドウを作る
				CreateCardsHitShadow();

				Debug.Log ("|------Deck Change------|");

				// 送信して戻る場合
				if (GetIsSubmitBack())
				{
					// The submit-and-return path uses the second request, which also hands the
					// deck to GameManager and re-initialises the screen on success. The plain path
					// plays sound 1 first.
					CardManagerNetworkRequest_UserDeckChange2();
				}
				// 現コマンド戻し or コマンドリーダー変更を行っていない場合
				else
				{
					CardManager_SEPlay(1);

					CardManagerNetworkRequest_UserDeckChange();
				}

				// 選督状態をリセット(SUBMIT_COMMAND.CLOSE)
				submitStatusReset();
			}
			else
			{
				// デッキリミットを超えている場合
				if (GetTotalDeckCost() > m_deckCostLimit)
				{
					// With no local change, a deck over the cost limit still cannot be left. A
					// one-button warning opens and onCardWorningDelegate_OK runs when it closes;
					// otherwise only the touch lock is lifted.
					string title = GameString.GetString("CARD_DECKBACK_DIALOG_TITLE");
					string body = GameString.GetString("CARD_DECK_DIALOG_WARNING_COSTOVER");

					Instantiate(Resources.Load("Prefabs/System/Dialog"));
					DialogManager.GetInstance().SetDialogInfo(DialogManager.DIALOG_TYPE.General_1B, title, body);
					DialogManager.GetInstance().SetAutoDestroy(true);
					DialogManager.GetInstance().SetOnCloseCompleteDelegate(onCardWorningDelegate_OK);
				}
				else
				{
					// タッチロックを解除する
					m_touchLock = false;
				}
			}
		}
	}

	/// <summary>
	/// デッキ更新：共通部分のデータを取得する
	/// </summary>
	/// <returns>The common make decks us card ID.</returns>
	private int[] userDeckChangeCommon(bool isSubmit)
	{
		// デッキを作る処理
		ArrayList sendDeck = new ArrayList();
		ArrayList sendListNo = new ArrayList();

		// Packs the filled slots of the current deck to the front and returns their card IDs in
		// slot order. For example, slots [A, empty, B, empty, C] give IDs [A, B, C] and leave
		// m_deckSet as A, B, C, empty, empty.
		int j = 0;
		for (int i = 0; i < DECK_CARD_LIMIT; i ++)
		{
			// カードがあれば
			if (m_deckSet[m_curDeckNo , i].cardID != 0)
			{
				sendDeck.Add(m_deckSet[m_curDeckNo , i].cardID);
				sendListNo.Add(m_deckSet[m_curDeckNo , i].listNo);

				// 次のデッキ画像用の表示データを作る
				m_newDeckImage[j].id =  m_cardInfoList[m_deckSet[m_curDeckNo , i].listNo].id;
				// m_newDeckImage gets one entry per filled slot. The small texture is copied only
				// when isSubmit is false, which is the call made by
				// CardManagerNetworkRequest_UserDeckChange2.
				if( ! isSubmit ) {
					m_newDeckImage[j].smallTex =  m_cardInfoList[m_deckSet[m_curDeckNo , i].listNo].smallTex;
				}
				j ++;
			}

			// 前ページのデッキデータを初期化
			m_cardInfoList[m_deckSet[m_curDeckNo , i].listNo].setDeckOrder(0 , m_curDeckNo);
			// Every slot is cleared and each card's order in this deck is reset to 0, with empty
			// slots touching list entry 0. The packing loop below rewrites only m_deckSet, not the
			// card orders.
			m_deckSet[m_curDeckNo , i].listNo = 0;
			m_deckSet[m_curDeckNo , i].cardID = 0;
		}

		// 配列にコピー
		int[] newDeck = new int[sendDeck.Count];
		for (int i = 0; i < sendDeck.Count; i ++)
		{
			newDeck[i] = (int)sendDeck[i];
			// After this loop the slots are packed and listNo still indexes m_cardInfoList.
			m_deckSet[m_curDeckNo , i].listNo = (int)sendListNo[i];
			m_deckSet[m_curDeckNo , i].cardID = newDeck[i];
		}

		return newDeck;
	}

	// カードのデッキ変更
	private void CardManagerNetworkRequest_UserDeckChange()
	{
		Debug.Log("CardManagerNetworkRequest_UserDeckChange");

		// デッキを作る処理
		int[] newDeck = userDeckChangeCommon(true);

		// The deck number is sent 1-based.
		NetworkRequestManager.GetInstance().requestUserDeckChange(
						newDeck ,			//	作ったデッキのカードID配列
						(m_curDeckNo + 1) ,	//	デッキ番号


						DelegateUserDeckChange,
						DelegateUserDeckChangeError
					);
	}

	// 成功時呼出メソッド
	private void DelegateUserDeckChange( int result, int[][] decks, int mainDeckNo )
	{
		Debug.Log(" === DelegateUserDeckChange === ");

		// A negative result opens the network error dialog. A dialog result of 0 moves to the
		// FATAL scene; any other value sends the same request again, which repacks the already
		// packed slots.
		if (result < 0)
		{
			Debug.LogError("Fatal error:" + result);

			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog
			(
				DialogManager.DIALOG_TYPE.Communication_State_B,
				result,
				(_result) =>
				{
					if (_result == 0)
					{
						EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
					}
					else
					{
						CardManagerNetworkRequest_UserDeckChange();
					}
				}
			);
		}
		else
		{
			// デッキ情報を最新のものに更新
			List<UserDeckData[]> multiDecks = new List<UserDeckData[]>();
			// Rebuilds each deck returned by the server as a UserDeckData array. Each card ID is
			// looked up by scanning all of m_cardInfoList, and every entry with that ID is added
			// with its small texture; an ID with no match is left out.
			for (int i = 0; i < decks.Length; i++)
			{
				int[] deck = decks[i];
				List<UserDeckData> multiDeck = new List<UserDeckData>();
				for (int j = 0; j < deck.Length; j++)
				{
					int deckId = deck[j];
					for (int k = 0; k < m_cardInfoList.Length; k++)
					{
						if (m_cardInfoList[k].id == deckId)
						{
							UserDeckData data = m_cardInfoList[k].userDeckData;
							data.smallTexture = m_cardInfoList[k].smallTex;
							multiDeck.Add(data);
						}
					}
				}
				multiDecks.Add(multiDeck.ToArray());
			}

			// ゲーム内で管理しているデッキデータを更新
			EL_Singleton<GameManager>.GetInstance().SetUserMultiDeckData(multiDecks.ToArray());
			// The server's main deck number is 1-based, so 1 becomes 0 for GameManager.
			EL_Singleton<GameManager>.GetInstance().SetMainDeckNo(mainDeckNo - 1);
	

			// ユーザーカードデータテーブルからも更新された情報を取得してソート
			UserCardData_Set();
			sortObject();
			isCardSortInit = true;
	

			// Card data is reloaded and sorted before the card images are fetched, with
			// GoCardListInit to run afterwards. The deck just sent becomes the backup that later
			// deck switches restore.
			CardManagerNetworkRequest_UserCardImageData_S(GoCardListInit);

			// 現在のデッキをバックアップしておく
			BackupDeckSet();

		}
	}

	/// <summary>
	/// Transport failure: shows the same dialog as a negative result and retries the plain request.
	/// </summary>
	private void DelegateUserDeckChangeError( int state)
	{
		Debug.Log(" === DelegateUserDeckChangeError === ");
		Debug.LogError("Fatal error:" + state);

		EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog
		(
			DialogManager.DIALOG_TYPE.Communication_State_B,
			state,
			(_result) =>
			{
				if (_result == 0)
				{
					EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
				}
				else
				{
					CardManagerNetworkRequest_UserDeckChange();
				}
			}
		);
	}

	// （コマンドを送信して&カードを次のコマンドへ変え&表示するネットワーク処理）
	private void CardManagerNetworkRequest_UserDeckChange2()
	{
		Debug.Log("CardManagerNetworkRequest_UserDeckChange2");
		// デッキを作る処理
		int[] newDeck = userDeckChangeCommon(false);

		// Unlike the plain request, the packed deck goes to GameManager before the server answers,
		// and isSubmit false keeps the small textures in m_newDeckImage.
		EL_Singleton<GameManager>.GetInstance().GameManagerSetDeck(newDeck);

		NetworkRequestManager.GetInstance().requestUserDeckChange(
						newDeck ,			//	作ったデッキのカードID配列
						(m_curDeckNo + 1) ,	//	デッキ番号

						// 成功時呼出メソッドを登録
						DelegateUserDeckChange2,
						// サーバ通信でエラーが起こってリクエストが失敗した場合に行う処理メソッドを登録
						DelegateUserDeckChangeError2
					);
	}

	// 成功時呼出メソッド
	private void DelegateUserDeckChange2( int result, int[][] decks, int mainDeckNo  )
	{
		Debug.Log(" === DelegateUserDeckChange2 === ");


		// Same result handling and deck rebuild as DelegateUserDeckChange, but the retry repeats
		// this submit-and-return request, and this method takes no backup itself.
		if (result < 0)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog
			(
				DialogManager.DIALOG_TYPE.Communication_State_B,
				result,
				(_result) =>
				{
					if (_result == 0)
					{
						EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
					}
					else
					{
						CardManagerNetworkRequest_UserDeckChange2();
					}
				}
			);
		}
		else
		{
			// デッキ情報を最新のものに更新
			List<UserDeckData[]> multiDecks = new List<UserDeckData[]>();
			for (int i = 0; i < decks.Length; i++)
			{
				int[] deck = decks[i];
				List<UserDeckData> multiDeck = new List<UserDeckData>();
				for (int j = 0; j < deck.Length; j++)
				{
					int deckId = deck[j];
					for (int k = 0; k < m_cardInfoList.Length; k++)
					{
						if (m_cardInfoList[k].id == deckId)
						{
							UserDeckData data = m_cardInfoList[k].userDeckData;
							data.smallTexture = m_cardInfoList[k].smallTex;
							multiDeck.Add(data);
						}
					}
				}
				multiDecks.Add(multiDeck.ToArray());
			}

			// ゲーム内で管理しているデッキデータを更新
			EL_Singleton<GameManager>.GetInstance().SetUserMultiDeckData(multiDecks.ToArray());
			EL_Singleton<GameManager>.GetInstance().SetMainDeckNo(mainDeckNo - 1);

			// ユーザーカードデータテーブルからも更新された情報を取得してソート
			UserCardData_Set();
			sortObject();
			isCardSortInit = true;

			// デッキ情報を受け取る
			CardManagerNetworkRequest_UserCardImageData_S(() => {

				// After the images arrive, the list is rebuilt and the submit-and-return flag and
				// tutorial finger are cleared. setInitExec(false) is called before Init().
				GoCardListInit();
				// コマンドで選督完了したので、フラグを戻す
				IsSubmitAndBack = false;
				// チュートリアルの指を消す
				EL_Singleton<CardTutorial>.GetInstance().CardTutorialFingerDestroy();
				// ここで現在のデッキに画像をセットして再表示する
				setInitExec(false);
				Init();
			});
		}
	}

	// 失敗時呼出メソッド
	private void DelegateUserDeckChangeError2( int state )
	{
		Debug.Log(" === DelegateUserDeckChangeError2 === ");
		Debug.LogError("Fatal error:" + state);

		EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog
		(
			DialogManager.DIALOG_TYPE.Communication_State_B,
			state,
			(_result) =>
			{
				if (_result == 0)
				{
					EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
				}
				else
				{
					CardManagerNetworkRequest_UserDeckChange2();
				}
			}
		);
	}

	/// <summary>
	/// 現コマンド内容をサーバに送信しない、ローカルで変更するのみ
	/// </summary>
	public void OnDeckNoChangeNext()
	{
		// Ignored on the last allowed deck or while a slide is running.
		if (m_curDeckNo + 1 >= currentDeckLimit || isChangeing)
		{
			return;
		}

		// The switch needs a check when the submit button status is 1, the current deck is over
		// its cost limit, or it has no leader. If the backed-up deck that the switch would restore
		// is itself over the limit, only the cost-over dialog shows and nothing switches.
		// Otherwise the player confirms before the changes are dropped.
		if (EL_Singleton<CardManager>.GetInstance().getSubmitButtonStatus() == 1
			|| GetTotalDeckCost() > m_deckCostLimit
			|| m_deckSet[m_curDeckNo, 0].cardID <= 0)
		{
			if (GetTotalCostBackupDeck() > m_deckCostLimit)
			{
				ShowDeckChangeCostOverDialog();
			}
			else
			{
				ShowDeckChangeWarningDialog((allowChangeDeck) =>
				{
					if (allowChangeDeck)
					{
						DeckChangeNext();
					}
				});
			}
		}
		else
		{
			DeckChangeNext();
		}
	}

	/// <summary>
	/// 現コマンド内容をサーバに送信しない、ローカルで変更するのみ
	/// </summary>
	public void DeckChangeNext()
	{
		// isChangeing is raised first and cleared only at the end of _DeckChange. The backup must
		// be restored while m_curDeckNo still names the deck being left, which discards its unsent
		// edits; the new deck is then backed up as the restore point for the next switch.
		isChangeing = true;
		RestoreDeckSet();
		RefreshDeckOrder();

		m_curDeckNo ++;
		BackupDeckSet();

		// Direction.Left slides the new deck in from the right.
		StartCoroutine(_DeckChange(m_curDeckNo - 1, m_curDeckNo, Direction.Left));
	}


	public void OnDeckNoChangePrev()
	{
		// Ignored on the first deck or during a slide; the checks below match OnDeckNoChangeNext.
		if (m_curDeckNo <= 0 || isChangeing)
		{
			return;
		}

		if (EL_Singleton<CardManager>.GetInstance().getSubmitButtonStatus() == 1
			|| GetTotalDeckCost() > m_deckCostLimit
			|| m_deckSet[m_curDeckNo, 0].cardID <= 0)
		{
			if (GetTotalCostBackupDeck() > m_deckCostLimit)
			{
				ShowDeckChangeCostOverDialog();
			}
			else
			{
				ShowDeckChangeWarningDialog((allowChangeDeck) =>
				{
					if (allowChangeDeck)
					{
						DeckChangePrev();
					}
				});
			}
		}
		else
		{
			DeckChangePrev();
		}
	}

	public void DeckChangePrev()
	{
		// Same order as DeckChangeNext: restore and refresh before the decrement, back up after
		// it.
		isChangeing = true;
		RestoreDeckSet();
		RefreshDeckOrder();

		m_curDeckNo --;
		BackupDeckSet();

		StartCoroutine(_DeckChange(m_curDeckNo + 1, m_curDeckNo, Direction.Right));
	}

	private IEnumerator _DeckChange(int fromDeckNo, int toDeckNo, Direction scrollDirection)
	{
		// アローの表示を切り替える
		DropBoxArrowL.renderer.enabled = (m_curDeckNo > 0);
		// m_curDeckNo already holds the target deck, so the left arrow shows above deck 0 and the
		// right arrow below the last allowed deck.
		DropBoxArrowR.renderer.enabled = (m_curDeckNo + 1 < currentDeckLimit);

		// 裏画面のデッキを作っておく
		CreateSubDropBox();

		// 裏画面のデッキのカードテクスチャを作る
		SetSubDeckCards(toDeckNo);

		// 表と裏のカード配列を入れ替える
		GameObject[] tmpCards = subDeckCards;	// 参照をコピー
		// After the swap, m_deckCard holds the new deck's cards and subDeckCards holds the old
		// ones, which go with the old container destroyed below.
		subDeckCards = m_deckCard;				// リセットする前にバックアップを取る
		m_deckCard = tmpCards;

		// These texts replace what CreateSubDropBox wrote. Because m_curDeckNo is already updated,
		// they show the target deck's cost and its 1-based number.
		sub_param_text.GetComponentInChildren<exSpriteFont>().text = GameString.GetString("CARD_COST") + GetTotalDeckCost( ) + " / " + m_deckCostLimit;
		sub_deck_num_text.GetComponentInChildren<exSpriteFont>().text = GameString.GetString("CARD_DECK_NAME") + (m_curDeckNo + 1);

		if (scrollDirection == Direction.Left)
		{
			// The new box starts 650 units beside the current one, and both boxes tween 650 units
			// over 0.5 seconds. Left moves the new box in from the right and pushes the old one
			// left; Right mirrors this.
			subDropBoxContainerObj.transform.position = DropBoxContainerObj.transform.position + new Vector3(650, 0, 0);
			iTween.MoveTo(subDropBoxContainerObj, iTween.Hash("position", DropBoxContainerObj.transform.position, "time", 0.5f));
			iTween.MoveTo(DropBoxContainerObj, iTween.Hash("position", DropBoxContainerObj.transform.position + new Vector3(-650, 0, 0), "time", 0.5f));
		}
		else
		{
			subDropBoxContainerObj.transform.position = DropBoxContainerObj.transform.position + new Vector3(-650, 0, 0);
			iTween.MoveTo(subDropBoxContainerObj, iTween.Hash("position", DropBoxContainerObj.transform.position, "time", 0.5f));
			iTween.MoveTo(DropBoxContainerObj, iTween.Hash("position", DropBoxContainerObj.transform.position + new Vector3(650, 0, 0), "time", 0.5f));
		}

		// デッキが切り替わるため、サブミットボタンは失効する
		submitStatusReset();

		// 実機だとアニメーションが入っていないせいか間髪入れず消されてしまい、
		// 切り替えアニメが動いていない様子が見られる。
		// これを解消するためにフレームを進める。
		yield return new WaitForSeconds(0.5f);

		// Waiting 0.5 seconds plus one frame lets both tweens finish before the old box is
		// destroyed.
		yield return null;

		// The old container, back and texts are destroyed, then the sub objects take over their
		// fields, so the next switch builds a fresh sub box. Clearing isChangeing last keeps the
		// switch buttons ignored until the swap is done.
		Destroy(DropBoxContainerObj);
		Destroy(DropBoxBackObj);
		Destroy(param_text);
		Destroy(deck_num_text);

		DropBoxContainerObj = subDropBoxContainerObj;
		DropBoxBackObj = subDropBoxBackObj;
		param_text = sub_param_text;
		deck_num_text = sub_deck_num_text;

		isChangeing = false;
	}

	/// <summary>
	/// 裏デッキのカードテクスチャを作る
	/// </summary>
	/// <param name="deckNo"></param>
	private void SetSubDeckCards(int deckNo)
	{
		// デッキに枚数分置く
		for (int i = 0; i < DECK_CARD_LIMIT; i ++)
		{
			// Same slot naming and layout as DropBoxDeckInit, but for deckNo in the sub container
			// and without recording the leader position.
			Destroy(subDeckCards[i]);
			string deckPosName;

			if (m_deckSet[deckNo, i].listNo != 0)
			{
				subDeckCards[i] = (GameObject) Instantiate(Resources.Load("Prefabs/Card/Cards_Card_L1"));
				deckPosName = m_deckSet[deckNo, i].listNo.ToString("D");
			}
			else
			{
				subDeckCards[i] = (GameObject) Instantiate(Resources.Load("Prefabs/Card/Cards_Card_LN"));
				deckPosName = "NOSET_" + i.ToString("D"); 
			}
			subDeckCards[i].gameObject.name = deckPosName;
			subDeckCards[i].transform.parent= subDropBoxContainerObj.transform;

			if (i != 0)
			{
				subDeckCards[i].transform.localPosition = new Vector3(-152.0f + i * 85.0f, 70.0f, LAYER_2);
				subDeckCards[i].transform.localScale = new Vector3(0.8f, 0.8f, 1.0f);
			}
			else
			{
				subDeckCards[i].transform.localPosition = new Vector3(-176.5f, 90.0f, LAYER_2);
				subDeckCards[i].transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			}
		}
	}

	/// <summary>
	/// 構成データを変更してしまうので変更してくだされ注意
	/// </summary>
	private void ShowDeckChangeWarningDialog(System.Action<bool> allowChangeDeckCallback)
	{
		string title = GameString.GetString("CARD_DECK_CHANGE_WARNING_DIALOG_TITLE");
		string body = GameString.GetString("CARD_DECK_CHANGE_WARNING_DIALOG_BODY");

		Instantiate(Resources.Load("Prefabs/System/Dialog"));
		DialogManager.GetInstance().SetDialogInfo(DialogManager.DIALOG_TYPE.General_2B, title, body);
		// Two-button dialog: a close result of 1 allows the switch and any other value refuses it;
		// the callback runs in both cases.
		DialogManager.GetInstance().SetOnCloseCompleteDelegate((result) =>
		{
			if (result == 1)
			{
				allowChangeDeckCallback(true);	// ok そのまま変更を許可
			}
			else
			{
				allowChangeDeckCallback(false);	// no 変更は行わず元の選督画面に戻る
			}

		} );
		DialogManager.GetInstance().SetAutoDestroy(true);
	}

	/// <summary>
	/// コスト超過しているなどの
	/// </summary>
	private void ShowDeckChangeCostOverDialog() {
		string title = GameString.GetString("CARD_DECK_CHANGE_COST_OVER_TITLE");
		string body = GameString.GetString("CARD_DECK_CHANGE_COST_OVER_BODY");

		Instantiate(Resources.Load("Prefabs/System/Dialog"));
		DialogManager.GetInstance().SetDialogInfo(DialogManager.DIALOG_TYPE.General_1B, title, body);
		// One-button notice only. The close delegate does nothing, so the current deck stays.
		DialogManager.GetInstance().SetOnCloseCompleteDelegate( (result) => {});
		DialogManager.GetInstance().SetAutoDestroy(true);
	}

	private void BackupDeckSet()
	{
		for (int j = 0; j < DECK_CARD_LIMIT; j ++)
		{
			// Copies the current deck slot by slot into new LocalDeckSet objects, so later edits
			// to m_deckSet do not reach the backup; a null slot is backed up as null.
			if (m_deckSet[m_curDeckNo, j] != null)
			{
				m_backupDeckSet[j] = new LocalDeckSet();
				m_backupDeckSet[j].listNo = m_deckSet[m_curDeckNo, j].listNo;
				m_backupDeckSet[j].cardID = m_deckSet[m_curDeckNo, j].cardID;
			}
			else
			{
				m_backupDeckSet[j] = null;
			}
		}
	}
	private void RestoreDeckSet()
	{
		for (int j = 0; j < DECK_CARD_LIMIT; j ++)
		{
			// Writes into whichever deck m_curDeckNo names at call time, so it must run before the
			// deck number changes; a null backup entry nulls the slot.
			if (m_backupDeckSet[j] != null)
			{
				m_deckSet[m_curDeckNo, j].listNo = m_backupDeckSet[j].listNo;
				m_deckSet[m_curDeckNo, j].cardID = m_backupDeckSet[j].cardID;
			}
			else
			{
				m_deckSet[m_curDeckNo, j] = null;
			}
		}
	}
	public void RestoreData()
	{
		// Restores the backup and refreshes the deck orders from it, the same first two steps as a
		// deck switch.
		RestoreDeckSet();
		RefreshDeckOrder();
	}

	private int GetTotalCostBackupDeck()
	{
		int val = 0;
		
		// Sums the cost of all backup slots, reading list entry 0 for empty ones. The switch
		// checks use this total to decide whether the deck to be restored is within the limit.
		for (int i = 0; i < DECK_CARD_LIMIT; i ++)
		{
			CardInfo info = m_cardInfoList[m_backupDeckSet[i].listNo];
			val += info.cost;
		}

		return val;
	}





	//=================================================================
	//==進化系統関数群for各データにアタッチしていく＝＝
	//==
	//==データ部に質問する
	//==
	//=================================================================
	/// <summary>
	/// 進化制御テーブルを返す
	/// </summary>
	/// <returns>The evol set.</returns>
	public int getEvolBaseIndex() {
		// EvolSet holds list indices into m_cardInfoList, with index 0 as the base card; 0 there
		// means no base is set.
		return EvolSet[0];
	}

	/// <summary>
	/// カード進化パラメータを返す
	/// </summary>
	/// <returns>The evol card parameter.</returns>
	/// <param name="index">Index.</param>
	public EVOL_CARD_PARAM getEvolCardParam(int index) {
		return EvolSetCardParam[index].type;
	}

	/// <summary>
	/// 進化素材に選ばれた場合はつけるやつ
	/// </summary>
	/// <returns><c>true</c>, if evol param was checked, <c>false</c> otherwise.</returns>
	/// <param name="uniqueID">Unique I.</param>
	public bool checkEvolCardInDeck(int uniqueID) {

		// Answers only in EVOL mode with a base chosen: true when an entry with this unique ID has
		// type DECK.
		if(GetMode() == cardMode.EVOL && EvolSet[0] != 0) {
			foreach(EvolCardParam evol_param in EvolSetCardParam) {
				if(evol_param.uniqueID ==  uniqueID) {
					if (evol_param.type == EVOL_CARD_PARAM.DECK) {
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// はじめからベースカードがあった場合はつけるやつ
	/// </summary>
	/// <returns><c>true</c>, if evol param was checked, <c>false</c> otherwise.</returns>
	/// <param name="uniqueID">Unique I.</param>
	public bool checkEvolCardInEvol(int uniqueID) {

		// Same test as checkEvolCardInDeck, with FAVORITE in place of DECK.
		if(GetMode() == cardMode.EVOL && EvolSet[0] != 0) {
			foreach(EvolCardParam evol_param in EvolSetCardParam) {
				if(evol_param.uniqueID ==  uniqueID) {
					if (evol_param.type == EVOL_CARD_PARAM.FAVORITE) {
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// 全部のカードを進化させた場合の進化ベースカードのコスト料金
	/// </summary>
	/// <returns>The total evol cost.</returns>
	public int getTotalEvolCost() {
		return evol_base_cost;
	}

	/// <summary>
	/// 進化素材の属性
	/// </summary>
	/// <returns>The evol sozai attribute.</returns>
	/// <param name="in_num">In number.</param>
	public int getEvolSozaiAttr(int in_num) {
		// The base card is found from its ID through getCardInfoIdx, and in_num is used zero-based
		// here. getEvolSozaiRarity subtracts 1, so its in_num 1 reads the same entry as in_num 0
		// here.
		return m_cardInfoList[getCardInfoIdx(EvolSetCardID[0])].evolSozaiAttr[in_num];
	}

public int getEvolSozaiRarity(int in_num) {
		Debug.Log("EvolSet :" + EvolSet[0]);
		Debug.Log("in_num :" + in_num);
		Debug.Log("getEvolSozaiRarity :" + m_cardInfoList[EvolSet[0]].evolSozaiRarity[in_num-1]);

		return m_cardInfoList[getCardInfoIdx(EvolSetCardID[0])].evolSozaiRarity[in_num-1];
	}

	/// <summary>
	/// ない場合？
	/// </summary>
	/// <returns><c>true</c>, if evol none was gotten, <c>false</c> otherwise.</returns>
	/// <param name="in_num">In number.</param>
	public bool getEvolIsNone(int in_num) {
		// A slot counts as empty when its list index is 0 or below, so getEvolIsNone(3) is true
		// once EvolSubClear has run.
		if(EvolSet[in_num] > 0) {
			return false;
		} else {
			return true;
		}
	}



	//-------------Private
	/// <summary>
	/// 進化に渡すカードのパラメータを設定する
	/// </summary>
	private void EvolParamSet() {

		//set evol_params数を先に取っておく
		dump_evol_before_count = 0;
		// The dump count includes the base, so 3 materials give 4.
		dump_evol_before_count = GetEvolSubCount() + 1;


		// Resets dump entries 0 to 8, which are the base and the eight material slots.
		for (int i = 0; i <= 8; i++) {
			beforeEvolCardsMiddleName_dump [i] = string.Empty;
			CardsRaceDump[i] = 0;
		}

		ArrayList dataList = new ArrayList();

		EvolBase_CardID = EvolSetCardID [0];

		Debug.Log("evol-id-base:" + EvolBase_CardID);


		//進化させるカードのイメージを取ってくる。
		beforeEvolCardsMiddleName_dump[0] = m_cardInfoList [EvolSet [0]].imageNameMiddle;

		// Materials fill dump slots 1 to GetEvolSubCount() in order and are marked with race 1.
		// Their card IDs, not the base ID, go into EvolSozaiList_CardID; slot 0 holds only the
		// base image.
		for(int i = 1; i <= GetEvolSubCount(); i ++) {

			CardsRaceDump[i] = 1;

			beforeEvolCardsMiddleName_dump[i] = m_cardInfoList [EvolSet [i]].imageNameMiddle;

			Debug.Log("evol-id:" + EvolSetCardID[i]);

			dataList.Add(EvolSetCardID[i]);

		}

		subcount_dump = GetEvolSubCount();

		Debug.Log("datacount:" + dataList.Count);
		EvolSozaiList_CardID = dataList;

	}

	//-- Evol制御エリアを開放する
	public void EvolBaseClear() {

		// evolParam 1 marks the base card, so only those flags are reset. List indices run from 1
		// to getCardsCount().
		EvolBase_CardID = 0;

		EvolSet [0] = 0;
		EvolSetCardID [0] = 0;

		for(int i = 1; i <= getCardsCount(); i ++) {
			if (m_cardInfoList [i].evolParam == 1)
			{
				m_cardInfoList[i].evolParam = 0;
			}
		}

		evol_base_cost = 0;
	}

	public void EvolSubClear() {

		for (int i = 1; i <= getCardsCount (); i++) {
			// Materials are marked with evolParam above 1, so base flags are left alone.
			if (m_cardInfoList [i].evolParam > 1)
			{
				m_cardInfoList[i].evolParam = 0;
			}
		}

		// Material slots 1 to 8 are cleared and base slot 0 is kept, so new materials can be
		// chosen for the same base.
		for (int i = 1; i <= 8; i++) {
			EvolSet[i] = 0;
			EvolSetCardID[i] = 0;
		}

		if (EvolSozaiList_CardID != null) {
			Debug.Log ("EvolSozaiList_CardID reset");
			EvolSozaiList_CardID = null;
		}

		evol_subcount_full_dump = 0;
	}

}
