/*
 * Holds one message a friend sent, along with the sender's name, level and leader card look.
 * json2Data copies each field from a server JSON object and runs the text fields through the
 * Unicode conversion. validateData accepts every record, so the parse itself is the only filter.
 */
using UnityEngine;

public class FriendMessageData : AbstractData{

	public int fromUserId;
	public string fromName;
	public int fromLevel;
	public string fromMessage;
	public System.DateTime fromTime;
	public string leaderCardImg;
	public int leaderCardAttr;
	public int leaderCardRarity;

    // メソッド
    public FriendMessageData() {
	}

    public override void json2Data(JSONObject jsonObject){
		// fromUserId may arrive as a JSON number or as a numeric string, so the token type picks
		// the reader; both 42 and "42" give 42.
		if (jsonObject.GetField("fromUserId").type == JSONObject.Type.NUMBER) {
			fromUserId = getJsonIntField(jsonObject, "fromUserId");
		} else {
			fromUserId = System.Convert.ToInt32(getJsonStrField(jsonObject, "fromUserId"));
		}
		fromName = convertJSONUnicode2UTF8(getJsonStrField(jsonObject, "fromName"));
		fromLevel = getJsonIntField(jsonObject, "fromLevel");
		fromMessage = convertJSONUnicode2UTF8(getJsonStrField(jsonObject, "fromMessage"));
		
		// fromTime is parsed only when the key exists, otherwise it keeps the DateTime default.
		// DateTime.Parse uses the current culture and throws FormatException on text it cannot
		// read.
		if (jsonObject.HasField("fromTime")) {
			var date = getJsonStrField(jsonObject, "fromTime");
			fromTime = System.DateTime.Parse(date);
		}

		leaderCardImg = getJsonStrField(jsonObject, "leaderCardImg");
		leaderCardAttr = getJsonIntField(jsonObject, "leaderCardAttr");
		leaderCardRarity = getJsonIntField(jsonObject, "leaderCardRarity");
	}
	
	public void printData() {
		Debug.Log("fromUserId: " + fromUserId + ", fromName: " + fromName + ", fromLevel: " + fromLevel + ", fromMessage: " + 
		          fromMessage + ", fromTime: " + fromTime + ", leaderCardImg: " + leaderCardImg + ", leaderCardAttr:" + leaderCardAttr);
	}
	
    public override bool validateData(){
		return true;
	}
}
