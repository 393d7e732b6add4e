/*
 * Singleton with an empty Initialize and Update; it holds no state.
 */
using UnityEngine;

public class AnswerManager : EL_Singleton<AnswerManager> {
	protected override void Initialize(){
	}
	void Update () {
	
	}
}
