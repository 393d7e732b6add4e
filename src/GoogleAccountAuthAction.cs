/*
 * Signs in with a Google account. On failure it reports the secondary result if there is one,
 * otherwise the primary result, with no user. On success it stores the guest token in PlayerPrefs
 * and the network hash in CryptoPrefs and sets the user id. It saves PlayerPrefs, then reports any
 * Google user data with its type set to 4.
 */
using UnityEngine;

public class GoogleAccountAuthAction : AbstractNetworkAction
{
    public void request2Server()
    {
        this.url = HOST + "/register/authgoogle";
        this.openConnection();
    }
    
    protected override void doAction(string rawDecryptedData)
    {
        JSONObject jo = this.decrypt2JSON(rawDecryptedData);
        
        int result = (int)jo.GetField(RESULTDATA).n;
        if (result < 0)
        {
            // The more specific secondary result takes precedence over the primary one when
            // reporting a failure.
            if (jo.HasField(SECONDARY_RESULTDATA))
            {
                int result2 = (int)jo.GetField(SECONDARY_RESULTDATA).n;
                NetworkRequestManager.GetInstance().recieveAuthQuizAccount(result2, null);
            }
            else
            {
                NetworkRequestManager.GetInstance().recieveAuthQuizAccount(result, null);
            }
            return;
        }
        
        JSONObject tokenField = jo.GetField(GUESTUSERTOKEN);
        if (tokenField != null)
        {
            Debug.Log("tokenField received");
            PlayerPrefs.SetString(GUESTUSERTOKEN, tokenField.str);
        }
        
        JSONObject userIdField = jo.GetField(USERID);
        if (userIdField != null)
        {
            Debug.Log("userIdField: " + (int)(userIdField.n));
            userId = (int)(userIdField.n);
        }
        
        JSONObject nHashField = jo.GetField(NETWORKHASH);
        if (nHashField != null)
        {
            Debug.Log("nHashField received");
            CryptoPrefs.SetString(NETWORKHASH, nHashField.str);
            // Also used as this action's key, so later encryption here uses the new hash.
            this.sKy = nHashField.str;
        }
        
        // Writes the token to disk.
        PlayerPrefs.Save();
        
        AdvancedUserData googleUser = null;
        if (jo.HasField("GoogleUser"))
        {
            googleUser = new AdvancedUserData();
            // The type is set before parsing.
            googleUser.type = 4;
            googleUser.json2Data(jo.GetField("GoogleUser"));
        }
        
        NetworkRequestManager.GetInstance().recieveAuthQuizAccount(result, googleUser);
    }
}
