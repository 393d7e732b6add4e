/*
 * Manages the set of answer buttons under this object. `Start` gathers them ordered by GameObject
 * name and records the first one's local position as the top slot. `Initialize` and `SetActive`
 * are only usable after `Start`. `AnimateResult` moves the chosen answer, plus the correct one
 * after a miss, toward the top and slides the rest off to the left.
 */
using UnityEngine;
using System.Linq;

public class LoginQuizAnswerController : MonoBehaviour {
 	private const float OUT_SCREEN = 600;

	private Vector3 m_answerTopLocalPos;
	private LoginQuizAnswer[] answers;

	// Use this for initialization
	void Start () {
		// Ordering by name makes index i match `info[i]` in `Initialize`.
		answers = GetComponentsInChildren<LoginQuizAnswer>().OrderBy(lqa => lqa.gameObject.name).ToArray();
		m_answerTopLocalPos = answers[0].transform.localPosition;
	}

	/// <summary>
	/// `info` must hold at least as many entries as there are answers.
	/// </summary>
	public void Initialize(LoginQuizData.AnswerInfo[] info){
		for(int i = 0; i < answers.Length; i++){
			answers[i].Initialize(info[i]);
		}
	}

	public void SetActive(bool isActive){
		foreach(LoginQuizAnswer ans in answers){
			ans.GetComponent<EX2D_Button>().ButtonEnable = isActive;
		}
	}


	public void AnimateResult(bool isCorrect){
		int counter = 0;
		foreach(LoginQuizAnswer ans in answers){
			// The stagger counts only answers that slide away; the third such answer starts at 0.1
			// s.
			float d = counter * 0.05f;

			if(isCorrect){
				if(ans.IsSelect){
					iTween.MoveTo(ans.gameObject, iTween.Hash("islocal", true, "y", m_answerTopLocalPos.y, "deleay", 0.3f));
					ans.ShowResult ();
				}else{
					// `MoveAdd` shifts the answer by its local x minus `OUT_SCREEN`, so an answer
					// at x 0 moves 600 units left.
					iTween.MoveAdd(ans.gameObject, iTween.Hash("islocal", true, "x", ans.transform.localPosition.x - OUT_SCREEN, "delay", d));
					counter++;
				}
			}else{
				if(ans.IsSelect){
					iTween.MoveTo(ans.gameObject, iTween.Hash("islocal", true, "y", m_answerTopLocalPos.y, "deleay", 0.3f));
					ans.ShowResult ();
				}else if( ans.IsCorrect ){
					// After a wrong pick, the correct answer sits 70 units below the selected one.
					iTween.MoveTo(ans.gameObject, iTween.Hash("islocal", true, "y", m_answerTopLocalPos.y - 70, "deleay", 0.3f));
					ans.ShowResult ();
				}else{
					iTween.MoveAdd(ans.gameObject, iTween.Hash("islocal", true, "x", ans.transform.localPosition.x - OUT_SCREEN, "delay", d));
					counter++;
				}
			}
		}
	}
}
