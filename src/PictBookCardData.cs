/*
 * Extends CardData with a picture-book reward's collection id, claimed flag and max level.
 * json2PictBookCardData switches to the short key name when the JSON uses the short form, fills
 * the base card, and then reads the extra fields.
 */
using UnityEngine;

/*
圖鑑獎勵-各張獎勵
*/
public class PictBookCardData : CardData{
	
	public static string COLLECT_ID = "cardCollectionId";
	public static string COLLECT_STATUS = "collectStatus";
	public static string MAX_LEVEL = "maxLv";

	public 	int collectID;
	public 	bool collectStatus;//ture:已領取 false:未領取 
	public 	int maxLevel;

	public PictBookCardData(){}
	
	public void json2PictBookCardData(JSONObject jsonObject){
		
		// MAX_LEVEL is static, so once this switch runs, every later PictBookCardData also reads
		// maxLevel from the short key.
		if (isShortJsonVersion()) {
			changeVariableNameForPictBookCard();
		}
		
		json2CardDataWithId(jsonObject); 
		maxLevel = getJsonIntField(jsonObject,MAX_LEVEL);
		collectID = getJsonIntField(jsonObject,COLLECT_ID);
		// Any collectStatus value above 0 counts as claimed.
		collectStatus = ( (getJsonIntField(jsonObject,COLLECT_STATUS)) > 0)? true :false;
	}
	
	public void printPictBookCardData(){
		Debug.Log("collectID: " + collectID + ", collectStatus: " + collectStatus);
	}	
	
	private void changeVariableNameForPictBookCard(){
		MAX_LEVEL ="ar" ;//maxLevel
	}
}
