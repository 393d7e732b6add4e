/*
 * Shows and handles the submit button of the card screen. Start sets the label sprite once from
 * CardManager's mode and picks the background. Update re-picks the background every frame from
 * CardManager's submit status, showing the ok background only for status 1. Presses are forwarded
 * to CardManager.OnSubmitButton.
 */
using UnityEngine;

/// <summary>
/// 送信ボタン周りの処理をまとめた部品クラス
/// </summary>
/// 
public class SubmitContainer : MonoBehaviour
{
    public exSprite IconBody;
    public exSprite IconBack;

	/// <summary>
	/// 開始時アイコンの変更。アイコンは現在は状態を示すだけ
	/// </summary>
	void Start ()
    {
        iconChange();
        ButtonChange();
	}
	
	/// <summary>
	/// 毎フレームで送信ボタンの切り替えを行うため否推奨
	/// </summary>
	void Update ()
    {
        ButtonChange();
	}

    /// <summary>
    /// 送信ボタンの状態を見る。状態は現在2とし、1は送信ボタン押下可能状態を示す
    /// </summary>
    /// <returns>2:不能 , 1: 可能</returns>
    int getSubmitStatus()
    {
        int isSwitch = EL_Singleton<CardManager>.GetInstance().getSubmitButtonStatus();
        return isSwitch;
    }

    /// <summary>
    /// モードごとの可能な変更をアイコンに施すためのメソッド。
    /// 送信ボタンのアイコンのみ管理。モードで可能な行動ごとに変更
    /// </summary>
    void iconChange()
    {
        // Modes 1 to 4 select the deck, mix, evolution and sell labels; any other mode leaves the
        // current sprite in place but still commits it.
        int mode = EL_Singleton<CardManager>.GetInstance().GetMode();

        if (mode == 1)
        {
            IconBody.SetSprite(IconBody.atlas, IconBody.atlas.GetIndexByName("3_bt_text_deck"));
        }
        else if (mode == 2)
        {
            IconBody.SetSprite(IconBody.atlas, IconBody.atlas.GetIndexByName("3_bt_text_mix"));
        }
        else if (mode == 3)
        {
            IconBody.SetSprite(IconBody.atlas, IconBody.atlas.GetIndexByName("3_bt_text_evol"));
        }
        else if (mode == 4)
        {
            IconBody.SetSprite(IconBody.atlas, IconBody.atlas.GetIndexByName("3_bt_text_sell"));
        }
        IconBody.Commit();

    }

    /// <summary>
    /// 送信ボタンの送信可状態を背景で切り替えるために用いる。
    /// </summary>
    void ButtonChange()
    {
        // Every status except 1 shows the "no" background, not just status 2.
        if (getSubmitStatus() == 1)
        {
            IconBack.SetSprite(IconBack.atlas, IconBack.atlas.GetIndexByName("4_btn_card_ok"));
            IconBack.Commit();
        }
        else
        {
            IconBack.SetSprite(IconBack.atlas, IconBack.atlas.GetIndexByName("4_btn_card_no"));
            IconBack.Commit();
        }
    }

    void OnSubmit(EX2D_Button button)
    {
        if (EL_Singleton<CardManager>.GetInstance().isTouchLocked())
        {
            return;
        }

        // A press is forwarded only when getIsRendaSafe is false and no card status view is open,
        // and it passes the current submit status along.
        if (!EL_Singleton<CardManager>.GetInstance().getIsRendaSafe() && !EL_Singleton<CardManager>.GetInstance().getIsCardStatusView())
        {
            Debug.Log("Hit!!!!!!!!!!!!!!!!!");
            EL_Singleton<CardManager>.GetInstance().OnSubmitButton(false, getSubmitStatus());
        }
    }

    void OnButtonPressed(Vector3 dest)
    {
        if (EL_Singleton<CardManager>.GetInstance().isTouchLocked())
        {
            return;
        }

        // Unlike OnSubmit, this path always passes status 1 and checks only the touch lock.
        EL_Singleton<CardManager>.GetInstance().OnSubmitButton(false, 1);
    }

}
