/*
 * Holds one user the player has exchanged messages with: id, level, name, appeal comment, leader
 * card look and unread count. json2Data fills it from JSON, and validateData requires a positive
 * userId.
 */
using UnityEngine;

public class MessagedUserData : AbstractData{

	public int userId;
	public int level;
	public string name;
	public string appealComment;
	public string leaderCardImg;
	public int leaderCardAttr;

	public int noReadNum;

    // メソッド
    public MessagedUserData() {
	}

    public override void json2Data(JSONObject jsonObject)
    {
		userId = getJsonIntField(jsonObject,"userId");
		level = getJsonIntField(jsonObject,"level");
        // The name and appeal comment use the encoding variant of the conversion, unlike the raw
        // leader card image name.
        name = convertJSONUnicode2UTF8(getJsonStrField(jsonObject, "name"));
        appealComment = convertJSONUnicode2UTF8(getJsonStrField(jsonObject, "appealComment"));
		leaderCardImg = getJsonStrField(jsonObject,"leaderCardImg");
		leaderCardAttr = getJsonIntField(jsonObject,"leaderCardAttr");
		noReadNum = getJsonIntField(jsonObject,"noReadNum");
	}
	
    public override bool validateData()
    {
        // An entry whose userId is 0 or below fails.
        if (userId>0)
        {
			return true;
		}
		return false;
	}
	
	public void printData() {
		Debug.Log("userId: " + userId + ", level: " + level + ", name: " + name + ", appealComment: " + appealComment + ", noReadNum: " + noReadNum);
	}
}
