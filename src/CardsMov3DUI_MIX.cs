/*
 * Plays the result animation shown after a card merge. It reads the base card's before and after
 * stats and a list of per-level steps from MixCardScene, slides two windows in, then runs the
 * gauge and the HP, ATK, EXP and next-EXP numbers through each level-up before settling on the
 * final values. Control passes through iTween completion callbacks named by string: UIFirstAction,
 * UIFirstActionEnd, LevelUP_FirstAction, LevelUP_Next repeated per step, LevelUP_Not, then
 * LevelUP_Finalize. The shared CardsMov_Gousei step is set to 2 on open, 3 when finalizing and 4
 * after a short wait, and its skip flag diverts the stages to SkipAction.
 */
using UnityEngine;
using System.Collections;

public class CardsMov3DUI_MIX : MonoBehaviour {

	/// <summary>
	/// Initial value of GaugeTime, the seconds one gauge sweep takes; the number tweens always run
	/// 0.05 seconds shorter than the sweep.
	/// </summary>
	private const float GaugeTimeDefault = 0.5f;

	public exSpriteFont exText_LV;		//レベル
	public exSpriteFont exText_EXP;		//経験値
	public exSpriteFont exText_NextEXP;	//必要経験値
	public exSpriteFont exText_beforeHP;	//ベースHP
	public exSpriteFont exText_beforeATK;	//ベースATK
	public exSpriteFont exText_afterHP;	//ベース加算後HP
	public exSpriteFont exText_afterATK;	//ベース加算後ATK

	public GameObject LevelUpTextPos;			//レベルアップ・パーティクル発生位置
	public exSpriteBorder gaugeIn;				//値に比例して伸長するバー

	private int beforeHP;					//マージン前のHPを保存
	private int beforeATK;					//マージン前のATKを保存
	private int beforeLV;					//マージン前のLVを保存
	private int beforeEXP;					//マージン前のEXPを保存
	/// <summary>
	/// Copied from editInfo.nowExp and subtracted from both the total and the next EXP in Open, so
	/// it marks the start of the range the gauge covers.
	/// </summary>
	private int beforeNowLvEXP;				//マージン前のNowLvEXPを保存
	private int beforeNextEXP;				//マージン前のNextEXPを保存
	private int MaxLVs;						//このカードの最大LV
	private int AfterHP;				//マージン後のHPを保存
	private int AfterATK;				//マージン後のATKを保存
	private int AfterLV;				//マージン後のLVを保存
	private int AfterEXP;				//マージン後のEXPを保存
	private int AfterNowLvEXP;				//マージン後のNowLvEXPを保存
	private int AfterNextEXP;				//マージン後のNextEXPを保存

	private bool isAwakeSkillUp;
	private int oldAwakeSkillLevel;
	private int newAwakeSkillLevel;

	private int LevelFont0;			//前回アニメーション用0
	private int LevelFont1;			//前回アニメーション用1
	private ArrayList AfterlevelData;

	public exSprite Window;					//ウィンドウ背景
	public exSpriteBorder GaugeWindow;		//ゲージウィンドウ
	public exSpriteAnimation font0;			//十の桁アニメーションフォント
	public exSpriteAnimation font1;			//一の桁アニメーションフォント
	public exSprite exSprite_L;				//レベル文字L
	public exSprite exSprite_V;				//レベル文字V
	public GameObject PT_point;				//最大文字パーティクル発生位置

	private Vector3 Default_WindowPosition;
	private Vector3 Default_GaugeWindowPosition;
	/// <summary>
	/// Reduced by 0.02 on each LevelUP_Next call down to 0.3, and set back to 0.5 by the first
	/// level-up and whenever a non-zero final fill is found.
	/// </summary>
	private float GaugeTime = GaugeTimeDefault;

	/// <summary>
	/// Gauge x scale before the merge, from 0 (empty) to 1 (full); set in Open and computed again
	/// in LevelUP_Not when no level was gained.
	/// </summary>
	private float StartScale;
	/// <summary>
	/// Gauge x scale for the EXP inside the level reached; stays 0 when no partial EXP is found.
	/// </summary>
	private float LastScale;

	private GameObject[] levelupText;		//LVUPフォント配列
	/// <summary>
	/// Guards the one-time allocation in LevelUP_Next, which sizes levelupText to AfterLV slots.
	/// </summary>
	private bool IsSetLVUPOBJ;				//ゲームオブジェクト生成によるLVUPフォント配列セット済みチェック
	/// <summary>
	/// Lets LevelUP_Finalize do its work once, since several gauge tweens can complete into it, for
	/// example while SkipAction runs on every frame.
	/// </summary>
	private bool IsFinalized;				//処理済みチェック
	/// <summary>
	/// Keeps the max-level prefab from being spawned more than once.
	/// </summary>
	private bool IsMaxObj;					//処理済みチェック

	/// <summary>
	/// Each of these four arrays holds 100 entries, and Open copies one entry per item of
	/// AfterlevelData into them, so the step list must not exceed 100 items.
	/// </summary>
	private int[] LevelUpInfo_Lv = new int[100];		//LVアップ情報LV格納用
	private int[] LevelUpInfo_Exp = new int[100];		//LVアップ情報EXP格納用
	private int[] LevelUpInfo_Hp = new int[100];		//LVアップ情報HP格納用
	private int[] LevelUpInfo_ATK = new int[100];		//LVアップ情報ATK格納用

	private GameObject max_obj;				//最大文字パーティクル

	/// <summary>
	/// Number of level-up steps in AfterlevelData; zero means the merge gained no level.
	/// </summary>
	private int LevelUpCountMax;			//上昇回数（最大数）
	/// <summary>
	/// Index of the step being animated; LevelUP_Next raises it before use, so it goes from 0 up to
	/// LevelUpCountMax.
	/// </summary>
	private int LevelUpCountNow;			//上昇回数（現在数）

	void Start () {
		Open();
	}
	
	// Update is called once per frame
	void Update () {
		// While the skip flag is set, SkipAction is called on every frame and starts new hold
		// tweens each time; the guard in LevelUP_Finalize keeps the ending from repeating.
		if (EL_Singleton<CardsMov_Gousei>.GetInstance().getCardsMovIsSkip())
		{
			SkipAction();
		}
	}

	private void Open()
	{
		// Sets the shared sequence to RESULT_START (2), where a tap in CardsMov_Gousei turns on
		// fast-forward and skip.
		EL_Singleton<CardsMov_Gousei>.GetInstance().setCardsMovSteps(2);

		//BaseHP取得
		EditCardInfo editInfo = EL_Singleton<MixCardScene>.GetInstance().GetBeforeMixBase();
		this.beforeHP = editInfo.nowHp;
		this.beforeATK = editInfo.attack;
		this.beforeLV = editInfo.nowLv;
		this.beforeEXP = editInfo.totalExp;
		this.beforeNowLvEXP = editInfo.nowExp;
		this.beforeNextEXP = editInfo.nextExp;

		editInfo = EL_Singleton<MixCardScene>.GetInstance().GetAfterMixBase();
		this.AfterHP = editInfo.nowHp;
		this.AfterATK = editInfo.attack;
		this.AfterLV = editInfo.nowLv;
		this.AfterEXP = editInfo.totalExp;
		this.AfterNowLvEXP = editInfo.nowExp;
		this.AfterNextEXP = editInfo.nextExp;
		this.MaxLVs = editInfo.maxLv;
		this.AfterlevelData = EL_Singleton<MixCardScene>.GetInstance().GetAfterLevelData();

		MixCardScene.AwakeLevelUpInfo awakeLevelUpInfo = EL_Singleton<MixCardScene>.GetInstance().GetAwakeLevelUpInfo();

		this.isAwakeSkillUp = awakeLevelUpInfo.isAwakeSkillUp;
		this.oldAwakeSkillLevel = awakeLevelUpInfo.oldAwakeSkillLevel;
		this.newAwakeSkillLevel = awakeLevelUpInfo.newAwakeSkillLevel;

		// The gauge covers the current level: fill = (total − level start) / (next − level start).
		// Example: total 150, start 100, next 200 gives 50 of 100, so perCulc returns 50 and
		// StartScale becomes 0.5.
		int MaxEXP = this.beforeNextEXP - this.beforeNowLvEXP;
		int NowEXP = this.beforeEXP - this.beforeNowLvEXP;

		// If either difference is zero, the bar is left as it is and StartScale keeps its default
		// of 0.
		if((MaxEXP != 0) && (NowEXP != 0))
		{
			float per = perCulc(NowEXP , MaxEXP);
			Debug.Log("perdump : " + per);
			if (per > 0)
			{
				this.StartScale = per * 0.01f;
				Debug.Log("StartScale:" + StartScale);

				gaugeIn.GetComponentInChildren<exSpriteBorder>().scale = new Vector2(this.StartScale, 1);
				gaugeIn.GetComponentInChildren<exSpriteBorder>().Commit();
			}else{

				// A negative percentage is shown as an empty bar.
				this.StartScale = 0;

				gaugeIn.GetComponentInChildren<exSpriteBorder>().scale = new Vector2(this.StartScale, 1);
				gaugeIn.GetComponentInChildren<exSpriteBorder>().Commit();
			}
			Debug.Log((perCulc(NowEXP ,MaxEXP)) + "per");
		}

		Debug.Log("beforeHP:" + this.beforeHP + "===================!!!!!!!!!!!!!!!!");
		Debug.Log("beforeATK:" + this.beforeATK);
		Debug.Log("beforeLV:" + this.beforeLV);
		Debug.Log("beforeEXP:" + this.beforeEXP);
		Debug.Log("beforeNowLvEXP:" + this.beforeNowLvEXP);
		Debug.Log("beforeNextEXP:" + this.beforeNextEXP);
		Debug.Log("AfterHP:" + this.AfterHP);
		Debug.Log("AfterATK:" + this.AfterATK);
		Debug.Log("AfterLV:" + this.AfterLV);
		Debug.Log("AfterEXP:" + this.AfterEXP);
		Debug.Log("AfterNowLvEXP:" + this.AfterNowLvEXP);
		Debug.Log("NextEXP:" + this.AfterNextEXP + "===================!!!!!!!!!!!!!!!!");
		Debug.Log("MAX LV:" + this.MaxLVs + "===================!!!!!!!!!!!!!!!!");

		//レーベルアップ回数最大回数
		this.LevelUpCountMax = this.AfterlevelData.Count;

		//レベルアップ情報を保存
		if(this.LevelUpCountMax > 0){
			LevelUpInfoData levelupinfo = new LevelUpInfoData();
			// Unboxes each ArrayList item as LevelUpInfoData into four parallel arrays, so index i
			// of each array describes step i.
			for(int i = 0; i < this.LevelUpCountMax; i++){
				levelupinfo = (LevelUpInfoData)this.AfterlevelData[i];
				Debug.Log("===================================");
				Debug.Log("LV  : " + levelupinfo.lv);
				Debug.Log("EXP : " + levelupinfo.exp);
				Debug.Log("HP  : " + levelupinfo.hp);
				Debug.Log("ATK : " + levelupinfo.attack);
				this.LevelUpInfo_Lv[i] = levelupinfo.lv;
				this.LevelUpInfo_Exp[i] = levelupinfo.exp;
				this.LevelUpInfo_Hp[i] = levelupinfo.hp;
				this.LevelUpInfo_ATK[i] = levelupinfo.attack;
			}
		}

		//ウィンドウ退避位置
		Default_WindowPosition = Window.gameObject.transform.position;
		// Parks the window 600 units below its home position and saves that home, so UIFirstAction
		// can tween it back up.
		Window.gameObject.transform.position = new Vector3(Window.gameObject.transform.position.x,
		                                                   Window.gameObject.transform.position.y - 600,
		                                                   Window.gameObject.transform.position.z);
		//ゲージウィンドウ退避位置
		Default_GaugeWindowPosition = GaugeWindow.gameObject.transform.position;
		// Parks the gauge window 600 units to the right in the same way.
		GaugeWindow.gameObject.transform.position = new Vector3(GaugeWindow.gameObject.transform.position.x + 600,
		                                                        GaugeWindow.gameObject.transform.position.y,
		                                                        GaugeWindow.gameObject.transform.position.z);
		// Must run after the parking above, because it tweens both windows back from those
		// positions.
		UIFirstAction();
	}

	/// <summary>演出フラグ1
	///ゲージウィンドウスライドイン
	///ウィンドウスライドイン(スライドイン後次へ)
	/// </summary>
	private void UIFirstAction()
	{
		//ベースゲージ
		gaugeIn.GetComponentInChildren<exSpriteBorder>().scale = new Vector2(this.StartScale,1);
		gaugeIn.GetComponentInChildren<exSpriteBorder>().Commit();
		//レベル
		if(this.beforeLV >= 10){
			// Splits the level into two digit frames: level 37 shows frame 3 and then frame 7;
			// below 10 the tens digit shows frame 0.
			font0.SetFrame("3DUIFONT_Animation" ,(this.beforeLV/10));
			font1.SetFrame("3DUIFONT_Animation" ,(this.beforeLV % 10));
		}else{
			font0.SetFrame("3DUIFONT_Animation" ,0);
			font1.SetFrame("3DUIFONT_Animation" ,this.beforeLV);
		}
		
		this.exText_EXP.GetComponentInChildren<exSpriteFont> ().text = this.beforeEXP.ToString();
		this.exText_EXP.GetComponentInChildren<exSpriteFont> ().Commit();
		// Next EXP stays blank until a level-up step or the final values write it.
		this.exText_NextEXP.GetComponentInChildren<exSpriteFont> ().text = string.Empty;
		this.exText_NextEXP.GetComponentInChildren<exSpriteFont> ().Commit();
		//ベースHP
		this.exText_beforeHP.GetComponentInChildren<exSpriteFont> ().text = this.beforeHP.ToString();
		this.exText_beforeHP.GetComponentInChildren<exSpriteFont> ().Commit();
		//ベースATK
		this.exText_beforeATK.GetComponentInChildren<exSpriteFont> ().text = this.beforeATK.ToString();
		this.exText_beforeATK.GetComponentInChildren<exSpriteFont> ().Commit();

	iTween.MoveTo (GaugeWindow.gameObject, iTween.Hash(
			"x", this.Default_GaugeWindowPosition.x,
			"time",0.2f,
			"easeType" ,iTween.EaseType.easeOutCirc
			)
		);
	
	// Only this longer 0.3 s tween carries the callback, so the sequence goes on once both windows
	// are in place.
	iTween.MoveTo (Window.gameObject, iTween.Hash(
			"y", this.Default_WindowPosition.y,
			"time",0.3f,
			"easeType" ,iTween.EaseType.easeOutCirc,
			"oncomplete", "UIFirstActionEnd",
			"oncompletetarget", gameObject
			)
		);
	}
	/// <summary>演出フラグ2-1
	///SKIP判定
	///レベルアップがある場合は演出続行、なければSKIP演出
	/// </summary>
	private void UIFirstActionEnd()
	    {
		if (!EL_Singleton<CardsMov_Gousei>.GetInstance().getCardsMovIsSkip())
		{
			// With no level gained, the step chain is skipped and LevelUP_Not animates straight
			// from the before values to the after values.
			if(LevelUpCountMax > 0){
				LevelUP_FirstAction("LevelUP_Next");
			}else{
				LevelUP_Not();
			}
		}else{
			SkipAction();
		}
	}	
	/// <summary>演出フラグ3-1初回用
	///レベルアップ演出
	/// </summary>
	private void LevelUP_FirstAction(string in_handle)
	    {
		Debug.Log ("=========================LevelUP_FirstAction=========================");
		//---------------
		if (!EL_Singleton<CardsMov_Gousei>.GetInstance().getCardsMovIsSkip()){
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.ZoomIn);
			
			Debug.Log ("StartScale : " + this.StartScale);
			// Every chain starts at 0.5 s; LevelUP_Next then speeds it up step by step.
			this.GaugeTime = 0.5f;

			// The first step animates from the pre-merge stats to entry 0 of the level-up tables.
			iTweenHPAction((this.beforeHP),this.LevelUpInfo_Hp[this.LevelUpCountNow]);
			iTweenATKAction((this.beforeATK),this.LevelUpInfo_ATK[this.LevelUpCountNow]);
			Debug.Log("EXP:" + (this.LevelUpInfo_Exp[this.LevelUpCountNow] - this.beforeNowLvEXP));
			// Next EXP counts down from what the old level still needed to 0 while the gauge
			// fills.
			int NextAfterEXP = this.beforeNextEXP - this.beforeEXP;
			iTweenNEXPAction(NextAfterEXP , 0);
			iTweenEXPAction((this.beforeEXP),this.LevelUpInfo_Exp[this.LevelUpCountNow]);
			// The gauge runs from the old fill to full, and its completion sends in_handle by
			// name, here LevelUP_Next.
			iTweengaugeAction(this.StartScale,1,in_handle);
		}else{
			SkipAction();
		}
	}
	/// <summary>演出フラグ3-2
	///レベルアップ演出
	/// </summary>
	private void LevelUP_Next()
	    {
		Debug.Log ("=========================LevelUP_Next=========================");
		//---------------

		//LevelUPテキスト配列を生成
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.ZoomIn);
		// The text array has AfterLV slots and is indexed by LevelUpCountNow, so the step count
		// has to stay below AfterLV.
		if(!this.IsSetLVUPOBJ){
			this.IsSetLVUPOBJ = true;
			levelupText = new GameObject[this.AfterLV];
		}
	
		if (!EL_Singleton<CardsMov_Gousei>.GetInstance().getCardsMovIsSkip()){
			// Raised before use, so this call shows level beforeLV + LevelUpCountNow and animates
			// entry n−1 to entry n.
			this.LevelUpCountNow += 1;
			//最大値行くまでLVUPテキストの配置処理
			levelupText[LevelUpCountNow] = (GameObject)Instantiate(Resources.Load("Prefabs/Card/_Hoshi/LevelUpText"));
			levelupText[LevelUpCountNow].transform.parent = gameObject.transform;
			levelupText[LevelUpCountNow].transform.position = this.LevelUpTextPos.transform.position;

			//レベルゲージ
			int toLevel = this.beforeLV + this.LevelUpCountNow;
			if(toLevel >= 10){
				font0.SetFrame("3DUIFONT_Animation" ,( toLevel /10));
				font1.SetFrame("3DUIFONT_Animation" ,( toLevel % 10));
			}else{
				font0.SetFrame("3DUIFONT_Animation" ,0);
				font1.SetFrame("3DUIFONT_Animation" ,toLevel);
			}
			// Each step runs 0.02 s faster (0.48, 0.46, …) and holds at 0.3 from the tenth call
			// onward.
			this.GaugeTime = this.GaugeTime -0.02f;
			if(this.GaugeTime <= 0.3f)//最大値行くまでLVのゲージをどんどん早くする調整 0.3でストップ
				this.GaugeTime = 0.3f;

			string Loop = string.Empty;

			// While steps remain, the gauge refills from 0 to 1 and calls LevelUP_Next again; at
			// the last step control goes to LevelUP_Not. With two steps: FirstAction → Next (n=1)
			// → Next (n=2) → LevelUP_Not.
			if(LevelUpCountNow < LevelUpCountMax){//最大値行くまでヒットする


				Loop = "LevelUP_Next";

					iTweenHPAction((this.LevelUpInfo_Hp[this.LevelUpCountNow - 1]),this.LevelUpInfo_Hp[this.LevelUpCountNow]);
					iTweenATKAction((this.LevelUpInfo_ATK[this.LevelUpCountNow - 1]),LevelUpInfo_ATK[this.LevelUpCountNow]);
					Debug.Log(LevelUpCountNow + "||EXP:" + (this.LevelUpInfo_Exp[this.LevelUpCountNow] - this.LevelUpInfo_Exp[this.LevelUpCountNow - 1]));
					// Next EXP for this step starts at the gap in cumulative EXP between the two
					// entries and counts down to 0.
					int NextAfterEXP = LevelUpInfo_Exp[this.LevelUpCountNow] - LevelUpInfo_Exp[this.LevelUpCountNow - 1];
					iTweenNEXPAction(NextAfterEXP , 0);
					iTweenEXPAction((this.LevelUpInfo_Exp[this.LevelUpCountNow - 1]),this.LevelUpInfo_Exp[this.LevelUpCountNow]);
					iTweengaugeAction(0f,1f,Loop);
				
				
			}else{//最大値行ったらメソッド飛ばしてストップ
				LevelUP_Not();
			}	

		}else{
			SkipAction();
		}
	}
	/// <summary>演出フラグ3-3
	///レベルアップ演出
	/// </summary>
	private void LevelUP_Not()
	    {
		Debug.Log ("=========================LevelUP_Not=========================");
		Debug.Log("LevelUpCountNow:" + LevelUpCountNow);

		//Skipフラグがなければ各値の計算。あれば即時にIF文分岐した先を実行
		if (!EL_Singleton<CardsMov_Gousei>.GetInstance().getCardsMovIsSkip()){
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.ZoomIn);
			
			//---------------次以降のレベルアップの場合
			float MaxAfterEXP = this.AfterNextEXP - this.AfterNowLvEXP;
			float NowAfterEXP = this.AfterEXP - this.AfterNowLvEXP;

			// When either difference is zero, LastScale keeps its current value, which is 0 unless
			// set earlier.
			if((MaxAfterEXP != 0) && (NowAfterEXP != 0))
			{
				//レベルゲージ
				int per = perCulc(NowAfterEXP , MaxAfterEXP);

				//ゲージ
				Debug.Log("perdump : " + per);
				Debug.Log("LevelUpInfo_Lv       : " + this.LevelUpInfo_Lv[this.LevelUpCountNow]);
				Debug.Log("LevelUpInfo_Exp       : " + this.LevelUpInfo_Exp[this.LevelUpCountNow]);
				Debug.Log("AfterEXP       : " + this.AfterEXP);
				Debug.Log("AfterNextEXP   : " + this.AfterNextEXP);
				Debug.Log("AfterNowLvEXP  : " + this.AfterNowLvEXP);
				Debug.Log("DefaultPoint   : " + NowAfterEXP);
				Debug.Log("DefaultBase    : " +MaxAfterEXP);
				Debug.Log("perdump        : " + per);

				if (per != 0){
					this.LastScale = per * 0.01f;
					this.GaugeTime = 0.5f;
				}
				else
					this.LastScale = 0;

				Debug.Log("LastScale      : " + LastScale);

			}
			
			if(LevelUpCountMax > 0 ){
				Debug.Log ("=========================LevelUpCountMax "+LevelUpCountMax+" =========================");
				// At the level cap no growth is animated; MaxLVAction writes the final numbers
				// directly.
				if(AfterLV >= this.MaxLVs){
					MaxLVAction();
				}else{
					//通常時
					iTweenHPAction((LevelUpInfo_Hp[this.LevelUpCountNow - 1]),this.AfterHP);
					iTweenATKAction((LevelUpInfo_ATK[this.LevelUpCountNow - 1]),this.AfterATK);
					Debug.Log(LevelUpCountNow + "||EXP:" + (AfterNowLvEXP - LevelUpInfo_Exp[this.LevelUpCountNow]));
					// Next EXP runs from the full span of the new level down to what is still
					// missing.
					int BeforeNextEXP = AfterNextEXP - AfterNowLvEXP;
					int NextAfterEXP = AfterNextEXP - AfterEXP;
					iTweenNEXPAction(BeforeNextEXP , NextAfterEXP);
					iTweenEXPAction(beforeEXP,this.AfterEXP);
					iTweengaugeAction(0,LastScale,"LevelUP_Finalize");
				}
			}else{
				//---------------初回でレベル2になる場合 
				Debug.Log ("=========================LevelUpCountMax "+LevelUpCountMax+" =========================");
				//元の比率計算
				float MaxEXP = this.beforeNextEXP - this.beforeNowLvEXP;
				float NowEXP = this.beforeEXP - this.beforeNowLvEXP;
				int per = perCulc(NowEXP , MaxEXP);
				this.StartScale = per * 0.01f;

				//値上がり
				iTweenHPAction(this.beforeHP,this.AfterHP);
				iTweenATKAction(this.beforeATK,this.AfterATK);
				int NextBeforeEXP = this.beforeNextEXP - this.beforeEXP;
				int NextAfterEXP = this.AfterNextEXP - this.AfterEXP;
				
				Debug.Log("beforeEXP  : " + this.beforeEXP);
				Debug.Log("beforeNextEXP  : " + this.beforeNextEXP);
				Debug.Log("beforeNowLvEXP : " + this.beforeNowLvEXP);
				Debug.Log("AfterNextEXP   : " + this.AfterNextEXP);
				Debug.Log("AfterNowLvEXP  : " + this.AfterNowLvEXP);
				Debug.Log("AfterNowLvEXP  : " + this.AfterNowLvEXP);
			
				Debug.Log ("StartScale" + this.StartScale);
				Debug.Log ("LastScale" + this.LastScale);
				iTweenNEXPAction(NextBeforeEXP , NextAfterEXP);
				iTweenEXPAction(this.beforeEXP,this.AfterEXP);
				iTweengaugeAction(this.StartScale , this.LastScale , "LevelUP_Finalize");
			}
		}else{
			SkipAction();
		}
	}
	/// <summary>演出フラグ3-4
	///レベルアップ終了
	/// </summary>
	private void LevelUP_Finalize()
	    {
		Debug.Log ("=========================LevelUP_Finalize=========================");
		// Completions can arrive here from the normal path, from MaxLVAction and from repeated
		// SkipAction tweens; only the first does the work.
		if(!this.IsFinalized){
			this.IsFinalized = true;
			
			//リザルトが動いていた場合はタイムスケールを通常化する

			Time.timeScale = 1f;
			
			//レベルが最大の場合はリザルトに移る前に演出をして飛ばす。
			if((AfterLV >= this.MaxLVs) && !this.IsMaxObj){
				// At the cap, the L, V and both digit sprites are hidden and the max prefab is
				// spawned under PT_point in their place.
				exSprite_L.GetComponent<exSprite>().enabled = false;
				exSprite_V.GetComponent<exSprite>().enabled = false;
				font0.GetComponent<exSprite>().enabled = false;
				font1.GetComponent<exSprite>().enabled = false;
				
				this.IsMaxObj = true;
				max_obj = (GameObject)Instantiate(Resources.Load("Prefabs/Card/_Hoshi/UI_MAX"));
				max_obj.transform.parent = PT_point.transform;
				max_obj.transform.position = PT_point.transform.position;
				
			}
			
			// Step 3 (END) makes taps do nothing until the wait below sets step 4.
			EL_Singleton<CardsMov_Gousei>.GetInstance().setCardsMovSteps(3);
			
			// Starts the 0.5 s timer that ends in GoNextOk.
			iTweenEndWait();

			if (this.isAwakeSkillUp)
			{
				GameObject dialog = Instantiate(Resources.Load("Prefabs/System/Dialog")) as GameObject;
				// The dialog text is formatted with the gain in awake skill level; for example,
				// old 2 and new 3 give 1.
				int SkillLevelDelta = this.newAwakeSkillLevel - this.oldAwakeSkillLevel;

				EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, GameString.GetString("CARD_AWAKE_DIALOG_TITLE"),
				                                                        string.Format(GameString.GetString("CARD_AWAKE_DIALOG_DESCRIPTION"), SkillLevelDelta));

				EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			}
			Debug.Log("LevelUpCountNow:" + LevelUpCountNow);
		}
	}
	
	/// <summary>
	/// A value tween from 1 to 0 used only as a 0.5 s delay; iTween's ValueTo needs an onupdate
	/// handler, which is why OnUpdateWait is empty.
	/// </summary>
	private void iTweenEndWait(){
		iTween.ValueTo(gameObject,iTween.Hash(
			"from" , 1f,
			"to" , 0f,
			"time" , 0.5f,
			"onupdate" , "OnUpdateWait",
			"easeType" ,iTween.EaseType.linear,
			"oncomplete", "GoNextOk",
			"oncompletetarget",gameObject ));
	}
	
	private void GoNextOk()
	    {
		// Step 4 (END_WAIT) lets the next tap reach EndMov in CardsMov_Gousei.
		EL_Singleton<CardsMov_Gousei>.GetInstance().setCardsMovSteps(4);
	}

	private void OnUpdateWait(float param)
	{
	}
	
	/// <summary>演出フラグ99
	///
	/// </summary>
	private void MaxLVAction()
	{
		// Writes the final level digits and numbers without animation, with Next EXP at 0; the 0→0
		// gauge tween keeps the bar empty and only serves to call LevelUP_Finalize when it
		// completes.
		Debug.Log ("=========================MaxLVAction=========================");
		if(AfterLV >= 10){ 
			font0.SetFrame("3DUIFONT_Animation" ,(this.AfterLV/10));
			font1.SetFrame("3DUIFONT_Animation" ,(this.AfterLV % 10));
		}else{
			font0.SetFrame("3DUIFONT_Animation" ,0);
			font1.SetFrame("3DUIFONT_Animation" ,this.AfterLV);
		}

		OnUpdateAfterHPValue(this.AfterHP);
		OnUpdateAfterATKValue(this.AfterATK);

		OnUpdateAfterNEXPValue(0);
		OnUpdateAfterEXPValue(this.AfterEXP);
		//ゲージ
		iTweengaugeAction(0f,0f,"LevelUP_Finalize");
	}
	private void SkipAction()
	    {
		Debug.Log ("=========================SkipAction=========================");
		
		//レベルが最大に達しているばあい
		if(AfterLV >= this.MaxLVs){
			MaxLVAction();
		}else{
			//--------------
			this.LevelUpCountNow = this.LevelUpCountMax;

			float MaxAfterEXP = this.AfterNextEXP - this.AfterNowLvEXP;
			float NowAfterEXP = this.AfterEXP - this.AfterNowLvEXP;

			int per = perCulc(NowAfterEXP , MaxAfterEXP);

			//ゲージ
			Debug.Log("perdump : " + per);
			if (per != 0){
				this.LastScale = per * 0.01f;
				this.GaugeTime = 0.5f;
			}
			else
				this.LastScale = 0;

			//レベルゲージ
			if(AfterLV >= 10){ 
				font0.SetFrame("3DUIFONT_Animation" ,(this.AfterLV/10));
				font1.SetFrame("3DUIFONT_Animation" ,(this.AfterLV % 10));
			}else{
				font0.SetFrame("3DUIFONT_Animation" ,0);
				font1.SetFrame("3DUIFONT_Animation" ,this.AfterLV);
			}

			OnUpdateAfterHPValue(this.AfterHP);
			OnUpdateAfterATKValue(this.AfterATK);

			OnUpdateAfterNEXPValue(this.AfterNextEXP);
			OnUpdateAfterEXPValue(this.AfterEXP);

			int NextAfterEXP = this.AfterNextEXP - this.AfterEXP;
			Debug.Log("AfterNextEXP   : " + this.AfterNextEXP);
			Debug.Log("AfterNowLvEXP  : " + this.AfterNowLvEXP);
			// From and to are equal, so these tweens hold the final Next EXP and EXP for GaugeTime
			// − 0.05 s. The gauge tween holds LastScale in the same way, and its completion calls
			// LevelUP_Finalize.
			iTweenNEXPAction(NextAfterEXP , NextAfterEXP);
			iTweenEXPAction(this.AfterEXP,this.AfterEXP);
			iTweengaugeAction(this.LastScale,this.LastScale,"LevelUP_Finalize");
		}
	}
	/// <summary>
	/// ゲージ伸長アニメーション
	/// </summary>
	private void iTweengaugeAction(float in_Start_X, float in_End_X,string in_handle)
	{
		// Drives OnUpdateGaugeWidth with the bar's x scale over GaugeTime, then sends the message
		// named by in_handle to this object; this is how the level-up steps are chained.
		iTween.ValueTo(gameObject,iTween.Hash(
			"from" ,in_Start_X,
			"to" , in_End_X,
			"time" , this.GaugeTime,
			"onupdate" , "OnUpdateGaugeWidth",
			"easeType" ,iTween.EaseType.easeOutCirc,
			"oncomplete", in_handle,
			"oncompletetarget",gameObject 
			));
	}
	
	
	/// <summary>
	/// HP表示用アニメーション
	/// </summary>
	private void iTweenHPAction(float in_Start, float in_End)
	{
		// The number tweens end 0.05 s before the gauge, so each value is final before the gauge's
		// completion starts the next step.
		iTween.ValueTo(gameObject,iTween.Hash(
			"from" ,in_Start,
			"to" , in_End,
			"time" , this.GaugeTime - 0.05f,
			"onupdate" , "OnUpdateAfterHPValue",
			"easeType" , iTween.EaseType.linear
			));
	}
	/// <summary>
	/// ATK表示用アニメーション
	/// </summary>
	private void iTweenATKAction(float in_Start , float in_End)
	{
		iTween.ValueTo(gameObject,iTween.Hash(
			"from" ,in_Start,
			"to" , in_End,
			"time" , this.GaugeTime - 0.05f,
			"onupdate" , "OnUpdateAfterATKValue",
			"easeType" , iTween.EaseType.linear
			));
	}
	/// <summary>
	/// EXP表示用アニメーション
	/// </summary>
	private void iTweenEXPAction(float in_Start , float in_End)
	{
		iTween.ValueTo(gameObject,iTween.Hash(
			"from" ,in_Start,
			"to" , in_End ,
			"time" , this.GaugeTime - 0.05f,
			"onupdate" , "OnUpdateAfterEXPValue",
			"easeType" , iTween.EaseType.linear
			));
	}
	/// <summary>
	/// NEXTEXP表示用アニメーション
	/// </summary>
	private void iTweenNEXPAction(float in_Start , float in_End)
	{
		iTween.ValueTo(gameObject,iTween.Hash(
			"from" ,in_Start,
			"to" , in_End,
			"time" , this.GaugeTime - 0.05f,
			"onupdate" , "OnUpdateAfterNEXPValue",
			"easeType" , iTween.EaseType.linear
			));
	}


	/// <summary>ゲージバー</summary>
	private void OnUpdateGaugeWidth(float param)
	{
		// Scales only the x axis, so 0 shows an empty bar and 1 a full one.
		gaugeIn.GetComponentInChildren<exSpriteBorder>().scale = new Vector2(param,1);
		gaugeIn.GetComponentInChildren<exSpriteBorder>().Commit();
	}
	
	private void OnUpdateAfterHPValue(float param)
	{
		// The cast truncates toward zero, so 123.9 is shown as 123.
		int v = (int)(param);
		this.exText_afterHP.GetComponentInChildren<exSpriteFont> ().text = v.ToString ();
		this.exText_afterHP.GetComponentInChildren<exSpriteFont> ().Commit ();
	}
	/// <summary>
	/// 加算後のATK表示
	/// </summary>
	private void OnUpdateAfterATKValue(float param)
	{
		int v = (int)(param);
		this.exText_afterATK.GetComponentInChildren<exSpriteFont> ().text = v.ToString ();
		this.exText_afterATK.GetComponentInChildren<exSpriteFont> ().Commit ();
	}
	/// <summary>
	/// 加算後のNEXTEXP表示
	/// </summary>
	private void OnUpdateAfterNEXPValue(float param)
	{
		int v = (int)(param);
		this.exText_NextEXP.GetComponentInChildren<exSpriteFont> ().text = v.ToString ();
		this.exText_NextEXP.GetComponentInChildren<exSpriteFont> ().Commit ();
	}
	/// <summary>
	/// 加算後のEXP表示
	/// </summary>
	private void OnUpdateAfterEXPValue(float param)
	{
		int v = (int)(param);
		this.exText_EXP.GetComponentInChildren<exSpriteFont> ().text = v.ToString ();
		this.exText_EXP.GetComponentInChildren<exSpriteFont> ().Commit ();
	}
	
	/// <summary>ゲージ計算</summary>
	private int perCulc(float in_a, float in_base)
	{
		float aaa = 0;
		// Returns the percentage rounded up: 50 of 100 gives 50, and 1 of 3 gives 33.33, so 34.
		// Open and LevelUP_Not call it only when both operands are non-zero.
		aaa = (in_a / in_base) * 100;
		Debug.Log("per" + aaa.ToString());
		return Mathf.CeilToInt(aaa);
	}
}
