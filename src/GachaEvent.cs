/*
 * Plays the single-card gacha reveal. Start runs Setup, which reads the first result from
 * GachaManager. Setup picks door textures and crystal or coin children by gacha id, sets light
 * effects by rarity, applies the card images and stops all animations. Start then spawns the
 * camera and UI. Update waits for the master fade to end before Open starts the animations and UI.
 * Once skip_delay_time has passed, a button press moves to the result scene. OnDestroy frees the
 * spawned objects and re-enables the UI camera that Setup turned off.
 */
using UnityEngine;


public class GachaEvent : MonoBehaviour {
	[SerializeField] private GameObject		obj_chara_card;
	[SerializeField] private GameObject		obj_chara_shadow;
	[SerializeField] private GameObject[]	obj_door;

	[SerializeField] private GameObject		obj_light_middle;
	[SerializeField] private GameObject		obj_light_high;

	[SerializeField] private GameObject		obj_crystal;
	[SerializeField] private GameObject		obj_coin;

	[SerializeField] private GameObject		obj_evolution_mark;
	/// <summary>
	/// Created in Start and destroyed in OnDestroy.
	/// </summary>
	private GameObject						obj_camera;
	private GameObject						obj_UI;

	/// <summary>
	/// Seconds after Open before a button press is accepted.
	/// </summary>
	public float							skip_delay_time = 1.0f;

	/// <summary>
	/// TOUCH_WAIT lasts until the fade ends and EXEC until the delay completes. SKIP_OK accepts a
	/// press, and CLOSE ignores further presses.
	/// </summary>
	public enum STATE
	{
		TOUCH_WAIT,
		EXEC,
		SKIP_OK,
		CLOSE,
	}
	private STATE							state;
	
	
	void Start ()
	{
		Setup();
		
		// Camera 作る
		obj_camera = (GameObject)Object.Instantiate( Resources.Load( "Prefabs/Camera/EventCamera2D" ) );
		
		// UI 作る
		obj_UI = (GameObject)Object.Instantiate( Resources.Load( "Prefabs/Gacha/GachaEventUI" ) );
		obj_UI.transform.parent	= this.transform.parent;
		obj_UI.transform.localPosition = Vector3.zero;

		// Gacha BGM 再生
		EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.BGM.Gacha );
	}
	
	void ResizeTobira()
	{
		// Multiplies the current scale, so repeated calls compound: 1.2, then 1.44.
		this.transform.Find( "gacha_tobira" ).localScale *= 1.2f;
	}
	
	void Setup()
	{
		// The result list must hold at least one entry; only the first is used here and in Open.
		GachaUserCardData result = (GachaUserCardData)EL_Singleton<GachaManager>.GetInstance().GetResultList()[0];
		
		// Ids other than FRIEND, CRYSTAL and EVENT leave the door textures and both children as
		// set in the scene.
		switch( EL_Singleton<GachaManager>.GetInstance().GetExecGachaId() )
		{
		case Consts.GACHA_ID.FRIEND:
			for( int i = 0; i < obj_door.Length; i++ )
			{
				obj_door[i].renderer.material.mainTexture = (Texture2D)Resources.Load( "Textures/Gacha/gachatobira_mate" );
			}
			Utils.DeactivateChildren( obj_crystal, false );
			Utils.DeactivateChildren( obj_coin, true );
			break;
			
		case Consts.GACHA_ID.CRYSTAL:
		case Consts.GACHA_ID.EVENT:
			for( int i = 0; i < obj_door.Length; i++ )
			{
				obj_door[i].renderer.material.mainTexture = (Texture2D)Resources.Load( "Textures/Gacha/gachatobira_rare" );
			}
			Utils.DeactivateChildren( obj_crystal, true );
			Utils.DeactivateChildren( obj_coin, false );
			break;
		}
		
		// The flag is true from rarity 5 for the middle lights and from rarity 3 for the high
		// lights, so rarity 4 passes false and true.
		Utils.DeactivateChildren( obj_light_middle, result.cardData.rarity >= 5 );
		Utils.DeactivateChildren( obj_light_high, result.cardData.rarity >= 3 );
		
		Texture2D middle = EL_Singleton<GachaManager>.GetInstance().GetResultTexture( 0, GachaManager.IMG_KIND.MIDDLE );
		Texture2D big = EL_Singleton<GachaManager>.GetInstance().GetResultTexture( 0, GachaManager.IMG_KIND.BIG );
		
		// The big texture is applied to the shadow only when the middle texture exists; big itself
		// is not checked.
		if( middle )
		{
			obj_chara_card.renderer.material.mainTexture = (Texture)middle;
			obj_chara_card.renderer.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
			
			obj_chara_shadow.renderer.material.mainTexture = (Texture)big;
			obj_chara_shadow.renderer.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
		}
		
		// 進化Icon表示OnOff切り替え
		obj_evolution_mark.SetActive( result.cardData.isEvolutionCard() );
		
		EL_Singleton<GameManager>.GetInstance().UICamera.enabled = false;
		
		//	Animation停止
		Utils.AnimationPlayAll( this.gameObject, false );
	}
	
	void Open()
	{
		Utils.AnimationPlayAll( this.gameObject, true );
		// A 0-to-1 value tween used only as a timer; its completion sets SKIP_OK.
		iTween.ValueTo( this.gameObject, iTween.Hash( "from", 0, "to", 1, "time", this.skip_delay_time, "onupdate", "dummy", "oncomplete", "OnSkipDelayComplete" ) );
		
		GachaUserCardData result = (GachaUserCardData)EL_Singleton<GachaManager>.GetInstance().GetResultList()[0];
		string name = result.cardData.name;
		
		GachaEventUI ui = obj_UI.GetComponent<GachaEventUI>();
		ui.OpenWindow( name );
		ui.OpenRarity( (Consts.RARITY)result.cardData.rarity );
		ui.CloseTouch();
	}
	
	private void OnSkipDelayComplete()
	{
		state = STATE.SKIP_OK;
	}
	
	void OnDestroy()
	{
		Destroy( obj_camera );
		Destroy( obj_UI );
		EL_Singleton<GameManager>.GetInstance().UICamera.enabled = true;
	}
	
	// Update is called once per frame
	void Update ()
	{
		switch( state )
		{	
		case STATE.TOUCH_WAIT:
			if( EL_Singleton < FaderManager >.GetInstance().isFading( FaderManager.TYPE.MASTER ) == false )
			{
				state = STATE.EXEC;
				Open();
			}
			break;
			
		case STATE.EXEC:
			break;
		}
	}
	
	/// <summary>
	/// Presses in TOUCH_WAIT, EXEC or CLOSE do nothing. Setting CLOSE first stops a second press
	/// from changing the scene again.
	/// </summary>
	void OnPressedButton( EX2D_Button button )
	{
		switch( state )
		{
		case STATE.EXEC:
			break;
			
		case STATE.SKIP_OK:
			state = STATE.CLOSE;
			EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.Decide );
			EL_Singleton< GachaManager >.GetInstance().ChangeScene( GachaManager.SCENE.RESULT );
			break;
		}
		
	}
}
