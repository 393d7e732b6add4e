/*
 * Runs one quiz round. Play resets the UI, and one frame later the question and answers appear.
 * The first decided answer locks input, plays the right or wrong reaction and sends the result;
 * the reply shows the running total and the close button, which runs onEnd once. m_isDecided
 * guards both answer presses and decisions, so only the first answer counts.
 */
using UnityEngine;
using System;
using System.Collections;

//ログインクイズの出題: 問題と4択を見せ、選ばれた答えを /loginquiz/result に送って正解数を見せる
public class LoginQuizController : EL_Singleton<LoginQuizController>
{
	[SerializeField]
	private SysFontText m_questionText;
	[SerializeField]
	private LoginQuizAnswerController m_answerController;
	[SerializeField]
	private LoginQuizWizController m_wizController;
	//累計正解数
	[SerializeField]
	private SysFontText m_correctTotalText;
	[SerializeField]
	private EX2D_Button m_closeButton;

	private LoginQuizData m_quizData;
	private Action m_onEnd;
	private bool m_isDecided;
	private LoginQuizData.ResultRequestParam m_resultParam;

	protected override void Awake()
	{
		base.Awake();
		//答えのボタンは LoginQuizAnswerController の子 (名前順が答えの順)
		for (int i = 0; i < LoginQuizData.ANSWER_NUM; i++)
		{
			m_answerController.transform.Find("Answer" + (i + 1)).GetComponent<LoginQuizAnswer>();
		}
	}

	public void Play(LoginQuizData quizData, Action onEnd)
	{
		m_quizData = quizData;
		m_onEnd = onEnd;
		// Reset on each Play so the controller can run another round.
		m_isDecided = false;
		m_closeButton.gameObject.SetActive(false);
		m_correctTotalText.gameObject.SetActive(false);
		StartCoroutine(PlayStart());
	}

	//答えの並びは LoginQuizAnswerController の Start で決まるので1フレーム待つ
	private IEnumerator PlayStart()
	{
		yield return null;
		m_questionText.Text = m_quizData.text;
		m_answerController.Initialize(m_quizData.answers);
		m_answerController.SetActive(true);
		m_wizController.Initialize();
	}

	//答えのボタン: 押されたボタンの答えが選ばれる (OnDecide のタップ位置の当たり判定はボタンが押された時点で済んでいる)
	private void OnPressedAnswer(EX2D_Button button)
	{
		if (m_isDecided)
		{
			return;
		}
		LoginQuizAnswer answer = button.GetComponent<LoginQuizAnswer>();
		if (answer != null)
		{
			// Selection is passed to the answer's own OnSelected handler.
			answer.gameObject.SendMessage("OnSelected");
		}
	}

	public void RecieveDecide(LoginQuizAnswer answer)
	{
		if (m_isDecided)
		{
			return;
		}
		// Set before anything else, so a second answer, even in the same frame, returns early.
		m_isDecided = true;
		m_answerController.SetActive(false);
		m_answerController.AnimateResult(answer.IsCorrect);
		m_wizController.SetUntouchable();
		if (answer.IsCorrect)
		{
			m_wizController.PlayCorrect();
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Good);
		}
		else
		{
			m_wizController.PlayIncorrect();
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Cancel);
		}
		// Kept in a field so a retry from the error dialog resends the same answer.
		m_resultParam = new LoginQuizData.ResultRequestParam();
		m_resultParam.IsCorrect = answer.IsCorrect;
		m_resultParam.QuizId = m_quizData.id;
		SendResult();
	}

	private void SendResult()
	{
		NetworkRequestManager.GetInstance().requestLoginQuizResult(m_resultParam, OnResultComplete);
	}

	private void OnResultComplete(int result, LoginQuizResultData resultData)
	{
		if (result < 0)
		{
			// Retry resends; any other choice closes as if the close button were pressed, which
			// runs onEnd without a total shown.
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.PARAM_TYPE.LOGIN_QUIZ, result, (_result) => {
				if (_result == DialogManager.RETRY_STATUS_RETRY)
				{
					SendResult();
				}
				else
				{
					OnPressedClose(null);
				}
			});
			return;
		}
		m_correctTotalText.gameObject.SetActive(true);
		m_correctTotalText.Text = resultData.m_correctAnswerTotal.ToString();
		m_closeButton.gameObject.SetActive(true);
	}

	private void OnPressedClose(EX2D_Button button)
	{
		m_closeButton.gameObject.SetActive(false);
		// Cleared before the call, so extra close presses do nothing.
		Action onEnd = m_onEnd;
		m_onEnd = null;
		if (onEnd != null)
		{
			onEnd();
		}
	}
}
