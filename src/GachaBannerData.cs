/*
 * Holds a gacha id and the image name for its banner, read from the gachaid and img keys.
 */
using UnityEngine;

public class GachaBannerData : AbstractData {

	public int gachaid;
	public string img;

    // メソッド
    public GachaBannerData() {
	}

    public override void json2Data(JSONObject jsonObject){
		gachaid = getJsonIntField(jsonObject,"gachaid");
		img 	= getJsonStrField(jsonObject,"img");
	}
	
	public void printData() {
		Debug.Log("gachaid: " + gachaid + ", img: " + img);
	}
	
    public override bool validateData(){
		return true;
	}
}
