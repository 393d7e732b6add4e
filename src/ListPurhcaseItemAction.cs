/*
 * Fetches the purchasable item list and the accompanying ItemLinkCon text, converting ItemShp
 * entries into PurchaseItemData. Every failure path calls recieveListPurchaseItem with null for
 * both the list and the text, so the receiver has to test for null rather than for empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 購入アイテム一覧取得アクション
/// </summary>
public class ListPurhcaseItemAction : AbstractNetworkAction
{
    /// <summary>
    /// Rs はじめ
    /// </summary>
    public void request2Server()
    {
        url = HOST + "/item/purchaseitemlist";
        openConnection();
    }

    /// <summary>
    /// Http get message to obj
    /// </summary>
    /// <param name="rawDecryptedData">rawDecryptedData</param>
    protected override void doAction(string rawDecryptedData)
    {
        Debug.Log("purchaseitemlistpurchaseitemlistpurchaseitemlistpurchaseitemlistpurchaseitemlistpurchaseitemlistpurchaseitemlist");
			JSONObject jsonObject = decrypt2JSON (rawDecryptedData);
			
			// A reply that decodes to null, or one without RESULTDATA, is reported as
			// RESULT_SERVERERROR before any other field is read.
			if (jsonObject == null) {
                NetworkRequestManager.GetInstance().recieveListPurchaseItem(RESULT_SERVERERROR, null, null);
				return;
			}
			if (!jsonObject.HasField (RESULTDATA)) {
                NetworkRequestManager.GetInstance().recieveListPurchaseItem(RESULT_SERVERERROR, null, null);
				return;
			}
			
			int resultStatus = (int)jsonObject.GetField (RESULTDATA).n;

			if (resultStatus < 0) 
			{
				NetworkRequestManager.GetInstance().recieveListPurchaseItem(resultStatus, null, null);
				return;
			}					
			
			// A non-negative result must carry both ItemShp and ItemLinkCon, since neither is
			// checked with HasField; the text is converted by convertJSONUnicode2UTF8 before the
			// receiver sees it.
			ArrayList purchaseitemDataList = jsonObject.GetField ("ItemShp").list;
			List<PurchaseItemData> list = new List<PurchaseItemData> ();
			
			for (int i = 0; i < purchaseitemDataList.Count; i++) {
					
							PurchaseItemData purchaseitemData = new PurchaseItemData ();
							purchaseitemData.json2Data ((JSONObject)purchaseitemDataList [i]);							
							
							list.Add (purchaseitemData);
					}
			
			string itemtext = jsonObject.GetField ("ItemLinkCon").str;

			itemtext = AbstractData.convertJSONUnicode2UTF8(itemtext);
			
			Debug.Log ("itemtextitemtextitemtext" + itemtext);
			
			NetworkRequestManager.GetInstance().recieveListPurchaseItem(resultStatus, list, itemtext);
    }
}
