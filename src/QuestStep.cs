/*
 * Holds one step of a quest: an integer type from the TYPE_ constants, a value, a drop enemy id,
 * and either a treasure quiz or battle enemy data. QuestStepData builds these steps, attaching a
 * quiz when it is valid and otherwise battle enemies for battle steps.
 */
using UnityEngine;


[System.Serializable]
public class QuestStep
{
	public const int TYPE_NONE		= 0;
	public const int TYPE_BATTLE	= 1;
	public const int TYPE_CARD		= 2;
	public const int TYPE_CRYSTAL	= 3;
	public const int TYPE_MONEY		= 4;

	public int	type;
	public int	val;
	public int	dropEnemyId;

	public QuizData			treasureQuizData;
	/// <summary>
	/// Neither constructor sets this; QuestStepData assigns it after construction for TYPE_BATTLE
	/// steps that have no valid quiz.
	/// </summary>
	public BattleEnemyData	battleEnemyData;

	public QuestStep( int type, int val, int dropEnemyId, QuizData treasureQuizData ){
		this.type			= type;
		this.val			= val;
		this.dropEnemyId	= dropEnemyId;
		this.treasureQuizData = treasureQuizData;
	}

	public QuestStep(){}
	
	public void printData(){
		Debug.Log("type: "+type+", val: "+val+", dropEnemyId: "+dropEnemyId );
		if( treasureQuizData != null ){
			Debug.Log("treasureQuizData ->");
			treasureQuizData.printQuizData();
			
		}
		if( battleEnemyData != null ){
			Debug.Log("battleEnemyData ->");
			battleEnemyData.printData();
		}
	}
}
