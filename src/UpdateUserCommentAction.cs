/// <summary>
/// Saves the user's appeal comment and reports one result code to NetworkRequestManager. A negative
/// primary result is reported first; otherwise a negative secondary result, when present, is
/// reported instead. If neither is negative the primary result is reported, so a non-negative
/// secondary value is never passed on.
/// </summary>
public class UpdateUserCommentAction : AbstractNetworkAction
{
	public UpdateUserCommentAction() : base()
	{
	}

	public void request2Server()
	{
        url = AbstractNetworkAction.HOST + "/userappealcomment/setappealcomment";
		openConnection();
	}
	
	protected override void doAction( string rawDecryptedData )
	{
		JSONObject dataJSON = decrypt2JSON(rawDecryptedData);
        int result	= (int)dataJSON.GetField( AbstractNetworkAction.RESULTDATA ).n;

            if ( result < 0 )
            {
				NetworkRequestManager.GetInstance().recieveUserCommentUpdate( result );
                return;
            }
        
        if(dataJSON.HasField(SECONDARY_RESULTDATA))
        {
            int result2	= (int)dataJSON.GetField( SECONDARY_RESULTDATA ).n;
            
            if ( result2 < 0 )
            {
                NetworkRequestManager.GetInstance().recieveUserCommentUpdate( result2 );
                return;
            }
        }
		
        NetworkRequestManager.GetInstance().recieveUserCommentUpdate( result );
	}
}
