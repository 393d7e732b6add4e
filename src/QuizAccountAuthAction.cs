/*
 * Authenticates a quiz account. On a negative result it reports the secondary result if one is
 * present. Otherwise it stores the returned guest token, user id and network hash, saves prefs and
 * then reports success.
 */
using UnityEngine;

public class QuizAccountAuthAction : AbstractNetworkAction
{
	public void request2Server ()
	{
		url = HOST + "/register/authquiz";
		openConnection ();
	}

	protected override void doAction (string rawDecryptedData)
	{
		JSONObject result = decrypt2JSON (rawDecryptedData);
		int resultu = (int)result.GetField (RESULTDATA).n; 
		// if result is negative, finish receiving.
		if (resultu < 0) {
			if( result.HasField(SECONDARY_RESULTDATA) ){
				int secondaryResult = (int)result.GetField(SECONDARY_RESULTDATA).n;
				resultu = secondaryResult;
			}
			NetworkRequestManager.GetInstance ().recieveAuthQuizAccount (resultu, null);
			return;
		}

		JSONObject tokenField = result.GetField (GUESTUSERTOKEN);
		if (tokenField != null) {
			Debug.Log ("tokenField received");
			PlayerPrefs.SetString (GUESTUSERTOKEN, tokenField.str);
		}

		JSONObject userIdField = result.GetField (USERID);
		if (userIdField != null) {
			Debug.Log ("userIdField: " + (int)userIdField.n);
			AbstractNetworkAction.userId = (int)userIdField.n;
		}

		// The hash is written both to CryptoPrefs and to sKy, so later actions that read
		// NETWORKHASH, such as the PvN log sends, encrypt with it.
		JSONObject nHashField = result.GetField (NETWORKHASH);
		if (nHashField != null) {
			Debug.Log ("nHashField received");
			CryptoPrefs.SetString (NETWORKHASH, nHashField.str);
			sKy = nHashField.str;
			CryptoPrefs.Save ();
		}
		
		PlayerPrefs.Save ();
		NetworkRequestManager.GetInstance ().recieveAuthQuizAccount (resultu, null);
	}
}
