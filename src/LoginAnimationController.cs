/*
 * Plays the board-in clip and then the stamp clip for the given day, and advances
 * LoginBonusManager one phase after each clip stops.
 */
using UnityEngine;
using System.Collections;

//ログインボーナスのスタンプ演出: 板の差し込みとその日のスタンプ押しを再生し、終わるごとに LoginBonusManager の段階を進める
public class LoginAnimationController : MonoBehaviour
{
	private const string CLIP_ITA_IN = "ita_in";
	private const string CLIP_STAMP_IN = "stamp_in";

	//stampOrder は今日のスタンプの日 (1から)。その日の枠にスタンプを押す
	public void Initialize(int stampOrder)
	{
		StartCoroutine(PlayStamp(stampOrder));
	}

	private IEnumerator PlayStamp(int stampDay)
	{
		animation.Play(CLIP_ITA_IN);
		while (animation.IsPlaying(CLIP_ITA_IN))
		{
			yield return null;
		}
		// Advanced only after the board clip has finished.
		EL_Singleton<LoginBonusManager>.GetInstance().PhaseChange(LoginBonusManager.PHASE_ITA_IN);

		// The clip name is the base name plus the day, so day 3 plays "stamp_in3".
		string stampClip = CLIP_STAMP_IN + stampDay;
		animation.Play(stampClip);
		while (animation.IsPlaying(stampClip))
		{
			yield return null;
		}
		EL_Singleton<LoginBonusManager>.GetInstance().PhaseChange(LoginBonusManager.PHASE_STAMP_IN);
	}
}
