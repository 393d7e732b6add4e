/*
 * Turns a JSON array of steps into QuestStep objects, one per element, and sets stepNum to the
 * array length. A step gets its quiz when the first Quiz entry parses as valid; otherwise a battle
 * step gets the first BattleEnemies entry from JsonManager.parseJson. validateData needs at least
 * one step.
 */
using UnityEngine;
using System.Collections;

public class QuestStepData : AbstractData
{
	public int			stepNum;
	public ArrayList	questStepList = new ArrayList();

	public QuestStepData(){}
	
	public void json2Step( JSONObject jsonObject ){
		ArrayList		jsonList	= jsonObject.list;	//for Step array
		
		stepNum 					= jsonObject.list.Count;

		for( int step = 0; step < jsonList.Count; step++){
			int			type			= (int)((JSONObject)jsonList[step]).GetField( "type" ).n;
			int			val				= (int)((JSONObject)jsonList[step]).GetField( "value" ).n;
			int			dropEnemyId		= (int)((JSONObject)jsonList[step]).GetField( "dropenemyid" ).n;
			ArrayList	quizList		= ((JSONObject)jsonList[step]).GetField( "Quiz" ).list;
			
			//クイズが無いときはquizListはnull
			QuizData	quiz			= new QuizData();
			quiz.json2Quiz( (JSONObject)quizList[0] );		//ここでは必ずNULLではないはず...クイズを持っていないStepもあるので

			// A valid quiz makes this a treasure step with no enemy data, so a battle step that
			// has a valid quiz still gets no battleEnemyData.
			if( quiz.validateData() ){
				questStepList.Add( new QuestStep( type, val, dropEnemyId, quiz ) );
			}else{
				QuestStep	questStep = new QuestStep( type, val, dropEnemyId, null );

				// Only TYPE_BATTLE steps without a valid quiz read BattleEnemies, and only the
				// first parsed entry is kept.
				if( type == QuestStep.TYPE_BATTLE ){
					ArrayList	battleEnemiesList = JsonManager.parseJson( "BattleEnemies", (JSONObject)jsonList[step] );
					questStep.battleEnemyData = (BattleEnemyData)battleEnemiesList[0];
				}

				questStepList.Add( questStep );
			}
		}
	}

	/// <summary>
	/// Throws for every status value.
	/// </summary>
	public void RequestImageDataError( int status )
	{
		throw new System.Exception( "QuestStepData: could not load battle emeny images" );
	}

	public void printQuestStepData()
	{
		Debug.Log("********************************" + " QuestStepData " + "**********************************" );
		Debug.Log("stepNum: "+ stepNum + ", questStepList: " + questStepList.Count );
		for( int i = 0; i < questStepList.Count; i++ ) {
			Debug.Log("Step *************************** " + i );
			((QuestStep)questStepList[i]).printData();
		}
	}

	//derived from interface IData------------------------------------------------
	public override bool validateData()
	{
		// An empty step array leaves stepNum at 0, which fails validation.
		if( stepNum > 0 ){
			return true;
		}else{
			return false;
		}
	}
}
