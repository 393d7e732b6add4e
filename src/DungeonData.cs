/*
 * Describes one dungeon entry parsed from JSON: id, title, body text, limit-time info, banner
 * image, an optional talk text and image, a day type, and start and end times stored as longs.
 * validateData accepts the entry only when its id is above zero.
 */
using UnityEngine;

public class DungeonData : AbstractData
{
	public const string EVENTDUNGEONIMAGE_PATH = "eventdungeon";

	public int id;

	public string title;

	public string text;

	public int dayType;

	public long startDate;

	public long endDate;

	public string bannerImg;

	public string limitTimeInfo;

	public string talkText;

	public string talkImg;

	public DungeonData()
	{
	}

	public override void json2Data(JSONObject jsonObject)
	{
		id = getJsonIntField(jsonObject, "id");
		title = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "title"));
		text = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "text"));
		limitTimeInfo = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "limitTimeInfo"));
		bannerImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "bannerImg"));
		// talkImg is read only inside the talkText branch. An image without text is therefore
		// ignored, and talkImg keeps its earlier value, null on a fresh instance.
		if (jsonObject.HasField("talkText"))
		{
			talkText = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "talkText"));
			if (jsonObject.HasField("talkImg"))
			{
				talkImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "talkImg"));
			}
		}
		dayType = getJsonIntField(jsonObject, "dayType");
		startDate = getJsonLongField(jsonObject, "startDate");
		endDate = getJsonLongField(jsonObject, "endDate");
	}

	public void printData()
	{
		Debug.Log("id: " + id + ", title: " + title + ", startDate: " + startDate + ", endDate: " + endDate + ",limitTimeInfo:" + limitTimeInfo);
	}

	public override bool validateData()
	{
		// Zero or a negative id fails, so an entry with id 0 is rejected.
		if (id > 0)
		{
			return true;
		}
		return false;
	}
}
