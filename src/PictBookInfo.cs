/*
 * Holds the picture book's collection count read from collectedCnt. json2PictBookInfo sets only
 * collectCount.
 */
using UnityEngine;

/*
圖鑑-圖鑑獲得率
*/
public class PictBookInfo : AbstractData {

	public static string COLLECT_COUNT = "collectedCnt";

	public int collectCount;//圖鏤獲得率
	public bool collectStatus;//圖鑑是否達成 

    // メソッド
    public PictBookInfo() {
	}

    public void json2PictBookInfo(JSONObject jsonObject){
		collectCount = getJsonIntField(jsonObject, COLLECT_COUNT);
	}
	
	public void printPictBookInfo() {
		Debug.Log("collectCount: " + collectCount);
	}	
	
    public override bool validateData(){
		return true;
	}
}
