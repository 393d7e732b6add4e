/*
 * Runs a gacha draw and passes the drawn cards, the updated user status and the optional box state
 * to the manager. The result to report comes from the secondary result when the reply has one;
 * otherwise the primary result is only checked for failure. Failures send an empty card list and
 * nulls. Optional parts stay null when their field is missing.
 */
using System.Collections;

public class GachaExeAction : AbstractNetworkAction
{
    public void request2Server()
    {
        this.url = HOST + "/gacha/exe";
        this.openConnection();
    }
    protected override void doAction(string rawDecryptedData)
    {
        JSONObject jo = this.decrypt2JSON(rawDecryptedData);
        
        ArrayList gachaUserCardList = new ArrayList();
        UserStatusData userStatusData = null;
		GachaBoxData gachaBox = null;

        // A secondary result, when present, is the result handed on; a negative one ends the draw.
        int result = 1;
        if (jo.HasField(SECONDARY_RESULTDATA))
        {
            result = (int)jo.GetField(SECONDARY_RESULTDATA).n;
            if (result < 0)
            {
                NetworkRequestManager.GetInstance().recieveGachaExe(result, new ArrayList(), null, null);
                return;
            }
        }
        else
        {
            // Used only for the failure check: on success the value reported stays 1, so a primary
            // result of 3 is passed on as 1.
            int operationResult = (int)jo.GetField(RESULTDATA).n;
            if (operationResult < 0)
            {
                NetworkRequestManager.GetInstance().recieveGachaExe(operationResult, new ArrayList(), null, null);
                return;
            }
        }

        // Cards are parsed for every reply that gets this far, whether or not the optional parts
        // below are present.
        gachaUserCardList = JsonManager.parseJson("GachaUserCard", jo);
        if (jo.HasField("UserStatus"))
        {
            userStatusData = new UserStatusData();
            userStatusData.json2User(jo.GetField("UserStatus"));
        }

		if (jo.HasField("GachaBoxInfo"))
		{
			gachaBox = new GachaBoxData();
			gachaBox.json2Gacha(jo.GetField("GachaBoxInfo"));
		}

        NetworkRequestManager.GetInstance().recieveGachaExe(result, gachaUserCardList, userStatusData, gachaBox);
    }
}
