/*
 * Holds one area of the world map as read from a JSON reply. It also keeps the boss reward card,
 * when the reply carries one, and a background texture that is set later through setTexture.
 */
using UnityEngine;

//エリアデータ
[System.Serializable]
public class AreaData : AbstractData
{
	public int id;
	public int worldId;
	public string name;
	public int prevArea;
	public int cardId;
	public int crystal;
	public int state;	//Consts.PROGRESS
	public string imgName;
	public float x;
	public float y;
	public float guildX;
	public float guildY;
	public bool effEnable;
	//ボスを倒すと得られるカード
	public CardData rewardCard;

	/// <summary>
	/// Not read from JSON; only setTexture fills it, and getTexture hands it back as the Texture
	/// base type.
	/// </summary>
	private Texture2D texture;

	public AreaData()
	{
	}

	public override void json2Data(JSONObject jsonObject)
	{
		id = getJsonIntField(jsonObject, "id");
		worldId = getJsonIntField(jsonObject, "worldId");
		name = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "name"));
		prevArea = getJsonIntField(jsonObject, "prevArea");
		cardId = getJsonIntField(jsonObject, "cardId");
		crystal = getJsonIntField(jsonObject, "crystal");
		state = getJsonIntField(jsonObject, "state");
		imgName = getJsonStrField(jsonObject, "imgName");
		x = getJsonFloatField(jsonObject, "x");
		y = getJsonFloatField(jsonObject, "y");
		guildX = getJsonFloatField(jsonObject, "guildX");
		guildY = getJsonFloatField(jsonObject, "guildY");
		effEnable = getJsonBoolField(jsonObject, "effEnable");
		// Reset first, so a reused object never keeps an earlier reward. A rewardCard that is
		// missing or not a JSON object leaves it null, and AreaClearEvent then shows no card.
		rewardCard = null;
		if (jsonObject.HasField("rewardCard") && jsonObject.GetField("rewardCard").type == JSONObject.Type.OBJECT) {
			rewardCard = new CardData();
			rewardCard.json2CardDataWithId(jsonObject.GetField("rewardCard"));
		}
	}

	//背景画像
	public Texture getTexture()
	{
		return texture;
	}

	public void setTexture(Texture2D texture)
	{
		this.texture = texture;
	}

	/// <summary>
	/// An area counts as valid only when its id is positive.
	/// </summary>
	public override bool validateData()
	{
		return id > 0;
	}
}
