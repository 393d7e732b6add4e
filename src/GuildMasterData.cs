/*
 * Holds the guild master's image name, display name and message, read from the g_img, g_name and
 * g_msg keys of a server JSON object.
 */
using UnityEngine;

public class GuildMasterData : AbstractData {

	public const string GUILDMASTERIMAGE_PATH = "guildmaster";

    public string	guildMasterImg;
    public string	guildMasterName;
    public string	guildMasterMsg;

    // メソッド
    public GuildMasterData() {
	}

	public override void json2Data(JSONObject jsonObject){
		// The image name is taken raw, while the name and message go through the Unicode
		// conversion.
		guildMasterImg = getJsonStrField(jsonObject, "g_img");
		guildMasterName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "g_name"));
		guildMasterMsg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "g_msg"));
	}
	
	public void printData() {
	    Debug.Log("guildMasterImg: " + guildMasterImg + ", guildMasterName: " + guildMasterName + ", guildMasterMsg: " + guildMasterMsg );
	}
	
	public override bool validateData(){
		return true;
	}
}
