/*
 * Links a device id to a Weibo account id through the addsnsmsg endpoint and reports a reduced
 * result code to NetworkRequestManager. request2Server stores both ids and opens the connection.
 * doAction reads the reply's status field instead of the usual result field.
 */
using UnityEngine;

//デバイスIDと新浪微博のIDを紐付ける
public class AssociateDeviceIdAndWeiboIdAction: AbstractNetworkAction {

    private string deviceId = string.Empty;
    private string weiboId = string.Empty;


    //デバイスIDとSNSのIDをとして送信
    public virtual void request2Server(string _deviceId, string _weiboId) {
        deviceId = _deviceId;
        weiboId = _weiboId;
        url = HOST + "/usersns/addsnsmsg";
        Debug.Log ("API URL: " + url);

        openConnection();
    }
	
    //通信から帰ってきたデータ
    protected override void doAction(string rawDecryptedData) {
        Debug.Log ("-------- into doAction in AssociateDeviceIdAndWeiboId -------");
        Debug.Log ("rawDecryptedData : " + rawDecryptedData);

        JSONObject jsonObject = decrypt2JSON (rawDecryptedData);
        //微博PHPだけ帰ってくる内容が旧APIと違うので、ちょっと特殊な処理をする。
        Debug.Log ("jsonObject : " + jsonObject);

        // The result stays -50000 when the reply has no status field. A status of "ok" gives 1,
        // and any other status gives -1.
        int result = -50000;
        //resultを特殊処理する e:新浪微博->
        if (jsonObject.HasField("status")) {
            // resutlが返ってきていれば、正常と同じ処理をする
            if (jsonObject.GetField ("status").str == "ok") {
                result = 1;
            } else {
                result = -1;
            }

        }
        
        NetworkRequestManager.GetInstance().recieveAssociateDeviceIdAndWeiboId(result);
    }
    
}
