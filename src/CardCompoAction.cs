/*
 * Requests a card composition and delivers the outcome to NetworkRequestManager. doAction first
 * lets errorHandling consume known secondary error codes through the one-shot
 * cardCompoErrorDelegate. On any error it sets NetworkRequestManager.requestCardCompoStatus to 2.
 * On success it extracts the remaining money, the first composed-card entry, the updated user
 * cards, the level-up entries and the optional awakening levels, and passes them all in one call.
 */
using System.Collections;

public class CardCompoAction : AbstractNetworkAction {

    public const int RESULT2_ERROR_COMPO_NOT_EXIST_USERCARDID = -1;
    public const int RESULT2_ERROR_COMPO_DECK_CONTAINED = -2;
    public const int RESULT2_ERROR_COMPO_OWNER_DIFFERENT = -3;
    public const int RESULT2_ERROR_COMPO_LACK_MONEY = -4;

    /// <summary>
    /// The caller sets this before the request. It is invoked at most once and reset to null after
    /// use, whether the error came from the secondary or the primary result.
    /// </summary>
    public NetworkRequestManager.CardCompoErrorDelegate cardCompoErrorDelegate = null;

    public void request2Server() {
        url = HOST + "/card/compo";
        openConnection();
     }

    protected override void doAction(string rawDecryptedData) {
	    JSONObject jsonObject = decrypt2JSON(rawDecryptedData);

        bool isErrorOccurred = errorHandling(jsonObject);
        // A secondary code outside -1 to -4, or no secondary code at all, leaves isErrorOccurred
        // false, and the primary result decides.
        if (!isErrorOccurred) {
            int result = (int)jsonObject.GetField (RESULTDATA).n;
            // A negative primary result sets the status to 2 and passes the primary result itself,
            // not a secondary code, to the delegate.
            if (result < 0) {
                // リザルトデータ不正
        		NetworkRequestManager.requestCardCompoStatus = 2;
                if (cardCompoErrorDelegate != null) {
                    cardCompoErrorDelegate(result);
                    cardCompoErrorDelegate = null;
                }
    		    return;
            }

            int money = (int)jsonObject.GetField ("money").n;
            ArrayList compoDataArray = jsonObject.GetField("CardCompo").list;
            
            // Only the first CardCompo element is read; an empty list would throw
            // ArgumentOutOfRangeException.
            JSONObject decompoCardJson = (JSONObject)compoDataArray[0];
            ComposedCardData composedCardData = new ComposedCardData();
            composedCardData.json2UserDeck(decompoCardJson);

		    ArrayList userCardArray = JsonManager.parseJson("UserCard", jsonObject);
		
		    ArrayList levelUpInfoArray = new ArrayList();
            if (jsonObject.HasField("LvUp")) {
                ArrayList levelUpDataArray = jsonObject.GetField("LvUp").list;
                for (int i = 0;i < levelUpDataArray.Count;i++) {
                    LevelUpInfoData levelUpData = new LevelUpInfoData();
                    levelUpData.json2Data((JSONObject)levelUpDataArray[i]);
                    levelUpInfoArray.Add(levelUpData);
                }
            }

		    // Awake data counts only when both lvOld and lvNew exist. {lvOld:2, lvNew:3} gives
		    // true, 2, 3, while a section with only lvOld gives false, -1, -1.
		    bool hasAwakeData = false;
		    int awakeOldLv = -1;
		    int awakeNewLv = -1;
		    if(jsonObject.HasField("Awake")) {
			    JSONObject awakeData = jsonObject.GetField("Awake");
			    if(awakeData.HasField("lvOld") && awakeData.HasField("lvNew")) {
				    hasAwakeData = true;
				    awakeOldLv = awakeData.GetInt("lvOld");
				    awakeNewLv = awakeData.GetInt("lvNew");
			    }
		    }

		    //サーバーから帰ってきたデータの処理
            NetworkRequestManager.GetInstance().recieveCardCompo(money, composedCardData, userCardArray, levelUpInfoArray, 
	                                                             hasAwakeData, awakeOldLv, awakeNewLv);
		    
	    } else {
		    //サーバーからエラーのデータが返ってきたときの処理
    		NetworkRequestManager.requestCardCompoStatus = 2;
	    }
    }
    
    /// <summary>
    /// Returns true when the secondary code is one of the four known ones, after firing and
    /// clearing the delegate with that code. The status flag is set by doAction, not here.
    /// </summary>
    protected bool errorHandling(JSONObject jsonObject) {
        
        if (jsonObject.HasField (SECONDARY_RESULTDATA)) {
            int errorType = (int)jsonObject.GetField (SECONDARY_RESULTDATA).n;
            switch (errorType) {
            case RESULT2_ERROR_COMPO_NOT_EXIST_USERCARDID:
				if (cardCompoErrorDelegate != null) {
					cardCompoErrorDelegate(RESULT2_ERROR_COMPO_NOT_EXIST_USERCARDID);
                	cardCompoErrorDelegate = null;
				}
                return true;
            case RESULT2_ERROR_COMPO_DECK_CONTAINED:
				if (cardCompoErrorDelegate != null) {
					cardCompoErrorDelegate(RESULT2_ERROR_COMPO_DECK_CONTAINED);
                	cardCompoErrorDelegate = null;
				}
                return true;
            case RESULT2_ERROR_COMPO_OWNER_DIFFERENT:
				if (cardCompoErrorDelegate != null) {
					cardCompoErrorDelegate(RESULT2_ERROR_COMPO_OWNER_DIFFERENT);
                	cardCompoErrorDelegate = null;
				}
                return true;
            case RESULT2_ERROR_COMPO_LACK_MONEY:
				if (cardCompoErrorDelegate != null) {
					cardCompoErrorDelegate(RESULT2_ERROR_COMPO_LACK_MONEY);
                	cardCompoErrorDelegate = null;
				}
                return true;
            }
        }
        return false;
    }
}
