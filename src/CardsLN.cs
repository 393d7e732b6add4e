/*
 * Detects horizontal swipes: a press stores its position, and a release more than 80 units right
 * calls OnDeckNoChangePrev, while one more than 80 units left calls OnDeckNoChangeNext.
 */
using UnityEngine;

public class CardsLN : MonoBehaviour
{
    const float SWIPE_LENGTH = 80f;

	bool pressed = false;

    Vector3 swipeBeginPos = Vector3.zero;

	void OnPressedSwipe(Vector3 pos)
	{
        swipeBeginPos = pos;
        pressed = true;
	}

	void OnReleasedSwipe(Vector3 pos)
	{
        if (!pressed) { return; }

        if (swipeBeginPos.x < pos.x - SWIPE_LENGTH)
        {
            EL_Singleton<CardManager>.GetInstance().OnDeckNoChangePrev();
        }
        else if (swipeBeginPos.x > pos.x + SWIPE_LENGTH)
        {
            EL_Singleton<CardManager>.GetInstance().OnDeckNoChangeNext();
        }

        pressed = false;
	}
}
