using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;

//データクラスの基底 (JSONの値読み出し)
public class AbstractData
{
	/// <summary>
	/// Does nothing by default. Subclasses that override it fill their fields from the object;
	/// classes with a differently named parser leave it as a no-op, so calling json2Data on them
	/// changes nothing.
	/// </summary>
	public virtual void json2Data(JSONObject jsonObject)
	{
	}

	/// <summary>
	/// The default check accepts every instance. QuizData, SkillData and StageData override it to
	/// require a positive id, and RewardData and StampItemListData drop instances that fail the
	/// check.
	/// </summary>
	public virtual bool validateData()
	{
		return true;
	}

	//値が無い・nullの場合はnullを返す
	private static JSONObject getField(JSONObject jsonObject, string name)
	{
		// A null container is treated like a missing key, so the helpers can be called on nested
		// objects that may themselves be absent, as getJsonDateTime does with the inner "date"
		// member.
		if (jsonObject == null || !jsonObject.HasField(name)) {
			return null;
		}
		JSONObject field = jsonObject.GetField(name);
		// An explicit JSON null is folded into the same absent result, so callers see no
		// difference between {"a":null} and {}.
		if (field == null || field.type == JSONObject.Type.NULL) {
			return null;
		}
		return field;
	}

	//数値は文字列でも届く (大きな数は表記から読む)
	private static double getNumber(JSONObject field, double defaultValue)
	{
		double value;
		// For NUMBER fields, the printed text is parsed again as a double, so the result follows
		// the digits as written rather than the stored numeric field. field.n is used only when
		// that text doesn't parse.
		if (field.type == JSONObject.Type.NUMBER) {
			return double.TryParse(field.print(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value) ? value : field.n;
		}
		// Quoted numbers are parsed with invariant culture, so "12.5" gives 12.5 on any device
		// locale. "12,5", booleans, objects and arrays all fall through to defaultValue.
		if (field.type == JSONObject.Type.STRING && double.TryParse(field.str, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value)) {
			return value;
		}
		return defaultValue;
	}

	protected int getJsonIntField(JSONObject jsonObject, string name)
	{
		JSONObject field = getField(jsonObject, name);
		// Casting the double truncates toward zero: 3.9 or "3.9" becomes 3, and -2.7 becomes -2.
		return (field == null) ? 0 : (int)getNumber(field, 0);
	}

	protected long getJsonLongField(JSONObject jsonObject, string name)
	{
		JSONObject field = getField(jsonObject, name);
		// Same lookup as the int helper, but the double is cast to long. Values beyond the int
		// range therefore survive as long as the double holds them exactly, which is up to 2^53.
		return (field == null) ? 0 : (long)getNumber(field, 0);
	}

	protected float getJsonFloatField(JSONObject jsonObject, string name)
	{
		JSONObject field = getField(jsonObject, name);
		// A missing key gives 0f, not the caller's field initializer, so RaidStepData.slow loses
		// its 0.1 default when its key is absent.
		return (field == null) ? 0f : (float)getNumber(field, 0);
	}

	//文字列以外は表記のまま返す
	protected string getJsonStrField(JSONObject jsonObject, string name)
	{
		JSONObject field = getField(jsonObject, name);
		if (field == null) {
			return null;
		}
		// Non-string values come back as their JSON text. For example, the number 42 gives "42"
		// and an object gives its serialized form; StageData relies on this to read its
		// coordinates.
		return (field.type == JSONObject.Type.STRING) ? field.str : field.print();
	}

	//true/false、0以外の数値、"true"/"1"を真とする
	protected bool getJsonBoolField(JSONObject jsonObject, string name)
	{
		JSONObject field = getField(jsonObject, name);
		if (field == null) {
			return false;
		}
		// Besides real booleans, a case-insensitive "true" string counts as true. Every other
		// string goes through getNumber, so "1" is true while "false", "yes" and "" are false.
		if (field.type == JSONObject.Type.BOOL) {
			return field.b;
		}
		if (field.type == JSONObject.Type.STRING && "true".Equals(field.str, StringComparison.OrdinalIgnoreCase)) {
			return true;
		}
		// Numbers are true when non-zero, so 2 and -1 both give true; objects and arrays give
		// false.
		return getNumber(field, 0) != 0;
	}

	//"yyyy-MM-dd HH:mm:ss"、{"date":"yyyy-MM-dd HH:mm:ss.ffffff",...}、またはUNIX秒。読めない場合はnull
	protected DateTime? getJsonDateTime(JSONObject jsonObject, string name)
	{
		JSONObject field = getField(jsonObject, name);
		// A wrapped date object is unwrapped to its "date" member. If that member is missing or
		// null, the result is null.
		if (field != null && field.type == JSONObject.Type.OBJECT) {
			field = getField(field, "date");
		}
		if (field == null) {
			return null;
		}
		if (field.type == JSONObject.Type.NUMBER) {
			// Numeric values are read as UNIX seconds in UTC and converted to the device's local
			// zone, so 0 is the UNIX epoch shown in local time. Fractional seconds are passed on
			// to AddSeconds.
			return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(getNumber(field, 0)).ToLocalTime();
		}
		DateTime value;
		// Strings are parsed with invariant culture and DateTimeStyles.None. A text without an
		// offset keeps DateTimeKind.Unspecified and, unlike the numeric branch, is not converted
		// to local time.
		if (field.type == JSONObject.Type.STRING && DateTime.TryParse(field.str, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out value)) {
			return value;
		}
		return null;
	}

	//アプリのバージョン名を数値に ("1.4.5" → 145)
	public int getVersionName2Int()
	{
		// Keeps only the digits of the native version name and drops dots and all other
		// characters: "1.4.5" becomes "145" and then 145, and "1.10.0" becomes "1100" and then
		// 1100.
		string digits = string.Empty;
		// A null version name is treated as empty and ends up as 0.
		foreach (char c in NetworkNative.getNativeVersionName() ?? string.Empty) {
			if (char.IsDigit(c)) {
				digits += c;
			}
		}
		int version;
		// No digits at all, or more digits than an int can hold, gives 0, which fails every
		// version threshold in SkillData.json2Skill.
		return int.TryParse(digits, out version) ? version : 0;
	}

	//\uXXXX をその文字に戻す
	public static string convertJSONUnicode2UTF8WithoutEncoding(string text)
	{
		if (string.IsNullOrEmpty(text) || text.IndexOf("\\u") < 0) {
			return text;
		}
		StringBuilder sb = new StringBuilder(text.Length);
		for (int i = 0; i < text.Length; i++) {
			int code;
			if (text[i] == '\\' && i + 5 < text.Length && text[i + 1] == 'u'
				&& int.TryParse(text.Substring(i + 2, 4), System.Globalization.NumberStyles.HexNumber, null, out code)) {
				// Each escape becomes a single UTF-16 char, so a surrogate pair written as two
				// escapes rebuilds one character from two chars.
				sb.Append((char)code);
				// Skips the 'u' and the four digits; the loop's own increment then moves past the
				// last digit.
				i += 5;
			} else {
				sb.Append(text[i]);
			}
		}
		return sb.ToString();
	}

	//\uXXXX を戻し、UTF-8として正しい文字列にする (不正なサロゲートは置き換える)
	public static string convertJSONUnicode2UTF8(string text)
	{
		string decoded = convertJSONUnicode2UTF8WithoutEncoding(text);
		// Null or empty input is returned as is, because the UTF-8 round trip below would throw on
		// null.
		if (string.IsNullOrEmpty(decoded)) {
			return decoded;
		}
		// Encoding to UTF-8 and back replaces unpaired surrogates, such as a lone high surrogate
		// from a single escape, with U+FFFD, so the result has no broken pairs.
		return Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(decoded));
	}

	//ASCII以外の文字を \uXXXX にする (convertJSONUnicode2UTF8の逆)
	public static string EncodeUTF8ToUnicode(string text)
	{
		if (string.IsNullOrEmpty(text)) {
			return text;
		}
		StringBuilder sb = new StringBuilder(text.Length);
		foreach (char c in text) {
			// ASCII characters, including quotes and backslashes, are copied unescaped; only chars
			// from 0x80 upward are escaped.
			if (c < 0x80) {
				sb.Append(c);
			} else {
				sb.Append("\\u").Append(((int)c).ToString("x4"));
			}
		}
		return sb.ToString();
	}
}

//汎用データクラス
[System.Serializable]
public class QuizData : AbstractData
{
	//レアリティ状態
	public enum State
	{
		/// <summary>
		/// Values are positional (NotAppear 0, Appeared 1, Selected 2). QuizDataToJson stores them
		/// as ints, so reordering the members changes what saved data means.
		/// </summary>
		NotAppear,
		Appeared,
		Selected,
		Max,
	}

	//ジャンル
	public enum Genre
	{
		/// <summary>
		/// Genre is cast from an int: Geinou is 0, EventQuiz is 6 and Max is 7. None is explicitly
		/// -1, so it sits outside the 0..Max range.
		/// </summary>
		Geinou,
		Anime,
		Bunkei,
		Rikei,
		Seikatu,
		Sports,
		EventQuiz, //イベント特別ジャンル
		Max,
		None = -1 //アプリではなく、webの特定ジャンル扱い
	}

	public int id;
	public int difficulty;
	public int timelimit;
	/// <summary>
	/// state and timelimit are not read from server JSON; they are filled only by JsonToQuizData.
	/// </summary>
	public State state = State.NotAppear;
	public Genre genre = Genre.None;
	public string text;
	/// <summary>
	/// Always holds four answers. json2Quiz fills answer1–answer4 into indexes 0–3, and both
	/// serializers loop over Length.
	/// </summary>
	public string[] answer = new string[4];
	public int special = 0;
	public int type;
	public int answerRatio;
	public int correctNo;
	/// <summary>
	/// -1 is kept only when json2Quiz finds no "attr" key; JsonToQuizData falls back to 0 instead.
	/// </summary>
	public int attr = -1;


	public QuizData()
	{

	}
	
	/// <summary>
	/// Server-format parser, separate from json2Data, so callers must invoke it directly. Missing
	/// keys give 0 or null through the base helpers.
	/// </summary>
	public void json2Quiz(JSONObject jsonObject)
	{
		this.id = base.getJsonIntField(jsonObject, "id");
		this.text = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(base.getJsonStrField(jsonObject, "quizText"));
		// The cast is not range-checked, so an unknown genreId gives an unnamed Genre value. A
		// missing key gives 0 (Geinou), not the None initializer.
		this.genre = (Genre)base.getJsonIntField(jsonObject, "genreId");
		this.difficulty = base.getJsonIntField(jsonObject, "difficulty");

		this.answer[0] = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(base.getJsonStrField(jsonObject, "answer1"));
		this.answer[1] = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(base.getJsonStrField(jsonObject, "answer2"));
		this.answer[2] = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(base.getJsonStrField(jsonObject, "answer3"));
		this.answer[3] = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(base.getJsonStrField(jsonObject, "answer4"));

		this.type = base.getJsonIntField(jsonObject, "type"); 
		this.answerRatio = base.getJsonIntField(jsonObject, "answerRatio");

		// HasField is true even for an explicit null; in that case getJsonIntField returns 0 and
		// overwrites the -1 default.
		if(jsonObject.HasField("attr"))
		{
			this.attr = base.getJsonIntField(jsonObject, "attr");
		}

		// correctNo keeps its previous value when "rht" is absent.
		if(jsonObject.HasField("rht"))
		{
			this.correctNo = base.getJsonIntField(jsonObject, "rht");
		}
	}

	/// <summary>
	/// Uses its own uppercase key set, distinct from the server keys, and is read back only by
	/// JsonToQuizData. type, special and correctNo are not written.
	/// </summary>
	public JSONObject QuizDataToJson()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);

		json.AddField("ID",id);
		json.AddField("STATE",(int)state);
		json.AddField("GENRE",(int)genre);
		json.AddField("DIFFICULTY",difficulty);
		json.AddField("RATIO",answerRatio);
		json.AddField("LIMIT",timelimit);
		json.AddField("ATTR",attr);
		if(text!=null){
			// Newlines are stored as "@@", and JsonToQuizData turns "@@" back into newlines.
			// Answers are written without this substitution.
			json.AddField("TEXT",text.Replace("\n","@@"));
		}else{
			json.AddField("TEXT",string.Empty);
		}
		for (int i = 0; i < answer.Length; ++i) {
			json.AddField("ANSWER" + i, answer[i]);
		}

		return json;
	}

	/// <summary>
	/// Missing keys read as 0 or empty, so GENRE falls back to Geinou and ATTR to 0 rather than the
	/// field initializers.
	/// </summary>
	public void JsonToQuizData(JSONObject json)
	{
		this.id = json.GetInt("ID", 0);
		this.state = (QuizData.State)json.GetInt("STATE", 0);
		this.genre = (QuizData.Genre)json.GetInt("GENRE", 0);
		this.difficulty = json.GetInt("DIFFICULTY", 0);
		this.answerRatio = json.GetInt("RATIO", 0);
		this.timelimit= json.GetInt("LIMIT", 0);
		this.text = json.GetString("TEXT", string.Empty).Replace("@@","\n");
		this.attr =json.GetInt("ATTR", 0);
		for (int i = 0; i < answer.Length; ++i) {
			answer[i]=json.GetString("ANSWER" + i, string.Empty);
		}
	}
	
	public void printQuizData()
	{
		// Logs only the first answer, not all four.
		UnityEngine.Debug.Log("id: " + id + ", quizText: " + text + ", answer1: " + answer[0] + ", difficulty: " + difficulty
			 + ", type: " + type + ",  answerRatio: " + answerRatio);
	}
	
	public override bool validateData()
	{
		// A missing or null "id" reads as 0 and fails this check, as does any negative id.
		if (id > 0) {
			return true;
		} else {
			return false;
		}
	}
}
//ユーザの正誤ログ
public class QuizLogData : AbstractData
{
	public int userId;
	public int quizId;
	public int quizType;
	public int genre;
	public int result;

	//コンストラクタ
	public QuizLogData(int userId, int quizId, int quizType, int genre, int result)
	{
		this.userId =userId;
		this.quizId =quizId;
		this.quizType =quizType;
		this.genre =genre;
		this.result =result;
	}
	public QuizLogData()
	{

	}

	/// <summary>
	/// Serializes all five fields under the short keys i, z, zy, gn and r. These names are the only
	/// link between this object and its reader, so renaming one changes the format.
	/// </summary>
	public JSONObject toJson()
	{
		JSONObject jsonObject = new JSONObject(JSONObject.Type.OBJECT);
		jsonObject.AddField("i", userId);
		jsonObject.AddField("z", quizId);
		jsonObject.AddField("zy", quizType);
		jsonObject.AddField("gn", genre);
		jsonObject.AddField("r", result);
		return jsonObject;
	}

	public override bool validateData()
	{
		return true;
	}	

}
// raid用
public class RaidCloseRoomData : AbstractData
{
    public bool isFinish;
    private readonly string FINISH = "finish";
    
    public RaidCloseRoomData()
    {
    }
    
    public override void json2Data(JSONObject jsonObject) {
        // Follows getJsonBoolField's rules, so true, "true" or any non-zero number means finished,
        // and a missing key means not finished.
        isFinish = getJsonBoolField(jsonObject, FINISH);
    }
    
    public override bool validateData()
    {
        return true;
    }

    public virtual void print()
    {
    }
    
}
// レイドロックデータ
public class RaidLockRoomData : AbstractData
{

	// バトル状態
	public enum BattleStatus
	{
		/// <summary>
		/// Values are 0–2 in order. battleStatus is cast from the JSON int, so a missing key gives
		/// None.
		/// </summary>
		None,
		Start,
		Finished,
		Max,
	}


    public BattleStatus btlState;
    
    private readonly string BATTLE_STATUS = "battleStatus";
    
    public RaidLockRoomData()
    {
    }
    
    public override void json2Data(JSONObject jsonObject) {
        // There is no range check, so values outside 0–3 become unnamed BattleStatus values.
        btlState = (BattleStatus)getJsonIntField(jsonObject, BATTLE_STATUS);
    }
    
    public override bool validateData()
    {
        return true;
    }

    public virtual void print()
    {
    }
    
}


// RAID ポータルデータ
public class RaidPortalData : AbstractData
{
    /// <summary>
    /// Key names inside the nested evInfo object; every text field below is read from that object,
    /// not from the root.
    /// </summary>
    private const string EVENT_DATA = "evInfo";
    private const string NPC_IMAGE = "npc_img";
    private const string NPC_MESSAGE = "msg";
    private const string BANNER_IMAGE = "bannerImg";
    private const string RULE_URL = "rewardAndRuleUrl";
    private const string REST_TIME = "restTime";

    // NPC名
    public string npcName;
    // NPCメッセージ
    public string npcMsg;
    // バナー画像
    public string bannerImg;
    // バトル詳細画像
    public string ruleUrl;
    // 残り時間
    public string restTime;
    // クエストアサイン情報リスト
    public List<QuestData> questList = new List<QuestData>();
    
    public RaidPortalData()
    {
    }
    
    public override void json2Data(JSONObject jsonObject) {
        // Without evInfo nothing is read, so every string stays null and questList is left
        // unchanged.
        if (jsonObject.HasField(EVENT_DATA)) {
            JSONObject dataJson = jsonObject.GetField(EVENT_DATA);
            // npcName takes its value from the NPC_IMAGE key (npc_img).
            this.npcName = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(dataJson, NPC_IMAGE));
            this.npcMsg = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(dataJson, NPC_MESSAGE));
            this.bannerImg = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(dataJson, BANNER_IMAGE));
            this.ruleUrl = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(dataJson, RULE_URL));
            this.restTime = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(dataJson, REST_TIME));
            
            // クエストアサイン情報リスト
            ArrayList list = JsonManager.parseJson("Quest", dataJson);
            // The foreach casts each element to QuestData, so an element of any other type throws
            // InvalidCastException. What "Quest" produces is decided by JsonManager.parseJson.
            foreach (QuestData questAssign_raid in list)
            {
            	// Entries are appended, so parsing into the same instance twice accumulates
            	// quests.
            	questList.Add(questAssign_raid);
            }	
        }
    }
    
    public override bool validateData()
    {
        return true;
    }

    public virtual void print()
    {
    }
    
}
// レイドロビーのロールデータ
public class RaidRoomData : AbstractData
{
    public int dbID;
    public int roomID;
    public string hostAddr;
    public long memberID;
    public long loginTime;

    /// <summary>
    /// Short server keys. "edn" and "ri" match RaidRoomListData, and "mi" and "ert" match
    /// RaidRoomInfoData.
    /// </summary>
    private readonly string DB_ID = "edn";
    private readonly string ROOM_ID = "ri";
    private readonly string HOST_ADDR = "nsh";
    private readonly string MEMBER_ID = "mi";
    private readonly string LOGIN_TIME = "ert";
    
    public RaidRoomData()
    {
    }
    
    public override void json2Data(JSONObject jsonObject) {
        dbID = getJsonIntField(jsonObject, DB_ID);
        roomID = getJsonIntField(jsonObject, ROOM_ID);
        hostAddr = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, HOST_ADDR));
        // memberID and loginTime are read as long, while dbID and roomID are read as int.
        memberID = getJsonLongField(jsonObject, MEMBER_ID);
        loginTime = getJsonLongField(jsonObject, LOGIN_TIME);
    }
    
    public override bool validateData()
    {
        return true;
    }

    public virtual void print()
    {
    }
    
}


public class RaidRoomInfoData : AbstractData
{
    /// <summary>
    /// One entry is created per element of the rml array. isMe and isReadyToBattle are not set by
    /// this parser.
    /// </summary>
    public class RoomMemberData
    {
        public long memberID;
        public long loginTime;
        public int userID;
        public int level;
        public string name;
        public string apealComment;
        public bool isMe;
        public bool isReadyToBattle;
        public CardData cardData;

        public RoomMemberData()
        {
        }
    }

    private readonly string MEMBER_LIST = "rml";
    private readonly string MEMBER_ID = "mi";
    private readonly string LOGIN_TIME = "ert";
    private readonly string USER_INFO = "data";
    private readonly string USER_STATUS = "status";
    private readonly string CARD_STATUS = "card";
    private readonly string USER_ID = "userId";
    private readonly string LEVEL = "level";
    private readonly string NAME = "name";
    private readonly string COMMENT = "appealComment";

    public List<RoomMemberData> memberList = new List<RoomMemberData>();
    
    public RaidRoomInfoData()
    {   
    }

    public override void json2Data(JSONObject jsonObject) {
        if (jsonObject.HasField(MEMBER_LIST))
        {
            // The rml value's list is walked directly, so each element must be a JSONObject. A
            // missing rml leaves memberList as it was.
            ArrayList list = jsonObject.GetField(MEMBER_LIST).list;
            foreach (JSONObject member in list)
            {
                RoomMemberData roomMemberData = new RoomMemberData();
                
                roomMemberData.memberID = getJsonLongField(member, MEMBER_ID);
                roomMemberData.loginTime = getJsonLongField(member, LOGIN_TIME);

                // Profile data sits two levels down, in data.status and data.card. A member
                // without them keeps 0, null and a null cardData.
                if (member.HasField(USER_INFO))
                {
                    JSONObject player = member.GetField(USER_INFO);
                    
                    if (player.HasField(USER_STATUS))
                    {
                        JSONObject userStatus = player.GetField(USER_STATUS);

                        roomMemberData.userID = getJsonIntField(userStatus, USER_ID);
                        roomMemberData.level = getJsonIntField(userStatus, LEVEL);
                        roomMemberData.name = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(userStatus, NAME));
                        roomMemberData.apealComment = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(userStatus, COMMENT));
                    }
                
                    if (player.HasField(CARD_STATUS))
                    {
                        JSONObject card = player.GetField(CARD_STATUS);
                        roomMemberData.cardData = new CardData();
                        // The fresh CardData fills itself through its own json2CardData.
                        roomMemberData.cardData.json2CardData(card);
                    }
                }
                
                // Members are added even when their nested data is missing, and the list is
                // appended to rather than replaced.
                memberList.Add(roomMemberData);
            }
        }
    }

    public override bool validateData()
    {
        return true;
    }

    public virtual void print()
    {
    }
}

// 部屋の一覧情報
public class RaidRoomListData : AbstractData
{
    public class RoomListInfo
    {
            public int dbID;
			public int roomID;
			public int roomMemberNum;
			public int roomMemberMax;
			public int userID;
			public int level;
			public CardData cardData;
			/// <summary>
			/// The empty-string initializers survive only when the host's status is missing. If
			/// status exists but lacks name or appealComment, getJsonStrField's null replaces them.
			/// </summary>
			public string name = string.Empty;
			public string apealComment = string.Empty;
    }
    
    private readonly string DB_ID = "edn";
    private readonly string ROOM_ID = "ri";
    private readonly string ROOM_MEMBER_NUM = "rmc";
    private readonly string ROOM_MEMBER_MAX = "rmmc";
    private readonly string ROOM_LIST = "wrl";
    private readonly string HOST_USER_INFO = "rhu";
    private readonly string USER_STATUS = "status";
    private readonly string CARD_STATUS = "card";
    private readonly string USER_ID = "userId";
    private readonly string LEVEL = "level";
    private readonly string NAME = "name";
    private readonly string COMMENT = "appealComment";

    public List<RoomListInfo> roomList = new List<RoomListInfo>();
    
    public RaidRoomListData()
    {
    }
    
    public override void json2Data(JSONObject jsonObject) {
        // Parallels RaidRoomInfoData.json2Data, but walks the wrl array and takes player info from
        // each room's host entry (rhu).
        if (jsonObject.HasField(ROOM_LIST))
        {
            ArrayList list = jsonObject.GetField(ROOM_LIST).list;
            foreach (JSONObject joinningPlayerBase in list)
            {
                RoomListInfo roomListInfo = new RoomListInfo();
                
                roomListInfo.dbID = getJsonIntField(joinningPlayerBase, DB_ID);
                roomListInfo.roomID = getJsonIntField(joinningPlayerBase, ROOM_ID);
                roomListInfo.roomMemberNum = getJsonIntField(joinningPlayerBase, ROOM_MEMBER_NUM);
                roomListInfo.roomMemberMax = getJsonIntField(joinningPlayerBase, ROOM_MEMBER_MAX);

                if (joinningPlayerBase.HasField(HOST_USER_INFO))
                {
                    JSONObject player = joinningPlayerBase.GetField(HOST_USER_INFO);
                    
                    if (player.HasField(USER_STATUS))
                    {
                        JSONObject userStatus = player.GetField(USER_STATUS);

                        roomListInfo.userID = getJsonIntField(userStatus, USER_ID);
                        roomListInfo.level = getJsonIntField(userStatus, LEVEL);
                        roomListInfo.name = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(userStatus, NAME));
                        roomListInfo.apealComment =AbstractData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(userStatus, COMMENT));
                    }
                
                    if (player.HasField(CARD_STATUS))
                    {
                        JSONObject card = player.GetField(CARD_STATUS);
                        roomListInfo.cardData = new CardData();
                        roomListInfo.cardData.json2CardData(card);
                    }
                }
                
                // Rooms are appended, so reparsing the same instance keeps the earlier rooms.
                roomList.Add(roomListInfo);
            }
        }
    }

    public override bool validateData()
    {
        return true;
    }

    public virtual void print()
    {
    }
}

// ステップアップキャンペーンのデータ
public class RaidStepData : AbstractData
{
	private readonly string DIV_BASE = "sPrAtkBs";
	private readonly string SLOW_BASE = "sTmSlwly";
	private readonly string ABSORB_BASE = "sAbsoMax";
	
	// 基準値から割り込むまでの数値
	public int divide = 1000;
	// 基準値から継続するまでの数値
	public float slow = 0.1f;
	// 基準値から上限になるまでの数値
	public int absorb = 10;
	
	public RaidStepData()
	{
	}
	
	// JSON文字列RaidStepDataに変換する
	public override void json2Data(JSONObject jsonObj) {
		// The initial 1000, 0.1 and 10 apply only until this runs, because a missing key reads as
		// 0 and replaces them.
		divide = getJsonIntField(jsonObj, DIV_BASE);
		// slow is read as a float, so "0.25" and 0.25 both give 0.25f.
		slow = getJsonFloatField(jsonObj, SLOW_BASE);
		absorb = getJsonIntField(jsonObj, ABSORB_BASE);
	}

	// データの正確性を確認する
	public override bool validateData() {
	    return true;
	}
}
//ランダムプレゼントデータ
public class RandomPresentData : AbstractData
{
	//プレゼントレベル
	public int presentLevel;
	//属性
	public int attr;
	
	//コンストラクタ
	public RandomPresentData()
	{
	}

	//Json値設定
	public void json2RandomPresent(JSONObject jsonObject)
	{
		// Filled through json2RandomPresent rather than json2Data; both fields are 0 when their
		// keys are missing.
		this.presentLevel = base.getJsonIntField(jsonObject, "presentLevel");
		this.attr = base.getJsonIntField(jsonObject, "attr");
	}

	//データ存在確認
	public override bool validateData()
	{
		return true;
	}


}
//コラボキャンペーンデータ
public class RewardAdData : AbstractData
{
	/// <summary>
	/// Three image strings for the dialog. This object is built only when all three source keys
	/// exist.
	/// </summary>
	public class AdDialogData
    {
    	public string dialogImgStr = string.Empty;
    	public string buttonImgStr = string.Empty;
    	public string closeImgStr = string.Empty;
    }
	public int ID;
	public int clearNum;
	public string bannerImgStr = string.Empty;
	public string marketStr = string.Empty;
	public AdDialogData subData;
	/// <summary>
	/// parseJson does not touch isSendGA.
	/// </summary>
	public bool isSendGA;
	
	//コンストラクタ
	public RewardAdData()
	{
	}

	//Json値設定
	public virtual void parseJson(JSONObject jsonObject)
	{
		// Strings here use the UTF-8-normalizing decoder convertJSONUnicode2UTF8, unlike most
		// other classes in this file.
		this.ID = base.getJsonIntField(jsonObject, "collaboId");
		this.clearNum = base.getJsonIntField(jsonObject, "clearCount");
		this.bannerImgStr = AbstractData.convertJSONUnicode2UTF8(base.getJsonStrField(jsonObject, "bannerImg"));
		this.marketStr = AbstractData.convertJSONUnicode2UTF8(base.getJsonStrField(jsonObject, "storeUrl"));
		// subData stays null, or keeps an earlier instance, unless all three keys exist. HasField
		// is true for explicit nulls, in which case the matching strings become null.
		if (jsonObject.HasField("popupImg") && jsonObject.HasField("buttonImg") && jsonObject.HasField("closeImg")) 
		{
			this.subData = new AdDialogData();
			this.subData.dialogImgStr = AbstractData.convertJSONUnicode2UTF8(base.getJsonStrField(jsonObject, "popupImg"));
			this.subData.buttonImgStr = AbstractData.convertJSONUnicode2UTF8(base.getJsonStrField(jsonObject, "buttonImg"));
			this.subData.closeImgStr = AbstractData.convertJSONUnicode2UTF8(base.getJsonStrField(jsonObject, "closeImg"));
		} 
	}

	//データ存在確認
	public override bool validateData()
	{
		return true;
	}
	
	//コラボキャンペーンデータ表示
	public virtual void printReward()
	{
		UnityEngine.Debug.Log("");
	}
}
//報酬データ
public class RewardData : AbstractData
{
	public int exp;
	public int money;
	public int oriMoney;
	public int oriExp;
	public int crystal;
	public int friendPoint;
	/// <summary>
	/// Untyped lists that hold CardData and RandomPresentData respectively. jsonToReward appends to
	/// them and never clears them.
	/// </summary>
	public System.Collections.ArrayList cardDataList = new System.Collections.ArrayList();
	public System.Collections.ArrayList randomPresentDataList = new System.Collections.ArrayList();
	//クリア数
	public int clearNum;
	//クリア報酬を取得出来るか
	public bool isExistClearPresent;
				
	//コンストラクタ
	public RewardData()
	{
	}

	//Json値設定
	public virtual void jsonToReward(JSONObject jsonObject)
	{
		//経験値
		if(jsonObject.HasField("exp"))
		{
			// Each scalar is assigned only when its key exists, so a missing key keeps the current
			// value instead of resetting it to 0.
			this.exp = base.getJsonIntField(jsonObject, "exp");
		}
		//お金
		if(jsonObject.HasField("money"))
		{
			this.money = base.getJsonIntField(jsonObject, "money");
		}

		if(jsonObject.HasField("oriExp"))
		{
			this.oriExp = base.getJsonIntField(jsonObject, "oriExp");
		}
		//お金
		if(jsonObject.HasField("oriMoney"))
		{
			this.oriMoney = base.getJsonIntField(jsonObject, "oriMoney");
		}
		//クリスタル
		if(jsonObject.HasField("crystal"))
		{
			this.crystal = base.getJsonIntField(jsonObject, "crystal");
		}
		//友情値
		if(jsonObject.HasField("friendPoint"))
		{
			this.friendPoint = base.getJsonIntField(jsonObject, "friendPoint");
		}
		//カード
		if(jsonObject.HasField("card"))
		{
			// Each element of the card array is cast to JSONObject and parsed into a new CardData.
			System.Collections.ArrayList cardJsonList = jsonObject.GetField("card").list;
			for (int i = 0; i < cardJsonList.Count; i++)
	        {
				CardData cardData = new CardData();
		        JSONObject jsonCard = (JSONObject)cardJsonList[i];
				// JSON null entries in the array are skipped by comparing their printed form with
				// "null".
				if(jsonCard.print() == "null")
				{
					continue;
				}
				cardData.json2CardDataWithId(jsonCard);
		        // Only cards that pass CardData.validateData are kept.
		        if (cardData.validateData())
		        {
		          	this.cardDataList.Add(cardData);
		        }
	        }		
		}
		
		//ランダムプレゼント
		if(jsonObject.HasField("randompresent"))
		{
			System.Collections.ArrayList randomPresentJsonList = jsonObject.GetField("randompresent").list;
			for (int i = 0; i < randomPresentJsonList.Count; i++)
	        {
				RandomPresentData randomPresentData = new RandomPresentData();
		        JSONObject jsonRandomPresent = (JSONObject)randomPresentJsonList[i];
				randomPresentData.json2RandomPresent(jsonRandomPresent);
				// Random presents are added without any validation.
				this.randomPresentDataList.Add(randomPresentData);
	        }		
		}
		if(jsonObject.HasField("cleartotal"))
		{
			this.clearNum = base.getJsonIntField(jsonObject, "cleartotal");
		}
		if(jsonObject.HasField("clearPresent"))
		{
			// clearPresent follows getJsonBoolField's rules, so 1 or "true" marks the clear reward
			// as available.
			this.isExistClearPresent = base.getJsonBoolField(jsonObject, "clearPresent");
		}
	}
	
	
	//データ存在確認
	public override bool validateData()
	{
		return true;
	}
	
	//報酬表示
	public virtual void printReward()
	{
		UnityEngine.Debug.Log("exp: " + this.exp  + ", money: " + this.money 
		    	 + ", oriExp: " + this.oriExp  + ", oriMoney: " + this.oriMoney 
		     + ", crystal: " + this.crystal + ", cardDataList: " + cardDataList.Count
                     + ", friendpoint: " + this.friendPoint);
	}
}
//シリアルデータ
public class SerialData : AbstractData
{
	//ID
	public int id;
	//title
	public string title = string.Empty;
	//info
	public string info = string.Empty;
	//入力できる文字数
	public int inputLen;
	//お金
	public int money;
	//クリスタル
	public int crystal;
	//プレゼントするメッセージ
	public string presentMsg = string.Empty;
	//プレゼントする最終日
	public string endDate = string.Empty;
	//友情ポイント
	public int friendPoint;
	//プレゼントするカードID
	public int cardId;
	
	//コンストラクタ
	public SerialData()
	{
	}
	
	// JSON文字列をデータに変換する
	public override void json2Data(JSONObject jsonObject)
	{
		// A missing key gives 0 for numbers and null for strings, replacing the empty-string
		// initializers.
		this.id = base.getJsonIntField(jsonObject, "id");
		this.title = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(base.getJsonStrField(jsonObject, "title"));
		this.info = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(base.getJsonStrField(jsonObject, "info"));
		this.inputLen = base.getJsonIntField(jsonObject, "inputLen");
		this.presentMsg = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(base.getJsonStrField(jsonObject, "presentMsg"));
		this.endDate = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(base.getJsonStrField(jsonObject, "endDate"));
		this.cardId = base.getJsonIntField(jsonObject, "cardId");
		this.money = base.getJsonIntField(jsonObject, "money");
		this.crystal = base.getJsonIntField(jsonObject, "crystal");
		this.friendPoint = base.getJsonIntField(jsonObject, "friendPoint");
		
	}

	
	// データの正確性を確認する
	public override bool validateData()
	{
		return true;
	}
	
	public override string ToString()
	{
		string str = " id:" + this.id +
			" title:" + this.title + 
				" info:" + this.info + 
					" inputLen:" + this.inputLen + 
						" presentMsg:" + this.presentMsg + 
							" endDate:" + this.endDate + 
								" cardId:" + this.cardId + 
									" money:" + this.money +
										" crystal:"+this.crystal+
											" friendPoint:"+this.friendPoint;
		// Every call also writes the string to the Unity log, including calls made implicitly by
		// string concatenation.
		UnityEngine.Debug.Log(str);
		return str;
	}
	
}
//サーバ情報
public class ServerListData
{
	/// <summary>
	/// A plain holder that does not derive from AbstractData, so it has no JSON parsing of its own.
	/// </summary>
	public string sID;
	public string host;
	public string imageHost;
	public int status;
	public string statusWords;
	public string name;
	//デフォルト
	public bool isDefault;

	//コンストラクタ
	public ServerListData()
	{

	}
}
//スキルデータ
public class SkillData : AbstractData
{
	//スキルタイプ
	public enum Type
	{
		//相棒
		Recover,
		/// <summary>
		/// Values are positional: Recover 0, Attack 1, Guard 2, None 3, Answer 4, ChangeAttribute 5
		/// and so on, with Max after Regeneration and Invalid after Max. Inserting or reordering
		/// members shifts every later value.
		/// </summary>
		Attack,
		Guard,
		None,
		//問題
		Answer,
		//問題属性変更
		ChangeAttribute,
		RushAttack,
		GanbleAttack,
		ShufflePanel,
		PercentageAttack,
		Slowly,
		Resurrection,
		AttributeCritical,
		Absorption,
		DyingPowerUp,
		ComboPowerUp,
		AttackBoost,
		Kerplunk,
			Provocation,	// 挑発状態にして味方をかばう
			Anger,		// 怒り状態にして攻撃力を上げるが受けるダメージ数値増加
		DeckAttributePowerUp,	// 所持属性を増やして攻撃力を上げる
		Poison,	// 失敗するとダメージを受ける状態を付与する
		GoodGenre,	// 得意なジャンルを追加するスキル
		HPReduceAttack,	// 減った体力に応じて攻撃力が上昇するスキル
			QuizAttributeCount,	// 出題中の問題の回答属性数を変更する
			ComboRecover,	// コンボ数x回復値
			GoodHealthPowerUp,	// 回復の数だけ適正ジャンル時の回復値がアップ
			BreedCritical, // 入手のタイミングでクリティカル値がランダムに変わる
			Regeneration, // 再生
		Max,
		//未サポート
		Invalid,
	}
		//スキル能力の補正を掛ける対象
	public enum TargetDamping
	{
		//対象数補正
		TargetCount,
		//対象数補正 対象なし
		None,
	}
	//スキル能力対象
	private enum Target
	{
		/// <summary>
		/// Private enum whose order matches the public TARGET_* constants, from Own 0 to All 3.
		/// </summary>
		Own,
		Party,
		One,	
		All,
		Max,
	}
	//スキル能力対象の値
	public const int TARGET_OWN = 0;
	public const int TARGET_PARTY = 1;
	public const int TARGET_ONE = 2;
	public const int TARGET_ALL = 3;
	//スキルパラメータの種類
	public const int PARAM_PERCENT = 1;
	/// <summary>
	/// Named values for the parameter kind; json2Skill reads paramType from "ratioType".
	/// </summary>
	public const int PARAM_VALUE = 2;
		//覚醒タイプ
		public enum AwakeType{
			/// <summary>
			/// Also positional, from AttackUp 0 to PartyHealthUp 8.
			/// </summary>
			AttackUp,
			HealthUp,
			CostReduce,
			SkillBoost,
			PanelColor,
				Guts,
				Guard,
				PartyAttackUp,
				PartyHealthUp,
		}
		public const string ANSWERSKILL_JSON = "AnswerSkill";
		public const string SPECIALSKILL_JSON = "SpecialSkill";
				public const string AWAKESKILLS_JSON = "AwakeSkills";
	 
	public int id;
	public string name;
	public int type;
	public int target;
	public int fire;
	public int water;
	public int thunder;
	public int paramType;
	public int param;
	public int param2;
	public int param3;
	public int param4;
	public int param5;
	public int param6;
	//何問正解で発動するか
	public int comboNum;
	//発動するまでに何ターンかかるか
	public XorInt timing;
	//説明文
	public string text;


	//スキル用コンストラクトパラメータ
	public class ContructParam
	{
		// アタッカー
		public Card card;
		// X属性
		public int attr;
		// 攻撃力
		public int damage;
		// ダメージ数値
		public int value1;
		// ダメージ数値
		public int value2;
		// 攻撃力アップ率
		public float percentageUp;
		// 攻撃力数値
		public int valueUp;
		// スキルタイプ
		public SkillData.Type type = SkillData.Type.None;
	}

	//コンストラクタ
	public SkillData()
	{
	}
	
	//Json値設定
	public void json2Skill(JSONObject jsonObject)
	{
		this.id = base.getJsonIntField(jsonObject, "id");
		this.name = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(base.getJsonStrField(jsonObject, "name"));
		this.type = base.getJsonIntField(jsonObject, "type");
		this.target = base.getJsonIntField(jsonObject, "target");
		this.fire = base.getJsonIntField(jsonObject, "attrFire");
		this.water = base.getJsonIntField(jsonObject,"attrWater");
		this.thunder = base.getJsonIntField(jsonObject,"attrThunder");
		this.paramType = base.getJsonIntField(jsonObject, "ratioType");		
		this.param = base.getJsonIntField(jsonObject, "ratioValue");
		//発動ターン
		this.timing = (XorInt)base.getJsonIntField(jsonObject, "timing");
		this.text = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(base.getJsonStrField(jsonObject, "info"));
		
		// Later parameters are read only on newer app versions. "1.2.6" gives 126 and reads
		// ratioValue2/3; "1.4.5" gives 145 and also reads ratioValue4–6 and correctCount. On lower
		// versions those fields keep their previous values.
		if (getVersionName2Int() >= 126) {
			this.param2 = base.getJsonIntField(jsonObject, "ratioValue2");		
			this.param3 = base.getJsonIntField(jsonObject, "ratioValue3");		
		}
		// A separate check rather than else-if, so a version of 145 or above runs both blocks.
		if (getVersionName2Int() >= 145) {
			this.param4 = base.getJsonIntField(jsonObject, "ratioValue4");		
			this.param5 = base.getJsonIntField(jsonObject, "ratioValue5");		
			this.param6 = base.getJsonIntField(jsonObject, "ratioValue6");		
			this.comboNum = base.getJsonIntField(jsonObject, "correctCount");		
		}
	}
	
	/// <summary>
	/// Writes every field regardless of app version, under the same keys json2Skill reads, so the
	/// result can be parsed back.
	/// </summary>
	public JSONObject ToJson()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("id",id);
		json.AddField("name",EncodeUTF8ToUnicode(name));
		json.AddField("type",type);
		json.AddField("target",target);
		json.AddField("attrFire",fire);
		json.AddField("attrWater",water);
		json.AddField("attrThunder",thunder);
		json.AddField("ratioType",paramType);
		json.AddField("ratioValue",param);
		json.AddField("timing",(int)timing);
		json.AddField("info",EncodeUTF8ToUnicode(text));
		json.AddField("ratioValue2", param2);
		json.AddField("ratioValue3", param3);
		json.AddField("ratioValue4", param4);
		json.AddField("ratioValue5", param5);
		json.AddField("ratioValue6", param6);
		json.AddField("correctCount", comboNum);
		return json;
	}
	
	//スキル表示
	public void printSkillData()
	{
		UnityEngine.Debug.Log("id: " + id + ", SkillName: " + name);
	}
	
	//データ存在確認
	public override bool validateData()
	{
		// A missing or non-positive id fails.
		if (id > 0) {
			return true;
		} else {
			return false;
		}
	}
}
//クエスト選択データ
public class StageData : AbstractData
{
	public int id;
	public int worldId;
	public int areaId;
	public string name;
	public string text;
	public int prevStageId;
	public int iconType;
	public float x;
	public float y;
	public int crystal;	//※消費クリスタルはwebから送られて来ない
	public int state;	//※StageState
	public string npcImg;
	//未読フラグ
	public bool questNew;
	//クエストの解放上限になった時のクエストの総クリア数
	public int questClearTotal;
	//ボスフラグ
	public bool boss;

	//コンストラクタ
	public StageData()
	{
	}
	//JSON⇒StageDate
	public override void json2Data(JSONObject jsonObject)
	{
		this.id = base.getJsonIntField(jsonObject, "id");

		this.worldId = base.getJsonIntField(jsonObject, "worldId");

		this.areaId = base.getJsonIntField(jsonObject, "areaId");

		this.name = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(base.getJsonStrField(jsonObject, "name"));

		this.text = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(base.getJsonStrField(jsonObject, "text"));

		this.prevStageId = base.getJsonIntField(jsonObject, "prevStageId");

		this.iconType = base.getJsonIntField(jsonObject, "iconType");

		// Coordinates go through the string helper. A number like 120 prints as "120" and converts
		// to 120. A missing key gives null, which Convert.ToInt32 turns into 0, while a fractional
		// or non-numeric value throws FormatException.
		this.x = System.Convert.ToInt32(base.getJsonStrField(jsonObject, "x"));

		this.y = System.Convert.ToInt32(base.getJsonStrField(jsonObject, "y"));

		this.crystal = base.getJsonIntField(jsonObject, "crystal");

		this.state = base.getJsonIntField(jsonObject, "state");
		
		this.questClearTotal = base.getJsonIntField(jsonObject, "questClearTotal");

		int flag = base.getJsonIntField(jsonObject, "boss");
		
		// Only exactly 1 marks a boss; 2 or -1 give false, unlike getJsonBoolField's non-zero
		// rule.
		if(flag == 1){
			this.boss = true;
		}else{
			this.boss = false;
		}
		
		this.npcImg = base.getJsonStrField(jsonObject, "npcImg");
		
		// questNew follows getJsonBoolField's rules.
		this.questNew = base.getJsonBoolField(jsonObject, "questNew");
	}
	//表示
	public void printStageData()
	{
		UnityEngine.Debug.Log("id: " + id + ", worldId: " + worldId + ", areaId: " + areaId + ", name: " + name
                              + ", text: " + text + ", npcImg: " + this.npcImg + ", state: " + state+ ", questNew: " + questNew
                              +",questClearTotal:"+questClearTotal+",boss:"+boss);
	}
	
	public override bool validateData()
	{
		if (id > 0) {
			return true;
		} else {
			return false;
		}
	}

}
//スタンプ景品一覧
public class StampItemListData:  AbstractData {
  //報酬リスト
  System.Collections.ArrayList stampPresentDataArrayList = new System.Collections.ArrayList();

  //コンストラクタ
  public StampItemListData()
  {

  }

  //Json値設定
  public override void json2Data(JSONObject jsonObject)
  {
    // The payload itself is treated as the array: its list is walked, and each element is cast to
    // JSONObject.
    System.Collections.ArrayList jsonPresentList = jsonObject.list;
    for (int i = 0; i < jsonPresentList.Count; i++)
    {
      StampPresentData stampPresentData = new StampPresentData ();
      stampPresentData.json2Data((JSONObject)jsonPresentList [i]);
      // Entries whose counts are all zero and that have no cardMaster fail
      // StampPresentData.validateData and are dropped.
      if (stampPresentData.validateData())
      {
        this.stampPresentDataArrayList.Add(stampPresentData);
      }
    }
  }

  public System.Collections.ArrayList getStampPresentDataArrayList()
  {
    // Returns the live list, so changes made by the caller affect this object.
    return this.stampPresentDataArrayList;
  }

  public void printData()
  {
    for (int i = 0; i < this.stampPresentDataArrayList.Count; i++)
    {
      UnityEngine.Debug.Log ("*****" + i);
      StampPresentData stampPresentData = (StampPresentData)this.stampPresentDataArrayList [i];
      stampPresentData.printData();
    }
  }

  
  //データ存在確認
  public override bool validateData()
  {
    return true;
  }


} 

// 報酬データ
public class StampPresentData : AbstractData
{
	// 報酬リスト
	public int friendPoint;
	public int crystal;
	public int money;
	public int card10;
	public int cardA;
	public int cardS;
	public int presentBox;
	public CardData cardMaster;
	/// <summary>
	/// Set from Resources by json2Data according to which reward counts are positive; it stays as
	/// it was when none are.
	/// </summary>
	public UnityEngine.Texture2D tex4567;
	//コンストラクタ
	public StampPresentData()
	{
	}
		
	//Json値設定
	public override void json2Data(JSONObject jsonObject)
	{
		
		this.friendPoint = base.getJsonIntField(jsonObject, "friendPoint");
			UnityEngine.Debug.Log("StampPresentDataStampPresentDataStampPresentData=friendPoint111111111");
		this.crystal = base.getJsonIntField(jsonObject, "crystal");
		this.money = base.getJsonIntField(jsonObject, "money");
		// card10 is read from the gachaTen key.
		this.card10 = base.getJsonIntField(jsonObject, "gachaTen");
		this.cardS = base.getJsonIntField(jsonObject, "cardS");
		this.cardA = base.getJsonIntField(jsonObject, "cardA");
		this.presentBox = base.getJsonIntField(jsonObject, "presentBox");

		// These checks run in order and each one overwrites tex4567, so the priority is
		// presentBox, then cardA, then cardS, then card10. With cardS 1 and presentBox 1, the pb
		// texture wins.
		if(card10>0){
			tex4567 = (UnityEngine.Texture2D)UnityEngine.Resources.Load("Textures/Common/c10");
		}
		if(cardS>0){
			tex4567 = (UnityEngine.Texture2D)UnityEngine.Resources.Load("Textures/Common/s");
		}
		if(cardA>0){
			tex4567 = (UnityEngine.Texture2D)UnityEngine.Resources.Load("Textures/Common/a");
		}

		if(presentBox>0)
		{
			tex4567 = (UnityEngine.Texture2D)UnityEngine.Resources.Load("Textures/Common/pb");
		}
		
		// Reset first, so reparsing an instance without cardMaster clears an earlier card.
		cardMaster = null;
		if (jsonObject.HasField("cardMaster")) {
			cardMaster = new CardData();
			cardMaster.json2CardDataWithId(jsonObject.GetField("cardMaster"));
		}
		UnityEngine.Debug.Log("friendPoint: " + this.friendPoint + ", crystal: " + this.crystal + ", money: " + this.money
		     + ", gachaTen: " + this.card10 + ", cardS: " + this.cardS + ", cardA: " + this.cardA
		     + ", presentBox: " + this.presentBox);
	}
	
	public void printData()
	{
		UnityEngine.Debug.Log("friendPoint: " + this.friendPoint + ", crystal: " + this.crystal + ", money: " + this.money
		     + ", gachaTen: " + this.card10 + ", cardS: " + this.cardS + ", cardA: " + this.cardA
		     + ", presentBox: " + this.presentBox);
		
		if (cardMaster != null) {
			cardMaster.printCardData();
		}
	}


	//データ存在確認
	public override bool validateData()
	{
		// The entry counts as empty, and StampItemListData rejects it, only when every count is
		// zero and there is no cardMaster.
		if (this.friendPoint == 0 && this.crystal == 0 && this.money == 0
		    && this.card10 == 0 && this.cardS == 0 && this.cardA == 0
		    && this.presentBox == 0 && cardMaster == null)
		{
			return false;
		}
	        return true;
	}


}
//トレジャー報酬データ
public class TreasureResultData : AbstractData
{
	//クリア数
	public int stepNum;
	//報酬ランクメッセージ
	public int result;
	//コンストラクタ
	public TreasureResultData()
	{
		
	}
	/// <summary>
	/// Sets both fields directly; this class has no JSON parser.
	/// </summary>
	public TreasureResultData(int stepNum, int result )
	{
	

		this.stepNum = stepNum;
		this.result = result;
	}
	
	//データ存在確認
	public override bool validateData()
	{
		return true;
	}
}
// ユーザー対戦成績データ
public class UserBattleRecordData : AbstractData
{
    //ID
    public int userId;
    //対戦数
    public int battleCount;
    //勝利数
    public int winCount;
    
    //コンストラクタ
    public UserBattleRecordData()
    {

    }
    
    //Json値設定
    public override void json2Data(JSONObject jsonObject)
    {
        this.userId = base.getJsonIntField(jsonObject, "userId");
        this.battleCount = base.getJsonIntField(jsonObject, "battleCount");
        this.winCount = base.getJsonIntField(jsonObject, "winCount");
    }
    
    //ユーザー情報表示
    public void printData()
    {
        UnityEngine.Debug.Log("userId: " + userId + ", battleCount: " + battleCount + ", winCount: " + this.winCount);
    }
    
    //データ存在確認
    public override bool validateData()
    {
        // A missing userId reads as 0 and fails the check.
        if (userId > 0)
        {
            return true;
        }
        
        return false;
    }

}
//カードデータ
public class UserCardData : UserDeckData
{
	public UserCardData()
	{
	}
	/// <summary>
	/// Delegates entirely to json2UserDeck from UserDeckData.
	/// </summary>
	public void json2UserCard(JSONObject jsonObject)
	{
		this.json2UserDeck(jsonObject);
	}
}
