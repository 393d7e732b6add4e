/*
 * Fetches the serial list and reports it through recieveSendSerialList as SerialData objects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// シリアル一覧取得アクション
/// </summary>
public class ListSerialAction : AbstractNetworkAction
{
    /// <summary>
    /// Rs はじめ
    /// </summary>
    public void request2Server()
    {
        url = HOST + "/serial/list";
        openConnection();
    }

    // Http get message to obj
    protected override void doAction(string rawDecryptedData)
    {
		JSONObject jsonObject = decrypt2JSON (rawDecryptedData);
		
		int resultStatus = (int)jsonObject.GetField (RESULTDATA).n;

		// A negative status is forwarded with a null list rather than an empty one.
		if (resultStatus < 0) 
		{
			NetworkRequestManager.GetInstance().recieveSendSerialList(resultStatus, null);
			return;
		}
		
		List<SerialData> list = new List<SerialData> ();

		// Serial is optional: when it is absent, a non-negative status is reported with an empty
		// list.
		if (jsonObject.HasField ("Serial")) {
			JSONObject datas = jsonObject.GetField ("Serial");
			ArrayList fopListDataList = datas.list;

			for (int i = 0; i < fopListDataList.Count; i++) {
							JSONObject jsonData = (JSONObject)fopListDataList [i];
							
							SerialData serialData = new SerialData ();
							serialData.json2Data (jsonData);							
							
							list.Add (serialData);
					}
		}

		NetworkRequestManager.GetInstance().recieveSendSerialList(resultStatus, list);
    }
}
