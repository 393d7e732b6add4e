/*
 * Loops the idle clip and plays a correct or wrong reaction clip, returning to the idle loop when
 * the reaction ends.
 */
using UnityEngine;
using System.Collections;

//ログインクイズの猫: 待機ループと、正解 (にゃお)・不正解 (ジト目) の反応。反応が終わると待機へ戻る
public class LoginQuizNekoAnimation : MonoBehaviour
{
	public enum NEKO_ANIM_TYPE
	{
		LOOP_1,
		NYAO,
		JITOME,
	}

	public void Play(NEKO_ANIM_TYPE type)
	{
		// Stopping coroutines first means a new clip cancels any pending return from an earlier
		// reaction.
		StopAllCoroutines();
		// Clip names are the enum names.
		animation.Play(type.ToString());
		if (type != NEKO_ANIM_TYPE.LOOP_1)
		{
			StartCoroutine(BackToLoop(type.ToString()));
		}
	}

	private IEnumerator BackToLoop(string clip)
	{
		while (animation.IsPlaying(clip))
		{
			yield return null;
		}
		animation.Play(NEKO_ANIM_TYPE.LOOP_1.ToString());
	}
}
