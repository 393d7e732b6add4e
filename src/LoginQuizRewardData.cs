/*
 * Holds one login quiz reward tier: its id, required correct count, text, crystal, friend point
 * and gold amounts, an optional card and a received flag. json2Data reads them by the key
 * constants below and builds the card only when one is sent. printData logs the result, including
 * the card when present.
 */
using UnityEngine;
using System;

/// <summary>
/// ログインクイズの報酬情報クラス
/// </summary>
public class LoginQuizRewardData : AbstractData {

	public int id;
	public int correctCount;
	public string mainText;
	public int rewardCrystal;
	public int rewardFriendPt;
	public int rewardGoldPt;
	public CardData cardData;
	public bool isGetReward;
	/// <summary>
	/// The key constants are instance readonly fields, so each object carries its own copy, but
	/// their values cannot change after construction.
	/// </summary>
	private readonly string ID = "id";
	private readonly string CORRECT_COUNT = "correctCnt";
	private readonly string MAIN_TEXT = "mainText";
	private readonly string REWARD_CRYSTAL = "rewardCrystalCnt";
	private readonly string REWARD_FRIEND = "rewardFriendPt";
	private readonly string REWARD_GOLD = "rewardGoldPt";
	private readonly string REWARD_CARD = "rewardCard";
	private readonly string STATUS = "rewardStatus";

    // メソッド
    public LoginQuizRewardData() {
	}

    public override void json2Data(JSONObject jsonObject){
		id 				= getJsonIntField(jsonObject, this.ID );
		correctCount 	= getJsonIntField(jsonObject, this.CORRECT_COUNT );
		mainText 		= convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField( jsonObject, this.MAIN_TEXT ));
		rewardCrystal	= getJsonIntField(jsonObject, this.REWARD_CRYSTAL );
		rewardFriendPt	= getJsonIntField(jsonObject, this.REWARD_FRIEND );
		rewardGoldPt	= getJsonIntField(jsonObject, this.REWARD_GOLD );
		// Any nonzero rewardStatus marks the reward as received, e.g. 1 and 2 both give true.
		isGetReward 	= false;
		if (getJsonIntField(jsonObject, this.STATUS) != 0 ){
			isGetReward = true;
		}
		// The card is built only when rewardCard is not a JSON null. Otherwise cardData is left as
		// it was, which is null on a fresh instance, so readers must check it, as printData does.
		JSONObject json = jsonObject.GetField(this.REWARD_CARD) ;
		if (json.type != JSONObject.Type.NULL) {
			cardData = new CardData();
			this.cardData.json2CardData(json);
		}
	}
	
	public void printData() {
		Debug.Log("id:" + id 
		          + " correctCnt:" + correctCount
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
		//有効な情報だったかどうかの判別をフロント側では持っていないのでそのまま返す
		return true;
	}
}
