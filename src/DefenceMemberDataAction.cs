/*
 * Fetches defence member data from defenders/member and reports it through ReceiveDefenceMember. A
 * negative result gives null info and an empty list. Otherwise the info is read from the whole
 * reply, plus one DefenceMemberData per member entry in reply order; the list is empty when member
 * is absent.
 */
using System.Collections.Generic;

public class DefenceMemberDataAction : AbstractNetworkAction
{
    public DefenceMemberDataAction()
    {

	}

	public void request2Server() {
		url = AbstractNetworkAction.HOST + "/defenders/member";
		
		openConnection();
	}

	protected override void doAction(string rawDecryptedData) {
        DefenceMemberInfoData dataInfo = new DefenceMemberInfoData();
        List<DefenceMemberData> dataList = new List<DefenceMemberData>();

        // obj decode
        JSONObject jsonObject = decrypt2JSON(rawDecryptedData);

        // result
        int result = (int)jsonObject.GetField(RESULTDATA).n;

        // errorcheck
        if (result < 0) {
            // The list passed on error is the empty one created above, not null.
            NetworkRequestManager.GetInstance().ReceiveDefenceMember(result, null, dataList);
            return;
        }

        // information all decode
        dataInfo.Json2Data(jsonObject);

	    // member data decode
	    if (jsonObject.HasField("member")) {
	        JSONObject jsonDatas = jsonObject.GetField("member");
	        foreach (JSONObject jsonData in jsonDatas.list) {
	            DefenceMemberData data = new DefenceMemberData();
	            data.Json2Data(jsonData);
	            dataList.Add(data);
	        }
	    }

        NetworkRequestManager.GetInstance().ReceiveDefenceMember(result, dataInfo, dataList);
	}
}
