/*
 * Plays the ten-card gacha reveal. Setup reads the first ten results; for each card it sets the
 * board texture by rarity, the card's middle image and the light effects by rarity thresholds. It
 * then starts every animation at once, whereas the single-card scene stops them all. Update waits
 * for the master fade, and Open starts a coroutine that enables SKIP_OK after skip_delay_time.
 * From then on, a screen tap while the camera animation is not playing, or a button press, moves
 * to the results scene.
 */
using UnityEngine;
using System.Collections;

public class GachaEvent_10Card : MonoBehaviour {

	public enum STATE {
		TOUCH_WAIT, EXEC, SKIP_OK, CLOSE
	};

	[SerializeField]
	GameObject[]		m_cardObj;
	[SerializeField]
	GameObject[]		m_boardMaterial;
	[SerializeField]
	GameObject[]		m_lightKira;
	[SerializeField]
	GameObject[]		m_lightA;
	[SerializeField]
	GameObject[]		m_lightB;

	[SerializeField]
	GameObject			m_skipButton;

	[SerializeField]
	Animation			m_cameraAnim;

	GameObject obj_camera = null;

	STATE state = STATE.TOUCH_WAIT;

	public float	skip_delay_time	= 0.6f;

	// Use this for initialization
	void Start () {
		Setup ();

		obj_camera = (GameObject)Instantiate (Resources.Load ("Prefabs/Camera/EventCamera2D"));

		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.BGM.Gacha_10Len);
	}

	void Setup() {
		System.Collections.ArrayList resultList = EL_Singleton<GachaManager>.GetInstance().GetResultList();

		// Assumes at least ten results and ten entries in every per-card array; fewer throws.
		for (int i = 0; i < 10; i++) {
			GachaUserCardData cardData = (GachaUserCardData)resultList[i];

			setBoardTexture(m_boardMaterial[i], (Consts.RARITY)cardData.cardData.rarity);

			// The texture list holds two images per card, and the odd index is used as the middle
			// image; for example, card 3 uses index 7.
			Texture2D texMiddle = EL_Singleton<GachaManager>.GetInstance().getResultTextureList()[i*2 + 1];
			if (texMiddle) {		// nullでない場合
				m_cardObj[i].renderer.material.mainTexture = texMiddle;
				// Mipmaps対策のためテクスチャのラップモードを変更する。
				m_cardObj[i].renderer.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
			}


			// 光演出
			Utils.DeactivateChildren(m_lightKira[i],  cardData.cardData.rarity >= 3);
			Utils.DeactivateChildren(m_lightA[i],     cardData.cardData.rarity >= 5);
			Utils.DeactivateChildren(m_lightB[i],     cardData.cardData.rarity >= 7);
		}

		// アニメーションを再生する。
		Utils.AnimationPlayAll(gameObject, true, null);
	}

	void Open() {
		StartCoroutine ("OnSkipDelayComplete",skip_delay_time);
	}

	void setBoardTexture(GameObject obj, Consts.RARITY rare) {
		Texture2D texture;
		// B gets green, B_PLUS silver, and every other rarity gold.
		if (rare == Consts.RARITY.B) {
			texture = (Texture2D)Resources.Load("Textures/Gacha/sekiban/sekiban_green");
		} else if (rare==Consts.RARITY.B_PLUS) {
			texture = (Texture2D)Resources.Load("Textures/Gacha/sekiban/sekibanFIX_silver");
		} else {
			texture = (Texture2D)Resources.Load("Textures/Gacha/sekiban/sekiban_gold");
		}

		obj.renderer.material.mainTexture = texture;
	}

	IEnumerator OnSkipDelayComplete(float time)
	{
		yield return new WaitForSeconds(time);
		state = STATE.SKIP_OK;
	}

	void OnDestroy() {
		EL_Singleton<SoundManager>.GetInstance().StopAllSE();

		Destroy(obj_camera);
	}

	// Update is called once per frame
	void Update () {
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

	void OnPressedScreen( EX2D_Button button ) {
		// While the camera animation plays, taps are ignored even in SKIP_OK.
		if (m_cameraAnim.IsPlaying("gacha_10ren_ani")) {
			return;
		}

		switch (state) {
		case STATE.SKIP_OK:
			// 結果へ
			state = STATE.CLOSE;
			EL_Singleton<SoundManager>.GetInstance().Play (SoundManager.SE.Decide, -1);
			EL_Singleton<GachaManager>.GetInstance().ChangeScene(GachaManager.SCENE.RESULT, false);
			break;
		}
	}

	/// <summary>
	/// Same transition as a screen tap, but without the camera-animation check.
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
}
