/*
 * Drives the 3D raid-boss enemy. Init loads a model prefab by name, finds its locator transforms,
 * adds an aura that depends on the dragon's size and registers the animation clips; the battle
 * code then calls the Play methods. The attack methods store a damage-timing callback and start a
 * coroutine that polls the clip's normalizedTime to show effects and fire that callback at the hit
 * moment. Stun and death share m_stunEffectObj, and death fades the shadow created in Start. Init
 * must run before any Play call, because every one of them goes through model.animation.
 */
using System;
using System.Collections;
using UnityEngine;

public class RaidEnemy : MonoBehaviour
{
	private GameObject m_shadowObj;

	public enum AnimationType
	{
		Idle,
		Death,
		Stun,
		Damage,
		Attack,
		AttackAll,
		Appear
	}

	public enum AttackAnimType
	{
		Tail,
		StormThunder,
		StormLight,
		Crow,
		BreathThunder
	}

	public enum AttackType
	{
		Single,
		All
	}

	public enum DragonType
	{
		None,
		Small,
		Medium,
		Large
	}

	private GameObject model;

	/// <summary>
	/// Clip names indexed by the AnimationType value, so the two orders must match. SetAnimations
	/// replaces slots 4 (Attack) and 5 (AttackAll) with the dragon's own attack clips.
	/// </summary>
	private readonly string[] animationNames = new string[]
	{
		"enemy_mo_idle",
		"enemy_mo_death",
		"enemy_mo_stun",
		"enemy_mo_damage",
		"enemy_mo_attack_crow",
		"enemy_mo_attack_crow",
		"enemy_mo_entrance"
	};

	/// <summary>
	/// Indexed by the AttackAnimType value; the attack coroutines also read fixed indices from it:
	/// 1 storm thunder, 2 storm light, 3 crow, 4 breath.
	/// </summary>
	public string[] attackAnimNames = new string[]
	{
		"enemy_mo_attack_tail",
		"enemy_mo_attack_storm_thunder",
		"enemy_mo_attack_storm_light",
		"enemy_mo_attack_crow",
		"enemy_mo_attack_bless_thunder"
	};

	private Transform locatorAura;

	private Transform locatorAuraBody;

	private Transform locatorBless;

	private Transform locatorDamage;

	private Transform locatorLHand;

	private Transform locatorRHand;

	private Transform locatorLWing;

	private Transform locatorRWing;

	private Transform locatorStatus;

	private RaidEnemy.DragonType dragonType;

	/// <summary>
	/// Set by PlayAttackAnimation and invoked at the hit moment, then cleared so later steps of the
	/// same attack cannot fire it again; a new attack overwrites it.
	/// </summary>
	private Action attackDamageTimingCallback;

	private RaidEnemy.AttackAnimType attackType;

	private RaidEnemy.AttackAnimType attackAllType;

	/// <summary>
	/// Selects the crow effect: 1 gives the water prefab, while 0 and any other value give the fire
	/// one.
	/// </summary>
	private int attr;

	/// <summary>
	/// Stun marker created on the first stun, hidden when the stun ends and destroyed on death.
	/// </summary>
	private GameObject m_stunEffectObj;

	private Character m_targetCard;

	/// <summary>
	/// Used with m_BattleCamera to turn a card's UI position into a battle-space point for placing
	/// effects.
	/// </summary>
	private Camera m_UICamera;

	private Camera m_BattleCamera;

	/// <summary>
	/// Order matters here. The model is parented before the locators are looked up from this
	/// transform. dragonType is set before AddAura and SetAnimations read it. The model exists
	/// before clips are added to its Animation. The cameras are looked up by the scene object names
	/// UICamera and BattleCamera.
	/// </summary>
	public void Init(string modelName, RaidEnemy.DragonType dragonType, int attr)
	{
		this.model = (UnityEngine.Object.Instantiate(Resources.Load("Models/Enemy/RaidBattle/" + modelName)) as GameObject);
        this.model.transform.parent = base.transform;
        Utils.InitTransform(this.model.transform);
		this.dragonType = dragonType;
		this.attr = attr;
		this.locatorAura = Utils.TransformFind(base.transform, "locator_aura");
		this.locatorAuraBody = Utils.TransformFind(base.transform, "locator_aura_body");
		this.locatorBless = Utils.TransformFind(base.transform, "locator_bless");
		this.locatorDamage = Utils.TransformFind(base.transform, "locator_damage");
		this.locatorLHand = Utils.TransformFind(base.transform, "locator_l_hand");
		this.locatorRHand = Utils.TransformFind(base.transform, "locator_r_hand");
		this.locatorLWing = Utils.TransformFind(base.transform, "locator_l_wing");
		this.locatorRWing = Utils.TransformFind(base.transform, "locator_r_wing");
		this.locatorStatus = Utils.TransformFind(base.transform, "locator_status");
		this.AddAura();
		this.SetAnimations();
		this.m_UICamera = GameObject.Find("UICamera").GetComponent<Camera>();
		this.m_BattleCamera = GameObject.Find("BattleCamera").GetComponent<Camera>();
	}

	/// <summary>
	/// Creates the shadow at the root's local origin, rotated 90 degrees about X and scaled by
	/// 0.004. _PlayDeathAnimation later fades this object, so it relies on Start having run.
	/// </summary>
	private void Start()
	{
		this.m_shadowObj = (UnityEngine.Object.Instantiate(Resources.Load("Prefabs/LoginBonus/Shadow")) as GameObject);
		this.m_shadowObj.transform.parent = base.transform;
		this.m_shadowObj.transform.localPosition = new Vector3(0f, 0f, 0f);
		this.m_shadowObj.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
		this.m_shadowObj.transform.localScale = Vector3.one * 0.004f;
	}

	private void Update()
	{
		if (m_shadowObj != null)
		{
		}
	}

	public Transform GetDamagePoint()
	{
		return this.locatorDamage;
	}

	/// <summary>
	/// Small and None get no aura. Medium gets a wing-thunder effect on each wing locator, and
	/// Large gets one aura on locator_aura.
	/// </summary>
	public void AddAura()
	{
		switch (this.dragonType)
		{
		case RaidEnemy.DragonType.Medium:
			this.AddMediumAura();
			break;
		case RaidEnemy.DragonType.Large:
			this.AddLargeAura();
			break;
		}
	}

	private void AddMediumAura()
	{
		GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/eff_enemy_wing_thunder")) as GameObject;
		GameObject gameObject2 = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/eff_enemy_wing_thunder")) as GameObject;
		gameObject.transform.parent = this.locatorLWing;
		gameObject2.transform.parent = this.locatorRWing;
        Utils.InitTransform(gameObject.transform);
        Utils.InitTransform(gameObject2.transform);
	}

	private void AddLargeAura()
	{
		GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/eff_enemy_aura_dragon_large")) as GameObject;
		gameObject.transform.parent = this.locatorAura;
        Utils.InitTransform(gameObject.transform);
	}

	/// <summary>
	/// Picks the single-target and all-target attack clips for each dragon size and writes their
	/// names into the Attack and AttackAll slots. For example, Medium sets BreathThunder (4) and
	/// StormThunder (1), so slot 4 becomes enemy_mo_attack_bless_thunder and slot 5 becomes
	/// enemy_mo_attack_storm_thunder. With None both fields keep their default Tail (0), which
	/// gives the tail clip in both slots.
	/// </summary>
	private void SetAnimations()
	{
		switch (this.dragonType)
		{
		case RaidEnemy.DragonType.Small:
			this.attackType = RaidEnemy.AttackAnimType.Crow;
			this.attackAllType = RaidEnemy.AttackAnimType.Tail;
			break;
		case RaidEnemy.DragonType.Medium:
			this.attackType = RaidEnemy.AttackAnimType.BreathThunder;
			this.attackAllType = RaidEnemy.AttackAnimType.StormThunder;
			break;
		case RaidEnemy.DragonType.Large:
			this.attackType = RaidEnemy.AttackAnimType.Crow;
			this.attackAllType = RaidEnemy.AttackAnimType.StormLight;
			break;
		}
		this.animationNames[4] = this.attackAnimNames[(int)this.attackType];
		this.animationNames[5] = this.attackAnimNames[(int)this.attackAllType];
		// Every slot, duplicates included, is loaded from Animations/ under its own name; a clip
		// that fails to load is simply not registered.
		for (int i = 0; i < this.animationNames.Length; i++)
		{
			string text = this.animationNames[i];
			AnimationClip animationClip = Resources.Load("Models/Enemy/RaidBattle/Animations/" + text) as AnimationClip;
			if (animationClip != null)
			{
				this.model.animation.AddClip(animationClip, text);
			}
		}
	}

	/// <summary>
	/// Switches to the clip at once, with no blending, then starts any effect tied to that type;
	/// only Appear has one.
	/// </summary>
	public void PlayAnimation(RaidEnemy.AnimationType type)
	{
		this.model.animation.Play(this.GetAnimationName(type));
		this.PlayAnimationEffect(type);
	}

	public void PlayAnimationEffect(RaidEnemy.AnimationType type)
	{
		RaidEnemy.AnimationType animationType = type;
		if (animationType == RaidEnemy.AnimationType.Appear)
		{
			this.PlayAppearEffect();
		}
	}

	private void PlayAppearEffect()
	{
		base.StartCoroutine("_PlayAppearEffect");
	}

	/// <summary>
	/// The roar effect is parented to locator_bless and stays hidden until the Appear clip passes
	/// 33.5% of its length. It is shown until 80% and then destroyed. Progress is read from the
	/// Appear AnimationState every frame, so the timing follows that clip's playback.
	/// </summary>
	private IEnumerator _PlayAppearEffect()
	{
		GameObject obj = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/eff_enemy_roar")) as GameObject;
		obj.transform.parent = this.locatorBless;
        Utils.InitTransform(obj.transform);
		AnimationState state = this.model.animation[this.GetAnimationName(RaidEnemy.AnimationType.Appear)];
		obj.SetActive(false);
		while (state.normalizedTime < 0.335f)
		{
			yield return null;
		}
		obj.SetActive(true);
		while (state.normalizedTime < 0.8f)
		{
			yield return null;
		}
		UnityEngine.Object.Destroy(obj);
	}

	/// <summary>
	/// Overload without a target object. Passing null makes the effect coroutines place effects
	/// from targetCard's screen position, or at fixed fallback points.
	/// </summary>
	public void PlayAttackAnimation(RaidEnemy.AttackType attackType, Character targetCard, Action damageTiming)
	{
		this.m_targetCard = targetCard;
		this.PlayAttackAnimation(null, attackType, targetCard, damageTiming);
	}

	/// <summary>
	/// Resolves the attack clip from the dragon's size and whether the attack is Single or All.
	/// Small uses Crow for both, Medium uses BreathThunder or StormThunder, and Large uses Crow or
	/// StormLight; None keeps the Crow default. The callback is stored before PlayAttackEffect,
	/// which may invoke it synchronously.
	/// </summary>
	public void PlayAttackAnimation(GameObject target, RaidEnemy.AttackType attackType, Character targetCard, Action damageTiming)
	{
		this.m_targetCard = targetCard;
		this.attackDamageTimingCallback = damageTiming;
		RaidEnemy.AttackAnimType attackAnimType = RaidEnemy.AttackAnimType.Crow;
		switch (this.dragonType)
		{
		case RaidEnemy.DragonType.Small:
			if (attackType == RaidEnemy.AttackType.Single)
			{
				attackAnimType = RaidEnemy.AttackAnimType.Crow;
			}
			else
			{
				attackAnimType = RaidEnemy.AttackAnimType.Crow;
			}
			break;
		case RaidEnemy.DragonType.Medium:
			if (attackType == RaidEnemy.AttackType.Single)
			{
				attackAnimType = RaidEnemy.AttackAnimType.BreathThunder;
			}
			else
			{
				attackAnimType = RaidEnemy.AttackAnimType.StormThunder;
			}
			break;
		case RaidEnemy.DragonType.Large:
			if (attackType == RaidEnemy.AttackType.Single)
			{
				attackAnimType = RaidEnemy.AttackAnimType.Crow;
			}
			else
			{
				attackAnimType = RaidEnemy.AttackAnimType.StormLight;
			}
			break;
		}
		this.PlayAttackEffect(target, attackAnimType);
	}

	/// <summary>
	/// Each handled type starts a coroutine that plays its clip and later fires the callback. Any
	/// other type (Tail) has no effect and calls the callback immediately, so the callback must be
	/// non-null in that case.
	/// </summary>
	private void PlayAttackEffect(GameObject target, RaidEnemy.AttackAnimType type)
	{
		switch (type)
		{
		case RaidEnemy.AttackAnimType.Crow:
			base.StartCoroutine(this._PlayAttackEffectCrow(target));
			break;
		case RaidEnemy.AttackAnimType.BreathThunder:
			base.StartCoroutine(this._PlayAttackEffectBreath(target));
			break;
		case RaidEnemy.AttackAnimType.StormLight:
			base.StartCoroutine(this._PlayAttackEffectStormLight(target));
			break;
		case RaidEnemy.AttackAnimType.StormThunder:
			base.StartCoroutine(this._PlayAttackEffectStormThunder(target));
			break;
		default:
			this.attackDamageTimingCallback();
			this.attackDamageTimingCallback = null;
			break;
		}
	}

	/// <summary>
	/// Crow attack: crossfades to the crow clip and keeps the elemental crow hidden until 38% of
	/// the clip. Damage fires at 45%, and the crow is destroyed one second later.
	/// </summary>
	private IEnumerator _PlayAttackEffectCrow(GameObject target)
	{
		string animName = this.attackAnimNames[3];
		this.model.animation.CrossFade(animName);
		string path = string.Empty;
		switch (this.attr)
		{
		case 0:
		default:
			path = "Prefabs/Battle/RaidBattle/eff_enemy_crow_fire";
			break;
		case 1:
			path = "Prefabs/Battle/RaidBattle/eff_enemy_crow_water";
			break;
		}
		GameObject crow = UnityEngine.Object.Instantiate(Resources.Load(path)) as GameObject;
		if (target != null)
		{
			crow.transform.parent = target.transform;
            Utils.InitTransform(crow.transform);
		}
		else
		{
	        Utils.InitTransform(crow.transform);
			if (this.m_targetCard != null)
			{
				// Projects the card's localPosition through the UI camera to screen pixels and
				// sets the depth to 5 units. The battle camera then unprojects that point, so the
				// crow sits 5 units in front of the battle camera at the card's screen spot; y is
				// then pinned to -0.5.
				Vector3 cardPos = this.m_UICamera.WorldToScreenPoint(this.m_targetCard.transform.localPosition);
				cardPos.z = 5f;
				Vector3 crowBasePos = this.m_BattleCamera.ScreenToWorldPoint(cardPos);
				crowBasePos.y = -0.5f;
				crow.transform.position = crowBasePos;
			}
			else
			{
				// Fallback used when neither a target object nor a target card is given.
				crow.transform.position = new Vector3(1f, -1.5f, -5f);
			}
			// Turns the crow 180 degrees about Y only in the untargeted branch; the parented
			// branch keeps the orientation set by InitTransform.
			crow.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
		}
		crow.SetActive(false);
		AnimationState state = this.model.animation[animName];
		while (state.normalizedTime < 0.38f)
		{
			yield return null;
		}
		crow.SetActive(true);
		while (state.normalizedTime < 0.45f)
		{
			yield return null;
		}
		if (this.attackDamageTimingCallback != null)
		{
			this.attackDamageTimingCallback();
			this.attackDamageTimingCallback = null;
		}
		yield return new WaitForSeconds(1f);
		UnityEngine.Object.Destroy(crow);
		yield break;
	}

	/// <summary>
	/// Breath attack, staged on the clip's normalizedTime: the charge appears at 10% and the ball
	/// at locator_bless at 20%. At 40% the ball flies to the target. Damage fires from
	/// OnCompleteAttackEffectBreath rather than here, and the charge is removed 2.5 seconds after
	/// launch.
	/// </summary>
	private IEnumerator _PlayAttackEffectBreath(GameObject target)
	{
		string animName = this.attackAnimNames[4];
		this.model.animation.CrossFade(animName);
		GameObject ball = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/eff_enemy_breath_thunder")) as GameObject;
		GameObject charge = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/eff_enemy_breath_thunder_charge")) as GameObject;
		AnimationState state = this.model.animation[animName];
		// Default target point. A target card instead gives depth 4 and y of -3, unlike the crow's
		// 5 and -0.5.
		Vector3 targetPos = new Vector3(0f, 0.3f, -5f);
		if (target != null)
		{
			targetPos = target.transform.position;
		}
		else if (this.m_targetCard != null)
		{
			Vector3 cardPos = this.m_UICamera.WorldToScreenPoint(this.m_targetCard.transform.localPosition);
			cardPos.z = 4f;
			targetPos = this.m_BattleCamera.ScreenToWorldPoint(cardPos);
			targetPos.y = -3f;
		}
		ball.SetActive(false);
		ball.transform.parent = this.locatorBless;
        Utils.InitTransform(ball.transform);
		charge.SetActive(false);
		charge.transform.parent = this.model.transform;
        Utils.InitTransform(charge.transform);
		while (state.normalizedTime < 0.1f)
		{
			yield return null;
		}
		charge.SetActive(true);
		while (state.normalizedTime < 0.2f)
		{
			yield return null;
		}
		ball.SetActive(true);
		while (state.normalizedTime < 0.4f)
		{
			yield return null;
		}
		Vector3 startPos = this.locatorBless.position;
		// Splits the flight into thirds, with the two middle points lifted by twist; rotating
		// Vector3.up about Y keeps it vertical, so twist is (0, 0.5, 0). For example, start
		// (0,2,0) and target (0,0.3,-5) give div (0,-0.567,-1.667) and the path (0,2,0),
		// (0,1.933,-1.667), (0,1.367,-3.333), (0,0.3,-5).
		Vector3 div = (targetPos - startPos) / 3f;
		Vector3 twist = Quaternion.Euler(0f, 90f + UnityEngine.Random.Range(0f, 15f), 0f) * (Vector3.up * 0.5f);
		Vector3[] path = new Vector3[]
		{
			startPos,
			startPos + div + twist,
			startPos + div * 2f + twist,
			targetPos
		};
		ball.SetActive(true);
		ball.transform.position = startPos;
		// iTween moves the ball along the path in 0.25 s, then calls OnCompleteAttackEffectBreath
		// on this object with the ball as the argument.
		iTween.MoveTo(ball, iTween.Hash(new object[]
		{
			"path",
			path,
			"movetopath",
			true,
			"time",
			0.25f,
			"easetype",
			iTween.EaseType.easeInOutQuad,
			"oncomplete",
			"OnCompleteAttackEffectBreath",
			"oncompletetarget",
			base.gameObject,
			"oncompleteparams",
			ball
		}));
		yield return new WaitForSeconds(2.5f);
		UnityEngine.Object.Destroy(charge);
		yield break;
	}

	/// <summary>
	/// Runs when the flight ends: spawns the hit effect at the ball's final position and destroys
	/// the ball. It schedules the hit effect's removal after 2.5 seconds and fires the stored
	/// damage callback once.
	/// </summary>
	private void OnCompleteAttackEffectBreath(GameObject ball)
	{
		GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/eff_enemy_breath_thunder_hit")) as GameObject;
        Utils.InitTransform(gameObject.transform);
		gameObject.transform.position = ball.transform.position;
		UnityEngine.Object.Destroy(ball);
		UnityEngine.Object.Destroy(gameObject, 2.5f);
		if (this.attackDamageTimingCallback != null)
		{
			this.attackDamageTimingCallback();
			this.attackDamageTimingCallback = null;
		}
	}

	/// <summary>
	/// Storm-light attack: the charge effect on the model appears at 30% of the clip and the damage
	/// callback fires at 70%. The charge is removed 2.5 seconds after that.
	/// </summary>
	private IEnumerator _PlayAttackEffectStormLight(GameObject target)
	{
		string animName = this.attackAnimNames[2];
		this.model.animation.CrossFade(animName);
		GameObject charge = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/eff_enemy_storm_light_charge")) as GameObject;
		charge.transform.parent = this.model.transform;
        Utils.InitTransform(charge.transform);
		AnimationState state = this.model.animation[animName];
		charge.SetActive(false);
		while (state.normalizedTime < 0.3f)
		{
			yield return null;
		}
		charge.SetActive(true);
		while (state.normalizedTime < 0.7f)
		{
			yield return null;
		}
		if (this.attackDamageTimingCallback != null)
		{
			this.attackDamageTimingCallback();
			this.attackDamageTimingCallback = null;
		}
		yield return new WaitForSeconds(2.5f);
		UnityEngine.Object.Destroy(charge);
		yield break;
	}

	/// <summary>
	/// Storm-thunder attack: the charge appears at 30%. At 47% a hit effect is spawned at the
	/// target, or at the world origin when there is none. Damage fires at 55%, and both objects are
	/// removed 2.5 seconds later.
	/// </summary>
	private IEnumerator _PlayAttackEffectStormThunder(GameObject target)
	{
		string animName = this.attackAnimNames[1];
		this.model.animation.CrossFade(animName);
		GameObject charge = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/eff_enemy_storm_thunder_charge")) as GameObject;
		charge.transform.parent = this.model.transform;
        Utils.InitTransform(charge.transform);
		AnimationState state = this.model.animation[animName];
		charge.SetActive(false);
		while (state.normalizedTime < 0.3f)
		{
			yield return null;
		}
		charge.SetActive(true);
		while (state.normalizedTime < 0.47f)
		{
			yield return null;
		}
		GameObject hitEffect = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/eff_enemy_storm_thunder_hit")) as GameObject;
        Utils.InitTransform(hitEffect.transform);
		if (target != null)
		{
			hitEffect.transform.position = target.transform.position;
		}
		else
		{
			hitEffect.transform.position = Vector3.zero;
		}
		while (state.normalizedTime < 0.55f)
		{
			yield return null;
		}
		if (this.attackDamageTimingCallback != null)
		{
			this.attackDamageTimingCallback();
			this.attackDamageTimingCallback = null;
		}
		yield return new WaitForSeconds(2.5f);
		UnityEngine.Object.Destroy(charge);
		UnityEngine.Object.Destroy(hitEffect);
		yield break;
	}

	public bool IsPlaying(RaidEnemy.AnimationType type)
	{
		return this.model.animation.IsPlaying(this.GetAnimationName(type));
	}

	/// <summary>
	/// Blends into the clip instead of cutting to it, then starts the type's effect the same way
	/// PlayAnimation does.
	/// </summary>
	public void CrossFade(RaidEnemy.AnimationType type)
	{
		this.model.animation.CrossFade(this.GetAnimationName(type));
		this.PlayAnimationEffect(type);
	}

	/// <summary>
	/// Maps the enum value straight to an index; for example, Attack (4) returns whatever
	/// SetAnimations stored in slot 4.
	/// </summary>
	private string GetAnimationName(RaidEnemy.AnimationType type)
	{
		return this.animationNames[(int)type];
	}

	/// <summary>
	/// Only Poison has an effect. Other buff types, or a prefab that fails to load, return without
	/// creating anything.
	/// </summary>
	public void PlayBuffEffect(Enemy.BuffType type)
	{
		UnityEngine.Object @object = null;
		Enemy.BuffType buffType = type;
		if (buffType == Enemy.BuffType.Poison)
		{
			@object = Resources.Load("Prefabs/Battle/Effect/enemy/eff_enemy_poison");
		}
		else
		{
			return;
		}
		if (@object == null)
		{
			return;
		}
		GameObject gameObject = UnityEngine.Object.Instantiate(@object) as GameObject;
		if (gameObject == null)
		{
			return;
		}
		gameObject.transform.parent = this.locatorStatus;
        Utils.InitTransform(gameObject.transform);
	}

	public void PlayDeathAnimation(Enemy enemy, Action finishCallback)
	{
		base.StartCoroutine(this._PlayDeathAnimation(enemy, finishCallback));
	}

	/// <summary>
	/// Plays the death clip and removes any stun marker, then waits until 90% of the clip. It
	/// spawns the death effect and attaches treasure, then after 0.45 s switches the mesh and
	/// shadow to the Custom/RaidDeath shader and tweens their _Color over 1 s. finishCallback runs
	/// 2 s after the tweens start.
	/// </summary>
	private IEnumerator _PlayDeathAnimation(Enemy enemy, Action finishCallback)
	{
		UnityEngine.Object prefab = Resources.Load("Prefabs/Battle/RaidBattle/eff_enemy_death");
		this.PlayAnimation(RaidEnemy.AnimationType.Death);
		if (this.m_stunEffectObj != null)
		{
			this.m_stunEffectObj.SetActive(false);
			UnityEngine.Object.Destroy(this.m_stunEffectObj);
			this.m_stunEffectObj = null;
		}
		AnimationState state = this.model.animation[this.GetAnimationName(RaidEnemy.AnimationType.Death)];
		while (state.normalizedTime < 0.9f)
		{
			yield return null;
		}
		GameObject obj = UnityEngine.Object.Instantiate(prefab) as GameObject;
		obj.transform.parent = base.transform;
        Utils.InitTransform(obj.transform);
		EL_Singleton<EnemyManager>.GetInstance().AttachTreasure(enemy);
		yield return new WaitForSeconds(0.45f);
		// Only the first SkinnedMeshRenderer found under this object is faded.
		SkinnedMeshRenderer smr = base.GetComponentInChildren<SkinnedMeshRenderer>();
		smr.material.shader = Shader.Find("Custom/RaidDeath");
		// The mesh tweens from transparent black to opaque white, while the shadow goes from
		// opaque black to transparent white; what these colors look like depends on the
		// Custom/RaidDeath shader.
		smr.material.color = new Color(0f, 0f, 0f, 0f);
		iTween.ColorTo(smr.gameObject, iTween.Hash(new object[]
		{
			"color",
			new Color(1f, 1f, 1f, 1f),
			"time",
			1f,
			"namedcolorvalue",
			"_Color"
		}));
		m_shadowObj.renderer.material.shader = Shader.Find("Custom/RaidDeath");
		m_shadowObj.renderer.material.color = new Color(0f, 0f, 0f, 1f);
		iTween.ColorTo(m_shadowObj, iTween.Hash(new object[]
		{
			"color",
			new Color(1f, 1f, 1f, 0f),
			"time",
			1f,
			"namedcolorvalue",
			"_Color"
		}));
		yield return new WaitForSeconds(2f);
		// Called without a null check, so callers must pass a callback.
		finishCallback();
		yield break;
	}

	/// <summary>
	/// Reuses the stun marker if one exists. Otherwise it creates one under the root at local
	/// height 6, with identity rotation and unit scale.
	/// </summary>
	public void PlayStunAnimation()
	{
		this.PlayAnimation(RaidEnemy.AnimationType.Stun);
		if (this.m_stunEffectObj != null)
		{
			this.m_stunEffectObj.SetActive(true);
		}
		else
		{
			UnityEngine.Object @object = Resources.Load("Prefabs/Battle/RaidBattle/eff_enemy_status_stun");
			this.m_stunEffectObj = (UnityEngine.Object.Instantiate(@object) as GameObject);
			this.m_stunEffectObj.transform.parent = base.transform;
			this.m_stunEffectObj.transform.localPosition = new Vector3(0f, 6f, 0f);
			this.m_stunEffectObj.transform.localRotation = Quaternion.identity;
			this.m_stunEffectObj.transform.localScale = Vector3.one;
		}
	}

	/// <summary>
	/// Crossfades back to Idle and hides the stun marker without destroying it, so the next stun
	/// can reuse it.
	/// </summary>
	public void PlayStunEndAnimation()
	{
		this.CrossFade(RaidEnemy.AnimationType.Idle);
		if (this.m_stunEffectObj != null)
		{
			this.m_stunEffectObj.SetActive(false);
		}
	}

	/// <summary>
	/// Each call adds another angry effect under locator_status; nothing in this class removes
	/// them.
	/// </summary>
	public void AddAngryEffect()
	{
		GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/eff_enemy_status_angry")) as GameObject;
		gameObject.transform.parent = this.locatorStatus;
        Utils.InitTransform(gameObject.transform);
	}
}
