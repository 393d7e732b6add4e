/*
 * Requests a card evolution and reports the result to NetworkRequestManager. Known secondary error
 * codes go to the one-shot cardEvolveErrorDelegate, and any error sets requestCardEvolveStatus to
 * 2. On success the remaining money, the first evolved-card entry and the updated user cards are
 * passed on together.
 */
using UnityEngine;
using System.Collections;

public class CardEvolveAction : AbstractNetworkAction {

    public const int RESULT2_ERROR_EVO_NOT_EXIST_USERCARDID = -1;
    public const int RESULT2_ERROR_EVO_DECK_CONTAINED = -2;
    public const int RESULT2_ERROR_EVO_OWNER_DIFFERENT = -3;
    public const int RESULT2_ERROR_EVO_LACK_MONEY = -4;
    public const int RESULT2_ERROR_EVO_BASECARD_LV_NOT_MAX = -5;
    public const int RESULT2_ERROR_EVO_SOZAICARD_NOT_ENOUGH = -6;


    /// <summary>
    /// The caller sets this before the request. It fires at most once, for either a matched
    /// secondary code or a negative primary result, and is then reset to null.
    /// </summary>
    public NetworkRequestManager.CardEvolveErrorDelegate cardEvolveErrorDelegate = null;

    public void request2Server() {
        url = HOST + "/card/evolution";
        Debug.Log("request2Server url : " + url);
        openConnection();
     }

    protected override void doAction(string rawDecryptedData) {
	    JSONObject jsonObject = decrypt2JSON(rawDecryptedData);

        // Only the four secondary codes handled in errorHandling stop processing here; any other
        // secondary value falls through to the primary result check.
        bool isErrorOccurred = errorHandling(jsonObject);
        if (!isErrorOccurred) {
            int result = (int)jsonObject.GetField (RESULTDATA).n;
            if (result < 0) {
                // リザルトデータ不正
        		NetworkRequestManager.requestCardEvolveStatus = 2;
                if (cardEvolveErrorDelegate != null) {
                    cardEvolveErrorDelegate(result);
                    cardEvolveErrorDelegate = null;
                }
    		    return;
            }

            int money = (int)jsonObject.GetField ("money").n;
            ArrayList evolveDataArray = jsonObject.GetField("CardEvolve").list;
            
            // The first CardEvolve element is parsed with the same ComposedCardData type used for
            // composition; the list must not be empty.
            JSONObject decompoCardJson = (JSONObject)evolveDataArray[0];
            ComposedCardData composedCardData = new ComposedCardData();
            composedCardData.json2UserDeck(decompoCardJson);

		    ArrayList userCardArray = JsonManager.parseJson("UserCard", jsonObject);
		
		    //サーバーから帰ってきたデータの処理
            NetworkRequestManager.GetInstance().recieveCardEvolve(money, 
                                                                 composedCardData, userCardArray);
		    
	    } else {
		    //サーバーからエラーのデータが返ってきたときの処理
    		NetworkRequestManager.requestCardEvolveStatus = 2;
	    }
    }
    
    /// <summary>
    /// A matching secondary code fires and clears the delegate and returns true, leaving the status
    /// flag to the caller. An unmatched code or a missing field returns false.
    /// </summary>
    protected bool errorHandling(JSONObject jsonObject) {
        
        if (jsonObject.HasField (SECONDARY_RESULTDATA)) {
            int errorType = (int)jsonObject.GetField (SECONDARY_RESULTDATA).n;
            switch (errorType) {
            case RESULT2_ERROR_EVO_NOT_EXIST_USERCARDID:
				if (cardEvolveErrorDelegate != null) {
					cardEvolveErrorDelegate(RESULT2_ERROR_EVO_NOT_EXIST_USERCARDID);
					cardEvolveErrorDelegate = null;
				}
                return true;
            case RESULT2_ERROR_EVO_DECK_CONTAINED:
				if (cardEvolveErrorDelegate != null) {
					cardEvolveErrorDelegate(RESULT2_ERROR_EVO_DECK_CONTAINED);
					cardEvolveErrorDelegate = null;
				}
                return true;
            case RESULT2_ERROR_EVO_OWNER_DIFFERENT:
				if (cardEvolveErrorDelegate != null) {
					cardEvolveErrorDelegate(RESULT2_ERROR_EVO_OWNER_DIFFERENT);
					cardEvolveErrorDelegate = null;
				}
                return true;
            case RESULT2_ERROR_EVO_LACK_MONEY:
				if (cardEvolveErrorDelegate != null) {
					cardEvolveErrorDelegate(RESULT2_ERROR_EVO_LACK_MONEY);
					cardEvolveErrorDelegate = null;
				}
                return true;
            }
        }
        return false;
    }
}
