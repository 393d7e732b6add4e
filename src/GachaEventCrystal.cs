/*
 * Plays the single-card gacha reveal. Start has GachaMatrix turn the first gacha result into
 * presentation choices: start effect, temple colour, board tier, lights and break effect. It
 * applies the matching textures, toggles child objects, and stops every animation. Update waits
 * for the master fade to finish, then calls Open, which starts the chosen animations and an iTween
 * timer; once the timer ends, a button press moves to the results scene. The public
 * OnBoardColorChange can raise the board from green to silver to gold, and OnDestroy removes the
 * spawned camera, UI and rings and turns the UI camera back on.
 */
using UnityEngine;

public class GachaEventCrystal : MonoBehaviour {

	/// <summary>
	/// Indexed by m_boardChangeNum, so 0 is green, 1 is silver and 2 is gold; OnBoardColorChange
	/// only indexes it while the counter is below 3.
	/// </summary>
	static readonly GachaMatrix.BoardType[] m_boardTable = { GachaMatrix.BoardType.GREEN, GachaMatrix.BoardType.SILVER, GachaMatrix.BoardType.GOLD };

	/// <summary>
	/// States move forward only: TOUCH_WAIT until the fade ends, EXEC while the reveal plays,
	/// SKIP_OK once skip_delay_time has passed, and CLOSE after the press that leaves the scene.
	/// </summary>
	public enum STATE {
		TOUCH_WAIT, EXEC, SKIP_OK, CLOSE
	};

	[SerializeField]
	GameObject	obj_chara_card;
	[SerializeField]
	GameObject	obj_chara_shadow;
	[SerializeField]
	GameObject[]	obj_door;

	[SerializeField]
	GameObject	m_objLightKira;
	[SerializeField]
	GameObject	m_objLightA;
	[SerializeField]
	GameObject	m_objLightB;
	[SerializeField]
	GameObject	m_objStart;
	[SerializeField]
	GameObject[]	m_colTempleFloor;
	[SerializeField]
	GameObject[]	m_colTempleWall;
	[SerializeField]
	GameObject[]	m_colTempleCircle;
	[SerializeField]
	GameObject[]	m_colBoardMainTex;
	[SerializeField]
	GameObject[]	m_colBoard;
	[SerializeField]
	GameObject	m_animBoard;
 	[SerializeField]
	GameObject	m_effBoardA;
	[SerializeField]
	GameObject	m_effBoardB;
	[SerializeField]
	GameObject	m_camera;
	[SerializeField]
	GameObject	m_cameraFog;

	[SerializeField]
	GameObject	obj_crystal;
	[SerializeField]
	GameObject	obj_coin;

	[SerializeField]
	GameObject	obj_evolution_mark;

	GameObject obj_camera = null;
	GameObject obj_UI = null;

	GachaMatrix	m_gachaMatrix;
	/// <summary>
	/// Counts the tier steps the board has taken since Setup; it picks both the next board texture
	/// and the pitch of the repeated circle sound.
	/// </summary>
	int		m_boardChangeNum;

	/// <summary>
	/// Set only by setBoardTexture for silver or gold boards and destroyed in OnDestroy.
	/// </summary>
	GameObject	m_silverRing;
	GameObject	m_goldRing;

	STATE state = STATE.TOUCH_WAIT;

	GachaEventUI gachaEventUi;

	/// <summary>
	/// Seconds after Open before a button press is accepted.
	/// </summary>
	public float	skip_delay_time	= 1.0f;

	// Use this for initialization
	void Start() {
		Setup ();

		obj_camera = (GameObject)Instantiate (Resources.Load ("Prefabs/Camera/EventCamera2D"));
		obj_UI = (GameObject)Instantiate (Resources.Load ("Prefabs/Gacha/GachaEventUI"));
		// The UI becomes a sibling of this object under the same parent, at the parent's origin.
		obj_UI.transform.parent = transform.parent;
		obj_UI.transform.localPosition = Vector3.zero;
		gachaEventUi = obj_UI.GetComponent<GachaEventUI> ();
		// Both delays are set before Update can call Open, so the name window and rank logo appear
		// 7 seconds after Open instead of the UI's default of 4.
		gachaEventUi.rarity_delay_time = 7.0f;
		gachaEventUi.window_delay_time = 7.0f;

		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.BGM.Gacha);
	}

	void  ResizeTobira () {
		// Each call multiplies the current scale, so two calls give 1.2 × 1.2 = 1.44.
		transform.Find("gacha_tobira").localScale *= 1.2f; 
	}

	void Setup() {
		// Only the first result is shown; an empty result list throws here.
		GachaUserCardData cardData = (GachaUserCardData)EL_Singleton<GachaManager>.GetInstance().GetResultList()[0];
		m_gachaMatrix = new GachaMatrix();
		m_gachaMatrix.setup((Consts.RARITY)cardData.cardData.rarity, cardData.cardData.attr);

		// 波紋イメージー変更の為カウンター初期化
		m_boardChangeNum = 0;

		// とびらのテクスチャをもどす
		for (int i = 0; i < obj_door.Length; i++) {
			obj_door [i].renderer.material.mainTexture = (Texture2D)Resources.Load ("Textures/Gacha/gachatobira_rare");
		}

		// クリスタル
		Utils.DeactivateChildren(obj_crystal, true);

		// コイン
		Utils.DeactivateChildren(obj_coin, false);

		// 初期化
		if (m_gachaMatrix.getStartType() == GachaMatrix.StartType.RARE) {
			Utils.DeactivateChildren(m_objStart, true);
		} else {
			Utils.DeactivateChildren(m_objStart, false);
		}

		string  texName = string.Empty;
		string  texName2 = string.Empty;

		// The circle texture suffix differs from the floor and wall suffix only for YELLOW
		// ("_kiiro" versus "_yellow"); every type other than fire and yellow falls back to blue.
		if (m_gachaMatrix.getTempleType() == GachaMatrix.TempleType.ATTR_FIRE) {
			texName = "_red";
			texName2 = "_red";
		} else if (m_gachaMatrix.getTempleType() == GachaMatrix.TempleType.YELLOW) {
			texName = "_yellow";
			texName2 = "_kiiro";
		} else {
			texName = "_blue";
			texName2 = "_blue";
		}

		// 最初に「色」テクスチャ差し替え
		Texture2D	floorTex = (Texture2D)Resources.Load("Textures/Gacha/gacha_tex/gachajimencol" + texName);
		Texture2D	wallTexDefault = (Texture2D)Resources.Load("Textures/Gacha/gacha_tex/gachakabecol" + texName);
		Texture2D	circleTex = (Texture2D)Resources.Load("Textures/Gacha/gacha_tex/mahoujin_add" + texName2);

		for (int i = 0; i < m_colTempleFloor.Length; i++) {
			m_colTempleFloor[i].renderer.material.mainTexture = floorTex;
		}

		for (int i = 0; i < m_colTempleWall.Length; i++) {
			// Wall renderers need at least two materials: slot 0 takes the floor colour and slot 1
			// the wall colour.
			m_colTempleWall[i].renderer.materials[0].mainTexture = floorTex;
			m_colTempleWall[i].renderer.materials[1].mainTexture = wallTexDefault;
		}

		for (int i = 0; i < m_colTempleCircle.Length; i++) {
			m_colTempleCircle [i].renderer.material.mainTexture = circleTex;
		}

		// ルーレット面のテクスチャ
		setBoardTexture(m_gachaMatrix.getBoardType());

		// 光の演出
		Utils.DeactivateChildren(m_objLightKira, m_gachaMatrix.checkLightKira());
		Utils.DeactivateChildren(m_objLightA, m_gachaMatrix.checkLightA());
		Utils.DeactivateChildren(m_objLightB, m_gachaMatrix.checkLightB());

		// エフェクト
		if (m_gachaMatrix.checkBreak()) {
			Utils.DeactivateChildren(m_effBoardA, true);
			Utils.DeactivateChildren(m_effBoardB, false);
		} else {
			Utils.DeactivateChildren(m_effBoardA, false);
			Utils.DeactivateChildren(m_effBoardB, true);
		}

		// チャラ絵
		Texture2D cardTex = EL_Singleton<GachaManager>.GetInstance().GetResultTexture (0, GachaManager.IMG_KIND.MIDDLE);
		Texture2D shadowTex = EL_Singleton<GachaManager>.GetInstance().GetResultTexture (0, GachaManager.IMG_KIND.BIG);
		// Both textures are applied only when the middle image exists; the silhouette texture is
		// not checked on its own.
		if (cardTex) {		// nullでない場合
			obj_chara_card.renderer.material.mainTexture = cardTex;
			// Mipmaps対策のためテクスチャのラップモードを変更する。
			obj_chara_card.renderer.material.mainTexture.wrapMode = TextureWrapMode.Clamp;

			// シルエット
			obj_chara_shadow.renderer.material.mainTexture = shadowTex;
			obj_chara_shadow.renderer.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
		}

		// 進化マーク
		if (cardData.cardData.isEvolutionCard ()) {
			obj_evolution_mark.SetActive (true);
		} else {
			obj_evolution_mark.SetActive (false);
		}

		// ビューの背景カメラOFF
		EL_Singleton<GameManager>.GetInstance().UICamera.enabled = false;

		// アニメーションをすべて止める
		Utils.AnimationPlayAll(gameObject, false, null);
	}

	void Open() {
		// Open passes these four names to Utils.AnimationPlayAll, where Setup passed null.
		string[] all = {
			"sekiban", // ルーレットのアニメ再生開始
			"Main Camera",
			"moya",
			"chara1"
		};
  
		Utils.AnimationPlayAll(gameObject, true, all);
   
        if (m_gachaMatrix.getStartType() == GachaMatrix.StartType.RARE) {
			m_cameraFog.animation.Play ("flash_new01");
		} else {
			m_cameraFog.animation.Play ("flash_new02");
		}

 		if (m_gachaMatrix.checkBreak()) {
			m_animBoard.animation.Play("sekiban_ani01");
			m_camera.animation.Play("cam_new01");
			obj_chara_shadow.animation.Play("silet01");
		} else {
			m_animBoard.animation.Play("sekiban_ani02");
			m_camera.animation.Play("cam_new02");
			obj_chara_shadow.animation.Play("silet02");
		}

		// This tween is used only as a timer: the value is discarded, and on completion state
		// becomes SKIP_OK, so button presses are ignored until then.
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 0,
			"to", 1,
			"time", skip_delay_time,
			"onupdate", "dummy",
			"oncomplete", "OnSkipDelayComplete"
		));

		GachaUserCardData cardData = (GachaUserCardData)EL_Singleton<GachaManager>.GetInstance().GetResultList()[0];
		string name = cardData.cardData.name;
		// The window and rank logo wait the 7-second delays set in Start; the touch prompt is
		// hidden.
		gachaEventUi.OpenWindow (name);
		gachaEventUi.OpenRarity ((Consts.RARITY)cardData.cardData.rarity);
		gachaEventUi.CloseTouch ();
	}

	/// <summary>
	/// Silver and gold also spawn their ring prefab under this object and play the circle sound at
	/// pitch 1.1 or 1.2; green only swaps textures. m_colBoard renderers take the texture in
	/// material slot 1, so they need two materials.
	/// </summary>
	void setBoardTexture(GachaMatrix.BoardType type) {
		Texture2D	texture;
		if (type == GachaMatrix.BoardType.SILVER) {
			texture = (Texture2D)Resources.Load ("Textures/Gacha/sekiban/sekibanFIX_silver");
			m_silverRing = (GameObject)Instantiate (Resources.Load ("Prefabs/Gacha/silver"));
			m_silverRing.transform.parent = gameObject.transform;
			m_silverRing.transform.localPosition = Vector3.zero;
			EL_Singleton<SoundManager>.GetInstance().PlayPitch (SoundManager.SE.GachaCircle, 1.1f, -1);
		} else if(type==GachaMatrix.BoardType.GOLD){
			texture = (Texture2D)Resources.Load ("Textures/Gacha/sekiban/sekiban_gold");
			m_goldRing = (GameObject)Instantiate (Resources.Load ("Prefabs/Gacha/gold"));
			m_goldRing.transform.parent = gameObject.transform;
			m_goldRing.transform.localPosition = Vector3.zero;
			EL_Singleton<SoundManager>.GetInstance().PlayPitch (SoundManager.SE.GachaCircle, 1.2f, -1);
		} else {
			texture = (Texture2D)Resources.Load ("Textures/Gacha/sekiban/sekiban_green");
		}
		for (int i = 0; i < m_colBoardMainTex.Length; i++) {
			m_colBoardMainTex[i].renderer.material.mainTexture = texture;
		}

		for (int i = 0; i < m_colBoard.Length; i++) {
			m_colBoard[i].renderer.materials[1].mainTexture = texture;
		}
	}

	void OnSkipDelayComplete() {
		state = STATE.SKIP_OK;
	}

	void OnDestroy() {
		// Teardown reverses Start and Setup: stops sounds, removes spawned objects and restores
		// the UI camera.
		EL_Singleton<SoundManager>.GetInstance().StopAllSE();
		Destroy (m_silverRing);
		Destroy (m_goldRing);
		Destroy (obj_camera);
		Destroy (obj_UI);

		// ビューの背景カメラON
		if (EL_Singleton<GameManager>.GetInstance().UICamera != null) {
			EL_Singleton<GameManager>.GetInstance ().UICamera.enabled = true;
		}
	}

	// Update is called once per frame
	void Update() {
		// Only TOUCH_WAIT does work, and state changes to EXEC before Open, so Open runs once.
		switch (state) {
		case STATE.TOUCH_WAIT:
			// フェード中
			if (EL_Singleton<FaderManager>.GetInstance().isFading(FaderManager.TYPE.MASTER))
				break;

			state = STATE.EXEC;

			Open();
			break;

		case STATE.EXEC:
			break;

		case STATE.SKIP_OK:
			break;
		}
	}

	/// <summary>
	/// Acts only in SKIP_OK; switching to CLOSE first makes further presses do nothing, so the
	/// scene change is requested once.
	/// </summary>
	void OnPressedButton( EX2D_Button button ) {
		switch (state) {
		case STATE.EXEC:
			break;

		case STATE.SKIP_OK:
			// 結果へ
			state = STATE.CLOSE;
			EL_Singleton<SoundManager>.GetInstance().Play (SoundManager.SE.Decide, -1);
			EL_Singleton<GachaManager>.GetInstance().ChangeScene(GachaManager.SCENE.RESULT, false);
			break;
		}
	}

	/// <summary>
	/// Example: with the counter at 0, a change of 1 makes it 1 and shows silver, and another 1
	/// makes it 2 and shows gold; a change of 2 from 0 goes straight to gold. Once the counter
	/// reaches 3 or more, no texture is set.
	/// </summary>
	public void OnBoardColorChange(int no) {
		int	changeVal;

		changeVal = m_gachaMatrix.getColorChange(no);

		if (changeVal > 0) {
			m_boardChangeNum += changeVal;
			if (m_boardChangeNum < 3) {
				setBoardTexture(m_boardTable[m_boardChangeNum]);
			}
		} else {
			// With no change, the circle sound plays at pitch 1.1 while silver (count 1) and at
			// 1.0 otherwise, including gold.
			if (m_boardChangeNum == 1) {
				// シルバー
				EL_Singleton<SoundManager>.GetInstance().PlayPitch (SoundManager.SE.GachaCircle, 1.1f, -1);
			} else {
				EL_Singleton<SoundManager>.GetInstance().PlayPitch (SoundManager.SE.GachaCircle, 1.0f, -1);
			}
		}
	}
}
