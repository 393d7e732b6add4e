/*
 * Fills one quest row from QuestData, picking the new or clear marker by progress state and
 * showing an optional coloured event label. When pressed, it reports its stored index to
 * StageManager.
 */
using UnityEngine;

public class StageQuest : MonoBehaviour
{
	public GameObject	newIcon;
	public GameObject	clearIcon;
	
	public SysFontText	titleText;
	public SysFontText	lvText;
	public SysFontText	costText;
	[SerializeField]
	private SysFontText m_eventText;

	//========================================
	public int index;
	QuestData quest_data;
	//========================================
	void Update()
	{
	}

//----
	public void SetQuestInfo(int _index, StageData _stage_data, QuestData _quest_data)
	{
		quest_data= _quest_data;
		
		
		// Case order does not matter. LOCKED hides the whole row, NEW shows only the new icon,
		// both cleared states show only the clear icon, and any other state shows neither. The
		// texts below are still filled for a hidden row.
		switch ((Consts.PROGRESS)quest_data.state) {
			
		case Consts.PROGRESS.LOCKED:
			gameObject.SetActive(false);
			break;
		
		case Consts.PROGRESS.NEW:
			newIcon.SetActive(true);
			// The sprite gets GameManager's UI camera and is committed so that it renders with
			// that camera.
			newIcon.GetComponent<exSprite>().renderCamera = EL_Singleton<GameManager>.GetInstance().UICamera;
			newIcon.GetComponent<exSprite>().Commit();
			clearIcon.SetActive(false);
			break;
			
		default:
			newIcon.SetActive(false);
			clearIcon.SetActive(false);
			break;
			
		case Consts.PROGRESS.JUST_CLEARD:
		case Consts.PROGRESS.CLEARD:
			newIcon.SetActive(false);
			clearIcon.SetActive(true);
			break;
		}
		
		index= _index;
		
		titleText.Text		= quest_data.title;
		lvText.Text			= quest_data.pvnRatingInfo;
		costText.Text		= string.Format(GameString.GetString("STAGE_REQUIRE_MP"),quest_data.requiredAction);
		
		// The colour uses the three stored components with the default full alpha.
		SetEventText(_quest_data.eventStr, new Color(_quest_data.eventCol_r, _quest_data.eventCol_g, _quest_data.eventCol_b));
	}
	void SetEventText(string text, Color col )
	{
		// A null or empty string hides the label instead of showing it blank.
		if( string.IsNullOrEmpty( text ) ){
			m_eventText.gameObject.SetActive(false);
			return;
		}

		m_eventText.gameObject.SetActive(true);
		m_eventText.Text = text;
		m_eventText.FontColor = col;
	}
	//########################################################################
	// Event
	void OnQuestPressed(EX2D_Button button){
		EL_Singleton<StageManager>.GetInstance().QuestSelected(index);
	}
}
