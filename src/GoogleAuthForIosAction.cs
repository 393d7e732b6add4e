/*
 * Google sign-in through the iOS endpoint. It follows the same steps as the Android-side auth: on
 * failure it reports the secondary result if present, otherwise the primary one. On success it
 * stores the guest token, user id and network hash and saves PlayerPrefs. It then calls the iOS
 * receiver with the Google user, whose type is set to 4 before parsing.
 */
using UnityEngine;

public class GoogleAuthForIosAction : AbstractNetworkAction
{
    public void request2Server()
    {
        this.url = HOST + "/register/authgoogleforios";
        this.openConnection();
    }
    
    protected override void doAction(string rawDecryptedData)
    {
        JSONObject jo = this.decrypt2JSON(rawDecryptedData);
        
        int result = (int)jo.GetField(RESULTDATA).n;
        if (result < 0)
        {
            // A secondary result, when sent, replaces the primary one in the failure report.
            if (jo.HasField(SECONDARY_RESULTDATA))
            {
                int result2 = (int)jo.GetField(SECONDARY_RESULTDATA).n;
                NetworkRequestManager.GetInstance().receiveGoogleAuthForIosDelegate(result2, null);
            }
            else
            {
                NetworkRequestManager.GetInstance().receiveGoogleAuthForIosDelegate(result, null);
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
        
        // The new hash is persisted in CryptoPrefs and becomes this action's key.
        JSONObject nHashField = jo.GetField(NETWORKHASH);
        if (nHashField != null)
        {
            Debug.Log("nHashField received");
            CryptoPrefs.SetString(NETWORKHASH, nHashField.str);
            this.sKy = nHashField.str;
        }
        
        // Writes the stored token to disk.
        PlayerPrefs.Save();
        
        AdvancedUserData googleUser = null;
        if (jo.HasField("GoogleUser"))
        {
            googleUser = new AdvancedUserData();
            googleUser.type = 4;
            googleUser.json2Data(jo.GetField("GoogleUser"));
        }
        
        NetworkRequestManager.GetInstance().receiveGoogleAuthForIosDelegate(result, googleUser);
    }
}
