/// <summary>
/// Posts to defenders/adddamage and passes only the reply's result code, whether negative or not,
/// to ReceiveDefenceSendDamage. Nothing else in the reply is read.
/// </summary>
public class DefenceSendDamageAction : AbstractNetworkAction
{
    public DefenceSendDamageAction()
    {
    }

    public void request2Server()
    {
        url = AbstractNetworkAction.HOST + "/defenders/adddamage";

        openConnection();
    }

    protected override void doAction(string rawDecryptedData)
    {
        JSONObject jsonObject = decrypt2JSON(rawDecryptedData);

        NetworkRequestManager.GetInstance().ReceiveDefenceSendDamage((int)jsonObject.GetField(RESULTDATA).n);
    }
}
