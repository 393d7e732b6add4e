/*
 * Animates one raid speech balloon through its life. Initialize places it off its final slot at
 * zero scale, then tweens it open; when the scale tween ends, OnOpen starts a five-second timer.
 * The timer then calls Close, which reverses the move and shrinks the balloon. When that tween
 * ends, OnClose runs the onClose callback or, without one, destroys the balloon.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RaidShoutObj : MonoBehaviour
{
    // レイド用ショットオブジェクト

    [SerializeField]
    private exSprite m_playerNo;
    [SerializeField]
    private exSprite m_balloon;
    [SerializeField]
    private exSpriteFont m_shoutText;

    private Color m_color;

    private bool m_isClosing;
    private bool m_isLeft;

    private System.Action m_onClose;

    private readonly Vector3 LeftPosBase = new Vector3(-140f, 230f, 0f);
    private readonly Vector3 RightPosBase = new Vector3(150f, 230f, 0);
    private readonly Color BaseColor = new Color(0.0588235296f, 0.03529412f, 0.0117647061f);
    private readonly float CloseTime = 5f;

    public void Initialize(bool isLeft, int no, string _text, System.Action _onClose)
    {
        m_onClose = _onClose;

        // 外見や方向初期化
        m_isLeft = isLeft;
        // The sprite name is one-based: no 0 selects gd_icon_1.
        m_playerNo.SetSprite(m_playerNo.atlas, m_playerNo.atlas.GetIndexByName("gd_icon_" + (no + 1).ToString()));

        Vector3 dif;
        float z = gameObject.transform.localPosition.z;
        if (m_isLeft)
        {
            dif = new Vector3(87f, 48f, 0f);
            // The balloon starts offset from its final slot and MoveAdd adds the offset back. Left
            // starts at (-227, 182) and ends at (-140, 230); right starts at (237, 182) and ends
            // at (150, 230).
            gameObject.transform.localPosition = LeftPosBase - dif;
            // Only the left balloon moves its number icon, to x 55.
            m_playerNo.transform.localPosition = new Vector3(55f, m_playerNo.transform.localPosition.y, m_playerNo.transform.localPosition.z);
        }
        else
        {
            dif = new Vector3(-87f, 48f, 0f);
            gameObject.transform.localPosition = RightPosBase - dif;
        }

        // Restores the z set by the caller, which the base vectors (z 0) overwrote.
        gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y, z);
        gameObject.transform.localScale = Vector3.zero;


        // 文字列セット
        SetText(_text);

        // 開く
        iTween.MoveAdd(gameObject, iTween.Hash(
            "x", dif.x,
            "y", dif.y,
            "islocal", true,
            "time", 0.5f
        ));

        iTween.ScaleTo(gameObject, iTween.Hash(
            "scale", Vector3.one,
            "islocal", true,
            "time", 0.5f,
            "oncomplete", "OnOpen",
            "oncompletetarget", gameObject
        ));
    }

    public void Close()
    {
        // Guarded so that a second call, such as the timer firing after an external Close, does
        // nothing.
        if (m_isClosing) {
            return;
        }

        m_isClosing = true;

        // 閉じる
        Vector3 dif;
        if (m_isLeft)
        {
            // Reverses the open offset, so the balloon returns toward where it started while
            // shrinking.
            dif = new Vector3(-87f, -48f, 0f);
        } else
        {
            dif = new Vector3(87f, -48f, 0f);
        }

        iTween.MoveAdd(gameObject, iTween.Hash(
            "x", dif.x,
            "y", dif.y,
            "islocal", true,
            "time", 0.5f
        ));

        iTween.ScaleTo(gameObject, iTween.Hash(
            "scale", Vector3.zero,
            "islocal", true,
            "time", 0.5f,
            "oncomplete", "OnClose",
            "oncompletetarget", gameObject
        ));
    }

    private void Update()
    {

    }

    public void SetText(string _text)
    {
        // Uses the fixed dark base color.
        SetText(_text, BaseColor);
    }

    public void SetText(string _text, Color _col)
    {
        m_shoutText.text = _text;
        m_shoutText.topColor = _col;
        m_shoutText.botColor = _col;
        // Top and bottom get the same color; Commit applies the new text and colors.
        m_shoutText.Commit();
        m_color = _col;
    }

    /// <summary>
    /// Shifts the balloon up 48 units, the same y distance as its open offset.
    /// </summary>
    public void MoveUp()
    {
        // 上に移動
        iTween.MoveAdd(gameObject, iTween.Hash(
            "y", 48f,
            "islocal", true,
            "time", 0.5f
        ));
    }

    private IEnumerator CloseTimer()
    {
        // Waits CloseTime (5 seconds) after opening before closing.
        yield return new WaitForSeconds(CloseTime);
        Close();
    }

    // 開く
    private void OnOpen()
    {
        // Called by iTween when the open scale tween completes.
        StartCoroutine("CloseTimer");
    }

    private void OnClose()
    {
        // With a callback, destroying the balloon is left to the callback; RaidShoutCtrl's
        // callback removes it from its list and destroys it.
        if (m_onClose != null) {
            m_onClose();
        }

        else {
            GameObject.Destroy(gameObject);
        }
    }
}
