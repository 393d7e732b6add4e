/*
 * Runs the card-evolution animation as a singleton. Start sets the step to START and spawns an
 * event camera and the CardEvolUI prefab under this object. A tap before the result doubles the
 * game speed and sets the skip flag. UiOpen then shows the evolved name, restores normal speed
 * and, after a 0.5 s wait, moves to END_WAIT, so the next tap calls EndMov. EndMov hands control
 * back to EvolCardScene and destroys the created objects.
 */
using UnityEngine;

public class CardsMov_Evol : EL_Singleton<CardsMov_Evol> {

	/// <summary>演出フラグ</summary>
	public enum MOV_STEP
	{
		INIT			= 0,
		START			= 1,		// ３DUI表示
		RESULT_START	= 2,		// 進化メダルが表示されるまで
		END				= 3,		// 進化メダル表示後進化メダルが移動するまで
		END_WAIT		= 4,		// 進化メダル移動後ゲームイベント戻るまで
		GO_NEXT			= 5
	}
    // OBJECT
    private GameObject obj_UI = null;
	private GameObject obj_camera = null;
	// FLAG
	private int CardsMovSteps = 0;
	private bool IsSkip = false;


	protected override void Initialize()
	{
	}

	/// <summary>演出フラグ取得</summary>
	public int getCardsMovSteps()
	{
		return CardsMovSteps;
	}
	/// <summary>演出フラグ設定</summary>
	public void setCardsMovSteps(int _step)
	{
		CardsMovSteps = _step;
	}
	/// <summary>スキップ判定</summary>
	public bool getCardsMovIsSkip()
	{
		return IsSkip;
	}
	/// <summary>スキップ設定</summary>
	public void setCardsMovIsSkip(bool _IsSkip)
	{
		IsSkip = _IsSkip;
	}
	
	// Use this for initialization
	void Start () {
		//演出フラグ初期化
		setCardsMovSteps((int)MOV_STEP.START);

		//bgカメラ生成
		obj_camera = (GameObject)Instantiate(Resources.Load("Prefabs/Camera/EventCamera2D"));
        //３DUI生成
        obj_UI = (GameObject)Instantiate(Resources.Load("Prefabs/Card/_Hoshi/CardEvolUI"));
        // 親子関係を構築
        obj_UI.transform.parent = transform;
        // 座標最適化  
		obj_UI.transform.localPosition = Vector3.zero;
    }
    
    /// <summary>
    /// Restores normal speed even if the object is destroyed while fast-forward is on.
    /// </summary>
    void OnDestroy()
    {
        Time.timeScale = 1f;
    }
    
    // Update is called once per frame
    void Update () {
		
	}

	void OnButtonReleased(Vector3 dest)
	{
		// Taps before END fast-forward, taps during END are ignored, and only END_WAIT ends the
		// animation; GO_NEXT ignores further taps.
		switch(getCardsMovSteps())
		{
				//開始から進化メダル表示まで
			case (int)MOV_STEP.INIT:
			case (int)MOV_STEP.START:
			case (int)MOV_STEP.RESULT_START:
				//早送りフラグを起動
				Time.timeScale = 2f;
				setCardsMovIsSkip(true);
				break;
				//完了からShow終了まで
			case (int)MOV_STEP.END:
				break;
			case (int)MOV_STEP.END_WAIT:
				EndMov();
				break;
			case (int)MOV_STEP.GO_NEXT:
				break;
		}
	}

	/// <summary>
	/// 演出終了
	/// </summary>
	private void EndMov()
	{
        Debug.Log("Evol OnButtonReleased");
        // Set first, so any further tap falls into the GO_NEXT case and does nothing.
        setCardsMovSteps((int)MOV_STEP.GO_NEXT);
		//BGM再開
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.BGM.Main);
        //演出終了時UICamera起動
        EL_Singleton<GameManager>.GetInstance().UICamera.enabled = true;
        //演出シーンへ
        EL_Singleton<EvolCardScene>.GetInstance().OnCompleteEvolAnimation();
		//生成物を消去
		Destroy(obj_camera);
		Destroy(this.gameObject);
    }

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
	private void GoNextOk(){
		setCardsMovSteps((int)MOV_STEP.END_WAIT);
	}
	/// <summary>
	/// Empty handler that gives the timer tween its required onupdate target.
	/// </summary>
	private void OnUpdateWait(float param){
	}

	public void UiOpen()
	{
        // END blocks taps until the wait below moves the step to END_WAIT.
        setCardsMovSteps((int)MOV_STEP.END);

		string Title = string.Empty;
		Title = EL_Singleton<EvolCardScene>.GetInstance().AfterEvolName;
		// The title shown is the evolved card name followed by the localized CARD_EVOL text.
		string AfterReal = GameString.GetString("CARD_EVOL");
		
        //ゲームスピード戻す
        Time.timeScale = 1f;

        obj_UI.GetComponent<CardEvolUI>().Open(Title + AfterReal);
		iTweenEndWait();
	}
}
