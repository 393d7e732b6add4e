/// <summary>
/// Reads the selected genre number from a packet, with zero when the key is absent.
/// </summary>
public class RaidGenreSelectData : ReceiveDataBase
{
	public int genreNo;

	public RaidGenreSelectData()
	{
	}

	public override void Deserialize(JSONObject jsonObj)
	{
		genreNo = jsonObj.GetInt(WebSocketBase.PKT_K_GENRE_NO, 0);
	}
}
