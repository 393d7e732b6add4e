/// <summary>
/// Sets the parental password flag on the server and reports the primary result through the same
/// recieveSetOptionSettings callback used for option settings.
/// </summary>
public class SetParentalPassFlagAction : AbstractNetworkAction
{
	public SetParentalPassFlagAction() : base()
	{
	}

	public void request2Server()
	{
        url = AbstractNetworkAction.HOST + "/parentalpassword/setparentalpassflag";
		openConnection();
	}
	
	protected override void doAction( string rawDecryptedData )
	{
       JSONObject dataJSON = decrypt2JSON(rawDecryptedData);
	   int result = (int)dataJSON.GetField(AbstractNetworkAction.RESULTDATA).n;
	   NetworkRequestManager.GetInstance().recieveSetOptionSettings(result);
	}
}
