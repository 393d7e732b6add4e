/*
 * Sends a member-info packet holding only the base room, routing and type fields, since its data
 * object adds nothing.
 */
using System;

public class RaidMemberInfoModel : RaidModelBase
{
	public RaidMemberInfoData	data = new RaidMemberInfoData();

	public RaidMemberInfoModel()
	{
	}

	public override string Serialize(JSONObject obj)
	{
		if (obj == null)
		{
			obj = new JSONObject(JSONObject.Type.OBJECT);
		}

		return base.Serialize(obj);
	}
}
