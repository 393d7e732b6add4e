/*
 * Gathers up to four reward sections from one JSON object: a daily present, a list of personal
 * presents, and total and team presents that share the PvnEventPresentTotalData type. Each section
 * is parsed only when its key exists, so an absent section leaves its field null or the list as it
 * was.
 */
using System.Collections.Generic;

public class DefencePresentData : AbstractData
{
	public PvnEventPresent dailyPresent;

	public PvnEventPresentTotalData totalPresent;

	public PvnEventPresentTotalData teamPresent;

	public List<PvnEventPresentPersonalData> personalPresent = new List<PvnEventPresentPersonalData>();

	public DefencePresentData()
	{
	}

	public void json2PresentData(JSONObject jsonObject)
	{
		if (jsonObject.HasField("defDatRwd"))
		{
			dailyPresent = new PvnEventPresent();
			dailyPresent.json2Data(jsonObject.GetField("defDatRwd"));
		}
		if (jsonObject.HasField("defPsnlRwd"))
		{
			JSONObject field = jsonObject.GetField("defPsnlRwd");
			// Each array element becomes its own entry. The list is never cleared, so a second
			// call appends to the entries from the first.
			foreach (JSONObject item in field.list)
			{
				PvnEventPresentPersonalData pvnEventPresentPersonalData = new PvnEventPresentPersonalData();
				pvnEventPresentPersonalData.json2Data(item);
				personalPresent.Add(pvnEventPresentPersonalData);
			}
		}
		if (jsonObject.HasField("defTtlRwd"))
		{
			totalPresent = new PvnEventPresentTotalData();
			totalPresent.json2Data(jsonObject.GetField("defTtlRwd"));
		}
		if (jsonObject.HasField("defTeamRwd"))
		{
			teamPresent = new PvnEventPresentTotalData();
			teamPresent.json2Data(jsonObject.GetField("defTeamRwd"));
		}
	}

	public override bool validateData()
	{
		return true;
	}
}
