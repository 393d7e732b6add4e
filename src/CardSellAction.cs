/*
 * Requests a card sale and reports the outcome to NetworkRequestManager. Known secondary error
 * codes are handed to the one-shot cardSellErrorDelegate, and every error sets
 * requestCardSellStatus to 2. On success the sale amount, the new money total and the updated user
 * cards are passed on together.
 */
using System.Collections;

public class CardSellAction : AbstractNetworkAction {

    public const int RESULT2_ERROR_SELL_NOT_EXIST_USERCARDID = -1;
    public const int RESULT2_ERROR_SELL_DECK_CONTAINED = -2;
    public const int RESULT2_ERROR_SELL_OWNER_DIFFERENT = -3;

    /// <summary>
    /// The caller sets this before the request. It fires at most once per assignment and is cleared
    /// after use.
    /// </summary>
    public NetworkRequestManager.CardSellErrorDelegate cardSellErrorDelegate = null;

    public void request2Server() {
        url = HOST + "/card/sell";
        openConnection();
    }

    protected override void doAction(string rawDecryptedData) {
	    JSONObject jsonObject = decrypt2JSON(rawDecryptedData);

        bool isErrorOccurred = errorHandling(jsonObject);
        if (!isErrorOccurred) {
            int result = (int)jsonObject.GetField (RESULTDATA).n;
            if (result < 0) {
                // リザルトデータ不正
            	NetworkRequestManager.requestCardSellStatus = 2;
                if (cardSellErrorDelegate != null) {
                    cardSellErrorDelegate(result);
                    cardSellErrorDelegate = null;
                }
                return;
            }

            // Unlike composition, sales and money are read from the first CardSell element rather
            // than from the top level of the reply.
            ArrayList sellDataArray = jsonObject.GetField("CardSell").list;

            JSONObject decompoCardJson = (JSONObject)sellDataArray[0];

            int sales = (int)decompoCardJson.GetField ("sales").n;
        	int money = (int)decompoCardJson.GetField ("money").n;

            ArrayList userCardArray = JsonManager.parseJson("UserCard", jsonObject);

            //サーバーから帰ってきたデータの処理
            NetworkRequestManager.GetInstance().recieveCardSell(sales, money, userCardArray);

        } else {
            //サーバーからエラーのデータが返ってきたときの処理
            NetworkRequestManager.requestCardSellStatus = 2;
        }
    }
    
    /// <summary>
    /// The three known secondary codes, -1 to -3, fire and clear the delegate and return true.
    /// Anything else returns false, so the primary result check runs.
    /// </summary>
    protected bool errorHandling(JSONObject jsonObject) {
        
        if (jsonObject.HasField (SECONDARY_RESULTDATA)) {
            int errorType = (int)jsonObject.GetField (SECONDARY_RESULTDATA).n;
            switch (errorType) {
            case RESULT2_ERROR_SELL_NOT_EXIST_USERCARDID:
				if (cardSellErrorDelegate != null) {
					cardSellErrorDelegate(RESULT2_ERROR_SELL_NOT_EXIST_USERCARDID);
                	cardSellErrorDelegate = null;
				}
                return true;
            case RESULT2_ERROR_SELL_DECK_CONTAINED:
				if (cardSellErrorDelegate != null) {
					cardSellErrorDelegate(RESULT2_ERROR_SELL_DECK_CONTAINED);
                	cardSellErrorDelegate = null;
				}
                return true;
            case RESULT2_ERROR_SELL_OWNER_DIFFERENT:
				if (cardSellErrorDelegate != null) {
					cardSellErrorDelegate(RESULT2_ERROR_SELL_OWNER_DIFFERENT);
                	cardSellErrorDelegate = null;
				}
                return true;
            }
        }
        return false;
    }
}
