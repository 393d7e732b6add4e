/*
 * Creates a quiz account and reports only a result code; a negative result is replaced by the
 * secondary result when the reply has one, and nothing else is read.
 */
using UnityEngine;

public class QuizAccountCreateAction : AbstractNetworkAction
{
	public void request2Server ()
	{
		url = HOST + "/register/createquizaccount";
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
		}

		NetworkRequestManager.GetInstance ().recieveCreateQuizAccount (resultu);

	}

}
