/*
 * Holds a box gacha picture-book reward as two PictBookCardData entries plus a status.
 * json2GachaBoxBookCardData parses each entry from its own nested object. The CardData fields
 * inherited by this class are not filled by that parse.
 */
using UnityEngine;

/*
圖鑑獎勵-箱型扭蛋
*/
public class GachaBoxBookCardData : CardData{
	public PictBookCardData originalCardData;
	public PictBookCardData finalCardData;
	public int status;
	
	private readonly string ORIGINAL_CARD_DATA = "o";
	private readonly string FINAL_CARD_DATA = "f";
	private readonly string STATUS = "status";
	
	public GachaBoxBookCardData(){}
	
	public void json2GachaBoxBookCardData(JSONObject jsonObject){
		originalCardData = new PictBookCardData();
		finalCardData = new PictBookCardData();
	
		// Each child parses the nested object found under its key constant, and each child is
		// created anew on every call.
		originalCardData.json2PictBookCardData(jsonObject.GetField(ORIGINAL_CARD_DATA));
		finalCardData.json2PictBookCardData(jsonObject.GetField(FINAL_CARD_DATA));
		// status is read from the outer object, not from inside either nested card.
		status = getJsonIntField(jsonObject,STATUS);
	}
	
	public void printPictBookCardData(){
		Debug.Log("ORIGINAL_CARD_DATA");	
		originalCardData.printPictBookCardData();
		originalCardData.printCardData();
		
		Debug.Log("FINAL_CARD_DATA");		
		finalCardData.printPictBookCardData();
		finalCardData.printCardData();
		
		Debug.Log("STATUS:" + status);		
	}
}
