/// <summary>
/// Sends the genre selection list: each Selector is serialized to its own object and added to one
/// container under the user-list key, which RaidInitData reads back.
/// </summary>
public class RaidInitModel : RaidModelBase
{
	public RaidInitData data = new RaidInitData();

	public RaidInitModel()
	{
	}

	public override string Serialize(JSONObject obj)
	{
		if (obj == null)
		{
			obj = new JSONObject(JSONObject.Type.OBJECT);
		}

		// ジャンル選択リストをシリアライズ
		JSONObject list = new JSONObject(JSONObject.Type.OBJECT);
		foreach (RaidInitData.Selector selector in data.genreSelectList)
		{
			list.Add(selector.Serialize());
		}
		obj.AddField(PKT_K_USER_LIST, list);

		return base.Serialize(obj);
	}
}
