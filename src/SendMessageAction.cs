/// <summary>
/// Posts a message to a friend's board through the user board endpoint, using the friendId and
/// message post fields. The response's secondary result is reported to NetworkRequestManager
/// whenever it is present, otherwise the primary result. This holds whether the primary result is
/// negative or not, so callers receive a single code.
/// </summary>
public class SendMessageAction : AbstractNetworkAction
{
	public const string POSTDATA_FRIENDIDLIST	= "friendId";
	public const string POSTDATA_MESSAGE		= "message";
	
	public SendMessageAction() : base()
	{
	}

	public void request2Server()
	{
        url = AbstractNetworkAction.HOST + "/Userboard/setusermessage";
		openConnection();
	}
	
	protected override void doAction( string rawDecryptedData )
	{
		JSONObject dataJSON = decrypt2JSON(rawDecryptedData);
		int result = (int)dataJSON.GetField( AbstractNetworkAction.RESULTDATA ).n;
		
		if (result < 0)
		{
			if(dataJSON.HasField( SECONDARY_RESULTDATA ))
			{
				int result2 = (int)dataJSON.GetField( SECONDARY_RESULTDATA ).n;
				NetworkRequestManager.GetInstance().recieveSendMessage( result2 );
			}
			else
			{
				NetworkRequestManager.GetInstance().recieveSendMessage( result );
			}
		}
		else
		{
			if(dataJSON.HasField( SECONDARY_RESULTDATA ))
			{
				int result2 = (int)dataJSON.GetField( SECONDARY_RESULTDATA ).n;
				NetworkRequestManager.GetInstance().recieveSendMessage( result2 );
			}
			else
			{
				NetworkRequestManager.GetInstance().recieveSendMessage( result );
			}
		}
	}
}
