using UnityEngine;

/// <summary>
/// Stands in for the Google Play games service (achievements): a plain stand-in that logs, as the sign-in stand-in does.
/// </summary>
public class GooglePlayGameService : EL_Singleton<GooglePlayGameService>
{
	protected override void Initialize(){
	}

	public void UnlockAchievement(string achievementId, float progress)
	{
		Debug.Log("GooglePlayGameService: UnlockAchievement " + achievementId + " " + progress + "%");
	}

	public void ShowAchievements()
	{
		Debug.Log("GooglePlayGameService: ShowAchievements");
	}
}
