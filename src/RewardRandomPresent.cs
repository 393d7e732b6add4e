/*
 * Shows a random-present reward first as a back sprite, then reveals the present, whose icon
 * texture is loaded from Resources by present level. SetPresentData hides the frame and shows the
 * back. SetAnim shrinks the back after the given delay, and iTween's completion callback
 * OnScaleDown hides the back, activates the frame and tweens it to full scale. SetFix skips
 * straight to the revealed state with the frame at scale one.
 */
using UnityEngine;


public class RewardRandomPresent : MonoBehaviour {
	public GameObject presentIcon;
	public exSprite		frame;
	[SerializeField] private exSprite back;
	private RandomPresentData data;
	public Texture2D smallTexture;

	public void SetPresentData(RandomPresentData _data){
		data = _data;
		string resourcePath = "";
		// Levels 0, 1, 2 and 4 each map to their own texture; level 3 and every other value fall
		// back to the green box.
		if(_data.presentLevel == 0){
			resourcePath = "Textures/RandomPresent/present_box_golden";
		}else if(_data.presentLevel == 1){
			resourcePath = "Textures/RandomPresent/present_box_sliver";
		}else if(_data.presentLevel == 2){
			resourcePath = "Textures/RandomPresent/present_box_copper";
		}else if(_data.presentLevel == 4){
			resourcePath = "Textures/RandomPresent/vip_point_icon";
		}else{
			resourcePath = "Textures/RandomPresent/present_box_green";
		}

		frame.gameObject.SetActive( false);
		presentIcon.renderer.material.mainTexture = (Texture2D)Resources.Load(resourcePath);

		back.gameObject.SetActive( true);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void SetAnim(float delay){
		iTween.ScaleTo (back.gameObject, iTween.Hash("scale",Vector3.zero, "time", 0.2f, "delay", delay, "islocal", true, "easetype", iTween.EaseType.linear, "oncomplete", "OnScaleDown", "oncompletetarget", this.gameObject));
	}
	public void SetFix(){
		back.gameObject.SetActive( false);
		frame.gameObject.SetActive( true);
		frame.gameObject.transform.localScale = Vector3.one;
	}

	private void OnScaleDown(){
			back.gameObject.SetActive( false);
			frame.gameObject.SetActive( true);
			iTween.ScaleTo (frame.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.2f, "islocal", true, "easetype", iTween.EaseType.linear));
	}
}
