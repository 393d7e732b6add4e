/// <summary>
/// One field of a request body.
/// </summary>
public class PostData
{
	public string key;
	public object value;

	public PostData()
	{
	}

	public PostData(string key, object value)
	{
		this.key = key;
		this.value = value;
	}
}
