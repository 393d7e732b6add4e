/// <summary>
/// Shared values of the server replies: a result below SERVER_RESPONSE_STATUS_OK is an error.
/// </summary>
public class Definitions
{
	public const int SERVER_RESPONSE_STATUS_OK = 0;
}
