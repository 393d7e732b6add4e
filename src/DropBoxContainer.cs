/*
 * Switches the current deck through CardManager, either with left and right buttons or with a
 * swipe. The button handlers do nothing while touch is locked. A swipe records its press position
 * and decides direction on release.
 */
using UnityEngine;

public class DropBoxContainer : MonoBehaviour
{
    private const float SWIPE_LENGTH = 80f;
    // スワイプ開始位置
    private Vector3 swipeBeginPos = Vector3.zero;


    private void OnButtonLeft(EX2D_Button button)
    {
        if (EL_Singleton<CardManager>.GetInstance().isTouchLocked())
        {
            return;
        }

        EL_Singleton<CardManager>.GetInstance().OnDeckNoChangePrev();
        return;
    }
    private void OnButtonRight(EX2D_Button button)
    {
        if (EL_Singleton<CardManager>.GetInstance().isTouchLocked())
        {
            return;
        }

        EL_Singleton<CardManager>.GetInstance().OnDeckNoChangeNext();
        return;
    }

    //スワイプ処理
    private void OnPressedSwipe(Vector3 pos)
    {
        swipeBeginPos = pos;
    }

    private void OnReleasedSwipe(Vector3 pos)
    {
        // Only mostly horizontal drags count; for example, pressing at (100,50) and releasing at
        // (160,70) gives (60,20), so x wins and the positive x selects the previous deck.
        Vector3 swipeVector = pos - swipeBeginPos;
        float distX = Mathf.Abs(swipeVector.x);
        float distY = Mathf.Abs(swipeVector.y);
        // カード移動
        if (distX > distY)
        {
            if (swipeVector.x >= 0)
            {
                EL_Singleton<CardManager>.GetInstance().OnDeckNoChangePrev();
            }
            else
            {
                EL_Singleton<CardManager>.GetInstance().OnDeckNoChangeNext();
            }
        }
    }

}
