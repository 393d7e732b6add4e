/*
 * Animates one raid party member's avatar, driven by queued commands. Initialize places the
 * avatar, starts the slide-in and launches three coroutines: the command loop, the
 * attack-animation fallback and the delayed name display. Each public Request method except
 * RequestEmotion adds a UserCommand to a queue. updateAction takes one command only while the
 * state is IDLE and hands it to ActDecision, whose private methods set a state and often start an
 * effect coroutine. That coroutine, or an attack ball's callback, sets an end flag that the loop
 * polls to return to IDLE. Logout clears m_isAlive, which ends the loop, and destroys the object
 * after it slides away.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

public class RaidBattleUserCtrl : MonoBehaviour{
	// Object Path.
	// "ch_mo_wait" > idle
	// "ch_mo_attack" > attack
	// "ch_mo_damage" > damage
	// "ch_mo_death" > dying
	// "ch_mo_continue" > continue
	// "ch_mo_escape" > escape_from_map
	// "ch_mo_reborn" > dead
	// "ch_mo_spskill" > panel change

	// トップメニューで、ログインボーナスで使っているものからもってくる.
	// ここでは 着せ替えシステムは使われていないので、変なコォディネイトをすることや
	// 分岐はしていません
	[SerializeField] private GameObject m_iconRoot = null;

	// 子のオブジェクトとつなぐための者
	[SerializeField] private GameObject m_model = null;

	// 影生成用 上と同様 製作用に使われていたものを手動で持ってきただけです
	[SerializeField] private GameObject m_shadowCastNode = null;
	private GameObject m_shadowObj = null;

	// 武器用
	[SerializeField] private GameObject m_weaponRoot = null;

	// 名前用
	[SerializeField] private GameObject m_name = null;
	[SerializeField] private TextMesh m_nameText = null;
	[SerializeField] private GameObject m_nameArrow = null;
	
	[SerializeField] private RaidEmo m_emoIcon = null;

	/// <summary>
	/// One queued request; m_atkData is filled only for Attack commands.
	/// </summary>
	private class UserCommand
	{
		public enum Type
		{
			Login,
			Logout,
			Attack,
			Die,
			Resurrect,
			CoopStart,
			CoopComplete,
			SS_PanelChange,
			Max,
		}
		public Type m_type;
		public AttackData m_atkData = null;
		public int m_leaderAttr;
		/// <summary>
		/// damages holds the request's own list only when isCollect is true, otherwise it stays the
		/// empty list created here.
		/// </summary>
		public class AttackData
		{
			public bool isCollect = false;
			public List<RaidDamageInfo> damages = new List<RaidDamageInfo>();
		}
	}

	/// <summary>
	/// Commands leave the queue only in IDLE, so LOGIN, set by Initialize, holds every request
	/// until OnLoginComplete runs.
	/// </summary>
	private RaidBattleUserCtrl.State m_state = State.IDLE;
	/// <summary>
	/// Damage list of the attack now playing; attackEnemy reads it after its one-second wind-up.
	/// </summary>
	private class AttackData
	{
		public List<RaidDamageInfo> damage = null;
	}


	private enum AnimType
	{
		IDLE = 0,
		ATTACK,
		DAMAGE,
		DIE,
		CONTINUE,
		ESCAPE,
		REBORN,
		ESCAPE2,	//使わないかも.
		SPECIAL_SKILL,

		MAX,
	};

	private enum State
	{
		IDLE = 0,
		LOGIN,
		LOGOUT,
		ATTACK,
		INCOLLECT,
		DIE,
		RESURRECT,
		COOP_START,
		COOP_COMPLETE,
		SS_PANEL_CHANGE,

		MAX,
	};

	/// <summary>
	/// Target local height for the rising name; Initialize may raise it to 2.1 for some seats, and
	/// OnCompleteNameIn puts it back to 1.62, so only the first showing uses the raised height.
	/// </summary>
	float m_nameObjectYPos = 1.62f;

	/// <summary>
	/// Drained one command at a time, so each request waits until the previous action has returned
	/// the state to IDLE.
	/// </summary>
	private Queue<UserCommand> m_commandQue = new Queue<UserCommand>();
	private AttackData m_atkData = new AttackData();
	/// <summary>
	/// Called once per damage entry as each attack ball reports its hit.
	/// </summary>
	private Action<RaidDamageInfo> m_action = null;
	/// <summary>
	/// Called directly for a non-collect attack, so it must be non-null.
	/// </summary>
	private Action m_incorrect = null;
	/// <summary>
	/// Stored by RequestLogout and RequestResurrection; each is called at most once, then cleared,
	/// and a later request replaces one that has not run yet.
	/// </summary>
	private Action m_logoutAction = null;
	private Action m_resurrectComplete = null;

	private long m_memberID = 0;
	private int m_localID = 0;
	private long m_loginTime;
	/// <summary>
	/// Loop condition of updateAction; Logout clears it so the command loop stops after its current
	/// frame.
	/// </summary>
	private bool m_isAlive = false;
	/// <summary>
	/// Cleared at the start of every attack; set by the last ball's callback or by UndispIncorrect.
	/// ATTACK, INCOLLECT and attackEnemy all wait on it.
	/// </summary>
	private bool m_isAttackEnd = false;
	private bool m_isResurrectEnd = false;
	private bool m_isPanelChangeEnd = false;

	private AnimType m_curAnim = AnimType.IDLE;
	private AnimType m_preAnim = AnimType.IDLE;
	/// <summary>
	/// Set only when the attack clip starts; CheckAnimationState then falls back to the wait clip
	/// once nothing is playing.
	/// </summary>
	private bool m_isCheckAnimFinished = false;

	/// <summary>
	/// Blocks a second showName until the fade-out started by OnCompleteNameIn has finished.
	/// </summary>
	private bool m_showingName = false;

	/// <summary>
	/// Gets the member I.
	/// </summary>
	/// <returns>The member I.</returns>
	public long GetMemberID()
	{
		return m_memberID;
	}

	/// <summary>
	/// Gets the local identifier.
	/// </summary>
	/// <returns>The local identifier.</returns>
	public int GetLocalID()
	{
		return m_localID;
	}

	/// <summary>
	/// Gets the login time.
	/// </summary>
	/// <returns>The login time.</returns>
	public long GetLoginTime()
	{
		return m_loginTime;
	}
	
	/// <summary>
	/// Call once after instantiating the avatar; memberNum only decides whether the name rises to
	/// the higher position.
	/// </summary>
	public void Initialize(long memberID, int localID, long time, Vector3 pos, int memberNum, Quaternion quat, Action<RaidDamageInfo> _act, Action _incorrect)
	{
		// トランスフォームを設定
		base.transform.localPosition = pos;
		base.transform.localRotation = quat;
		m_state = State.IDLE;
		m_memberID	= memberID;
		m_localID	= localID;
		m_loginTime = time;
		m_action = _act;
		m_incorrect = _incorrect;
		m_isAlive = true;

		// The shadow is created only when a cast node is assigned; Update then moves it to that
		// node every frame.
		if (null != m_shadowCastNode)
		{
			// なんだかわからないけど、影を作る時の大小をスケール判定で判断しているようだ・・・・
			m_shadowObj = (GameObject)Instantiate(Resources.Load("Prefabs/LoginBonus/Shadow"));
			m_shadowObj.transform.parent = m_model.transform;
			m_shadowObj.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
			m_shadowObj.transform.localRotation = Quaternion.Euler(90, 0, 0);
			m_shadowObj.transform.localScale = new Vector3(0.0005f, 0.0005f, 0.0005f);
		}

		Login();

		// 名前.
		m_nameText.text = EL_Singleton<RaidManager>.GetInstance().GetMemberName(memberID);
		m_name.SetActive(false);

		// 名前表示位置を設定する.
		Vector3 namePos = new Vector3(0, 1.02f, 0);
		// Exact float match, so only seats at exactly ±2.97 get the side offset. For example,
		// pos.x 2.97 gives name x 0.35, arrow x 0.2, and a raised height when memberNum is at
		// least 3; the left seat needs at least 4. Any other x keeps the name centred.
		if (pos.x == 2.97f)
		{
			namePos.x = 0.35f;
			Vector3 arrowPos = m_nameArrow.transform.localPosition;
			arrowPos.x = 0.2f;
			m_nameArrow.transform.localPosition = arrowPos;
			if (memberNum >= 3)
			{
				m_nameObjectYPos = 2.1f;
			}
		}
		else if (pos.x == -2.97f)
		{
			namePos.x = -0.35f;
			Vector3 arrowPos = m_nameArrow.transform.localPosition;
			arrowPos.x = -0.2f;
			m_nameArrow.transform.localPosition = arrowPos;

			if (memberNum >= 4)
			{
				m_nameObjectYPos = 2.1f;
			}
		}
		m_name.transform.localPosition	= namePos;

		// Started after Login, so the first pass of updateAction sees LOGIN, matches no case and
		// just yields.
		StartCoroutine("updateAction");
		StartCoroutine("CheckAnimationState");
		StartCoroutine("showNameCoroutine");
	}

	/// <summary>
	/// Update.
	/// </summary>
	private void Update()
	{
		if (null != m_shadowObj)
		{
			// Only position is copied; the rotation and tiny scale set in Initialize stay as they
			// are.
			m_shadowObj.transform.position = m_shadowCastNode.transform.position;
		}

		if (null != m_nameText)
		{
			// Aligning the name with the camera's forward keeps the text flat to the screen from
			// any angle.
			m_name.transform.forward = EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.forward;
		}
	}

	/// <summary>
	/// Sets the BB.
	/// </summary>
	/// <param name="obj">Object.</param>
	private void SetBB(GameObject obj)
	{
		Camera c = EL_Singleton<GameManager>.GetInstance().BattleCamera;
		// Points the object's forward axis from the object toward the camera.
		obj.transform.rotation = Quaternion.LookRotation(c.transform.position - obj.transform.position);
	}

	private IEnumerator showNameCoroutine()
	{
		// The name first appears four seconds after Initialize.
		yield return new WaitForSeconds(4.0f);
		this.showName();
	}

	/// <summary>
	/// Fades the name in and lifts it from 1.02 to m_nameObjectYPos over 0.2 seconds;
	/// OnCompleteNameIn then takes over.
	/// </summary>
	public void showName()
	{
		if (m_showingName)
		{
			return;
		}

		m_name.SetActive(true);
		m_showingName = true;

		iTween.FadeTo(m_name, iTween.Hash("alpha", 1.0f, "time", 0.2f));
		iTween.MoveTo(m_name, iTween.Hash("y", m_nameObjectYPos, 
		                                  "islocal", true, 
		                                  "time", 0.2f, 
		                                  "easetype", iTween.EaseType.linear,
		                                  "oncomplete", "OnCompleteNameIn",
		                                  "oncompletetarget", this.gameObject));
	}

	/// <summary>
	/// After a three-second hold the name fades out over 0.1 seconds and drops back to 1.02, and
	/// OnCompleteNameOut hides it.
	/// </summary>
	private void OnCompleteNameIn()
	{
		m_nameObjectYPos = 1.62f;

		float delay = 3.0f;
		iTween.FadeTo(m_name, iTween.Hash("alpha", 0.0f, 
		                                  "delay", delay, 
		                                  "time", 0.1f));

		iTween.MoveTo(m_name, iTween.Hash("y", 1.02f, 
		                                  "islocal", true, 
		                                  "time", 0.2f, 
		                                  "delay", delay,
		                                  "easetype", iTween.EaseType.linear,
		                                  "oncomplete", "OnCompleteNameOut",
		                                  "oncompletetarget", this.gameObject));
	}

	private void OnCompleteNameOut()
	{
		m_name.SetActive(false);
		m_showingName = false;
	}

	/// <summary>
	/// Requests the login.
	/// </summary>
	public void RequestLogin()
	{
		// ActDecision takes no action for Login, so this command only passes through the queue.
		UserCommand cmd = new UserCommand();
		cmd.m_type = UserCommand.Type.Login;
		m_commandQue.Enqueue(cmd);
	}

	/// <summary>
	/// Requests the logout.
	/// </summary>
	public void RequestLogout(Action _logout)
	{
		// The callback is kept on the component, not in the command.
		m_logoutAction = _logout;
		UserCommand cmd = new UserCommand();
		cmd.m_type = UserCommand.Type.Logout;
		m_commandQue.Enqueue(cmd);
	}

	/// <summary>
	/// Requests the attack.
	/// </summary>
	/// <param name="atkData">Atk data.</param>
	public void RequestAttack(RaidBattleQueue.CommandDataAttack atkData)
	{
		UserCommand cmd = new UserCommand();
		cmd.m_type = UserCommand.Type.Attack;
		cmd.m_atkData = new UserCommand.AttackData();
		cmd.m_atkData.isCollect = atkData.isCollect;
		// Only a collect attack carries damage entries; the list is shared, not copied.
		if (cmd.m_atkData.isCollect )
		{
			cmd.m_atkData.damages = atkData.damage;
		}
		m_commandQue.Enqueue(cmd);
	}

	/// <summary>
	/// Requests the die.
	/// </summary>
	public void RequestDie()
	{
		UserCommand cmd = new UserCommand();
		cmd.m_type = UserCommand.Type.Die;
		m_commandQue.Enqueue(cmd);
	}
	
	/// <summary>
	/// Requests the resurrection.
	/// </summary>
	/// <param name="_complete">Complete.</param>
	public void RequestResurrection(Action _complete)
	{
		UserCommand cmd = new UserCommand();
		cmd.m_type = UserCommand.Type.Resurrect;
		m_resurrectComplete = _complete;
		m_commandQue.Enqueue(cmd);
	}

	/// <summary>
	/// Requests the coop start.
	/// </summary>
	public void RequestCoopStart()
	{
		UserCommand cmd = new UserCommand();
		cmd.m_type = UserCommand.Type.CoopStart;
		m_commandQue.Enqueue(cmd);
	}
	
	/// <summary>
	/// Requests the coop complete.
	/// </summary>
	public void RequestCoopComplete()
	{
		UserCommand cmd = new UserCommand();
		cmd.m_type = UserCommand.Type.CoopComplete;
		m_commandQue.Enqueue(cmd);
	}

	/// <summary>
	/// Requests the emotion.
	/// </summary>
	/// <param name="_type">Type.</param>
	public void RequestEmotion(RaidShoutData.Type _type)
	{
		// Emotions bypass the queue and show at once, even mid-action; the completion callback
		// hides the icon again.
		m_emoIcon.gameObject.SetActive(true);
		m_emoIcon.Initialize(_type, true, ()=>{
			m_emoIcon.gameObject.SetActive(false);
		} );

	}

	/// <summary>
	/// クエストによる変化.
	/// </summary>
	/// <param name="_attr">Attr.</param>
	public void RequestPanelChange(int _attr)
	{
		// 属性変化.
		UserCommand cmd = new UserCommand();
		cmd.m_type = UserCommand.Type.SS_PanelChange;
		cmd.m_leaderAttr = _attr;
		m_commandQue.Enqueue(cmd);
	}

/// 以下 プライベートメソッド

	/// <summary>
	/// Login this instance.
	/// </summary>
	private void Login()
	{
		m_state = State.LOGIN;
		// The avatar starts 60 units back on z and slides in over 1.5 seconds; OnLoginComplete
		// then sets IDLE so the queue starts draining.
		this.transform.localPosition = this.transform.localPosition + new Vector3(0, 0, -60);
		iTween.MoveTo(this.gameObject, iTween.Hash("z", 
		                                           base.transform.position.z+60, 
		                                           "islocal", true, "time", 1.5f, 
		                                           "easetype", iTween.EaseType.easeOutQuad,
		                                           "oncomplete", "OnLoginComplete",
		                                           "oncompletetarget", this.gameObject));
	}

	/// <summary>
	/// Logout this instance.
	/// </summary>
	private void Logout()
	{
		m_state = State.LOGOUT;
		// Clearing this ends updateAction, so later queued commands are never run.
		m_isAlive = false;
		PlayAnimation( AnimType.ESCAPE );
		iTween.MoveTo(this.gameObject, iTween.Hash("z", 
		                                           base.transform.localPosition.z-60, 
		                                           "islocal", true, "time", 1.5f,
		                                           "easetype", iTween.EaseType.easeInQuad,
		                                           "oncomplete", "OnLogoutComplete",
		                                           "oncompletetarget", this.gameObject));
	}

	/// <summary>
	/// Raises the login complete event.
	/// </summary>
	private void OnLoginComplete()
	{
		m_state = State.IDLE;
	}

	/// <summary>
	/// Raises the logout complete event.
	/// </summary>
	private void OnLogoutComplete()
	{
		// The callback runs before Destroy, so the caller still sees this object.
		if( null != m_logoutAction )
		{
			m_logoutAction();
			m_logoutAction = null;
		}

		Destroy(this.gameObject);
	}

	/// <summary>
	/// Attack the specified atkData.
	/// </summary>
	/// <param name="atkData">Atk data.</param>
	private void Attack(UserCommand.AttackData atkData)
	{
		// Reset before branching, so ATTACK or INCOLLECT waits for this attack and not an earlier
		// one.
		m_isAttackEnd = false;
		if (atkData.isCollect)
		{
			if (null == m_atkData.damage)
			{
				m_atkData.damage = new List<RaidDamageInfo>();
			}
			m_atkData.damage.Clear();
			// The request's list replaces the stored list; attackEnemy reads this field.
			m_atkData.damage = atkData.damages;
			m_state = State.ATTACK;
			StartCoroutine("attackEnemy");
		}
		else
		{
			// インコレクト.
			m_state = State.INCOLLECT;
			m_incorrect();
			// INCOLLECT therefore lasts about two seconds before UndispIncorrect lets the loop
			// return to IDLE.
			StartCoroutine("UndispIncorrect", 2.0f);
		}
	}

	/// <summary>
	/// Die this instance.
	/// </summary>
	private void Die()
	{
		// The DIE case in updateAction waits for the death clip to stop, then switches to the
		// continue loop and IDLE.
		PlayAnimation( AnimType.DIE );
		m_state = State.DIE;
	}

	/// <summary>
	/// Resurrection this instance.
	/// </summary>
	private void Resurrection()
	{
		// REBORN replaces CONTINUE as the current animation, which lets ResurrectAction's later
		// IDLE request actually play the wait clip.
		PlayAnimation( AnimType.REBORN );
		m_isResurrectEnd = false;
		StartCoroutine("ResurrectAction");
		m_state = State.RESURRECT;
	}

	/// <summary>
	/// Coops the start.
	/// </summary>
	private void CoopStart()
	{
		m_state = State.COOP_START;
	}

	/// <summary>
	/// Coops the complete.
	/// </summary>
	private void CoopComplete()
	{
		m_state = State.COOP_COMPLETE;
	}

	/// <summary>
	/// Panels the change.
	/// </summary>
	private void PanelChange()
	{
		PlayAnimation( AnimType.SPECIAL_SKILL );
		m_isPanelChangeEnd = false;
		StartCoroutine("PanelChangeAction");
		m_state = State.SS_PANEL_CHANGE;
	}

	/// <summary>
	/// Updates the action.
	/// </summary>
	/// <returns>The action.</returns>
	private IEnumerator updateAction()
	{
		// Runs once per frame until Logout; the state decides whether a command is taken or an end
		// flag is polled.
		while (m_isAlive)
		{
			switch (m_state)
			{
			case State.IDLE:
				// PlayAnimation skips the call if IDLE is already the current animation, and also
				// while CONTINUE is playing. Calling it every frame here therefore doesn't restart
				// the wait loop.
				PlayAnimation( AnimType.IDLE );
				if (m_commandQue.Count > 0)
				{
					UserCommand command = m_commandQue.Dequeue();
					ActDecision(command);
				}
				break;
				
			case State.ATTACK:
				if (m_isAttackEnd)
				{
					m_state = State.IDLE;
				}
				break;
				
			case State.INCOLLECT:
				if (m_isAttackEnd)
				{
					m_state = State.IDLE;
				}
				break;
				
			case State.DIE:
				// Polls the death clip by name; IDLE is set in the same frame as the continue loop
				// starts.
				if (!m_model.animation.IsPlaying("ch_mo_death"))
				{
					// ループ再生.
					PlayAnimation( AnimType.CONTINUE );
					m_state = State.IDLE;
				}
				break;
				
			case State.RESURRECT:
				if (m_isResurrectEnd)
				{
					// The callback fires once, before the next command can be taken.
					if( null != m_resurrectComplete )
					{
						m_resurrectComplete();
						m_resurrectComplete=null;
					}
					m_state = State.IDLE;
				}
				break;

			case State.COOP_START:

				break;

			case State.COOP_COMPLETE:

				break;

			case State.SS_PANEL_CHANGE:
				{
					if (m_isPanelChangeEnd)
					{
						m_state = State.IDLE;
					}
					break;
				}
			}
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Attacks the enemy.
	/// </summary>
	/// <returns>The enemy.</returns>
	private IEnumerator attackEnemy()
	{
		// Plays the attack, waits one second, then spawns one ball per damage entry 0.2 seconds
		// apart, each flying along a four-point path to the first enemy. With an empty damage list
		// no ball is spawned, so the wait below ends only if something else sets m_isAttackEnd.
		PlayAnimation(AnimType.ATTACK);
		GameObject circle = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/eff_ch_magiccircle"));
		circle.transform.parent = this.m_iconRoot.transform;
		circle.transform.localPosition = Vector3.zero;
		circle.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
		circle.transform.localRotation = Quaternion.Euler(new Vector3(90.0f, 0.0f, 0.0f));

		yield return new WaitForSeconds(1.0f);

		int maxAtk = m_atkData.damage.Count;
		List<RaidAttackBall> ballList = new List<RaidAttackBall>();
		for (int i = 0; i < maxAtk; i++) 
		{
			RaidDamageInfo damageInfo = m_atkData.damage[i];
			RaidAttackBall attackObj = ( (GameObject)Instantiate( Resources.Load("Prefabs/Battle/RaidBattle/RaidAttackBall"))).GetComponent<RaidAttackBall>();
			float time = 0.2f;
			Vector3 startPos = m_iconRoot.gameObject.transform.position + Vector3.up*0.8f;
			Vector3 targetPos = EL_Singleton<EnemyManager>.GetInstance ().enemys [0].transform.position;
			// The two middle points sit one third and two thirds of the way to the target, both
			// shifted by twist; e.g. start (0,0,0) and target (0,0,3) give div (0,0,1).
			Vector3 div = (targetPos-startPos)/3.0f;
			Vector3 twist = Quaternion.Euler(0.0f, 90.0f+UnityEngine.Random.Range(0.0f, 15.0f), 0.0f) * (Vector3.up*0.5f);
			Vector3[] path = 
			{ 
				startPos, 
				startPos+div+twist, 
				startPos+div*2.0f+twist, 
				targetPos 
			};
			
			attackObj.GetLineRender().SetWidth(1.0f,1.0f);
			// An attribute of -1 becomes 0; any other value passes through, so 2 stays 2.
			int damageAttr = (m_atkData.damage[i].attr == -1) ? 0 : m_atkData.damage[i].attr;
			// Only the ball with the highest index is marked last, so only its callback ends the
			// attack.
			SetupAttackBall( attackObj, 
			                 damageAttr, 
			                 (i == maxAtk-1),
			                 path, time, 
			                 m_atkData.damage[i] );
			ballList.Add(attackObj);
			yield return new WaitForSeconds(time);
		}

		// Held open until the last ball's callback sets the end flag.
		while (!m_isAttackEnd)
		{
			yield return new WaitForEndOfFrame();
		}

		//タイムアタックが終わった後の最後の演出をしているタイミングでチェック
		EL_Singleton<QuizManager>.GetInstance().RaidCheckAngryModeTiming();
		Destroy(circle);
		foreach (RaidAttackBall attackObj in ballList)
		{
			attackObj.Cleanup();
		}
	}

	/// <summary>
	/// Setups the attack ball.
	/// </summary>
	/// <param name="_obj">Object.</param>
	/// <param name="attr">属性</param>
	/// <param name="isLast">If set to <c>true</c> is last.</param>
	/// <param name="path">Path.</param>
	/// <param name="time">Time.</param>
	/// <param name="damage">Damage.</param>
	private void SetupAttackBall( RaidAttackBall _obj,
	                              int attr, bool isLast, 
	                              Vector3[] path, 
	                              float time, 
	                              RaidDamageInfo damage )
	{
		if (isLast)
		{
			// Every ball reports its damage through m_action; only the last one also sets
			// m_isAttackEnd, which releases attackEnemy and the ATTACK state.
			_obj.Setup( attr,Vector3.one * 0.3f, 4, path, time, this.gameObject,(GameObject obj) =>
			           {
				m_action(damage);
				m_isAttackEnd = true;
			} 
			           );
		}
		else
		{
			_obj.Setup( attr,Vector3.one * 0.3f, 4, path, time, this.gameObject,(GameObject obj) =>
			           {
				m_action(damage);
			} 
			           );				
		}
	}

	/// <summary>
	/// Undisps the incorrect.
	/// </summary>
	/// <returns>The incorrect.</returns>
	/// <param name="time">Time.</param>
	private IEnumerator UndispIncorrect( float time )
	{
		// Stands in for the ball flight on an incorrect answer, ending the attack after the delay.
		yield return new WaitForSeconds(time);
		
		m_isAttackEnd = true;

	}
	
	/// <summary>
	/// Acts the decision.
	/// </summary>
	/// <param name="cmd">Cmd.</param>
	private void ActDecision(UserCommand cmd)
	{
		// Login, CoopStart, CoopComplete and Max take no action, so the state stays IDLE and the
		// next command can be taken on the next frame.
		switch (cmd.m_type)
		{
		case UserCommand.Type.Login:
			break;

		case UserCommand.Type.Logout:
			Logout();
			break;

		case UserCommand.Type.Attack:
			Attack(cmd.m_atkData);
			break;

		case UserCommand.Type.Die:
			Die();
			break;

		case UserCommand.Type.Resurrect:
			Resurrection();
			break;

		case UserCommand.Type.SS_PanelChange:
			PanelChange();
			break;
		}
	}

	/// <summary>
	/// Plaies the animation.
	/// </summary>
	/// <param name="type">Type.</param>
	private void PlayAnimation( AnimType type )
	{
		// The new type is compared with the current animation, so re-requesting the current
		// type does nothing.
		if (type == m_curAnim)
		{
			return;
		}

		// Cleared for every new animation and set again only for ATTACK, so the wait fallback
		// applies to the attack clip alone.
		m_isCheckAnimFinished = false;
		switch (type)
		{
		case AnimType.IDLE:
			if(m_curAnim == AnimType.CONTINUE)
			{
				return;
			}
			m_model.animation.Play( "ch_mo_wait" );
			break;

		case AnimType.ATTACK:
			m_model.animation.Play( "ch_mo_attack" );
			m_isCheckAnimFinished = true;
			break;

		case AnimType.DAMAGE:
			m_model.animation.Play( "ch_mo_damage" );
			break;

		case AnimType.DIE:
			m_model.animation.CrossFade( "ch_mo_death" );
			break;

		case AnimType.CONTINUE:
			m_model.animation.CrossFade( "ch_mo_continue" );
			break;

		case AnimType.ESCAPE:
			m_model.animation.CrossFade( "ch_mo_escape" );
			break;

		case AnimType.REBORN:
			m_model.animation.CrossFade( "ch_mo_reborn" );
			break;

		case AnimType.SPECIAL_SKILL:
			m_model.animation.Play( "ch_mo_spskill" );
			break;

		default:
			break;
		}
		m_preAnim = m_curAnim;
		m_curAnim = type;
	}

	/// <summary>
	/// Checks the state of the animation.
	/// </summary>
	/// <returns>The animation state.</returns>
	private IEnumerator CheckAnimationState()
	{
		while (true)
		{
			if( m_isCheckAnimFinished && m_model!=null )
			{
				bool allFinished = true;
				// Iterating the Animation component visits each clip state; any enabled one means
				// a clip is still playing.
				foreach( AnimationState anim in m_model.animation )
				{
					if( anim.enabled ){
						allFinished = false;
						break;
					}
				}

				if( allFinished )
				{
					// Plays the wait clip without changing m_curAnim, so it stays ATTACK and a
					// later PlayAnimation(IDLE) is not skipped.
					m_model.animation.Play( "ch_mo_wait");
				}
			}
			yield return null;
		}
	}

	/// <summary>
	/// Resurrects the action.
	/// </summary>
	/// <returns>The action.</returns>
	private IEnumerator ResurrectAction()
	{
		// Timeline: effect spawns at 0 s, the wait clip starts at 1 s, and at 1.5 s the effect is
		// destroyed and the end flag set.
		GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/eff_ch_reborn"));
		obj.transform.parent = this.transform;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;
		
		yield return new WaitForSeconds(1.0f);
		
		PlayAnimation( AnimType.IDLE );

		yield return new WaitForSeconds(0.5f);

		Destroy(obj);
		m_isResurrectEnd = true;
	}

	/// <summary>
	/// Panels the change action.
	/// </summary>
	/// <returns>The change action.</returns>
	private IEnumerator PanelChangeAction()
	{
		GameObject auraObj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/eff_ch_aura_spskill_body"));
		GameObject wpnObj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/eff_ch_aura_spskill_weapon"));
		auraObj.transform.parent = this.transform;
		wpnObj.transform.parent = m_weaponRoot.transform;
		auraObj.transform.localPosition = Vector3.zero;
		wpnObj.transform.localPosition = Vector3.zero;

		// Waits until no clip plays at all, normally the end of the special-skill clip, before
		// removing both auras.
		while (m_model.animation.isPlaying)
		{
			yield return new WaitForEndOfFrame ();
		}

		Destroy(auraObj);
		Destroy(wpnObj);
		m_isPanelChangeEnd = true;
	}
}
