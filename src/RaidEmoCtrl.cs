/*
 * Toggles an emote panel: a press slides it up and stretches its background, a second press or
 * ForceClose slides it back, and picking one of five buttons sends its number to the Init callback
 * and then closes. m_isLock blocks input while tweens run and is cleared only in the completion
 * callbacks, which also set m_isDisp, so m_isDisp turns true only once opening has finished.
 */
using UnityEngine;
using System.Collections.Generic;

public class RaidEmoCtrl : MonoBehaviour
{
    [SerializeField] GameObject m_subBG;
    [SerializeField] GameObject m_subBGBar;
    [SerializeField] GameObject m_titleText;
    [SerializeField] exSprite m_btnMark;

    readonly float m_bgBaseY = 0;
    readonly float m_bgDispY = 260;

	private bool m_isLock = false;
	private bool m_isDisp = false;
    private System.Action<int> m_emoAction;

    private Dictionary<string, int> m_emoList;

    public void Init(System.Action<int> _act)
    {
        m_emoAction = _act;
    }

    void Start()
    {
        // Keys are the GameObject names of the emote buttons; OnEmo ignores any name that is not
        // listed here.
        m_emoList = new Dictionary<string, int>
        {
            { "Button1", 1 },
            { "Button2", 2 },
            { "Button3", 3 },
            { "Button4", 4 },
            { "Button5", 5 },
        };
    }

    public void ForceClose()
    {
        if(m_isDisp)
        {
            // Locks first so that a press during the closing tween is ignored; nothing happens
            // unless the panel is fully open.
            m_isLock = true;
            m_btnMark.SetSprite(m_btnMark.atlas, m_btnMark.atlas.GetIndexByName("txt_shout_open"), false);
            UndispEmoWindow();
        }
    }

    private void OnButtonPressed(EX2D_Button _btn)
	{
        if(m_isLock) return;
        m_isLock = true;

        if(!m_isDisp)
        {
            m_btnMark.SetSprite(m_btnMark.atlas, m_btnMark.atlas.GetIndexByName("txt_shout_close"), false);
            DispMainEmoWindow();
        }
        else
        {
            m_btnMark.SetSprite(m_btnMark.atlas, m_btnMark.atlas.GetIndexByName("txt_shout_open"), false);
            UndispEmoWindow();
        }
    }

    private void DispMainEmoWindow()
    {
        iTween.MoveTo(gameObject, iTween.Hash("y", m_bgDispY, "time", 0.2f, "islocal", true));
        iTween.ScaleTo(m_titleText, iTween.Hash("y", 1f, "time", 0.3f, "islocal", true));
        iTween.MoveTo(m_subBG, iTween.Hash("y", -375f, "time", 0.3f, "islocal", true));
        iTween.ScaleTo(m_subBG, iTween.Hash("y", 50f, "time", 0.3f, "islocal", true));
        // The completion callback rides on this 0.3-second tween, the longest here, so the lock
        // lasts until every opening tween has ended.
        iTween.MoveTo(m_subBGBar, iTween.Hash("y", -350f, "time", 0.3f, "islocal", true, "oncomplete", "OnDispWindowComplete", "oncompletetarget", gameObject));
    }

    private void OnDispWindowComplete()
    {
        m_isLock = false;
        m_isDisp = true;
    }

    private void UndispEmoWindow()
    {
        float time = 0.2f;

        // Completion here is tied to the 0.2-second move, so input unlocks while the 0.3-second
        // title scale is still running.
        iTween.MoveTo(gameObject, iTween.Hash("y", m_bgBaseY, "time", time, "islocal", true, "oncomplete", "OnUndispWindowComplete", "oncompletetarget", gameObject));
        iTween.ScaleTo(m_titleText, iTween.Hash("y", 0f, "time", 0.3f, "islocal", true));
        iTween.MoveTo(m_subBG, iTween.Hash("y", -400f, "time", time, "islocal", true));
        iTween.ScaleTo(m_subBG, iTween.Hash("y", 1f, "time", time, "islocal", true));
        iTween.MoveTo(m_subBGBar, iTween.Hash("y", -400f, "time", time, "islocal", true));
    }

    private void OnUndispWindowComplete()
    {
        m_isLock = false;
        m_isDisp = false;
    }

    private void OnEmo(EX2D_Button btn)
    {
        string key = btn.gameObject.name;
        if(m_emoList.ContainsKey(key))
        {
            var emoType = m_emoList[key];
            if( m_emoAction != null)
            {
                m_emoAction(emoType);
            }
            // The emote number is sent before ForceClose starts the closing tweens.
            ForceClose();
        }
    }
}
