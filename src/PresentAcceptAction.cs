/*
 * Accepts presents and reports the status and the parsed State list through recievePresentAccept.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// プレゼント受け取りアクション
/// </summary>
public class PresentAcceptAction : AbstractNetworkAction
{
    /// <summary>
    /// プレゼント受け取りリクエスト
    /// </summary>
    public void request2Server()
    {
        url = HOST + "/present/accept";
        openConnection();
    }

    /// <summary>
    /// Http get message to obj
    /// </summary>
    /// <param name="rawDecryptedData">rawDecryptedData</param>
    protected override void doAction(string rawDecryptedData)
    {
        JSONObject jsonObject = decrypt2JSON(rawDecryptedData);

        int resultStatus = (int)jsonObject.GetField(RESULTDATA).n;

        ArrayList messageDataList = new ArrayList();


        // Only a positive status parses State. Zero or negative keeps the empty list, and when a
        // secondary status exists it is reported instead, e.g. result -1 with secondary -3 reports
        // -3.
        if (resultStatus > 0)
        {
            
            messageDataList = JsonManager.parseJson("State", jsonObject);
        }
        else if (jsonObject.HasField(SECONDARY_RESULTDATA))
        {
            resultStatus = (int)jsonObject.GetField(SECONDARY_RESULTDATA).n;
        }

        NetworkRequestManager.GetInstance().recievePresentAccept(resultStatus, messageDataList);
    }
}
