/*
 * Shows one reward card first as a face-down back, then reveals a frame sprite chosen by the
 * card's element. SetCardData must run first: it stores the data, sets the icon texture, hides the
 * frame at zero scale and shows the back. SetAnim shrinks the back after the given delay, and
 * iTween then calls OnScaleDown, which swaps in the frame and grows it. SetFix jumps straight to
 * the revealed state.
 */
using UnityEngine;


public class RewardCard : MonoBehaviour {
	public GameObject cardIcon;
	public exSprite		frame;
	[SerializeField] private exSprite back;
	private CardData data;

	public void SetCardData(CardData _data){
		data = _data;
		cardIcon.renderer.material.mainTexture = data.smallTexture;
		// An element other than these three keeps whatever sprite the frame already had.
		switch(data.attr){
		case eElement.ELEMENT_EYE:
			frame.SetSprite(frame.atlas,frame.atlas.GetIndexByName("own_frame3") ,false);
			break;
		case eElement.ELEMENT_HORN:
			frame.SetSprite(frame.atlas,frame.atlas.GetIndexByName("own_frame1"),false);
			break;
		case eElement.ELEMENT_TAIL:
			frame.SetSprite(frame.atlas,frame.atlas.GetIndexByName("own_frame2"),false);
			break;
		}
	    frame.Commit();
		frame.transform.localScale = Vector3.zero;
		frame.gameObject.SetActive( false);
		back.gameObject.SetActive( true);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void SetAnim(float delay){
		iTween.ScaleTo (back.gameObject, iTween.Hash("scale",Vector3.zero, "time", 0.2f, "delay", delay, "islocal", true, "easetype", iTween.EaseType.linear, "oncomplete", "OnScaleDown", "oncompletetarget", this.gameObject));
	}
	
	private void OnScaleDown(){
			back.gameObject.SetActive( false);
			frame.gameObject.SetActive( true);
			iTween.ScaleTo (frame.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.2f, "islocal", true, "easetype", iTween.EaseType.linear));
			// Only cards of rarity 3 or higher play the item-get sound when revealed.
			if(data.rarity >= 3)
				SoundManager.GetInstance().Play(SoundManager.SE.ItemGet2);
	}
	
	public void SetFix(){
		back.gameObject.SetActive( false);
		frame.gameObject.SetActive( true);
		frame.gameObject.transform.localScale = Vector3.one;
	}
}
