/*
 * Turns one named field of a server JSON response into an ArrayList of parsed objects, chosen by
 * kind. parseJson handles four kinds with special shapes itself. Every other kind goes through
 * parseItem, one object per array element, and only objects whose validateData passes are kept.
 * The generic overload casts each entry to T, so it only works for kinds whose entries are all
 * AbstractData; UserDecks and helpinfo lists also hold an int or a string, and that cast would
 * throw.
 */
using System.Collections;
using System.Collections.Generic;

//サーバ応答の表 (応答の kind フィールド) を、呼び出し側がキャストするデータクラスのリストにする
public class JsonManager
{
	//フィールドが無ければ空のリスト。配列なら要素ごと、オブジェクトなら1件として読む
	public static ArrayList parseJson(string kind, JSONObject jsonObject)
	{
		ArrayList result = new ArrayList();
		// A null response or a missing field gives the same empty list as a JSON null.
		JSONObject field = (jsonObject != null && jsonObject.HasField(kind)) ? jsonObject.GetField(kind) : null;
		if (field == null || field.type == JSONObject.Type.NULL) {
			return result;
		}
		switch (kind) {
		case "QuestStep":
			//ステップの配列全体で1件
			QuestStepData questStepData = new QuestStepData();
			if (field.type == JSONObject.Type.ARRAY) {
				questStepData.json2Step(field);
			}
			result.Add(questStepData);
			return result;
		case "BattleEnemies":
			//敵の配列で1バトル。配列の配列ならバトルごと
			bool nested = field.type == JSONObject.Type.ARRAY && field.list.Count > 0 && ((JSONObject)field.list[0]).type == JSONObject.Type.ARRAY;
			foreach (JSONObject battleJson in (nested ? field.list : new ArrayList { field })) {
				BattleEnemyData battleEnemyData = new BattleEnemyData();
				battleEnemyData.json2Data(battleJson);
				result.Add(battleEnemyData);
			}
			return result;
		case "UserDecks":
			//[メインデッキ番号(1から), [カード...], [カード...], ...]
			foreach (JSONObject item in items(field)) {
				// Numbers become int (item.n truncated) and arrays become UserDeckData[]; any
				// other element type is skipped, and server order is kept.
				if (item.type == JSONObject.Type.NUMBER) {
					result.Add((int)item.n);
				} else if (item.type == JSONObject.Type.ARRAY) {
					result.Add(parseUserDeck(item));
				}
			}
			return result;
		case "helpinfo":
			//[助っ人のバージョン, [助っ人...]]
			foreach (JSONObject item in items(field)) {
				// Strings are added as-is and arrays become HelperData[]; other element types are
				// skipped.
				if (item.type == JSONObject.Type.STRING) {
					result.Add(item.str);
				} else if (item.type == JSONObject.Type.ARRAY) {
					result.Add(parseHelpers(item));
				}
			}
			return result;
		}
		foreach (JSONObject item in items(field)) {
			AbstractData data = parseItem(kind, item);
			// parseItem returns null for an unknown kind, so that kind gives an empty list and
			// logs one error per element.
			if (data != null && data.validateData()) {
				result.Add(data);
			}
		}
		return result;
	}

	public static List<T> parseJson<T>(string kind, JSONObject jsonObject) where T : AbstractData
	{
		List<T> result = new List<T>();
		foreach (object data in parseJson(kind, jsonObject)) {
			result.Add((T)data);
		}
		return result;
	}

	private static ArrayList items(JSONObject field)
	{
		// A lone object is wrapped so callers can loop over one element.
		return (field.type == JSONObject.Type.ARRAY) ? field.list : new ArrayList { field };
	}

	private static AbstractData parseItem(string kind, JSONObject item)
	{
		switch (kind) {
		case "Quiz": QuizData quiz = new QuizData(); quiz.json2Quiz(item); return quiz;
		case "UserDeck": UserDeckData userDeck = new UserDeckData(); userDeck.json2UserDeck(item); return userDeck;
		case "UserCard": UserCardData userCard = new UserCardData(); userCard.json2UserCard(item); return userCard;
		case "GachaUserCard": GachaUserCardData gachaUserCard = new GachaUserCardData(); gachaUserCard.json2GachaUserCardData(item); return gachaUserCard;
		case "UserStatus": UserStatusData userStatus = new UserStatusData(); userStatus.json2User(item); return userStatus;
		case "Gacha": GachaData gacha = new GachaData(); gacha.json2Gacha(item); return gacha;
		case "Enemies": EnemyData enemy = new EnemyData(); enemy.json2Card(item); return enemy;
		case "State": PresentAcceptData presentAccept = new PresentAcceptData(); presentAccept.json2PresentAccept(item); return presentAccept;
		case "Present": PresentData present = new PresentData(); present.json2Present(item); return present;
		// These kinds share the base json2Data parse; the ones above use their own parse methods.
		case "World": return json2Data(new WorldData(), item);
		case "Area": return json2Data(new AreaData(), item);
		case "Stage": return json2Data(new StageData(), item);
		case "CatMsgs": return json2Data(new CatMessageData(), item);
		case "Quest": return json2Data(new QuestData(), item);
		case "dungeon": return json2Data(new DungeonData(), item);
		case "banner": return json2Data(new BannerData(), item);
		}
		UnityEngine.Debug.LogError("JsonManager.parseJson: unknown kind " + kind);
		return null;
	}

	private static AbstractData json2Data(AbstractData data, JSONObject item)
	{
		data.json2Data(item);
		return data;
	}

	private static UserDeckData[] parseUserDeck(JSONObject deckJson)
	{
		List<UserDeckData> deck = new List<UserDeckData>();
		foreach (JSONObject cardJson in deckJson.list) {
			UserDeckData card = new UserDeckData();
			card.json2UserDeck(cardJson);
			// Cards that fail validateData are dropped, so the result can be shorter than the JSON
			// array.
			if (card.validateData()) {
				deck.Add(card);
			}
		}
		return deck.ToArray();
	}

	//{status: FriendData, leaderCard: UserDeckData, expireTime: 秒 (無ければ-1)}
	private static HelperData[] parseHelpers(JSONObject helpersJson)
	{
		List<HelperData> helpers = new List<HelperData>();
		foreach (JSONObject helperJson in helpersJson.list) {
			HelperData helper = new HelperData();
			// status and leaderCard are always created, so a missing field leaves default objects
			// rather than null.
			helper.status = new FriendData();
			if (helperJson.HasField("status")) {
				helper.status.json2Data(helperJson.GetField("status"));
			}
			helper.leaderCard = new UserDeckData();
			if (helperJson.HasField("leaderCard")) {
				helper.leaderCard.json2UserDeck(helperJson.GetField("leaderCard"));
			}
			// expireTime is truncated to int.
			helper.expireTime = helperJson.HasField("expireTime") ? (int)helperJson.GetField("expireTime").n : -1;
			helpers.Add(helper);
		}
		return helpers.ToArray();
	}
}
