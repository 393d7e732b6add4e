/// <summary>
/// Sends a greeting to friends through the user greeting endpoint, with friend ids posted under
/// friendIdList, then reads the secondary result and the total greeting points and passes both to
/// NetworkRequestManager.
/// </summary>
public class SendGreetingAction : AbstractNetworkAction
{
	public const string POSTDATA_FRIENDIDLIST = "friendIdList";
	
	public SendGreetingAction() : base()
	{
	}

	public void request2Server()
	{
        url = AbstractNetworkAction.HOST + "/usergreeting/setgreeting";
		openConnection();
	}
	
	protected override void doAction( string rawDecryptedData )
	{
		JSONObject dataJSON = decrypt2JSON(rawDecryptedData);
		
		int result			= (int)dataJSON.GetField( AbstractNetworkAction.SECONDARY_RESULTDATA ).n;
		int totalGreetPoint	= (int)dataJSON.GetField( "pointTotal" ).n;
		
		NetworkRequestManager.GetInstance().recieveSendGreeting( result, totalGreetPoint );
	}
}
