/*
 * Pairs a parsed user card with a present flag, both read from the same JSON object.
 */
using UnityEngine;

public class GachaUserCardData : AbstractData {

	public UserCardData cardData;
	public bool present;
	
    // メソッド
    public GachaUserCardData() {
	}

	public void json2GachaUserCardData(JSONObject jsonObject){
		cardData = new UserCardData();
		cardData.json2UserCard(jsonObject);
		
		int presentValue = getJsonIntField(jsonObject,"present");

		// Only the exact value 1 sets present; 0, 2 or any other number leaves it false.
		if(presentValue == 1){
			present = true;
		}else{
			present = false;
		}
	}
	
    public void printCardData(){
		cardData.printCardData();
		Debug.Log("present: " + present);	
	}
	
    public override bool validateData(){
		return true;
	}
}
