/*
 * Runs a two-slot panel with one right answer, following the same call order as Answers4 but with
 * no texts, buttons or shuffle. Setup makes slot 0 correct whatever data is passed. Picks go to
 * _selectID, and GetCorrectState compares that with _correctNumber. EnterAnswers slides both slots
 * in from the right, EscapeAnswers slides them out sideways, and OnAnswer and OnTimeUp only move
 * and mark slots.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Quiz
{
	public class MaruBatu : Base
	{
		private static readonly int kAnswerNum = 2;
		private GameObject[] answers = new GameObject[kAnswerNum];
		private Vector3[] defaultPositions = new Vector3[kAnswerNum];
		private int _correctNumber = -1;

		private int _selectID = -1;



		public int correctNumber
		{
			get
			{
				return this._correctNumber;
			}
		}

		void Awake()
		{
			
			for(int i=0;i<kAnswerNum;i++)
			{
				// Index i maps to child Answer(i+1).
				this.answers[i] = base.transform.FindChild("Answer"+(i+1).ToString()).gameObject;
				this.defaultPositions[i] = this.answers[i].transform.localPosition;
				Utils.DeactivateChildren(this.answers[i], false);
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
			// data is ignored, so Answer1 is always the correct slot.
			this._correctNumber	= 0;
		}

		public override bool AddSelectID(int select_id)
		{
			this._selectID = select_id;
			return true;
		}
		
		public override CorrectState GetCorrectState()
		{
			
			if ( this._selectID != -1 )
			{
				return ( this._selectID == this._correctNumber ) ? CorrectState.Correct : CorrectState.Incorrect;
			}
			
			
			return CorrectState.Unsettled;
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
				// Moves outward from the current local x. (i%2)*2-1 gives -1 for slot 0 and +1 for
				// slot 1, so the first slot goes 800 left and the second 800 right.
				iTween.MoveTo(this.answers[i].gameObject, iTween.Hash(
						"x",this.answers[i].transform.localPosition.x + 800f*((i%2)*2-1),
					"islocal", true,
					"time", 0.3f,
					"delay",i*0.1f,
					"easetype",iTween.EaseType.easeInOutQuart));
			}
		}
		
		public override void OnEntry()
		{
			
		}
		
		public override void OnAnswer(bool is_collect)
		{

			// A right pick only rises to y 120; a wrong pick is greyed and stops at 112.2. The
			// other slot is not touched here.
			float y = 120f;
			if ( is_collect )
			{
			}
			else
			{
				this.answers[this._selectID].GetComponent<exSprite>().color = new Color(0.5f,0.5f,0.5f,1f);
				
				y = 112.2f;
				
			}

			iTween.MoveTo(this.answers[this._selectID],
			              iTween.Hash("isLocal",true,
			            "y",y,
			            "time",0.5f,
			            "easetype",iTween.EaseType.easeInOutQuart));

		}
		
		public override void OnTimeUp()
		{
			for(int i = 0 ; i < kAnswerNum ; i++ )
			{
				// The wrong slot drops to y -200 over 2 s, and the correct slot rises to 120 with
				// CreateMaruPanel.
				if ( ! this.answers[i].activeInHierarchy || i == this._correctNumber )
				{
					continue;
				}

				iTween.MoveTo(this.answers[i].gameObject,
				              iTween.Hash("isLocal",true,"y",-200,"time",2f));
			}
			if (correctNumber != -1)
			{
				iTween.MoveTo(this.answers[this.correctNumber],
				              iTween.Hash("isLocal",true,"y",120f,"time",0.5f,
				            "easetype",iTween.EaseType.easeInOutQuart));
				this.CreateMaruPanel( this.answers[this.correctNumber].transform, 0f );
			}
		}

		public override void Correct()
		{
			for(int i=0; i<kAnswerNum; i++)
			{
				this.AddSelectID(i);
				if ( this.GetCorrectState() == CorrectState.Correct )
				{
					return;
				}
			}
		}

		/// <summary>
		/// Sets the pick to the first slot that does not score Correct; with slot 0 correct, that
		/// is slot 1.
		/// </summary>
		public override void Incorrect()
		{
			for(int i=0; i<kAnswerNum; i++)
			{
				this.AddSelectID(i);
				if ( this.GetCorrectState() != CorrectState.Correct )
				{
					return;
				}
			}
		}

		public override List<GameObject> GetSSAnswerTargetList()
		{
			int i;
			List<GameObject> result = new List<GameObject>();

			for(i=0; i<answers.Length; i++)
			{
				// Yields the visible wrong slot, or null when it is hidden.
				if (answers[i].activeInHierarchy && i!=_correctNumber)
				{
					result.Add(answers[i]);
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
			return 1;
		}
	}
}
