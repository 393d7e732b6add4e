/*
 * Holds a box gacha event: its featured card list, ribbon image, date texts, description,
 * countdown text and inbox counts. json2Gacha builds the card list from AdsEventCard and then
 * reads the text and count fields from the same JSON object. validateData accepts every result.
 */
using UnityEngine;
using System.Collections;

public class GachaBoxData : AbstractData {

	public string fromDate = string.Empty;
	public string toDate = string.Empty;
	public string imageName = string.Empty;
	public string description = string.Empty;
	public string countDownWords = string.Empty;
	public System.Collections.ArrayList cardList;

	public int inboxTotalNum;
	public int inboxGetNum;

    // メソッド
	
    public GachaBoxData() {
		
	}
	
	public void json2Gacha(JSONObject jsonObject){
		// cardList is rebuilt on every call, so it is empty rather than null when AdsEventCard is
		// absent.
		this.cardList = new System.Collections.ArrayList();
		
		if(jsonObject.HasField("AdsEventCard")){
			System.Collections.ArrayList AdsEventCardList = jsonObject.GetField("AdsEventCard").list;
			
			for(int i=0; i<AdsEventCardList.Count; i++){
				CardData cardData = new CardData();
				cardData.json2CardDataWithId((JSONObject)AdsEventCardList[i]);
			
				// Only entries that pass CardData.validateData are kept; the others are dropped
				// without notice.
				if(cardData.validateData()){
					this.cardList.Add(cardData);  
				}
			}
		}
		
		this.imageName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject,"ribbonImg"));

		this.fromDate = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject,"stDtFmt"));		
		this.toDate = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject,"enDtFmt"));
		// Server text marks line breaks with @@, so "Line1@@Line2" becomes two lines. The same
		// rule applies to countDownWords.
		this.description = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject,"description")).Replace("@@","\n");
		this.countDownWords = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject,"countDownWords")).Replace("@@","\n");
		this.inboxTotalNum = getJsonIntField(jsonObject,"inboxTotalNum");
		this.inboxGetNum = getJsonIntField(jsonObject,"inboxGetNum");
	}
	
	public void printGachaEventData() {
		Debug.Log("fromDate: " + this.fromDate +  ", toDate: " + this.toDate + ", description: " + this.description+ ", inboxTotalNum: " + inboxTotalNum  + ", inboxGetNum: " + inboxGetNum);
	}
	
    public override bool validateData(){
		return true;
	}
}
