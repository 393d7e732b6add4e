/*
 * Holds one player level row: the level, the exp value tied to it, and the amounts it adds to base
 * action, deck cost max and follow max. json2Data reads each of them as an int under a key of the
 * same name, and validateData accepts any row.
 */
using UnityEngine;

public class LevelData : AbstractData {

	public int lv;
	public int exp;
	public int addBaseAction;
	public int addDeckCostMax;
	public int addFollowMax;

    // メソッド
    public LevelData() {
	}

    public override void json2Data(JSONObject jsonObject){
		this.lv				= getJsonIntField(jsonObject,"lv");
		this.exp			= getJsonIntField(jsonObject,"exp");
		this.addBaseAction = getJsonIntField(jsonObject,"addBaseAction");
		this.addDeckCostMax= getJsonIntField(jsonObject,"addDeckCostMax");
		this.addFollowMax  = getJsonIntField(jsonObject,"addFollowMax");
	}
	
	public void printData() {
	    Debug.Log("lv: " + lv + ", exp: " + exp + ",addBaseAction:"+addBaseAction+",addDeckCostMax:"+addDeckCostMax+",addFollowMax:"+addFollowMax);
	}
	
    public override bool validateData(){
		return true;
	}
}
