/*
 * Asks the auth endpoint about the link between the given device id and a Weibo account. It maps
 * the reply's status to 1 for "ok", -1 for any other text, and -50000 when there is no status. If
 * the first entry of the reply's user array has both ids, they replace the stored device id and
 * the empty Weibo id. Then it calls the manager.
 */
using UnityEngine;

public class GetWeiboAssociateDataByDeviceIdAction : AbstractNetworkAction
{
   /// <summary>
   /// Holds the device id from request2Server until the reply arrives; the reply may overwrite it.
   /// </summary>
   private string deviceId = string.Empty;
   private string weiboId = string.Empty;
   
   public virtual void request2Server(string _deviceId)
   {
      this.deviceId = _deviceId;
      this.url = HOST + "/auth/connect";
      Debug.Log("API URL: " + this.url);
      this.openConnection();
   }
   
   protected override void doAction(string rawDecryptedData)
   {
      Debug.Log("-------- into doAction in GetWeiboAssociateDataByDeviceIdAction -------");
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
      }
      // When no user entry qualified, the device id given to request2Server and an empty Weibo id
      // are passed on.
      NetworkRequestManager.GetInstance().recieveCheckAssociateByDeviceId(result, this.deviceId, this.weiboId);
   }
}
