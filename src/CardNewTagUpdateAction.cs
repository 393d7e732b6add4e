/*
 * Calls the card newupdate endpoint and passes the result code, together with the returned
 * UserCard entries, to NetworkRequestManager. A negative result is reported with an empty list
 * instead of parsed cards, so the receiver never gets null.
 */
using UnityEngine;
using System.Collections;

//Removes new tags from collection views
public class CardNewTagUpdateAction : AbstractNetworkAction {

	public int stageId;

    public void request2Server() {
        url = HOST + "/card/newupdate";
        Debug.Log("request2Server url : " + url);

        openConnection();
    }
    
    protected override void doAction(string rawDecryptedData) {
        JSONObject jsonObject = decrypt2JSON (rawDecryptedData);
        
        int result = (int)jsonObject.GetField (RESULTDATA).n;

        if (result < 0)
        {
            NetworkRequestManager.GetInstance().recieveCardNewTagUpdate(result, new ArrayList());
            return;
        }

        ArrayList cardArray = JsonManager.parseJson ("UserCard", jsonObject);

        NetworkRequestManager.GetInstance().recieveCardNewTagUpdate(result, cardArray);
       
    }
    
}
