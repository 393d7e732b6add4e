/// <summary>
/// Sets the stopper flag through the parental password endpoint and reports the primary result
/// through recieveSetOptionSettings, the callback shared with option settings.
/// </summary>
public class SetStopperFlagAction : AbstractNetworkAction
{
	public SetStopperFlagAction() : base()
	{
	}

	public void request2Server()
	{
        url = AbstractNetworkAction.HOST + "/parentalpassword/setstopperflag";
		openConnection();
	}
	
	protected override void doAction( string rawDecryptedData )
	{
        JSONObject dataJSON = decrypt2JSON(rawDecryptedData);
	    int result = (int)dataJSON.GetField(AbstractNetworkAction.RESULTDATA).n;
	    NetworkRequestManager.GetInstance().recieveSetOptionSettings(result);
	}
}
