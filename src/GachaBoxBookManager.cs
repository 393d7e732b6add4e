/*
 * Runs the picture-book scenes as a small state machine. Init maps scene ids to prefabs, boots the
 * card list scene and starts its preLoad. Update then waits until the scene stops loading before
 * fading in. A scene change fades out, swaps in the new scene object and preloads it, then goes
 * back to the same wait. The scene's onFadeInComplete runs when the fade-in ends, and the state
 * becomes RUN.
 */
using UnityEngine;

public class GachaBoxBookManager : EL_Singleton<GachaBoxBookManager> {


	[SerializeField]
	private Object				m_cardListPrefab;

	private Object[]			m_sceneTable;
	private SCENE				m_curScene;
	private SCENE				m_nextScene;

	private GameObject			m_sceneObj;
	private IPictBookScene		m_sceneClass;



	public enum SCENE
	{
		NONE	= 0,
		CARD_LIST,
		MAX,
	}
	
	private enum STATE
	{
		IDLE	= 0,
		RUN,
		CHANGE_SCENE,
		CHANGE_SCENE_EXEC,
	}
	private STATE m_state;



	public GameObject Debug_getSceneObj()
	{
		return m_sceneObj;
	}

	public bool isRunning()
	{
		return ( m_state == STATE.RUN );
	}

	protected override void Initialize()
	{
	}

	public void Init()
	{
		// The table is indexed by SCENE. NONE has no prefab, so bootScene ignores it.
		m_sceneTable	= new Object[(int)SCENE.MAX];
		m_sceneTable[(int)SCENE.NONE]		= null;
		m_sceneTable[(int)SCENE.CARD_LIST]	= m_cardListPrefab;

		m_state			= STATE.CHANGE_SCENE_EXEC;
		bootScene( SCENE.CARD_LIST );
		m_sceneClass.preLoad();
	}

	private void changeScene( SCENE nextScene )
	{
		m_state		= STATE.CHANGE_SCENE;
		m_nextScene	= nextScene;
	}

	// Update is called once per frame
	public void Update ()
	{
		switch( m_state )
		{
		case STATE.CHANGE_SCENE:
		{
			// The state advances before the fade so this case runs only once per change. The new
			// scene is booted only after the fade-out completes.
			m_state	= STATE.CHANGE_SCENE_EXEC;

			EL_Singleton<FaderManager>.GetInstance().FadeOut_Master( 
				 delegate() {
					 bootScene(m_nextScene);
					 m_sceneClass.preLoad();
				} );
			break;
		}

		case STATE.CHANGE_SCENE_EXEC:
		{
			if( m_sceneClass.isLoading() == false )
			{
				EL_Singleton<FaderManager>.GetInstance().FadeIn_Master(
				 delegate() {
					 //ボタンの表示を許可する
					 m_sceneClass.onFadeInComplete();
					 m_state	= STATE.RUN;
				}
				);
			}
			break;
		}
		default:
			break;
		}
	}

	/// <summary>
	/// Replaces the current scene object with a new instance under the manager, then calls
	/// initialize on its IPictBookScene component before the caller runs preLoad. A scene with no
	/// prefab leaves everything unchanged.
	/// </summary>
	private void bootScene( SCENE scene )
	{
		if( m_sceneTable[(int)scene] == null )
		{
			return;
		}

		// Reloading the same scene only logs and then proceeds as normal.
		if( scene == m_curScene )
		{
			Debug.Log("same scene load. scene:" + scene );
		}

		//今ロードされているオブジェクトを破棄する
		Object.Destroy( m_sceneObj );
		//新しいオブジェクトを生成する
		m_sceneObj					= Instantiate( m_sceneTable[(int)scene] ) as GameObject;

		m_sceneObj.transform.parent	= gameObject.transform;
		m_sceneObj.transform.localPosition	= new Vector3(0.0f, 0.0f, -1.0f);
		m_sceneObj.transform.localScale	= new Vector3(1.0f, 1.0f, 1.0f);

		//オブジェクトからコンポーネントを取り出す
		m_sceneClass		= (IPictBookScene)m_sceneObj.GetComponent<IPictBookScene>();
		m_sceneClass.initialize();
		m_curScene	= scene;
	}

	//--------------------------------------------------------
	//-- Interface
	//--------------------------------------------------------

	private void OnBackButton( EX2D_Button button )
	{
		// The scene can refuse to leave by returning false. Otherwise the button is disabled
		// before switching to the gacha main scene.
		if( m_sceneClass.onBackButtonPressed() )
		{
			button.ButtonEnable	= false;
			EL_Singleton<GameManager>.GetInstance().ChangeScene( GameManager.SceneState.GACHA_MAIN );
		}
	}
}
