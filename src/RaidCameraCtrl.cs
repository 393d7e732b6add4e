/*
 * Drives the battle camera through preset shots, where index i of a preset's position, rotation,
 * time and field-of-view arrays describes one keyframe. PlayAnim records the requested type and
 * passes that preset's tables to PlayMultiAnim or PlaySingleAnim. Both add the caller's position
 * and rotation offsets to every keyframe and hand the result to the CameraCtrlBase component on
 * GameManager's BattleCamera. Multi-step shots are stacked as one CtrlData per keyframe and then
 * played as a stack, with the completion callback on the last keyframe only; single shots are
 * played directly. PlayMatCameraSS reuses the special-skill tables after turning their positions
 * into a caller-given frame.
 */
using UnityEngine;

public class RaidCameraCtrl
{
	/// <summary>
	/// Selects a preset in PlayAnim; None is the initial value of m_curType and, like Max, has no
	/// case in PlayAnim's switch, so passing either plays nothing.
	/// </summary>
	public enum CameraType
	{
		None = -1,

		Encount = 0,
		Default,
		Quiz,
		Attack,
        Deffence,
        RaidQuizStart,
        RaidQuiz,
        RaidQuizAttack,
        EnemyDie,
        SpecialSkill,

        Max
	};

    /// <summary>
    /// Thirteen encounter keyframes: the first seven keep x -5.55 and z 4.95 and vary only height,
    /// then the camera travels to z -19.5. PlayMultiAnim reads EncountRot, EncountTime and
    /// EncountFov by this array's index, so each of them must be at least as long.
    /// </summary>
    private readonly Vector3[] EncountPos =
    {
        new Vector3(-5.55f, 1.2f, 4.95f),
        new Vector3(-5.55f, 1.2f, 4.95f),
        new Vector3(-5.55f, 1.6f, 4.95f),

        new Vector3(-5.55f, 1.2f, 4.95f),
        new Vector3(-5.55f, 1.4f, 4.95f),
        new Vector3(-5.55f, 1.2f, 4.95f),
        new Vector3(-5.55f, 1.2f, 4.95f),

        new Vector3(-4.65f, 0.95f, -5.025f),
        new Vector3(-0.15f, 0.6f, -13.05f),
        new Vector3(-0.15f, 0.6f, -13.05f),
        new Vector3(-0.005f, 0.6f, -18.045f),
        new Vector3(0f, 0.6f, -19.5f),
        new Vector3(0f, 0.6f, -19.5f),
    };

    /// <summary>
    /// Rotation triples added component-wise to the caller's rotation offset; e.g. the first
    /// keyframe with a _rotOfs of (0, 10, 0) becomes (-14, 130, 0).
    /// </summary>
    private readonly Vector3[] EncountRot = 
    {
        new Vector3(-14f, 120f, 0f),
        new Vector3(8f, 120, 0f),
        new Vector3(8f, 120, 0f),
        new Vector3(8f, 120, 0f),
        new Vector3(8f, 120, 0),
        new Vector3(8f, 120f, 0f),
        new Vector3(8f, 120f, 0f),

        new Vector3(2f, 49.5f, 0f),
        new Vector3(-3.5f, 0f, 0f),
        new Vector3(-3.5f, 0f, 0f),
        new Vector3(-0.35f, 0f, 0f),
        new Vector3(6f, 0f, 0f),
        new Vector3(6f, 0f, 0f),
    };

    private readonly float[] EncountTime = 
    {
        0.2f, 0.3f, 0.05f, 0.05f, 0.02f, 0.03f, 0.05f, 0.7f, 0.8f, 0.1f, 1.2f, 1.7f, 0.5f 
    };

    private readonly float[] EncountFov =
    {
        70f, 70f, 70f, 70f, 70f, 70f, 70f, 70f, 70f, 70f, 70f, 70f, 70f    
    };

    /// <summary>
    /// Default and RaidQuiz hold a single keyframe and go through PlaySingleAnim, which reads only
    /// index 0 of each of their tables.
    /// </summary>
    private readonly Vector3[] DefaultPos =
    {
        new Vector3(0f, 1.2f, -16.08f)
    };

    private readonly Vector3[] DefaultRot =
    {
        new Vector3(13f, 0f, 0f)
    };

    private readonly float[] DefaultTime =
    {
        0.5f
    };

    private readonly float[] DefaultFov =
    {
        70f
    };

    private readonly Vector3[] QuizPos =
    {
        new Vector3(0f, 2.7f, -20f),
        new Vector3(0f, 4.25f, -23.8f)
    };
    private readonly Vector3[] QuizRot = 
    {
        new Vector3(22.35f, 0f, 0f),
        new Vector3(31.7f, 0f, 0f)
    };

    private readonly float[] QuizTime =
    {
        0.2f, 0.2f
    };

    private readonly float[] QuizFov = 
    {
        70f, 70f
    };

    private readonly Vector3[] AttackPos =
    {
        new Vector3(0f, 1.2f, -12.5f),
        new Vector3(0f, 0.6f, -9.1f)
    };
    private readonly Vector3[] AttackRot =
    {
        new Vector3(13f, 0f, 0f),
        new Vector3(2f, 0f, 0f),
    };

    private readonly float[] AttackTime = 
    {
        0.2f, 0.2f
    };

    private readonly float[] AttackFov = 
    {
        70f, 70f
    };

    private readonly Vector3[] DeffencePos =
    {
        new Vector3(0f, 1.2f, -12.5f),
        new Vector3(0f, 0.6f, -9.1f)
    };
    private readonly Vector3[] DeffenceRot =
    {
        new Vector3(7.5f, 0f, 0f),
        new Vector3(2f, 0f, 0f),
    };

    private readonly float[] DeffenceTime =
    {
        0.2f, 0.2f
    };

    private readonly float[] DeffenceFov =
    {
        70f, 70f
    };


    /// <summary>
    /// Three-step opening: from height 12 down to near ground while pitch turns negative; field of
    /// view widens from 70 to 100 at the second step, and the last step is the long one, with 2 in
    /// RaidQuizStartTime.
    /// </summary>
    private readonly Vector3[] RaidQuizStartPos =
    {
        new Vector3(0f, 12f, -12f),
        new Vector3(0f, 0.6f, -8.5f),
        new Vector3(0f, 0.1f, -8.5f),
    };
    private readonly Vector3[] RaidQuizStartRot =
    {
        new Vector3(22f, 0f, 0f),
        new Vector3(-35f, 0f, 0f),
        new Vector3(-37f, 0f, 0f),
    };
    private readonly float[] RaidQuizStartTime =
    {
        0.2f, 0.3f, 2f
    };
    private readonly float[] RaidQuizStartFov =
    {
        70f, 100f, 100f
    };

    private readonly Vector3[] RaidQuizPos =
    {
        new Vector3(0f, 0.1f, -5.5f)
    };
    private readonly Vector3[] RaidQuizRot =
    {
        new Vector3(-47.5f, 0f, 0f)
    };
    private readonly float[] RaidQuizTime =
    {
        0.2f
    };
    private readonly float[] RaidQuizFov =
    {
        100f
    };

    /// <summary>
    /// Twenty-two keyframes grouped by the inline markers: a start pair, a climb to heights 16 to
    /// 18 while pitch swings from -46 to 65, a run alternating between y 14.1 and a shrinking upper
    /// value (16.8, 16, 15.5, 15, 14.7), and a descent to y 0.6.
    /// </summary>
    private readonly Vector3[] RaidQuizAttackPos =
    {
        new Vector3(0f, 0.1f, -5.5f),// Start

        new Vector3(0f, 0.43f, -5f),

        new Vector3(0f, 16f, -6.5f),// Cap-Follow
        new Vector3(0f, 18, -6.5f),
        new Vector3(0f, 18, -6.5f),
        new Vector3(0f, 18, -6.4f),
        new Vector3(0f, 18, -6.4f),
        new Vector3(0f, 14.1f, -6.4f),// Fire
        new Vector3(0f, 16.8f, -6.4f),
        new Vector3(0f, 14.1f, -6.4f),
        new Vector3(0f, 16f, -6.4f),
        new Vector3(0f, 14.1f, -6.4f),
        new Vector3(0f, 15.5f, -6.4f),
        new Vector3(0f, 14.1f, -6.4f),
        new Vector3(0f, 15f, -6.4f),
        new Vector3(0f, 14.1f, -6.4f),
        new Vector3(0f, 14.7f, -6.4f),
        new Vector3(0f, 14.1f, -6.4f),
        new Vector3(0f, 14.1f, -6.35f),
        new Vector3(0f, 14.6f, -6f),
        new Vector3(0f, 8.9f, -8f),// attack

        new Vector3(0f, 0.6f, -10f),
    };
    private readonly Vector3[] RaidQuizAttackRot =
    {
        new Vector3(-46f, 0f, 0f),// Start

        new Vector3(-46f, 0f, 0f),

        new Vector3(-11.5f, 0f, 0f),// Cap-Follow
        new Vector3(-32f, 0f, 0f),
        new Vector3(-46f, 0f, 0f),
        new Vector3(65f, 0f, 0f),
        new Vector3(64.5f, 0f, 0f),
        new Vector3(63.5f, 0f, 0f),// fire
        new Vector3(63f, 0f, 0f),
        new Vector3(62.4f, 0f, 0f),
        new Vector3(62f, 0f, 0f),
        new Vector3(62f, 0f, 0f),
        new Vector3(62f, 0f, 0f),
        new Vector3(62f, 0f, 0f),
        new Vector3(61.5f, 0f, 0f),
        new Vector3(61f, 0f, 0f),
        new Vector3(61f, 0f, 0f),
        new Vector3(61f, 0f, 0f),
        new Vector3(60f, 0f, 0f),
        new Vector3(45f, 0f, 0f),// attack
        new Vector3(32f, 0f, 0f),
        new Vector3(6f, 0f, 0f),
    };
    private readonly float[] RaidQuizAttackTime =
    {
        0.2f, 1.3f,

        0.7f, 0.3f, 1f,
        0.2f, 0.02f, 0.03f, 0.02f, 0.43f, 0.02f, 0.03f, 0.02f, 0.03f, 0.02f, 0.03f, 0.02f, 0.03f, 0.08f, 2.02f,

        0.15f, 0.55f
    };

    /// <summary>
    /// Field of view is 100 for the first two keyframes, then 70, and returns to 100 once, on the
    /// third-from-last keyframe.
    /// </summary>
    private readonly float[] RaidQuizAttackFov =
    {
        100f, 100f, 70f, 70f, 70f, 70f, 70f, 70f, 70f, 70f, 70f, 70f, 70f, 70f, 70f, 70f, 70f, 70f, 70f, 100f, 70f, 70f
    };

    /// <summary>
    /// Starts and ends on the same framing, (0, 8.55, -8.7) with rotation (39, 2, 0); after the
    /// first keyframe the camera moves out to the side and comes back through four points to where
    /// it began.
    /// </summary>
    private readonly Vector3[] EnemyDiePos =
    {
        new Vector3(0f, 8.55f, -8.7f),
        new Vector3(-4.5f, 1.5f, -7.05f),
        new Vector3(-2.1f, 3.3f, -8.1f),
        new Vector3(-1.2f, 5.25f, -8.4f),
        new Vector3(-0.675f, 6.375f, -8.55f),
        new Vector3(0f, 8.55f, -8.7f)
    };

    private readonly Vector3[] EnemyDieRot =
    { 
        new Vector3(39f, 2f, 0f),
        new Vector3(9f, 35f, -3f),
        new Vector3(23f, 15f, -1.3f),
        new Vector3(34f, 9f, -0.7f),
        new Vector3(36f, 5f, -0.5f),
        new Vector3(39f, 2f, 0f),
    };

    private readonly float[] EnemyDieTime =
    {
        0.2f, 0.4f, 0.9f, 1f, 0.7f, 1f
    };

    private readonly float[] EnemyDieFov =
    {
        70f, 70f, 70f, 70f, 70f, 70f
    };

    /// <summary>
    /// Five keyframes closing in on (0, 0.9, -2.7) while the roll and yaw in SSRot shrink toward
    /// zero; PlayMatCameraSS loops a fixed five times over this table.
    /// </summary>
    private readonly Vector3[] SSPos =
    {
        new Vector3(2.7f, 4.8f, -3.6f),
        new Vector3(1.6f, 3.8f, -3.4f),
        new Vector3(0.9f, 2.8f, -3.2f),
        new Vector3(0.42f, 1.8f, -3f),
        new Vector3(0f, 0.9f, -2.7f),
    };

    private readonly Vector3[] SSRot =
    {
        new Vector3(62f, -29.5f, 16.9f),
        new Vector3(49.5f, -22f, 12.8f),
        new Vector3(37.1f, -14.5f, 8.59f),
        new Vector3(24.8f, -7f, 4.3f),
        new Vector3(12.4f, 0.48f, 0f),
    };

    private readonly float[] SSTime =
    {
        0.17f, 0.16f, 0.17f, 0.17f, 0.01f
    };

    private readonly float[] SSFov =
    {
        70f, 70f, 70f, 70f, 70f
    };

    /// <summary>
    /// Last type passed to PlayAnim; it is set before the switch, so it changes even for a type
    /// with no case, and PlayMatCameraSS leaves it untouched.
    /// </summary>
    private CameraType m_curType = CameraType.None;

	public RaidCameraCtrl()
	{
	}

    public CameraType GetCurType()
    {
        return this.m_curType;
    }

    public void PlayAnim(CameraType _type, Vector3 _offset, Vector3 _rotOfs, System.Action<int> _onComplete)
    {
		this.m_curType = _type;

        switch(_type)
        {
        case CameraType.Encount:
            // Encount and EnemyDie pass true for isImmediate, so their stack starts with
            // EaseType.Immediate; every other multi-step preset starts with EaseType.Easing.
            this.PlayMultiAnim(EncountPos, _offset, _rotOfs, EncountRot, EncountTime, EncountFov, true, _onComplete);
            break;

        case CameraType.Default:
            // Reads index 0 only; e.g. Default with an _offset of (0, 0.5, 0) targets (0, 1.7,
            // -16.08).
            this.PlaySingleAnim(DefaultPos[0], _offset, _rotOfs, DefaultRot[0], DefaultTime[0], DefaultFov[0], _onComplete);
            break;

        case CameraType.Quiz:
            this.PlayMultiAnim(QuizPos, _offset, _rotOfs, QuizRot, QuizTime, QuizFov, false, _onComplete);
            break;

        case CameraType.Attack:
            this.PlayMultiAnim(AttackPos, _offset,_rotOfs, AttackRot, AttackTime, AttackFov, false, _onComplete); 
            break;

        case CameraType.Deffence:
            this.PlayMultiAnim(DeffencePos, _offset, _rotOfs, DeffenceRot, DeffenceTime, DeffenceFov, false, _onComplete); 
            break;

        case CameraType.RaidQuizStart:
            this.PlayMultiAnim(RaidQuizStartPos, _offset, _rotOfs, RaidQuizStartRot, RaidQuizStartTime, RaidQuizStartFov, false, _onComplete);
            break;

        case CameraType.RaidQuiz:
            this.PlaySingleAnim(RaidQuizPos[0], _offset, _rotOfs, RaidQuizRot[0], RaidQuizTime[0], RaidQuizFov[0], _onComplete);
            break;

        case CameraType.RaidQuizAttack:
            this.PlayMultiAnim(RaidQuizAttackPos, _offset, _rotOfs, RaidQuizAttackRot, RaidQuizAttackTime, RaidQuizAttackFov, false, _onComplete);
            break;

        case CameraType.EnemyDie:
            this.PlayMultiAnim(EnemyDiePos, _offset, _rotOfs, EnemyDieRot, EnemyDieTime, EnemyDieFov, true, _onComplete);
            break;

        case CameraType.SpecialSkill:
            this.PlayMultiAnim(SSPos, _offset, _rotOfs, SSRot, SSTime, SSFov, false, _onComplete);
            break;
        }
    }

    /// <summary>
    /// Looks the controller up on every call; if BattleCamera has no CameraCtrlBase, the sequence
    /// is skipped with an error log and _onComplete is never stored. The loop runs by _pos.Length,
    /// and an empty _pos stacks nothing but still starts playback.
    /// </summary>
    private void PlayMultiAnim(Vector3[] _pos, Vector3 _offset,  Vector3 _rotOfs, Vector3[] _rot, float[] _time, float[] _fov, bool isImmediate, System.Action<int> _onComplete)
    {
        CameraCtrlBase ccb = GameManager.GetInstance().BattleCamera.gameObject.GetComponent<CameraCtrlBase>();

        if(ccb != null)
        {
            // スタック
			for(int i = 0; i < _pos.Length; ++i)
			{
                // A fresh CtrlData per keyframe, each holding one CtrlDataTag, so the stack gains
                // one entry per index.
                CameraCtrlBase.CtrlData ccd = new CameraCtrlBase.CtrlData();
                CameraCtrlBase.CtrlData.CtrlDataTag ccdt = new CameraCtrlBase.CtrlData.CtrlDataTag();

                ccdt.pos = _pos[i] + _offset;
                ccdt.rot = _rot[i] + _rotOfs;
                ccdt.fov = _fov[i];

                ccd.dataList.Add(ccdt);

                ccd.param = 16;

                // Each stacked step carries Linear easing; isImmediate only selects the mode
                // passed to PlayStackedAnim after the loop.
                ccd.easeType = CameraCtrlBase.EaseType.Linear;
                ccd.time = _time[i];

                // コールバック
                if(i == _pos.Length - 1)
                {
					// Only the last keyframe gets _onComplete; for the 22 RaidQuizAttack
					// keyframes, that is index 21.
					ccd.onComplete = _onComplete;
                }

                // Steps are queued in array order, and nothing plays until the loop has finished.
                ccb.StackAnimData(ccd);
			}

            // 再生
            if(isImmediate) ccb.PlayStackedAnim(CameraCtrlBase.EaseType.Immediate, false); 
            else ccb.PlayStackedAnim(CameraCtrlBase.EaseType.Easing, false); 
        }
        else
        {
            Debug.LogError("CameraCtrlBase is not set!");
        }
    }

    /// <summary>
    /// Builds one CtrlData as one pass of PlayMultiAnim would, but puts Easing on the step itself,
    /// always attaches the callback, and calls Play directly instead of stacking.
    /// </summary>
    private void PlaySingleAnim(Vector3 _pos, Vector3 _offset, Vector3 _rotOfs, Vector3 _rot, float _time, float _fov, System.Action<int> _onComplete)
    {
		CameraCtrlBase ccb = GameManager.GetInstance().BattleCamera.gameObject.GetComponent<CameraCtrlBase>();

		if(ccb != null)
        {
			CameraCtrlBase.CtrlData ccd = new CameraCtrlBase.CtrlData();
			CameraCtrlBase.CtrlData.CtrlDataTag ccdt = new CameraCtrlBase.CtrlData.CtrlDataTag();

			ccdt.pos = _pos + _offset;
			ccdt.rot = _rot + _rotOfs;
			ccdt.fov = _fov;

			ccd.dataList.Add(ccdt);

            ccd.param = 16;

			ccd.easeType = CameraCtrlBase.EaseType.Easing;
			ccd.time = _time;
			ccd.onComplete = _onComplete;

			ccb.Play(ccd, CameraCtrlBase.EaseType.Easing, false);
		}
		else
		{
			Debug.LogError("CameraCtrlBase is not set!");
        }
    }

	/// <summary>
	/// Rotates each SSPos entry by Quaternion.Euler(baseRot) so the path turns with the base.
	/// PlayMultiAnim then adds basePos to each rotated point and baseRot to each SSRot entry, and
	/// plays immediately. E.g. baseRot (0, 90, 0) turns SSPos[4] (0, 0.9, -2.7) into about (-2.7,
	/// 0.9, 0) before basePos is added.
	/// </summary>
	public void PlayMatCameraSS(Vector3 basePos, Vector3 baseRot, System.Action<int> _onComplete)
    {
		//ダミー座標を作成
		Vector3[] temp = new Vector3[5];
		// The count of five matches SSPos, SSRot, SSTime and SSFov; writing into temp leaves the
		// SSPos table unchanged.
		for(int i = 0; i < 5; ++i)
		{
			temp[i] = Quaternion.Euler (baseRot) * SSPos[i];
		}

        PlayMultiAnim(temp, basePos, baseRot, SSRot, SSTime, SSFov, true, _onComplete);
    }
}
