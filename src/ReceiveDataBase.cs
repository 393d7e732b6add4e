/// <summary>
/// Defines the single hook each received payload type implements to fill itself from a JSON object.
/// </summary>
public abstract class ReceiveDataBase
{
	public abstract void Deserialize( JSONObject jsonObj );
}
