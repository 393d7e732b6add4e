/*
 * Pops an emote icon: it scales from zero to full over 0.4, holds for DISP_TIME, shrinks back over
 * 0.4, and calls the destroy callback once when the shrink completes. iTween reaches OnDisp and
 * OnClose by method name on this object.
 */
using UnityEngine;

public class RaidEmo : MonoBehaviour 
{
    [SerializeField] exSpriteAnimation m_emoIcon;

    RaidShoutData.Type m_type;
    private System.Action m_onDestroy;
    private float m_dispTime;

    private readonly float ANIM_TIME = 0.4f;
    private readonly float DISP_TIME = 2f;

    public void Initialize(RaidShoutData.Type _type, bool _isBB, System.Action _onDestroy)
    {
        iTween.Stop(gameObject);
        m_onDestroy = _onDestroy;

        if(_isBB) Utils.SetBillBoard(this.gameObject, GameManager.GetInstance().BattleCamera);
        
        m_type = _type;
        // Only types 1 to 5 play an animation, the one at animations[type - 1]; other values leave
        // the icon as it was.
        if((int)m_type > 0 && (int)m_type < 6)
        {
            m_emoIcon.Play(m_emoIcon.animations[(int)m_type - 1].name);
        }

        transform.localScale = Vector3.zero;
        iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one, "islocal", true, "time", ANIM_TIME, "oncomplete", "OnDisp", "oncompletetarget", gameObject));
    }

    private void OnDisp()
    {
        if((int)m_type > 0 && (int)m_type < 6)
        {
        }

        iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.zero, "islocal", true, "delay", DISP_TIME, "time", ANIM_TIME, "oncomplete", "OnClose", "oncompletetarget", gameObject));
    }

    private void OnClose()
    {
        if( m_onDestroy != null )
        {
            m_onDestroy();
            m_onDestroy = null;
        }
    }
}
