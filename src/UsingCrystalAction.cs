/// <summary>
/// Spends crystals on the action posted as actionId, one of continue, box extend or heal per the
/// ACTION constants. A negative primary result is reported with a null status, using the secondary
/// result instead when present. On success the first parsed UserStatus entry is passed on, so the
/// response must contain at least one.
/// </summary>
public class UsingCrystalAction : AbstractNetworkAction
{
	public const string POSTDATA_CRYSTALUSING_ACTION	= "actionId";
	public const int ACTION_CONTINUE  = 1;
	public const int ACTION_BOXEXTEND = 2;
	public const int ACTION_HEAL      = 3;
	
	public UsingCrystalAction() : base(){}

	public void request2Server()
	{
        url = AbstractNetworkAction.HOST + "/item/use";
		openConnection();
	}
	
	protected override void doAction( string rawDecryptedData )
	{
        JSONObject dataJSON = decrypt2JSON(rawDecryptedData);
		int result	= (int)dataJSON.GetField( AbstractNetworkAction.RESULTDATA ).n;
		
		if ( result < 0 )
		{
			if(dataJSON.HasField( SECONDARY_RESULTDATA ))
			{
				int result2 = (int)dataJSON.GetField( SECONDARY_RESULTDATA ).n;
				NetworkRequestManager.GetInstance().recieveUsingCrystal( result2, null );
			}
			else
			{
				NetworkRequestManager.GetInstance().recieveUsingCrystal( result, null );
			}
			return;
		}

		System.Collections.ArrayList userStatusList = JsonManager.parseJson( "UserStatus", dataJSON );

		NetworkRequestManager.GetInstance().recieveUsingCrystal( result, (UserStatusData)userStatusList[0] );
	}
}
