/*
 * Drives the card mix (combine) and sell drop boxes of the card screen. Dropping a list card
 * writes its m_cardInfoList index into a slot array (MixSet, where slot 0 is the base and 1 to 8
 * are materials, or SellSet) and its card id into the matching ID array, and sets the card's
 * mixParam or sellParam. The drop box and card list are then rebuilt. A removal found by a raycast
 * packs the slots down, animates the cards and rebuilds in a completion handler. The start methods
 * check the slots and money, may ask to confirm a rare card, then GoCompo or GoSell sets a busy
 * flag and sends the network request. In every slot array, 0 means empty.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;

/// <summary>
/// Card manager.
/// </summary>
public partial class CardManager :EL_Singleton<CardManager> {
	
	/// <summary>
	/// カード情報クラス
	/// </summary>
	public class CardInfo
	{
		public UserDeckData userDeckData;
		public int id;					// CM_Card.ID
		public int cardID;				// CM_Card.ID(DBから取得したCardID)
		public int charaID;				// CM_Card.CharaID
		public int type;				// CM_Card.Type
		public int rarity;				// CM_Card.Rarity
		public string name;				// CM_Card.Name
		public int nowLv;				// CM_Card.NowLv
		public int maxLv;				// CM_Card.MaxLV
		public int nowHp;				// CM_Card.NowHp
		public int maxHp;				// CM_Card.MaxHp
		public int attack;				// CM_Card.Attack
		public int cost;				// CM_Card.Cost
		public int price;				// CM_Card.Price
		public int favorite;			// CM_Card.Favorite
		public int skillTypeSP;			// CM_Card.SkillTypeSP
		public int skillTypeAS;			// CM_Card.SkillTypeAS
		public string skillNameSP;		// CM_Card.SkillNameSP
		public string skillNameAS;		// CM_Card.SkillNameAS
		public string skillTextSP;		// CM_Card.SkillTextSP
		public string skillTextAS;		// CM_Card.SkillTextAS
		public int skillTimingSP;		// CM_Card.TimingSP
		public string imageNameBig;		// CM_Card.ImageNameBig
		public string imageNameMiddle;	// CM_Card.ImageNameMiddle
		public string breedName;	// CM_Card.Breed
		public int isNew;	// CM_Card.isNew
		public int totalExp;	// CM_Card.TotalExp
		public int nextExp;		// CM_Card.NextExp
		public int nowExp;		// CM_Card.NowExp
		public float compoCostRatio;	// CM_Card.compovost_ratio
		public int finalCompoExp;	// CM_Card.finalCompoExp
		public int finalAttrCompoExp;	// CM_Card.finalAttrCompoExp
		public int evolNextID;		// CM_Evolution.NextID
		public int evolMax;			// CM_Evolution.EvolMax
		public int evolNo;			// CM_Evolution.EvolNo
		public int evolMoney;		// CM_Evolution.EvolMoney 
		public int[] evolSozai;		// CM_Evolution  sozai_id1 ~ sozai_id5   5個
		public string[] evolSozaiName;		// M_Card SozaiName  5個
		public int[] evolSozaiAttr;		// CM_Evolution  attr1 ~ attr5
		public int[] evolSozaiRarity;		// CM_Evolution  sozai_rarity1 ~ sozai_rarity5
		public Texture2D smallTex;		// カードのミニイメージ
		public Texture2D middleTex;		// カードのミドルイメージ
		/// <summary>
		/// 0 when the card is in no mix slot, 1 when it is the mix base, and slot index plus one (2
		/// to 9) when it sits in material slot 1 to 8.
		/// </summary>
		public int mixParam;			// mixパラメータ
		/// <summary>
		/// Indexed by deck number, so deckNo passed to the accessors below must lie in 0 to
		/// SELL_CARD_LIMIT-1.
		/// </summary>
		private int[] deckParam = new int[SELL_CARD_LIMIT];			// deckパラメータ
		public int evolParam;			// evolパラメータ
		/// <summary>
		/// 0 when the card is not queued for sale, otherwise its SellSet index plus one.
		/// </summary>
		public int sellParam;			// sellパラメータ
		public int race;
		
		/// <summary>
		/// Stores the card's position within deck deckNo; getDeckOrder reads it back and
		/// resetDeckOrder zeroes all decks at once by swapping in a new array.
		/// </summary>
		public void setDeckOrder(int deckOrder, int deckNo){
			deckParam[deckNo] = deckOrder;
		}
		public int getDeckOrder(int deckNo){
			return deckParam[deckNo];
		}
		public void resetDeckOrder(){
			deckParam = new int[SELL_CARD_LIMIT];
		}
		/// <summary>
		/// Resets the card's data so the object can be refilled. breedName becomes an empty string
		/// rather than null, and the deck orders get a fresh zeroed array, not a cleared copy of
		/// the old one.
		/// </summary>
		public void clearParam(){
			id = 0;
			cardID = 0;
			type = 0;
			rarity = 0;
			name = null;
			nowLv = 0;
			maxLv = 0;
			nowHp = 0;
			maxHp = 0;
			attack = 0;
			cost = 0;
			price = 0;
			favorite = 0;
			skillTypeSP = 0;
			skillTypeAS = 0;
			skillNameSP = null;
			skillNameAS = null;
			skillTextSP = null;
			skillTextAS = null;
			imageNameBig = null;
			imageNameMiddle = null;
			breedName = string.Empty;
			isNew = 0;
			totalExp = 0;
			nextExp = 0;
			nowExp = 0;
			compoCostRatio  = 0.0f;
			finalCompoExp = 0;
			finalAttrCompoExp = 0;
			evolNextID = 0;
			evolMax = 0;
			evolNo = 0;
			evolMoney = 0;
			evolSozai = null;
			evolSozaiName = null;
			evolSozaiAttr = null;
			evolSozaiRarity = null;
			smallTex = null;
			middleTex = null;
			mixParam = 0;
			deckParam = new int[SELL_CARD_LIMIT];
			evolParam = 0;
			sellParam = 0;
			race = 0;
		}
	};

	/// <summary>
	/// AfterMixCardData uses the same layout that MixMovInit logs: 0 HP, 1 attack, 2 level, 3 total
	/// EXP, 4 EXP within the current level, 5 EXP to next level, 6 max level. These getters
	/// truncate the stored values to int.
	/// </summary>
	public int getMixAfterEXP(){
		return (int)AfterMixCardData[3];
	}
	public int getMixAfterNowLvExp(){
		return (int)AfterMixCardData[4];
	}
	public int getMixAfterNextEXP(){
		return (int)AfterMixCardData[5];
	}
	public int getMixMaxLVs(){
		return (int)AfterMixCardData[6];
	}
	
	/// <summary>
	/// Logs each before and after stat pair, switches the BGM and spawns the combine movie prefab
	/// under this object with its local position and scale reset. It then disables the UI camera so
	/// the list can't be touched while the movie plays, and fades the screen in.
	/// </summary>
	private void MixMovInit()
	{
		Debug.Log("MixParam HP : " + BeforeMixCardData [0].ToString() + " ===> " + AfterMixCardData [0].ToString() + "   ||||");
		Debug.Log("MixParam ATK: " + BeforeMixCardData [1].ToString() + " ===> " + AfterMixCardData [1].ToString() + "   ||||" );
		Debug.Log("MixParam Lv : " + BeforeMixCardData [2].ToString() + " ===> " + AfterMixCardData [2].ToString() + "   ||||");
		Debug.Log("MixParam EXP: " + BeforeMixCardData [3].ToString() + " ===> " + AfterMixCardData [3].ToString() + "   ||||" );
		
		Debug.Log("BeforeNowLvExp: " + BeforeMixCardData [4].ToString() +" | AfterNowLvExp:" + AfterMixCardData [4].ToString() + "   ||||");
		Debug.Log("BeforeNextEXPs: " + BeforeMixCardData [5].ToString() +" | AfterNextEXP:" + AfterMixCardData [5].ToString() + "   ||||");
		Debug.Log("MaxLvs: " + BeforeMixCardData [6].ToString() +" | MaxLvs:" + AfterMixCardData [6].ToString() + "   ||||");
		
		SoundManager.GetInstance().Play(SoundManager.BGM.Gacha);
		scene_obj = (GameObject)Instantiate(Resources.Load("Prefabs/Card/_Hoshi/Gousei_mov"));
		scene_obj.transform.parent = this.gameObject.transform;
		scene_obj.transform.localPosition = Vector3.zero;
		scene_obj.transform.localScale = Vector3.one;
		
		GameManager.GetInstance().UICamera.enabled = false;	
		FaderManager.GetInstance().FadeIn_Master( null);
	}

	#region "Mix"
	// ベースカードの数値＋タネカードの数値で合成可能か判定
	public bool CardMixIsOK()
	{
		// The total cost must be positive and affordable, a base card must be set, and the base
		// must still be below its max level. With UserMoney 500 and a cost of 600 the result is
		// false.
		if((getTotalMixCost() <= UserMoney && getTotalMixCost() > 0) &&
			UserMoney > 0 &&
			MixBase_CardID != 0 &&
			MixSetCardID[0] != 0 &&
			m_cardInfoList[MixSet[0]].nowLv < m_cardInfoList[MixSet[0]].maxLv
			)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	//ベースカードレア度でのカードコスト補正を行う
	private float GetMixCostRarityRatio(int cnum){
		// Returns the compoCostRatio of whatever card currently sits in MixSet[0].
		// DropBoxMixCardSet calls it only after writing the new base there, so the ratio belongs
		// to the new base.
		return m_cardInfoList[MixSet[0]].compoCostRatio;
	}
	// タネレアリティチェック
	private bool getIsMixSozaiRareOver()
	{
		// Checks material slots 1 to 8. An empty slot holds 0 and so reads entry 0 of
		// m_cardInfoList.
		for(int i=1; i<9; i++)
		{
			if(m_cardInfoList[MixSet[i]].rarity >= 3)
			{
				return true;
			}
		}
		return false;
	}
	// タネカードにカードをセット出来るかチェック
	public int MixSubSetCheck(int in_id)
	{
		Debug.Log("|----MixSubSetCheck----|");
		Debug.Log("|--------------------|");
		// Returns 0 only when the card is in no material slot and getCardsMixParam reports 0 for
		// it. Otherwise it returns a positive count, and callers treat any non-zero result as
		// "can't place".
		int check = 0;
		for(int i=1; i<9; i++)
		{
			if(MixSet[i] == in_id)
			{
				check++;
			}
			if(getCardsMixParam(in_id) != 0)
			{
				check++;
			}
			Debug.Log("mset" + i + ":" + MixSet[i]);
		}
		return check;
	}
	// カードを合成ドロップボックスにセットするか　配置の移動
	public void DropBoxMixCardSet(Vector3 in_cardpos, string in_name)
	{
		// The dragged object's name is the card's m_cardInfoList index written as a number. A
		// non-numeric name makes int.Parse throw.
		int in_id_num = int.Parse(in_name);
		int before_set_num = 0;
		
		// A non-zero MIX_MODE means the drop targets the material slots. Zero means it replaces
		// the base card.
		if(MIX_MODE!=0)
		{
			int msc_count = GetMixSubCount();
			// Materials stay packed from slot 1, so the next free slot is count + 1. For example,
			// with 3 materials the new card goes into slot 4 and gets mixParam 5.
			int msc_num = msc_count + 1;
			
			if(msc_count < 8)
			{
				if(MixSubSetCheck(in_id_num) == 0)
				{
					// The old occupant's mixParam is cleared after the new card is written. If the
					// slot was empty, before_set_num is 0 and only entry 0 of the list is reset.
					before_set_num = MixSet[msc_num];
					m_cardInfoList[in_id_num].mixParam = msc_num+1;
					MixSet[msc_num] = in_id_num;
					MixSetCardID[msc_num] = m_cardInfoList[in_id_num].id;
					m_cardInfoList[before_set_num].mixParam = 0;
					MixParamSet();
					DropBoxMixInitSmallCard();
					IS_CARDSTATUSVIEW = false;
					IsListMove = true;
					this.CardManager_SEPlay(4);
					Debug.Log("CardTutorial.GetInstance().getCardTutorialMode()" + CardTutorial.GetInstance().getCardTutorialMode());
					// Tutorial step 2003 waits for the first material to be placed, so its talk is
					// advanced here.
					if(CardTutorial.GetInstance().getCardTutorialMode()==2003){
						CardTutorial.GetInstance().CardManagerTalkSubs(2003);
					}
				}
				else
				{
					// 置く場所がない・被っている
				}
			}
			else
			{
				// 置く場所無し
			}
		}
		else
		{
			// A card whose mix parameter is 2 or more is already a material (this file numbers
			// materials 2 to 9), so it can't become the base, and the drop is ignored.
			if(getCardsMixParam(in_id_num) >= 2)
			{
				return;
			}
			else
			{
				// A base card already at max level gains nothing from mixing, so a close-only
				// warning is shown instead. Its close callback releases m_touchLock.
				if(getCardsLVs(in_id_num) >= getCardsMaxLVs(in_id_num))
				{
					string dtitle = GameString.GetString("CARD_MIX_DIALOG_TITLE");
					string dbody = GameString.GetString("CARD_MIX_DIALOG_WARNING_MAXLV");
					
					GameObject objDialog = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
					DialogManager.GetInstance().SetDialogInfo((int)DialogId.Close ,dtitle ,dbody );
					DialogManager.GetInstance().SetAutoDestroy(true);
					DialogManager.GetInstance().SetOnCloseCompleteDelegate(this.onCardWorningDelegate_OK);
				}
				else
				{
					
					// Swaps bases: the previous base loses mixParam 1 and the dropped card takes
					// slot 0 and mixParam 1.
					before_set_num = MixSet[0];

					m_cardInfoList[before_set_num].mixParam = 0;
					m_cardInfoList[in_id_num].mixParam = 1;
					
					MixSet[0] = in_id_num;
					MixSetCardID[0] = m_cardInfoList[in_id_num].id;
					
					// The base cost is (30 + cost) × (level × 2) × the rarity ratio, rounded up.
					// For example, cost 10, level 5 and ratio 1.5 give 40 × 10 × 1.5 = 600.
					mix_base_cost = (int)Mathf.Ceil((30 + m_cardInfoList[in_id_num].cost) * (m_cardInfoList[in_id_num].nowLv * 2) * GetMixCostRarityRatio(in_id_num));
					// setMixBaseCard is stored as m_loadImageDelegate just before the base card's
					// image load is started, and it does the rest of the base setup.
					m_loadImageDelegate = this.setMixBaseCard;
					loadImageMix( m_cardInfoList[in_id_num].cardID );
				}
			}
		}
	}
	// 合成ベースカードセット完了
	private void setMixBaseCard()
	{
		// Finishes a base-card drop: it recomputes the mix parameters, rebuilds the drop box and
		// card list, plays the set sound and advances tutorial step 2001 when that step is active.
		MixParamSet();
		DropBoxMixInit();
		CardList_Init(false);
		this.CardManager_SEPlay(4);
		Debug.Log("CardTutorial.GetInstance().getCardTutorialMode()" + CardTutorial.GetInstance().getCardTutorialMode());
		if(CardTutorial.GetInstance().getCardTutorialMode()==2001){
			CardTutorial.GetInstance().CardManagerTalkSubs(2001);
		}
		GoCardListInit();
	}
	/// <summary>
	/// マテリアルセットされている個数に変更
	/// </summary>
	/// <returns></returns>
	public int GetMixSubCount()
	{
		int check = 0;
		// Counts the filled material slots 1 to 8. Adds fill the next slot and removals pack the
		// rest down, so the filled slots are always 1 to count.
		for(int i=1; i<=8; i++)
		{
			if(MixSet[i] != 0)
			{
				check++;
			}
		}
		return check;
	}
	// 合成セットチェック
	public void mixcheck()
	{
		// Debug dump of all nine slots, with the base at 0, each paired with its card's mix
		// parameter.
		for(int i=0; i<9; i++)
		{
			Debug.Log("mix" + i + ":" + MixSet[i]);
			Debug.Log("param" + i + ":" + getCardsMixParam(MixSet[i]));
		}
	}
	/* パラメータ修正型式
	 * 10000: 上のリストから合成する場合に加算する
	 * 
	 * 20000: 下のリストに戻す場合に加算する
	 */
	public int MixParamPurge(int c_num)
	{
		// Strips the offset that marks which drop-box half a card object belongs to. For example,
		// 20005 gives 5, 10007 gives 7, and 42 is returned unchanged.
		if(c_num >= 10000 && c_num < 20000)
		{
			c_num -=10000;
		}
		else if(c_num >= 20000)
		{
			c_num -= 20000;
		}
		else{}
		return c_num;
	}
	/* カードを合成ドロップボックスからリストに戻す
	 */ 
	
	private void CardMixCardRemoves(string list_card_name = "")
	{
		// The name comes from the raycast and carries an offset: above 20000 marks a material card
		// and 10001 to 20000 the base. Plain list numbers fall through and do nothing.
		if(list_card_name != string.Empty){
			string list_card_arr = list_card_name;
			int list_card_num = int.Parse(list_card_arr);
			int remove_num = 0;
			if(list_card_num>20000)
			{
				bool IsMakeAllRemoveExist = true;
				remove_num = this.MixParamPurge(list_card_num);
				// One more than the number of materials, so loops of the form m <
				// mixsub_cards_count visit exactly the filled slots 1 to count.
				int mixsub_cards_count = this.GetMixSubCount() + 1;
				int sethit_cardmax = 0;
				Debug.Log("mixsub_cards_count:" + mixsub_cards_count);
				dropbox_remove_pos = 0;
				Debug.Log("remove_num:" + remove_num);
				// Finds the slot that holds the removed card. sethit_cardmax ends as the last
				// filled slot.
				for(int m=1; m<mixsub_cards_count; m++)
				{
					if(MixSet[m] == remove_num)
					{
						dropbox_remove_pos = m;
					}
					sethit_cardmax = m;
				}
				// Positions are captured before the slot data is packed, so each tween starts from
				// where the card is drawn now.
				dropbox_pos_before = new Vector3[mixsub_cards_count];
				dropbox_pos_after = new Vector3[mixsub_cards_count];
				for(int m=1; m<mixsub_cards_count; m++)
				{
					Debug.Log("i:" + m);
					dropbox_pos_before[m] = DropBoxcards[m].transform.position;
					// Cards after the removed one slide into the previous card's spot, and cards
					// before it stay in place. The removed card flies back to its card in the
					// list, lifted toward the camera by LAYER_2 so it draws above the list.
					if(m>dropbox_remove_pos)
					{
						dropbox_pos_after[m] = dropbox_pos_before[m-1];
					}
					else if(m<dropbox_remove_pos)
					{
						dropbox_pos_after[m] = dropbox_pos_before[m];
					}
					else if(m==dropbox_remove_pos)
					{
						// If the removed card's list object can't be found, the animation is
						// dropped and the rebuild is run after a timed wait instead.
						int nowIdx = getCardsIndexFromInfoListNo(MixSet[m]);
						if (nowIdx < 0) {
							//※通常はここに来ない
							IsMakeAllRemoveExist = false;
							break;
						}
						DropBoxcards[m].transform.position = new Vector3(DropBoxcards[m].transform.position.x, DropBoxcards[m].transform.position.y,cards[nowIdx].transform.position.z - LAYER_2);
						Vector3 move_prpos = new Vector3(cards[nowIdx].transform.position.x, cards[nowIdx].transform.position.y,cards[nowIdx].transform.position.z - LAYER_2);
						dropbox_pos_after[m] = move_prpos;
					}
				}
				ArrayList AfterIDList = new ArrayList();
				// Packs the slots over the gap. For example, with A, B, C in slots 1 to 3 and B
				// removed, C moves to slot 2 with mixParam 3, slot 3 is cleared, and the new
				// material ID list becomes A, C.
				for(int m=1; m<=8; m++)
				{
					int mset_id = MixSet[m];
					if(m<mixsub_cards_count)
					{
						if(m==dropbox_remove_pos)
						{
							if(mixsub_cards_count > 1)
							{
								if(m == sethit_cardmax)
								{
									Debug.Log("A");
									m_cardInfoList[mset_id].mixParam = 0;
									MixSet[m] = 0;
									MixSetCardID[m] = 0;
								}
								else
								{
									Debug.Log("B");
									m_cardInfoList[mset_id].mixParam = 0;
									MixSet[m] = MixSet[m+1];
									MixSetCardID[m] = MixSetCardID[m+1];
									m_cardInfoList[MixSet[m]].mixParam = m+1;
									AfterIDList.Add(MixSetCardID[m]);
									Debug.Log("MixSetCardID " + m + " :" + MixSetCardID[m]);
								}
							}
							else
							{
								Debug.Log("C");
								m_cardInfoList[mset_id].mixParam = 0;
								MixSet[m] = 0;
								MixSetCardID[m] = 0;
							}
						}
						else if(m < dropbox_remove_pos)
						{
							AfterIDList.Add(MixSetCardID[m]);
						}
						else if(m>dropbox_remove_pos)
						{
							if(m == sethit_cardmax)
							{
								Debug.Log("E");
								MixSet[m] = 0;
								MixSetCardID[m] = 0;
							}
							else
							{
								Debug.Log("F");
								MixSet[m] = MixSet[m+1];
								MixSetCardID[m] = MixSetCardID[m+1];
								m_cardInfoList[MixSet[m]].mixParam = m+1;
								AfterIDList.Add(MixSetCardID[m]);
								Debug.Log("MixSetCardID " + m + " :" + MixSetCardID[m]);
							}
						}
					}
					else
					{
						Debug.Log("G");
						// Slots beyond the filled range are already 0, so this reset touches entry
						// 0 of the list.
						m_cardInfoList[MixSet[m]].mixParam = 0;
						MixSet[m] = 0;
						MixSetCardID[m] = 0;
					}
				}
				// The material ID list is replaced by the packed list built above, so it matches
				// the slots before MixParamSet runs.
				MixSozaiList_CardID = AfterIDList;
				for(int m=1; m<=8; m++)
				{
					Debug.Log("MixSet[" + m + "]:" +MixSet[m]);
				}
				// Every card except the last filled slot gets a plain move. The last one's tween
				// names CardMixCardRemove_CompleteHandler as a string, so renaming that method
				// requires changing this literal.
				if(IsMakeAllRemoveExist)
				{
					for(int m=1; m< mixsub_cards_count; m++)
					{
						if(m!=sethit_cardmax)
						{
							CardManager_iTweenDropBoxCardReMove_1(DropBoxcards[m],dropbox_pos_after[m].y,dropbox_pos_after[m].x,0.3f);
						}
						else
						{
							CardManager_iTweenDropBoxCardReMove_2(DropBoxcards[m],dropbox_pos_after[m].y,dropbox_pos_after[m].x,0.3f,"CardMixCardRemove_CompleteHandler",remove_num);
						}
					}
				}
				else
				{
					// Unity starts the coroutine by its name string, and after 0.3 seconds it runs
					// the same completion handler that the tween would have run.
					StartCoroutine("cardMixMoveSkip", 0.3f);
				}
				this.CardManager_SEPlay(5);
				MixParamSet();
			}
			else if(list_card_num>10000 && list_card_num<=20000)
			{
				int m_base = 0;
				m_base = MixSet[0];
				MixSet[0] = 0;
				m_cardInfoList[m_base].mixParam = 0;
				MixSetCardID[0] = 0;
				MixParamSet();
				DropBoxMixInit();
				CardList_Init(false);
				mixcheck();
				this.CardManager_SEPlay(5);
			}
			else
			{
				// 10000以下の時は、初期加算が無いので、何もしない
			}
		}
	}
	private IEnumerator cardMixMoveSkip(float time){
		yield return new WaitForSeconds(time);
		// Waits the same 0.3 seconds that the removal tweens last before rebuilding the mix
		// screen.
		this.CardMixCardRemove_CompleteHandler(0);
	}
	
	/* カードを合成ドロップボックスからリストに戻す
	 * 1. 合成ドロップボックスに戻すカードがタッチ判定に入っているかチェック
	 * 2. CardManager_RaycastHit(in_cardpos);
	 */ 
	public void CardMixCardRemove(Vector3 in_cardpos, string in_name)
	{
		Debug.Log("|----CardMixCardRemove----|");
		Debug.Log("|--------------------------|");
		string list_arr = string.Empty;
		// The card's world position is turned into a hit object name, and the passed in_name is
		// not used here. Nothing is removed when the ray hits nothing.
		list_arr = CardManager_RaycastHit(in_cardpos);
		if(list_arr != string.Empty){
			CardMixCardRemoves(list_arr);
		}
	}
	/* カードを合成ドロップボックスからリストに戻す完了ハンドラ
	 * 
	 */
	private void CardMixCardRemove_CompleteHandler(int in_id)
	{
		Debug.Log("|----CardMixCardRemove_CompleteHandler----|");
		Debug.Log("|-----------------------------------------|");
		// Resets the removal index and rebuilds the mix drop box and list from the already packed
		// slot data.
		dropbox_remove_pos = 0;
		DropBoxMixInit();
		CardList_Init(false);
		mixcheck();
	}
	/* 合成スタート
	 * 
	 * 1. エラー確認
	 * 
	 */ 
	public void CardMixStart()
	{
		int cm_check = 0;
		// Once GoCompo sets IsMixAction, later calls do nothing while it stays true.
		if(IsMixAction == false)
		{
			// Every failed check adds to cm_check, and the request is sent only when the total
			// stays 0.
			if(m_cardInfoList[MixSet[0]].nowLv >= m_cardInfoList[MixSet[0]].maxLv)
			{
				Debug.Log("err 0");
				cm_check++;
			}
			
			// The money check runs only when a base cost was set. When the total is over
			// UserMoney, a close-only dialog is shown, and its callback releases m_touchLock.
			if(mix_base_cost > 0)
			{
				Debug.Log("total_money:" + UserMoney);
				if(getTotalMixCost() <= UserMoney)
				{
					// 通常処理
				}
				else
				{
					Debug.Log("err 2");
					cm_check++;
					string dtitle = GameString.GetString("CARD_MIX_DIALOG_TITLE");
					string dbody = GameString.GetString("CARD_MIX_DIALOG_NOMONEY_BODY");
					
					GameObject objDialog = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
					DialogManager.GetInstance().SetDialogInfo((int)DialogId.Close ,dtitle ,dbody );
					DialogManager.GetInstance().SetAutoDestroy(true);
					DialogManager.GetInstance().SetOnCloseCompleteDelegate(this.onCardWorningDelegate_OK);
				}
			}
			else
			{
				Debug.Log("err 1");
				cm_check++;
			}
			// Needs both the stored base ID and the card ID in slot 0 to be set.
			if(MixBase_CardID != 0 && MixSetCardID[0] != 0)
			{
				// 通常処理
			}
			else
			{
				Debug.Log("err 3");
				cm_check++;
			}
			if(MixSozaiList_CardID != null &&
				GetMixSubCount() != 0
			){
				// 通常処理
			}
			else
			{
				Debug.Log("err 4");
				cm_check++;
			}
			
			Debug.Log("check:" + cm_check);
			// A material of rarity 3 or higher asks for Yes/No confirmation before mixing, but
			// only when every other check passed. On any failure it just releases m_touchLock.
			if(getIsMixSozaiRareOver())
			{
				if(cm_check == 0)
				{
					SetRendaSafe(1.0f);
					string dtitle = GameString.GetString("CARD_MIX_DIALOG_TITLE");
					string dbody = GameString.GetString("CARD_MIX_DIALOG_WARNING_RARE");
					
					GameObject objDialog = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
					DialogManager.GetInstance().SetDialogInfo((int)DialogId.YesNo ,dtitle ,dbody );
					DialogManager.GetInstance().SetAutoDestroy(true);
					DialogManager.GetInstance().SetOnCloseCompleteDelegate(this.onCardWorningMixRareOver);
				}
				else
				{
					this.m_touchLock = false;
				}
			}
			else if(cm_check == 0)
			{
				SetRendaSafe(1.0f);
				CardManager_SEPlay(1);
				
				// During the power-up tutorial, progress is first moved to the sale step, and the
				// mix request is sent from that call's completion callback.
				if( EL_Singleton<PlayersStatus>.GetInstance().TutorialId == Consts.TUTORIAL_ID.CARD_POWERUP ) {
					EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress(
						Consts.TUTORIAL_ID.CARD_SALE,
						0,
						delegate(){
							GoCompo();
						},
						true);
				}
				else {
					GoCompo();
				}
			}
			else
			{
				m_touchLock = false;
			}
		}
	}
	private void onCardWorningMixRareOver(int result)
	{
		// Only an explicit Yes proceeds. Any other button unlocks touch input without mixing.
		if(result == (int)ButtonId.Yes)
		{
			GoCompo();
		}
		else
		{
			m_touchLock = false;
		}
	}
	private void GoCompo()
	{
		CreateCardsHitShadow();
		
		// The flag is set before the request, so CardMixStart ignores further presses while this
		// mix is running.
		IsMixAction = true;
		CardManagerNetworkRequest_Mix();
		
		submitStatusReset();
	}
	private void onCardWorningDelegate_OK(int result)
	{
		// Shared close callback for the warning dialogs. It only releases m_touchLock.
		m_touchLock = false;
	}
	#endregion
	//↑合成用↑
	#region "Sell"
	//↓売却用↓
	/* カードを売却用パラメータを初期化
	 * 
	 */ 
	public void SellParamInit()
	{
		// Clears sellParam for list entries 1 to getCardsCount, leaving entry 0 alone, then
		// empties every sell slot.
		for(int i=1; i<=getCardsCount(); i++)
		{
			m_cardInfoList[i].sellParam = 0;
		}
		for(int i=0; i<=(SELL_CARD_LIMIT - 1); i++)
		{
			SellSet[i] = 0;
			SellSetCardID[i] = 0;
		}
	}
	/* 売却用パラメータをセット
	 *
	 */
	private void SellParamSet()
	{
		// Sell slots stay packed from index 0, so the first GetSellSetCount slots are exactly the
		// filled ones. For example, slots holding cards priced 100 and 250 give
		// totalCardsSellPrice 350 and a two-entry ID list.
		ArrayList SellIDList = new ArrayList();
		this.totalCardsSellPrice = 0;
		for(int i=0; i<this.GetSellSetCount(); i++)
		{
			SellIDList.Add(SellSetCardID[i]);
			this.totalCardsSellPrice += this.getCardsSellPrice(SellSet[i]);
		}
		Debug.Log("datacount:" + SellIDList.Count);
		SellCardList_CardID = SellIDList;
	}
	/* 売却用ドロップボックスのセット
	 * 
	 */
	private void DropBoxSellInit()
	{
		DeleteCardsHitShadow();
		Destroy(DropBoxContainerObj);
		DropBoxContainerMake();
		if(this.IsCardSellOK() == true)
		{
			this.submitStatusOK();
		}
		else
		{
			this.submitStatusReset();
		}
		// Mode 4 re-sorts the sell list before the drop box is drawn.
		if(GetMode() == 4)
		{
			SortSellReSet();
		}
		int p_m = 0;
		int child_num = 0;
		int plane_num = 0;
		DropBoxcards_back = new GameObject[SELL_CARD_LIMIT];
		DropBoxcards = new GameObject[SELL_CARD_LIMIT];
		//背景のセット
		for(int m=0; m<SELL_CARD_LIMIT; m++)
		{
			DropBoxcards_back[m] = (GameObject)Instantiate(Resources.Load("Prefabs/Card/Cards_Card_N"));
			DropBoxcards_back[m].transform.parent = DropBoxContainerObj.transform;
			// Slots are laid out in rows of five, 85 units apart: x = -170 + column × 85 and y =
			// 112 - row × 85. After slot 4 the row changes, so slot 6 sits at (-85, 27).
			DropBoxcards_back[m].transform.localPosition = new Vector3(-170 + (child_num*85), 112 - (plane_num*85), LAYER_1);
			DropBoxcards_back[m].transform.localScale = new Vector3(1,1,1);
			p_m = m;
			DropBoxcards_back[m].gameObject.name = "Cards_Card_N";
			child_num++;
			if(m==(5-1))
			{
				child_num = 0;
				plane_num = 1;
			}
		}
		child_num = 0;
		plane_num = 0;
		for(int m=0; m<(SELL_CARD_LIMIT);m++)
		{
			p_m = 0;
			if(SellSet[m] != 0)
			{
				DropBoxcards[m] = (GameObject)Instantiate(Resources.Load("Prefabs/Card/Cards_Card_sell"));
				DropBoxcards[m].transform.parent = DropBoxContainerObj.transform;
				DropBoxcards[m].transform.localPosition = new Vector3(-170 + (child_num*85), 112 - (plane_num*85), LAYER_2);
				DropBoxcards[m].transform.localScale = new Vector3(1,1,1);
				p_m = SellSet[m];
				// Each sell card object is named by its list index so that CardManager_RaycastHit
				// can return a name that parses straight back to the SellSet value.
				string p_name_num = p_m.ToString("D");
				DropBoxcards[m].gameObject.name = p_name_num;
				child_num++;
				if(m==(5-1))
				{
					child_num = 0;
					plane_num = 1;
				}
			}
			else
			{
			}
		}
		// IsCardSellOK above reads the totals left by the last SellParamSet, which the callers
		// here run before rebuilding.
		SellParamSet();
		CreateDropBoxHeader(InType.DboxHeaderSell, DropBoxContainerObj);

		CardTutorial.GetInstance().TutorialDialogInit();

	}
	/* 売却OKかチェック
	 * 
	 */
	private bool IsCardSellOK()
	{
		// Selling needs an ID list, at least one filled slot and a positive total price.
		if(SellCardList_CardID != null &&
			GetSellSetCount() != 0 &&
			totalCardsSellPrice > 0
		){
			return true;
		}
		else
		{
			return false;
		}
	}
	private bool getIsSellSozaiRareOver()
	{
		// Checks every sell slot, including empty ones, which read entry 0 of the list.
		for(int i=0; i<SELL_CARD_LIMIT; i++)
		{
			if(m_cardInfoList[SellSet[i]].rarity >= 3)
			{
				return true;
			}
		}
		return false;
	}
	public void DropBoxSellCardSet(Vector3 in_cardpos, string in_name)
	{
		Debug.Log("|----DropBoxSellCardSet-----|");
		Debug.Log("|--------------------------|");
		string in_name_arr = in_name;
		int in_id_num = int.Parse(in_name_arr);
		int smax = GetSellSetCount();
		// A card already in a slot, or with a non-zero sellParam, is ignored, and so is any card
		// once all SELL_CARD_LIMIT slots are full.
		if(SellSetCheck(in_id_num) == 0)
		{
			if(smax < SELL_CARD_LIMIT)
			{
				// New cards are appended at index smax. For example, with slots 0 and 1 filled,
				// the card goes to slot 2 with sellParam 3.
				int before_set_num = SellSet[smax];
				
				m_cardInfoList[in_id_num].sellParam = smax+1;
				SellSet[smax] = in_id_num;
				SellSetCardID[smax] = m_cardInfoList[in_id_num].id;
				m_cardInfoList[before_set_num].sellParam = 0;
				SellParamSet();
				DropBoxSellInit();
				CardList_Init(false);
				this.CardManager_SEPlay(4);
			}
		}
		else{}
	}
	private int getCardsSellPrice(int in_id)
	{
		return m_cardInfoList[in_id].price;
	}
	
	// どのカードかを判別
	private string CardManager_RaycastHit(Vector3 in_cardpos)
	{
		// Projects the world position to screen space through the UI camera, casts up to 1000
		// units and returns the name of the hit collider's parent. It returns an empty string on a
		// miss.
		Ray ray = GameManager.GetInstance().UICamera.ScreenPointToRay(GameManager.GetInstance().UICamera.WorldToScreenPoint(in_cardpos));
		RaycastHit hit;
		string hitname = string.Empty;
		if(Physics.Raycast(ray, out hit, 1000))
		{
			hitname = hit.collider.gameObject.transform.parent.gameObject.name;
			Debug.Log("hitname:" + hitname);
		}
		return hitname;
	}
	/* カードを売却ドロップボックスから削除
	 * 
	 */
	public void CardSellCardRemove(Vector3 in_cardpos, string in_name)
	{
		Debug.Log("|----CardSellCardRemove----|");
		Debug.Log("|--------------------------|");
		string list_arr = string.Empty;
		list_arr = CardManager_RaycastHit(in_cardpos);
		if(list_arr != string.Empty){
			bool IsMakeAllRemoveExist = true;
			// Same packing and animation as the mix removal, but slots start at 0 and the hit name
			// is the plain list index, with no offset.
			int smax = GetSellSetCount();
			string list_card_arr = list_arr;
			int list_card_num = int.Parse(list_card_arr);
			int sethit_cardmax = 0;
			dropbox_remove_pos = 0;
			// Finds the removed card's slot. sethit_cardmax ends as the last filled index.
			for(int m=0; m<smax; m++)
			{
				if(SellSet[m] == list_card_num)
				{
					dropbox_remove_pos = m;
				}
				sethit_cardmax = m;
			}
			dropbox_pos_before = new Vector3[smax];
			dropbox_pos_after = new Vector3[smax];
			for(int m=0; m<(smax); m++)
			{
				// Captures the drawn positions. Later cards slide to the previous card's spot, and
				// the removed card flies back to its list card, lifted by LAYER_2.
				dropbox_pos_before[m] = DropBoxcards[m].transform.position;
				if(m>dropbox_remove_pos)
				{
					dropbox_pos_after[m] = dropbox_pos_before[m-1];

				}
				else if(m<dropbox_remove_pos)
				{
					dropbox_pos_after[m] = dropbox_pos_before[m];
				}
				else if(m==dropbox_remove_pos)
				{
					int nowIdx = getCardsIndexFromInfoListNo(SellSet[m]);
					if (nowIdx < 0) {
						// ※通常はここに来ない
						IsMakeAllRemoveExist = false;
						break;
					}
					DropBoxcards[m].transform.position = new Vector3(DropBoxcards[m].transform.position.x, DropBoxcards[m].transform.position.y,cards[nowIdx].transform.position.z - LAYER_2);
					Vector3 move_prpos = new Vector3(cards[nowIdx].transform.position.x, cards[nowIdx].transform.position.y,cards[nowIdx].transform.position.z - LAYER_2);
					dropbox_pos_after[m] = move_prpos;
				}
			}
			ArrayList AfterIDList = new ArrayList();
			// Packs the sell slots over the gap. For example, with cards X, Y, Z at 0 to 2 and X
			// removed, Y moves to 0 with sellParam 1, Z moves to 1 with sellParam 2, and slot 2 is
			// cleared.
			for(int m=0; m<=(SELL_CARD_LIMIT -1); m++)
			{
				int mset_id = SellSet[m];
				Debug.Log(m + ":" + m_cardInfoList[mset_id].sellParam);
				if(m<smax)
				{
					if(m==dropbox_remove_pos)
					{
						if(smax > 1)
						{
							if(m == sethit_cardmax)
							{
								Debug.Log("A");
								m_cardInfoList[mset_id].sellParam = 0;
								SellSet[m] = 0;
								SellSetCardID[m] = 0;
							}
							else
							{
								Debug.Log("B");
								m_cardInfoList[mset_id].sellParam = 0;
								SellSet[m] = SellSet[m+1];
								SellSetCardID[m] = SellSetCardID[m+1];
								m_cardInfoList[SellSet[m]].sellParam = m+1;
								AfterIDList.Add(SellSetCardID[m]);
							}
						}
						else
						{
							Debug.Log("C");
							m_cardInfoList[mset_id].sellParam = 0;
							SellSet[m] = 0;
							SellSetCardID[m] = 0;
						}
					}
					else if(m < dropbox_remove_pos)
					{
						Debug.Log("D");
					}
					else if(m>dropbox_remove_pos)
					{
						if(m == sethit_cardmax)
						{
							Debug.Log("E");
							SellSet[m] = 0;
							SellSetCardID[m] = 0;
						}
						else
						{
							Debug.Log("F");
							SellSet[m] = SellSet[m+1];
							SellSetCardID[m] = SellSetCardID[m+1];
							m_cardInfoList[SellSet[m]].sellParam = m+1;
							AfterIDList.Add(SellSetCardID[m]);
						}
					}
				}
				else
				{
					Debug.Log("G");
					m_cardInfoList[SellSet[m]].sellParam = 0;
					SellSet[m] = 0;
					SellSetCardID[m] = 0;
				}
			}
			// The price total and ID list are recomputed from the packed slots before the
			// animation starts.
			SellCardList_CardID = AfterIDList;
			SellParamSet();
			if(IsMakeAllRemoveExist)
			{
				for(int m=0; m<smax; m++)
				{
					if(m!=sethit_cardmax)
					{
						CardManager_iTweenDropBoxCardReMove_1(DropBoxcards[m],dropbox_pos_after[m].y,dropbox_pos_after[m].x,0.3f);
					}
					else
					{
						// The completion handler is named by string in the last card's tween,
						// which finally rebuilds the sell box and list.
						CardManager_iTweenDropBoxCardReMove_2(DropBoxcards[m],dropbox_pos_after[m].y,dropbox_pos_after[m].x,0.3f,"CardSellCardRemove_CompleteHandler",list_card_num);
					}
				}
			}
			else
			{
				// Fallback when the removed card's list object is missing: Unity starts the
				// coroutine by name and rebuilds after the same 0.3 seconds.
				StartCoroutine("cardSellMoveSkip", 0.3f);
			}
			Debug.Log("remove pos:" + dropbox_remove_pos);
			this.CardManager_SEPlay(5);
		}
	}
	private IEnumerator cardSellMoveSkip(float time){
		yield return new WaitForSeconds(time);
		this.CardSellCardRemove_CompleteHandler(0);
	}
	
	/* カードを売却ドロップボックスから削除
	 * 完了ハンドラ
	 */
	private void CardSellCardRemove_CompleteHandler(int in_id)
	{
		Debug.Log("|----CardSellCardRemove_CompleteHandler----|");
		Debug.Log("|------------------------------------------|");
		dropbox_remove_pos = 0;
		DropBoxSellInit();
		CardList_Init(false);
	}
	/// <summary>
	/// 売却のタネに入っているか確認
	/// </summary>
	/// <returns>The set check.</returns>
	/// <param name="in_id">In_id.</param>
	public int SellSetCheck(int in_id)
	{
		Debug.Log("|----SellSetCheck----|");
		Debug.Log("|--------------------|");
		int check = 0;
		// Returns 0 only when the card is in no sell slot and its sellParam is 0. Any non-zero
		// count means it is already queued.
		for(int i=0; i<=(SELL_CARD_LIMIT-1); i++)
		{
			if(SellSet[i] == in_id)
			{
				check++;
			}
			if(m_cardInfoList[in_id].sellParam != 0)
			{
				check++;
			}
		}
		return check;
	}
	/// <summary>
	/// 売却のカードセットの個数を得る
	/// </summary>
	/// <returns>The sell set count.</returns>
	public int GetSellSetCount()
	{
		int check = 0;
		// Counts the non-zero sell slots. Because adds append and removals pack, these slots are
		// always 0 to count - 1.
		for(int i=0; i<=(SELL_CARD_LIMIT-1); i++)
		{
			if(SellSet[i] != 0)
			{
				check++;
			}
		}
		return check;
	}
	/// <summary>
	/// 売却スタート
	/// </summary>
	public void CardSellStart()
	{
		int cm_check = 0;
		if(IsSellAction == false)
		{
			// cm_check collects the failures, and either failure stops the sale.
			if(SellSetCardID[0] != 0)
			{
				// 通常処理
			}
			else
			{
				Debug.Log("err 1");
				cm_check++;
			}
			if(SellCardList_CardID != null &&
				GetSellSetCount() != 0
			){
				// 通常処理
			}
			else
			{
				Debug.Log("err 2");
				cm_check++;
			}
			
			Debug.Log("check:" + cm_check);
			// Rare cards (rarity 3 or higher) need Yes on a confirmation dialog when all checks
			// pass. Otherwise touch input is simply unlocked.
			if(getIsSellSozaiRareOver())
			{
				if(cm_check == 0)
				{
					SetRendaSafe(1.0f);
					string dtitle = GameString.GetString("CARD_SELL_DIALOG_TITLE");
					string dbody = GameString.GetString("CARD_SELL_DIALOG_WARNING_RARE");
					
					GameObject objDialog = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
					DialogManager.GetInstance().SetDialogInfo((int)DialogId.YesNo ,dtitle ,dbody );
					DialogManager.GetInstance().SetAutoDestroy(true);
					DialogManager.GetInstance().SetOnCloseCompleteDelegate(this.onCardWorningSellRareOver);
				}
				else
				{
					this.m_touchLock = false;
				}
			}
			else if(cm_check == 0)
			{
				SetRendaSafe(1.0f);
				CardManager_SEPlay(1);
				GoSell();
			}
			else
			{
				this.m_touchLock = false;
			}
		}
	}
	private void onCardWorningSellRareOver(int result)
	{
		if(result == (int)ButtonId.Yes)
		{
			GoSell();
		}
		else
		{
			this.m_touchLock = false;
		}
	}
	private void GoSell()
	{
		CreateCardsHitShadow();
		// The flag is set before the request so CardSellStart ignores repeat presses while it
		// stays true.
		IsSellAction = true;
		CardManagerNetworkRequest_Sell();
		submitStatusReset();
	}
	//↑売却用↑
	#endregion  
	//ここまで売却用
	/// <summary>
	/// テクスチャーをローカルに一時保存
	/// </summary>
	private class TextureLocalCache
	{
		/// <summary>
		/// Pairs a card ID with its loaded texture.
		/// </summary>
		public int cardID;
		public Texture2D tex;
		
	}
	
	/// <summary>
	/// ローカルにテクスチャーの一部情報を保存
	/// </summary>
	private class LocalTexture
	{
		/// <summary>
		/// Pairs an id with the card's small texture.
		/// </summary>
		public int id;
		public Texture2D smallTex;
		public LocalTexture()
		{
			
		}
	}
	
	/// <summary>
	/// 自端末にカードリストとマテリアルのセット情報をシリアライズして保存
	/// </summary>
	private class LocalDeckSet
	{
		/// <summary>
		/// Pairs a list position with a card ID for saving a deck or material set on the device.
		/// </summary>
		public int listNo;
		public int cardID;
		
	}
}
