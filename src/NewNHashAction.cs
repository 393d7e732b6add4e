using System;
using UnityEngine;

/// <summary>
/// New NHashリクエストアクション
/// </summary>
public class NewNHashAction : AbstractNetworkAction
{
		  /// <summary>
		  /// new NHash の　request　を実行する
		  /// </summary>
		  public void request2Server ()
		  {
		    url = HOST + "/register/requestnewnhash";	
			openConnection ();
		  }

		  /// <summary>
		  /// Http get message to obj
		  /// </summary>
		  /// <param name="rawDecryptedData">rawDecryptedData</param>
		  protected override void doAction (string rawDecryptedData)
		  {
                JSONObject jsonObject = decrypt2JSON(rawDecryptedData);
                JSONObject nHashField = jsonObject.GetField (NETWORKHASH);
				// Without a new hash in the response, no callback is made at all, so a waiting
				// caller is never told.
				if (nHashField != null) {
						Debug.Log("New HashField received");
						CryptoPrefs.SetString (NETWORKHASH, nHashField.str);
						CryptoPrefs.Save ();
				
				       // The result is read as a string and converted, so a numeric result field
				       // would not convert.
				       string rtndata  = jsonObject.GetField (RESULTDATA).str;  
				       NetworkRequestManager.GetInstance().recieveNewNHash( System.Convert.ToInt32(rtndata));   
				}
		  }
}
