/*
 * Abstract Unity quiz component: subclasses implement the phase hooks, setup from QuizData,
 * selection tracking and the answer counts, while the base supplies a default correct state and an
 * empty incorrect handler. The base turns answer-button presses into zero-based selection ids,
 * gated by the quiz manager's state and the player's side, and hands them to AddSelectID. It also
 * spawns circle and cross mark panels that pop in and out with iTween.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Quiz
{
	#region Interface

	/// <summary> クイズインターフェイスクラス </summary>
	public abstract class Base : MonoBehaviour
	{
		#region Variables

		/// <summary> TEXT用キー辞書 </summary>
		private static Dictionary<string, int> tk;

		#endregion

		#region Virtual Methods

		/// <summary> 入力を受け付け入力フェーズに移る時の関数 </summary>
		public abstract void EnterAnswers();

		/// <summary> 回答者が入力し終わり解析フェーズに移る時の関数 </summary>
		public abstract void EscapeAnswers();

		/// <summary> 開始時に呼ばれる関数 </summary>
		public abstract void OnEntry();

		/// <summary> 
		/// 回答した時にする処理
		/// 回答者が回答した瞬間に呼ばれる
		/// </summary>
		/// <param name="is_collect"> 全部選択した時 </param>
		public abstract void OnAnswer(bool is_collect);

		/// <summary> 時間切れになった時にする処理 </summary>
		public abstract void OnTimeUp();

		/// <summary> クイズの設定 </summary>
		public abstract void Setup(QuizData data);

		/// <summary> 回答者の選択を追加する処理 </summary>
		public abstract bool AddSelectID(int select_id);

		/// <summary> 大正解の時にする処理 </summary>
		public abstract void Correct();

		/// <summary> 回答の対象リストを返す処理 </summary>
		public abstract List<GameObject> GetSSAnswerTargetList();

		/// <summary> クイズの選択肢の本数を返す処理 </summary>
		public abstract int GetActiveAnswersNum();

		/// <summary> クイズの選択肢の正解本数を返す処理 </summary>
		public abstract int GetCorrectAnswersNum();

		#endregion

		#region Public Methods

		/// <summary> 正解状態取得 </summary>
		public virtual CorrectState GetCorrectState()
		{
			// Subclasses that never settle a result keep reporting Unsettled.
			return CorrectState.Unsettled;
		}

		/// <summary> 不正解or時間切れの時にする処理 </summary>
		public virtual void Incorrect()
		{
		}

		#endregion

		#region Private Methods

		/// <summary> 選択ボタンを押した時 </summary>
		private void OnAnswerPressed(EX2D_Button button)
		{
			// 防衛側はクイズ中・レイド協力クイズ中・レイド協力クイズ待機中、それ以外はクイズ中のみ回答を受け付ける
			if (GameManager.GetInstance().IsDefender())
			{
				// Defenders may still answer during the raid co-op quiz and its wait state.
				if (QuizManager.GetInstance().state != QuizManager.State.Quiz && QuizManager.GetInstance().state != QuizManager.State.RaidCoopQuiz && QuizManager.GetInstance().state != QuizManager.State.RaidCoopQuizWait)
				{
					return;
				}
			}
			else
			{
				if (QuizManager.GetInstance().state != QuizManager.State.Quiz)
				{
					return;
				}
			}

			// Names not matched below leave id at 0, so they act like Answer1.
			int id = 0;

			// Button names Answer1 to Answer8 map to ids 0 to 7, e.g. Answer3 gives 2.
			switch (button.name)
			{
			case "Answer1":
				id = 0;
				break;
			case "Answer2":
				id = 1;
				break;
			case "Answer3":
				id = 2;
				break;
			case "Answer4":
				id = 3;
				break;
			case "Answer5":
				id = 4;
				break;
			case "Answer6":
				id = 5;
				break;
			case "Answer7":
				id = 6;
				break;
			case "Answer8":
				id = 7;
				break;
			}

			// The subclass decides whether the selection is accepted, and only an accepted one
			// plays the select sound.
			bool flag = AddSelectID(id);

			if (flag)
			{
				SoundManager.GetInstance().Play(SoundManager.SE.Select, -1);
			}
		}

		/// <summary> 〇×のバツパネルを作る処理 </summary>
		protected void CreateBatuPanel(Transform parent, float delay)
		{
			GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/sprBatu"));
			obj.transform.parent = parent;
			// The panel starts at scale zero, so it is invisible until the first tween runs.
			obj.transform.localPosition = new Vector3(-132, 3.5f, -10);
			obj.transform.localScale = new Vector3(0, 0, 0);
			// Grows to full size over 0.5 s after delay, then the second tween shrinks it back
			// starting at 1.0 + delay; with delay 0.2 it grows from 0.2 to 0.7 s, holds until 1.2
			// s and is gone at 1.7 s.
			iTween.ScaleTo(obj.gameObject,
				iTween.Hash("x", 1.0f, "y", 1.0f, "z", 1.0f,
				"time", 0.5f,
				"delay", delay,
				"easetype", iTween.EaseType.easeOutBack)
			);
			iTween.ScaleTo(obj.gameObject,
				iTween.Hash("x", 0.0f, "y", 0.0f, "z", 0.0f,
				"time", 0.5f,
				"delay", 1.0f + delay,
				"easetype", iTween.EaseType.easeInBack)
			);
		}
		
		/// <summary> 〇×の丸パネルを作る処理 </summary>
		protected void CreateMaruPanel(Transform parent, float delay)
		{
			// Same placement and timing as the cross panel, using the circle prefab.
			GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/sprMaru"));
			obj.transform.parent = parent;
			obj.transform.localPosition = new Vector3(-132, 3.5f, -10);
			obj.transform.localScale = new Vector3(0, 0, 0);
			iTween.ScaleTo(obj.gameObject,
				iTween.Hash("x", 1.0f, "y", 1.0f, "z", 1.0f,
				"time", 0.5f,
				"delay", delay,
				"easetype", iTween.EaseType.easeOutBack)
			);
			iTween.ScaleTo(obj.gameObject,
				iTween.Hash("x", 0.0f, "y", 0.0f, "z", 0.0f,
				"time", 0.5f,
				"delay", 1.0f + delay,
				"easetype", iTween.EaseType.easeInBack)
			);
		}

		#endregion
	}

	#endregion
}
