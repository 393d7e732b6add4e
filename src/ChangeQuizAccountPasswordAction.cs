/// <summary>
/// Sends a quiz-account password change and reports a single code to recieveChangeQuizAccount, the
/// same receiver the secret-question change uses, so the receiver cannot tell the two requests
/// apart.
/// </summary>
public class ChangeQuizAccountPasswordAction : AbstractNetworkAction
{
    public void request2Server()
    {
        url = HOST + "/advanced/changepassword";
        openConnection();
    }

    protected override void doAction(string rawDecryptedData)
    {
        JSONObject jsonObject = decrypt2JSON(rawDecryptedData);
        
        int result = (int)jsonObject.GetField(RESULTDATA).n;
        // On failure the more specific secondary code is preferred when present, e.g. result -1
        // with secondary -4 reports -4. Non-negative results pass through unchanged.
        if (result < 0)
        {
            if (jsonObject.HasField(SECONDARY_RESULTDATA))
            {
                int errorCode = (int)jsonObject.GetField (SECONDARY_RESULTDATA).n;
                NetworkRequestManager.GetInstance().recieveChangeQuizAccount(errorCode);
            }
            else
            {
                NetworkRequestManager.GetInstance().recieveChangeQuizAccount(result);
            }
        }
        else
        {
            NetworkRequestManager.GetInstance().recieveChangeQuizAccount(result);
        }
    }
}
