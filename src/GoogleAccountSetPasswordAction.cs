/// <summary>
/// Sets the password of a Google account and reports one result code. On failure the secondary
/// result is reported when present, otherwise the negative primary result; on success the primary
/// result is reported.
/// </summary>
public class GoogleAccountSetPasswordAction : AbstractNetworkAction
{
    public void request2Server()
    {
        this.url = HOST + "/advanced/setgooglepassword";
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
                NetworkRequestManager.GetInstance().receiveSetPasswordGoogleAccount(result2);
            }
            else
            {
                NetworkRequestManager.GetInstance().receiveSetPasswordGoogleAccount(result);
            }
            return;
        }
        NetworkRequestManager.GetInstance().receiveSetPasswordGoogleAccount(result);
    }
}
