using UnityEngine;

public class GachaList_Event10 : MonoBehaviour {
	[SerializeField]
	GameObject m_button;

	// Use this for initialization
	void Start () {
		// During the tutorial the button is dimmed to half brightness and disabled.
		bool	flag = EL_Singleton<GachaManager>.GetInstance().IsTutorial();
		if (flag){
			m_button.GetComponent<exSprite> ().color = new Color (0.5f, 0.5f, 0.5f, 1);
			m_button.GetComponent<EX2D_Button> ().ButtonEnable = false;
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
