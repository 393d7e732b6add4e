/*
 * Drives one battle enemy as a Unity component. It keeps the enemy's stats in param, turns
 * incoming hits into queued Damage objects, and runs a per-frame state machine through entry,
 * attack, damage and death, plus stun and death-wait states when GameManager reports defender
 * (raid boss) mode. Hits enter through AddDamage, AddSSDamage, PoisonDamage or
 * AddExternalConstDamage, wait in _damageList, and SetupDamage shows one per frame; it lowers HP
 * and moves to Damaged until UpdateDamage returns to Idle or calls OnDie. Attacks and skills start
 * from SetupAction, DoAction, SetupAttack or SetupSkill, animate with iTween or coroutines, damage
 * cards from their completion callbacks, and end in OnAttackFinished or SkillFinish, which reset
 * the turn countdown. Buffs change incoming damage and can queue counter-attacks that DoCounter
 * launches. Defender paths need SetupRaidEnemyModel and both damage callbacks set first, and
 * SetEnemyData must run before Update reads param.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/**
 * 敵を管理するクラス
 * */
public class Enemy : Character
{
    /** 攻撃タイプ */
    enum AttackType
    {
        /// <summary>
        /// Selects how SetupAttack animates a single-target hit: Magic fires a projectile through
        /// SetAttackEffect, while any other value charges the enemy body at the card and lands in
        /// OnTackleHit. The AttackAll branch of Update only returns the enemy to defaultPos when
        /// the value is Magic.
        /// </summary>
        Magic = 0,
        Tackle,
        Max,
    }

    /** 敵のステータスデータ */
    public EnemyData param;

    ///BUFFタイプ
    public enum BuffType
    {
        /** 防御 */
        Guard = 0,
        /** 通常攻撃へのカウンター */
        AttackCounter,
        /** スキルへのカウンター */
        SkillCounter,
        /** 溜め攻撃 */
        ChargeUp,
        /** 毒 */
        Poison,
        /** ダメージ量を制限 */
        DamageBlock,
    };

    /** カウンタータイプ */
    enum CounterType
    {
        /** 通常攻撃へのカウンター */
        Attack = 0,
        /** スキルへのカウンター */
        Skill,
        /** 毒のカウンター */
        Poison,
    }

    /// 敵のスキルを使う対象
    public enum SkillTargetOption
    {
        /// スキル使用者とAIで指定対象の状態が常に違っている
        SkillAndAI,

        /// スキル使用者で常にAI用の指定対象を決定する
        SkillOnly,

        /// AIが指定した対象に使う
        AIOnly
    }

    /** 状態異常 */
    public enum Status
    {
        /// <summary>
        /// Used as bit flags: SetSlowly ORs Slowly into param.status, OnAttackFinished and
        /// SkillFinish clear it with AND NOT, and IsAbnormalStatus tests with a bitwise AND, so any
        /// new member needs its own bit value.
        /// </summary>
        None = 0,
        Slowly = 1,
    }

    /** ダメージの生成に使用 */
    public class Damage
    {
        /// <summary>
        /// Chooses the hit prefab in SetupDamageEffect. S, M and L are sizes for special-skill hits
        /// from GetDamageEffectID; Poison, Claw and AttrNone bypass the attribute-based choice
        /// entirely.
        /// </summary>
        public enum EffectType
        {
            S,
            M,
            L,
            Poison,
            Claw,
            AttrNone,

            Max,
        };

        /// <summary>
        /// Attacking card, or null for poison ticks from PoisonDamage; SetupDamage only writes the
        /// attack log entry and the heal conversion when it is set.
        /// </summary>
        public Card card;
        public int val;
        /// <summary>
        /// Attribute index 0 to 2 used to index the colour, effect-name and sound tables, or -1 for
        /// an attribute-less hit, which picks the neutral effect and a white number.
        /// </summary>
        public int attr;
        public bool isSpecialSkill = false;
        /// <summary>
        /// Holds the SkillData.Type value cast to int by AddSSDamage; SetupDamage compares it with
        /// 1 together with the card's rarity to move the damage number to the left.
        /// </summary>
        public int specialSkillType = -1;

        /// <summary>
        /// Special-skill hits overwrite this from GetDamageEffectID; ordinary hits keep M, but
        /// SetupDamageEffect ignores the size for them.
        /// </summary>
        public EffectType effectType = EffectType.M;
    };

    /// ----------
    /// RAID BOSS
    /// ----------

    // 必殺用　大きさ大弱、モデルの大きさ大弱による区分けの定数
    private const int kSpecialSkillEffect_S_to_M_BorderValue = 50;
    /// <summary>
    /// GetDamageEffectID compares a skill's value1 against these: below 50 gives S, 50 up to 99
    /// gives M, 100 and above gives L. For example value1 75 gives M.
    /// </summary>
    private const int kSpecialSkillEffect_M_to_L_BorderValue = 100;

    /// <summary>
    /// Set only by SetupRaidEnemyModel; most defender-mode branches dereference it without a null
    /// check, so that setup has to happen before the raid boss enters, is damaged or attacks.
    /// </summary>
    public RaidEnemy RaidEnemyCtrl { get; private set; }

    /// <summary>
    /// Invoked without a null check by AddSSDamage and PoisonDamage in defender mode, so
    /// SetSSDamageAction and SetPoisonDamageAction must be called before any special skill or
    /// poison tick reaches a raid boss.
    /// </summary>
    private System.Action<RaidDamageInfo> m_ssDamageAction = null;
    private System.Action<RaidDamageInfo> m_poisionDamageAction = null;

    /// <summary>
    /// Armed by RequestRaidEnemyDie; the RaidStateTop branch of Update starts the death animation
    /// only while this is true.
    /// </summary>
    private bool m_isRaidEnemyDie = false;

    /// <summary>
    /// Run once when the raid death animation completes, then set to null so it cannot run twice.
    /// </summary>
    private System.Action m_raidEnemyEnd;

    ///----------
    /// スタン用
    ///----------
    private int m_stunValue = 0;
    /// <summary>
    /// Stun gauge ceiling; the large default keeps GetStunRatio far below 1 until InitStunParam
    /// loads the configured threshold.
    /// </summary>
    private int m_maxStunValue = 9999999;
    /// <summary>
    /// Counts AddStunTime calls during a stun rather than seconds; when it exceeds m_stunSpan the
    /// state moves to RaidStunFinish.
    /// </summary>
    private float m_stunningTime = 0;
    private int m_stunSpan = 30;
    /// <summary>
    /// Returned by GetStunDamageCorrection; InitStunParam never lets it fall below 1.
    /// </summary>
    private float m_stunDamageCorrection = 1f;
    /// <summary>
    /// Raised when RaidStunWait starts the stun animation and lowered in RaidStunFinish or on
    /// death, so IsRaidEnemyStun stays true while the state is temporarily Damaged or Idle during a
    /// stun.
    /// </summary>
    private bool m_isStun = false;
    /// <summary>
    /// Shows the number of turns until this enemy attacks; RefreshAttackTurnSpr rewrites its text
    /// and two gradient colours.
    /// </summary>
    public exSpriteFont fontTurn;
    /// <summary>
    /// Built by SetupAI only when the enemy data carries AI settings; while it is non-null,
    /// SetupAction takes the action list from it unless ChargeUp is pending.
    /// </summary>
    public EnemyAI ai = null;

    /** カウンター */
    private float _counter = 0;

    public string textureName;

    /** 現在の状態 */
    private State state = State.Idle;
    /// <summary>
    /// Values drive the switch in Update. States from RaidStateTop onward are reached only in
    /// defender mode, and their numeric order matters because Update holds queued damage back for
    /// values between RaidStateTop and RaidStateEnd.
    /// </summary>
    public enum State
    {
        Entry = 0,
        Idle,
        Attack,
        AttackAll,
        Damaged,
        Dead,
        Disable,
        Skill,

        //レイドボス版ステート
        RaidStateTop,
        /// <summary>
        /// RaidDeadWait and RaidStateTop are the same value, so both names mean the one state of a
        /// raid boss alive at 0 HP that waits for RequestRaidEnemyDie.
        /// </summary>
        RaidDeadWait = RaidStateTop, // <-Need for state check in function "IsRaidEnemyDead".
        RaidDead,
        RaidFinish,
        RaidStateEnd,

        /// <summary>
        /// Stun states sit after RaidStateEnd, so the range check in Update still lets queued
        /// damage appear while the boss is stunned.
        /// </summary>
        RaidStunWait,
        RaidStun,
        RaidStunFinish,

        Max,
    }

    /** エフェクト用のfloatする時間 */
    private float floatTime;
    private const float FLOAT_TIME = 2f;
    /// <summary>
    /// Reused as the damage shake amplitude, the camera shake time and the upper bound of the
    /// damage number's vertical jitter.
    /// </summary>
    private const float FLOAT_RANGE = 0.2f;
    /// <summary>
    /// AddDamage clears this and AddSSDamage sets it after its own AddDamage call, so it is true
    /// only between a special-skill hit being queued and the next AddDamage; SetupDamageEffect
    /// reads it when the queued hit is shown.
    /// </summary>
    private bool isSS = false;
    private GameObject entryParticle = null;
    /// <summary>
    /// UpdateHP subtracts each hit and floors it at 0, and ResetContractDamage zeroes it;
    /// IsDeathContruct treats current HP minus this value at or below 0 as certain death.
    /// </summary>
    public int contractDamage = 0;
    private AttackType _attackType;
    private GameObject mahoujinEffect;
    private GameObject cardAttackEffect;
    private GameObject recover;
    private GameObject damageFont;
    /// <summary>
    /// Counter projectiles in flight: SetCounterAttackEffect adds one per launch and each hit or
    /// applied poison removes one.
    /// </summary>
    private int m_counterCount = 0;
    /// <summary>
    /// True from DoCounter until the mirror effect's callback launches the projectiles, so
    /// IsCountering reports busy during that one-second gap.
    /// </summary>
    private bool waitingCounterMirror = false;
    /// <summary>
    /// Defender mode only: WaitRaidAttackAnimation raises it when the attack animation stops, and
    /// the Attack and AttackAll branches of Update lower it and call OnAttackFinished.
    /// </summary>
    private bool m_isAttackEnd = false;
    /// <summary>
    /// When above 0 it replaces param.attack in CalculateFinalDamage; SetupAttack sets it from the
    /// AI and resets it to 0 for ordinary attacks.
    /// </summary>
    private int aiAttackValue = 0; // AIスキル用攻撃スタイルのパワー値
    /// <summary>
    /// Seconds since the buff icon cycle last advanced; drives both the icon switching and the fade
    /// curve in Update.
    /// </summary>
    private float iconTimer = 0f;
    /// <summary>
    /// Flipped after every damage number so consecutive right-side numbers alternate between two x
    /// offsets instead of stacking.
    /// </summary>
    private bool isDamageFontRight = false;
    private GameObject targetEffect;

    /** 通常攻撃のSE（属性×大きさ） */
    private static SoundManager.SE[,] kNomalAttackSEArray = new SoundManager.SE[,]
    {
        { SoundManager.SE.Atk_F_Small, SoundManager.SE.Atk_F, SoundManager.SE.Atk_F_Big },
        { SoundManager.SE.Atk_W_Small, SoundManager.SE.Atk_W, SoundManager.SE.Atk_W_Big },
        { SoundManager.SE.Atk_T_Small, SoundManager.SE.Atk_T, SoundManager.SE.Atk_T_Big },
    };

    /// <summary>
    /// Built by SetupAction; DoAction starts only the first entry and the Attack branch of Update
    /// updates that entry until it reports its end.
    /// </summary>
    private List<EnemyAction> _actionList = new List<EnemyAction>();

    /** バフ */
    public List<Buff> buffs = new List<Buff>();
    /** バフのマーク */
    public GameObject EnemyCard;
    /// <summary>
    /// HP bar background; Init hides it at scale 0 and the entry paths bring it to 0.0135.
    /// </summary>
    public GameObject HpBG;
    public GameObject HpGauge;
    /// <summary>
    /// Raid model made by SetupRaidEnemyModel as a sibling of this object rather than a child,
    /// which is why OnEnable and OnDisable copy this object's active state onto it.
    /// </summary>
    private GameObject m_enemyModel;

    /// ボス挑戦でHPゲージを複数本に分けて表示する
    private readonly int DEFENDER_PERCENT_SKILL_MAX_HP = 100000;
    /// <summary>
    /// A defender-mode boss whose max HP is at least this value gets the segmented gauge:
    /// UpdateHpGauge splits the HP into DEFENDER_MULTI_HP_GAUGE bars.
    /// </summary>
    private readonly int DEFENDER_MULTI_HP_THRESHOLD = 1000000;
    private readonly int DEFENDER_MULTI_HP_GAUGE = 4;
    /// <summary>
    /// Draws the segment beneath the current one; hidden outside defender mode and while the last
    /// segment is showing.
    /// </summary>
    public GameObject SubHpGauge;

    /// <summary>
    /// Read-only view of m_counterCount for code outside this class.
    /// </summary>
    public int CounterCount
    {
        get
        {
            return m_counterCount;
        }
    }

    void Awake()
    {

    }

    /// <summary>
    /// Resets to Idle, randomises the float phase, hides the HP bar at scale 0 and records
    /// defaultPos, the point attack animations return to. It dereferences HpBG, HpGauge, fontTurn,
    /// SubHpGauge and EnemyCard, so those references must be assigned first.
    /// </summary>
    public void Init()
    {
        _counter = 0;
        state = State.Idle;

        // Random phase added to Time.time in the floating sine in Update, so several enemies bob
        // out of step.
        floatTime = Random.Range(0, 2f);

        ((exPlane)HpBG.GetComponent<exSprite>()).renderCamera = GameManager.GetInstance().BattleCamera;
        HpBG.transform.localPosition = new Vector3(-0.06f, -1.4f, -0.12f);
        HpBG.transform.localScale = new Vector3(0, 0, 1);
        HpBG.transform.rotation = transform.rotation;

        // ボス挑戦
        if (GameManager.GetInstance().IsDefender())
        {
            EnemyCard.renderer.enabled = false;
            HpBG.SetActive(false);
        }

        EnemyManager em = EnemyManager.GetInstance();
        HpGauge.gameObject.renderer.material.shader = em.m_ShaderBg;
        fontTurn.gameObject.renderer.material.shader = em.m_ShaderTurn;

        // Captured here as the return point used by OnHitAttackEffect, OnTackleHit and the
        // AttackAll branch of Update.
        defaultPos = transform.position;

        // ボス挑戦
        if (GameManager.GetInstance().IsDefender())
        {
            SubHpGauge.gameObject.renderer.material.shader = em.m_ShaderBg;
        }
        else
        {
            SubHpGauge.SetActive(false);
        }
    }

    /// <summary>
    /// Loads the raid model only once; while m_enemyModel is set, later calls are ignored, so the
    /// first model name, type and attribute are kept.
    /// </summary>
    public void SetupRaidEnemyModel(string modelName, RaidEnemy.DragonType type, int attr)
    {
        if (m_enemyModel == null)
        {
            var model = Instantiate(Resources.Load("Models/Enemy/RaidBossBase")) as GameObject;

            // Parented beside this enemy so the model does not inherit the card's float motion;
            // Update instead moves this object to the model's damage point every frame.
            model.transform.parent      = transform.parent;
            model.transform.localPosition   = new Vector3(0.28f, -0.5f, 4);
            model.transform.localScale      = Vector3.one;
            model.transform.localRotation   = Quaternion.identity;

            m_enemyModel    = model;
            RaidEnemyCtrl   = m_enemyModel.GetComponent<RaidEnemy>();

            RaidEnemyCtrl.Init(modelName, type, attr);
        }
    }

    public void SetSSDamageAction(System.Action<RaidDamageInfo> _act)
    {
        m_ssDamageAction = _act;
    }

    public void SetPoisonDamageAction(System.Action<RaidDamageInfo> _act)
    {
        m_poisionDamageAction = _act;
    }

    /// <summary>
    /// Only arms the death; Update performs it after the state reaches RaidStateTop, which the Idle
    /// branch sets when HP is 0 in defender mode.
    /// </summary>
    public void RequestRaidEnemyDie(System.Action _delegate)
    {
        m_raidEnemyEnd = _delegate;
        m_isRaidEnemyDie = true;
    }

    /// <summary>
    /// True while a raid boss waits at 0 HP for RequestRaidEnemyDie; false again once the death
    /// animation starts (RaidDead) or has finished (RaidFinish).
    /// </summary>
    public bool IsRaidEnemyDead()
    {
        return (state == State.RaidStateTop);
    }

    /// <summary>
    /// Stun fill clamped to 0..1. For example 30 out of 120 gives 0.25; the Idle branch of Update
    /// starts a stun in defender mode once this reaches 1.0.
    /// </summary>
    public float GetStunRatio()
    {
        float ret = (float)m_stunValue / (float)m_maxStunValue;

        if (ret < 0.0f)
        {
            ret = 0.0f;
        }
        else if (ret > 1.0f)
        {
            ret = 1.0f;
        }

        return ret;
    }

    /// <summary>
    /// Adds the value, clamps the gauge to 0..m_maxStunValue so negative input drains it, and
    /// returns the resulting ratio.
    /// </summary>
    public float AddStunValue(int val)
    {
        Debug.Log("###### AddStunValue : " + val);

        m_stunValue += val;

        if (m_stunValue < 0)
        {
            m_stunValue = 0;
        }
        else if (m_stunValue > m_maxStunValue)
        {
            m_stunValue = m_maxStunValue;
        }

        return GetStunRatio();
    }

    /// <summary>
    /// Advances the stun by one unit per call. With m_stunSpan 3, the counter reads 1, 2, 3, 4 and
    /// the fourth call (4 &gt; 3) moves to RaidStunFinish; with m_stunSpan 0 the first call ends
    /// the stun. Calls outside a stun do nothing.
    /// </summary>
    public void AddStunTime()
    {
        Debug.Log("###### m_stunningTime : " + m_stunningTime);
        Debug.Log("###### m_stunSpan : " + m_stunSpan);

        if (IsRaidEnemyStun())
        {
            m_stunningTime += 1.0f;

            if (m_stunningTime > m_stunSpan)
            {
                state = State.RaidStunFinish;
            }
        }
    }

    public int GetStun()
    {
        return m_stunValue;
    }

    /// <summary>
    /// Overwrites the gauge without the clamp that AddStunValue applies; GetStunRatio still clamps
    /// the ratio it reports.
    /// </summary>
    public void UpdateStun(int val)
    {
        Debug.Log("###### UpdateStun : " + val);

        m_stunValue = val;
    }

    /// <summary>
    /// Also true in RaidStunWait before the animation starts, and through m_isStun while a hit has
    /// put the state in Damaged during a stun.
    /// </summary>
    public bool IsRaidEnemyStun()
    {
        return (state == State.RaidStunWait || state == State.RaidStun || m_isStun == true);
    }

    public float GetStunDamageCorrection()
    {
        return m_stunDamageCorrection;
    }

    /// <summary>
    /// Boundaries are strict less-than tests, so exactly 50 gives M and exactly 100 gives L.
    /// </summary>
    public static Enemy.Damage.EffectType GetDamageEffectID(int value)
    {
        if (value < kSpecialSkillEffect_S_to_M_BorderValue)
        {
            return Enemy.Damage.EffectType.S;
        }
        else if (value < kSpecialSkillEffect_M_to_L_BorderValue)
        {
            return Enemy.Damage.EffectType.M;
        }
        else
        {
            return Enemy.Damage.EffectType.L;
        }
    }

    /// <summary>
    /// Queues the hit unchanged, skipping the guard, block and counter handling that AddDamage
    /// applies.
    /// </summary>
    public void AddExternalConstDamage(Damage dmg)
    {
        _damageList.Add(dmg);
    }

    public State GetState()
    {
        return state;
    }

    /// <summary>
    /// Sets the state with no side effects; the Update switch acts on it from the next frame.
    /// </summary>
    public void SetState(State _state)
    {
        state = _state;
    }

    /// <summary>
    /// Enters Entry first; the boss-entry quest state plays an appearance, any other returns to
    /// Idle and scales in the HP bar.
    /// </summary>
    public void SetupEntry(float delay)
    {
        state = State.Entry;

        //演出
        if (EL_Singleton<QuestManager>.GetInstance().state == 5)
        {
            // Defender mode plays the raid model's appear animation in a coroutine; otherwise the
            // card is lowered and tweened up with a trailing particle.
            if (GameManager.GetInstance().IsDefender())
            {
                StartCoroutine("AppearRaidBoss");
            }
            else
            {
                // Lowered by 6 and then tweened up 4 over 4 seconds, which leaves it 2 below its
                // start; OnBossApperFinished adds the last 2 with a spin so it ends at its
                // original height.
                gameObject.transform.localPosition += new Vector3(0, -6, 0);

                iTween.ValueTo(gameObject, iTween.Hash(
                        "from", gameObject.transform.localPosition,
                        "to", gameObject.transform.localPosition + Vector3.up * 4,
                        "time", 4.0f,
                        "delay", delay,
                        "easetype", iTween.EaseType.easeOutQuad,
                        "onupdate", "OnBossApperUpdate",
                        "oncomplete", "OnBossApperFinished"));

                // Spawned once; StopEntryParticle destroys it and clears the reference.
                if (entryParticle == null)
                {
                    entryParticle = Instantiate(Resources.Load("Prefabs/Battle/Effect/btl_boss")) as GameObject;
                    entryParticle.transform.position = new Vector3(transform.position.x, -1.3f, transform.position.z);
                }
            }
            // In the boss entry the HP bar is set straight to its display scale rather than
            // tweened.
            HpBG.transform.localScale = new Vector3(0.0135f, 0.0135f, 1);
        }
        else
        {
            if (state != State.Attack && state != State.AttackAll)
            {
                // Outside the boss entry the enemy is Idle at once and the HP bar grows from scale
                // 0 after a 1 second delay over 1 second.
                state = State.Idle;
                iTween.ScaleTo(HpBG, iTween.Hash(
                    "scale",
                    new Vector3(0.0135f, 0.0135f, 1),
                    "islocal",
                    true,
                    "delay",
                    1f,
                    "time",
                    1f,
                    "easetype",
                    iTween.EaseType.easeInOutQuad
                ));
            }
            else
            {
                HpBG.transform.localScale = new Vector3(0.0135f, 0.0135f, 1);
            }
        }
    }

    /// <summary>
    /// Jumps the HP bar tween to its end and removes the boss entry particle if one exists.
    /// </summary>
    public void StopEntryParticle()
    {
        iTween.Complete(HpBG);
        if (entryParticle != null)
        {
            Destroy(entryParticle);
            entryParticle = null;
        }
    }

    /// <summary>
    /// onupdate target of the appearance ValueTo tweens; applies each interpolated local position.
    /// </summary>
    void OnBossApperUpdate(Vector3 value_)
    {
        gameObject.transform.localPosition = value_;
    }

    /// <summary>
    /// Reached from the ValueTo oncomplete outside defender mode and from AppearRaidBoss in
    /// defender mode, where it goes straight to the final step.
    /// </summary>
    void OnBossApperFinished()
    {
        if (GameManager.GetInstance().IsDefender())
        {
            OnBossApperFinished2();
        }
        else
        {
            // Final 2-unit rise over 0.5 seconds while RotateAdd spins the card 360 degrees on y,
            // so it faces the same way when done.
            iTween.ValueTo(gameObject, iTween.Hash(
                "from", gameObject.transform.localPosition,
                "to", gameObject.transform.localPosition + Vector3.up * 2,
                "time", 0.5f,
                "easetype", iTween.EaseType.easeOutQuint,
                "onupdate", "OnBossApperUpdate",
                "oncomplete", "OnBossApperFinished2"));
            iTween.RotateAdd(gameObject, iTween.Hash("y", 360f, "time", 0.5f, "easetype", iTween.EaseType.easeOutQuint));
        }
    }

    /// <summary>
    /// Goes Idle unless an attack already started during the entry, and forces the HP bar to its
    /// display scale in either case.
    /// </summary>
    void OnBossApperFinished2()
    {
        if (state != State.Attack && state != State.AttackAll)
        {
            state = State.Idle;
        }
        HpBG.transform.localScale = new Vector3(0.0135f, 0.0135f, 1);
    }

    /**
     * スタン用補正値設定
     * */
    public void InitStunParam(EnemyData data)
    {
        // A threshold of 0 or less becomes 9999999 so the gauge practically never fills; span is
        // floored at 0 and damage correction at 1. For example raidToFaintCount 0 and
        // raidFaintDamage 0.5 give max 9999999 and correction 1.
        m_maxStunValue = data.raidToFaintCount;
        if (m_maxStunValue <= 0)
        {
            m_maxStunValue = 9999999;
        }

        // A span of 0 means the first AddStunTime call ends the stun.
        m_stunSpan = data.raidFaintTime	;
        if (m_stunSpan <= 0)
        {
            m_stunSpan = 0;
        }

        m_stunDamageCorrection = data.raidFaintDamage;
        if (m_stunDamageCorrection < 1f)
        {
            m_stunDamageCorrection = 1f;
        }
    }

    /**
     * 敵のデータをセットする
     * */
    public void SetEnemyData(EnemyData _data)
    {
        // param must be assigned before RefreshAttackTurnSpr, UpdateHpGauge and SetupAI, which all
        // read it.
        param = _data;

        // ボス挑戦ではカードを表示せず、HPビューのみを表示する
        // そのためパラメータ設定後にも関わらずテクスチャが適用されることがある
        if (!EL_Singleton<GameManager>.GetInstance().IsDefender())
        {
            // Only the first material is retextured; in defender mode the card renderer stays
            // hidden from Init, so the texture is left as it is.
            EnemyCard.renderer.materials[0].mainTexture = param.middleTexture;
        }

        RefreshAttackTurnSpr();
        UpdateHpGauge();
        SetupAI();
    }

    /** AIデータを生成する（基本的にボス用） */
    public void SetupAI()
    {
        // Returns without creating an AI when the data has none; SetupAction then falls back to a
        // single plain attack as long as ai is null.
        if (param.ai == null)
        {
            return;
        }
        // EnemyAI receives this enemy so the actions it creates can call back into it.
        ai = new EnemyAI(this);
        ai.Setup(param.ai);
    }

    /** ダメージリストに登録 */
    List<Damage> _damageList = new List<Damage>();
    /// <summary>
    /// Cards that already triggered an attack counter this turn; FirstUpdateByTurn clears it,
    /// limiting each card to one attack counter per turn.
    /// </summary>
    List<Card> counteredCard = new List<Card>();
    /// <summary>
    /// Pending counter-attacks; attack and skill entries leave when their projectile hits, poison
    /// entries after the poison lands, and IsCounterFinish is true once it is empty.
    /// </summary>
    List<CounterAttackParams> counterTarges = new List<CounterAttackParams>();

    /// <summary>
    /// Each frame: show at most one queued hit, bob the card outside defender mode, expire and
    /// cycle buff icons, run the state switch, then in defender mode pin this object to the raid
    /// model's damage point.
    /// </summary>
    void Update()
    {
        //ダメージ表示の更新
        if (_damageList.Count > 0)
        {
            // Queued hits wait while the state lies in RaidStateTop..RaidStateEnd, the raid death
            // sequence; all other states, stun included, let them through.
            if ((int)state < (int)State.RaidStateTop || (int)state > (int)State.RaidStateEnd)
            {
                if (state != State.RaidStateTop)
                {
                    // One entry per frame, so a burst of hits is spread over consecutive frames,
                    // each replacing the previous hit effect and adding its own number.
                    Damage d = _damageList[0];
                    SetupDamage(d);
                    _damageList.Remove(d);
                }
            }
        }

        // ボス挑戦 ... レイドモデルを持つ時は常にカード起動にする
        if (GameManager.GetInstance().IsDefender() == false)
        {
            //浮遊
            transform.localPosition += Vector3.up * (0.002f * Mathf.Sin((Time.time + floatTime) * 3.0f));
        }
        //バフの更新
        if (buffs.Count > 0)
        {
            // Set when a buff expires, or when a single hidden icon has been off for 0.5 seconds,
            // forcing the cycle to advance this frame.
            bool buffChange = false;

            // The index advances only when nothing is removed, so removing an entry does not skip
            // the one that slides into its place. Turns are lowered by FirstUpdateByTurn; a buff
            // at 0 or below is dropped with its icon.
            for (int i = 0; i < buffs.Count; )
            {
                Buff b = buffs[i];

                if (b.turn <= 0)
                {
                    Destroy(b.icon);
                    b.icon = null;
                    buffs.Remove(b);
                    buffChange = true;

                    // Restarting at -1 makes the increment below show index 0 next.
                    iconIndex = -1;
                    iconTimer = 0;
                }
                else
                {
                    i++;
                }
            }

            // A lone buff blinks instead of cycling: shown for 1.5 seconds by the timer check
            // below, then hidden for 0.5 seconds before this check shows it again.
            if (buffs.Count == 1)
            {
                bool isShow = buffs[0].icon.activeSelf;

                if (isShow == false)
                {
                    if (iconTimer > 0.5f)
                    {
                        buffChange = true;
                    }
                }
            }

            if (buffs.Count > 0)
            {
                // Every 1.5 seconds, or at once after a change, the next buff's icon is shown and
                // the rest hidden. For example with 3 buffs and iconIndex 2, the index wraps to 0.
                if (buffChange || iconTimer > 1.5f)
                {
                    iconIndex++;
                    iconIndex %= buffs.Count;
                    iconTimer = 0;

                    if (buffs.Count == 1)
                    {
                        bool isShow = buffs[0].icon.activeSelf;
                        buffs[0].icon.SetActive(!isShow);
                    }
                    else
                    {
                        for (int i = 0; i < buffs.Count; i++)
                        {
                            if (buffs[i].icon == null)
                            {
                                continue;
                            }

                            if (i == iconIndex)
                            {
                                buffs[i].icon.SetActive(true);
                            }
                            else
                            {
                                buffs[i].icon.SetActive(false);
                            }
                        }
                    }
                }
            }

            // BUFFアイコン点滅処理
            foreach (var buff in buffs)
            {
                if (buff.icon.activeSelf == true)
                {
                    // Alpha follows a half sine over the 1.5 second cycle, scaled by 1.5 and
                    // capped at 1. At iconTimer 0.25 the sine is 0.5, giving 0.75; from 0.375 to
                    // 1.125 it stays at 1.
                    float alpha = Mathf.Min((Mathf.Sin((iconTimer / 1.5f) * Mathf.PI) * 1.5f), 1);
                    buff.icon.renderer.material.color = new Color(1, 1, 1, alpha);
                }
            }

            iconTimer += Time.deltaTime;
        }

        //行動状態更新
        switch (state)
        {
            // Entry waits for the entry tweens or coroutine to move the state on.
            case State.Entry:
                break;

            // Death and stun are detected only here, so they begin after damage, attacks and
            // skills have returned the enemy to Idle.
            case State.Idle:
                if (param.currentHp <= 0)
                {
                    // Clamped before branching so later reads never see negative HP.
                    param.currentHp = 0;

                    // ボス挑戦で倒された場合はdeath演出を行わない
                    if (GameManager.GetInstance().IsDefender())
                    {
                        // A defeated raid boss skips the card death effect and waits in
                        // RaidStateTop until RequestRaidEnemyDie arms the death animation.
                        state = State.RaidStateTop;
                    }
                    else
                    {
                        OnDie();
                    }
                }
                else
                {
                    // ボス挑戦
                    //
                    if (GameManager.GetInstance().IsDefender() && GetStunRatio() >= 1.0f)
                    {
                        // A full gauge when not yet stunned starts a stun and tells QuizManager
                        // once; if a stun is already running, the state just returns to RaidStun.
                        if (IsRaidEnemyStun() == false)
                        {
                            // スタン(気絶開始)状態になったら特殊技を無効化する。
                            EL_Singleton<QuizManager>.GetInstance ().RaidEnemyStatusStun();
                            state = State.RaidStunWait;
                        }
                        else
                        {
                            state = State.RaidStun;
                        }
                    }
                }
                break;

            case State.Attack:
                // ボス挑戦中は攻撃終了後、カードに攻撃してカードがキルされる事があるため
                // ここでStateをIdleにせずOnAttackFinishedを呼び確実に破棄設定にする。
                if (GameManager.GetInstance().IsDefender())
                {
                    // Defender attacks end when WaitRaidAttackAnimation reports the animation
                    // finished, not through the action list.
                    if (m_isAttackEnd == true)
                    {
                        m_isAttackEnd = false;
                        OnAttackFinished();
                    }
                }
                else if (_actionList.Count == 0)
                {
                    state = State.Idle;
                }
                else
                {
                    // Only the first action is updated; when it reports its end the list is
                    // cleared and the enemy goes Idle.
                    _actionList[0].Update();
                    if (_actionList[0].IsEnd())
                    {
                        _actionList.Clear();
                        if (_actionList.Count == 0)
                        {
                            state = State.Idle;
                        }
                        else
                        {
                            _actionList[0].Start();
                        }
                    }
                }
                break;

            case State.AttackAll:
                {
                    // Only the Magic type is handled here; the branch waits for every projectile
                    // to land before returning the enemy.
                    if (_attackType == 0)
                    {
                        // ボス挑戦
                        if (GameManager.GetInstance().IsDefender())
                        {
                            if (m_isAttackEnd == true)
                            {
                                m_isAttackEnd = false;
                                iTween.Complete(gameObject);
                                OnAttackFinished();
                            }
                        }
                        else if (transform.FindChild("AttackEffect") == null)
                        {
                            // No child named AttackEffect remains, meaning OnHitAttackEffect has
                            // destroyed every projectile from SetAttackAll; the enemy tweens back
                            // to defaultPos and OnAttackFinished runs on completion.
                            iTween.Complete(gameObject);
                            iTween.MoveTo(gameObject, iTween.Hash("position", defaultPos, "time", 0.5f, "oncomplete", "OnAttackFinished"));
                            iTween.RotateTo(gameObject, iTween.Hash("x", 0f, "time", 0.5f));
                        }
                    }
                    break;
                }

            case State.Damaged:
                UpdateDamage();
                break;

            case State.Dead:
                // OnDie set this to 0.5, so the death sound, effect and cleanup follow half a
                // second after HP reaches 0.
                _counter -= Time.deltaTime;

                if (_counter <= 0)
                {
                    // Pending counters are dropped so a dead enemy fires none.
                    if (HasCounter() || IsCountering())
                    {
                        CleanCounter();
                    }

                    EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Kill);

                    DestroyBuffs();

                    // Card visuals and HP bar are hidden and the Death prefab spawned only while
                    // the card is still active in the hierarchy.
                    if (EnemyCard.activeInHierarchy == true)
                    {
                        Utils.DeactivateChildren(EnemyCard, false);
                        HpBG.SetActive(false);

                        GameObject effect = Instantiate(Resources.Load("Prefabs/Battle/Effect/Death")) as GameObject;
                        effect.transform.parent = transform;
                        effect.transform.localPosition = Vector3.zero;
                    }

                    state = State.Disable;

                    // Disable waits 1 second before deactivating this object's children.
                    _counter = 1;

                    // Treasure is attached here, after SetTreasureContract was called in OnDie.
                    EL_Singleton<EnemyManager>.GetInstance().AttachTreasure(this);

                    m_isStun = false;
                }
                break;

            case State.Disable:
                _counter -= Time.deltaTime;

                // After the 1 second delay, children are deactivated while this object is still
                // active in the hierarchy.
                if (_counter < 0 && gameObject.activeInHierarchy)
                {
                    Utils.DeactivateChildren(gameObject, false);
                }
                break;

            case State.Skill:
                break;

            case State.RaidStateTop:
                // The death animation starts once: the state moves to RaidDead immediately so this
                // branch does not repeat, and the completion callback moves to RaidFinish and runs
                // the end delegate once.
                if (m_isRaidEnemyDie == true)
                {
                    RaidEnemyCtrl.PlayDeathAnimation(this, delegate ()
                    {
                        state = State.RaidFinish;

                        if (m_raidEnemyEnd != null)
                        {
                            m_raidEnemyEnd();
                            m_raidEnemyEnd = null;
                        }
                    });

                    state = State.RaidDead;
                }
                break;

            case State.RaidDead:
                break;

            case State.RaidFinish:
                break;

            case State.RaidStunWait:
                // RaidStunWait lasts one frame: it starts the stun animation and moves to
                // RaidStun, which waits until AddStunTime reaches RaidStunFinish.
                RaidEnemyCtrl.PlayStunAnimation();
                state = State.RaidStun;
                m_isStun = true;
                break;

            case State.RaidStun:
                break;

            case State.RaidStunFinish:
                // Gauge and stun counter are reset so the next stun needs a full refill, then
                // QuizManager is told the stun ended.
                RaidEnemyCtrl.PlayStunEndAnimation();
                state = State.Idle;
                m_stunValue = 0;
                m_stunningTime = 0;
                EL_Singleton<QuizManager>.GetInstance().RaidEnemyStunFinish();
                m_isStun = false;
                break;

        }

        // ボス挑戦 ... カード以外をカード起動にする場合
        if (GameManager.GetInstance().IsDefender() &&
            RaidEnemyCtrl != null)
        {
            // Damage effects, numbers and markers are parented to this object, so following the
            // model's damage point puts them on the model.
            transform.position = RaidEnemyCtrl.GetDamagePoint().position;
        }
    }

    public bool HasCounter()
    {
        return counterTarges.Count > 0;
    }

    /// <summary>
    /// Busy while counter projectiles are in flight or the mirror effect has not launched them yet;
    /// the Dead branch checks this with HasCounter before cleaning up.
    /// </summary>
    public bool IsCountering()
    {
        return m_counterCount > 0 || waitingCounterMirror;
    }

    public bool IsCounterFinish()
    {
        return counterTarges.Count <= 0;
    }

    /// <summary>
    /// Resets the counter bookkeeping only; coroutines and tweens already launched keep running.
    /// </summary>
    void CleanCounter()
    {
        m_counterCount = 0;
        counterTarges.Clear();
        waitingCounterMirror = false;
    }

    /// <summary>
    /// Shows a banner chosen by the first pending counter's type, then after the mirror effect,
    /// about 1 second, launches one projectile per pending entry. The callback reads the live list,
    /// so entries added in that second are launched as well.
    /// </summary>
    public void DoCounter()
    {
        if (counterTarges.Count > 0)
        {
            // Only the first entry picks the banner text, even when counters of different kinds
            // are pending.
            CounterAttackParams param = counterTarges[0];

            if (param.type == CounterType.Attack)
            {
                string skillname = GameString.GetString("ENEMY_SKILL_AttackCountering");
                StartCoroutine(SkillInvokeEffect(skillname));
            }
            else if (param.type == CounterType.Skill ||
                     param.type == CounterType.Poison)
            {
                string skillname = GameString.GetString("ENEMY_SKILL_SkillCountering");
                StartCoroutine(SkillInvokeEffect(skillname));
            }

            // Cleared in the mirror callback after every projectile is launched, which is when
            // m_counterCount has taken over as the busy signal.
            waitingCounterMirror = true;
            CounterMirrorEffect(delegate ()
            {
                foreach (var counterParam in counterTarges)
                {
                    SetCounterAttackEffect(counterParam);
                }

                waitingCounterMirror = false;
            });
        }
    }

    /// <summary>
    /// Turns one dequeued Damage into visuals and HP loss in this order: hit effect, block effect,
    /// shake or raid damage animation, damage number, HP update, battle log, optional heal of the
    /// attacking card, then the Damaged state.
    /// </summary>
    void SetupDamage(Damage damage)
    {
        SetupDamageEffect(damage);

        bool bShowDamageFont = true;
        // With a DamageBlock buff, positive damage shows the break effect and damage of 0 or less,
        // which AddDamage produces when the block absorbs a hit, shows the receive effect.
        Buff buff = GetBuff(BuffType.DamageBlock);
        if (buff != null)
        {
            bool bBreakedDamageBlock = true;
            if (damage.val <= 0)
            {
                bBreakedDamageBlock = false;
                bShowDamageFont = false;
            }
            CreateDamageBlockEffect(bBreakedDamageBlock);
        }

        if (GameManager.GetInstance().IsDefender())
        {
            // The raid damage animation is not started over a damage or attack animation, during
            // the enemy's own attack state, or while stunned, so those animations are not cut
            // short.
            if (!RaidEnemyCtrl.IsPlaying(RaidEnemy.AnimationType.Damage) && !RaidEnemyCtrl.IsPlaying(RaidEnemy.AnimationType.Attack)
                && state != State.Attack && state != State.AttackAll && IsRaidEnemyStun() == false)
            {
                RaidEnemyCtrl.PlayAnimation(RaidEnemy.AnimationType.Damage);
            }
        }
        else
        {
            iTween.Complete(EnemyCard.gameObject);
            // Finishes any earlier shake first; the oncomplete resets the card to local zero
            // because ShakePosition can leave it offset.
            iTween.ShakePosition(EnemyCard.gameObject,
            iTween.Hash(
                "x", FLOAT_RANGE,
                "y", 0.05f,
                "time", 0.5f,
                "oncomplete", "OnCompleteDamageShake",
                "oncompletetarget", gameObject));
        }

        if (GameManager.GetInstance().IsDefender())
        {
            // A special-skill hit of type 1 from a card of rarity 9 or more puts the number on the
            // left; in this branch the card is null-checked before its rarity is read.
            if (damage.isSpecialSkill == true && damage.specialSkillType == 1 && damage.card != null && damage.card.param.rarity >= 9)
            {
                SetupDamageFont(damage.val, damage.attr, true);
            }
            else
            {
                SetupDamageFont(damage.val, damage.attr, false);
            }
        }
        else
        {
            if (damage.isSpecialSkill == true && damage.specialSkillType == 1 && damage.card.param.rarity >= 9)
            {
                SetupDamageFont(damage.val, damage.attr, true);
            }
            else
            {
                SetupDamageFont(damage.val, damage.attr, false);
            }
        }

        // Remembers the attribute of the last shown hit, -1 for neutral ones.
        _leastDamageAttr = damage.attr;

        /// ダメージ変換
        int befHp = param.currentHp;
        // HP before the hit is kept for the log and to cap the heal below at the HP actually
        // removed.
        UpdateHP(damage.val);

        // Entries are appended to the quest battle log as comma-separated fields ending in &; a
        // hit without a card, such as poison, appends an empty string.
        string log = string.Empty;
        if (damage.card != null && damage.card.target != null)
        {
            log = "attack," + damage.card.param.id + "," + damage.val + "," + damage.card.target.param.id + "." + befHp + "&";
        }
        else if (damage.card != null)
        {
            log = "attack," + damage.card.param.id + "," + damage.val + "," + damage.card.param.id + ",issp" + "&";
        }
        EL_Singleton<QuestManager>.GetInstance().batteLog += log;
        Debug.Log(log);

        // 獲得した攻撃力の一部を自身の回復力に変換する
        if (damage.card != null && damage.card.IsValidAnswerSkill &&
            damage.card.param.answerSkillData.type == 13)
        {
            // The heal base is the HP actually lost: 500 damage against 300 remaining HP gives
            // 300. Outside defender mode a skill param of 20 then heals 60.
            float healVal = Mathf.Min(damage.val, befHp);

            if (!GameManager.GetInstance().IsDefender())
            {
                healVal *= damage.card.param.answerSkillData.param / 100.0f;
            }
            else
            {
                /// 回復する値を計算する
                int valueMax = EL_Singleton<QuizManager>.GetInstance().GetRaidAbsorptionMaxValue() * damage.card.param.answerSkillData.param;
                // In defender mode the absorb is also capped at QuizManager's base value times the
                // skill param. With base 2 and param 20 the cap is 40, so 300 HP lost and 20
                // percent gives min(40, 60) = 40.
                int valueAbsorb = (int)(healVal * (damage.card.param.answerSkillData.param / 100.0f));
                healVal = Mathf.Min(valueMax, valueAbsorb);
            }

            if (healVal > 0.0f)
            {
                // Heal.
                damage.card.RecoverHp((int)healVal, 7, false);

                log = "treat,"+ param.id+","+ damage.val + "," + param.id + ",issp" + "&";
                EL_Singleton<QuestManager>.GetInstance().batteLog += log;
                Debug.Log(log);
            }
        }

        // 攻撃後バグフィックス (必殺技演出中に敵モーション更新してしまう)
        if (GameManager.GetInstance().IsDefender())
        {
            // In defender mode an ongoing attack keeps its state so the Damaged state cannot
            // interrupt it; outside defender mode every hit moves the enemy to Damaged.
            if (state != State.Attack && state != State.AttackAll)
            {
                state = State.Damaged;
            }
        }
        else
        {
            state = State.Damaged;
        }
    }

    /// <summary>
    /// Spawned at a random offset within 0.25 on x and y and 0.7 along -z, so repeated block
    /// effects do not sit exactly on top of each other.
    /// </summary>
    void CreateDamageBlockEffect(bool bBreakedDamageBlock)
    {
        Vector3 effPos = Vector3.back * 0.7f;
        effPos.x = UnityEngine.Random.Range(-0.25f, 0.25f);
        effPos.y = UnityEngine.Random.Range(-0.25f, 0.25f);

        //スキル発動エフェクト
        string effectPath = "Prefabs/Battle/Effect/enemy/";
        effectPath += bBreakedDamageBlock ? "eff_enemy_damage_block_break" : "eff_enemy_damage_block_receive";
        GameObject damageBlockEffect = Instantiate(Resources.Load(effectPath)) as GameObject;
        damageBlockEffect.transform.parent = transform;
        damageBlockEffect.transform.localRotation = Quaternion.identity;
        damageBlockEffect.transform.localPosition = effPos;
    }

    /// <summary>
    /// ShakePosition oncomplete target: puts the shaken card back at its local origin.
    /// </summary>
    void OnCompleteDamageShake()
    {
        EnemyCard.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Picks the hit prefab in priority order: poison, claw and no-attribute types first, then
    /// special-skill hits from a card while isSS is set, then ordinary attribute hits sized by
    /// affinity, else the neutral effect. Any previous hit effect is destroyed so only the latest
    /// one remains.
    /// </summary>
    void SetupDamageEffect(Damage damage)
    {
        //ダメージ量に応じたエフェクト生成
        string effectPath = "Prefabs/Battle/Effect/";
        // Rows are attributes 0 to 2; column 0 is the ordinary hit prefab and column 1 the
        // special-skill prefab.
        string[,] AttackEffNamesList = { { "AttackFire", "superfire" }, { "AttackWater", "superwater" }, { "AttackThunder", "superthunder" } };

        if (damage.effectType == Damage.EffectType.Poison)
        {
            effectPath += "eff_poizon_small";
        }
        else if (damage.effectType == Damage.EffectType.Claw)
        {
            effectPath += "eff_atk_claw";
        }
        else if (damage.effectType == Damage.EffectType.AttrNone)
        {
            effectPath += "eff_atk_noelement";
        }
        else if (isSS && damage.card != null)
        {

            if (damage.attr != -1)
            {
                // Special-skill size: S appends _small, M keeps the base prefab and shakes the
                // camera vertically, L appends _big and shakes on both axes.
                effectPath += AttackEffNamesList[damage.attr, 1];

                //まだグラビドだけ別枠
                switch (damage.effectType)
                {
                    case Damage.EffectType.S:
                        effectPath += "_small";
                        break;
                    case Damage.EffectType.M:
                        iTween.ShakePosition(GameManager.GetInstance().BattleCamera.gameObject,
                            iTween.Hash(
                                "y", 0.1f,
                                "islocal", true,
                                "time", FLOAT_RANGE));
                        break;
                    case Damage.EffectType.L:
                        effectPath += "_big";
                        iTween.ShakePosition(GameManager.GetInstance().BattleCamera.gameObject,
                            iTween.Hash(
                                "x", 0.3f,
                                "y", 0.3f,
                                "islocal", true,
                                "time", FLOAT_RANGE));
                        break;
                }
            }
            else
            {
                // A special skill without an attribute uses one prefab for every size.
                effectPath += "SS_gravide";
            }


        }
        else if (damage.attr != -1)
        {
            effectPath += AttackEffNamesList[damage.attr, 0];
            int size = 1;
            // Consts.AISHOU is indexed by attacker then defender attribute. A factor of 1.5 picks
            // the big prefab and sound column 2, 0.5 the small prefab and column 0, anything else
            // the plain prefab and column 1.
            if (Consts.AISHOU[damage.attr, param.attr] == 1.5f)
            {
                effectPath += "_big";
                size = 2;
            }
            else if (Consts.AISHOU[damage.attr, param.attr] == 0.5f)
            {
                effectPath += "_small";
                size = 0;
            }
            EL_Singleton<SoundManager>.GetInstance().Play(kNomalAttackSEArray[damage.attr, size]);
        }
        else
        {
            effectPath += "AttackNone";
            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Damage);
        }

        // Only one hit effect is kept per enemy; a new hit replaces the one still playing.
        if (cardAttackEffect != null)
        {
            Destroy(cardAttackEffect);
            cardAttackEffect = null;
        }

        cardAttackEffect = Instantiate(Resources.Load(effectPath)) as GameObject;
        cardAttackEffect.transform.parent = transform;
        cardAttackEffect.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
        cardAttackEffect.transform.localPosition = new Vector3(0f, 0f, -0.1f);

        // Placement tweaks for special-skill hits; the poison, claw and no-attribute adjustments
        // below run afterwards.
        if (isSS && damage.card != null)
        {
            if (damage.attr == -1)
            {
                cardAttackEffect.transform.localRotation = Quaternion.Euler(0f, 358f, 0f);
            }
            else
            {
                cardAttackEffect.transform.localPosition = new Vector3(0, -2.5f, -0.1f);

                if ((damage.effectType == Damage.EffectType.M) && (damage.attr == 2))
                {
                    cardAttackEffect.transform.localRotation = Quaternion.Euler(0f, 0.05f, 0f);
                }
            }
        }

        if (damage.effectType == Damage.EffectType.Poison)
        {
            cardAttackEffect.transform.localPosition = new Vector3(0f, 0f, -1f);
        }
        else if (damage.effectType == Damage.EffectType.Claw)
        {
            cardAttackEffect.transform.parent = EnemyCard.transform;

            // The claw tilt is mirrored depending on which side of x = 0 the main camera sits.
            if (Camera.main.transform.position.x >= 0)
            {
                cardAttackEffect.transform.localRotation = Quaternion.Euler(0, 0, 30);
            }
            else
            {
                cardAttackEffect.transform.localRotation = Quaternion.Euler(0, 0, -30);
            }
            cardAttackEffect.transform.localScale = new Vector3(0.03f, 0.03f, 1);

            cardAttackEffect.transform.localPosition = new Vector3(0f, 0f, -0.1f);

            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.HPReduceAttackDamage);
        }
        else if (damage.effectType == Damage.EffectType.AttrNone)
        {
            cardAttackEffect.transform.parent = EnemyCard.transform;

            ParticleSystem p = cardAttackEffect.particleSystem;
            if (p != null)
            {
                // Same camera-side mirroring as the claw: the particle start rotation and offset
                // flip with the main camera's x position.
                if (Camera.main.transform.position.x >= 0)
                {
                    p.startRotation = -Mathf.PI / 6.0f;
                    cardAttackEffect.transform.localPosition = new Vector3(-0.5f, 1.0f, -0.1f);
                }
                else
                {
                    p.startRotation = Mathf.PI / 6.0f;
                    cardAttackEffect.transform.localPosition = new Vector3(0.5f, 1.0f, -0.1f);
                }
            }

            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.SpecialSkill_AttrNone);
        }
    }

    /** ダメージ数字のセットアップ */
    void SetupDamageFont(int num, int attr, bool toLeftPosition)
    {
        // Colour per attribute 0 to 2, white for -1. Size is 1.5 for an advantageous affinity,
        // 0.75 for a weak one and 1 otherwise.
        Color[] color = { Color.red, Color.blue, Color.yellow };

        float sizeinfluenceratio = 1;
        if (attr != -1)
        {
            if (Consts.AISHOU[attr, param.attr] == 1.5f)
            {
                sizeinfluenceratio = 1.5f;
            }
            else if (Consts.AISHOU[attr, param.attr] == 0.5f)
            {
                sizeinfluenceratio = 0.75f;
            }
        }

        // This local named gameObject hides the component's own property for the rest of the
        // method; every use below means the damage number.
        GameObject gameObject = Instantiate(Resources.Load("Prefabs/Battle/Effect/DamageFont")) as GameObject;
        DamageFont damageFont = gameObject.GetComponent<DamageFont>();
        gameObject.transform.parent = EnemyCard.transform;

        if (toLeftPosition)
        {
            gameObject.transform.localPosition = new Vector3(-0.8f, Random.Range(-0.2f, FLOAT_RANGE), -0.2f);
        }
        else
        {
            // Right-side numbers alternate between x -0.2 and 0.2; left-placed numbers sit at -0.8
            // but still flip the alternation for the next one.
            gameObject.transform.localPosition = new Vector3(isDamageFontRight ? -0.2f : FLOAT_RANGE, Random.Range(-0.2f, FLOAT_RANGE), -0.2f);
        }

        isDamageFontRight = !isDamageFontRight;
        damageFont.scale = new Vector3(sizeinfluenceratio, sizeinfluenceratio, sizeinfluenceratio);

        gameObject.transform.localScale = Vector3.zero;
        gameObject.transform.rotation = Quaternion.identity;

        exSpriteFont font = gameObject.GetComponent<exSpriteFont>();
        {
            // Converts the position from the battle camera's view into the UI camera's world
            // space, so the number keeps the same spot on screen.
            Vector3 _pos = GameManager.GetInstance().BattleCamera.WorldToScreenPoint(gameObject.transform.position);
            gameObject.transform.position = GameManager.GetInstance().UICamera.ScreenToWorldPoint(_pos);
        }

        // ボス挑戦で敵の表示部分がカードから切り離されているため。
        if (GameManager.GetInstance().IsDefender())
        {
            // In defender mode the number is pushed 40 units along +z.
            gameObject.transform.position = gameObject.transform.position + new Vector3(0.0f, 0.0f, 40.0f);
        }

        if (attr != -1)
        {
            damageFont.SetupColor(color[attr]);
        }
        else
        {
            damageFont.SetupColor(Color.white);
        }
        damageFont.SetNumber(num);
    }

    /// <summary>
    /// Written by SetupDamage for every shown hit.
    /// </summary>
    int _leastDamageAttr = -1;

    /**
     * 指定されたダメージをセットする
     * 
     * @param _damage ダメージ
     * */
    void UpdateHP(int damage)
    {
        // The defender total counts only damage that fits in the remaining HP: 800 damage against
        // 500 HP adds 500, and negative damage adds 0.
        if (GameManager.GetInstance().IsDefender())
        {
            GameManager.GetInstance().defenderTotalDamageNum += Mathf.Clamp(damage, 0, param.currentHp);
        }

        param.currentHp -= damage;
        // Pending contract damage shrinks with each applied hit and is floored at 0 just below.
        contractDamage -= damage;

        if (contractDamage < 0)
        {
            contractDamage = 0;
        }
        if (param.currentHp <= 0)
        {
            param.currentHp = 0;
            // In that quest state HP cannot fall below 1; SetupAttack, OnHitAttackEffect and
            // RefreshAttackTurnSpr react to exactly 1 HP in the same state.
            if (EL_Singleton<QuestManager>.GetInstance().state == 17)
            {
                param.currentHp = 1;
            }
        }

        UpdateHpGauge();
    }

    /// <summary>
    /// Returns for -1 or -99999; any other value indexes a three-entry name table, so only 0 to 2
    /// are usable. The effect fades to transparent and grows from 0.05 to 0.08 over 0.3 seconds.
    /// </summary>
    void CreateResidualEffect(int attr)
    {
        if (attr == -99999 || attr == -1)
        {
            return;
        }

        string[] names = { "Fire", "Water", "Thunder" };

        //スキル発動エフェクト
        GameObject gobj = Instantiate(Resources.Load("Prefabs/Battle/Effect/SkillOk" + names[attr])) as GameObject;
        gobj.transform.localPosition = transform.position;
        gobj.transform.localScale = new Vector3(0.05f, 0.05f, 0.05f);
        gobj.GetComponent<MeshRenderer>().materials[0].shader = Shader.Find("ex2D/Alpha Blended Font Add");
        gobj.GetComponent<MeshRenderer>().materials[0].color = Color.black;

        iTween.ColorTo(gobj, iTween.Hash("color", new Color(0f, 0f, 0f, 0f), "time", 0.3f));
        iTween.ScaleTo(gobj, iTween.Hash("scale", new Vector3(0.08f, 0.08f, 0.08f), "time", 0.3f));
    }

    /** 敵ダメージ処理更新 */
    void UpdateDamage()
    {
        // SetupDamage does not raise _counter, so Damaged ends on the first frame that finds
        // _counter at or below 0 and the queue empty.
        _counter -= Time.deltaTime;
        if (_counter <= 0 && _damageList.Count == 0)
        {
            // ダメージアニメーション中はストールさせ再生終了してから次のアクションへ遷移する。
            if (param.currentHp <= 0f)
            {
                // ボス挑戦
                if (GameManager.GetInstance().IsDefender())
                {
                    // Returning to Idle lets the Idle branch of Update move a zero-HP raid boss to
                    // RaidStateTop on the next frame.
                    state = State.Idle;
                    RaidEnemyCtrl.CrossFade(RaidEnemy.AnimationType.Idle);

                    // ダメージはカードで処理しているのでStateがDamageに遷移する毎に
                    // 死亡判定を行うとカードがキルされ、レイド終了を宣言してもボスのHPが残ってしまう。
                    // 死亡させるのではなく、ここで何もせず見流し弾かれるようにする
                }
                else
                {
                    OnDie();
                }
            }
            else
            {
                // ボス挑戦
                if (GameManager.GetInstance().IsDefender())
                {
                    // Cross Fade でDamageアニメーションが返ってくる事がある
                    if (RaidEnemyCtrl.IsPlaying(RaidEnemy.AnimationType.Damage))
                    {
                        return;
                    }

                    // 特殊技使用中のように空間で固定アニメーションを再生しているときは
                    // Idleアニメーションに戻してしまわないようにする
                    if (IsRaidEnemyStun() == true)
                    {
                        // Returning to RaidStun keeps the stun running; it still ends through
                        // AddStunTime.
                        state = State.RaidStun;
                        return;
                    }

                    RaidEnemyCtrl.CrossFade(RaidEnemy.AnimationType.Idle);
                }

                state = State.Idle;
            }
        }
    }

    /// <summary>
    /// Enters Dead and registers treasure at once; the Dead branch of Update waits 0.5 seconds
    /// before the effect and cleanup.
    /// </summary>
    public void OnDie()
    {
        state = State.Dead;

        EL_Singleton<EnemyManager>.GetInstance().SetTreasureContract(this);
        _counter = 0.5f;
    }

    /** バフによるダメージ補正 */
    public int FixDamageWithBuff(int damageBase, int damageAttr)
    {
        // Same guard and block rules as AddDamage, but nothing is queued, no counters are recorded
        // and there is no floor at 0, so a fixed guard larger than the damage returns a negative
        // value. A matching guard of 30 gives 70 from 100 both as fixed value and as percentage.
        int damage = damageBase;

        Buff guard = GetBuff(BuffType.Guard);
        // guard.attr is a bit mask tested with 1 << attribute, so attribute 1 checks bit value 2.
        // For attribute -1 C# masks the shift count to 31, a bit that a mask limited to 0..7 by
        // SetupBuff never holds.
        if (guard != null && (1 << damageAttr & guard.attr) != 0)
        {
            if (guard.valueType == 2)
            {
                damage -= guard.value;
            }
            else
            {
                damage -= (int)((float)damage * (float)guard.value / 100.0f);
            }
        }

        Buff block = GetBuff(BuffType.DamageBlock);
        // Block zeroes damage at or below its value: with block 100 a 100 hit becomes 0 while a
        // 101 hit passes in full.
        if (block != null && (1 << damageAttr & block.attr) != 0 && damage <= block.value)
        {
            damage = 0;
        }

        return damage;
    }

    /** ダメージを足す */
    public Damage AddDamage(Card card, int damageVal, int damageAttr, Card.AttackType attackType, bool isSkill, bool fixedDamage, int skillType = -1)
    {
        // Builds and queues a Damage after guard and block, then records counters. The queued
        // object is returned, so AddSSDamage can still change its attr and effect before Update
        // shows it.
        Damage d = new Damage();
        {
            d.card = card;
            d.attr = damageAttr;
            d.val = damageVal;

            // 属性防御
            // 武器が防御属性に一致する場合、ダメージを減少させる
            Buff buff = GetBuff(BuffType.Guard);
            // A percentage guard truncates the reduction: 30 percent of 95 is 28.5, so 28 is
            // removed and 67 remains.
            if (buff != null && (1 << d.attr & buff.attr) > 0)
            {
                if (buff.valueType == 2)
                {
                    d.val -= buff.value;
                }
                else
                {
                    d.val -= (int)((float)d.val * (float)buff.value / 100.0f);
                }
            }
            // カード消去以外は絶対守護の影響を受ける
            if (skillType != 9)
            {
                Buff b = GetBuff(BuffType.DamageBlock);
                if (b != null)
                {
                    bool isValid = ((1 << d.attr & b.attr) > 0);
                    if (isValid)
                    {
                        if (d.val <= b.value)
                        {
                            d.val = 0;
                        }
                    }
                }
            }
            // Floor at 0 so a fixed guard larger than the hit cannot turn into healing.
            d.val = Mathf.Max(0, d.val);
        }
        _damageList.Add(d);

        Buff counter = GetBuff(BuffType.AttackCounter);
        // Counter checks use the raw damageVal from before guard and block, for both the HP test
        // and the counter amount; a blow at or above current HP triggers no counter.
        if (!isSkill && counter != null && param.currentHp > damageVal && !counteredCard.Contains(card))
        {
            int counterDamage = damageVal;
            // valueType 1 adds a percentage: 200 damage with value 50 counters for 300. valueType
            // 2 replaces the amount with the value; any other valueType counters with the raw
            // damage.
            if (counter.valueType == 1)
            {
                counterDamage += (int)(counterDamage * (counter.value / 100.0f));
            }
            else if (counter.valueType == 2)
            {
                counterDamage = counter.value;
            }

            CounterAttackParams counterParam = new CounterAttackParams();
            {
                counterParam.target = card;
                counterParam.damage = counterDamage;
                counterParam.type = CounterType.Attack;
            }
            counterTarges.Add(counterParam);
            // Recording the card stops a second normal attack from it being countered again before
            // FirstUpdateByTurn clears the list.
            counteredCard.Add(card);
        }

        Buff skillCounter = GetBuff(BuffType.SkillCounter);
        // Unlike attack counters, skill counters have no per-card limit; every skill hit that
        // passes the HP test adds an entry.
        if (isSkill && skillCounter != null && param.currentHp > damageVal)
        {
            int counterDamage = damageVal;
            if (skillCounter.valueType == 1)
            {
                counterDamage += (int)(counterDamage * (skillCounter.value / 100.0f));
            }
            else if (skillCounter.valueType == 2)
            {
                counterDamage = skillCounter.value;
            }

            var enemys = EnemyManager.GetInstance().enemys;
            for (int i = 0; i < enemys.Length; i++)
            {
                if (enemys[i] == this)
                {
                    break;
                }
            }
            CounterAttackParams counterParam = new CounterAttackParams();
            {
                counterParam.target = card;
                counterParam.damage = counterDamage;
                counterParam.type = CounterType.Skill;
            }
            counterTarges.Add(counterParam);
        }

        // Cleared on every hit; AddSSDamage sets it again after this call returns.
        isSS = false;
        return d;
    }

    /// <summary>
    /// Counters skills that deal no damage. Slowly is answered with this enemy's attack plus a
    /// bonus: with attack 150, valueType 1 value 20 gives 180, any other valueType adds the value
    /// flat, giving 170. Poison is answered with a 0-damage counter that poisons the card.
    /// </summary>
    public void CheckSkillCounter(Card card, SkillData.Type skillType)
    {
        Buff skillCounter = GetBuff(BuffType.SkillCounter);
        if (skillCounter != null)
        {
            if (skillType == SkillData.Type.Slowly)
            {
                // Based on this enemy's attack, not on any damage from the card.
                int counterDamage = param.attack;
                if (skillCounter.valueType == 1)
                {
                    counterDamage += (int)(counterDamage * (skillCounter.value / 100.0f));
                }
                else
                {
                    counterDamage += skillCounter.value;
                }

                var enemys = EnemyManager.GetInstance().enemys;
                for (int i = 0; i < enemys.Length; i++)
                {
                    if (enemys[i] == this)
                    {
                        break;
                    }
                }
                CounterAttackParams counterParam = new CounterAttackParams();
                {
                    counterParam.target = card;
                    counterParam.damage = counterDamage;
                    counterParam.type = CounterType.Skill;
                }
                counterTarges.Add(counterParam);
            }
            else if (skillType == SkillData.Type.Poison)
            {
                // Damage stays 0; the poison counter works through _CounterPoisonEffect instead of
                // AddDamage.
                CounterAttackParams counterParam = new CounterAttackParams();
                {
                    counterParam.target = card;
                    counterParam.damage = 0;
                    counterParam.type = CounterType.Poison;
                }
                counterTarges.Add(counterParam);
            }
        }
    }

    /// <summary>
    /// Queues special-skill damage from a card. Percentage attacks take a share of current HP;
    /// other skills go through Utils.CaluculateSSDamage with a random 0.9 to 1.1 factor and the
    /// quest combo count. In defender mode each result is reported through m_ssDamageAction.
    /// </summary>
    public void AddSSDamage(SkillData.ContructParam skill)
    {
        // 割合攻撃
        if (skill.type == SkillData.Type.PercentageAttack)
        {
            float damage;
            if (GameManager.GetInstance().IsDefender() == true)
            {
                // Defender cap: current HP 2,000,000 with value1 10 gives 200,000, but with a
                // QuizManager base of 5,000 the cap is 50,000, and that is queued.
                float val = param.currentHp * (skill.value1 / 100.0f);
                int maxVal = EL_Singleton<QuizManager>.GetInstance().GetRaidPercentageAttackBaseValue() * skill.value1;
                damage = Mathf.Min(val, maxVal);
            }
            else
            {
                damage = param.currentHp * (skill.value1 / 100.0f);
            }

            // isSkill true lets a SkillCounter buff respond; guard and block are checked with
            // skill.attr, then attr is forced to -1 so the hit is shown as neutral.
            Damage d = AddDamage(skill.card, (int)damage, skill.attr, Card.AttackType.Single, true, true, (int)skill.type);
            d.attr = -1;

            // ボス挑戦
            if (GameManager.GetInstance().IsDefender() == true)
            {
                RaidDamageInfo info = new RaidDamageInfo();
                // RaidDamageInfo.type values sent from this class: 4 for percentage attacks, 1 for
                // other special skills, 3 for the attribute-less attack, 2 from PoisonDamage.
                info.type = 4;
                info.attr = d.attr;
                info.damage = d.val;

                m_ssDamageAction(info);
            }
        }
        else
        {
            float adjust = UnityEngine.Random.Range(0.9f, 1.1f);
            // Damage is computed from the skill's base damage, bonus percentage and flat bonus
            // against this enemy's attribute and the current combo count.
            int val = Utils.CaluculateSSDamage(skill.damage, skill.percentageUp, skill.valueUp, skill.attr, param.attr, EL_Singleton<QuestManager>.GetInstance().comboNum, adjust);
            Damage d = AddDamage(skill.card, val, skill.attr, Card.AttackType.Single, true, false);
            // Size comes from value1 through GetDamageEffectID; HPReduceAttack then switches to
            // Claw and an attribute-less Attack to AttrNone.
            d.effectType = GetDamageEffectID(skill.value1);

            // 必殺スキルフラグON
            d.isSpecialSkill = true;

            // 必殺スキルタイプ
            if (skill.type != SkillData.Type.None)
            {
                d.isSpecialSkill = true;
                d.specialSkillType = (int)skill.type;
            }

            // 切り裂く
            if (skill.type == SkillData.Type.HPReduceAttack)
            {
                d.effectType = Damage.EffectType.Claw;
            }
            // ヤケド
            else if (skill.type == SkillData.Type.Attack && skill.attr == -1)
            {
                d.effectType = Damage.EffectType.AttrNone;
            }

            // ボス挑戦
            if (GameManager.GetInstance().IsDefender () == true)
            {
                RaidDamageInfo info = new RaidDamageInfo();

                info.type = 1;

                // 火傷特殊技
                if (skill.type == SkillData.Type.Attack && skill.attr == -1)
                {
                    info.type = 3;
                }

                info.attr = d.attr;
                info.damage = d.val;

                m_ssDamageAction(info);
            }
        }
        // Set after AddDamage cleared it, so the next SetupDamageEffect treats the hit just queued
        // as a special-skill hit.
        isSS = true;
    }

    /// <summary>
    /// Hits every living card. Defender mode plays one raid attack animation that damages all cards
    /// at its hit callback; otherwise one projectile per card is launched at the same moment. A
    /// resumed attack skips the forward move.
    /// </summary>
    void SetAttackAll(bool is_resume)
    {
        if (!is_resume)
        {
            iTween.Complete(gameObject);

            if (!GameManager.GetInstance().IsDefender())
            {
                iTween.MoveTo(gameObject, iTween.Hash("z", -1f, "time", 0.5f));
            }
        }
        // Cards are fetched at launch time, so cards that die later in the animation are still
        // hit.
        List<Card> cardList = DeckManager.GetInstance().GetAliveCards();

        // ボス挑戦ではレイドボスの周りにエフェクトが表示され、
        // 順番にカードへダメージとして評価されるため。
        if (GameManager.GetInstance().IsDefender())
        {
            m_isAttackEnd = false;
            OnRaidAttack(cardList);
        }
        else
        {
            for (int i = 0; i < cardList.Count; i++)
            {
                SetAttackEffect(cardList[i], 0.0f);
            }
        }
        state = State.AttackAll;
    }

    public bool IsValidAttack()
    {
        // A target type of 3 attacks all cards, so it needs no selected target.
        if (param.target == 3)
        {
            return true;
        }

        return DeckManager.GetInstance().GetTarget() != null;
    }

    /// <summary>
    /// A pending ChargeUp forces a single plain attack ahead of any AI plan, so the charged bonus
    /// from CalculateFinalDamage is used on that attack; OnAttackFinished then removes the
    /// ChargeUp.
    /// </summary>
    public void SetupAction(bool is_resume)
    {
        _actionList.Clear();

        Buff chargeUp = GetBuff(BuffType.ChargeUp);
        if (chargeUp != null)
        {
            EnemyAction_Attack action = new EnemyAction_Attack(this);
            action.isResume = is_resume;
            _actionList.Add(action);
        }
        else if (ai != null)
        {
            // The AI's list replaces the field outright rather than filling the cleared list.
            _actionList = ai.CreateActionList();
        }
        else
        {
            EnemyAction_Attack action = new EnemyAction_Attack(this);
            action.isResume = is_resume;
            _actionList.Add(action);
        }
    }

    /// <summary>
    /// Starts only the first action; with none queued the enemy stays or returns Idle.
    /// </summary>
    public void DoAction()
    {
        if (_actionList.Count > 0)
        {
            _actionList[0].Start();
        }
        else
        {
            state = State.Idle;
        }
    }

    /// <summary>
    /// Enters Attack and launches the hit. A positive targetTypeValue from the AI overrides
    /// param.target and brings its own power in attackValue; otherwise aiAttackValue returns to 0
    /// so param.attack is used.
    /// </summary>
    public void SetupAttack(bool is_resume, Character target, int targetTypeValue = -1, int attackValue = 0)
    {
        state = State.Attack;

        int targetType = param.target;
        if (targetTypeValue > 0)
        {
            targetType = targetTypeValue;
            aiAttackValue = attackValue;
        }
        else
        {
            aiAttackValue = 0;
        }

        // At exactly 1 HP in that quest state the enemy hits every card regardless of target type.
        if (EL_Singleton<QuestManager>.GetInstance().state == 17 && param.currentHp == 1)
        {
            SetAttackAll(false);
        }
        else
        {
            // 全体攻撃
            if (targetType == 3)
            {
                SetAttackAll(is_resume);
                return;
            }

            // With neither a given nor a selected target the method returns after setting Attack
            // and launches nothing.
            if (target == null)
            {
                target = DeckManager.GetInstance().GetTarget();
                if (target == null)
                {
                    return;
                }
            }

            // ボス挑戦
            if (GameManager.GetInstance().IsDefender())
            {
                SetAttackEffect(target, 0.0f);
            }
            else if (_attackType == AttackType.Magic)
            {
                if (!is_resume)
                {
                    iTween.MoveTo(gameObject, iTween.Hash("z", -1f, "time", 0.5f));
                }
                SetAttackEffect(target, 0.0f);
            }
            else
            {
                // Tackle: the target's screen position under the UI camera is projected into the
                // battle camera's world at z -5, and the enemy lunges there while tilting -90
                // degrees on x; OnTackleHit receives the target.
                Vector3 pos = GameManager.GetInstance().UICamera.WorldToScreenPoint(target.transform.position);
                pos.z = -5 - GameManager.GetInstance().BattleCamera.transform.position.z;
                pos = GameManager.GetInstance().BattleCamera.ScreenToWorldPoint(pos);

                iTween.MoveTo(gameObject, iTween.Hash(
                    "position", new Vector3(pos.x, 0, -5),
                    "time", 0.5f,
                    "easetype", iTween.EaseType.easeInBack,
                    "oncomplete", "OnTackleHit",
                    "oncompleteparams", target,
                    "oncompletetarget", gameObject));
                iTween.RotateTo(gameObject, iTween.Hash("x", -90f, "time", 0.5f, "easetype", iTween.EaseType.easeOutQuad));
            }
        }
    }

    /// <summary>
    /// Dead, Disable, missing data and HP at or below 0 each count as dead, so a raid boss waiting
    /// in RaidStateTop at 0 HP also reports dead.
    /// </summary>
    public override bool IsDead()
    {
        if (state == State.Dead)
        {
            return true;
        }
        if (state == State.Disable)
        {
            return true;
        }
        if (param == null)
        {
            return true;
        }
        if (param.currentHp <= 0)
        {
            return true;
        }

        return false;
    }

    public override int GetAttr()
    {
        if (param == null)
        {
            return -1;
        }
        return param.attr;
    }

    public override int GetHP()
    {
        if (param == null)
        {
            return 0;
        }
        return param.currentHp;
    }

    /// <summary>
    /// Writes HP directly with no clamp, gauge refresh or death check.
    /// </summary>
    public void SetHP(int hp)
    {
        if (param == null)
        {
            return;
        }
        param.currentHp = hp;
    }

    public override int GetMaxHP()
    {
        if (param == null)
        {
            return 0;
        }
        return param.hp;
    }

    /// <summary>
    /// Picks num cards, preferring those with a Provoking buff; when num covers the whole source
    /// the same array is returned. With 5 cards, 2 provokers and num 3, both provokers and one
    /// random other are chosen; with 3 provokers and num 2, one random provoker is dropped.
    /// </summary>
    private Card[] GetTargets(Card[] source, int num)
    {
        if (num >= source.Length)
        {
            return source;
        }

        var candidates = new List<Card>(source);
        var targets = new List<Card>();
        foreach (var candidate in candidates)
        {
            if (candidate.GetBuff(Card.BuffType.Provoking) != null)
            {
                targets.Add(candidate);
            }
        }
        // Enough provokers fill every slot, so only provokers are chosen and the surplus is
        // removed at random.
        if (targets.Count >= num)
        {
            var removeCount = targets.Count - num;
            for (var i = 0; i < removeCount; i++)
            {
                targets.RemoveAt(UnityEngine.Random.Range(0, targets.Count));
            }
            return targets.ToArray();
        }
        foreach (var target in targets)
        {
            candidates.Remove(target);
        }
        var addingCount = num - targets.Count;
        for (var i = 0; i < addingCount; i++)
        {
            var target = candidates[UnityEngine.Random.Range(0, candidates.Count)];
            targets.Add(target);
            candidates.Remove(target);
        }
        return targets.ToArray();
    }

    /// <summary>
    /// Always puts this enemy first, then fills the remaining slots at random from the others; when
    /// num covers the whole source the same array is returned.
    /// </summary>
    private Enemy[] GetTargets(Enemy[] source, int num)
    {
        if (num >= source.Length)
        {
            return source;
        }

        var candidates = new List<Enemy>(source);
        var targets = new List<Enemy>();

        // Added even when this enemy is not in the source list.
        targets.Add(this);
        candidates.Remove(this);

        var addingCount = num - targets.Count;
        for (var i = 0; i < addingCount; i++)
        {
            var target = candidates[UnityEngine.Random.Range(0, candidates.Count)];
            targets.Add(target);
            candidates.Remove(target);
        }
        return targets.ToArray();
    }

    /// <summary>
    /// The alive filter tests HP above 0 before the type filter.
    /// </summary>
    private Enemy[] CharactersToEnemys(Character[] characters, bool aliveOnly)
    {
        if (aliveOnly)
        {
            var aliveCharacters = characters.Where((arg) => arg.GetHP() > 0);
            return aliveCharacters.OfType<Enemy>().ToArray();
        }
        return characters.OfType<Enemy>().ToArray();
    }

    private Card[] CharactersToCards(Character[] characters, bool aliveOnly)
    {
        if (aliveOnly)
        {
            var aliveCharacters = characters.Where((arg) => arg.GetHP() > 0);
            return aliveCharacters.OfType<Card>().ToArray();
        }
        return characters.OfType<Card>().ToArray();
    }

    /// <summary>
    /// Five marker slots kept packed from the front by DeleteTarget; slot i sits at x
    /// targetCardX[i] and y 1.8, for example slot 2 at x 0.0.
    /// </summary>
    private GameObject[] targetCard = new GameObject[5];
    /// <summary>
    /// Caller's index for each slot, -1 when empty; DeleteTarget searches this array.
    /// </summary>
    private int[] targetCardIndex = new int[] { -1, -1, -1, -1, -1 };
    private float[] targetCardX = new float[] { -0.8f, -0.4f, 0.0f, 0.4f, 0.8f };

    /// <summary>
    /// ChargeUp adds a percentage or a flat bonus, and power is param.attack unless the AI set
    /// aiAttackValue. Utils.CaluculatePlayerDamage then gets a multiplier of 1 and a random 0.9 to
    /// 1.1 factor; for example a ChargeUp of valueType 1 and value 50 passes 0.5 as percentage.
    /// </summary>
    private int CalculateFinalDamage(Card target)
    {
        float percentage = 0.0f;
        int value = 0;

        Enemy.Buff chargeUp = GetBuff(BuffType.ChargeUp);
        if (chargeUp != null)
        {
            if (chargeUp.valueType == 1)
            {
                percentage += chargeUp.value / 100.0f;
            }
            else if (chargeUp.valueType == 2)
            {
                value += chargeUp.value;
            }
        }

        float adjust = UnityEngine.Random.Range(0.9f, 1.1f);
        int power = param.attack;
        if (aiAttackValue > 0)
        {
            power = aiAttackValue;
        }

        return Utils.CaluculatePlayerDamage(power, 1, percentage, value, param.attr, target.GetAttr(), adjust);
    }

    public bool isSameAttackOk = true;

    /// <summary>
    /// Buff whose icon the cycle in Update is showing; -1 makes the cycle restart at index 0.
    /// </summary>
    int iconIndex = -1;

    public bool IsDamageEnd()
    {
        return state != State.Damaged;
    }

    /// <summary>
    /// iTween callback when a projectile reaches its card; param_list holds the card's object and
    /// the projectile. Damages the card, ends a single attack by returning to defaultPos, and
    /// destroys the projectile.
    /// </summary>
    void OnHitAttackEffect(GameObject[] param_list)
    {
        Card card = param_list[0].GetComponent<Card>();

        if (EL_Singleton<QuestManager>.GetInstance().state == 17 && param.currentHp == 1)
        {
            float adjust = UnityEngine.Random.Range(0.9f, 1.1f);
            // Fixed power 99999 in that quest state at 1 HP.
            int val = Utils.CaluculatePlayerDamage(99999, 1, 0, 0, param.attr, card.GetAttr(), adjust);
            card.AddDamage(param.attr, val, param.id, false, true, true);
        }
        else
        {
            int val = CalculateFinalDamage(card);
            card.AddDamage(param.attr, val, param.id, false, true, true);
        }

        // During AttackAll the Update branch returns the enemy after the last projectile, so each
        // hit here must not finish the attack on its own.
        if (state != State.AttackAll)
        {
            iTween.Complete(gameObject);

            if (GameManager.GetInstance().IsDefender())
            {
                OnAttackFinished();
            }
            else
            {
                iTween.MoveTo(gameObject, iTween.Hash("position", defaultPos, "time", 0.5f, "oncomplete", "OnAttackFinished"));
                iTween.RotateTo(gameObject, iTween.Hash("x", 0f, "time", 0.5f));
            }
        }

        if (param_list.Length > 1)
        {
            Destroy(param_list[1]);
        }
    }

    void OnRaidAttack(List<Card> targetCards)
    {
        RaidEnemyCtrl.PlayAttackAnimation(RaidEnemy.AttackType.All, null, delegate ()
        {
            OnRaidAttackDamage(targetCards);
        });
    }

    /// <summary>
    /// Every card is damaged at the animation's hit callback; the watcher coroutine is stopped
    /// before being started, by name in both calls, so only one copy polls the animation.
    /// </summary>
    void OnRaidAttackDamage(List<Card> targetCards)
    {
        foreach (Card targetCard in targetCards)
        {
            targetCard.AddDamage(param.attr, CalculateFinalDamage(targetCard), param.id, false, true, true);
        }
        // Stop and start use the string form because StopCoroutine with a name only stops
        // coroutines that were started by name.
        StopCoroutine("WaitRaidAttackAnimation");
        StartCoroutine("WaitRaidAttackAnimation");
    }

    /// <summary>
    /// Polls every frame; once the attack animation stops, m_isAttackEnd lets Update finish the
    /// attack.
    /// </summary>
    private IEnumerator WaitRaidAttackAnimation()
    {
        while (true)
        {
            if (RaidEnemyCtrl.IsPlaying(RaidEnemy.AnimationType.Attack) == false)
            {
                m_isAttackEnd = true;
                break;
            }

            yield return null;
        }
    }

    /// <summary>
    /// After the hit, the enemy returns along a path through points 75 percent and 25 percent of
    /// the way back, raised 2 and 4 units, ending at defaultPos.
    /// </summary>
    void OnTackleHit(Card target)
    {
        int val = CalculateFinalDamage(target);
        target.AddDamage(param.attr, val, param.id, false, true, true);

        Vector3 pos1 = transform.position;
        Vector3 pos2 = defaultPos + (pos1 - defaultPos) * 0.75f + Vector3.up * 2;
        Vector3 pos3 = defaultPos + (pos1 - defaultPos) * 0.25f + Vector3.up * 4;

        Vector3[] paths = new Vector3[]{pos1, pos2, pos3, defaultPos};
        iTween.MoveTo(gameObject, iTween.Hash("path", paths,
            "movetopath", true,
            "time", 0.8f,
            "easetype", iTween.EaseType.easeOutQuad,
            "oncomplete", "OnAttackFinished"));
        // The 450 degree turn on x starts from the -90 lunge tilt and ends at 360, upright again.
        iTween.RotateAdd(gameObject, iTween.Hash("x", 450f, "time", 0.8f, "easetype", iTween.EaseType.easeOutQuad));
    }

    /** ------------------------------------
     *	反射演出系
     * ---------------------------------- */
    private void CounterMirrorEffect(System.Action callback)
    {
        StartCoroutine(_CounterMirrorEffect(callback));
    }

    /// <summary>
    /// Two 0.5 second waits, before the mirror appears and before the callback, so counters fly 1
    /// second after DoCounter.
    /// </summary>
    private IEnumerator _CounterMirrorEffect(System.Action callback)
    {
        //反射エフェクトがでる直前にちょいまち
        yield return new WaitForSeconds(0.5f);
        GameObject ef = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/eff_enemy_mirror"));
        ef.transform.parent = EnemyCard.transform;
        ef.transform.localPosition = new Vector3(0f, 0f, -0.1f);
        ef.transform.localScale = new Vector3(0.023f, -0.032f, 1.0f);
        ef.transform.localRotation = Quaternion.identity;

        yield return new WaitForSeconds(0.5f);
        callback();
    }

    /** -------------------------------------
	 *	反射演出系ここまで
	 * ----------------------------------- */

    private void SetCounterAttackEffect(CounterAttackParams counterParam)
    {
        // Flies a reflection ball from this enemy to the card. On arrival attack and skill
        // counters deal their damage with attribute -1 and leave the list at once; poison counters
        // start the poison coroutine, which removes them a second later.
        Card card = counterParam.target;

        CounterBallEffect(card, counterParam, delegate (Card target, object _counterParam)
        {
            CounterAttackParams param = (CounterAttackParams)_counterParam;
            if (param.type == CounterType.Attack || param.type == CounterType.Skill)
            {
                param.target.AddDamage(-1, param.damage, param.target.param.id, true, true, true);
                m_counterCount--;

                counterTarges.Remove(param);
            }
            else if (param.type == CounterType.Poison)
            {
                CounterPoisonEffect(param);
            }
        });
        // Counted at launch, so IsCountering stays true until the matching decrement on arrival or
        // after the poison.
        m_counterCount++;
    }

    private void CounterPoisonEffect(CounterAttackParams counterParam)
    {
        StartCoroutine(_CounterPoisonEffect(counterParam));
    }

    /// <summary>
    /// Poison is set on the countered card from its own special skill's param, paramType and param3
    /// when that skill has the checked type; otherwise only a warning is logged. In both cases the
    /// counter is counted down and removed after 1 second.
    /// </summary>
    private IEnumerator _CounterPoisonEffect(CounterAttackParams counterParam)
    {
        GameObject ef = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/eff_enemy_poison"));
        ef.transform.parent = counterParam.target.transform;
        ef.transform.localPosition = new Vector3(0f, 0f, -0.1f);
        ef.transform.localScale = Vector3.one;
        ef.transform.rotation = transform.rotation;

        if (!EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.Poison))
        {
            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Poison);
        }

        yield return new WaitForSeconds(1f);
        // Checks the target's own special skill data, not this enemy's skill.
        if(counterParam.target.param.spSkillData != null && counterParam.target.param.spSkillData.type == 21)
        {
            Card card = counterParam.target;
            int valueType = card.param.spSkillData.paramType;
            int value = card.param.spSkillData.param;
            int turn = card.param.spSkillData.param3;
            card.SetupBuff(Card.BuffType.Poison, value, valueType, 7, turn);
        }
        else
        {
            Debug.LogWarning("Counter target has not Poison skill");
        }

        m_counterCount--;
        counterTarges.Remove(counterParam);
    }

    /**
     * 敵に攻撃演出を加える
     * */

    private Vector3 defaultPos = Vector3.zero;

    /// <summary>
    /// Defender mode plays a single-target raid attack that damages the card at its hit callback;
    /// otherwise a projectile flies from the enemy to the card and OnHitAttackEffect applies the
    /// damage.
    /// </summary>
    public void SetAttackEffect(Character target, float delay)
    {
        // ボス挑戦 ... ターゲットと攻撃モーションを決める
        if (GameManager.GetInstance().IsDefender())
        {
            List<Card> targetCards = new List<Card>();
            targetCards.Add((Card)target);

            RaidEnemyCtrl.PlayAttackAnimation(RaidEnemy.AttackType.Single, target, delegate () { OnRaidAttackDamage(targetCards); });
        }
        else
        {
            // The card's screen position under the UI camera is projected into the battle camera's
            // world so the point lies at z -5; y is then flattened to 0.
            Vector3 pos = GameManager.GetInstance().UICamera.WorldToScreenPoint(target.transform.position);
            pos.z = -5 - GameManager.GetInstance().BattleCamera.transform.position.z;
            pos = GameManager.GetInstance().BattleCamera.ScreenToWorldPoint(pos);

            Vector3 newPos = new Vector3(pos.x, 0, -5);
            string effectPath = "Prefabs/Battle/Effect/";
            // Prefab and sound per attribute; a sound that is already playing is not restarted, so
            // simultaneous projectiles share one.
            switch (param.attr)
            {
                case 0:
                    effectPath += "EnemyAttackFire";
                    if (!EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.Em_Atk_F))
                    {
                        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Em_Atk_F);
                    }
                    break;

                case 1:
                    effectPath += "EnemyAttackWater";
                    if (!EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.Em_Atk_W))
                    {
                        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Em_Atk_W);
                    }
                    break;

                case 2:
                    effectPath += "EnemyAttackThunder";
                    if (!EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.Em_Atk_T))
                    {
                        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Em_Atk_T);
                    }
                    break;
            }

            if (EL_Singleton<QuestManager>.GetInstance().state == 5)
            {
                effectPath += "_boss";
            }

            GameObject attackEffect = Instantiate(Resources.Load(effectPath)) as GameObject;
            attackEffect.transform.parent = transform;
            // The name AttackEffect is what the AttackAll branch of Update searches for to tell
            // whether projectiles are still flying.
            attackEffect.name = "AttackEffect";
            attackEffect.transform.localPosition = new Vector3(0, 0, -2);

            GameObject[] param_list = { target.gameObject, attackEffect.gameObject };
            iTween.MoveTo(attackEffect.gameObject, iTween.Hash(
                    "position", newPos,
                    "delay", delay,
                    "time", 0.8f,
                    "easetype", iTween.EaseType.easeInQuad,
                    "oncomplete", "OnHitAttackEffect",
                    "oncompleteparams", param_list,
                    "oncompletetarget", gameObject)
                     );
        }
    }

    /// <summary>
    /// Clears Slowly, resets the countdown to the full turn count, redraws it and goes Idle;
    /// ChargeUp is removed last, so a charged bonus lasts for one attack only.
    /// </summary>
    public void OnAttackFinished()
    {
        param.status &= ~Status.Slowly;
        param.currentTurn = param.turn;
        RefreshAttackTurnSpr();
        state = State.Idle;

        // ボス挑戦 ... 前回攻撃時にCrossFadeしてAttackアニメーション終了を監視できないため。
        if (GameManager.GetInstance().IsDefender())
        {
            RaidEnemyCtrl.CrossFade(RaidEnemy.AnimationType.Idle);
        }

        // ChargeUp was given int.MaxValue turns, so this is how it leaves.
        DestroyBuff(BuffType.ChargeUp);
    }

    /// <summary>
    /// Queues one poison tick that skips AddDamage, so guard, block and counters do not apply. A
    /// fixed poison deals its value; a percentage poison takes a share of max HP rounded up: 3
    /// percent of 1,234 is 37.02, giving 38.
    /// </summary>
    public void PoisonDamage()
    {
        Buff poison = GetBuff(BuffType.Poison);
        if (poison != null)
        {
            Damage damage = new Damage();

            if (poison.valueType == 2)
            {
                damage.card = null;
                damage.attr = -1;
                damage.val = Mathf.Max(0, poison.value);

                damage.effectType = Damage.EffectType.Poison;
            }
            else if (poison.valueType == 1)
            {
                damage.card = null;
                damage.attr = -1;
                float percent = poison.value / 100.0f;
                // Based on max HP, so the tick does not shrink as the enemy weakens.
                int val = Mathf.CeilToInt(param.hp * percent);
                damage.val = Mathf.Max(0, val);

                damage.effectType = Damage.EffectType.Poison;
            }

            // Queued like any hit; Update shows it and SetupDamage lowers HP on a later frame.
            _damageList.Add(damage);

            // ボス挑戦
            if (GameManager.GetInstance().IsDefender() == true)
            {
                RaidDamageInfo info = new RaidDamageInfo();
                {
                    info.type = 2;
                    info.attr = damage.attr;
                    info.damage = damage.val;
                }

                m_poisionDamageAction(info);
            }
        }
    }

    /// <summary>
    /// Counts down and stops at 0; the turn display is not refreshed here.
    /// </summary>
    public void progressAttackTurn()
    {
        param.currentTurn = Mathf.Max(0, param.currentTurn - 1);
    }

    /// <summary>
    /// Start-of-turn step: ages every buff by one turn, with Update dropping those that reach 0,
    /// and lets every card trigger an attack counter again.
    /// </summary>
    public void FirstUpdateByTurn()
    {
        foreach (var v in buffs)
        {
            v.turn--;
        }
        counteredCard.Clear();
    }

    /// <summary>
    /// Replaces any buff of the same type, so each type is held at most once. Each type loads its
    /// icon and parents it to the card; all other icons are hidden and the timer reset so the cycle
    /// restarts. In defender mode the raid model also plays a buff effect.
    /// </summary>
    public void SetupBuff(BuffType type, int value, int valueType, int attr, int turn)
    {
        DestroyBuff(type);
        Debug.Log("Enemy SetupBuff: " + type);
        // A mask above 7 becomes 0, which matches no attribute in the 1 << attribute tests.
        if (attr > 7)
        {
            attr = 0;
        }
        Buff buff = new Buff();
        {
            buff.type = type;
            buff.value = value;
            buff.valueType = valueType;
            buff.attr = attr;
            buff.turn = turn;

            switch (type)
            {
                case BuffType.Guard:
                    buff.icon = Instantiate(Resources.Load("Prefabs/Battle/Effect/ShieldIcon")) as GameObject;
                    // World position and scale are copied into the local fields before parenting,
                    // then the offset is added in the card's local space.
                    buff.icon.transform.localPosition = EnemyCard.transform.position;
                    buff.icon.transform.localRotation = EnemyCard.transform.rotation;
                    buff.icon.transform.localScale = EnemyCard.transform.localScale;
                    buff.icon.transform.parent = EnemyCard.transform;
                    buff.icon.transform.localPosition += (new Vector3(0.75f, 1.1f, -0.1f));
                    buff.icon.transform.localScale = new Vector3(0.015f, 0.015f, 1);
                    buff.icon.GetComponent<ShieldIcon>().SetAttribute(buff.attr);
                    break;
                case BuffType.AttackCounter:
                    buff.icon = Instantiate(Resources.Load("Prefabs/Battle/Effect/CounterIcon")) as GameObject;
                    buff.icon.transform.localPosition = EnemyCard.transform.position + (new Vector3(0.75f, 1.1f, -0.1f));
                    buff.icon.transform.localRotation = EnemyCard.transform.rotation;
                    buff.icon.transform.localScale = new Vector3(0.015f, 0.015f, 1);
                    buff.icon.transform.parent = EnemyCard.transform;
                    break;
                case BuffType.SkillCounter:
                    buff.icon = Instantiate(Resources.Load("Prefabs/Battle/Effect/CounterSkillIcon")) as GameObject;
                    buff.icon.transform.localPosition = EnemyCard.transform.position + (new Vector3(0.75f, 1.1f, -0.1f));
                    buff.icon.transform.localRotation = EnemyCard.transform.rotation;
                    buff.icon.transform.localScale = new Vector3(0.015f, 0.015f, 1);
                    buff.icon.transform.parent = EnemyCard.transform;
                    break;
                case BuffType.ChargeUp:
                    buff.icon = Instantiate(Resources.Load("Prefabs/Battle/Effect/ChargeUpIcon")) as GameObject;
                    buff.icon.transform.localPosition = EnemyCard.transform.position + (new Vector3(0.75f, 1.1f, -0.1f));
                    buff.icon.transform.localRotation = EnemyCard.transform.rotation;
                    buff.icon.transform.localScale = new Vector3(0.015f, 0.015f, 1);
                    buff.icon.transform.parent = EnemyCard.transform;
                    break;
                case BuffType.Poison:
                    buff.icon = Instantiate(Resources.Load("Prefabs/Battle/Effect/PoisonIcon")) as GameObject;
                    buff.icon.transform.parent = EnemyCard.transform;
                    buff.icon.transform.localPosition = new Vector3(0.85f, 1.2f, -0.1f);
                    buff.icon.transform.localRotation = Quaternion.identity;
                    buff.icon.transform.localScale = new Vector3(0.015f, 0.015f, 1);
                    break;
                case BuffType.DamageBlock:
                    buff.icon = Instantiate(Resources.Load("Prefabs/Battle/Effect/DamageBlockIcon")) as GameObject;
                    buff.icon.transform.localPosition = EnemyCard.transform.position;
                    buff.icon.transform.localRotation = EnemyCard.transform.rotation;
                    buff.icon.transform.localScale = EnemyCard.transform.localScale;
                    buff.icon.transform.parent = EnemyCard.transform;
                    buff.icon.transform.localPosition += (new Vector3(0.75f, 1.1f, -0.1f));
                    buff.icon.transform.localScale = new Vector3(0.015f, 0.015f, 1);
                    break;
            }
        }

        // Hides the existing icons so the icon cycle in Update starts over with the new buff.
        foreach (var b in buffs)
        {
            b.icon.SetActive(false);
        }
        iconTimer = 0;
        buffs.Add(buff);

        // ボス挑戦
        if (GameManager.GetInstance().IsDefender() == true)
        {
            RaidEnemyCtrl.PlayBuffEffect(type);
        }
    }

    /// <summary>
    /// Returns the first buff of the type; SetupBuff's replacement keeps at most one per type.
    /// </summary>
    public Buff GetBuff(BuffType type)
    {
        foreach (Buff b in buffs)
        {
            if (b.type == type)
            {
                return b;
            }
        }
        return null;
    }

    public void DestroyBuffs()
    {
        foreach (var b in buffs)
        {
            Destroy(b.icon);
            b.icon = null;
        }
        buffs.Clear();
    }

    /// <summary>
    /// Removes only the first buff of the type and stops, since there is at most one.
    /// </summary>
    public void DestroyBuff(BuffType type)
    {
        for (int i = 0; i < buffs.Count; i++)
        {
            Buff b = buffs[i];
            if (b.type == type)
            {
                Destroy(b.icon);
                b.icon = null;
                buffs.Remove(b);
                break;
            }
        }
    }

    /// <summary>
    /// Missing data counts as no status.
    /// </summary>
    public bool IsAbnormalStatus(Status check)
    {
        if (param == null)
        {
            return false;
        }

        return ((param.status & check) != Status.None);
    }

    /// <summary>
    /// Outside defender mode the delay is added to this enemy's countdown, in defender mode
    /// QuizManager applies it; either way Slowly is flagged until the next OnAttackFinished or
    /// SkillFinish.
    /// </summary>
    public void SetSlowly(int additional_turn)
    {
        if (!EL_Singleton<GameManager>.GetInstance().IsDefender())
        {
            param.currentTurn += additional_turn;
        }
        else
        {
            EL_Singleton<QuizManager>.GetInstance().RaidSlowly(additional_turn);
        }

        param.status |= Status.Slowly;
    }
    public int GetAttackTurn()
    {
        return param.currentTurn;
    }

    /// <summary>
    /// Clamps the countdown at 0 and shows it. In that quest state at 1 HP it is forced to 0. In
    /// defender mode QuizManager also refreshes the raid turn display.
    /// </summary>
    public void RefreshAttackTurnSpr()
    {
        param.currentTurn = Mathf.Max(param.currentTurn, 0);
        if (EL_Singleton<QuestManager>.GetInstance().state == 17 && param.currentHp == 1)
        {
            param.currentTurn = 0;
        }

        int attackTurn = GetAttackTurn();
        fontTurn.text = attackTurn.ToString();

        // At 0 or 1 turns the bottom colour is red, cyan on top when Slowly; otherwise white on
        // top with a cyan bottom when Slowly or white throughout.
        if (attackTurn == 1 || attackTurn == 0)
        {
            if (IsAbnormalStatus(Status.Slowly))
            {
                fontTurn.topColor = Color.cyan;
                fontTurn.botColor = Color.red;
            }
            else
            {
                fontTurn.topColor = Color.white;
                fontTurn.botColor = Color.red;
            }
        }
        else
        {
            if (IsAbnormalStatus(Status.Slowly))
            {
                fontTurn.topColor = Color.white;
                fontTurn.botColor = Color.cyan;
            }
            else
            {
                fontTurn.topColor = Color.white;
                fontTurn.botColor = Color.white;
            }
        }

        fontTurn.Commit();

        // レイドボス ... 次回攻撃ターン数を更新
        if (GameManager.GetInstance().IsDefender())
        {
            EL_Singleton<QuizManager>.GetInstance().UpdateRaidEnemyTurn();
        }
    }

    /// <summary>
    /// Puts the marker into the first free slot, plays the target effect shrinking to 0 over 0.5
    /// seconds, then re-lays all markers. When all five slots are full the marker is parented but
    /// not stored or placed.
    /// </summary>
    public void AttachTarget(int _index, GameObject _card)
    {
        _card.transform.parent = transform;

        for (int i = 0; i < targetCard.Length; i++)
        {
            if (targetCard[i] == null)
            {
                targetCard[i] = _card;
                targetCardIndex[i] = _index;
                AddTargetEffect();
                iTween.ScaleTo(targetEffect.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f, "easetype", iTween.EaseType.linear,
                                                                   "oncomplete", "OnTargetEffectComplete", "oncompletetarget", gameObject));
                break;
            }
        }

        // Every filled slot is moved to its x position, so markers stay in order after an
        // insertion.
        for (int i = 0; i < targetCard.Length; i++)
        {
            if (targetCard[i] != null)
            {
                targetCard[i].transform.localPosition = new Vector3(targetCardX[i], 1.8f, 0);
            }
        }
    }

    /// <summary>
    /// Destroys the marker in the slot holding _index and shifts later slots left. For example
    /// deleting slot 1 of three markers moves the third from x 0.0 to x -0.4.
    /// </summary>
    public void DeleteTarget(int _index)
    {
        int del_index = 0;
        for (int i = 0; i < targetCardIndex.Length; i++)
        {
            if (targetCardIndex[i] == _index)
            {
                Destroy(targetCard[i]);
                targetCard[i] = null;
                targetCardIndex[i] = -1;
                del_index = i;
                break;
            }
        }

        // Shifting copies each later slot one step down, and the last slot is cleared below so no
        // reference is left twice.
        for (int i = del_index; i < targetCardIndex.Length - 1; i++)
        {
            targetCard[i] = targetCard[i + 1];
            targetCardIndex[i] = targetCardIndex[i + 1];
        }

        targetCardIndex[targetCardIndex.Length - 1] = -1;
        targetCard[targetCard.Length - 1] = null;

        for (int i = 0; i < targetCard.Length; i++)
        {
            if (targetCard[i] != null)
            {
                targetCard[i].transform.localPosition = new Vector3(targetCardX[i], 1.8f, 0);
            }
        }
    }

    /// <summary>
    /// Only one enemy shows the target effect at a time, so other enemies' effects are removed
    /// first. The effect is created once at this enemy's screen spot mapped into UI space at z
    /// -200.
    /// </summary>
    public void AddTargetEffect()
    {
        Enemy[] enemys = EnemyManager.GetInstance().GetAllEnemy();
        foreach (var enemy in enemys)
        {
            if (enemy != null && enemy != this)
            {
                enemy.DeleteTargetEffect();
            }
        }

        if (targetEffect == null)
        {
            targetEffect = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/Target"));
            targetEffect.transform.parent = transform;
            Vector3 pos = GameManager.GetInstance().BattleCamera.WorldToScreenPoint(transform.position);
            Vector3 newpos = GameManager.GetInstance().UICamera.ScreenToWorldPoint(pos);
            // z -200 places it at a fixed depth in UI space.
            targetEffect.transform.position = new Vector3(newpos.x, newpos.y, -200);

        }
    }

    public void DeleteTargetEffect()
    {
        if (targetEffect != null)
        {
            Destroy(targetEffect);
            targetEffect = null;
        }
    }

    void OnTargetEffectComplete()
    {
        if (targetEffect != null)
        {
            Destroy(targetEffect);
            targetEffect = null;
        }
    }

    public void StartTargetEffectAnim()
    {
        AddTargetEffect();
        if (targetEffect != null)
        {
            targetEffect.animation.Play("Take 0010");
        }
    }

    /**
     * 回復量をセットする
     * */

    public void RecoverHP(int value)
    {
        // HP is clamped at max, but the number shown is the requested value, not the amount
        // restored.
        param.currentHp += value;
        if (param.currentHp > param.hp)
        {
            param.currentHp = param.hp;
        }

        UpdateHpGauge();

        // The cure effect is created once and kept for later heals.
        if (recover == null)
        {
            recover = Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/eff_enemy_cure")) as GameObject;
            recover.transform.parent = transform;
            recover.transform.localPosition = new Vector3(0, 0, -1);
            recover.transform.localRotation = Quaternion.identity;
        }

        // Each heal adds its own number object to recoverFonts.
        AddRecoverFont(value);

        if (!EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.Recovery))
        {
            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Recovery);
        }
    }

    private List<GameObject> recoverFonts = new List<GameObject>();

    void AddRecoverFont(int value)
    {
        // Only removes entries whose objects have already been destroyed; live numbers stay.
        CleanRecoverFont();
        GameObject font = Instantiate(Resources.Load("Prefabs/Battle/Effect/EnemyRecoverFont")) as GameObject;
        font.transform.parent = transform;
        font.GetComponent<exSpriteFont>().text = value.ToString();
        font.transform.localPosition = new Vector3(0, -1, -1.1f);
        font.transform.localRotation = Quaternion.identity;
        recoverFonts.Add(font);
    }

    void CleanRecoverFont()
    {
        for (int i = 0; i < recoverFonts.Count;)
        {
            if (recoverFonts[i] == null)
            {
                recoverFonts.RemoveAt(i);
            }
            else
            {
                i++;
            }
        }
    }

    /// <summary>
    /// Same projectile and sound as SetAttackEffect, but completion destroys the projectile and
    /// then passes the target and callbackArg to onFinished.
    /// </summary>
    private void SkillAttackEffect(Card target, object callbackArg, System.Action<Card, object> onFinished)
    {
        Vector3 pos = GameManager.GetInstance().UICamera.WorldToScreenPoint(target.transform.position);
        pos.z = -5 - GameManager.GetInstance().BattleCamera.transform.position.z;
        pos = GameManager.GetInstance().BattleCamera.ScreenToWorldPoint(pos);

        Vector3 newPos = new Vector3(pos.x, 0, -5);
        string effectPath = "Prefabs/Battle/Effect/";
        switch (param.attr)
        {
            case 0:
                effectPath += "EnemyAttackFire";
                if (!EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.Em_Atk_F))
                {
                    EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Em_Atk_F);
                }
                break;

            case 1:
                effectPath += "EnemyAttackWater";
                if (!EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.Em_Atk_W))
                {
                    EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Em_Atk_W);
                }
                break;

            case 2:
                effectPath += "EnemyAttackThunder";
                if (!EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.Em_Atk_T))
                {
                    EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Em_Atk_T);
                }
                break;

        }

        if (EL_Singleton<QuestManager>.GetInstance().state == 5)
        {
            effectPath += "_boss";
        }

        GameObject attackEffect = Instantiate(Resources.Load(effectPath)) as GameObject;
        attackEffect.transform.parent = transform;
        attackEffect.name = "AttackEffect";
        attackEffect.transform.localPosition = new Vector3(0, 0, -2);

        OnCompleteSkillAttackEffectParams param_list = new OnCompleteSkillAttackEffectParams();
        param_list.target = target;
        param_list.callbackArg = callbackArg;
        param_list.attackEffect = attackEffect;
        param_list.onFinished = onFinished;
        iTween.MoveTo(attackEffect.gameObject, iTween.Hash(
                "position", newPos,
                "time", 0.8f,
                "easetype", iTween.EaseType.easeInQuad,
                "oncomplete", "OnCompleteSkillAttackEffect",
                "oncompleteparams", param_list,
                "oncompletetarget", gameObject)
                 );
    }

    /// <summary>
    /// Bundles the callback data because iTween passes a single oncompleteparams object.
    /// </summary>
    private class OnCompleteSkillAttackEffectParams
    {
        public Card target;
        public object callbackArg;
        public GameObject attackEffect;
        public System.Action<Card, object> onFinished;
    }

    /// <summary>
    /// The effect is destroyed before the callback runs, so the callback can start new effects
    /// without overlap.
    /// </summary>
    private void OnCompleteSkillAttackEffect(OnCompleteSkillAttackEffectParams param)
    {
        Destroy(param.attackEffect);

        param.onFinished(param.target, param.callbackArg);
    }

    private void HPRatioAttackEffect(Card target, object callbackArg, System.Action<Card, object> onFinished)
    {
        Vector3 pos = GameManager.GetInstance().UICamera.WorldToScreenPoint(target.transform.position);
        pos.z = -5 - GameManager.GetInstance().BattleCamera.transform.position.z;
        pos = GameManager.GetInstance().BattleCamera.ScreenToWorldPoint(pos);

        Vector3 newPos = new Vector3(pos.x, 0, -5);

        GameObject effect = Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/eff_enemy_hpratio")) as GameObject;
        effect.transform.parent = transform;
        effect.name = "HPRatioAttackEffect";
        effect.transform.localPosition = new Vector3(0, 0, -2);
        effect.transform.localScale = new Vector3(0.5f, 0.5f, 1f);

        OnCompleteHPRatioAttackEffectParams param_list = new OnCompleteHPRatioAttackEffectParams();
        param_list.target = target;
        param_list.callbackArg = callbackArg;
        param_list.effect = effect;
        param_list.onFinished = onFinished;
        iTween.MoveTo(effect.gameObject, iTween.Hash(
                "position", newPos,
                "time", 0.8f,
                "easetype", iTween.EaseType.easeInQuad,
                "oncomplete", "OnCompleteHPRatioAttackEffect",
                "oncompleteparams", param_list,
                "oncompletetarget", gameObject)
                 );
    }

    private class OnCompleteHPRatioAttackEffectParams
    {
        public Card target;
        public object callbackArg;
        public GameObject effect;
        public System.Action<Card, object> onFinished;
    }

    private void OnCompleteHPRatioAttackEffect(OnCompleteHPRatioAttackEffectParams param)
    {
        Destroy(param.effect);

        param.onFinished(param.target, param.callbackArg);
    }

    private void SkillBallEffect(Card target, object callbackArg, System.Action<Card, object> onFinished)
    {
        Vector3 pos = GameManager.GetInstance().UICamera.WorldToScreenPoint(target.transform.position);
        pos.z = -5 - GameManager.GetInstance().BattleCamera.transform.position.z;
        pos = GameManager.GetInstance().BattleCamera.ScreenToWorldPoint(pos);

        Vector3 newPos = new Vector3(pos.x, 0, -5);

        GameObject effect = Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/eff_enemy_magic")) as GameObject;
        effect.transform.parent = transform;
        effect.name = "SkillEffect";
        effect.transform.localPosition = new Vector3(0, 0, -2);

        OnCompleteSkillBallEffectParams param_list = new OnCompleteSkillBallEffectParams();
        param_list.target = target;
        param_list.callbackArg = callbackArg;
        param_list.effect = effect;
        param_list.onFinished = onFinished;
        iTween.MoveTo(effect.gameObject, iTween.Hash(
                "position", newPos,
                "time", 0.8f,
                "easetype", iTween.EaseType.easeInQuad,
                "oncomplete", "OnCompleteSkillBallEffect",
                "oncompleteparams", param_list,
                "oncompletetarget", gameObject)
                 );
    }

    private class OnCompleteSkillBallEffectParams
    {
        public Card target;
        public object callbackArg;
        public GameObject effect;
        public System.Action<Card, object> onFinished;
    }

    /// <summary>
    /// Starts at this enemy's battle-camera position mapped into UI space and, after a 0.5 second
    /// delay, flies to the card's own world position; completion reuses OnCompleteSkillBallEffect.
    /// </summary>
    private void CounterBallEffect(Card target, object callbackArg, System.Action<Card, object> onFinished)
    {
        Vector3 pos = GameManager.GetInstance().UICamera.WorldToScreenPoint(target.transform.position);
        pos.z = -5 - GameManager.GetInstance().BattleCamera.transform.position.z;
        pos = GameManager.GetInstance().BattleCamera.ScreenToWorldPoint(pos);

        Vector3 newEnemyPos = GameManager.GetInstance().BattleCamera.WorldToScreenPoint(transform.position);
        newEnemyPos = GameManager.GetInstance().UICamera.ScreenToWorldPoint(newEnemyPos);

        Vector3 newCardPos = target.transform.position;
        GameObject effect = Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/EnemyRefrection")) as GameObject;
        effect.transform.position = newEnemyPos;
        effect.transform.localScale = Vector3.one;

        OnCompleteSkillBallEffectParams param_list = new OnCompleteSkillBallEffectParams();
        param_list.target = target;
        param_list.callbackArg = callbackArg;
        param_list.effect = effect;
        param_list.onFinished = onFinished;
        iTween.MoveTo(effect.gameObject, iTween.Hash(
                "position", newCardPos,
                "time", 0.8f,
                "easetype", iTween.EaseType.easeInQuad,
                "delay", 0.5f,
                "oncomplete", "OnCompleteSkillBallEffect",
                "oncompleteparams", param_list,
                "oncompletetarget", gameObject)
                 );
    }

    private void OnCompleteSkillBallEffect(OnCompleteSkillBallEffectParams param)
    {
        Destroy(param.effect);

        param.onFinished(param.target, param.callbackArg);
    }

    /// <summary>
    /// Defender bosses with max HP of at least 1,000,000 get 4 segments. With max 2,000,000 each
    /// segment is 500,000; current 1,300,000 gives segment 2 at ratio 0.6, with segment 1 shown
    /// beneath.
    /// </summary>
    void UpdateHpGauge()
    {
        if (GameManager.GetInstance().IsDefender() && param.hp >= DEFENDER_MULTI_HP_THRESHOLD)
        {
            float fAdjust = 0.01f;

            float unitGauge = (float)param.hp / (float)DEFENDER_MULTI_HP_GAUGE;
            int currentGaugeNum = (int)(param.currentHp / unitGauge);
            float currentRatio = ((float)param.currentHp / unitGauge);
            currentRatio -= Mathf.Floor(currentRatio);
            // A fraction at or below 0.01 on a segment above the first shows that segment full:
            // 1,000,000 of 2,000,000 gives segment 2 at ratio 1 rather than an empty bar.
            if (currentRatio <= fAdjust && currentGaugeNum > 0)
            {
                currentRatio = 1.0f;
            }

            // Full HP would compute segment 4, so it is clamped to the top segment 3 at ratio 1.
            if (currentGaugeNum >= DEFENDER_MULTI_HP_GAUGE)
            {
                currentGaugeNum = DEFENDER_MULTI_HP_GAUGE - 1;
                currentRatio = 1;
            }

            exSprite sprite = HpGauge.GetComponent<exSprite>();
            SetGaugeSprite(sprite, currentGaugeNum);

            HpGauge.transform.localScale = new Vector3(currentRatio, 1, 1);
            HpGauge.transform.localRotation = Quaternion.identity;

            // The sub gauge shows the segment beneath the current one, and disappears on segment
            // 0.
            if (currentGaugeNum > 0)
            {
                SubHpGauge.SetActive(true);

                exSprite sprite2 = SubHpGauge.GetComponent<exSprite>();
                SetGaugeSprite(sprite2, (currentGaugeNum - 1));
            }
            else
            {
                SubHpGauge.SetActive(false);
            }
        }
        else
        {
            SubHpGauge.SetActive(false);

            // Single bar: the x scale is the HP fraction, 0 at 0 HP.
            HpGauge.transform.localScale = new Vector3((float)param.currentHp / (float)param.hp, 1, 1);
        }
    }

    /// <summary>
    /// Segments 0, 1 and 2 each get their own atlas sprite; 3 and above use the plain gauge sprite.
    /// </summary>
    void SetGaugeSprite(exSprite sprite, int gaugeNo)
    {
        int spriteAtlas = 0;

        if (gaugeNo == 0)
        {
            spriteAtlas = sprite.atlas.GetIndexByName("enemy_hpgauge_r");
        }
        else if (gaugeNo == 1)
        {
            spriteAtlas = sprite.atlas.GetIndexByName("enemy_hpgauge_or");
        }
        else if (gaugeNo == 2)
        {
            spriteAtlas = sprite.atlas.GetIndexByName("enemy_hpgauge_y");
        }
        else
        {
            spriteAtlas = sprite.atlas.GetIndexByName("enemy_hpgauge");
        }

        sprite.SetSprite(sprite.atlas, spriteAtlas);
    }

    public bool IsValidDamage()
    {
        return this.gameObject.activeInHierarchy;
    }

    /// <summary>
    /// True when pending contract damage would take HP to 0 or below.
    /// </summary>
    public bool IsDeathContruct()
    {
        return (param.currentHp - contractDamage <= 0);
    }

    public void ResetContractDamage()
    {
        contractDamage = 0;
    }

    public Damage SimulateSingleAttackDamage(Card attacker_card)
    {
        Damage ret = new Damage();

        return ret;
    }

    /// <summary>
    /// Raid zero-HP waiting and stun states count as settled alongside Idle and Disable.
    /// </summary>
    public bool IsIdleOrDisable()
    {
        return state == State.Idle || state == State.Disable || state == State.RaidStateTop || state == State.RaidStun || state == State.RaidStunWait;
    }

    public bool IsActionSetup()
    {
        if (_actionList.Count > 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// True only when the first queued action is an EnemyAction_Skill.
    /// </summary>
    public bool IsSkillAction()
    {
        if (_actionList.Count > 0)
        {
            if (_actionList[0].GetType() == typeof(EnemyAction_Skill))
            {
                return true;
            }
            else return false;
        }
        return false;
    }

    public bool IsAngryMode()
    {
        if (ai == null)
        {
            return false;
        }
        return ai.isAngryMode;
    }

    public bool CheckAngryModeTiming()
    {
        if (ai == null)
        {
            return false;
        }
        return ai.CheckAngryModeTiming();
    }

    //バフ
    public class Buff
    {
        public BuffType type;
        /// <summary>
        /// Remaining turns; FirstUpdateByTurn lowers it and Update drops the buff at 0. ChargeUp
        /// uses int.MaxValue and is removed by OnAttackFinished instead.
        /// </summary>
        public int turn;
        /// <summary>
        /// Attribute bit mask tested with 1 &lt;&lt; attribute; the shield icon shows it for Guard.
        /// </summary>
        public int attr;
        public int value;
        public GameObject icon;
        public int valueType = 1; //1が%、2が固定値！！
    }

    ///========
    /// ボス挑戦
    ///========
    private IEnumerator AppearRaidBoss()
    {
        // Waits frame by frame until the appear animation stops, then cross-fades to idle and ends
        // the entry through OnBossApperFinished.
        RaidEnemyCtrl.PlayAnimation(RaidEnemy.AnimationType.Appear);

        while (true)
        {
            if (RaidEnemyCtrl.IsPlaying(RaidEnemy.AnimationType.Appear) == false)
            {
                break;
            }
            yield return new WaitForEndOfFrame();
        }

        RaidEnemyCtrl.CrossFade(RaidEnemy.AnimationType.Idle);

        OnBossApperFinished();
    }

    /// <summary>
    /// Mirrors this object's activation onto the raid model, which is not a child and would
    /// otherwise stay visible.
    /// </summary>
    void OnEnable()
    {
        if (m_enemyModel != null)
        {
            m_enemyModel.gameObject.SetActive(true);
        }
    }

    void OnDisable()
    {
        if (m_enemyModel != null)
        {
            m_enemyModel.gameObject.SetActive(false);
        }
    }

    void OnUpdateDummy()
    {
    }

    #region Skill

    /// <summary>
    /// One pending counter: the card to hit, the damage, 0 for poison, and its kind.
    /// </summary>
    private class CounterAttackParams
    {
        public Card target;
        public int damage;
        public CounterType type;
    }

    private class OnCounterAttackHitParams
    {
        public CounterAttackParams param;
        public GameObject attackEffect;
    }

    /// <summary>
    /// Whether the configured skill could act now. Support skills need a living enemy and attack or
    /// debuff skills a living card; with AIOnly that is enough, otherwise one must match the
    /// skill's attribute mask. Self-buffs need this enemy among the living candidates.
    /// </summary>
    public bool HasSkillValidTarget(Character[] characters, SkillTargetOption option)
    {
        EnemySkillData skill = param.skill;
        if (param.skill == null)
        {
            return false;
        }

        Character[] targetCharacters = null;
        switch (option)
        {
            // SkillOnly ignores the given list and gathers every deck card and enemy instead.
            case SkillTargetOption.SkillAndAI:
            case SkillTargetOption.AIOnly:
                targetCharacters = characters;
                break;
            case SkillTargetOption.SkillOnly:
                var list = new List<Character>();
                list.AddRange(DeckManager.GetInstance().cards.ToArray());
                list.AddRange(EnemyManager.GetInstance().enemys);
                targetCharacters = list.ToArray();
                break;
        }

        EnemySkillData.Type skillType = (EnemySkillData.Type)param.skill.type;

        var validEnemys = CharactersToEnemys(targetCharacters, true);
        var validCards = CharactersToCards(targetCharacters, true);
        // Combined from the skill's three attribute flags by Utils.ToAttr.
        int skillAttr = Utils.ToAttr(skill.fire, skill.thunder, skill.water);
        switch (skillType)
        {
            case EnemySkillData.Type.Recover:
            case EnemySkillData.Type.Guard:
            case EnemySkillData.Type.DamageBlock:
                {
                    if (validEnemys.Length <= 0)
                    {
                        return false;
                    }
                    if (option == SkillTargetOption.AIOnly)
                    {
                        return true;
                    }
                    foreach (var target in validEnemys)
                    {
                        if (Utils.ContainsAttr(skillAttr, target.GetAttr()))
                        {
                            return true;
                        }
                    }
                    return false;
                }
            case EnemySkillData.Type.MultipleAttack:
            case EnemySkillData.Type.HPRatioAttack:
            case EnemySkillData.Type.WeakenAttribute:
            case EnemySkillData.Type.StunPlayer:
            case EnemySkillData.Type.SkillStunPlayer:
            case EnemySkillData.Type.Poison:
            case EnemySkillData.Type.AttributeCritical:
                {
                    if (validCards.Length <= 0)
                    {
                        return false;
                    }
                    if (option == SkillTargetOption.AIOnly)
                    {
                        return true;
                    }
                    foreach (var target in validCards)
                    {
                        if (Utils.ContainsAttr(skillAttr, target.GetAttr()))
                        {
                            return true;
                        }
                    }
                    return false;
                }
            // Self-buff skills ignore the attribute mask and only need this enemy alive among the
            // candidates.
            case EnemySkillData.Type.AttackCounter:
            case EnemySkillData.Type.SkillCounter:
            case EnemySkillData.Type.ChargeUp:
                {
                    if (validEnemys.Length <= 0)
                    {
                        return false;
                    }
                    foreach (var target in validEnemys)
                    {
                        if (target == this)
                        {
                            return true;
                        }
                    }
                    return false;
                }
        }
        return false;
    }

    private class SkillArgs
    {
        public Character[] characters;
        public SkillTargetOption option;
    }

    /// <summary>
    /// Dispatches to one coroutine per skill type. Each sets Skill, shows the name banner, applies
    /// its effect and ends in SkillFinish, which resets the countdown and returns to Idle; a type
    /// with no case leaves the state unchanged.
    /// </summary>
    public void SetupSkill(Character[] characters, SkillTargetOption option)
    {
        if (param.skill == null)
        {
            return;
        }

        SkillArgs skillArgs = new SkillArgs();
        skillArgs.option = option;

        switch (option)
        {
            case SkillTargetOption.SkillAndAI:
            case SkillTargetOption.AIOnly:
                skillArgs.characters = characters;
                break;
            case SkillTargetOption.SkillOnly:
                var list = new List<Character>();
                list.AddRange(DeckManager.GetInstance().cards.ToArray());
                list.AddRange(EnemyManager.GetInstance().enemys);
                skillArgs.characters = list.ToArray();
                break;
        }

        EnemySkillData.Type skillType = (EnemySkillData.Type)param.skill.type;
        switch (skillType)
        {
            case EnemySkillData.Type.Recover:
                SetupRecoverSkill(skillArgs);
                break;
            case EnemySkillData.Type.MultipleAttack:
                SetupMultipleAttackSkill(skillArgs);
                break;
            case EnemySkillData.Type.HPRatioAttack:
                SetupHPRatioAttackSkill(skillArgs);
                break;
            case EnemySkillData.Type.WeakenAttribute:
                SetupWeakenAttributeSkill(skillArgs);
                break;
            case EnemySkillData.Type.StunPlayer:
                SetupStunPlayerSkill(skillArgs);
                break;
            case EnemySkillData.Type.SkillStunPlayer:
                SetupSkillStunPlayerSkill(skillArgs);
                break;
            case EnemySkillData.Type.Guard:
                SetupGuardSkill(skillArgs);
                break;
            case EnemySkillData.Type.AttackCounter:
                SetupAttackCounterSkill(skillArgs);
                break;
            case EnemySkillData.Type.SkillCounter:
                SetupSkillCounterSkill(skillArgs);
                break;
            case EnemySkillData.Type.ChargeUp:
                SetupChargeUpSkill(skillArgs);
                break;
            case EnemySkillData.Type.Poison:
                SetupPoisonSkill(skillArgs);
                break;
            case EnemySkillData.Type.AttributeCritical:
                SetupAttributeCriticalSkill(skillArgs);
                break;
            case EnemySkillData.Type.DamageBlock:
                SetupDamageBlockSkill(skillArgs);
                break;
        }
    }

    /// <summary>
    /// Stopping by name first keeps a repeated call from running two copies; both calls use the
    /// string form so the stop can find the running one.
    /// </summary>
    private void SetupRecoverSkill(SkillArgs args)
    {
        StopCoroutine("_SetupRecoverSkill");
        StartCoroutine("_SetupRecoverSkill", args);
    }

    /// <summary>
    /// With AIOnly every given character is a candidate and the HP and attribute checks are
    /// skipped; otherwise a skill with target 0 or no target count finishes at once.
    /// </summary>
    private IEnumerator _SetupRecoverSkill(SkillArgs args)
    {
        EnemySkillData skill = param.skill;

        state = State.Skill;

        yield return StartCoroutine("SkillInvokeEffect");

        int targetNum = skill.targetNum;
        if (args.option == SkillTargetOption.AIOnly)
        {
            targetNum = args.characters.Length;
        }
        else if (skill.target == 0 || skill.targetNum <= 0)
        {
            SkillFinish();
            yield break;
        }

        var validEnemys = CharactersToEnemys(args.characters, true);
        // The enemy version of GetTargets always includes this enemy, so the caster is always
        // among the candidates.
        Enemy[] targets = GetTargets(validEnemys, targetNum);
        foreach (var target in targets)
        {
            if (target == null)
            {
                continue;
            }

            int skillAttr = Utils.ToAttr(skill.fire, skill.thunder, skill.water);
            if (args.option != SkillTargetOption.AIOnly)
            {
                if (target.param.currentHp <= 0 || !Utils.ContainsAttr(skillAttr, target.GetAttr()))
                {
                    continue;
                }
            }


            // paramType 1 heals a share of max HP: param1 25 on 4,000 HP heals 1,000. Any other
            // paramType heals param1 flat.
            if (skill.paramType == 1)
            {
                float recover = target.param.hp * (skill.param1 / 100.0f);
                target.RecoverHP((int)recover);
            }
            else
            {
                target.RecoverHP(skill.param1);
            }
        }

        SkillFinish();
    }

    private void SetupMultipleAttackSkill(SkillArgs args)
    {
        StopCoroutine("_SetupMultipleAttackSkill");
        StartCoroutine("_SetupMultipleAttackSkill", args);
    }

    /// <summary>
    /// Attacks in param1 waves 0.3 seconds apart. With param3 0 the targets are re-rolled each
    /// wave; otherwise they are fixed once and cards at 0 HP drop out between waves. Each hit
    /// passes param1 where normal attacks pass 1.
    /// </summary>
    private IEnumerator _SetupMultipleAttackSkill(SkillArgs args)
    {
        EnemySkillData skill = param.skill;
        // A target setting of 1 ends the skill before the banner.
        if (skill.target == 1)
        {
            SkillFinish();
            yield break;
        }

        state = State.Skill;

        yield return StartCoroutine("SkillInvokeEffect");

        int effectCount = 0;

        var validCards = CharactersToCards(args.characters, true);
        if (skill.param3 == 0)
        {
            // validCards is gathered once, so re-rolled waves can pick cards that died earlier in
            // the skill.
            for (var i = 0; i < skill.param1; i++)
            {
                var targets = GetTargets(validCards, skill.targetNum);

                if (targets == null || targets.Length <= 0)
                {
                    break;
                }
                foreach (var target in targets)
                {
                    effectCount++;
                    SkillAttackEffect(target, null, delegate (Card card, object callbackArg)
                    {
                        float percentage = (skill.param2 / 100.0f);
                        float adjust = UnityEngine.Random.Range(0.9f, 1.1f);
                        int val = Utils.CaluculatePlayerDamage(param.attack, skill.param1, percentage, 0, param.attr, card.GetAttr(), adjust);
                        card.AddDamage(param.attr, val, param.id, false, true, true);

                        effectCount--;
                    });
                }

                yield return new WaitForSeconds(0.3f);
            }
        }
        else
        {
            // Fixed targets are chosen once from the living cards at the skill's start.
            var targets = new List<Card>(GetTargets(validCards, skill.targetNum));

            for (int i = 0; i < skill.param1; i++)
            {
                for (int j = 0; j < targets.Count; )
                {
                    var target = targets[j];
                    if (target.param.currentHp <= 0)
                    {
                        targets.Remove(target);
                    }
                    else
                    {
                        j++;
                    }
                }
                if (targets.Count <= 0)
                {
                    break;
                }
                foreach (var target in targets)
                {
                    effectCount++;
                    SkillAttackEffect(target, null, delegate (Card card, object callbackArg)
                    {
                        float percentage = (skill.param2 / 100.0f);
                        float adjust = UnityEngine.Random.Range(0.9f, 1.1f);
                        int val = Utils.CaluculatePlayerDamage(param.attack, skill.param1, percentage, 0, param.attr, card.GetAttr(), adjust);
                        card.AddDamage(param.attr, val, param.id, false, true, true);

                        effectCount--;
                    });
                }

                yield return new WaitForSeconds(0.3f);
            }
        }

        // Waits until every projectile has landed before finishing.
        while (effectCount > 0)
        {
            yield return null;
        }

        SkillFinish();
    }

    private void SetupHPRatioAttackSkill(SkillArgs args)
    {
        StopCoroutine("_SetupHPRatioAttackSkill");
        StartCoroutine("_SetupHPRatioAttackSkill", args);
    }

    /// <summary>
    /// Each card takes param1 percent of its current HP as attribute -1 damage, rounded up: 30
    /// percent of 1,001 is 300.3, giving 301. The amount is fixed when the ball launches, before
    /// the 0.8 second flight and 1.6 second hit effect.
    /// </summary>
    private IEnumerator _SetupHPRatioAttackSkill(SkillArgs args)
    {
        EnemySkillData skill = param.skill;

        state = State.Skill;

        yield return StartCoroutine("SkillInvokeEffect");

        int targetNum = skill.targetNum;
        if (args.option == SkillTargetOption.AIOnly)
        {
            targetNum = args.characters.Length;
        }

        var validCards = CharactersToCards(args.characters, true);
        Card[] targets = GetTargets(validCards, targetNum);
        int effectCount = 0;
        foreach (var target in targets)
        {
            effectCount++;
            // Computed here, at launch, from the card's HP at that moment.
            float damage = ((int)target.param.currentHp) * (skill.param1 / 100.0f);
            HPRatioAttackEffect(target, Mathf.CeilToInt(damage), delegate (Card card, object _damage)
            {
                if (!EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.SpecialSkill_PercentAttack))
                {
                    EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.SpecialSkill_PercentAttack);
                }

                HPRatioAttackDamageEffect(
                    card,

                    (int)_damage,
                    delegate (Card targetCard, int __damage)
                    {
                        card.AddDamage(-1, __damage, param.id, true, true, true);

                        effectCount--;
                    }
                );
            });
        }

        while (effectCount > 0)
        {
            yield return null;
        }

        SkillFinish();
    }

    private void HPRatioAttackDamageEffect(Card target, int damage, System.Action<Card, int> callback)
    {
        StartCoroutine(_HPRatioAttackDamageEffect(target, damage, callback));
    }

    /// <summary>
    /// The damage effect attaches to the card body and the damage follows 1.6 seconds later.
    /// </summary>
    private IEnumerator _HPRatioAttackDamageEffect(Card target, int damage, System.Action<Card, int> callback)
    {
        GameObject ef = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/eff_dmg_gravide"));
        ef.transform.parent = target.CardBody.transform;
        ef.transform.localPosition = new Vector3(0f, 0f, -0.1f);
        ef.transform.localScale = new Vector3(1.5f, 1.5f, 1.0f);
        ef.transform.rotation = transform.rotation;

        yield return new WaitForSeconds(1.6f);
        callback(target, damage);
    }

    private void SetupWeakenAttributeSkill(SkillArgs args)
    {
        StopCoroutine("_SetupWeakenAttributeSkill");
        StartCoroutine("_SetupWeakenAttributeSkill", args);
    }

    /// <summary>
    /// Targets every living card, filtered by attribute unless AIOnly; targetNum is not applied.
    /// Each gets a WeakenAttribute buff with value param1, type paramType, attribute param2 and
    /// param3 turns.
    /// </summary>
    private IEnumerator _SetupWeakenAttributeSkill(SkillArgs args)
    {
        EnemySkillData skill = param.skill;

        state = State.Skill;

        yield return StartCoroutine("SkillInvokeEffect");

        var validCards = CharactersToCards(args.characters, true);
        var targets = new List<Card>(validCards);
        if (targets.Count <= 0)
        {
            SkillFinish();
            yield break;
        }

        // The attribute filter only runs when targets are not AI-chosen.
        if (args.option != SkillTargetOption.AIOnly)
        {
            for (var i = 0; i < targets.Count; )
            {
                var target = targets[i];
                if (!Utils.ContainsAttr(Utils.ToAttr(skill.fire, skill.thunder, skill.water), target.GetAttr()))
                {
                    targets.Remove(target);
                }
                else
                {
                    i++;
                }
            }
        }

        int effectCount = 0;
        foreach (var target in targets)
        {
            effectCount++;
            SkillBallEffect(target, null, delegate (Card _target, object foo)
            {
                if (!EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.WeakenAttribute))
                {
                    EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.WeakenAttribute);
                }

                WeakenAttributeEffect(_target, skill.param2, delegate (Card __target)
                {
                    // The buff lands after the ball and the 1 second weaken effect.
                    __target.SetupBuff(Card.BuffType.WeakenAttribute, skill.param1, skill.paramType, skill.param2, skill.param3);
                    effectCount--;
                });
            });
        }

        while (effectCount > 0)
        {
            yield return null;
        }

        SkillFinish();
    }

    private void WeakenAttributeEffect(Card target, int attr, System.Action<Card> callback)
    {
        StartCoroutine(_WeakenAttributeEffect(target, attr, callback));
    }

    /// <summary>
    /// The icon name uses param2 minus one as an index into Consts.WEAKEN_ATTRIBUTE_FILENAME, so
    /// param2 counts from 1.
    /// </summary>
    private IEnumerator _WeakenAttributeEffect(Card target, int attr, System.Action<Card> callback)
    {
        GameObject ef = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/eff_dmg_ele_down"));
        ef.transform.parent = target.CardBody.transform;
        ef.transform.localPosition = new Vector3(0f, -25f, -0.1f);
        ef.transform.localScale = Vector3.one;
        ef.transform.rotation = transform.rotation;

        var iconTransfrom = ef.transform.FindChild("ico_element");
        if (iconTransfrom != null)
        {
            exSprite icon = iconTransfrom.GetComponent<exSprite>();
            exAtlas atlas = icon.atlas;
            // Looks up the sprite by composed name in the icon's own atlas and commits it.
            icon.SetSprite(atlas, atlas.GetIndexByName("genre_Sphere" + Consts.WEAKEN_ATTRIBUTE_FILENAME[attr - 1]));
            icon.Commit();
        }

        yield return new WaitForSeconds(1.0f);
        callback(target);
    }

    private void SetupStunPlayerSkill(SkillArgs args)
    {
        StopCoroutine("_SetupStunPlayerSkill");
        StartCoroutine("_SetupStunPlayerSkill", args);
    }

    /// <summary>
    /// Filters by attribute and narrows to targetNum through GetTargets unless AIOnly; each card
    /// gets a Stun buff lasting param1 turns, then a 0.5 second pause before finishing.
    /// </summary>
    private IEnumerator _SetupStunPlayerSkill(SkillArgs args)
    {
        EnemySkillData skill = param.skill;

        state = State.Skill;

        yield return StartCoroutine("SkillInvokeEffect");

        var validCards = CharactersToCards(args.characters, true);
        var targets = new List<Card>(validCards);
        if (targets.Count <= 0)
        {
            SkillFinish();
            yield break;
        }
        if (args.option != SkillTargetOption.AIOnly)
        {
            for (var i = 0; i < targets.Count; )
            {
                var target = targets[i];
                if (!Utils.ContainsAttr(Utils.ToAttr(skill.fire, skill.thunder, skill.water), target.GetAttr()))
                {
                    targets.Remove(target);
                }
                else
                {
                    i++;
                }
            }
            // GetTargets prefers provoking cards when narrowing.
            if (targets.Count > skill.targetNum)
            {
                Card[] targetArray = GetTargets(targets.ToArray(), skill.targetNum);
                targets.Clear();
                targets.AddRange(targetArray);
            }
        }

        int effectCount = 0;
        foreach (var target in targets)
        {
            effectCount++;
            SkillBallEffect(target, null, delegate (Card _target, object foo)
            {
                if (!EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.WeakenAttribute))
                {
                    EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.WeakenAttribute);
                }

                _target.SetupBuff(Card.BuffType.Stun, 0, 0, 0, skill.param1);
                effectCount--;
            });
        }

        // Played right after launch, while the balls are still flying.
        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.ZoomIn);

        while (effectCount > 0)
        {
            yield return null;
        }
        yield return new WaitForSeconds(0.5f);

        SkillFinish();
    }

    private void SetupSkillStunPlayerSkill(SkillArgs args)
    {
        StopCoroutine("_SetupSkillStunPlayerSkill");
        StartCoroutine("_SetupSkillStunPlayerSkill", args);
    }

    /// <summary>
    /// Same flow as the stun skill, but applies SkillStun for param1 turns.
    /// </summary>
    private IEnumerator _SetupSkillStunPlayerSkill(SkillArgs args)
    {
        EnemySkillData skill = param.skill;

        state = State.Skill;

        yield return StartCoroutine("SkillInvokeEffect");

        var validCards = CharactersToCards(args.characters, true);
        var targets = new List<Card>(validCards);
        if (targets.Count <= 0)
        {
            SkillFinish();
            yield break;
        }

        if (args.option != SkillTargetOption.AIOnly)
        {
            for (var i = 0; i < targets.Count; )
            {
                var target = targets[i];
                if (!Utils.ContainsAttr(Utils.ToAttr(skill.fire, skill.thunder, skill.water), target.GetAttr()))
                {
                    targets.Remove(target);
                }
                else
                {
                    i++;
                }
            }
            if (targets.Count > skill.targetNum)
            {
                Card[] targetArray = GetTargets(targets.ToArray(), skill.targetNum);
                targets.Clear();
                targets.AddRange(targetArray);
            }
        }

        int effectCount = 0;
        foreach (var target in targets)
        {
            effectCount++;
            SkillBallEffect(target, null, delegate (Card _target, object foo)
            {
                if (!EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.WeakenAttribute))
                {
                    EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.WeakenAttribute);
                }

                _target.SetupBuff(Card.BuffType.SkillStun, 0, 0, 0, skill.param1);
                effectCount--;
            });
        }

        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.ZoomIn);

        while (effectCount > 0)
        {
            yield return null;
        }
        yield return new WaitForSeconds(0.5f);

        SkillFinish();
    }

    private void SetupGuardSkill(SkillArgs args)
    {
        StopCoroutine("_SetupGuardSkill");
        StartCoroutine("_SetupGuardSkill", args);
    }

    /// <summary>
    /// Shields every living enemy whose attribute matches the skill mask, not only the caster.
    /// Effects show for 1 second before the Guard buffs apply with value param1, type paramType,
    /// mask param2 and param3 turns.
    /// </summary>
    private IEnumerator _SetupGuardSkill(SkillArgs args)
    {
        EnemySkillData skill = param.skill;

        state = State.Skill;

        yield return StartCoroutine("SkillInvokeEffect");

        Enemy[] enemys = EnemyManager.GetInstance().enemys;
        int skillAttr = Utils.ToAttr(skill.fire, skill.thunder, skill.water);
        int guardValue = skill.param1;
        int guardType = skill.paramType;
        int guardAttr = skill.param2;
        int guardTurn = skill.param3;

        foreach (var enemy in enemys)
        {
            if (enemy == null)
            {
                continue;
            }

            if (enemy.param == null)
            {
                continue;
            }

            if (enemy.param.currentHp <= 0)
            {
                continue;
            }

            if (!Utils.ContainsAttr(skillAttr, enemy.param.attr))
            {
                continue;
            }

            GameObject ef = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/eff_enemy_shield_big"));
            ef.transform.parent = enemy.transform;
            ef.transform.localPosition = new Vector3(0f, 0f, -0.1f);
            ef.transform.localScale = new Vector3(0.02584595f, 0.02584595f, 1.0f);
            ef.transform.rotation = enemy.transform.rotation;
            var helper = ef.GetComponent<AttrIconHelper>();
            helper.SetAttribute(guardAttr);
        }

        // Enemies are checked again after the wait, so one that died meanwhile gets no buff.
        yield return new WaitForSeconds(1f);

        foreach (var enemy in enemys)
        {
            if (enemy == null)
            {
                continue;
            }

            if (enemy.param == null)
            {
                continue;
            }

            if (enemy.param.currentHp <= 0)
            {
                continue;
            }

            if (!Utils.ContainsAttr(skillAttr, enemy.param.attr))
            {
                continue;
            }
            enemy.SetupBuff(BuffType.Guard, guardValue, guardType, guardAttr, guardTurn);
        }

        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Shield);

        SkillFinish();
    }

    private void SetupAttackCounterSkill(SkillArgs args)
    {
        StopCoroutine("_SetupAttackCounterSkill");
        StartCoroutine("_SetupAttackCounterSkill", args);
    }

    /// <summary>
    /// Puts AttackCounter on this enemy only, with value param1, type paramType, param2 turns and
    /// mask 0.
    /// </summary>
    private IEnumerator _SetupAttackCounterSkill(SkillArgs args)
    {
        EnemySkillData skill = param.skill;

        state = State.Skill;

        yield return StartCoroutine("SkillInvokeEffect");

        GameObject ef = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/eff_enemy_counter_atk"));
        ef.transform.parent = transform;
        ef.transform.localPosition = new Vector3(0f, 0f, -0.1f);
        ef.transform.localScale = Vector3.one;
        ef.transform.rotation = transform.rotation;

        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Shield);

        yield return new WaitForSeconds(0.35f);

        int counterValue = skill.param1;
        int counterType = skill.paramType;
        int turn = skill.param2;
        // Replaces any earlier AttackCounter through SetupBuff.
        SetupBuff(BuffType.AttackCounter, counterValue, counterType, 0, turn);

        yield return new WaitForSeconds(0.5f);

        SkillFinish();
    }

    private void SetupSkillCounterSkill(SkillArgs args)
    {
        StopCoroutine("_SetupSkillCounterSkill");
        StartCoroutine("_SetupSkillCounterSkill", args);
    }

    /// <summary>
    /// Same as the attack counter skill but sets SkillCounter, without the 0.35 second wait.
    /// </summary>
    private IEnumerator _SetupSkillCounterSkill(SkillArgs args)
    {
        EnemySkillData skill = param.skill;

        state = State.Skill;

        yield return StartCoroutine("SkillInvokeEffect");

        GameObject ef = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/eff_enemy_counter_skill"));
        ef.transform.parent = transform;
        ef.transform.localPosition = new Vector3(0f, 0f, -0.1f);
        ef.transform.localScale = Vector3.one;
        ef.transform.rotation = transform.rotation;

        int counterValue = skill.param1;
        int counterType = skill.paramType;
        int turn = skill.param2;
        SetupBuff(BuffType.SkillCounter, counterValue, counterType, 0, turn);

        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Shield);

        yield return new WaitForSeconds(0.5f);

        SkillFinish();
    }

    private void SetupChargeUpSkill(SkillArgs args)
    {
        StopCoroutine("_SetupChargeUpSkill");
        StartCoroutine("_SetupChargeUpSkill", args);
    }

    /// <summary>
    /// Charges this enemy after a 1.6 second effect; value param1 and type paramType feed
    /// CalculateFinalDamage.
    /// </summary>
    private IEnumerator _SetupChargeUpSkill(SkillArgs args)
    {
        EnemySkillData skill = param.skill;

        state = State.Skill;

        yield return StartCoroutine("SkillInvokeEffect");

        GameObject ef = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/eff_enemy_powerin"));
        ef.transform.parent = transform;
        ef.transform.localPosition = new Vector3(0f, 0f, -0.1f);
        ef.transform.localScale = new Vector3(0.03f, 0.03f, 1.0f);
        ef.transform.rotation = transform.rotation;

        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Gacha10Len_Break);

        yield return new WaitForSeconds(1.6f);

        int chargeUpValue = skill.param1;
        int chargeUpType = skill.paramType;
        // int.MaxValue turns mean only OnAttackFinished removes it.
        SetupBuff(BuffType.ChargeUp, chargeUpValue, chargeUpType, 0, int.MaxValue);

        SkillFinish();
    }

    private void SetupPoisonSkill(SkillArgs args)
    {
        StopCoroutine("_SetupPoisonSkill");
        StartCoroutine("_SetupPoisonSkill", args);
    }

    /// <summary>
    /// Unlike the other skills, the poison buffs are applied together after every ball lands, a
    /// poison sound and a 1 second wait, followed by a 0.5 second pause.
    /// </summary>
    private IEnumerator _SetupPoisonSkill(SkillArgs args)
    {
        EnemySkillData skill = param.skill;

        state = State.Skill;

        yield return StartCoroutine("SkillInvokeEffect");

        int targetNum = skill.targetNum;
        if (args.option == SkillTargetOption.AIOnly)
        {
            targetNum = args.characters.Length;
        }
        else if (skill.target == 1 || skill.targetNum <= 0)
        {
            SkillFinish();
            yield break;
        }

        var validCards = CharactersToCards(args.characters, true);
        Card[] targets = GetTargets(validCards, targetNum);
        if (targets.Length > 0)
        {
            int effectCount = 0;
            foreach (var target in targets)
            {
                effectCount++;
                SkillBallEffect(target, null, delegate (Card _target, object foo)
                {
                    GameObject ef = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/eff_enemy_poison"));
                    ef.transform.parent = _target.transform;
                    ef.transform.localPosition = new Vector3(0f, 0f, -0.1f);
                    ef.transform.localScale = Vector3.one;
                    ef.transform.rotation = transform.rotation;
                    effectCount--;
                });
            }

            while (effectCount > 0)
            {
                yield return null;
            }

            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Poison);
            yield return new WaitForSeconds(1f);

            // Buff uses value param1, type paramType and param3 turns.
            foreach (var card in targets)
            {
                card.SetupBuff(Card.BuffType.Poison, skill.param1, skill.paramType, 7, skill.param3);
            }

            yield return new WaitForSeconds(0.5f);
        }

        SkillFinish();
    }

    private void SetupAttributeCriticalSkill(SkillArgs args)
    {
        StopCoroutine("_SetupAttributeCriticalSkill");
        StartCoroutine("_SetupAttributeCriticalSkill", args);
    }

    /// <summary>
    /// Cards whose attribute is in the skill mask take param1 percent extra; other cards take a
    /// plain hit. The aura prefab follows this enemy's attribute, fire by default, and is destroyed
    /// once every hit has landed.
    /// </summary>
    private IEnumerator _SetupAttributeCriticalSkill(SkillArgs args)
    {
        EnemySkillData skill = param.skill;
        if (skill.target == 1)
        {
            SkillFinish();
            yield break;
        }

        state = State.Skill;

        yield return StartCoroutine("SkillInvokeEffect");

        int effectCount = 0;

        var validCards = CharactersToCards(args.characters, true);
        var targets = new List<Card>(GetTargets(validCards, skill.targetNum));
        for (var i = 0; i < targets.Count; )
        {
            var target = targets[i];
            if (target.param.currentHp <= 0)
            {
                targets.Remove(target);
            }
            else
            {
                i++;
            }
        }
        if (targets.Count <= 0)
        {
            SkillFinish();
            yield break;
        }

        // Fire is the fallback for attributes outside 0 to 2.
        string prefabName = "eff_enemy_tokkou_fire";
        switch (param.attr)
        {
            case 0:
                prefabName = "eff_enemy_tokkou_fire";
                break;
            case 1:
                prefabName = "eff_enemy_tokkou_water";
                break;
            case 2:
                prefabName = "eff_enemy_tokkou_thunder";
                break;
        }
        GameObject ef = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/" + prefabName));
        ef.transform.parent = transform;
        Utils.InitTransform(ef.transform);
        ef.transform.localPosition = new Vector3(0f, 0f, -0.5f);

        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Em_Atk_F);

        yield return new WaitForSeconds(1f);

        foreach (var target in targets)
        {
            effectCount++;
            SkillAttackEffect(target, null, delegate (Card card, object foo)
            {
                int skillAttr = Utils.ToAttr(skill.fire, skill.thunder, skill.water);
                bool isCritical = Utils.ContainsAttr(skillAttr, card.GetAttr());
                // The bonus is decided per card when its projectile arrives.
                float percentage = isCritical ? (skill.param1 / 100.0f) : 0;
                float adjust = UnityEngine.Random.Range(0.9f, 1.1f);
                int val = Utils.CaluculatePlayerDamage(param.attack, 1, percentage, 0, param.attr, card.GetAttr(), adjust);
                card.AddDamage(param.attr, val, param.id, false, true, true);

                effectCount--;
            });
        }

        while (effectCount > 0)
        {
            yield return null;
        }

        Destroy(ef);

        SkillFinish();
    }

    private void SetupDamageBlockSkill(SkillArgs args)
    {
        StopCoroutine("_SetupDamageBlockSkill");
        StartCoroutine("_SetupDamageBlockSkill", args);
    }

    /// <summary>
    /// Same flow as the guard skill, but applies DamageBlock with value param1, type paramType,
    /// mask param2 and param3 turns.
    /// </summary>
    private IEnumerator _SetupDamageBlockSkill(SkillArgs args)
    {
        EnemySkillData skill = param.skill;

        state = State.Skill;

        yield return StartCoroutine("SkillInvokeEffect", args);

        Enemy[] enemys = EnemyManager.GetInstance().enemys;
        int skillAttr = Utils.ToAttr(skill.fire, skill.thunder, skill.water);

        int blockValue = skill.param1;
        int blockType = skill.paramType;
        int blockAttr = skill.param2;
        int blockTurn = skill.param3;

        foreach (var enemy in enemys)
        {
            if (enemy == null)
            {
                continue;
            }

            if (enemy.param == null)
            {
                continue;
            }

            if (enemy.param.currentHp <= 0)
            {
                continue;
            }

            if (!Utils.ContainsAttr(skillAttr, enemy.param.attr))
            {
                continue;
            }

            GameObject ef = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/eff_enemy_damage_block"));
            ef.transform.parent = enemy.transform;
            ef.transform.localPosition = new Vector3(0f, 0f, -0.1f);
            ef.transform.localScale = Vector3.one;
            ef.transform.rotation = enemy.transform.rotation;
        }

        yield return new WaitForSeconds(1f);

        foreach (var enemy in enemys)
        {
            if (enemy == null)
            {
                continue;
            }

            if (enemy.param == null)
            {
                continue;
            }

            if (enemy.param.currentHp <= 0)
            {
                continue;
            }

            if (!Utils.ContainsAttr(skillAttr, enemy.param.attr))
            {
                continue;
            }
            enemy.SetupBuff(BuffType.DamageBlock, blockValue, blockType, blockAttr, blockTurn);
        }

        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Shield);

        SkillFinish();
    }

    /// <summary>
    /// Shows the skill aura and a name banner, then yields for 0.5 seconds; the aura is destroyed
    /// after that wait and the banner after 1 second.
    /// </summary>
    private IEnumerator SkillInvokeEffect()
    {
        GameObject ef = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/eff_enemy_skill"));
        ef.transform.parent = transform;
        ef.transform.localPosition = new Vector3(0f, 0f, -0.1f);
        ef.transform.localScale = new Vector3(0.015f, 0.015f, 1.0f);
        ef.transform.rotation = transform.rotation;

        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.SpecialSkill);

        GameObject nameObject = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/EnemySkillName"));
        EnemySkillEffect name = nameObject.GetComponent<EnemySkillEffect>();
        name.SetTarget(transform);
        // Banner text comes from the GameString key ENEMY_SKILL_ followed by the skill type's enum
        // name.
        name.SetText(GameString.GetString("ENEMY_SKILL_" + (EnemySkillData.Type)param.skill.type));
        Destroy(name.gameObject, 1.0f);

        yield return new WaitForSeconds(0.5f);

        Destroy(ef);
    }

    /// <summary>
    /// Same banner with caller-given text; DoCounter uses it for counter names.
    /// </summary>
    private IEnumerator SkillInvokeEffect(string skillname)
    {
        GameObject ef = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/eff_enemy_skill"));
        ef.transform.parent = transform;
        ef.transform.localPosition = new Vector3(0f, 0f, -0.1f);
        ef.transform.localScale = new Vector3(0.015f, 0.015f, 1.0f);
        ef.transform.rotation = transform.rotation;

        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.SpecialSkill);

        GameObject nameObject = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/EnemySkillName"));
        EnemySkillEffect name = nameObject.GetComponent<EnemySkillEffect>();
        name.SetTarget(transform);
        name.SetText(skillname);
        Destroy(name.gameObject, 1.0f);

        yield return new WaitForSeconds(0.5f);

        Destroy(ef);
    }

    /// <summary>
    /// Same reset as OnAttackFinished but without the raid cross-fade or ChargeUp removal, so a
    /// skill turn does not use up a charge.
    /// </summary>
    private void SkillFinish()
    {
        param.status &= ~Status.Slowly;
        param.currentTurn = param.turn;
        RefreshAttackTurnSpr();
        state = State.Idle;
    }

    #endregion Skill
}
