/*
 * Holds one gacha's id, name, texts, the costs for each payment kind, the reference id, the count
 * and the button image. json2Gacha reads them from a server JSON object, taking an event token
 * only when one is sent. validateData accepts only a positive id.
 */
using UnityEngine;

public class GachaData : AbstractData {

	public int id;
	public string name;
	public string description;
	public int costFriendPoint;
	public int costCrystal;
	public int costGachaBox;
	public int costMoney;
	public int refGachaId;
	public int num;
	public int costGachaTen;
	public string imageName;
	public int costPremiumFriend;


    /// <summary>
    /// token stays empty unless the response carries evTok. It is never cleared by a later parse
    /// that lacks that key.
    /// </summary>
    public string token =string.Empty;

    // メソッド
    public GachaData() {
	}

    public void json2Gacha(JSONObject jsonObject){
		id = getJsonIntField(jsonObject,"id");
		name = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject,"name"));
		description = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject,"description"));
		costFriendPoint= getJsonIntField(jsonObject,"costFriendPoint");
		costCrystal = getJsonIntField(jsonObject,"costCrystal");
		costGachaBox = getJsonIntField(jsonObject,"costGachaBox");
		costMoney = 	getJsonIntField(jsonObject,"costMoney");
		refGachaId = getJsonIntField(jsonObject,"refGachaId");
        Debug.Log("costGachaTencostGachaTencostGachaTen= " + costGachaTen);

        costGachaTen= getJsonIntField(jsonObject,"costGachaTen");
		num = getJsonIntField (jsonObject, "num");
		// imageName is taken from the buttonImg key.
		imageName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject,"buttonImg"));
        if (jsonObject.HasField("evTok"))
        {
            token = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "evTok"));

        }
	}
	
	public void printGachaData() {
		Debug.Log("id: " + id + ", name: " + name + ", description: " + description );
	}
	
    public override bool validateData(){
        // A record whose id is 0 is rejected.
        if (id>0){return true;}
		return false;
	}
}
