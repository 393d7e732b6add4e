/*
 * Holds the player's follow and follower counts with their limits, a flag for whether messaging is
 * possible, and followdeladay. json2Data reads them as ints and a bool from a server JSON object,
 * and validateData accepts any result.
 */
using UnityEngine;

public class FriendTotalNumData : AbstractData{

	public int followNum;
	public int followMaxNum;
	public int followerNum;
	public int followerMaxNum;
	public bool messagePossibility;
    public int followdeladay;



    // メソッド
    public FriendTotalNumData() {
	}

    public override void json2Data(JSONObject jsonObject) {
		followNum = getJsonIntField(jsonObject, "followNum");
		followMaxNum = getJsonIntField(jsonObject, "followMaxNum");
		followerNum = getJsonIntField(jsonObject, "followerNum");
		followerMaxNum = getJsonIntField(jsonObject, "followerMaxNum");
		messagePossibility = getJsonBoolField(jsonObject, "messagePossibility");
        // followdeladay is read from the key followDelNumaDay, not from a key matching the field
        // name, and printData leaves it out.
        followdeladay = getJsonIntField(jsonObject, "followDelNumaDay");
        Debug.Log("followDelNumaDayfollowDelNumaDayfollowDelNumaDayfollowDelNumaDay: " + followdeladay);
    }
	
	public void printData() {
		Debug.Log("followNum: " + followNum + ", followMaxNum: " + followMaxNum + 
				  ", followerNum: " + followerNum + ", followerMaxNum: " + followerMaxNum + ", messagePossibility: " + messagePossibility);
	}
	
    public override bool validateData(){
		return true;
	}
}
