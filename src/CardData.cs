/*
 * Holds one card's master data. json2CardData fills the fields from long-key JSON, and
 * CardDataToJson writes them back under the same keys. Evolution materials sit in four parallel
 * arrays of EVOL_MATERIAL_MAX slots, one slot per material. Each image name read is registered
 * with Cards.SetImageSize so that Cards.GetImagePath can pick its folder. Textures are loaded
 * elsewhere, stored per size type through setTextureBySizeType, and destroyed together by
 * ReleaseAllTexture.
 */
using System.Collections;
using UnityEngine;

//カードマスターデータ
public class CardData : AbstractData
{
	//属性 (Consts.ATTR_F/W/T)
	public enum Attr
	{
		FIRE = Consts.ATTR_F,
		WATER = Consts.ATTR_W,
		THUNDER = Consts.ATTR_T,
	}

	//画像サイズ種別 (RequestImageAction.IMGSIZEDIRの順)
	public const int IMAGE_SMALL = 0;
	public const int IMAGE_MIDDLE = 1;
	public const int IMAGE_BIG = 2;
	/// <summary>
	/// The size types double as indexes into Cards' folder list: 0 small, 1 middle, 2 big, 3
	/// middle2. No JSON key names a middle2 image; this type is only used for middle2Texture and
	/// Cards.GetExtraImagePath.
	/// </summary>
	public const int IMAGE_MIDDLE2 = 3;

	//キー名 (UserDeckData/EnemyDataが短縮名に切り替える)
	public static string ID = "id";
	public static string COMPOCOSTRATIO = "compoCostRatio";

	public int cardId;
	public int charaId;
	public int baseCharaId;	//進化前のキャラ
	public string name;
	public string breedName;
	public int breedNum;
	public int attr;
	public int rarity;
	public int cost;
	public int race;
	public int evoNow;
	public int evoMax;
	public int maxHealth;
	public int maxAttack;
	public float compoCostRatio;
	public int price;	//売却額
	public int awakeProb;	//覚醒確率
	//進化 (素材は "requiredCards" の配列。CardManagerは8枠を読み、空き枠はID 0と空の名前)
	public const int EVOL_MATERIAL_MAX = 8;
	public int nextEvoCardId;
	public int nextEvoMoney;
	/// <summary>
	/// Sized at declaration so that an unparsed instance still has eight zero ids, which
	/// CardDataToJson turns into an empty "requiredCards" array.
	/// </summary>
	public int[] requiredCardIdArray = new int[EVOL_MATERIAL_MAX];
	public string[] requiredCardNameArray = new string[EVOL_MATERIAL_MAX];
	public int[] requiredCardAttrArray = new int[EVOL_MATERIAL_MAX];
	public int[] requiredCardRarelityArray = new int[EVOL_MATERIAL_MAX];
	public string smallImg;
	public string middleImg;
	public string bigImg;
	public Texture2D smallTexture;
	public Texture2D middleTexture;
	public Texture2D bigTexture;
	public Texture2D middle2Texture;
	public SkillData answerSkillData;
	public SkillData spSkillData;
	public SkillData[] AwakeSkills;

	public CardData()
	{
	}

	//サーバ・スタンドインは長いキー名で返す
	public bool isShortJsonVersion()
	{
		// Always false; nothing in this class switches key names on it.
		return false;
	}

	/// <summary>
	/// Fields are read one after another, and a missing key goes to whatever the base class's
	/// getters return. The exceptions are compoCostRatio and the skills, which are handled below.
	/// </summary>
	public void json2CardData(JSONObject jsonObject)
	{
		cardId = getJsonIntField(jsonObject, "cardId");
		charaId = getJsonIntField(jsonObject, "charaId");
		baseCharaId = getJsonIntField(jsonObject, "baseCharaId");
		name = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "name"));
		breedName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "breedName"));
		breedNum = getJsonIntField(jsonObject, "breedNum");
		attr = getJsonIntField(jsonObject, "attr");
		rarity = getJsonIntField(jsonObject, "rarity");
		cost = getJsonIntField(jsonObject, "cost");
		race = getJsonIntField(jsonObject, "race");
		evoNow = getJsonIntField(jsonObject, "evoNow");
		evoMax = getJsonIntField(jsonObject, "evoMax");
		maxHealth = getJsonIntField(jsonObject, "maxHealth");
		maxAttack = getJsonIntField(jsonObject, "maxAttack");
		// When "compoCostRatio" is absent, the field keeps its earlier value (0 on a new instance)
		// instead of being reset.
		if (jsonObject.HasField(COMPOCOSTRATIO)) {
			compoCostRatio = getJsonFloatField(jsonObject, COMPOCOSTRATIO);
		}
		price = getJsonIntField(jsonObject, "price");
		awakeProb = getJsonIntField(jsonObject, "awakeProb");
		nextEvoCardId = getJsonIntField(jsonObject, "nextEvoCardId");
		nextEvoMoney = getJsonIntField(jsonObject, "nextEvoMoney");
		JSONObject required = jsonObject.GetField("requiredCards");
		// A missing or non-array "requiredCards" becomes an empty list, so every slot below reads
		// from a null material.
		ArrayList requiredList = (required != null && required.type == JSONObject.Type.ARRAY) ? required.list : new ArrayList();
		// The arrays are reallocated on each parse, so a shorter list read later leaves no stale
		// materials from an earlier call in the trailing slots.
		requiredCardIdArray = new int[EVOL_MATERIAL_MAX];
		requiredCardNameArray = new string[EVOL_MATERIAL_MAX];
		requiredCardAttrArray = new int[EVOL_MATERIAL_MAX];
		requiredCardRarelityArray = new int[EVOL_MATERIAL_MAX];
		// Only the first EVOL_MATERIAL_MAX entries are read. For example, a list of 3 fills slots
		// 0 to 2 from JSON and slots 3 to 7 from null, and a list of 10 drops its last 2 entries.
		for (int i = 0; i < EVOL_MATERIAL_MAX; i++) {
			JSONObject material = (i < requiredList.Count) ? (JSONObject)requiredList[i] : null;
			requiredCardIdArray[i] = getJsonIntField(material, "cardId");
			// The "name" array holds the material's small image name, not its display name.
			requiredCardNameArray[i] = getJsonStrField(material, "smallImg");
			requiredCardAttrArray[i] = getJsonIntField(material, "attr");
			requiredCardRarelityArray[i] = getJsonIntField(material, "rarity");
		}
		smallImg = getJsonStrField(jsonObject, "smallImg");
		middleImg = getJsonStrField(jsonObject, "middleImg");
		bigImg = getJsonStrField(jsonObject, "bigImg");
		// A name registered again under another size type keeps only the latest type.
		Cards.SetImageSize(smallImg, IMAGE_SMALL);
		Cards.SetImageSize(middleImg, IMAGE_MIDDLE);
		Cards.SetImageSize(bigImg, IMAGE_BIG);

		// The answer and special skills are null when their key is missing, is not an object, or
		// the parsed skill fails validateData.
		answerSkillData = json2SkillData(jsonObject, SkillData.ANSWERSKILL_JSON);
		spSkillData = json2SkillData(jsonObject, SkillData.SPECIALSKILL_JSON);
		// Reset first so that a card without awake skills does not keep a list from an earlier
		// parse. Unlike the two skills above, each awake entry is kept without validation, and the
		// array length equals the JSON list length.
		AwakeSkills = null;
		if (jsonObject.HasField(SkillData.AWAKESKILLS_JSON) && jsonObject.GetField(SkillData.AWAKESKILLS_JSON).type == JSONObject.Type.ARRAY) {
			ArrayList list = jsonObject.GetField(SkillData.AWAKESKILLS_JSON).list;
			AwakeSkills = new SkillData[list.Count];
			for (int i = 0; i < list.Count; i++) {
				AwakeSkills[i] = new SkillData();
				AwakeSkills[i].json2Skill((JSONObject)list[i]);
			}
		}
	}

	//マスターデータのJSONは "id" がカードID
	public void json2CardDataWithId(JSONObject jsonObject)
	{
		json2CardData(jsonObject);
		// Runs after the full parse, so any "cardId" value in master JSON is replaced by the "id"
		// key.
		cardId = getJsonIntField(jsonObject, ID);
	}

	//スキルが無い・無効な場合はnull
	private SkillData json2SkillData(JSONObject jsonObject, string key)
	{
		if (!jsonObject.HasField(key) || jsonObject.GetField(key).type != JSONObject.Type.OBJECT) {
			return null;
		}
		SkillData skill = new SkillData();
		skill.json2Skill(jsonObject.GetField(key));
		return skill.validateData() ? skill : null;
	}

	//json2CardDataと同じキーで書き出す
	public JSONObject CardDataToJson()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("cardId", cardId);
		json.AddField("charaId", charaId);
		json.AddField("baseCharaId", baseCharaId);
		// Names are encoded back, the reverse of the conversion applied to them on read.
		json.AddField("name", EncodeUTF8ToUnicode(name));
		json.AddField("breedName", EncodeUTF8ToUnicode(breedName));
		json.AddField("breedNum", breedNum);
		json.AddField("attr", attr);
		json.AddField("rarity", rarity);
		json.AddField("cost", cost);
		json.AddField("race", race);
		json.AddField("evoNow", evoNow);
		json.AddField("evoMax", evoMax);
		json.AddField("maxHealth", maxHealth);
		json.AddField("maxAttack", maxAttack);
		json.AddField("price", price);
		json.AddField("awakeProb", awakeProb);
		json.AddField("nextEvoCardId", nextEvoCardId);
		json.AddField("nextEvoMoney", nextEvoMoney);
		JSONObject required = new JSONObject(JSONObject.Type.ARRAY);
		// Writing stops at the first slot whose id is not positive. For ids 12, 34, 0, 56 the
		// array gets two entries.
		for (int i = 0; i < EVOL_MATERIAL_MAX && requiredCardIdArray[i] > 0; i++) {
			JSONObject material = new JSONObject(JSONObject.Type.OBJECT);
			material.AddField("cardId", requiredCardIdArray[i]);
			material.AddField("smallImg", requiredCardNameArray[i]);
			material.AddField("attr", requiredCardAttrArray[i]);
			material.AddField("rarity", requiredCardRarelityArray[i]);
			required.Add(material);
		}
		json.AddField("requiredCards", required);
		json.AddField("smallImg", smallImg);
		json.AddField("middleImg", middleImg);
		json.AddField("bigImg", bigImg);
		// Null skills are left out, so reading the JSON back yields null again.
		if (answerSkillData != null) {
			json.AddField(SkillData.ANSWERSKILL_JSON, answerSkillData.ToJson());
		}
		if (spSkillData != null) {
			json.AddField(SkillData.SPECIALSKILL_JSON, spSkillData.ToJson());
		}
		// A null AwakeSkills omits the key, so a re-read gives null. An empty array writes an
		// empty list, which re-reads as a length-0 array.
		if (AwakeSkills != null) {
			JSONObject awake = new JSONObject(JSONObject.Type.ARRAY);
			foreach (SkillData skill in AwakeSkills) {
				awake.Add(skill.ToJson());
			}
			json.AddField(SkillData.AWAKESKILLS_JSON, awake);
		}
		return json;
	}

	public string getMiddleImageName()
	{
		return middleImg;
	}

	public string getBigImageName()
	{
		return bigImg;
	}

	//進化素材のカード (CardsLの進化スタンプと同じくrace 1)
	public bool isEvolutionCard()
	{
		// Evolution material cards are recognised only by race, not by any evolution field.
		return race == (int)Consts.CARD_RACE.EVOL;
	}

	public void ReleaseAllTexture()
	{
		Utils.DestroyTexture(ref smallTexture);
		Utils.DestroyTexture(ref middleTexture);
		Utils.DestroyTexture(ref bigTexture);
		Utils.DestroyTexture(ref middle2Texture);
	}

	//画像サイズ種別に応じたテクスチャに設定する
	public void setTextureBySizeType(Texture2D texture, int imageSizeType)
	{
		// An unknown size type has no case, so the texture is not stored anywhere.
		switch (imageSizeType) {
		case IMAGE_SMALL: smallTexture = texture; break;
		case IMAGE_MIDDLE: middleTexture = texture; break;
		case IMAGE_BIG: bigTexture = texture; break;
		case IMAGE_MIDDLE2: middle2Texture = texture; break;
		}
	}

	public void printCardData()
	{
		UnityEngine.Debug.Log("cardId: " + cardId + ", name: " + name + ", attr: " + attr + ", rarity: " + rarity + ", cost: " + cost
			+ ", smallImg: " + smallImg + ", middleImg: " + middleImg + ", bigImg: " + bigImg);
	}

	public override bool validateData()
	{
		// A card counts as loaded only when its id is positive, so a default instance or an id of
		// 0 fails validation.
		return cardId > 0;
	}
}
