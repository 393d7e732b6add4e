/*
 * Fetches the day's login quiz and records in PlayersStatus whether a quiz is held and still
 * playable. Verify then just finishes, while Setup plays the quiz through LoginQuizController.
 * Finish runs the completion callback once and destroys this object, so each instance serves one
 * request.
 */
using UnityEngine;
using System;

//ログインクイズ (プレハブ Prefabs/LoginQuiz/LoginQuizManager): 今日のクイズを /loginquiz/get で取り、出題は LoginQuizController
public class LoginQuizManager : MonoBehaviour
{
	private Action m_onStart;
	private Action m_onComplete;

	//ワールドの割り込みダイアログ: 今日のクイズの有無だけ確かめて閉じる (ボタンの表示が変わる)
	public void Verify(Action onExit)
	{
		m_onComplete = onExit;
		NetworkRequestManager.GetInstance().requestLoginQuizData(OnVerifyComplete);
	}

	private void OnVerifyComplete(int result, LoginQuizData quizData)
	{
		// Verify finishes even when the request fails, recording the quiz as not held.
		SetQuizState(result, quizData);
		Finish();
	}

	//ボタンから: 今日のクイズを取り、出題して、答え終えたら閉じる
	public void Setup(Action onStart, Action onComplete)
	{
		m_onStart = onStart;
		m_onComplete = onComplete;
		RequestQuiz();
	}

	private void RequestQuiz()
	{
		NetworkRequestManager.GetInstance().requestLoginQuizData(OnSetupComplete);
	}

	private void OnSetupComplete(int result, LoginQuizData quizData)
	{
		if (result < 0)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.PARAM_TYPE.LOGIN_QUIZ, result, (_result) => {
				if (_result == DialogManager.RETRY_STATUS_RETRY)
				{
					RequestQuiz();
				}
				else
				{
					Finish();
				}
			});
			return;
		}
		SetQuizState(result, quizData);
		// Read after SetQuizState has updated it, so a day with no playable quiz finishes without
		// calling onStart.
		if (!EL_Singleton<PlayersStatus>.GetInstance().IsPlayableLoginQuiz)
		{
			Finish();
			return;
		}
		if (m_onStart != null)
		{
			m_onStart();
		}
		EL_Singleton<LoginQuizController>.GetInstance().Play(quizData, () => {
			//答えたら今日はもう遊べない
			EL_Singleton<PlayersStatus>.GetInstance().IsPlayableLoginQuiz = false;
			Finish();
		});
	}

	//成功応答ならクイズ開催中。問題があれば (id>0) 今日はまだ遊べる
	private void SetQuizState(int result, LoginQuizData quizData)
	{
		// Result 0 with id 12 means held and playable, result 0 with id 0 means held but not
		// playable, and a negative result means neither.
		bool hold = result >= 0;
		EL_Singleton<PlayersStatus>.GetInstance().SetHoldLoginQuiz(hold);
		EL_Singleton<PlayersStatus>.GetInstance().IsPlayableLoginQuiz = hold && quizData != null && quizData.id > 0;
	}

	private void Finish()
	{
		Action onComplete = m_onComplete;
		m_onComplete = null;
		// Unity destroys the object at the end of the frame, so onComplete still runs below.
		Destroy(gameObject);
		if (onComplete != null)
		{
			onComplete();
		}
	}
}
