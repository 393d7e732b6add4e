/*
 * Shows one stage marker on the area map and reacts to presses. SetInfo must run first: it stores
 * the index and StageData, places the marker, sets its number, icon and state badge, and hides
 * locked stages. OnStagePressed plays a sound and passes the stored index to
 * AreaManager.InvokeStage. Start shows a tutorial finger over the map during two tutorial steps.
 */
using UnityEngine;

public class AreaStage : MonoBehaviour {
	public exSprite stateSprite;
	private int index;
	private StageData stage_data;
	public exSpriteFont stageNumber;
	public exSprite iconSprite;

	public void SetInfo(int _index,StageData _stage_data){
		index = _index;
		stage_data = _stage_data;
		gameObject.transform.localPosition = new Vector3 ((float)stage_data.x, (float)stage_data.y, -15f);
		// The displayed number is one-based, so index 0 shows "1".
		stageNumber.text = (index + 1).ToString ();
		stageNumber.Commit ();
		// Only boss, tutorial boss and trial stages change the icon sprite; other icon types keep
		// the prefab's sprite.
		switch ((Consts.STAGE_ICON_TYPE)stage_data.iconType) {
		case Consts.STAGE_ICON_TYPE.BOSS:
		case Consts.STAGE_ICON_TYPE.TUTORIAL_BOSS:
			iconSprite.SetSprite (iconSprite.atlas, iconSprite.atlas.GetIndexByName ("quest_boss"), false);
			iconSprite.Commit ();
			break;
		case Consts.STAGE_ICON_TYPE.TRIAL:
			iconSprite.SetSprite (iconSprite.atlas, iconSprite.atlas.GetIndexByName ("quest_tri"), false);
			iconSprite.Commit ();
			break;
		}
		// LOCKED deactivates the whole marker. NEW leaves the badge as it is, NORMAL hides it, and
		// both cleared states show the "clear" badge.
		switch ((Consts.PROGRESS)stage_data.state) {
		case Consts.PROGRESS.LOCKED:
			gameObject.SetActive (false);
			break;
		case Consts.PROGRESS.NEW:
			break;
		case Consts.PROGRESS.NORMAL:
			stateSprite.gameObject.SetActive(false);
			break;
		case Consts.PROGRESS.JUST_CLEARD :
		case Consts.PROGRESS.CLEARD :
			stateSprite.gameObject.SetActive (true);
			stateSprite.SetSprite(stateSprite.atlas,stateSprite.atlas.GetIndexByName("clear"),false);
			stateSprite.Commit();
			break;
		}
		// This second pass animates the icon for NEW and NORMAL stages and moves them 5 units
		// toward negative z, for example from -15 to -20.
		switch ((Consts.PROGRESS)stage_data.state) {
		case Consts.PROGRESS.NEW:
		case Consts.PROGRESS.NORMAL:
			iconSprite.GetComponent<SimpleITween>().Play();
			Vector3 pos = this.transform.localPosition;
			pos.z -= 5;
			this.transform.localPosition = pos;
			break;
		}
		// This runs after the state switch, so a new-quest flag replaces any "clear" badge with
		// "new", but only when the state value is above 0.
		if (stage_data.questNew && stage_data.state > 0) {
			stateSprite.gameObject.SetActive (true);
			stateSprite.SetSprite (stateSprite.atlas, stateSprite.atlas.GetIndexByName ("new"), false);
			stateSprite.Commit ();
		}
		return;
	}
	private void OnStagePressed(EX2D_Button button){
		// A state of 0 plays the cancel sound and returns before the decide sound.
		if (stage_data.state == 0) {
			EL_Singleton<SoundManager>.GetInstance().Play(
			                                              SoundManager.SE.Cancel
			                                              ,-1);
			return;
		}
		EL_Singleton<SoundManager>.GetInstance().Play(
		                                              SoundManager.SE.Decide
		                                              ,-1);
		// After the decide sound, LOCKED does nothing and every other state starts the stage.
		switch ((Consts.PROGRESS)stage_data.state) {
		case Consts.PROGRESS.LOCKED:
			break;
		default:
			InvokeStage();
			break;
		}
		return;
	}
	private void InvokeStage(){
		EL_Singleton<AreaManager>.GetInstance ().InvokeStage (index);
	}
	private void Start(){
		// In DUMMY_13 sub-step 1, the finger is loaded and progress moves to sub-step 2, so the
		// check fails on later runs. FRIEND_OPEN sub-step 1 loads the same finger without changing
		// progress.
		if (EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId() == Consts.TUTORIAL_ID.DUMMY_13
		    && EL_Singleton<PlayersStatus>.GetInstance().GetTutorialIdSub() == 1) {
			Force_Guid.load_finger(
			                       GameObject.Find("BG_map").transform,new Vector3(-118.4551f, -91.77329f, -446.5366f)
			                       ,new Vector3(0f,0f,0f),9,new Vector3(0f,0f,0f)
			                       );
			EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress(Consts.TUTORIAL_ID.DUMMY_13,2);
		}
		if (EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId() == Consts.TUTORIAL_ID.FRIEND_OPEN
		    && EL_Singleton<PlayersStatus>.GetInstance().GetTutorialIdSub() == 1) {
			Force_Guid.load_finger(
			                       GameObject.Find("BG_map").transform,new Vector3(-118.4551f, -91.77329f, -446.5366f)
			                       ,new Vector3(0f,0f,0f),9,new Vector3(0f,0f,0f)
			                       );
		}
	}
}
