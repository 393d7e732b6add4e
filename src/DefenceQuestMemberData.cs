/*
 * Describes one quest member card by id, image name and attribute, read from the JSON keys
 * "cardId", "img" and "attr".
 */
using UnityEngine;

public class DefenceQuestMemberData : AbstractData
{
	/// <summary>
	/// Json2Data leaves this texture field untouched.
	/// </summary>
	public Texture2D image;

	public int cardID;

	public string imageName;

	public int cardAttr;

	public DefenceQuestMemberData()
	{
	}

	public void Json2Data(JSONObject jsonObject)
	{
		cardID = getJsonIntField(jsonObject, "cardId");
		imageName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "img"));
		cardAttr = getJsonIntField(jsonObject, "attr");
	}

	public void PrintData()
	{
		Debug.Log(string.Empty);
	}

	public override bool validateData()
	{
		return true;
	}
}
