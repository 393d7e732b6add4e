/*
 * Fetches several kinds of game data in one request and sends each part to its consumer.
 * request2Server turns the section fields present in postingJson into a digit string rt, so
 * postingJson must be filled first. doAction then calls one retrieve method for each section that
 * was requested or returned. Each retrieve method parses its section through JsonManager, keeps
 * the list in a public field, and passes it to NetworkRequestManager or BattleDataManager.
 * Negative result codes are passed on to the handlers rather than stopping the parse.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DataRequestAction : AbstractNetworkAction
{
	// Recieved Result
	public ArrayList battleEnemyDataList;
	public ArrayList battleQuizDataList;
	public ArrayList userDeckDataList;
	public ArrayList worldDataList;
	public ArrayList areaDataList;
	public ArrayList stageDataList;
	public ArrayList catMessageDataList;
	public ArrayList userStatusDataList;
	public List<BannerData> bannerDataList;

	// Call back
	public NetworkRequestManager.ImageRequestDelegate imageRequestDelegate;

	// Request type
	private string rt;

	public DataRequestAction()
	{
	}
	
	public void request2Server() {
		// rt is computed here because doAction relies on it later. If only Quiz and Stage are
		// posted, rt is "26" and the url ends in ?rt=26.
		rt = detectRequestType();
		url = AbstractNetworkAction.HOST + "/dataresponse?rt=" + rt;
		
		openConnection();
	}

	
	protected override void doAction(string rawDecryptedData)
	{
		JSONObject jsonObject = decrypt2JSON(rawDecryptedData);
		// getResultCode turns any missing or non-negative result into 1, so every handler gets
		// either 1 or the negative error code.
		int result = getResultCode(jsonObject); // check whether to parse data
		
		// A section is handled when the reply carries it or when it was requested. A requested
		// section that the reply omits still reaches its handler, which then parses a missing key.
		if (jsonObject.HasField("BattleEnemies") || rt.Contains("1")) {
			retrieveBattleEnemyDataList(result, jsonObject, imageRequestDelegate);
		}
		if (jsonObject.HasField("Quiz") || rt.Contains("2")) {
			retrieveBattleQuizDataList(result, jsonObject);
		}
		if (jsonObject.HasField("UserDeck") || rt.Contains("3")) {
			retrieveUserDeckDataList(result, jsonObject);
		}
		if (jsonObject.HasField("World") || rt.Contains("4")) {
			retrieveWorldDataList(result, jsonObject);
		}
		if (jsonObject.HasField("Area") || rt.Contains("5")) {
			retrieveAreaDataList(result, jsonObject);
		}
		if (jsonObject.HasField("Stage") || rt.Contains("6")) {
			retrieveStageDataList(result, jsonObject);
		}
		if (jsonObject.HasField("CatMsgs") || rt.Contains("7")) {
			retrieveCatMessageDataList(result, jsonObject);
		}
		if (jsonObject.HasField("UserStatus") || rt.Contains("8")) {
			retrieveUserStatusDataList(result, jsonObject);
		}
		// retrieveMultiDeckDataList writes the same userDeckDataList field. When both 3 and 9 are
		// handled, the field ends up holding the UserDecks list.
		if (jsonObject.HasField("UserDecks") || rt.Contains("9")){
			retrieveMultiDeckDataList(result, jsonObject);
		}
	}

	/// <summary>
	/// Adds one digit for each section field present in postingJson, always in the order 1 to 9.
	/// With no such fields, the url ends with "rt=".
	/// </summary>
	private string detectRequestType()
	{
		string rt = string.Empty;

		if (postingJson.HasField("BattleEnemies")) {
			rt += "1";
		}
		if (postingJson.HasField("Quiz")) {
			rt += "2";
		}
		if (postingJson.HasField("UserDeck")) {
			rt += "3";
		}
		if (postingJson.HasField("World")) {
			rt += "4";
		}
		if (postingJson.HasField("Area")) {
			rt += "5";
		}
		if (postingJson.HasField("Stage")) {
			rt += "6";
		}
		if (postingJson.HasField("CatMsgs")) {
			rt += "7";
		}
		if (postingJson.HasField("UserStatus")) {
			rt += "8";
		}
		if (postingJson.HasField("UserDecks")) {
			rt += "9";
		}
		return rt;
	}
	
	/// <summary>
	/// The result code is not used here. The parsed enemies go straight to requestEnemyImage
	/// together with the caller's image delegate.
	/// </summary>
	public void retrieveBattleEnemyDataList(int result, JSONObject jsonObject, NetworkRequestManager.ImageRequestDelegate imageRequestDelegate)
	{
		battleEnemyDataList = JsonManager.parseJson("BattleEnemies", jsonObject);
		NetworkRequestManager.GetInstance().requestEnemyImage(battleEnemyDataList, imageRequestDelegate);
	}

	/// <summary>
	/// Quiz data goes to BattleDataManager, and the result code is not forwarded.
	/// </summary>
	public void retrieveBattleQuizDataList(int result, JSONObject jsonObject)
	{
		battleQuizDataList = JsonManager.parseJson("Quiz", jsonObject);
		EL_Singleton<BattleDataManager>.GetInstance().setBattleQuizData(battleQuizDataList);
	}

	public void retrieveUserDeckDataList(int result, JSONObject jsonObject)
	{
		userDeckDataList = JsonManager.parseJson("UserDeck", jsonObject);
		NetworkRequestManager.GetInstance().recieveUserDeckData(result, userDeckDataList);
	}

	public void retrieveWorldDataList(int result, JSONObject jsonObject)
	{
		worldDataList =	JsonManager.parseJson("World", jsonObject);
		NetworkRequestManager.GetInstance().recieveWorldData(result, worldDataList);
	}

	/// <summary>
	/// Besides Area, this reads dungeon, banner, the optional event reward fields and the defence
	/// reward data from the same reply, and passes them all to recieveAreaDataList in one call. The
	/// event present and total data stay null when their fields are absent. The personal list is
	/// always passed, and it is empty when pvnEvntPsnlRwd is missing. DefenceRewardData reads from
	/// the whole reply, not from a sub-field.
	/// </summary>
	public void retrieveAreaDataList(int result, JSONObject jsonObject)
	{
		areaDataList = JsonManager.parseJson("Area", jsonObject);
		ArrayList dungeonList = JsonManager.parseJson("dungeon", jsonObject);
		bannerDataList = JsonManager.parseJson<BannerData>("banner", jsonObject);
		Debug.Log("bannerDataList: " + ((bannerDataList==null)?"NULL":bannerDataList.Count.ToString()));
		PvnEventPresent eventPresent = null;
		if (jsonObject.HasField("pvnEveReward")) {
			eventPresent = new PvnEventPresent();
			eventPresent.json2Data(jsonObject.GetField("pvnEveReward"));
		}
		List<PvnEventPresentPersonalData> eventPersonalList = new List<PvnEventPresentPersonalData>();
		if (jsonObject.HasField("pvnEvntPsnlRwd")) {
			foreach (JSONObject jsonData in jsonObject.GetField("pvnEvntPsnlRwd").list) {
				PvnEventPresentPersonalData personalData = new PvnEventPresentPersonalData();
				personalData.json2Data(jsonData);
				eventPersonalList.Add(personalData);
			}
		}
		PvnEventPresentTotalData eventTotalData = null;
		if (jsonObject.HasField("pvnEvntTtlRwd")) {
			eventTotalData = new PvnEventPresentTotalData();
			eventTotalData.json2Data(jsonObject.GetField("pvnEvntTtlRwd"));
		}
		DefenceRewardData defenceRewardData = new DefenceRewardData ();
		defenceRewardData.json2Data (jsonObject);
		NetworkRequestManager.GetInstance().recieveAreaDataList(result, areaDataList, dungeonList, bannerDataList, eventPresent, eventPersonalList, eventTotalData, defenceRewardData);
	}

	public void retrieveStageDataList(int result, JSONObject jsonObject)
	{
		Debug.Log("retrieveStageDataList " + result);
		stageDataList =	JsonManager.parseJson("Stage", jsonObject);
		NetworkRequestManager.GetInstance().recieveStageDataList(result, stageDataList);
	}

	/// <summary>
	/// The result code is not passed on for cat messages.
	/// </summary>
	public void retrieveCatMessageDataList(int result, JSONObject jsonObject)
	{
		catMessageDataList = JsonManager.parseJson("CatMsgs", jsonObject);
		NetworkRequestManager.GetInstance().recieveCatMessageDataList(catMessageDataList);
	}

	public void retrieveUserStatusDataList(int result, JSONObject jsonObject)
	{
		// Only the first parsed entry is forwarded. A null or empty list is reported as null, so
		// the handler is still called.
		userStatusDataList = JsonManager.parseJson("UserStatus", jsonObject);
		// in the dataRequest from message list, which would not have UserStatus data
		if (userStatusDataList != null && userStatusDataList.Count > 0) {
			NetworkRequestManager.GetInstance().recieveUserStatus(result, (UserStatusData)userStatusDataList[0]);
		}
		else {
			NetworkRequestManager.GetInstance().recieveUserStatus(result, null);
		}
	}
	
	public void retrieveMultiDeckDataList(int result, JSONObject jsonObject)
	{
		userDeckDataList = JsonManager.parseJson("UserDecks", jsonObject);
		NetworkRequestManager.GetInstance().recieveUserMultiDeckData(result, userDeckDataList);
	}
	
	///////////////////
	// UTIL METHODS
	///////////////////
	private int getResultCode(JSONObject jsonObject)
	{
		// Only negative codes pass through. For example, -3 stays -3, while 0, 2 or a missing
		// field become 1.
		if (jsonObject.HasField(RESULTDATA)) {
			int result = (int)jsonObject.GetField(RESULTDATA).n;
			
			if (result < 0) { // handle app level error
				return result;
			}
		}

		return 1;
	}

}
