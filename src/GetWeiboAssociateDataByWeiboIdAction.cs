/*
 * Asks the auth endpoint about the link between the given Weibo id and a device. It maps the
 * reply's status to 1 for "ok", -1 for any other text, and -50000 when there is no status. Both
 * ids are taken from the first user entry only when it has both fields. Otherwise the given Weibo
 * id and an empty device id are passed to the manager. It logs the outcome either way.
 */
using UnityEngine;

public class GetWeiboAssociateDataByWeiboIdAction : AbstractNetworkAction
{

   /// <summary>
   /// Empty until a qualifying user entry in the reply fills it.
   /// </summary>
   private string deviceId = string.Empty;
   /// <summary>
   /// Holds the Weibo id from request2Server until the reply arrives; a qualifying user entry
   /// replaces it.
   /// </summary>
   private string weiboId = string.Empty;
   
   public virtual void request2Server(string _weiboId)
   {
      this.weiboId = _weiboId;
      this.url = HOST + "/auth/connect";
      Debug.LogError("API URL: " + this.url);
      this.openConnection();
   }
   
   protected override void doAction(string rawDecryptedData)
   {
      Debug.Log("-------- into doAction in GetWeiboAssociateDataByWeiboIdAction -------");
      Debug.Log("rawDecryptedData : " + rawDecryptedData);
      
      JSONObject jo = this.decrypt2JSON(rawDecryptedData);
      Debug.Log("jsonObject : " + jo);
      
      // Kept as is when the reply has no status field.
      int result = -50000;
      
      if (jo.HasField("status")) {
         if (jo.GetField("status").str == "ok") {
            result = 1;
         } else {
            result = -1;
         }
      }
      
	  // jo[0] is read only when the user array holds at least one entry.
	  jo = jo.HasField(POSTDATA_ENCRIPTDATA) ? jo.GetField(POSTDATA_ENCRIPTDATA).GetField("user") : null;
      if (jo != null && jo.Count > 0 && jo[0] != null && jo[0].HasField("quiz_devId") && jo[0].HasField("sns_user"))  {
         this.deviceId = jo[0].GetField("quiz_devId").str;
         this.weiboId = jo[0].GetField("sns_user").str;
         Debug.LogError(" this.deviceId = " + this.deviceId + " / this.weiboId = " + this.weiboId);
      } else {
         Debug.LogError(" NO quiz_devId && NO sns_user");
      }
      // Without a qualifying entry the receiver gets the original Weibo id and an empty device id.
      NetworkRequestManager.GetInstance().recieveCheckAssociateByWeiboId(result, this.deviceId, this.weiboId);
   }
  
}
