/*
 * Sends a deck change and parses the server's resulting decks, each an array of user card ids,
 * along with the main deck number, then reports them with a result code to NetworkRequestManager.
 * The RESULT2 constants name the secondary error codes.
 */
using System.Collections.Generic;

public class UserDeckChangeAction : AbstractNetworkAction
{
	public const string POSTDATA_USERDECKCHANGE	= "udc";
	
	public const int	RESULT2_ERROR_NOT_EXIST_USERCARDID  	=	-1;
	public const int	RESULT2_ERROR_SELL_OWNER_DIFFERENT   =   -2;
	public const int	RESULT2_ERROR_DECK_OVER_REQUEST      =   -3;
	public const int	RESULT2_ERROR_NOT_UNIQUE_USERCARDID =   -4;

    public NetworkRequestManager.UserDeckChangeErrorDelegate userDeckChangeErrorDelegate;
	
	public UserDeckChangeAction() : base(){}

	public void request2Server()
	{
        url = AbstractNetworkAction.HOST + "/deck/deckupdate";
		openConnection();
	}
		
	protected override void doAction( string rawDecryptedData )
	{
        JSONObject dataJSON = decrypt2JSON(rawDecryptedData);

		List<int[]> deckList = new List<int[]>();
		// Decks are added in the order the UserDeck list gives them, and this parsing happens
		// before the result is examined.
		foreach(JSONObject deckData in dataJSON.GetField( "UserDeck" ).list)
		{
			int deckNo	= deckData.GetInt("deckNo",0) - 1;
			List<int> singleDeck = new List<int>();
			// Probes card1 to cardN, N being the number of keys; for keys deckNo, card1 and card2
			// that is card1 to card3, where missing or non-positive ids are skipped.
			for ( int j = 1; j < deckData.keys.Count + 1 ; j++ )
			{
				int userCardId	= deckData.GetInt("card" + j, 0);
				if ( userCardId > 0 )
					singleDeck.Add( userCardId );
			}
			deckList.Add( singleDeck.ToArray() );
		}

		int mainDeckIndex = dataJSON.GetInt("mainDeckNo",0);
		
		if (dataJSON.HasField(AbstractNetworkAction.RESULTDATA))
		{
			int result		= (int)dataJSON.GetField( AbstractNetworkAction.RESULTDATA ).n;
			// Any positive result is normalized to 1; otherwise the secondary result is preferred,
			// and a missing result reports RESULT_DATAERROR.
			if ( result > 0 )
			{
				NetworkRequestManager.GetInstance().recieveUserDeckChange( 1, deckList.ToArray(), mainDeckIndex );
			}
			else if ( dataJSON.HasField( SECONDARY_RESULTDATA ) )
			{
				int result2			= (int)dataJSON.GetField( SECONDARY_RESULTDATA ).n;
				NetworkRequestManager.GetInstance().recieveUserDeckChange( result2, deckList.ToArray(), mainDeckIndex );
			}
            else
            {
                NetworkRequestManager.GetInstance().recieveUserDeckChange( result, deckList.ToArray(), mainDeckIndex );
            }
		}
		else
		{
			NetworkRequestManager.GetInstance().recieveUserDeckChange( AbstractNetworkAction.RESULT_DATAERROR, deckList.ToArray(), mainDeckIndex );
		}
	}
}
