/*
 * Holds the result of accepting a present: its status and the present id. validateData requires a
 * positive id.
 */
using UnityEngine;

public class PresentAcceptData : AbstractData{

	public int status;
	public int presentId;

    // メソッド
    public PresentAcceptData() {
	}

    public void json2PresentAccept(JSONObject jsonObject){
		status = getJsonIntField(jsonObject,"status");
		// The JSON key is presentid in lower case, unlike the field name.
		presentId = getJsonIntField(jsonObject,"presentid");
	}
	
	public void printPresentAccept() {
	    Debug.Log("status: " + status + ", presentId: " + presentId);
	}
	
    public override bool validateData(){
        if (presentId>0){return true;}
		return false;
	}
}
