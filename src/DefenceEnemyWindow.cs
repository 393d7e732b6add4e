/*
 * Info panel that follows a field character: it shows a difficulty label, the time left as
 * HH:MM:SS and an HP gauge whose width and hue follow a fraction. Each frame it projects the
 * parent's position through the view camera into the UI camera, putting the panel two units below
 * the parent and a head icon at the top of the parent's capsule collider. Until Initialize sets
 * the parent, Update does nothing.
 */
using UnityEngine;

public class DefenceEnemyWindow : MonoBehaviour {

	/// <summary>
	/// Indexed by DifficultType minus one, so enum value 1 selects the first key; value 0 would
	/// index -1.
	/// </summary>
	static string[] m_difficultStringTable = {
		  "EV_DEFENCE_DIFFICULT_EASY"
		, "EV_DEFENCE_DIFFICULT_NORMAL"
		, "EV_DEFENCE_DIFFICULT_HARD"
		, "EV_DEFENCE_DIFFICULT_VERY_HARD"
		, "EV_DEFENCE_DIFFICULT_HELL"
	};


	#region Property

	#endregion

	#region SerializeField

	[SerializeField]
	exSprite m_headIcon;

	[SerializeField]
	SysFontText m_difficulty = null;

	[SerializeField]
	SysFontText m_restTime = null;

	[SerializeField]
	GameObject m_gauge = null;

	[SerializeField]
	exSprite m_gaugeColor = null;
	
	#endregion

	#region PrivateVariable

	Camera m_viewCamera;

	GameObject m_parent = null;
	CapsuleCollider m_parentColl;
	Vector3 m_worldPos;

	private float m_depth = 0f;

	#endregion

	#region Method

	/// <summary> 初期化 </summary>
	public void Initialize( GameObject parent, Camera viewCamera ) {
		m_parent = parent;
		m_parentColl = m_parent.GetComponent<CapsuleCollider>();

		m_viewCamera = viewCamera;

		// Positions the panel at once rather than waiting a frame.
		Update();

		// setWindowPosition enables the icon when a collider exists, so this hides it until the
		// next Update places and shows it again.
		m_headIcon.enabled = false;
	}



	public void setDifficult( DefenceEnemyData.DifficultType difficult ) {
		m_difficulty.Text = GameString.GetString( m_difficultStringTable[(int)difficult -1 ] );
	}

	/// <summary>
	/// E.g. 125.5 minutes: H = 125/60 = 2, M = 125 - 120 = 5, S = 0.5 * 60 = 30, shown as
	/// "02:05:30".
	/// </summary>
	public void setRestTime( double min ) {
		int H = (int)min/60;
		int M = (int)min - H*60;
		int S = (int)((min-Mathf.Floor((float)min))*60f);
		m_restTime.Text = string.Format( "{0:D2}:{1:D2}:{2:D2}", H, M, S );
	}

	/// <summary>
	/// Width scales with div, and hue runs from 120 (green) at 1 through 60 (yellow) at 0.5 to 0
	/// (red) at 0.
	/// </summary>
	public void setGauge( float div ) {
		m_gauge.transform.localScale = new Vector3( div, 1f, 1f );
		m_gaugeColor.color = getColorHSV( div * 120f , 1f , 1f );
	}

	public void SetDepth( float z ) {
		// setWindowPosition subtracts this from the parent's z, giving parent z - 10 + z, so a
		// larger offset yields a larger final z.
		m_depth = 10f - z;
	}



	public void RequestDestroy() {
		Destroy( gameObject );
	}



	void Start() {
	}

	void Update() {
		if( m_parent != null ) {
			setWindowPosition();
		}
	}



    /**
     * ウインドウの描画位置を設定する
     */
    private void setWindowPosition() {
		Vector3 wpos = m_parent.transform.position + new Vector3( 0, -2, 0 );
		Vector3 spos = m_viewCamera.WorldToScreenPoint( wpos );
		// Zeroing z places the UI point on the UI camera's plane; the final z is then set
		// explicitly from the depth below.
		spos.z = 0;
		gameObject.transform.position = EL_Singleton<GameManager>.GetInstance().UICamera.ScreenToWorldPoint(spos);
		this.gameObject.transform.position = new Vector3(this.gameObject.transform.position.x, this.gameObject.transform.position.y, this.gameObject.transform.parent.transform.position.z - m_depth);

		if( m_parentColl != null ) {
		    // Direction 1 is the Y axis. When radius exceeds height the top works out to center.y
		    // + radius + height/2, e.g. r 1 and h 0.5 give 2 - 0.75 = 1.25; otherwise it is
		    // center.y + height/2. For other axes only the radius is added.
		    if( m_parentColl.direction == 1 ) {
		        if( m_parentColl.radius > m_parentColl.height ) {
		            wpos = m_parent.transform.position + new Vector3( 0f, m_parentColl.center.y + ( m_parentColl.radius * 2f ) + Mathf.Min(0f,( m_parentColl.height - ( m_parentColl.radius * 2f ) )/2f), 0f );
                } else {
		            wpos = m_parent.transform.position + new Vector3( 0f, m_parentColl.center.y + ( m_parentColl.height / 2f ), 0f );
                }
            } else {
		        wpos = m_parent.transform.position + new Vector3( 0f, m_parentColl.center.y + ( m_parentColl.radius ), 0f );
	        }

		    spos = m_viewCamera.WorldToScreenPoint( wpos );
		    spos.z = 0;
		    m_headIcon.transform.position = EL_Singleton<GameManager>.GetInstance().UICamera.ScreenToWorldPoint(spos);
		    // The icon sits at a fixed 10 units below the parent's z, apart from the panel's own
		    // depth.
		    m_headIcon.transform.position = new Vector3(m_headIcon.transform.position.x, m_headIcon.transform.position.y, this.gameObject.transform.parent.transform.position.z - 10);

		    m_headIcon.enabled = true;
		}
		
	}






	#region HSV_Color_Method
	/// <summary>
	/// HSV to RGB with hue in degrees split into six 60-degree sectors, e.g. h 60, s 1, v 1 gives
	/// sector 1, f 0 and (1, 1, 0), yellow.
	/// </summary>
	private Color getColorHSV(float h, float s, float v){
		Color retCol = Color.black;
		
		int idx = (int)Mathf.Floor(h / 60.0f) % 6;
		float f = h / 60.0f - Mathf.Floor(h / 60.0f);
		float B = v * (1.0f - s);
		float C = v * (1.0f - f * s);
		float D = v * (1.0f - (1.0f - f) * s);
		if (idx == 0){
			retCol.r = (float)v;
			retCol.g = (float)D;
			retCol.b = (float)B;
		}
		else if (idx == 1){
			retCol.r = (float)C;
			retCol.g = (float)v;
			retCol.b = (float)B;
		}
		else if (idx == 2){
			retCol.r = (float)B;
			retCol.g = (float)v;
			retCol.b = (float)D;
		}
		else if (idx == 3){
			retCol.r = (float)B;
			retCol.g = (float)C;
			retCol.b = (float)v;
		}
		else if (idx == 4){
			retCol.r = (float)D;
			retCol.g = (float)B;
			retCol.b = (float)v;
		}
		else if (idx == 5){
			retCol.r = (float)v;
			retCol.g = (float)B;
			retCol.b = (float)C;
		}

		return retCol;
	}
	#endregion


	#endregion
}
