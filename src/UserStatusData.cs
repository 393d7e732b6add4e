/*
 * Parses the player's full status from one JSON object in json2User, covering account details,
 * progress, currency, stamina, age flags, VIP perks and local notification schedules. Core fields
 * are read unconditionally, in order. VIP and gacha-box fields are read only when their key is
 * present, so absent optional keys keep the values from an earlier call. Local notifications are
 * built near the end from stamina fields parsed earlier plus an optional server list. That work
 * sits inside a try block that throws away the whole list if anything fails. validateData requires
 * a positive userId, and the nested UserLocalNotification struct carries each scheduled entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable] //for NativeLog
public class UserStatusData : AbstractData
{

    /// <summary>
    /// ACTIONFULL marks the stamina-refill notice computed in json2User; GRIMORE marks entries
    /// copied from the server's list.
    /// </summary>
    public enum LOCAL_NOTIFICATION_TYPE
    {
        ACTIONFULL,
        GRIMORE
    }

    public int userId;
    public int level;
    public int experience;
    /// <summary>
    /// action, actionMax and actionRecoverySec together feed the refill delay computed in
    /// json2User.
    /// </summary>
    public int action;
    /// <summary>
    /// Both timestamps come from the server. Their difference gives the seconds already elapsed
    /// since the last action refresh.
    /// </summary>
    public DateTime refreshedActionAt;
    public DateTime nowTimeAt;
    public int rating;
    public int money;
    public int crystal;
    public int friendPoint;
    public int deckNo;
    public int maxCard;
    public int battlePoint;
    public int pvnRank;
    public int nextExp;
    public int costMax;
    public int actionMax;
    public int followerNum;
    public int costNow;
    public int nowLvStartExp;
    public int gachaTen;
    public int dayReAction;
    public bool battlelog;
    public string name;
    public int status;
    public string appealComment;
    public int age;
    public string inviteCode;
    public int messageTotalNum;
    public bool isStampPlay;
    public int tutorialStep;
    public int agreement;
    /// <summary>
    /// above18 is kept as an int, while under13 is a bool read with the bool reader.
    /// </summary>
    public int above18;
    public DateTime birthday;
    public bool under13;
    public int maxLv;
    public int presentNum;
    public int cardLimitNum;
    public int nowCard;
    public int enableInviteReward;
    public string pvnRankName;
    public int actionRecoverySec;
    public int isParentPassSet;
    public int isStopperSet;
    public int hasParentPass;
    public int continueValue;
    public bool pvnMax;
    public int nextBattlePoint;
    public bool pef;
    public bool isDef;
    public int shopStatus;
    public int newUI;
    public int isAwake;

    //VIP
    public int vipPoints;
    public int vipLevel;
    /// <summary>
    /// Starts as the default DateTime. json2User writes the same default back when the acquired
    /// time lacks a date or cannot be parsed.
    /// </summary>
    public DateTime vipLevelAcquiredAt = new DateTime ();
    public int vipExtraDeckCards;
    public int vipPointsRequiredForNextLevel;
    public bool canGetVipCrystalToday;
    public bool hasMOON;
    public bool hasGOLD;
    public bool hasDIAMOND;

    public bool isMoneyTreeOpen; //<! 金の木を開ける際に使う変数(MYPAGE -> VIPページを開け,ボタン表示)
    public string vipLevelDescription = string.Empty; //<! VIPページにメッセージの表示
    public bool isVIPDailyBonusOpen; //<! VIP毎日ゲットのバナーの表示可能（レベルを満足）
    public bool didGetVIPDailyBonus; //<! VIP毎日ゲットのバナーを表示かとか

	public int gachaBoxPoint;

    // nativeLog用に残しておく
    public JSONObject LastUserStatusJSONObject;

    //LocalNotification
    public List<UserLocalNotification> userLocalNotifications;
    /// <summary>
    /// Reset to 0 at the start of each notification parse, then taken from LNotif.maxId when that
    /// object is present.
    /// </summary>
    public int maxLocalNotificationId;

    public UserStatusData ()
	{
	}

    /// <summary>
    /// The order of reads matters. The notification block near the end uses action, actionMax,
    /// actionRecoverySec, refreshedActionAt and nowTimeAt, all parsed earlier in this method.
    /// </summary>
    public void json2User(JSONObject jsonObject)
	{

			
		// Keeps the raw object for native logging; each call replaces it.
		if (LastUserStatusJSONObject != null) {
			LastUserStatusJSONObject = null;
		}
		LastUserStatusJSONObject = jsonObject;
		
                          
        userId = getJsonIntField( jsonObject, "userId");
        level = getJsonIntField( jsonObject, "level");
		// experience may be sent as a number or a string. The string form is parsed with
		// Convert.ToInt32, which throws on non-numeric text.
		if(jsonObject.GetField("experience").type == JSONObject.Type.NUMBER) {
		experience = getJsonIntField( jsonObject, "experience");
		}else {
		experience = Convert.ToInt32(getJsonStrField( jsonObject, "experience"));
		}
        action = getJsonIntField( jsonObject, "action");
        		
        // The two timestamps are overwritten only when parsing yields a value, so a missing or bad
        // one leaves the previous time in place and skews the refill delay computed later.
        DateTime? _refreshedActionAt = getJsonDateTime( jsonObject, "refreshedActionAt");
        if (_refreshedActionAt.HasValue)
        	refreshedActionAt = (DateTime)_refreshedActionAt;
        DateTime? _nowTimeAt = getJsonDateTime( jsonObject, "nowTime");
        if (_nowTimeAt.HasValue)
        	nowTimeAt = (DateTime)_nowTimeAt;

        rating = getJsonIntField( jsonObject, "rating");
        money = getJsonIntField( jsonObject, "money");
        crystal = getJsonIntField( jsonObject, "crystal");
        friendPoint = getJsonIntField( jsonObject, "friendPoint");
        gachaTen = getJsonIntField( jsonObject, "gachaTen");
			UnityEngine.Debug.Log ("gachaTengachaTengachaTengachaTen="+gachaTen);
		dayReAction = getJsonIntField( jsonObject, "dayReAction");
			UnityEngine.Debug.Log ("##########################################################"+dayReAction);
        deckNo = getJsonIntField( jsonObject, "deckNo");
               maxCard= getJsonIntField( jsonObject, "maxCard");
        battlePoint = getJsonIntField( jsonObject, "battlePoint");
        pvnRank = getJsonIntField( jsonObject, "pvnRank");
        nextExp = getJsonIntField( jsonObject, "nextExp");
        costMax = getJsonIntField( jsonObject, "costMax");
        actionMax = getJsonIntField( jsonObject, "actionMax");
        followerNum = getJsonIntField( jsonObject, "followerNum");
        
        // name and appealComment use the encoding conversion, whereas pvnName and the notification
        // list entries use the variant without encoding.
        name = convertJSONUnicode2UTF8( getJsonStrField( jsonObject, "name"));
        status = getJsonIntField( jsonObject, "status");
        appealComment = convertJSONUnicode2UTF8( getJsonStrField(jsonObject, "appealComment"));
        age = getJsonIntField( jsonObject, "age");
        inviteCode = getJsonStrField( jsonObject, "inviteCode");
        messageTotalNum = getJsonIntField( jsonObject, "messageTotalNum");
        isStampPlay = getJsonBoolField( jsonObject, "isStampPlay");
        tutorialStep = getJsonIntField( jsonObject, "tutorialStep");
		agreement = getJsonIntField (jsonObject, "agreement");
        above18 = getJsonIntField( jsonObject, "above18");
        under13 = getJsonBoolField( jsonObject, "under13");
        // Several fields read keys that differ from the field name: btl here, and below nowLvExp,
        // pvnName, hasPPss, def and ShopStatus (note the capital S).
        battlelog = getJsonBoolField( jsonObject, "btl");
		costNow = getJsonIntField (jsonObject, "costNow");
		nowLvStartExp = getJsonIntField (jsonObject, "nowLvExp");
		actionRecoverySec = getJsonIntField (jsonObject, "actionRecoverySec");
		maxLv = getJsonIntField (jsonObject, "maxLv");
		presentNum = getJsonIntField (jsonObject, "presentNum");
		cardLimitNum = getJsonIntField (jsonObject, "cardLimitNum");
		nowCard = getJsonIntField (jsonObject, "nowCard");
		pvnRankName = convertJSONUnicode2UTF8WithoutEncoding (getJsonStrField (jsonObject, "pvnName"));
		pvnMax = getJsonBoolField (jsonObject, "pvnMax");
		nextBattlePoint = getJsonIntField (jsonObject, "nextBattlePoint");
		enableInviteReward = getJsonIntField (jsonObject, "enableInviteReward");
		continueValue = getJsonIntField (jsonObject, "continueValue");


		//not always need
		if (jsonObject.GetField ("birthday").type != JSONObject.Type.NULL) {
			// A JSON null birthday skips this parse. A birthday that yields no value also leaves
			// the previous value untouched.
			DateTime? _birthday = getJsonDateTime (jsonObject, "birthday");
			if (_birthday.HasValue)
				birthday = (DateTime)_birthday;
		}
		
		isParentPassSet = getJsonIntField( jsonObject, "isParentPassSet");
		isStopperSet = getJsonIntField( jsonObject, "isStopperSet");
		hasParentPass = getJsonIntField( jsonObject, "hasPPss");
		pef = getJsonBoolField( jsonObject, "pef");
		isDef = getJsonBoolField( jsonObject, "def"); 
		shopStatus = getJsonIntField( jsonObject, "ShopStatus");
		newUI = getJsonIntField( jsonObject, "newUI");
		isAwake = getJsonIntField( jsonObject, "isAwake");

		// Reset before the try block. If LNotif is missing, or a failure happens before maxId is
		// read, the id stays 0.
		maxLocalNotificationId = 0;
		
		try {
			// Without LNotif the list becomes null rather than empty, so consumers see null both
			// here and in the failure case.
			if(jsonObject.HasField("LNotif"))
			{
				userLocalNotifications = new List<UserLocalNotification>();
				// One device clock reading is shared by every entry, so all fire times are offsets
				// from the same moment.
				DateTime now = DateTime.Now;
				JSONObject json = jsonObject.GetField("LNotif");
				maxLocalNotificationId = getJsonIntField(json, "maxId");
				
				// Both texts must be present before a refill notice is considered.
				if(json.HasField("actFullBody") && json.HasField("actFullSub"))
				{
					string actionResumeBody = convertJSONUnicode2UTF8(getJsonStrField(json, "actFullBody"));
					string actionResumeSubject = convertJSONUnicode2UTF8(getJsonStrField(json, "actFullSub"));
					
					// A notice is scheduled only when stamina is below its maximum and both texts
					// are non-empty.
					if(actionMax > action && actionResumeBody.Length > 0 && actionResumeSubject.Length > 0)
					{
						// Example: actionMax 10, action 7 and actionRecoverySec 180 give 540
						// seconds. If nowTimeAt is 100 seconds after refreshedActionAt, 440
						// seconds remain, so the notice fires 440 seconds after the device time
						// read above.
						int actionNotificationTime = (actionMax-action)*actionRecoverySec;
						TimeSpan ts = nowTimeAt - refreshedActionAt;
						actionNotificationTime -= (int)ts.TotalSeconds;
						Debug.Log("LocalNotification recover time:" + actionNotificationTime + ", body:" + actionResumeBody + ", subject:" + actionResumeSubject);
						// A value of zero or less means stamina should already be full, so no
						// notice is added.
						if(actionNotificationTime > 0)
						{
							userLocalNotifications.Add(new UserLocalNotification(
								LOCAL_NOTIFICATION_TYPE.ACTIONFULL,
								actionNotificationTime,
								actionResumeSubject,
								actionResumeBody,
								now.AddSeconds(actionNotificationTime),
								"action"));
						}
					}					
				}
				
				
				if(json.HasField("list"))
				{
					JSONObject lnList = json.GetField("list");
					
					// Each entry's time is a delay in seconds from the shared now; for example,
					// 3600 fires one hour later. Entries with a time of 0 or less, or with an
					// empty body or subject, are skipped.
					for(int i=0;i<lnList.list.Count;i++)
					{
						int lnTime = getJsonIntField(lnList[i], "time");
						string lnBody = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(lnList[i], "body"));
						string lnSubject = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(lnList[i], "subject"));
						
						Debug.Log("LocalNotification time:" + lnTime + ", body:" + lnBody + ", subject:" + lnSubject);
						if(lnTime <= 0 || lnBody.Length <= 0 || lnSubject.Length <= 0)
							continue;
						userLocalNotifications.Add(new UserLocalNotification(
							LOCAL_NOTIFICATION_TYPE.GRIMORE,
							lnTime,
							lnSubject,
							lnBody,
							now.AddSeconds(lnTime),
							"grimore"));
					}
				}
			}else{
				userLocalNotifications = null;
			}
		} catch (System.Exception e) {
			// Any exception inside the block discards every notification gathered so far by
			// setting the list to null, and the error is logged.
			Debug.LogError("parsing LocalNotification data failed.");
			Debug.LogError(e);
			userLocalNotifications = null;
		}


		Debug.Log("!!!!! json INFO !!!!! :" + jsonObject.print());
		// Each VIP field below is overwritten only when its key is present, so a response without
		// it keeps the earlier value.
		if (jsonObject.HasField ("vipPoints")) {
		    vipPoints = getJsonIntField (jsonObject, "vipPoints");
		}
		
		if (jsonObject.HasField ("vipLevel")) {
		    vipLevel = getJsonIntField (jsonObject, "vipLevel");
		}
		
		if (jsonObject.HasField ("vipExtraDeckCards")) {
		    vipExtraDeckCards = getJsonIntField (jsonObject, "vipExtraDeckCards");
		}
		
		
		if (jsonObject.HasField ("vipLevelAcquiredAt")) {
			// The time counts as set only when the object has a date subfield. If that subfield is
			// missing, or parsing yields nothing, the value resets to the default DateTime.
			if (jsonObject.GetField("vipLevelAcquiredAt").HasField("date")) {
			    DateTime? _vipLevelAcquiredAt = getJsonDateTime (jsonObject, "vipLevelAcquiredAt");
			    if (_vipLevelAcquiredAt.HasValue) {  
			        vipLevelAcquiredAt = (DateTime)_vipLevelAcquiredAt;
			    }else{
					vipLevelAcquiredAt = new DateTime();
				}
			}else{
				vipLevelAcquiredAt = new DateTime();
			}
		}
		
		if (jsonObject.HasField ("vipPointsRequiredForNextLevel")) {
		    vipPointsRequiredForNextLevel = getJsonIntField (jsonObject, "vipPointsRequiredForNextLevel");
		} 
		
		// Nested monthly-pass flags, each applied only when its own key exists inside vipMonth.
		if (jsonObject.HasField ("vipMonth")) {
		    JSONObject vipMonthJsonObject = jsonObject.GetField ("vipMonth"); 
		    if (vipMonthJsonObject.HasField ("canGetToday")) {
		        canGetVipCrystalToday = getJsonBoolField (vipMonthJsonObject, "canGetToday");
		    }
		    
		    if (vipMonthJsonObject.HasField ("hasMOON")) {
		        hasMOON = getJsonBoolField (vipMonthJsonObject, "hasMOON");
		    }
		    
		    if (vipMonthJsonObject.HasField ("hasGOLD")) {
		        hasGOLD = getJsonBoolField (vipMonthJsonObject, "hasGOLD");
		    }
		    
		    if (vipMonthJsonObject.HasField ("hasDIAMOND")) {
		        hasDIAMOND = getJsonBoolField (vipMonthJsonObject, "hasDIAMOND");
		    } 
		}
		
		if (jsonObject.HasField ("vipLevelDescription")) {
		    vipLevelDescription = convertJSONUnicode2UTF8WithoutEncoding (getJsonStrField (jsonObject, "vipLevelDescription"));
		}
		
		if (jsonObject.HasField ("isMoneyTreeOpen")) {
		    isMoneyTreeOpen = getJsonBoolField (jsonObject, "isMoneyTreeOpen");
		}
		
		if (jsonObject.HasField ("isVIPDailyBonusOpen")) {
		    // One int drives two flags. 0 gives closed and not received, 1 gives open and not
		    // received, and 2 gives open and received. Any other non-zero value counts as open and
		    // not received.
		    int _isVIPDailyBonusOpen = getJsonIntField (jsonObject, "isVIPDailyBonusOpen");
		    
		    isVIPDailyBonusOpen = _isVIPDailyBonusOpen == 0 ? false : true;
		    didGetVIPDailyBonus = _isVIPDailyBonusOpen == 2 ? true : false;
		}

		// -1 marks an absent gachaBoxPoint, which keeps it distinct from a real value of zero.
		if (jsonObject.HasField ("gachaBoxPoint")) {
			gachaBoxPoint = getJsonIntField (jsonObject, "gachaBoxPoint");
		} else {
			gachaBoxPoint=-1;
		}

		// Runs at the end of every parse, so the VIP state is logged each time.
		printUserVipInfo ();
	}
	
	public void printUserVipInfo ()
	{
		UnityEngine.Debug.Log ("vipPoints: " + vipPoints + ", vipLevel: " + vipLevel + ", vipLevelAcquiredAt: " + vipLevelAcquiredAt + ", vipExtraDeckCards: " + vipExtraDeckCards + ", vipPointsRequiredForNextLevel: " + vipPointsRequiredForNextLevel 
				+ ", canGetVipCrystalToday: " + canGetVipCrystalToday + ", hasMOON: " + hasMOON + ", hasGOLD: " + hasGOLD + ", hasDIAMOND: " + hasDIAMOND + ", vipLevelDescription: " + vipLevelDescription
				+ ", isMoneyTreeOpen: " + isMoneyTreeOpen + ", isVIPDailyBonusOpen: " + isVIPDailyBonusOpen + ", didGetVIPDailyBonus: " + didGetVIPDailyBonus);
	}
	
	public override bool validateData ()
	{
		// Example: a missing or zero userId fails validation, whatever the other fields hold.
		if (userId > 0) {
			return true;
		} else {
			return false;
		}
	}

	/// <summary>
	/// Logs the core account fields; the VIP fields are logged separately by printUserVipInfo.
	/// </summary>
	public void printUser ()
	{
		UnityEngine.Debug.Log ("userId: " + userId 
			+ ", level: " + level 
			+ ", experience: " + experience 
			+ ", money: " + money 
			+ ", nextExp: " + nextExp 
			+ ", name: " + name+ ", inviteCode: " 
			+ inviteCode 
			+ ", isStampPlay: " + isStampPlay 
			+ ", tutorialStep: " + tutorialStep
			+ ", agreement: " + agreement  
			+ ", above18: " + above18  
			+ ", birthday: " + birthday  
			+ ",maxLv:"+ maxLv
			+ ",presentNum:"+ presentNum
			+ ", under13: " + under13
			+ ",cardLimitNum:"+ cardLimitNum
			+ ",nowCard:"+ nowCard
			+ ",enableInviteReward:"+ enableInviteReward
			+ ",pvnRankName:"+ pvnRankName
			+ ",costNow:"+ costNow
			+ ",actionRecoverySec:"+ actionRecoverySec
			+ ",isParentPassSet:"+ isParentPassSet 
			+ ",hasParentPass:"+ hasParentPass
			+ ",isStopperSet:"+ isStopperSet
			+ ",nowLvStartExp:"+ nowLvStartExp
			+ ",continueValue:"+ continueValue
			+ ",nowTimeAt:"+ nowTimeAt + "");
	}



	/// <summary>
	/// time holds the delay in seconds, and dateTimeToFire is that delay added to the device time
	/// read during parsing. json2User sets tag to "action" or "grimore" to match the type.
	/// </summary>
	public struct UserLocalNotification
	{
		public LOCAL_NOTIFICATION_TYPE type;
		public int time;
		public string subject;
		public string body;
		public DateTime dateTimeToFire;
		public string tag; //android only
		
		public UserLocalNotification(LOCAL_NOTIFICATION_TYPE type, int time, string subject, string body, DateTime dateTimeToFire, string tag)
		{
			this.type = type;
			this.time = time;
			this.subject = subject;
			this.body = body;
			this.dateTimeToFire = dateTimeToFire;
			this.tag = tag;
		}
	}
}
