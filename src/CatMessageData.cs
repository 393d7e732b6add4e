//ねこのメッセージ (空でない先頭から順に表示される)
public class CatMessageData : AbstractData
{
	/// <summary>
	/// The size of the message array; entries past this count are never read.
	/// </summary>
	public const int MSG_MAX = 10;

	public string[] msg = new string[MSG_MAX];

	public CatMessageData()
	{
	}

	//"msg" の配列を先頭から最大MSG_MAX件
	public override void json2Data(JSONObject jsonObject)
	{
		// Reset before the checks, so a missing or non-array "msg" leaves all ten entries null.
		msg = new string[MSG_MAX];
		JSONObject list = jsonObject.GetField("msg");
		if (list == null || list.type != JSONObject.Type.ARRAY) {
			return;
		}
		// For example, 12 messages keep only the first 10.
		for (int i = 0; i < list.list.Count && i < MSG_MAX; i++) {
			msg[i] = convertJSONUnicode2UTF8WithoutEncoding(((JSONObject)list.list[i]).str);
		}
	}
}
