/*
 * Animates this GameObject's transform, and the camera field of view if asked, through a list of
 * keyframes driven by one iTween ValueTo. Play starts an animation or queues it, and
 * PlayStackedAnim moves data gathered with StackAnimData into the queue in order. PlayData records
 * base values and tweens a number from 0 up to the keyframe count; OnCameraUpdate turns that
 * number into a pair of keyframes and interpolates between them. OnCameraComplete snaps to the
 * last keyframe, reports the remaining queue length and starts the next queued item. iTween calls
 * the callbacks by method name, so renaming them breaks playback.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// カメラをコントロールする為のクラス
/// </summary>
public class CameraCtrlBase : MonoBehaviour
{
    /// <summary>
    /// 再生タイプ
    /// </summary>
    public enum EaseType
    {
        /// <summary>
        /// Linear maps to iTween linear, Easing to easeInOutQuart, and Immediate snaps to the first
        /// keyframe before tweening through the rest on a linear curve.
        /// </summary>
        Linear,     // リニア
        Easing,     // イージング
        Immediate,  // 即時

        Max,
    }

    /// <summary>
    /// ステートフラグ
    /// </summary>
    private enum State
    {
        Idle,       // 待機
        Play,       // 再生中
        
        Max,
    }

    /// <summary>
    /// アニメ再生データ
    /// </summary>
    public class CtrlData
    {
        /// <summary>
        /// アニメ要素フラグ
        /// </summary>
        public enum CtrlBit
        {
            /// <summary>
            /// Combined with bitwise OR into CtrlData.param; each method tests the bits it needs
            /// separately.
            /// </summary>
            None = 0,
            Target = 1 << 0,    // Lookat再生用(bitフラグ)
            isGlobal = 1 << 1,  // 座標をグローバルで指定(bitフラグ)
            isOffset = 1 << 2,  // 座標を初期座標からのオフセットで制御(bitフラグ)
            isRotOffset = 1 << 3,   // 角度を初期値からのオフセットで制御(bitフラグ)
            isFov = 1 << 4,     // Fov制御(bitフラグ)
        }

        // アニメの要素をコントロール
        public int param = 0;
        public int prio = 0;
        // アニメ時間(秒)
        public float time;
        // アニメ開始までの延長時間(秒)
        public float delay = 0.0f;
        // 再生数/再生数の元になるリストに対して、何個再生するか
        public List<CtrlDataTag> dataList = new List<CtrlDataTag>();
        // 再生タイプ。リニアかイージング
        public EaseType easeType;
        // 再生終了後のコールバック
        public System.Action<int> onComplete;
        // 再生中にコールされるコールバック
        public System.Action onUpdate;

        /// <summary>
        /// One keyframe. pos and rot are read as absolute values or offsets depending on the bits;
        /// target is used only with the Target bit, and fov only with isFov.
        /// </summary>
        public class CtrlDataTag
        {
            public Vector3 pos = Vector3.zero;
            public Vector3 rot = Vector3.zero;
            public Vector3 target = Vector3.zero;
            public float fov = 0.0f;
        }
    }

    // ステート派次フラグ
    private State m_state = State.Idle;
    // 実再生中のデータリスト
    private CtrlData m_playData = null;
    // カメラ初期ポジション取得用
    private Vector3 m_basePos = Vector3.zero;
    /// <summary>
    /// Transform values captured by PlayData; they are the start point of the first segment and the
    /// origin for offset modes.
    /// </summary>
    private Vector3 m_baseRot = Vector3.zero;
    private float m_baseFov = 0.0f;
    // 再生用リスト
    private List<CtrlData> m_curPlayList = new List<CtrlData>();
    /// <summary>
    /// m_curPlayList is the queue that OnCameraComplete takes from the front; m_stackAnimList is a
    /// staging list that only PlayStackedAnim empties.
    /// </summary>
    private List<CtrlData> m_stackAnimList = new List<CtrlData>();

    /// <summary>
    /// [イベントのタイミングと、再生リストから選択した再生アニメを指示する]
    /// 再生を開始する。再生中は呼び出されても無視
    /// </summary>
    /// <param name="_data">アニメ再生データ</param>
    /// <param name="_type">スペックの再生タイプ</param>
    /// <param name="_isOverwrite">現在再生中のデータがあった場合の上書き指定</param>
    public void Play(CtrlData _data, EaseType _type = EaseType.Easing, bool _isOverwrite = false)
    {
        // Data without keyframes is ignored, so every played animation has at least one keyframe.
        if (_data == null || _data.dataList == null || _data.dataList.Count <= 0)
        {
            return;
        }

        // 割り込んだら強制的にスペックを即時にする
        if (_type == EaseType.Immediate)
        {
            // Changes the caller's object, so the Immediate setting stays on that CtrlData if it
            // is played again.
            _data.easeType = EaseType.Immediate;
        }

        // データ設定再生
        if (_isOverwrite)
        {
            // 上書きなら直前の再生は強制的に破棄
            iTween.Stop(gameObject);
            // Stops this object's tweens and drops the queue without calling their onComplete;
            // PlayData then takes over at once.
            m_curPlayList.Clear();
            PlayData(_data);
        }
        else if (m_state == State.Idle)
        {
            // アイドル状態なら再生開始
            PlayData(_data);
        }
        else
        {
            // 再生中なら追加リストへ詰めるだけ
            m_curPlayList.Add(_data);
        }
    }

    /// <summary>
    /// Only collects data; nothing plays until PlayStackedAnim.
    /// </summary>
    public void StackAnimData(CtrlData _data)
    {
        if (_data == null || _data.dataList == null || _data.dataList.Count <= 0)
        {
            return;
        }
        m_stackAnimList.Add(_data);
    }
    /// <summary>
    /// データ直接指定再生
    /// </summary>
    public void PlayStackedAnim(EaseType _type = EaseType.Easing, bool isOverwrite=false)
    {
        // 再生データがないので再生しない
        if (m_stackAnimList.Count <= 0)
        {
            return;
        }

        // 一番最初のデータを再生
        CtrlData anim = m_stackAnimList[0];

        // 上書きなら直前の再生と再生リストを先に破棄
        if (isOverwrite)
        {
            iTween.Stop(gameObject);
            m_curPlayList.Clear();
            // Resets to Idle so the first stacked item takes the idle path below and starts at
            // once.
            m_state = State.Idle;
        }

        // 再生中なら一番最初のデータを先に再生リストへ詰める
        bool isPlaying = m_state != State.Idle;
        if (isPlaying)
        {
            Play(anim, _type);
        }

        // ２つ目以降のデータを再生リストへ詰める
        for (int i = 1; i < m_stackAnimList.Count; i++)
        {
            // These go after anything already queued, following the first item.
            m_curPlayList.Add(m_stackAnimList[i]);
        }

        // When idle, the first item starts after the rest are queued, so the order is kept.
        if (!isPlaying)
        {
            Play(anim, _type);
        }
        // The staged items are now in the queue or playing, so the staging list is emptied for the
        // next batch.
        m_stackAnimList.Clear();
    }

    /// <summary>
    /// アニメの即時完了
    /// </summary>
    public void AnimComplete()
    {
        // Makes iTween jump to the end and fire oncomplete, so OnCameraComplete runs and may start
        // the next queued animation.
        iTween.Complete(gameObject);
    }

    /// <summary>
    /// [アニメコントロールスクリプトから指定された再生アニメを再生する]
    /// 実データ再生
    /// </summary>
    /// <param name="_data"></param>
    private void PlayData(CtrlData _data)
    {
        if (_data == null || _data.dataList == null || _data.dataList.Count <= 0)
        {
            return;
        }

        // 再生データの格納
        m_state = State.Play;
        m_playData = _data;

        // チェックデータを取得
        iTween.EaseType type = iTween.EaseType.linear;

        // Linear and Immediate both keep the linear curve.
        if (_data.easeType == EaseType.Easing)
        {
            type = iTween.EaseType.easeInOutQuart;
        }

        // イベント用の即時だったら即時処理をして終わる
        if (_data.easeType == EaseType.Immediate)
        {
            // 即時処理は要素が一つでは何もチェックをしない
            if (_data.dataList.Count <= 1)
            {
                // With one keyframe there is nothing left to tween, so completion snaps straight
                // to it; base values are not refreshed on this path.
                OnCameraComplete();

                return;
            }

            // 即時設定の前に初期値を取得
            bool isGlobal = (m_playData.param & (int)CtrlData.CtrlBit.isGlobal) != 0;
            // Captured before the snap so that offset bits in UpdatePosition and UpdateRotation
            // apply relative to the pose before the animation.
            m_basePos = isGlobal ? gameObject.transform.position : gameObject.transform.localPosition;
            m_baseRot = isGlobal ? gameObject.transform.eulerAngles : gameObject.transform.localEulerAngles;

            // 一つ目の数値を即時設定
            CtrlData.CtrlDataTag data = _data.dataList[0];
            UpdatePosition(data.pos);

            if ((m_playData.param & (int)CtrlData.CtrlBit.Target) != 0)
            {
                gameObject.transform.LookAt(data.target);
            }
            else
            {
                UpdateRotation(data.rot);
            }

            // 使用済みの数値を削除
            _data.dataList.Remove(_data.dataList[0]);
        }

        // iTween用に初期値を取得(Global指定用)
        if ((m_playData.param & (int)CtrlData.CtrlBit.isGlobal) != 0)
        {
            // For Immediate this overwrites the values just taken, so the remaining keyframes
            // interpolate from the snapped first keyframe, which was removed from the caller's
            // list.
            m_basePos = gameObject.transform.position;
            m_baseRot = gameObject.transform.eulerAngles;
        }
        else
        {
            m_basePos = gameObject.transform.localPosition;
            m_baseRot = gameObject.transform.localEulerAngles;
        }

        // Fov値の初期値取得
        if ((m_playData.param & (int)CtrlData.CtrlBit.isFov) != 0)
        {
            // isFov requires a Camera component on this object.
            m_baseFov = gameObject.GetComponent<Camera>().fieldOfView;
        }

        // The value runs from 0 to N, where N is the keyframe count: with 3 keyframes, 0–1 heads
        // to keyframe 0, 1–2 goes from 0 to 1, 2–3 from 1 to 2, and 3 gives the last.
        iTween.ValueTo(gameObject,
                    iTween.Hash("from", 0,
                                "to", 1.0f * _data.dataList.Count,
                                "time", _data.time,
                                "delay", _data.delay,
                                "easetype", type,
                                "onstart", "OnCameraStart",
                                "onstarttarget", gameObject,
                                "onupdate", "OnCameraUpdate",
                                "onupdatetarget", gameObject,
                                "oncomplete", "OnCameraComplete",
                                "oncompletetarget", gameObject)
                     );
    }

    /// <summary>
    /// 再生開始の補正チェック
    /// </summary>
    private void OnCameraStart()
    {
        // ターゲットを見ておらず角度オフセットでもないなら補正
        if ((m_playData.param & ((int)CtrlData.CtrlBit.Target | (int)CtrlData.CtrlBit.isRotOffset)) == 0)
        {
            // Unwraps Euler angles so each keyframe lies within 180 degrees of the one before it,
            // starting from the base. For example, base y 350 and keyframe y 10 give a diff of
            // 340, so the keyframe becomes 370 and the turn is 20 degrees instead of 340. The
            // keyframe data is changed in place.
            Vector3 rot = m_baseRot;

            foreach (CtrlData.CtrlDataTag data in m_playData.dataList)
            {
                // 前回の座標に対して180度以上離れているなら初期化データをプラスかマイナスしておく
                Vector3 diff = rot - data.rot;

                if (diff.x > 180.0f)
                {
                    data.rot.x += 360.0f;
                }
                else if (diff.x < -180.0f)          
                {
                    data.rot.x -= 360.0f;
                }

                if (diff.y > 180.0f)
                {
                    data.rot.y += 360.0f;
                }
                else if (diff.y < -180.0f)
                {
                    data.rot.y -= 360.0f;
                }

                if (diff.z > 180.0f)
                {
                    data.rot.z += 360.0f;
                }
                else if (diff.z < -180.0f)
                {
                    data.rot.z -= 360.0f;
                }

                rot = data.rot;
            }
        }
    }

    /// <summary>
    /// 再生ループ
    /// </summary>
    /// <param name="value"></param>
    private void OnCameraUpdate(float value)
    {
        Vector3 pos;
        Vector3 rot = Vector3.zero;

        // 枚数が1枚か途中経過だったら現在値を元に制御
        if (m_playData.dataList.Count == 1 || value < 1.0f)
        {
            // The first segment runs from the base pose to keyframe 0; a single-keyframe animation
            // uses this branch for its whole range, including value 1.
            CtrlData.CtrlDataTag data = m_playData.dataList[0];
                       
            // 座標値計算
            if ((m_playData.param & (int)CtrlData.CtrlBit.isOffset) != 0)
            {
                // In offset mode the offset grows from zero and UpdatePosition adds m_basePos
                // later; rotation offsets work the same way.
                pos = data.pos * value;
            }
            else
            {
                pos = m_basePos + ((data.pos - m_basePos) * value);
            }

            if ((m_playData.param & (int)CtrlData.CtrlBit.Target) != 0)
            {
                // In the first segment the camera looks straight at keyframe 0's target; the
                // target is not interpolated.
                gameObject.transform.LookAt(data.target);
            }
            else if((m_playData.param & (int)CtrlData.CtrlBit.isRotOffset) != 0)
            {
                rot = data.rot * value;
            }
            else
            {
                rot = m_baseRot + ((data.rot - m_baseRot) * value);
            }

            // Fov値計算
            if ((m_playData.param & (int)CtrlData.CtrlBit.isFov) != 0)
            {
                gameObject.GetComponent<Camera>().fieldOfView = m_baseFov + ((data.fov - m_baseFov) * value);
            }
        }
        else
        {
            // 再生座標を配列で指定されているので再生ポジションを求める
            int num = (int)(Mathf.Floor(value) - 1);
            float mod = value - Mathf.Floor(value);

            // 再生終了フレームだったら最終座標を代入
            if (num >= m_playData.dataList.Count - 1)
            {
                // Reached at the end value (num equals Count - 1), so the last keyframe is applied
                // exactly.
                CtrlData.CtrlDataTag data = m_playData.dataList[(int)(m_playData.dataList.Count - 1)];
                pos = data.pos;

                if ((m_playData.param & (int)CtrlData.CtrlBit.Target) != 0)
                {
                    gameObject.transform.LookAt(data.target);
                }
                else
                {
                    rot = data.rot;
                }

                if ((m_playData.param & (int)CtrlData.CtrlBit.isFov) != 0)
                {
                    gameObject.GetComponent<Camera>().fieldOfView = data.fov;
                }
            }
            else
            {
                // 再生途中なら計算して代入
                CtrlData.CtrlDataTag data1 = m_playData.dataList[(int)num];
                CtrlData.CtrlDataTag data2 = m_playData.dataList[(int)num + 1];
                pos = data1.pos + ((data2.pos - data1.pos) * mod);

                if ((m_playData.param & (int)CtrlData.CtrlBit.Target) != 0)
                {
                    gameObject.transform.LookAt(data1.target + ((data2.target - data1.target) * mod));
                }
                else
                {
                    rot = data1.rot + ((data2.rot - data1.rot) * mod);
                }

                if ((m_playData.param & (int)CtrlData.CtrlBit.isFov) != 0)
                {
                    gameObject.GetComponent<Camera>().fieldOfView = data1.fov + ((data2.fov - data1.fov) * mod);
                }
            }
        }

        // 値を反映
        UpdatePosition(pos);

        // In Target mode LookAt has already set the rotation, so it is not overwritten.
        if ((m_playData.param & (int)CtrlData.CtrlBit.Target) == 0)
        {
            UpdateRotation(rot);
        }

        // ループ内で定期的に呼びたいコールバックがあれば
        if (m_playData.onUpdate != null)
        {
            // Runs each tween frame after the transform has been applied.
            m_playData.onUpdate();
        }
    }

    /// <summary>
    /// [アニメーション完了時に処理を行う]
    /// 再生終了コールバック
    /// </summary>
    private void OnCameraComplete()
    {
        // 最終座標に代入して呼び出しをしつつ次のリストがあったら再生。なければ再生終焉。リストは空にしておく
        CtrlData.CtrlDataTag end = m_playData.dataList[m_playData.dataList.Count - 1];

        // Snaps to the last keyframe wherever the tween stopped, so AnimComplete also ends on the
        // exact final pose.
        UpdatePosition(end.pos);

        if ((m_playData.param & (int)CtrlData.CtrlBit.Target) != 0)
        {
            gameObject.transform.LookAt(end.target);
        }
        else
        {
            UpdateRotation(end.rot);
        }

        if ((m_playData.param & (int)CtrlData.CtrlBit.isFov) != 0)
        {
            gameObject.GetComponent<Camera>().fieldOfView = end.fov;
        }

        // アニメ用のコールバックがあったら呼ぶ
        if (m_playData.onComplete != null)
        {
            // Receives the number of animations still queued, where 0 means this was the last; it
            // runs before m_state changes, so a Play call from inside it, without overwrite, is
            // queued.
            m_playData.onComplete(m_curPlayList.Count);
        }

        // 再生リストが残っていたら再生
        if (m_curPlayList.Count > 0)
        {
            CtrlData next = m_curPlayList[0];
            // The queue is taken from the front, so animations play in the order they were added.
            m_curPlayList.Remove(next);
            PlayData(next);
        }
        else
        {
            m_state = State.Idle;
        }
    }

    private void UpdatePosition(Vector3 _pos)
    {
        // isGlobal chooses world or local space, and isOffset adds the base captured by PlayData.
        if ((m_playData.param & (int)CtrlData.CtrlBit.isGlobal) != 0)
        {
            if ((m_playData.param & (int)CtrlData.CtrlBit.isOffset) != 0)
            {
                gameObject.transform.position = m_basePos + _pos;
            }
            else
            {
                gameObject.transform.position = _pos;
            }
        }
        else
        {
            if ((m_playData.param & (int)CtrlData.CtrlBit.isOffset) != 0)
            {
                gameObject.transform.localPosition = m_basePos + _pos;
            }
            else
            {
                gameObject.transform.localPosition = _pos;
            }
        }
    }

    private void UpdateRotation(Vector3 _rot)
    {
        if ((m_playData.param & (int)CtrlData.CtrlBit.isGlobal) != 0)
        {
            if ((m_playData.param & (int)CtrlData.CtrlBit.isRotOffset) != 0)
            {
                // Quaternion.Euler accepts angles outside 0–360, so angles unwrapped by
                // OnCameraStart still give the intended orientation.
                gameObject.transform.rotation = Quaternion.Euler(m_baseRot + _rot);
            }
            else
            {
                gameObject.transform.rotation = Quaternion.Euler(_rot);
            }
        }
        else
        {
            if ((m_playData.param & (int)CtrlData.CtrlBit.isRotOffset) != 0)
            {
                gameObject.transform.localRotation = Quaternion.Euler(m_baseRot + _rot);
            }
            else
            {
                gameObject.transform.localRotation = Quaternion.Euler(_rot);
            }
        }
    }
}
