/*
 * Maps one owned card between JSON and fields, layering deck values such as level, experience,
 * stats, stamina and synthesis results on top of the inherited card fields. json2UserDeck reads
 * its own keys first, then calls json2CardData, then fills the fields that have defaults.
 * UserDeckDataToJson starts from CardDataToJson and adds the same keys back. Key names live in
 * public static fields that changeVariableNameForUserDeck can overwrite with short names. Those
 * fields are shared by every instance and by CardData.ID, so once the switch happens, all later
 * reads and writes use the short keys.
 */
using System;

public class UserDeckData :  CardData
{
	public int id;
	public int userId;
	public int level;
	public int experience;
	/// <summary>
	/// These XorInt fields, like currentHp and currentSPTurn below, are assigned directly from the
	/// int values read in json2UserDeck.
	/// </summary>
	public XorInt attack;
	public XorInt health;
	public int attackAddition;
	public int healthAddition;
	public int costBonus;
	
	public int status;
	
	public string acquiredAt;
	public string updatedAt;
	
	public int deckOrder;
	public int nextExp;
	public int maxLv;
	public int nowLvExp;
	public int awakeSkillLevel;
	
	public XorInt currentHp;
	public XorInt currentSPTurn;
	

	public float compoExpRatio; // 合成で得られる経験値の係数
	public int final_compoExp; //合成でデッキに入れるカードを得られる経験値 
	public int final_attributeExp; //合成でデッキに入れるカードの属性に同一の属性の経験値 
	public int final_sellMoney; //売却した時に入るお金 
	
	/// <summary>
	/// Holds a reference to the last object passed to json2UserDeck; each call replaces it.
	/// </summary>
	public JSONObject LastUserDeckJSONObject;

	/// <summary>
	/// These are mutable key names whose defaults are the long forms. changeVariableNameForUserDeck
	/// replaces most of them. ATTACKADDITION, HEALTHADDITION and COSTBONUS are never remapped, and
	/// USERID is set back to its own long value.
	/// </summary>
	public static string USERID = "userId";
	public static string LEVEL = "level";
	public static string EXPERIENCE = "experience";
	public static string ATTACK = "attack";
	public static string HEALTH = "health";
	public static string STATUS = "status";
	public static string DECKORDER = "deckOrder";
	public static string NEXTEXP = "nextExp";
	public static string MAXLEVEL = "maxLv";
	public static string NOWLEVELEXP = "nowLvExp";
	public static string CONPOEXPRATIO = "compoExpRatio";
	public static string FINALCOMPOEXP = "final_compoExp";
	public static string FINALATTREXP = "final_attributeExp";
	public static string AWAKESKILLLEVEL = "awakeSkillLevel";
	public static string ATTACKADDITION = "attackAddition";
	public static string HEALTHADDITION = "healthAddition";
	public static string COSTBONUS = "costBonus";

	public void json2UserDeck(JSONObject jsonObject){
		// The remap runs before any key is read, so when isShortJsonVersion returns true, every
		// lookup below uses the remapped names.
		if (isShortJsonVersion ()) {
			changeVariableNameForUserDeck ();
		}

		if (LastUserDeckJSONObject != null) {
			LastUserDeckJSONObject = null;
		}
		LastUserDeckJSONObject = jsonObject;

		// The id is read as a string and parsed. A non-numeric value makes Convert.ToInt32 throw a
		// FormatException, which aborts the rest of this method.
		id = Convert.ToInt32(getJsonStrField (jsonObject, CardData.ID));
		userId = getJsonIntField (jsonObject, USERID);
		level = getJsonIntField (jsonObject, LEVEL);
		// experience may arrive as a JSON string or a number. If the key is missing, the value
		// from an earlier call stays.
		if(jsonObject.HasField(EXPERIENCE)) {
			if (jsonObject.GetField (EXPERIENCE).type == JSONObject.Type.STRING) {
				experience = Convert.ToInt32(getJsonStrField (jsonObject,EXPERIENCE));
			} else {
				experience = getJsonIntField (jsonObject, EXPERIENCE);
			}
		}
		attack = getJsonIntField (jsonObject, ATTACK);
		health = getJsonIntField (jsonObject, HEALTH);
		status = getJsonIntField (jsonObject, STATUS);
		deckOrder = getJsonIntField (jsonObject, DECKORDER);
		nextExp = getJsonIntField (jsonObject, NEXTEXP);
		maxLv = getJsonIntField (jsonObject, MAXLEVEL);
		nowLvExp = getJsonIntField (jsonObject, NOWLEVELEXP);
		awakeSkillLevel = getJsonIntField (jsonObject, AWAKESKILLLEVEL);
		
		// Both ratios are read as strings and parsed with the invariant culture, so "0.5" gives
		// 0.5 even where the device locale uses a decimal comma. An absent key leaves the earlier
		// value.
		if (jsonObject.HasField (CardData.COMPOCOSTRATIO)) {
			compoCostRatio = (float)Convert.ToDouble (getJsonStrField (jsonObject, CardData.COMPOCOSTRATIO), System.Globalization.CultureInfo.InvariantCulture);
		}
		
		if (jsonObject.HasField (CONPOEXPRATIO)) {
			compoExpRatio = (float)Convert.ToDouble (getJsonStrField (jsonObject, CONPOEXPRATIO), System.Globalization.CultureInfo.InvariantCulture);
		}
		
		
		// The inherited card fields are filled after the deck fields, using the same object.
		json2CardData (jsonObject);
		
		// The fallback copies health, which is set above. This block must stay after the health
		// read, or currentHp would take a stale value.
		if (jsonObject.HasField ("currentHp")) {
			currentHp = getJsonIntField (jsonObject, "currentHp");
		} else {
			//勇者カードAPIでは無い場合は体力はMaxHpをｓ設定する
			currentHp = health;
		}
		
		// A missing currentSPTurn resets to 0 rather than keeping the previous value.
		if (jsonObject.HasField ("currentSPTurn")) {
			currentSPTurn = getJsonIntField (jsonObject, "currentSPTurn");
		} else {
			currentSPTurn = 0;
		}
		
		
		// These keys are never remapped, so they are always looked up by their long names.
		attackAddition = getJsonIntField (jsonObject, ATTACKADDITION);
		healthAddition = getJsonIntField (jsonObject, HEALTHADDITION);
		costBonus = getJsonIntField (jsonObject, COSTBONUS);
		
		final_compoExp = getJsonIntField (jsonObject, FINALCOMPOEXP);
		final_attributeExp = getJsonIntField (jsonObject, FINALATTREXP);
		final_sellMoney = getJsonIntField (jsonObject, "final_sellMoney");
	}

	public JSONObject UserDeckDataToJson(){
		// The same remap runs here, so serializing can switch the key names for every instance,
		// even before any parse.
		if (isShortJsonVersion ()) {
			changeVariableNameForUserDeck ();
		}
		
		JSONObject jsonObject = CardDataToJson ();
		// id is written as a string, which matches how json2UserDeck reads it back with
		// Convert.ToInt32.
		jsonObject.AddField (CardData.ID, id.ToString());
		jsonObject.AddField (USERID, userId);
		jsonObject.AddField (LEVEL, level);
		jsonObject.AddField (EXPERIENCE, experience);
		jsonObject.AddField (ATTACK, attack);
		jsonObject.AddField (HEALTH,health);
		jsonObject.AddField (ATTACKADDITION, attackAddition);
		jsonObject.AddField (HEALTHADDITION, healthAddition);
		jsonObject.AddField (COSTBONUS, costBonus);
		jsonObject.AddField (STATUS, status);
		jsonObject.AddField (DECKORDER, deckOrder);
		jsonObject.AddField (NEXTEXP, nextExp);
		jsonObject.AddField (MAXLEVEL, maxLv);
		jsonObject.AddField (NOWLEVELEXP, nowLvExp);
		jsonObject.AddField (AWAKESKILLLEVEL, awakeSkillLevel);
		jsonObject.AddField (CardData.COMPOCOSTRATIO, compoCostRatio);
		jsonObject.AddField (CONPOEXPRATIO, compoExpRatio);
		
		jsonObject.AddField ("currentHp", health);
		jsonObject.AddField ("currentSPTurn", currentSPTurn);
		jsonObject.AddField (FINALCOMPOEXP, final_compoExp);
		jsonObject.AddField (FINALATTREXP, final_attributeExp);
		jsonObject.AddField ("final_sellMoney", final_sellMoney);
		
		
		return jsonObject;
	}
	
	/// <summary>
	/// Logs the deck fields in three lines, then the inherited card fields through printCardData.
	/// </summary>
	public void printData ()
	{
		UnityEngine.Debug.Log ("id " + id + " userId " + userId + " level " + level + " experience " + experience + " attack " + attack + " health " + health + " status " + status + " deckOrder " + deckOrder);
		UnityEngine.Debug.Log ("nextExp " + nextExp + " maxLv " + maxLv + " nowLvExp " + nowLvExp + " compoExpRatio: " + compoExpRatio + " currentHp " + currentHp + " currentSPTurn " + currentSPTurn);
		UnityEngine.Debug.Log ("final_compoExp " + final_compoExp + " final_attributeExp " + final_attributeExp + " final_sellMoney " + final_sellMoney);
		printCardData ();
	}
	
	public override bool validateData ()
	{
		// Example: an id of 0, or of 0 after a failed or empty parse, reports the card as invalid.
		if (id > 0) {
			return true;
		} else {
			return false;
		}
	}
	
	/// <summary>
	/// Overwrites the shared static key names, including CardData.ID, with short forms. Nothing in
	/// this class restores the long names, so the change affects every later call on any instance.
	/// </summary>
	private void changeVariableNameForUserDeck ()
	{
		//CardDataの変数名設定
		CardData.ID = "a";
		
		//UserDeckDataの変数名設定
		USERID = "userId";
		LEVEL = "ah";
		EXPERIENCE = "ai";
		ATTACK = "aj";
		HEALTH = "ak";
		STATUS = "al";
		DECKORDER = "at";
		NEXTEXP = "aq";
		MAXLEVEL = "ar";
		NOWLEVELEXP = "as";
		CONPOEXPRATIO = "an";
		FINALCOMPOEXP = "ao";
		FINALATTREXP = "ap";
	}
}
