/*
 * Runs a two-step retire confirmation. Init opens the first dialog, and a Yes there makes Update
 * open a second dialog 0.1 seconds later. A Yes on the second dialog discards the resume data,
 * tells the game manager to go to the out-game flow and sets the result to yes. A No on either
 * dialog sets the result to no. Callers poll CheckResult, which stays at RESULT_NONE until one of
 * these answers arrives.
 */
using System;
using System.Text;
using UnityEngine;

public class RetireMenu : MonoBehaviour
{
	public void Init()
	{
		GameObject dialog = UnityEngine.Object.Instantiate(
			Resources.Load("Prefabs/System/Dialog")
			) as GameObject;
		dialog.transform.localPosition = new Vector3( 0f, 0f, -510f );
		dialog.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(
			2,
			GameString.GetString("RETIRE_MENU_HEAD"),
			GameString.GetString("RETIRE_MENU_STR1") );

		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(DelegateCloseDialog);

		// The close callback checks this state to tell a first Yes from a second one.
		state = STATE_ONECE;
		timeSpawn = -1f;

		//	決定で通す
		SoundManager.GetInstance().Play(SoundManager.SE.Decide);
		result = RESULT_NONE;
	}

	public const int RESULT_NONE = -1;
	public const int RESULT_NO = 0;
	public const int RESULT_YES = 1;
	private int result = RESULT_NONE;


	private const int STATE_ONECE = 0;
	private const int STATE_TWICE = 1;
	private int state;
	private float timeSpawn;

	void Update()
	{
		switch( state )
		{
		case STATE_ONECE:
			break;
		case STATE_TWICE:
			timeSpawn -= Time.deltaTime;
			if (timeSpawn < 0) {
				GameObject dialog = UnityEngine.Object.Instantiate(
					Resources.Load("Prefabs/System/Dialog")
					) as GameObject;
				dialog.transform.localPosition = new Vector3( 0f, 0f, -510f );
				dialog.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
				EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(
					2,
					GameString.GetString("RETIRE_MENU_HEAD"),
					GameString.GetString("RETIRE_MENU_STR2") );
				
				EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );
				EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(DelegateCloseDialog);
				
				// Moves past STATE_TWICE, so Update matches no case from now on and the next Yes
				// is handled as the second answer.
				state ++;
			}
			break;
		}
	}

	private void DelegateCloseDialog(int _result)
	{
		// Answers other than 0 or 1 leave both state and result unchanged.
		if (_result == 1) {
			if (state == STATE_ONECE) {
				state = STATE_TWICE;
				timeSpawn = 0.1f;
			} else {
				//	2回YESを行った場合
				
				//	レジュームデータを破棄
				PlayersStatus.GetInstance().SetDisableResume();
				
				//	ゲーム終了
				EL_Singleton<GameManager>.GetInstance().SetGotoOutGame(true);

				result = RESULT_YES;
			}
		} else if (_result == 0) {
			//	NOで返って来た場合
			result = RESULT_NO;
		}
	}

	public int CheckResult() {
		return result;
	}
}
