/*
 * Checks the purchase age limit with the server and reports the outcome to NetworkRequestManager.
 * Failures report only a code, and successes report the result with the parsed limit data.
 */
using UnityEngine;

/// <summary>
/// 課金年齢制限
/// </summary>
public class CheckPurchaseAction : AbstractNetworkAction
{
    public const string POSTDATA_STOPPERFLAG = "stopperFlag";
    public const string POSTDATA_PRODUCTID = "productId";
    public const string POSTDATA_ISANDROID = "isAndroid";

    
    public virtual void request2Server()
    {
        url = HOST + "/item/checkpurchaselimit";
        openConnection();
    }
    
    protected override void doAction(string rawDecryptedData)
    {
        JSONObject jsonObject = decrypt2JSON(rawDecryptedData);
        
        int result = (int)jsonObject.GetField(RESULTDATA).n;
        // On a negative result the secondary code, when present, replaces the primary one, and no
        // limit data is built.
        if (result < 0)
        {
            // リザルトデータ不正
            if (jsonObject.HasField(SECONDARY_RESULTDATA))
            {
                int errorCode = (int)jsonObject.GetField (SECONDARY_RESULTDATA).n;
                NetworkRequestManager.GetInstance().recieveCheckPurchase(errorCode, null);
            }
            else
            {
                NetworkRequestManager.GetInstance().recieveCheckPurchase(result, null);
            }
            return;
        }
        
        // PurchaseStatus is read without a presence check, so a successful reply is expected to
        // include it. It is turned into an AgeLimitData for the receiver.
        JSONObject limitJson = jsonObject.GetField("PurchaseStatus");
        AgeLimitData status = new AgeLimitData();
        status.json2Data(limitJson);
        
        NetworkRequestManager.GetInstance().recieveCheckPurchase(result, status);
    }
}
