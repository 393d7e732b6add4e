/// <summary>
/// Creates a Google-linked account and reports one result code. On failure the secondary result is
/// reported if present, otherwise the negative primary result; on success the primary result is
/// reported. The three constants name secondary result values.
/// </summary>
public class GoogleAccountCreateAction : AbstractNetworkAction
{
    public const int ERROR_ALREADYADVANCEDUSER = -1;
    public const int ERROR_NOTVALIDGOOGLEACCOUNT = -2;
    public const int ERROR_GOOGLEACCOUNTALREADYREGISTERED = -3;
    
    public void request2Server()
    {
        this.url = HOST + "/register/creategoogleaccount";
        this.openConnection();
    }
    
    protected override void doAction(string rawDecryptedData)
    {
        JSONObject jo = this.decrypt2JSON(rawDecryptedData);
        
        int result = (int)jo.GetField(RESULTDATA).n;
        if (result < 0)
        {
            if (jo.HasField(SECONDARY_RESULTDATA))
            {
                int result2 = (int)jo.GetField(SECONDARY_RESULTDATA).n;
                NetworkRequestManager.GetInstance().recieveCreateQuizAccount(result2);
            }
            else
            {
                NetworkRequestManager.GetInstance().recieveCreateQuizAccount(result);
            }
            return;
        }
        
        NetworkRequestManager.GetInstance().recieveCreateQuizAccount(result);
    }
}
