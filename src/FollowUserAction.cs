/*
 * Sends a follow request and turns the reply into one follow-status callback. doAction first runs
 * errorHandling. If the secondary result is negative, it fires the one-shot error delegate, sets
 * the shared request status to 2 and calls no receiver. If not, a negative primary result goes to
 * the manager with null payloads. A non-negative result goes with the first parsed user status,
 * the optional friend totals and the follow-status entries that pass validation.
 */
using System.Collections;
using UnityEngine;

public class FollowUserAction : AbstractNetworkAction
{
    /// <summary>
    /// Named values of the secondary result; errorHandling treats any negative secondary result as
    /// a failure, not just these five.
    /// </summary>
    public const int RESULT2_ERROR_SET_FOLLOW_FULL = -1;
    public const int RESULT2_ERROR_SET_FOLLOWER_FULL = -2;
    public const int RESULT2_ERROR_SET_ALREADY_FOLLOWING = -3;
    public const int RESULT2_ERROR_TRIED_TO_FOLLOW_SELF = -4;
    public const int RESULT2_ERROR_SET_WRONG_ID = -5;
    /// <summary>
    /// Called with the secondary result on failure and then cleared, so it fires at most once until
    /// it is assigned again.
    /// </summary>
    public NetworkRequestManager.AddFollowUserErrorDelegate addFollowUserErrorDelegate;
    public void request2Server()
    {
        this.url = HOST + "/friend/setfollow";
        this.openConnection();
    }
    protected override void doAction(string rawDecryptedData)
    {
        JSONObject jo = this.decrypt2JSON(rawDecryptedData);
        bool err = this.errorHandling(jo);
        if (!err)
        {
            // The primary result decides the path: any negative value skips all parsing and the
            // receiver gets nulls.
            int setStatus = (int)jo.GetField(RESULTDATA).n;
            if (setStatus < 0)
            {
                NetworkRequestManager.GetInstance().recieveFollowUser(setStatus, null, null, null);
            }
            else
            {
                // Only the first parsed user status is handed on below.
                ArrayList lu = JsonManager.parseJson("UserStatus", jo);
                FriendTotalNumData ftnd = null;
                if (jo.HasField("FriendTopData"))
                {
                    ftnd = new FriendTotalNumData();
                    ftnd.json2Data(jo.GetField("FriendTopData"));
                }
                // Stays empty when FriendOptionData is absent, so the receiver gets an empty list
                // rather than null.
                ArrayList followStatusDatas = new ArrayList();
                if (jo.HasField("FriendOptionData"))
                {
                    ArrayList friendDataList = jo.GetField("FriendOptionData").list;
                    for (int i = 0; i < friendDataList.Count; i++)
                    {
                        JSONObject friend = (JSONObject)friendDataList[i];
                        FriendFollowStatusData ffs = new FriendFollowStatusData();
                        ffs.json2Data(friend);
                        ffs.printData();
                        // Entries that fail validation are dropped; with three entries and one
                        // failing, the receiver gets two.
                        if (ffs.validateData())
                        {
                            followStatusDatas.Add((object)ffs);
                        }
                    }
                }
                NetworkRequestManager.GetInstance().recieveFollowUser(setStatus, (UserStatusData)lu[0], ftnd, followStatusDatas);
            }
        }
        else
        {
            // Reached only after errorHandling found a negative secondary result; the receiver is
            // not called on this path.
            NetworkRequestManager.requestAddFollowUserStatus = 2;
        }
    }
    /// <summary>
    /// Returns true only when a secondary result exists and is below zero. An absent or
    /// non-negative one returns false so doAction carries on. Example: a secondary result of -3
    /// calls the delegate with -3, clears it and returns true.
    /// </summary>
    protected bool errorHandling(JSONObject jsonObject)
    {
        if (jsonObject.HasField(SECONDARY_RESULTDATA))
        {
            int result2 = (int)jsonObject.GetField(SECONDARY_RESULTDATA).n;
            if (result2 < 0)
            {
                if (this.addFollowUserErrorDelegate != null)
                {
                    this.addFollowUserErrorDelegate(result2);
                    this.addFollowUserErrorDelegate = null;
                }
                return true;
            }
        }
        return false;
    }
}
