/*
 * Fetches the user's card list, parses the UserCard entries and hands them to
 * NetworkRequestManager.
 */
using System;
using System.Collections;
using UnityEngine;

public class UserCardListAction : AbstractNetworkAction
{
    public UserCardListAction()
        : base()
    {
    }

    public void request2Server()
    {
        url = AbstractNetworkAction.HOST + "/card/usercardlist";
        openConnection();
    }

    protected override void doAction(string rawDecryptedData)
    {
       JSONObject dataJSON = decrypt2JSON(rawDecryptedData);
        int result = (int)dataJSON.GetField(AbstractNetworkAction.RESULTDATA).n;
        
        // A negative result is passed on with a null list, so receivers must handle null.
        if ( result < 0 )
        {
            NetworkRequestManager.GetInstance().recieveUserCardList( result, null );
            return;
		}

		ArrayList userCardDataList = JsonManager.parseJson( "UserCard", dataJSON );
		Debug.Log("userCardDataList: " + userCardDataList.Count );

		NetworkRequestManager.GetInstance().recieveUserCardList( result, userCardDataList );
		// Runs after the receiver, so any preferences it changed are written to disk.
		PlayerPrefs.Save();
    }
}
