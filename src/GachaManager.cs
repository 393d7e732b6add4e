/*
 * Drives the gacha screen, where a state field makes draws, scene swaps and the preview panel
 * refuse to start unless it is NONE. A draw runs through Play, a confirmation dialog, PlayExec's
 * server request, OnGachaExeComplete, an image request and OnImagesByPathComplete. Each branch
 * either leaves through a game scene change or returns through OnPlayComplete, which resets state
 * and notifies the caller. Results are kept as a card list plus a texture array holding two images
 * per card, which the result screens read. ChangeScene requests a scene swap, optionally after a
 * master fade-out, and ChangeScene_Impl builds it on the next Update.
 */
using UnityEngine;
using System.Collections;

public class GachaManager : EL_Singleton<GachaManager> {

	/// <summary>
	/// NONE is the only state in which Play, ChangeScene and OnOpenGachaPreviewStatus proceed. PLAY
	/// lasts from Play until OnPlayComplete.
	/// </summary>
	public enum STATE {
		NONE,
		PLAY,
		CHANGE_SCENE_FADE_OUT,
		CHANGE_SCENE_EXEC,
		CHANGE_SCENE_CARD_LIST,
		GACHA_PREVIEW_STATUS,
	}

	/// <summary>
	/// Offsets within each card's pair of result textures: MIDDLE selects the first slot of the
	/// pair and BIG the second.
	/// </summary>
	public enum IMG_KIND{
		MIDDLE,
		BIG,
		MAX,
	}

	public enum SCENE {
		NONE,
		MENU,
		EVENT,
		RESULT,
		BOXBOOK,
	}

	/// <summary>
	/// -3 always gets its own dialog, and -1 does for the draw types matched in OnGachaExeComplete.
	/// Any other negative code goes to the network error dialog.
	/// </summary>
	private const int ERROR_NO_COST = -1;
	private const int ERROR_NO_EVENT = -3;

	/// <summary>
	/// Active only while a draw is in progress, from Play until OnPlayComplete; Init turns it off.
	/// </summary>
	[SerializeField]
	private GameObject obj_collider;
	
	/// <summary>
	/// The scene ChangeScene_Impl builds on its next run. It is set at once for immediate requests,
	/// or when the fade-out ends.
	/// </summary>
	private SCENE next_scene = SCENE.MENU;
	private GameObject scene_obj;
	private GameObject obj_BG;

	private STATE state = STATE.NONE;

	public delegate void OnPlayCompleteDelegate(int result);
	private OnPlayCompleteDelegate onPlayCompleteDelegate = null;
	
	/// <summary>
	/// Key and token are sent with the draw request. The key is a hash of the local time string,
	/// taken in Play.
	/// </summary>
	private int m_execGachaKey;
	private Consts.GACHA_ID exec_gacha_id = Consts.GACHA_ID.FRIEND;
	private string m_execGachaToken = string.Empty;

	/// <summary>
	/// The non-negative result code from a successful draw, and the card list that came with it.
	/// </summary>
	private int result_num;
	private ArrayList	result_list = null;

	/// <summary>
	/// Two textures per card, laid out as in OnGachaExeComplete. For ten-card draws the previous
	/// array is kept in m_oldResultTexture for one more draw before it is destroyed.
	/// </summary>
	private Texture2D[]	result_texture = null;
	private Texture2D[] m_oldResultTexture = null;

	/// <summary>
	/// Costs quoted in the confirmation texts. They start from Consts values and can be replaced by
	/// the setters below.
	/// </summary>
	private int m_gachaBoxRefId = 1;
	private int m_gachaNormalMate = Consts.GACHA_EXEC_COST_MATE;
	private int m_gachaRareCrystal	= Consts.GACHA_EXEC_COST_CRYSTAL;
	private int m_gacha10LenCrystal	= Consts.GACHA_EXEC_COST_CARD_10;
	private int m_gachaEventCrystal	= Consts.GACHA_EXEC_COST_EVENT;
	private int m_gachaEvent10LenCrystal = Consts.GACHA_EXEC_COST_EVENT_10LEN;
	private int m_gacha10LenJuanCost = 1;
	private int m_gachaBoxPoint = Consts.GACHA_EXEC_COST_BOX_POINT;
	private int m_gachaPremiumFriendCost = Consts.GACHA_EXEC_COST_PREMIUM_FRIEND;
	/// <summary>
	/// isTutorial makes PlayExec request the TUTORIAL id. isTutorialResult starts equal to it, and
	/// SetTutorialResult can change it.
	/// </summary>
	private bool isTutorial = false;
	private bool isTutorialResult = false;

	private static readonly Vector3 m_bgPos = new Vector3(0.0f,0.0f,100.0f);

	/// <summary>
	/// True only while no draw, scene change or preview is in progress.
	/// </summary>
	public bool canPressButton
	{
		get{ return state == STATE.NONE; }
	}

	public Consts.GACHA_ID GetExecGachaId()
	{
		return exec_gacha_id;
	}

	public string GetExecGachaToken() {
		return m_execGachaToken;
	}

	public int GetResultNum() {
		return result_num;
	}
	public ArrayList GetResultList(){
		return result_list;
	}

	/// <summary>
	/// The slot is index * 2 + kind, so card 3 with BIG reads slot 7. For ten-card draws a pair
	/// holds the small and middle images instead, so MIDDLE returns the small one.
	/// </summary>
	public Texture2D GetResultTexture(int index, IMG_KIND kind)
	{
		int index_all = index * 2 + (int)(kind);
		return result_texture [index_all];
	}
	
	public Texture2D[] getResultTextureList()
	{
		return result_texture;
	}

	/// <summary>
	/// These setters only change the numbers quoted in the confirmation texts; the draw request
	/// itself sends no cost.
	/// </summary>
	public void SetMateGachaCost(int cost)
	{
		this.m_gachaNormalMate = cost;
	}

	public void SetRareGachaCost(int cost)
	{
		this.m_gachaRareCrystal	= cost;
	}

	public void Set10LenGachaCost(int cost)
	{
		this.m_gacha10LenCrystal = cost;
	}

	public void SetEventGachaCost(int cost)
	{
		this.m_gachaEventCrystal = cost;
	}

	public void SetEvent10LenGachaCost(int cost)
	{
		m_gachaEvent10LenCrystal = cost;
	}

	/// <summary>
	/// The ticket count quoted in the CARD_10 confirmation when gachaTen is above zero.
	/// </summary>
	public void Set0LenJuanCost(int cost)
	{
		this.m_gacha10LenJuanCost = cost;
	}
	
	public void SetGachaBoxCost(int cost)
	{
		this.m_gachaBoxPoint = cost;
	}

	public void SetGacharemiumFriendCost(int cost)
	{
		this.m_gachaPremiumFriendCost = cost;
	}
	public void SetGachaBoxRefId(int id)
	{
		m_gachaBoxRefId = id;
	}
	public int GachaBoxRefId()
	{
		return m_gachaBoxRefId;
	}

	public int GachaBoxCost()
	{
		return m_gachaBoxPoint;
	}

	protected override void Initialize () {
	}
	
	/// <summary>
	/// Requests the menu scene as immediate, so it is built on the next Update rather than inside
	/// this call.
	/// </summary>
	public void Init()
	{
		ChangeScene(SCENE.MENU, true);

		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.BGM.Main);

		obj_collider.SetActive(false);
	}

	/// <summary>
	/// State is reset to NONE before the build. Afterwards, if the master fader is still faded, as
	/// after a non-immediate ChangeScene, it is faded back in.
	/// </summary>
	public void Update()
	{
		switch (state) {
		case STATE.CHANGE_SCENE_EXEC:
			state = STATE.NONE;
			ChangeScene_Impl();
			
			if(EL_Singleton<FaderManager>.GetInstance().isFade(FaderManager.TYPE.MASTER)){
				EL_Singleton<FaderManager>.GetInstance().FadeIn_Master(null);
			}
			break;
		}
	}

	/// <summary>
	/// Entry point for a draw. Every exit path ends in OnPlayComplete, which clears the state and
	/// calls the handler once: 1 after the images load, 0 if the draw is cancelled, refused or
	/// rejected.
	/// A call made while another runs gets 0 at once and changes nothing.
	/// </summary>
	public void Play(Consts.GACHA_ID id, string token, bool _isFree, bool _isTutorial, OnPlayCompleteDelegate handler)
	{
		if (state != STATE.NONE) {
			if (handler != null) {
				handler(0);
			}
			return;
		}

		// From here state stays PLAY until OnPlayComplete, so canPressButton is false during the
		// dialogs and the request.
		state = STATE.PLAY;

		obj_collider.SetActive(true);
		
		exec_gacha_id = id;
		m_execGachaToken = token;
		isTutorial = _isTutorial;
		isTutorialResult = _isTutorial;

		onPlayCompleteDelegate = handler;

		PlayersStatus status = EL_Singleton<PlayersStatus>.GetInstance();
		// A friend draw adds one card: with 99 of 100 slots used it proceeds, with 100 of 100 it
		// is refused. Choosing 1 in the refusal dialog switches the game to the card scene; any
		// other choice finishes with 0.
		if (id == Consts.GACHA_ID.FRIEND )
		{
			if( status.UserNowCard + 1 > status.UserMaxCard ){
				GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
				DialogManager manager = EL_Singleton<DialogManager>.GetInstance();
				manager.SetDialogInfo(2, null, GameString.GetString("GACHA_ERROR_CARD_NUM"));
				manager.SetAutoDestroy(true);
				manager.SetOnCloseCompleteDelegate( (int result) => {
					if(result == 1){
						EL_Singleton<GameManager>.GetInstance().ChangeScene( GameManager.SceneState.CARD_MAIN );
					}else{
						OnPlayComplete (0);
					}
				});
				return;
			}
		}

        // Taken only after the capacity check passes; PlayExec reuses it once the player confirms.
        m_execGachaKey = System.DateTime.Now.ToString().GetHashCode();
		
        string title;
		// Title and text follow the draw type. CARD_10 quotes the ticket cost when gachaTen is
		// above zero and the crystal cost otherwise. The tutorial crystal draw and a free friend
		// draw use fixed texts that show no cost.
		if (exec_gacha_id == Consts.GACHA_ID.CRYSTAL) {
			title = GameString.GetString ("GACHA_CRYSTAL");
		} else if (exec_gacha_id == Consts.GACHA_ID.CARD_10) {
			if( EL_Singleton<PlayersStatus>.GetInstance().gachaTen > 0 ){
				title = GameString.GetString ("GACHA_EVENT");
			}else{
				title = GameString.GetString ("GACHA_CRYSTAL");
			}
		} else if (exec_gacha_id == Consts.GACHA_ID.EVENT) {
			title = GameString.GetString ("GACHA_EVENT");
		} else if (exec_gacha_id == Consts.GACHA_ID.EVENT_10) {
			title = GameString.GetString ("GACHA_CRYSTAL");
		} else if (exec_gacha_id == Consts.GACHA_ID.BOX) {
			title = GameString.GetString ("GACHA_BOX");
		} else if (exec_gacha_id == Consts.GACHA_ID.PREMIUM_FRIEND) {
			title = GameString.GetString ("GACHA_PFP");
		} else {	
			title = GameString.GetString ("GACHA_FP");
		}
			
		string text;
		if (exec_gacha_id == Consts.GACHA_ID.CRYSTAL) {
			text = isTutorial ? GameString.GetString ("GACHA_CONF_TUTORIAL") : string.Format (GameString.GetString ("GACHA_CONF_CRYSTAL"), m_gachaRareCrystal, EL_Singleton<PlayersStatus>.GetInstance ().Crystal.ToString ("#,0"));
		} else if (exec_gacha_id == Consts.GACHA_ID.CARD_10) {
			if( EL_Singleton<PlayersStatus>.GetInstance().gachaTen > 0 ){
				text = string.Format (GameString.GetString ("GACHA_CONF_EVENT_10"), m_gacha10LenJuanCost, EL_Singleton<PlayersStatus>.GetInstance ().gachaTen.ToString ("#,0"));
			}else{
				text = string.Format (GameString.GetString ("GACHA_CONF_CRYSTAL"), m_gacha10LenCrystal, EL_Singleton<PlayersStatus>.GetInstance ().Crystal.ToString ("#,0"));
			}
		} else if (exec_gacha_id == Consts.GACHA_ID.EVENT) {
			text = string.Format (GameString.GetString ("GACHA_CONF_CRYSTAL"), m_gachaEventCrystal, EL_Singleton<PlayersStatus>.GetInstance ().Crystal.ToString ("#,0"));
		} else if (exec_gacha_id == Consts.GACHA_ID.EVENT_10) {
			text = string.Format (GameString.GetString ("GACHA_CONF_CRYSTAL"), m_gachaEvent10LenCrystal, EL_Singleton<PlayersStatus>.GetInstance ().Crystal.ToString ("#,0"));
		} else if (exec_gacha_id == Consts.GACHA_ID.BOX) {
			text = string.Format (GameString.GetString ("GACHA_CONF_GACHA_BOX_POINT"), m_gachaBoxPoint, EL_Singleton<PlayersStatus>.GetInstance ().GachaBoxPoint.ToString ("#,0"));
		} else if (exec_gacha_id == Consts.GACHA_ID.PREMIUM_FRIEND) {
			text = string.Format (GameString.GetString ("GACHA_CONF_FP"), m_gachaPremiumFriendCost, EL_Singleton<PlayersStatus>.GetInstance ().FriendPoint.ToString ("#,0"));
		} else {
			text = _isFree ? GameString.GetString ("GACHA_CONF_FREE") : string.Format (GameString.GetString ("GACHA_CONF_FP"), m_gachaNormalMate, EL_Singleton<PlayersStatus>.GetInstance ().FriendPoint.ToString ("#,0"));
		}
			
		// A close result of 1 sends the request; any other result finishes with 0.
		GameObject confObj = (GameObject)Instantiate (Resources.Load ("Prefabs/System/Dialog"));
		DialogManager confManager = EL_Singleton<DialogManager>.GetInstance ();
		confManager.SetDialogInfo (2, title, text);
		confManager.SetAutoDestroy (true);
		confManager.SetOnCloseCompleteDelegate ((int _result) => {
			if (_result == 1) {
				PlayExec ();
			} else {
				OnPlayComplete (0);
			}
		});
	}

	private void PlayExec()
	{
		// The tutorial flag swaps in TUTORIAL only for the request. exec_gacha_id keeps the chosen
		// id for handling the result and choosing scenes.
		Consts.GACHA_ID requestGachaId = isTutorial ? Consts.GACHA_ID.TUTORIAL : exec_gacha_id;

		NetworkRequestManager.GetInstance ().requestGachaExe ((int)requestGachaId, m_execGachaToken, m_execGachaKey, OnGachaExeComplete);
	}

	private void OnGachaExeComplete(int result, System.Collections.ArrayList gachaResultList, UserStatusData userStatusData, GachaBoxData gachaBoxData)
	{
		Debug.Log("GACHA:" + result);

		// -3 leaves through a scene change. -1 is matched by draw type: crystal-priced draws offer
		// the shop, while friend, premium friend, box and ticket ten-card draws show a message and
		// finish with 0.
		if (result == ERROR_NO_EVENT) {
			GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
			DialogManager manager = EL_Singleton<DialogManager>.GetInstance();
			manager.SetDialogInfo(1, null, GameString.GetString("GACHA_ERROR_EVENT_DATE"));
			manager.SetAutoDestroy(true);
			manager.SetOnCloseCompleteDelegate((int _result) => {
				EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.GACHA_MAIN);
			});
		} else if (result == ERROR_NO_COST 
		 && EL_Singleton<GachaManager>.GetInstance().exec_gacha_id == Consts.GACHA_ID.CRYSTAL) {
			GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
			DialogManager manager = EL_Singleton<DialogManager>.GetInstance();
			manager.SetDialogInfo(2, null, GameString.GetString("GACHA_ERROR_CRYSTAL"));
			manager.SetAutoDestroy(true);
			manager.SetOnCloseCompleteDelegate(OnShopDialogComplete);	
		} else if (result == ERROR_NO_COST 
		 && EL_Singleton<GachaManager>.GetInstance().exec_gacha_id == Consts.GACHA_ID.CARD_10) {
			// Reads the current gachaTen, the same test Play used to pick the ticket or crystal
			// text.
			if( EL_Singleton<PlayersStatus>.GetInstance().gachaTen > 0 ){
				GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
				DialogManager manager = EL_Singleton<DialogManager>.GetInstance();
				manager.SetDialogInfo(1, null, GameString.GetString("GACHA_ERROR_CRYSTALEVENT_10"));
				manager.SetAutoDestroy(true);
				manager.SetOnCloseCompleteDelegate( (int _result) => {
					OnPlayComplete (0);
				});
			}else{
				GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
				DialogManager manager = EL_Singleton<DialogManager>.GetInstance();
				manager.SetDialogInfo(2, null, GameString.GetString("GACHA_ERROR_CRYSTAL"));
				manager.SetAutoDestroy(true);
				manager.SetOnCloseCompleteDelegate(OnShopDialogComplete);
			}
		} else if (result == ERROR_NO_COST 
		 && EL_Singleton<GachaManager>.GetInstance().exec_gacha_id == Consts.GACHA_ID.EVENT) {
			GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
			DialogManager manager = EL_Singleton<DialogManager>.GetInstance();
			manager.SetDialogInfo(2, null, GameString.GetString("GACHA_ERROR_CRYSTAL"));
			manager.SetAutoDestroy(true);
			manager.SetOnCloseCompleteDelegate(OnShopDialogComplete);	
		} else if (result == ERROR_NO_COST 
		 && EL_Singleton<GachaManager>.GetInstance().exec_gacha_id == Consts.GACHA_ID.EVENT_10) {
			GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
			DialogManager manager = EL_Singleton<DialogManager>.GetInstance();
			manager.SetDialogInfo(2, null, GameString.GetString("GACHA_ERROR_CRYSTAL"));
			manager.SetAutoDestroy(true);
			manager.SetOnCloseCompleteDelegate(OnShopDialogComplete);	
		}else if (result == ERROR_NO_COST 
		 && (EL_Singleton<GachaManager>.GetInstance().exec_gacha_id == Consts.GACHA_ID.FRIEND
			 || EL_Singleton<GachaManager>.GetInstance().exec_gacha_id == Consts.GACHA_ID.PREMIUM_FRIEND )) {
			GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
			DialogManager manager = EL_Singleton<DialogManager>.GetInstance();
			manager.SetDialogInfo(1, null, GameString.GetString("GACHA_ERROR_MATE"));
			manager.SetAutoDestroy(true);
			manager.SetOnCloseCompleteDelegate((int _result) => {
				OnPlayComplete (0);
			});				
		} else if (result == ERROR_NO_COST 
		 && EL_Singleton<GachaManager>.GetInstance().exec_gacha_id == Consts.GACHA_ID.BOX ) {
			GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
			DialogManager manager = EL_Singleton<DialogManager>.GetInstance();
			manager.SetDialogInfo(1, null, GameString.GetString("GACHA_ERROR_GACHA_BOX_POINT"));
			manager.SetAutoDestroy(true);
			manager.SetOnCloseCompleteDelegate((int _result) => {
				OnPlayComplete (0);
			});				
		} else if(result < 0) {
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(1, result, (int _result) => {
				EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
			});
			return;
		} else {
            // Success. A friend draw clears the free-draw flag on GameManager.
            if (exec_gacha_id == Consts.GACHA_ID.FRIEND)
            {
                EL_Singleton<GameManager>.GetInstance().SetGachaFree(false);
            }
            else if (exec_gacha_id == Consts.GACHA_ID.CARD_10 || exec_gacha_id == Consts.GACHA_ID.EVENT_10)
            {
                changeLastCard(gachaResultList); // 10連の場合、いちばん最後に引いたカードのレアリティが高くなるようにシャッフル
            }
            result_num = result;
			result_list = gachaResultList;
			EL_Singleton<PlayersStatus>.GetInstance().SetUserStatusData (userStatusData, true);

			// Two paths per card, in the order of the possibly reordered list. Ten-card draws
			// fetch the small and middle images, other draws the middle and big ones. Ten cards
			// give twenty paths, with card 3 at 6 and 7, matching GetResultTexture's index * 2 +
			// kind.
			string[] urlStr = new string[result_list.Count * 2];
			for(int i = 0;i < result_list.Count;i++){
				GachaUserCardData cardData = (GachaUserCardData)result_list[i];
                
                if (exec_gacha_id == Consts.GACHA_ID.CARD_10 || exec_gacha_id == Consts.GACHA_ID.EVENT_10)
                {
                    urlStr[i*2] = Cards.GetImagePath(cardData.cardData.smallImg);
                    urlStr[i * 2 + 1] = Cards.GetImagePath(cardData.cardData.middleImg);
                }
                else
                {
                    urlStr[i * 2] = Cards.GetImagePath(cardData.cardData.middleImg);
                    urlStr[i * 2 + 1] = Cards.GetImagePath(cardData.cardData.bigImg);
                }
			}

            // GameManager's box data is replaced only when the server sent some.
            if (gachaBoxData != null)
            {
                EL_Singleton<GameManager>.GetInstance().SetGachaBoxData(gachaBoxData);
            }

			NetworkRequestManager.GetInstance().requestImagesByPath (urlStr, OnImagesByPathComplete);
		}
	}

	private void OnImagesByPathComplete(int result, Texture2D[] textureArray){
		// A negative result is only logged; the array is still stored and the draw finishes with
		// 1.
		if (result < 0) {
			Debug.LogError ("Fatal error:" + result);
		}
        
        // Ten-card draws keep the previous array one draw longer: the array before it is destroyed
        // and the current one moves to m_oldResultTexture. Other draws destroy the current array
        // straight away.
        if (exec_gacha_id == Consts.GACHA_ID.CARD_10 || exec_gacha_id == Consts.GACHA_ID.EVENT_10)
        {
            Utils.DestroyTexture(ref m_oldResultTexture);
            m_oldResultTexture = result_texture;
            result_texture = textureArray;
        }
        else
        {
            Utils.DestroyTexture(ref result_texture);
            result_texture = textureArray;
        }

		OnPlayComplete (1);
	}

	/// <summary>
	/// Choosing 1 opens the shop list under the GUI root. The draw finishes with 0 either way, so
	/// state is back to NONE while the shop is open.
	/// </summary>
	private void OnShopDialogComplete(int result) {
		if (result == 1) {
			GameObject shop = (GameObject)Instantiate (Resources.Load ("Prefabs/Shop/ShopList"));
			shop.transform.parent = EL_Singleton<GameManager>.GetInstance ().GuiManager.transform;
			shop.transform.localPosition = new Vector3 (0.0f, 0.0f, -450.0f);
			EL_Singleton<ShopManager>.GetInstance ().Init (null);
		}
		OnPlayComplete (0);
	}

	/// <summary>
	/// The stored handler is called once and then dropped. A completion with no handler still
	/// resets state and the collider.
	/// </summary>
	private void OnPlayComplete(int result) {
		state = STATE.NONE;

		obj_collider.SetActive(false);
		
		if (onPlayCompleteDelegate != null) {
			onPlayCompleteDelegate(result);
			onPlayCompleteDelegate = null;
		}
	}

	/// <summary>
	/// Ignored unless state is NONE. An immediate request is built on the next Update; otherwise
	/// the master fader fades out first, and state stays CHANGE_SCENE_FADE_OUT until its callback
	/// queues the build.
	/// </summary>
	public void ChangeScene(SCENE scene, bool is_immediate = false){
		if(state != STATE.NONE){
			return;
		}
		
		if(is_immediate){
			state = STATE.CHANGE_SCENE_EXEC;
			next_scene = scene;
		}
		else{
			state = STATE.CHANGE_SCENE_FADE_OUT;
			EL_Singleton<FaderManager>.GetInstance().FadeOut_Master(new FaderManager.OnFaderCompleteDelegate( () => {
				state = STATE.CHANGE_SCENE_EXEC;
				next_scene = scene;
			}));
		}
	}
	
	/// <summary>
	/// Each case destroys the current scene object before creating its replacement under this
	/// object. State is not changed here.
	/// </summary>
	private void ChangeScene_Impl(){
		switch (next_scene) {
			
		// MENU and any unlisted scene build the menu. The background is created only when none
		// exists, for example after an EVENT build destroyed it.
		case SCENE.MENU:
		default:
			Object.Destroy (scene_obj);
			scene_obj = (GameObject)Instantiate (Resources.Load ("Prefabs/Gacha/GachaMenu"));
			scene_obj.transform.parent = this.gameObject.transform;
			scene_obj.transform.localPosition = Vector3.back;
			scene_obj.transform.localScale = Vector3.one;

			if ( obj_BG == null ){
				obj_BG = (GameObject)Instantiate (Resources.Load ("Prefabs/Card/CardBack"));
				obj_BG.transform.parent = this.gameObject.transform;
				obj_BG.transform.transform.localPosition = m_bgPos;
				obj_BG.transform.transform.localScale = Vector3.one;
			}

			EL_Singleton<GameManager>.GetInstance().InvokeTopMenu(true);
			EL_Singleton<GameManager>.GetInstance().InvokeBottomMenu(BottomMenuManager.ID.GACHA, false);
			break;
		// The animation prefab depends on the chosen draw type. Ten-card draws use the 10Len
		// prefab shifted 1000 units left; crystal, event and box draws share one prefab; other
		// types, such as friend, use the plain one. The background and both menus are removed for
		// the animation.
		case SCENE.EVENT:
			Destroy(scene_obj);
			if ( GetExecGachaId() == Consts.GACHA_ID.CRYSTAL ){
				scene_obj = (GameObject)Instantiate (Resources.Load ("Prefabs/Gacha/GachaEventCrystal"));
				scene_obj.transform.parent = this.gameObject.transform;
				scene_obj.transform.localPosition = Vector3.back;
			} else if ( GetExecGachaId() == Consts.GACHA_ID.CARD_10 ){
				scene_obj = (GameObject)Instantiate (Resources.Load ("Prefabs/Gacha/GachaEvent_10Len"));
				scene_obj.transform.parent = this.gameObject.transform;
				scene_obj.transform.localPosition = Vector3.back+ new Vector3(-1000,0,0);

			} else if ( GetExecGachaId() == Consts.GACHA_ID.EVENT ){
				scene_obj = (GameObject)Instantiate (Resources.Load ("Prefabs/Gacha/GachaEventCrystal"));
				scene_obj.transform.parent = this.gameObject.transform;
				scene_obj.transform.localPosition = Vector3.back;
			} else if ( GetExecGachaId() == Consts.GACHA_ID.EVENT_10 ){
				scene_obj = (GameObject)Instantiate (Resources.Load ("Prefabs/Gacha/GachaEvent_10Len"));
				scene_obj.transform.parent = this.gameObject.transform;
				scene_obj.transform.localPosition = Vector3.back + new Vector3(-1000,0,0);
			} else if ( GetExecGachaId() == Consts.GACHA_ID.BOX ){
				scene_obj = (GameObject)Instantiate (Resources.Load ("Prefabs/Gacha/GachaEventCrystal"));
				scene_obj.transform.parent = this.gameObject.transform;
				scene_obj.transform.localPosition = Vector3.back;
			}else {
				scene_obj = (GameObject)Instantiate (Resources.Load ("Prefabs/Gacha/GachaEvent"));
				scene_obj.transform.parent = this.gameObject.transform;
				scene_obj.transform.localPosition = Vector3.back;
			}
			scene_obj.transform.localScale = Vector3.one;

			Destroy(obj_BG);

			EL_Singleton<GameManager>.GetInstance().DestroyTopMenu();
			EL_Singleton<GameManager>.GetInstance().DestroyBottomMenu();
			break;
			
		// Ten-card results use their own prefab. After it is created, the second slot of each
		// card's pair is set to null for every card in result_list.
		case SCENE.RESULT:
			Object.Destroy(scene_obj);
            if (GetExecGachaId() == Consts.GACHA_ID.CARD_10 || GetExecGachaId() == Consts.GACHA_ID.EVENT_10)
            {
                scene_obj = (GameObject)Instantiate(Resources.Load("Prefabs/Gacha/GachaResult_10Card"));
                ((GachaResult_10Card)scene_obj.GetComponent(typeof(GachaResult_10Card))).initialize();

                for (int i = 0; i < result_list.Count; i++)
                {
                    result_texture[i * 2 + 1] = null;
                }
            }
            else
            {
                scene_obj = (GameObject)Instantiate(Resources.Load("Prefabs/Gacha/GachaResult"));
            }
            scene_obj.transform.parent = this.gameObject.transform;
            scene_obj.transform.localPosition = Vector3.back;
            scene_obj.transform.localScale = Vector3.one;

			if( obj_BG == null ){
				obj_BG = (GameObject)Instantiate (Resources.Load ("Prefabs/Card/CardBack"));
				obj_BG.transform.parent = this.gameObject.transform;
				obj_BG.transform.transform.localPosition = m_bgPos;
				obj_BG.transform.transform.localScale = Vector3.one;
			}
			
			EL_Singleton<GameManager>.GetInstance().InvokeTopMenu(true);
			EL_Singleton<GameManager>.GetInstance().InvokeBottomMenu(BottomMenuManager.ID.GACHA, false);
			break;
		// The book is built inside a second master fade-out callback, so state is already NONE
		// while that fade runs. pictureBookLoad fades back in once the book manager reports
		// running.
		case SCENE.BOXBOOK:
			EL_Singleton<FaderManager>.GetInstance().FadeOut_Master(new FaderManager.OnFaderCompleteDelegate( () => 
			{
				Object.Destroy(scene_obj);
				scene_obj = (GameObject)Instantiate(Resources.Load("Prefabs/Gacha/GachaBoxBookMain"));
				scene_obj.transform.parent = this.gameObject.transform;
				scene_obj.transform.localPosition = Vector3.back;
				scene_obj.transform.localScale = Vector3.one;
				
				if( obj_BG == null ){
					obj_BG = (GameObject)Instantiate (Resources.Load ("Prefabs/Card/CardBack"));
					obj_BG.transform.parent = this.gameObject.transform;
					obj_BG.transform.transform.localPosition = m_bgPos;
					obj_BG.transform.transform.localScale = Vector3.one;
				}
				
				EL_Singleton<GameManager>.GetInstance().DestroyTopMenu();
				EL_Singleton<GameManager>.GetInstance().InvokeBottomMenu(BottomMenuManager.ID.GACHA, false);
				
				EL_Singleton<GachaBoxBookManager>.GetInstance().Init();
				
				StartCoroutine("pictureBookLoad");
			}));
			break;
		}
		// Runs after every case, including BOXBOOK before its callback has built anything.
		if(EL_Singleton<TopMenuManager>.GetInstance() != null)
			EL_Singleton<TopMenuManager>.GetInstance().SetTitketWindow(true);

		// Asks Unity to unload assets that are no longer referenced.
		Resources.UnloadUnusedAssets();
	}

    /// <summary>
    /// Swaps the highest card of rarity 5 or more to the end, and ties go to the later card.
    /// Rarities 3,5,4,5,2 give lastIndex 3 and end as 3,5,4,2,5. With no card at 5 or above,
    /// lastIndex stays 0 and the first card is swapped to the end.
    /// </summary>
    private void changeLastCard(ArrayList list)
    {
        int i;
        int max = list.Count - 1;
        int lastIndex = 0;
        int rarity = 5; // calc rarity max

        for (i = 0; i <= max;i++ )
        {
            GachaUserCardData card = (GachaUserCardData)list[i];
            if (card.cardData.rarity >= rarity)
            {
                lastIndex = i;
                rarity = card.cardData.rarity;
            }
        }

        if (lastIndex != max)
        {
            object temp = list[lastIndex];
            list[lastIndex] = list[max];
            list[max] = temp;
        }
    }

    /// <summary>
    /// Opening is refused unless state is NONE. It disables swiping on this object and blocks draws
    /// and scene changes until OnCloseGachaPreviewStatus, which acts only from the preview state.
    /// </summary>
    public void OnOpenGachaPreviewStatus()
    {
        if (state != STATE.NONE)
        {
            return;
        }
        EX2D_SwipeController.SetEnable(false, this.gameObject);
        state = STATE.GACHA_PREVIEW_STATUS;
    }
    public void OnCloseGachaPreviewStatus()
    {
        if (state != STATE.GACHA_PREVIEW_STATUS)
        {
            return;
        }
        EX2D_SwipeController.SetEnable(true, this.gameObject);
        state = STATE.NONE;
    }

    /// <summary>
    /// Derived from the player's tutorial progress on each call, independent of the isTutorial
    /// field set by Play. True at TOURNAMENT_CLEAR with a sub id above zero.
    /// </summary>
    public bool IsTutorial()
    {
        Consts.TUTORIAL_ID id = EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId();
        int subId = EL_Singleton<PlayersStatus>.GetInstance().GetTutorialIdSub();
        return (id == Consts.TUTORIAL_ID.TOURNAMENT_CLEAR && subId > 0);
    }

    public bool IsTutorialResult()
    {
        return isTutorialResult;
    }

    public void SetTutorialResult(bool _isTutorialResult)
    {
        isTutorialResult = _isTutorialResult;
    }

	/// <summary>
	/// Polls every 0.01 seconds until the book manager is running, then fades the master fader back
	/// in.
	/// </summary>
	private IEnumerator pictureBookLoad()
	{
		while( !EL_Singleton<GachaBoxBookManager>.GetInstance().isRunning() )
		{
			yield return new WaitForSeconds(0.01f);
		}
		EL_Singleton<FaderManager>.GetInstance().FadeIn_Master(null);
	}
}
