/*
 * Reads up to four optional reward sections: daily, total, team and a list of score rewards. Each
 * section has its own nested class. All of them carry an isPresent flag and a bannerName, and
 * ScoreReward keys on a score where the others use an order. The constants name the JSON keys, but
 * json2Data spells out the same literals, so changing a constant alone does not change what is
 * parsed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DefenceRewardData : AbstractData
{
	public class DailyReward
	{
		public int order;

		public bool isPresent;

		public string bannerName;

		/// <summary>
		/// Filled from the "calcDate" key of the daily section.
		/// </summary>
		public string date;

		public DailyReward()
		{
		}
	}

	public class TotalReward
	{
		public int order;

		public bool isPresent;

		public string bannerName;

		public TotalReward()
		{
		}
	}

	public class ScoreReward
	{
		/// <summary>
		/// Read from the "acp" key of each score entry.
		/// </summary>
		public int score;

		public bool isPresent;

		public string bannerName;

		public ScoreReward()
		{
		}
	}

	public class TeamReward
	{
		public int order;

		public bool isPresent;

		public string bannerName;

		public string date;

		public TeamReward()
		{
		}
	}

	public const string DAILY_REWARD = "defDayRwd";

	public const string TOTAL_REWARD = "defTtlRwd";

	public const string SCORE_REWARD = "defPsnlRwd";

	public const string TEAM_REWARD = "defTeamRwd";

	public const string COMMON_ORDER = "order";

	public const string COMMON_PRESENT = "presentAdded";

	public const string COMMON_BANNER = "bannerImg";

	public const string SCORE_POINT = "acp";

	public const string DAILY_DATE = "calcDate";

	public DailyReward dailyData;

	public TotalReward totalData;

	public TeamReward teamData;

	/// <summary>
	/// A section absent from the JSON leaves dailyData, totalData or teamData null. scoreData
	/// starts empty and only grows.
	/// </summary>
	public List<ScoreReward> scoreData = new List<ScoreReward>();

	public DefenceRewardData()
	{
	}

	public override void json2Data(JSONObject jsonObject)
	{
		if (jsonObject.HasField("defDayRwd"))
		{
			dailyData = new DailyReward();
			JSONObject field = jsonObject.GetField("defDayRwd");
			dailyData.order = getJsonIntField(field, "order");
			// isPresent comes from the boolean "presentAdded" key in every section.
			dailyData.isPresent = getJsonBoolField(field, "presentAdded");
			dailyData.bannerName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(field, "bannerImg"));
			dailyData.date = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(field, "calcDate"));
		}
		if (jsonObject.HasField("defTtlRwd"))
		{
			totalData = new TotalReward();
			JSONObject field2 = jsonObject.GetField("defTtlRwd");
			totalData.order = getJsonIntField(field2, "order");
			totalData.isPresent = getJsonBoolField(field2, "presentAdded");
			totalData.bannerName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(field2, "bannerImg"));
		}
		if (jsonObject.HasField("defPsnlRwd"))
		{
			// Each element of the "defPsnlRwd" array adds one ScoreReward. The list is appended
			// to, not reset, across calls.
			ArrayList list = jsonObject.GetField("defPsnlRwd").list;
			foreach (JSONObject item in list)
			{
				ScoreReward scoreReward = new ScoreReward();
				scoreReward.score = getJsonIntField(item, "acp");
				scoreReward.isPresent = getJsonBoolField(item, "presentAdded");
				scoreReward.bannerName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(item, "bannerImg"));
				scoreData.Add(scoreReward);
			}
		}
		if (jsonObject.HasField("defTeamRwd"))
		{
			teamData = new TeamReward();
			JSONObject field3 = jsonObject.GetField("defTeamRwd");
			teamData.order = getJsonIntField(field3, "order");
			teamData.isPresent = getJsonBoolField(field3, "presentAdded");
			teamData.bannerName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(field3, "bannerImg"));
		}
	}

	public override bool validateData()
	{
		return true;
	}

	public virtual void print()
	{
	}
}
