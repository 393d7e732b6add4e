/// <summary>
/// Asks the server whether a raid action is allowed, and on success reports the outcome with the
/// user's first parsed status. On a negative result the secondary result, if present, is reported
/// instead. When that value is -200, a missing or zero deckCost turns it into -2; otherwise a zero
/// actionCost turns it into -1, and with both nonzero it stays -200. Without a secondary result the
/// primary one is reported, always with a null status.
/// </summary>
public class RaidCheckerAction : AbstractNetworkAction
{
	public readonly string POST_DATA_DIFFICULTY = "dif";
	
	private readonly string CHECK_DECK_COST = "deckCost";
	private readonly string CHECK_ACTION_COST = "actionCost";
	private readonly int ACTION_CHECK_FAILED = -200;

	public RaidCheckerAction()
	{
	}
	
	public void request2Server()
	{
		url = HOST + "/coopraid/actioncheck";
		openConnection();
	}
	
	protected override void doAction(string rawDecryptedData)
	{
		JSONObject result = decrypt2JSON(rawDecryptedData);
		int resultu = (int)result.GetField(RESULTDATA).n; 
		
		// if result is negative, finish receiving.
		if (resultu < 0) {
			if( result.HasField(SECONDARY_RESULTDATA) ){
				int secondaryResult = (int)result.GetField(SECONDARY_RESULTDATA).n;
				if(secondaryResult == ACTION_CHECK_FAILED){
					int checkDeckCost = result.GetInt(CHECK_DECK_COST, 0);
					int checkActionCost = result.GetInt(CHECK_ACTION_COST, 0);
					if(checkDeckCost == 0){
						secondaryResult = -2;
					}else if(checkActionCost == 0){
						secondaryResult = -1;
					}
				}
				NetworkRequestManager.GetInstance().ReceiveRaidChecker(secondaryResult, null);
				return;
			}
			NetworkRequestManager.GetInstance().ReceiveRaidChecker(resultu, null);
			return;
		}
		
		System.Collections.ArrayList userStatusList = JsonManager.parseJson("UserStatus", result );

		NetworkRequestManager.GetInstance().ReceiveRaidChecker( resultu, (UserStatusData)userStatusList[0] );
	}
	
}
