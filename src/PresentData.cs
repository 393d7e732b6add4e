/*
 * Holds one present box entry: id, texts, icon path, user id, type, type value and an optional
 * card. json2Present converts each text from Unicode and then URL-decodes it. Type 7 entries carry
 * extra level and rp fields. validateData requires a positive id.
 */
using UnityEngine;

public class PresentData : AbstractData{

	public int id;
	public string text;
	public string titletext;//輸箱招待券
	public string iconpath;//icon path
	public int userId;//setting yourself userID
	public int type;
	public string typeValue;
	public CardData card;
	public int presentLevel;
	public string rpText;
	public string rpiconPath;

    // メソッド
    public PresentData() {
	}

    public void json2Present(JSONObject jsonObject){
		id 			= getJsonIntField(jsonObject,"id");
		// Unicode conversion runs before URL decoding, and text, titletext, iconpath and the type
		// 7 strings all follow this same two-step order.
		text 		= convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject,"text"));
		text		= AbstractNetworkAction.urlDecode(text);
		userId 		= getJsonIntField(jsonObject,"userId");
		type 		= getJsonIntField(jsonObject,"type");
		typeValue   = getJsonStrField(jsonObject,"typeValue");
		titletext 	= convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject,"titletext"));
		titletext   = AbstractNetworkAction.urlDecode(titletext);
		Debug.Log("json2Presentjson2Presentjson2Present="+ titletext);
		iconpath    = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject,"iconpath"));
		iconpath    = AbstractNetworkAction.urlDecode(iconpath);
	    Debug.Log("json2Presentjson2Presentjson2Present="+ iconpath);
		// card is set only when the card key exists; otherwise it keeps its previous value, which
		// is null on a fresh instance.
		if (jsonObject.HasField("card")) {
			card = new CardData();
			card.json2CardDataWithId(jsonObject.GetField("card"));
		}

		// Only type 7 reads presentLevel, rpText and rpiconPath. For any other type these keep
		// their defaults, 0 and null on a new object.
		if (type == 7)
		{
			presentLevel	= getJsonIntField(jsonObject, "presentLevel");
			rpText			= convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "rpText"));
			rpText			= AbstractNetworkAction.urlDecode(rpText);
			rpiconPath		= convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "rpiconPath"));
			rpiconPath		= AbstractNetworkAction.urlDecode(rpiconPath);
		}
	}
	
	public void printPresent() {
		Debug.Log("id: " + id + ", userId: " + userId + ", type: " + type );
		if (card!= null) {
			card.printCardData();
		}
	}
	
    public override bool validateData(){
        if (id>0){return true;}
		return false;
	}
}
