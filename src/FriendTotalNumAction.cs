/*
 * Requests the follower and following totals. A FriendTotalNumData is built only when the result
 * is positive; for zero or negative results the receiver gets the raw result and null.
 */
using UnityEngine;

public class FriendTotalNumAction : AbstractNetworkAction
{
    public void request2Server()
    {
        this.url = HOST + "/friend/friendtop";
        this.openConnection();
    }
    
    protected override void doAction(string rawDecryptedData)
    {
        JSONObject jo = this.decrypt2JSON(rawDecryptedData);
        
        FriendTotalNumData userFriendTotalNumData = null;
        int friendTotalReturnValue = (int)jo.GetField(RESULTDATA).n;
        // Strictly greater than zero, so a result of 0 is treated like an error and yields null
        // data.
        if (friendTotalReturnValue > 0)
        {
            userFriendTotalNumData = new FriendTotalNumData();
            userFriendTotalNumData.json2Data(jo.GetField("FriendTopData"));
        }
        NetworkRequestManager.GetInstance().recieverequestFollowerFollowingNum(friendTotalReturnValue, userFriendTotalNumData);
    }
}
