/*
 * One quiz answer button. It holds its `AnswerInfo`, turns a tap position into a raycast to check
 * the tap hit its own collider, and reports itself to the `LoginQuizController` singleton. After
 * that it can play a circle or cross result mark.
 */
using UnityEngine;

public class LoginQuizAnswer : MonoBehaviour {
	[SerializeField]
	private SysFontText label;
	[SerializeField]
	private exSprite background;

	private LoginQuizData.AnswerInfo m_answerInfo;
	public bool IsCorrect{ get { return m_answerInfo.isCorrect; } }
	/// <summary>
	/// Set only by `OnSelected` and reset by `Initialize`.
	/// </summary>
	public bool IsSelect{ get; private set; }

	public void Initialize(LoginQuizData.AnswerInfo answerInfo){
		IsSelect = false;

		m_answerInfo = answerInfo;

		this.SetText(m_answerInfo.text);
	}

	public void SetText(string text) {
		label.Text = text;
	}

	/// <summary>
	/// The position is converted to a screen point through the UI camera and cast back as a ray up
	/// to 1000 units long. Only a hit on this object's own collider counts as a selection.
	/// </summary>
	public void OnDecide(Vector3 pos){
		Vector3 wp = EL_Singleton<GameManager>.GetInstance().UICamera.WorldToScreenPoint(pos);
		Ray ray = EL_Singleton<GameManager>.GetInstance().UICamera.ScreenPointToRay(wp);
		RaycastHit hit;
		
		if (Physics.Raycast(ray, out hit, 1000)) {
			if(this.gameObject == hit.collider.gameObject){
				OnSelected();
			}
		}

	}

	private void OnSelected(){
		IsSelect = true;
		EL_Singleton<LoginQuizController>.GetInstance().RecieveDecide(this);
	}

	public void ShowResult(){
		//バトル結果を表示する
		if(IsCorrect) {
			//○を表示
			CreateMaruPanel(transform, 0);
		} else {
			//×を表示
			CreateBatuPanel(transform, 0);
			//暗くする
			background.color = new Color(0.5f, 0.5f, 0.5f, 1f);
		}
	}


	//×表示生成
	void CreateBatuPanel(Transform parent , float delay) {
		GameObject gObj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/sprBatu"));
		gObj.transform.parent = parent;
		gObj.transform.localPosition = new Vector3(-132, 3.5f , -10);
		gObj.transform.localScale = new Vector3(0,0,0);		
		iTween.ScaleTo(gObj.gameObject , iTween.Hash( "x",1.0f,"y",1.0f,"z",1.0f, "time" ,0.5f, "delay", delay , "easetype",  iTween.EaseType.easeOutBack  ));
		iTween.ScaleTo(gObj.gameObject , iTween.Hash( "x",0f,"y",0f,"z",0f, "time" ,0.5f,"delay", 1.0f + delay , "easetype", iTween.EaseType.easeInBack ));
	}
	
	//○表示生成
	void CreateMaruPanel(Transform parent , float delay) {
		GameObject gObj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/sprMaru"));
		gObj.transform.parent = parent;
		// Same local offset and timing as the cross mark, so either result appears at the same
		// spot.
		gObj.transform.localPosition = new Vector3(-132, 3.5f , -10);
		gObj.transform.localScale = new Vector3(0,0,0);		
		iTween.ScaleTo(gObj.gameObject , iTween.Hash( "x",1.0f,"y",1.0f,"z",1.0f, "time" ,0.5f, "delay", delay , "easetype",  iTween.EaseType.easeOutBack  ));
		iTween.ScaleTo(gObj.gameObject , iTween.Hash( "x",0f,"y",0f,"z",0f, "time" ,0.5f,"delay", 1.0f + delay , "easetype", iTween.EaseType.easeInBack ));
	}
}
