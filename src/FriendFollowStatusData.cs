/*
 * Holds how the player and one friend relate by follow and greeting flags. json2Data fills it from
 * a server JSON object, and validateData accepts it only when it names a positive friend id.
 */
using UnityEngine;

public class FriendFollowStatusData : AbstractData{

	public int friendId;
	public bool isFollowing;
	public bool isFollower;
	public bool isGreeting;

    // メソッド
    public FriendFollowStatusData() {
	}

    public override void json2Data(JSONObject jsonObject) {
		// friendId is read through the string accessor and then converted, so a non-numeric value
		// makes Convert.ToInt32 throw FormatException.
		friendId = System.Convert.ToInt32(getJsonStrField(jsonObject, "friendId"));
		isFollowing = getJsonBoolField(jsonObject, "isFollowing");
		isFollower = getJsonBoolField(jsonObject, "isFollower");
		isGreeting = getJsonBoolField(jsonObject, "isGreeting");
	}

	public void printData() {
		Debug.Log("friendId: " + friendId + ", isFollowing: " + isFollowing + 
				  ", isFollower: " + isFollower + ", isGreeting: " + isGreeting);
	}
	
    public override bool validateData()
    {
        // An id of zero or below fails, e.g. an unset 0.
        if (friendId > 0)
        {
			return true;
		}
		return false;
	}
}
