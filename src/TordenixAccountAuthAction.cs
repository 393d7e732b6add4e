/*
 * Authenticates the account through one of two endpoints and stores what the reply returns for
 * later requests. request2Server and request2ServerForApp differ only in the path, and both
 * replies go through the same doAction. On success doAction saves the guest token in PlayerPrefs,
 * the network hash in CryptoPrefs and in the sKy field, and mid in the mId field. It then calls
 * recieveAuthQuizAccount with null as the data object.
 */
using System;
using UnityEngine;

/// <summary>
/// アカウント認証アクション
/// </summary>
public class TordenixAccountAuthAction : AbstractNetworkAction
{

    /// <summary>
    /// Rs はじめ
    /// </summary>
    public void request2Server()
    {
        url = HOST + "/register/authmoyo";
		
        openConnection();
    }

	/// <summary>
	/// はじめApp専用-
	/// </summary>
	public void request2ServerForApp()
	{
		url = HOST + "/register/authios";
		
		openConnection();
	}

    /// <summary>
    /// Http get message to obj
    /// </summary>
    /// <param name="rawDecryptedData">rawDecryptedData</param>
    protected override void doAction(string rawDecryptedData)
    {
        JSONObject jsonObject = decrypt2JSON(rawDecryptedData);
        int result = (int)jsonObject.GetField(RESULTDATA).n;
        // downUrl is applied to the platform before the status is checked, so it takes effect even
        // when authentication fails.
        String downUrl = jsonObject.HasField("downUrl") ? jsonObject.GetField("downUrl").str : null;
        
        if(downUrl != null)
        {
        	Singleton<Platform>.Instance.setAppURL(downUrl);
        }
        
        Debug.Log("!!!!!!!!!!TordenixAccountAuthAction.result = " + result);
        if (result < 0)
        {
			Debug.Log("!!!TordenixAccountAuthAction result: " + result);
			// On failure the secondary status, when present, replaces the result; either way the
			// receiver gets null and nothing is stored.
			if (jsonObject.HasField(SECONDARY_RESULTDATA))
            {
                int secondaryResultStatus = (int)jsonObject.GetField (SECONDARY_RESULTDATA).n;
                result = secondaryResultStatus;
            }else{
				Debug.LogError(string.Format("!!!jsonObject Dont Have key:{0}",SECONDARY_RESULTDATA));
			}

			NetworkRequestManager.GetInstance().recieveAuthQuizAccount(result, null);
            return;
        }
        
        // Each missing field here only logs an error and leaves the stored value unchanged.
        if ( jsonObject.HasField (GUESTUSERTOKEN))
        {
			JSONObject tokenField = jsonObject.GetField (GUESTUSERTOKEN);
			if (tokenField != null ){
				Debug.Log ("tokenField received");
				PlayerPrefs.SetString (GUESTUSERTOKEN, tokenField.str);
				PlayerPrefs.Save ();
			}
        }else {
			Debug.LogError(string.Format("!!!jsonObject Dont Have key:{0}",GUESTUSERTOKEN));
		}
        
        if ( jsonObject.HasField ("mid")) {
            JSONObject mIdField = jsonObject.GetField ("mid");
            if (mIdField != null) {
                Debug.Log("mIdField: " + (int)mIdField.n);
                mId = (int)mIdField.n;
            }
        }else {
			Debug.LogError(string.Format("!!!jsonObject Dont Have key:{0}","mid"));
		}
        
        // userType and the server version are only logged; nothing stores them.
        if ( jsonObject.HasField ("userType")) {
			JSONObject userTypeField = jsonObject.GetField ("userType");
			if (userTypeField != null ){
				Debug.Log ("userTypeField: " + (int)userTypeField.n);
			}
        }else {
			Debug.LogError(string.Format("!!!jsonObject Dont Have key:{0}","userType"));
		}
        
        if ( jsonObject.HasField (SERVER_VERSION )) {
			JSONObject versioneField = jsonObject.GetField (SERVER_VERSION);
			if (versioneField != null ){
				Debug.Log ("versioneField: " + (int)versioneField.n);
			}
        }else {
			Debug.LogError(string.Format("!!!jsonObject Dont Have key:{0}",SERVER_VERSION));
		}
		

        // The network hash is read without HasField and stored only when GetField returns an
        // object; sKy gets the same string.
        JSONObject nHashField = jsonObject.GetField (NETWORKHASH);
        if (nHashField != null) {
            Debug.Log("nHashField received");
            CryptoPrefs.SetString (NETWORKHASH, nHashField.str);
            sKy = nHashField.str;
            CryptoPrefs.Save ();
        }
        
        // Success also passes null as the second argument.
        NetworkRequestManager.GetInstance().recieveAuthQuizAccount(result, null);
    }
}
