/*
 * Holds a gacha event's featured cards, ribbon image, start and end date texts and description.
 * json2Gacha fills the card list first and then the text fields from the same JSON object, and
 * validateData accepts every result.
 */
using UnityEngine;
using System.Collections;

public class GachaEventData : AbstractData {

	public string fromDate = string.Empty;
	public string toDate = string.Empty;
	public string imageName = string.Empty;
	public string description = string.Empty;
	public System.Collections.ArrayList cardList;
	
    // メソッド
    public GachaEventData() {
	}

    public void json2Gacha(JSONObject jsonObject){
		// The list is created fresh on each call, so it is empty but not null when AdsEventCard is
		// missing.
		this.cardList = new System.Collections.ArrayList();
		
		if(jsonObject.HasField("AdsEventCard")){
			System.Collections.ArrayList AdsEventCardList = jsonObject.GetField("AdsEventCard").list;
			
			for(int i=0; i<AdsEventCardList.Count; i++){
				CardData cardData = new CardData();
				cardData.json2CardDataWithId((JSONObject)AdsEventCardList[i]);
			
				// Cards failing their own validateData are skipped rather than added.
				if(cardData.validateData()){
					this.cardList.Add(cardData);  
				}
			}
		}
		
		this.imageName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject,"ribbonImg"));

		this.fromDate = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject,"stDtFmt"));		
		this.toDate = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject,"enDtFmt"));
		// @@ in the description becomes a newline, e.g. "A@@B" gives two lines.
		this.description = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject,"description")).Replace("@@","\n");
	}
	
	public void printGachaEventData() {
		Debug.Log("fromDate: " + fromDate +  ", toDate: " + toDate + ", description: " + description);
	}
	
    public override bool validateData(){
		return true;
	}
}
