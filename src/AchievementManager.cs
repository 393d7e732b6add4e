/*
 * Loads two achievement tables from JSON text resources when the singleton initializes, then turns
 * game events into unlock calls on the GooglePlayGameService singleton, always with progress 100.
 * Area achievements are matched by exact area id. Picture-book achievements unlock every entry
 * whose count threshold the collected count has reached. Initialize has to run before any unlock
 * method, because those methods iterate the arrays it fills.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// EL_Singletonで実装
/// </summary>
public class AchievementManager : EL_Singleton<AchievementManager>
{
	private const string TutorialClearAndroidId = "YOUR_TUTORIAL_ACHIEVEMENT_ID";

	// NOTE: エリアクリア時用
	private class AreaAchievement
	{
		public int areaId;
		public string androidAchievementId;

		public AreaAchievement()
		{
		}

		public void Json2Data(JSONObject json)
		{
			// Missing keys fall back to area id 0 and an empty achievement id.
			this.areaId = json.GetInt("AreaID", 0);
			this.androidAchievementId = json.GetString("AndroidAchievementId", string.Empty);
		}
	}

	/// <summary>
	/// Filled by Initialize from JSON/AreaAchievement.json, one entry per element of the top-level
	/// JSON list.
	/// </summary>
	private AreaAchievement[] areaAchievements;

	// NOTE: 図鑑登録時用
	private class PictBookAchievement
	{
		public int count;
		public string androidAchievementId;

		public PictBookAchievement()
		{
		}

		public void Json2Data(JSONObject json)
		{
			this.count = json.GetInt("Count", 0);
			this.androidAchievementId = json.GetString("AndroidAchievementId", string.Empty);
		}
	}

	private PictBookAchievement[] pictBookAchievements;

	/// <summary>
	/// 初期化
	/// </summary>
	protected override void Initialize()
	{
		TextAsset jsonText = Resources.Load("JSON/AreaAchievement.json") as TextAsset;
		JSONObject json = new JSONObject(jsonText.text);
		List<AreaAchievement> areaAchievementList = new List<AreaAchievement>();
		// Each element of the top-level list becomes one record; an empty list yields an empty
		// array, so no area unlock ever fires.
		foreach(JSONObject jsonBox in json.list)
		{
			AreaAchievement areaAchievement = new AreaAchievement();
			areaAchievement.Json2Data(jsonBox);
			areaAchievementList.Add(areaAchievement);
		}
		this.areaAchievements = areaAchievementList.ToArray();

		jsonText = Resources.Load("JSON/PictBookAchievement.json") as TextAsset;
		json = new JSONObject(jsonText.text);
		List<PictBookAchievement> pictBookAchievementList = new List<PictBookAchievement>();
		foreach(JSONObject jsonBox in json.list)
		{
			PictBookAchievement pictBookAchievement = new PictBookAchievement();
			pictBookAchievement.Json2Data(jsonBox);
			pictBookAchievementList.Add(pictBookAchievement);
		}
		this.pictBookAchievements = pictBookAchievementList.ToArray();
	}

	/// <summary>
	/// チュートリアル完了時の実績解除
	/// </summary>
	public void UnlockTutorialClearAchievement()
	{
		// The tutorial achievement id is a fixed constant, not one read from the JSON tables.
		EL_Singleton<GooglePlayGameService>.GetInstance().UnlockAchievement(TutorialClearAndroidId, 100.0f);
	}

	/// <summary>
	/// エリアクリア実績解除
	/// </summary>
	public void UnlockAreaAchievement(int areaId)
	{
		foreach(AreaAchievement areaAchievement in this.areaAchievements)
		{
			// Only the first entry with a matching area id is unlocked; the break skips later
			// duplicates, and an unknown id unlocks nothing.
			if(areaAchievement.areaId == areaId)
			{
				EL_Singleton<GooglePlayGameService>.GetInstance().UnlockAchievement(areaAchievement.androidAchievementId, 100.0f);
				break;
			}
		}
	}

	/// <summary>
	/// チュートリアル進行時の実績解除
	/// </summary>
	public void UnlockAreaAchievementWithTutorialStep(int step)
	{
	}

	/// <summary>
	/// 図鑑登録実績解除
	/// </summary>
	public void UnlockPictBookAchievement(int collectCount)
	{
		foreach(PictBookAchievement pictBookAchievement in this.pictBookAchievements)
		{
			// Every threshold reached unlocks, not just the highest: with thresholds 10, 50 and
			// 100 and collectCount 60, the 10 and 50 entries are sent. Each call sends them again.
			if(pictBookAchievement.count <= collectCount)
			{
				EL_Singleton<GooglePlayGameService>.GetInstance().UnlockAchievement(pictBookAchievement.androidAchievementId, 100.0f);
			}
		}
	}
}
