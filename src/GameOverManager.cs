/*
 * Waits for the player on the game over screen. Continue asks the server to check the continue; on
 * success it stores the returned status, calls QuizManager.SetResurrectionAll and closes with
 * CONTINUE. Giving up closes with CLOSE. Close destroys the screen and hands the result to the
 * callback given to Init.
 */
using UnityEngine;
using System;

/// The game over screen: continue (the server spends the crystal and the deck revives) or give up.
public class GameOverManager : EL_Singleton<GameOverManager>
{
	public enum RESULT
	{
		CLOSE,
		CONTINUE,
		RAID_TIMEUP,
	}

	public bool isInitialized = false;
	private Action<RESULT> onResult;
	private bool isRequesting = false;

	protected override void Initialize()
	{
	}

	public void Init(Action<RESULT> _onResult)
	{
		onResult = _onResult;
		isRequesting = false;
		isInitialized = true;
	}

	/// コンティニュー: サーバーが認めたら復活する
	private void OnPushContinue(EX2D_Button button)
	{
		if (isRequesting)
		{
			return;
		}
		// isRequesting blocks a second continue, and also the give up button, until the server
		// answers.
		isRequesting = true;
		NetworkRequestManager.GetInstance().requestCheckContinue(OnCheckContinue);
	}

	private void OnCheckContinue(int result, UserStatusData userStatusData)
	{
		isRequesting = false;
		if (result < 0)
		{
			// 失敗 (クリスタル不足など) はエラーを出し、再試行か、ゲームオーバー画面のまま
			DialogManager.GetInstance().InvokeNetworkErrorDialog(DialogManager.Type.YESNO, result, (int _ret) =>
			{
				if (_ret == (int)DialogManager.Result.YES)
				{
					// A retry goes through the press handler again, which works because
					// isRequesting was already cleared above.
					OnPushContinue(null);
				}
			});
			return;
		}
		EL_Singleton<PlayersStatus>.GetInstance().SetUserStatusData(userStatusData, true);
		EL_Singleton<QuizManager>.GetInstance().SetResurrectionAll();
		Close(RESULT.CONTINUE);
	}

	/// あきらめる
	private void OnPushClose(EX2D_Button button)
	{
		if (!isRequesting)
		{
			Close(RESULT.CLOSE);
		}
	}

	private void Close(RESULT result)
	{
		isInitialized = false;
		Action<RESULT> cb = onResult;
		onResult = null;
		Destroy(gameObject);
		if (cb != null)
		{
			cb(result);
		}
	}
}
