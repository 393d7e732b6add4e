/// <summary>
/// Submits a serial code and reports a single result. A secondary result, when present, is reported
/// whatever its sign. Otherwise the primary result is reported.
/// </summary>
public class InputSerialAction : AbstractNetworkAction
{
    public const string POSTDATA_ID = "id";
    public const string POSTDATA_CODE = "code";

    public void request2Server()
    {
        this.url = HOST + "/serial/input";
        this.openConnection();
    }
    
    protected override void doAction(string rawDecryptedData)
    {
        JSONObject jo = this.decrypt2JSON(rawDecryptedData);

        if (jo.HasField(SECONDARY_RESULTDATA))
        {
            int result = (int)jo.GetField(SECONDARY_RESULTDATA).n;
            NetworkRequestManager.GetInstance().recieveInputSerial(result);
        }
        else
        {
            int result = (int)jo.GetField(RESULTDATA).n;
            NetworkRequestManager.GetInstance().recieveInputSerial(result);
        }
    }
}
