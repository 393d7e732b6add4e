/*
 * Counts a continue timer down once per second on a two-digit sprite display, then polls a time-up
 * callback every frame until it returns true and drops it. Init stores the time and callback and
 * starts the ContinueTimer coroutine by name.
 */
using UnityEngine;
using System.Collections;

public class RaidContinueCtrl : MonoBehaviour
{

    [SerializeField] exSprite m_timer_1;
    [SerializeField] exSprite m_timer_10;

    System.Func<bool> m_timeUpAction;
    float m_continueTime;

	public void Init(float time, System.Func<bool> _act)
    {
        m_continueTime = time;
        m_timeUpAction = _act;
        StartCoroutine("ContinueTimer");
    }

    public void SetTimer(float time)
    {
        int num1, num10;

        // The cast binds before %, so 37.6 gives ones 7 and tens 3.
        num1 = (int)time % 10;
        num10 = (int)(time / 10);

        m_timer_1.SetSprite(
                m_timer_1.atlas,
                m_timer_1.atlas.GetIndexByName("q" + num1), false
        );
        if (num10 > 0)
        {
            m_timer_10.SetSprite(
                m_timer_10.atlas,
                m_timer_10.atlas.GetIndexByName("q" + num10), false
            );
        }
        else
        {
            m_timer_1.gameObject.transform.localPosition = new Vector3(2.0f, 0, 0);
            m_timer_10.gameObject.SetActive(false);
        }
    }

    IEnumerator ContinueTimer()
    {
        while (m_continueTime > 0)
        {
            // Decrements before drawing, so Init(10) shows 9 at once and 0 nine seconds later.
            --m_continueTime;
            this.SetTimer(m_continueTime);
            yield return new WaitForSeconds(1.0f);
        } 

        if (m_timeUpAction != null)
        {
            while(!m_timeUpAction()) {
                yield return new WaitForEndOfFrame();
            }
            m_timeUpAction = null;
        }
    }
}
