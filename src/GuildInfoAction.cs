/*
 * Loads the guild page for one area. The area id goes into the query string, so it must be set
 * before request2Server. Everything lands in one GuildInfoData. The guild master data is parsed
 * from the reply's root and the PvN data always. The event info, event reward and total reward
 * stay null when missing, and the personal rewards become an empty list. The user status comes
 * from the first parsed entry.
 */
using System.Collections;
using System.Collections.Generic;

public class GuildInfoAction : AbstractNetworkAction
{
    /// <summary>
    /// Sent as the "a" query parameter.
    /// </summary>
    public int areaId;
    public void request2Server()
    {
        this.url = HOST + "/guild/info?a=" + this.areaId;
        this.openConnection();
    }
    
    protected override void doAction(string rawDecryptedData)
    {
        JSONObject jo = this.decrypt2JSON(rawDecryptedData);

        
        NetworkRequestManager.GuildInfoData guildInfoData = new NetworkRequestManager.GuildInfoData();
        
        int result = (int)jo.GetField(RESULTDATA).n;
        if (result < 0)
        {
            // On failure the receiver gets a fresh GuildInfoData whose fields are left unset.
            NetworkRequestManager.GetInstance().recieveGuildInfo(result, guildInfoData);
            return;
        }
        
        guildInfoData.guildMasterData = new GuildMasterData();
        // Parsed from the whole reply object, not from a sub-field.
        guildInfoData.guildMasterData.json2Data(jo);

	    guildInfoData.pvnData = new PvnData();
	    guildInfoData.pvnData.json2Data(jo.GetField("Pvn"));

	    guildInfoData.pvnEvData = null;
	    if (jo.HasField("evInfo"))
	    {
		    guildInfoData.pvnEvData = new PvnEvData();
		    guildInfoData.pvnEvData.json2Data(jo.GetField("evInfo"));
	    }
        
        guildInfoData.pvnEvPresent = null;
        if (jo.HasField("pvnEveReward"))
        {
            guildInfoData.pvnEvPresent = new PvnEventPresent();
            guildInfoData.pvnEvPresent.json2Data(jo.GetField("pvnEveReward"));
        }
        
        // Always created, so the receiver sees an empty list, not null, when the field is absent.
        guildInfoData.pvnEvPersonal = new List<PvnEventPresentPersonalData>();
        if (jo.HasField("pvnEvntPsnlRwd"))
        {
            JSONObject personalDataJsonArray = jo.GetField("pvnEvntPsnlRwd");
            foreach (JSONObject personalData in personalDataJsonArray.list)
            {
                PvnEventPresentPersonalData personal = new PvnEventPresentPersonalData();
                personal.json2Data(personalData);
                guildInfoData.pvnEvPersonal.Add(personal);
            }
        }
        
        guildInfoData.pvnEvTotal = null;
        if (jo.HasField("pvnEvntTtlRwd"))
        {
            guildInfoData.pvnEvTotal = new PvnEventPresentTotalData();
            guildInfoData.pvnEvTotal.json2Data(jo.GetField("pvnEvntTtlRwd"));
        }
        
        ArrayList userStatusList = JsonManager.parseJson("UserStatus", jo);
        // Only the first parsed user status is kept.
        guildInfoData.userStatusData = (UserStatusData)userStatusList[0];
        
        NetworkRequestManager.GetInstance().recieveGuildInfo(result, guildInfoData);
    }
}
