/*
 * Holds the shared step number and skip flag for the card-merge animation as a singleton, and
 * turns taps into actions according to the step. Start sets the step to START, and other scripts
 * advance it from there. Taps before END double the game speed and set the skip flag that the
 * merge UI polls. A tap at END_WAIT calls EndMov, which resumes the main BGM, re-enables the UI
 * camera, notifies MixCardScene and destroys this object.
 */
using UnityEngine;

public class CardsMov_Gousei : EL_Singleton<CardsMov_Gousei> {

    /// <summary>演出フラグ</summary>
    public enum MOV_STEP
    {
        INIT = 0,
        START = 1,      // ３DUI表示
        RESULT_START = 2,      // リザルト開始まで
        END = 3,      // 演出終了
        END_WAIT = 4,      // 次へ進むまでの一定時間
        GO_NEXT = 5     // シーン移動
    }
    // FLAG
    private int CardsMovSteps = 0;
    private bool IsSkip = false;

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

    protected override void Initialize()
    {
    }

    // Use this for initialization
    void Start()
    {
        //演出フラグ初期化
        setCardsMovSteps((int)MOV_STEP.START);
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Restores normal speed even if this object is destroyed while fast-forward is on.
    /// </summary>
    void OnDestroy()
    {
        Time.timeScale = 1f;
    }

    void OnButtonReleased(Vector3 dest)
    {
        // Taps up to RESULT_START fast-forward, taps at END are ignored, END_WAIT finishes, and
        // GO_NEXT ignores repeats.
        switch (getCardsMovSteps())
        {
            //開始からリザルト開始まで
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

    private void EndMov()
    {
        Debug.Log("Mix OnButtonReleased");
        // Set first, so any further tap falls into the GO_NEXT case and does nothing.
        setCardsMovSteps((int)MOV_STEP.GO_NEXT);
        //BGM再開
        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.BGM.Main);
        //演出終了時UICamera起動
        EL_Singleton<GameManager>.GetInstance().UICamera.enabled = true;
        //演出シーンへ
        EL_Singleton<MixCardScene>.GetInstance().OnCompleteMixAnimation();
        //生成物を消去
        Destroy(this.gameObject);
    }
}
