/*
 * Runs an eight-slot panel where several answers are right and the player picks them one at a
 * time. Setup assumes the first four texts in the data are the right ones, shuffles all eight and
 * keeps _correctNumberList on the slots those four reach. AddSelectID collects distinct picks.
 * GetCorrectState turns Incorrect at the first wrong pick and Correct once the number of picks
 * equals the number of correct slots. OnAnswer and OnTimeUp do nothing.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Quiz
{
	public class MultiAnswers : Base
	{
		private static readonly int kAnswerNum = 8;
		private GameObject[] answers = new GameObject[kAnswerNum];
		private Vector3[] defaultPositions = new Vector3[kAnswerNum];
		/// <summary>
		/// Filled by Setup with the four slot indices that hold correct answers, so a full correct
		/// answer always takes four picks.
		/// </summary>
		private List<int> _correctNumberList = new List<int>();
		private string[] answerTexts = new string[kAnswerNum];

		/// <summary>
		/// Picks in the order made; AddSelectID refuses duplicates.
		/// </summary>
		private List<int> _selectNumberList = new List<int>();
		
		void Awake()
		{
			
			for(int i=0;i<kAnswerNum;i++)
			{
				this.answers[i] = base.transform.FindChild("Answer"+(i+1).ToString()).gameObject;
				this.defaultPositions[i] = this.answers[i].transform.localPosition;
				Utils.DeactivateChildren(this.answers[i], false);

				// Starts empty, so a slot the data never fills shows no text in OnEntry.
				this.answerTexts[i] = string.Empty;
			}
		}

		// Use this for initialization
		void Start ()
		{
		}
		
		// Update is called once per frame
		void Update ()
		{
		}

		public override void Setup(QuizData data)
		{
			if(data!=null)
			{
				
				// Slots past data.answer.Length keep whatever text they already held.
				for(int i=0;i<data.answer.Length;i++)
				{
					this.answerTexts[i] = data.answer[i];
				}
			}

			this._correctNumberList.Clear();
			for(int i=0;i<4;i++)
			{
				this._correctNumberList.Add(i);
			}

			// Five passes of random adjacent swaps over all eight text slots. The correct list of
			// indices follows each swap so it keeps naming the slots that hold correct answers.
			for(int i=0; i<5; i++)
			{
				for(int j=0; j<kAnswerNum-1; j++)
				{
					if(Random.Range(0,100)<50)
					{
						
						string tmp = answerTexts[j];
						
						answerTexts[j] = answerTexts[j+1];
						answerTexts[j+1] = tmp;

						// Example: list {0,1,2,3} and a swap at j=3. Slot 3 is in the list and 4
						// is not, so 3 is removed and 4 added, giving {0,1,2,4}. Swapping two
						// correct or two wrong slots leaves the list unchanged.
						bool correct_j = this._correctNumberList.Contains(j);
						if ( correct_j != this._correctNumberList.Contains(j+1) )
						{
							this._correctNumberList.Remove(correct_j ? j : j+1);
							this._correctNumberList.Add(correct_j ? j+1 : j);
						}
					}
				}

			}

			for(int i=0; i<kAnswerNum; i++)
			{
				SysFontText text = this.answers[i].transform.FindChild("Text").GetComponent<SysFontText>();
				if (text != null)
				{
					text.Text = string.Empty;
				}
			}
		}

		/// <summary>
		/// Returns false and leaves the list unchanged when the slot was already picked.
		/// </summary>
		public override bool AddSelectID(int select_id)
		{
			foreach(int number in this._selectNumberList)
			{
				if ( select_id == number )
				{
					return false;
				}
			}

			this._selectNumberList.Add(select_id);
			return true;
		}

		public override CorrectState GetCorrectState()
		{
			// Example: correct {1,3,4,6}. Picks {3,6} give Unsettled and picks {3,6,1,4} give
			// Correct. Any wrong pick, such as 2, gives Incorrect whatever the count.
			foreach( int selected in this._selectNumberList )
			{
				bool is_correct_select = false;
				foreach ( int correct in this._correctNumberList )
				{
					if ( selected == correct )
					{
						is_correct_select = true;
						break;
					}
				}

				if ( ! is_correct_select )
				{
					return CorrectState.Incorrect;
				}
			}

			return ( this._selectNumberList.Count == this._correctNumberList.Count ) ? CorrectState.Correct : CorrectState.Unsettled;
		}

		public override void EnterAnswers()
		{
			for(int i = 0 ; i < this.answers.Length; i++)
			{
				this.answers[i].GetComponent<exSprite>().color = new Color(1f,1f,1f,1f);
				this.answers[i].transform.localPosition = new Vector3(
					this.defaultPositions[i].x + 1000f,
					this.defaultPositions[i].y,
					this.defaultPositions[i].z);
				Utils.DeactivateChildren(this.answers[i], true);
				
				iTween.MoveTo(this.answers[i].gameObject, iTween.Hash(
					"x",this.defaultPositions[i].x,
					"time", 0.3f,
					"delay",i*0.1f,
					"easetype",iTween.EaseType.easeInOutQuart));
			}
		}
		
		public override void EscapeAnswers()
		{
			for(int i = 0 ; i < kAnswerNum; i++)
			{
				Utils.DeactivateChildren(this.answers[i], true);
				this.answers[i].GetComponentInChildren<SysFontText>().Text = string.Empty;
				this.answers[i].transform.localPosition += Vector3.up*2000f;
			}
		}
		
		public override void OnEntry()
		{
			for(int i=0; i<kAnswerNum; i++)
			{
				
				SysFontText text = this.answers[i].GetComponentInChildren<SysFontText>();
				if (text != null)
				{
					text.Text = this.answerTexts[i];
				}
			}
		}

		public override void OnAnswer(bool is_collect)
		{
		}
		
		public override void OnTimeUp()
		{
		}

		public override void Correct()
		{
			// Adds slots in index order through AddSelectID and stops as soon as GetCorrectState
			// reports Correct.
			for(int i=0; i<kAnswerNum; i++)
			{
				this.AddSelectID(i);
				if ( this.GetCorrectState() == CorrectState.Correct )
				{
					return;
				}
			}
		}

		public override List<GameObject> GetSSAnswerTargetList()
		{
			int i;
			bool flag;
			List<GameObject> result = new List<GameObject>();

			for(i=0; i<answers.Length; i++)
			{
                flag = true;
                // Leaves out hidden slots and correct slots, and returns null when nothing
                // remains.
                if (!answers[i].activeInHierarchy)
                {
                    flag = false;
                }
                else
                {
                    foreach (int correctId in _correctNumberList)
                    {
                        if (i == correctId)
                        {
                            flag = false;
                            break;
                        }
                    }
                    if (flag)
                    {
                        result.Add(answers[i]);
                    }
                }
			}

			if (result.Count < 1)
			{
				return null;
			}

			return result;
		}

		public override int GetActiveAnswersNum()
		{
			int result = 0;
			foreach (GameObject answer in answers)
			{
				if (answer.activeInHierarchy)
				{
					result++;
				}
			}
			return result;
		}

		public override int GetCorrectAnswersNum()
		{
			// Four after Setup, because the shuffle only moves entries and never adds or drops
			// them.
			return _correctNumberList.Count;
		}
	}
	
}
