/*
 * Holds one picture-book reward tier: its id, required card count, text, crystal, friend point and
 * gold amounts, an optional card and a received flag. json2Data reads them through the key
 * constants and creates the card only when the server sends a non-null one. printData logs
 * everything and the card if it is there.
 */
using UnityEngine;
using System;

/// <summary>
/// 圖鑑報酬
/// </summary>
public class PictBookRewardData : AbstractData {

	public int id;
	public int cardCount;
	public string mainText;
	public int rewardCrystal;
	public int rewardFriendPt;
	public int rewardGoldPt;
	public CardData cardData;
	public bool isGetReward;
	private readonly string ID = "id";
	private readonly string CARD_COUNT = "cardCnt";
	private readonly string MAIN_TEXT = "mainText";
	private readonly string REWARD_CRYSTAL = "rewardCrystalCnt";
	private readonly string REWARD_FRIEND = "rewardFriendPt";
	private readonly string REWARD_GOLD = "rewardGoldPt";
	private readonly string REWARD_CARD = "rewardCard";
	private readonly string STATUS = "rewardStatus";

    // メソッド
    public PictBookRewardData() {
	}

    public override void json2Data(JSONObject jsonObject){
		
		id 				= getJsonIntField(jsonObject, this.ID );
		cardCount 		= getJsonIntField(jsonObject, this.CARD_COUNT );
		mainText 		= convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField( jsonObject, this.MAIN_TEXT ));
		rewardCrystal	= getJsonIntField(jsonObject, this.REWARD_CRYSTAL );
		rewardFriendPt	= getJsonIntField(jsonObject, this.REWARD_FRIEND );
		rewardGoldPt	= getJsonIntField(jsonObject, this.REWARD_GOLD );
		// isGetReward is reset first, so a later parse with status 0 clears a true value left from
		// before.
		isGetReward 	= false;
		// Any nonzero rewardStatus counts as received, e.g. 3 gives true.
		if (getJsonIntField(jsonObject, this.STATUS) != 0 ){
			isGetReward = true;
		}
		JSONObject json = jsonObject.GetField(this.REWARD_CARD) ;
		
		// When rewardCard is a JSON null, no card is built and cardData keeps its previous value
		// (null on a new instance), so callers must check it before use.
		if (json.type != JSONObject.Type.NULL) {
			cardData = new CardData();
			this.cardData.json2CardData(json);
		}
	}

	public void printData() {
		Debug.Log("id:" + id 
		          + " cardCnt:" + cardCount
		          + " mainText:" + mainText
		          + " rewardCrystalCnt:" + rewardCrystal
		          + " rewardFrinedPt:" + rewardFriendPt
		          + " rewardGoldPt:" + rewardGoldPt
		          + " rewardStatus:" + isGetReward);
		if (this.cardData != null) {
			this.cardData.printCardData();
		}

	}
	
    public override bool validateData(){
		return true;
	}
}
