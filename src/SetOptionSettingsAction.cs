/// <summary>
/// Saves option flags through the parental password endpoint and reports a result code to
/// NetworkRequestManager. Only a negative primary result is replaced by the secondary result, and
/// only when one is present; a zero or positive primary result is reported as it stands, ignoring
/// any secondary value.
/// </summary>
public class SetOptionSettingsAction : AbstractNetworkAction
{
	public SetOptionSettingsAction() : base()
	{
	}

	public void request2Server()
	{
        url = AbstractNetworkAction.HOST + "/parentalpassword/setoptionflags";
		openConnection();
	}
	
	protected override void doAction( string rawDecryptedData )
	{
        JSONObject dataJSON = decrypt2JSON(rawDecryptedData);
        int result = (int)dataJSON.GetField(AbstractNetworkAction.RESULTDATA).n;

        if (result < 0)
        {
            if (dataJSON.HasField(SECONDARY_RESULTDATA))
            {
                int result2 = (int)dataJSON.GetField(SECONDARY_RESULTDATA).n;
                NetworkRequestManager.GetInstance().recieveSetOptionSettings(result2);
            }
            else
            {
                NetworkRequestManager.GetInstance().recieveSetOptionSettings(result);
            }
        }
        else
        {
            NetworkRequestManager.GetInstance().recieveSetOptionSettings(result);
        }
	}
}
