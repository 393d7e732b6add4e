/*
 * Runs a four-slot quiz panel where exactly one answer is right. Awake caches each AnswerN child,
 * its resting position and its button. Setup then fills the texts and picks the correct slot, and
 * later calls animate the panel through entry, answering and time-up. Setup must run before
 * OnEntry, because Setup blanks the labels and OnEntry copies answerTexts into them. The pick
 * lives in _selectID and the right slot in _correctNumber; GetCorrectState compares the two, and
 * OnAnswer, OnTimeUp and GetSSAnswerTargetList read both to choose which slots to move, mark or
 * offer.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Quiz
{
	public class Answers4 : Base
	{
		private static readonly int kAnswerNum = 4;
		private GameObject[] answers = new GameObject[kAnswerNum];
		private Vector3[] defaultPositions = new Vector3[kAnswerNum];
		/// <summary>
		/// Stays -1 until Setup runs; OnTimeUp skips the correct-slot animation while it is -1.
		/// </summary>
		private int _correctNumber = -1;
		private string[] answerTexts = new string[kAnswerNum];

		EX2D_Button[] _buttons = new EX2D_Button[Answers4.kAnswerNum];

		/// <summary>
		/// -1 means nothing has been picked, which GetCorrectState reports as Unsettled.
		/// </summary>
		private int _selectID = -1;
		/// <summary>
		/// Copied from QuizManager when the object is created, and again in Setup when the reject
		/// flag is 1. EnterAnswers hides every slot from this count upward.
		/// </summary>
		public int answer_count = QuizManager.answer_count;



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
				// Slots are found by name, so index i maps to child Answer(i+1).
				this.answers[i] = base.transform.FindChild("Answer"+(i+1).ToString()).gameObject;
				// Kept so EnterAnswers can slide each slot back here after EscapeAnswers has
				// pushed it away.
				this.defaultPositions[i] = this.answers[i].transform.localPosition;
				Utils.DeactivateChildren(this.answers[i], false);
				_buttons[i] = this.answers[i].GetComponent<EX2D_Button>();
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
			for(int i=0;i<kAnswerNum;i++)
			{
				// Assumes data.answer holds at least four entries.
				answerTexts[i] = data.answer[i];
			}

				//cheat
				int cheatIndex = 0;
				// Counts answers whose first three characters are equal. Only when exactly one
				// answer matches does GameManager's counter go up and a "{id,char}," entry get
				// added. Example: texts "aaa1", "bcd", "xyz", "ppq" give cheatCount 1 and
				// cheatIndex 0, and append "{id,a},".
				int cheatCount = 0;
				for(int i=0; i<kAnswerNum; i++)
				{
					if(answerTexts[i].Length>=3)
					{
						if(answerTexts[i][0]==answerTexts[i][1] && answerTexts[i][1]==answerTexts[i][2])
						{
							cheatCount++;
							cheatIndex = i;
						}
					}

				}
				if(cheatCount==1)
				{
					EL_Singleton<GameManager>.GetInstance().m_quizCheatCount++;
					EL_Singleton<GameManager>.GetInstance().m_quizCheatStr += "{"+data.id.ToString()+","+answerTexts[cheatIndex][0]+"},";
				}
			}
			

			//defender
			if( EL_Singleton<GameManager>.GetInstance().IsDefender() )
			{
				// The defender side takes the correct slot from the data and keeps the texts in
				// data order.
				this._correctNumber = data.correctNo;
			}
			else
			{
				// The other side assumes the correct text arrives in slot 0, then shuffles it and
				// tracks where it lands. If the flag is neither 0 nor 1, nothing is shuffled and
				// slot 0 stays correct.
				_correctNumber = 0;

				if(Game.SaveData.GetInt("if_reject_answer", 0)==1)
				{
					answer_count = QuizManager.answer_count;

					// With two or three choices, slot 0 is swapped with one random slot below
					// answer_count, so the correct text stays among the visible slots. The integer
					// Random.Range excludes its upper bound, so answer_count 3 gives 0, 1 or 2.
					if(answer_count==2 || answer_count==3)
					{
						string tmp = answerTexts[0];
						int index = Random.Range(0, answer_count);
						tmp = answerTexts[0];
						answerTexts[0] = answerTexts[index];
						answerTexts[index] = tmp;
						_correctNumber = index;
					}
					else if(answer_count==4)
					{
						// Five passes of coin-flip adjacent swaps, with _correctNumber following
						// its text. Example: correct at 0; a swap at i=0 moves it to 1, and a swap
						// at i=1 in the same pass moves it on to 2.
						for(int j=0; j<5; j++)
						{
							for(int i=0; i<kAnswerNum-1; i++)
							{
								if(Random.Range(0,100)<50)
								{
									
									string tmp = answerTexts[i];
									
									answerTexts[i] = answerTexts[i+1];
									answerTexts[i+1] = tmp;
									
									if(i==correctNumber)
									{
										_correctNumber = i+1;
									}
									else if(correctNumber==(i+1))
									{
										_correctNumber = i;
									}
								}
							}
						}
					}
				}
				else if(Game.SaveData.GetInt("if_reject_answer", 0)==0)
				{
					for(int j=0; j<5; j++)
					{
						for(int i=0; i<kAnswerNum-1; i++)
						{
							if(Random.Range(0,100)<50)
							{
								
								string tmp = answerTexts[i];
								
								answerTexts[i] = answerTexts[i+1];
								answerTexts[i+1] = tmp;
								
								if(i==correctNumber)
								{
									_correctNumber = i+1;
								}
								else if(correctNumber==(i+1))
								{
									_correctNumber = i;
								}
							}
						}
					}
				}
			}




			// Labels are blanked here and filled only in OnEntry, so the texts stay hidden until
			// then.
			for(int i=0; i<kAnswerNum; i++)
			{
				SysFontText text = this.answers[i].transform.FindChild("Text").GetComponent<SysFontText>();
				if (text != null)
				{
					text.Text = string.Empty;
				}
			}
		}

		public int GetSelectNo()
		{
			return _selectID;
		}
		
		/// <summary>
		/// Picks the lowest slot that is not correct: 0, or 1 when slot 0 is correct.
		/// </summary>
		public void SelectIncorrectID()
		{
			for(int i=0;i<Answers4.kAnswerNum;i++)
			{
				if(i!=_correctNumber)
				{
					this._selectID = i;
					break;
				}
			}
		}

		/// <summary>
		/// Replaces any earlier pick and always accepts it.
		/// </summary>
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
				// Each slot is reset to opaque white, placed 1000 units right of its rest spot and
				// tweened back over 0.3 s. Slot i waits i*0.1 s, so the slots arrive one after
				// another.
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

				// Buttons stay off during the slide; OnEntry turns them back on.
				_buttons[i].ButtonEnable = false;
			}


			if(Game.SaveData.GetInt("if_reject_answer", 0)==1)
			{
				// With the reject flag on, slots from answer_count upward are hidden. For two or
				// three choices the whole panel is moved to a fixed y; four choices leave it in
				// place.
				for(int i=answer_count;i<4;i++)
				{
					answers[i].SetActive(false);
				}

				Vector3 tmpPos = this.transform.localPosition;
				if(answer_count==2)
				{
					this.transform.localPosition = new Vector3(tmpPos.x, -75.51245f, tmpPos.z);
				}
				else if(answer_count==3)
				{
					this.transform.localPosition = new Vector3(tmpPos.x, -40.19604f, tmpPos.z);
				}
			}



		}

		public override void EscapeAnswers()
		{
			for(int i = 0 ; i < kAnswerNum; i++)
			{
				Utils.DeactivateChildren(this.answers[i], true);
				this.answers[i].GetComponentInChildren<SysFontText>().Text = string.Empty;
				// The slot jumps 2000 units up with no tween; EnterAnswers later restores all
				// three coordinates from defaultPositions.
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
					text.Text = answerTexts[i];
				}
				_buttons[i].ButtonEnable = true;
			}
		}

		public override void OnAnswer(bool is_collect)
		{
			for(int  i=0;i<kAnswerNum;i++)
			{
				// Skips the picked slot, hidden slots and, after a wrong pick, the correct slot,
				// because those stay on screen. Every other slot loses its text, slides to x 1000
				// and stops taking input.
				if ( i == this._selectID || (!this.answers[i].activeInHierarchy) ||
				    (! is_collect && i == this.correctNumber ) )
				{
					continue;
				}

				this.answers[i].GetComponentInChildren<SysFontText>().Text = string.Empty;
				
				iTween.MoveTo(this.answers[i].gameObject,iTween.Hash("x",1000,"time",2f));
				
				_buttons[i].ButtonEnable = false;
			}

			float y = 120f;
			if ( is_collect )
			{
				// _selectID indexes answers directly here and below, so a pick must have been made
				// first.
				this.CreateMaruPanel( this.answers[this._selectID].transform, 0f );
				
				GameObject maru_effect = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/PanelSweep"));
				maru_effect.transform.parent = this.answers[this._selectID].transform;
				maru_effect.transform.localPosition = new Vector3(-187.38f,2.5f,-10f);
				maru_effect.transform.localScale = new Vector3(0.45f,0.45f,1f);
			}
			else
			{
				// On a wrong pick, the correct slot rises to local y 41.9 and gets CreateMaruPanel
				// with 0.2. The picked slot gets CreateBatuPanel with 0, is greyed, and stops at
				// 112.2 instead of 120.
				iTween.MoveTo(this.answers[this.correctNumber],
				              iTween.Hash("isLocal",true,
				            "y",41.9f,
				            "time",0.5f,
				            "easetype",iTween.EaseType.easeInOutQuart));
				this.CreateMaruPanel( this.answers[this.correctNumber].transform, 0.2f );
				this.CreateBatuPanel( this.answers[this._selectID].transform, 0f );
				
				this.answers[this._selectID].GetComponent<exSprite>().color = new Color(0.5f,0.5f,0.5f,1f);

				y = 112.2f;

				this.answers[this.correctNumber].GetComponent<EX2D_Button>().ButtonEnable = false;
			}

			iTween.MoveTo(this.answers[this._selectID],
			              iTween.Hash("isLocal",true,
			            "y",y,
			            "time",0.5f,
			            "easetype",iTween.EaseType.easeInOutQuart));
			
			this.answers[this._selectID].GetComponent<EX2D_Button>().ButtonEnable = false;
			
			// Clears the panel offset that EnterAnswers sets for two or three choices.
			this.transform.localPosition = new Vector3(0f,0f,0f);
		}

		public override void OnTimeUp()
		{
			for(int i = 0 ; i < kAnswerNum ; i++ )
			{
				// Each visible wrong slot loses its text and drops to local y -200 over 2 s. The
				// correct slot rises to 120 unless Setup never ran.
				if ( ! this.answers[i].activeInHierarchy || i == this._correctNumber )
				{
					continue;
				}

				this.answers[i].GetComponentInChildren<SysFontText>().Text = string.Empty;

				iTween.MoveTo(this.answers[i].gameObject,
				              iTween.Hash("isLocal",true,"y",-200,"time",2f));
			}
			if (correctNumber != -1)
			{
				iTween.MoveTo(this.answers[this.correctNumber],
				              iTween.Hash("isLocal",true,"y",120f,"time",0.5f,
				            "easetype",iTween.EaseType.easeInOutQuart));
				this.CreateMaruPanel( this.answers[this.correctNumber].transform, 0f );
                this.answers[this.correctNumber].GetComponent<EX2D_Button>().ButtonEnable = false;
			}
		}


		public override void Correct()
		{
			// Tries each slot as the pick until one scores Correct, which leaves _selectID on the
			// correct slot.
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
			List<GameObject> result = new List<GameObject>();

			for(i=0; i<answers.Length; i++)
			{
				// Keeps visible wrong slots only, and returns null rather than an empty list when
				// none remain.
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
