/// <summary>
/// Writes the genre number held in its data object, then the base adds room, routing and
/// packet-type fields.
/// </summary>
public class RaidGenreSelectModel : RaidModelBase
{
	public RaidGenreSelectData data = new RaidGenreSelectData();

	public RaidGenreSelectModel()
	{
	}

	public override string Serialize(JSONObject obj)
	{
		if (obj == null)
		{
			obj = new JSONObject(JSONObject.Type.OBJECT);
		}

		obj.AddField(PKT_K_GENRE_NO, data.genreNo);

		return base.Serialize(obj);
	}
}
