/*
 * Keeps the money and card drops collected during a quest, shows them as "x N" labels, and copies
 * the totals to PlayersStatus after each change. SetDropItem adds one drop: type 2 is a card whose
 * value is appended to cardList, and any other type is money whose label counts up through an
 * iTween value tween. Init resets everything to zero, and GetDropInfoByPlayersStatus reloads the
 * counts from PlayersStatus.
 */
using UnityEngine;
using System.Collections.Generic;

public class DropManager : EL_Singleton<DropManager>
{

#region constant
	/// <summary>
	/// Seconds the money label takes to count up to a new total.
	/// </summary>
	const float COUNT_SPEED = 2.0f;
#endregion

#region member
	//UI
	public GameObject card;
	public GameObject money;
	public exSpriteFont strCard;
	public exSpriteFont strMoney;

	public exSprite dropItem;

	private int currentType;
	private int currentVal;

	public int moneyNum;
	public int cardNum;
	public List<int> cardList;
#endregion

	// シーンスタート時
	protected override void Initialize()
	{

	}

	#region public method
	public void Init(){
		moneyNum = 0;
		cardNum = 0;
		cardList = new List<int>();
		cardList.Clear();

		Reflesh();
		SetData();
	}
	#endregion
	#region private method
	void Reflesh(){
		strCard.text = "x " + cardNum;
		strCard.Commit();
		strMoney.text = "x " + moneyNum;
		strMoney.Commit();
	}

	public void SetDropItem(int _type, int _val){
		currentType = _type;
		currentVal = _val;
		Utils.DeactivateChildren(dropItem.gameObject,true);
		// The card label is not redrawn here; CommitCardCount writes it.
		if(currentType == 2){
			cardNum++;
			cardList.Add(currentVal);
		}else{
			iTween.ValueTo( gameObject,
			               iTween.Hash( 
			                                   "from", moneyNum,
			                                   "to", moneyNum + currentVal,
			                                   "time", COUNT_SPEED,
			                                   "easetype",iTween.EaseType.linear,
			                                   "onupdate","OnMoneyCount",
			                                   "oncomplete","OnMoneyCountComp"
			                                   ));
			// The total rises at once, so SetData reports the final amount while the label is
			// still counting; e.g. 100 plus 50 stores 150 now, and the label runs from 100 to 150
			// over 2 seconds.
			moneyNum +=currentVal;
		}
		SetData();
	}
	void OnMoved()
	{

	}


	void OnMoneyCount(float _val){
		// iTween passes the interpolated float on each update; it is truncated to int for display.
		strMoney.text = "x " + (int)_val;
		strMoney.Commit();
	}
	void OnMoneyCountComp(){
		strMoney.text = "x " + moneyNum;
		strMoney.Commit();
	}

	private void SetData(){
		// Copies cardList into the array form that SetQuestDrops takes.
		int[] _card = new int[cardList.Count];
		for(int i=0; i<_card.Length; i++){
			_card[i] = cardList[i];
		}
		EL_Singleton<PlayersStatus>.GetInstance().SetQuestDrops(moneyNum, _card);
	}
	public void GetDropInfoByPlayersStatus(){
		cardNum = EL_Singleton<PlayersStatus>.GetInstance().dropCardNum;
		cardList = EL_Singleton<PlayersStatus>.GetInstance().dropCardList;
		moneyNum = EL_Singleton<PlayersStatus>.GetInstance().dropMoneyNum;

		Reflesh();
	}
	#endregion
	#region public method
	public void CommitCardCount(){
		if (strCard != null){
			strCard.text = "x " + cardNum;
			strCard.Commit();
		}
	}

	#endregion
	// Update is called once per frame
	void Update () {

	}
}
