/// <summary>
/// Sends a quiz-account secret-question change and reports one code to recieveChangeQuizAccount,
/// the same receiver as the password change, so both flows share one completion path.
/// </summary>
public class ChangeQuizAccountQuestionAction : AbstractNetworkAction
{
    public void request2Server()
    {
        url = HOST + "/advanced/changesecretquestion";
        openConnection();
    }

    protected override void doAction(string rawDecryptedData)
    {
        JSONObject jsonObject = decrypt2JSON(rawDecryptedData);
        
        int result = (int)jsonObject.GetField(RESULTDATA).n;
        // A negative result is replaced by the secondary code when the reply has one, e.g. -1 with
        // secondary -2 reports -2. Any other result is passed as is.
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
