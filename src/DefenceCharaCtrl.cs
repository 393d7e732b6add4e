/*
 * Drives one enemy on a defence field through a state machine stepped in Update. Initialize places
 * it on the path point matching how much of its start-to-end time window has passed, builds a
 * model and collider for its symbol type, and gets an info window from a callback. It then loops
 * IDLE and IDLE_ATTACK, throwing shells, until the manager's clock reaches the next step time,
 * walks one segment in MOVE, and at the path's end waits in READY until the end time, attacks and
 * destroys itself. Timing out on the way, or RequestDie, leads to DIE instead. Each state change
 * sets m_isPlayAnim so the next handler starts its clip once.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class DefenceCharaCtrl : DefenceHitCollider 
{
	public enum ModelType
	{
		Small,
		BigMan,
		Bird,
		
		Max
	}
	
	private enum State
	{
		IDLE,
		IDLE_ATTACK,
		APPEAR,
		MOVE,
		READY,
		ATTACK,
		DIE,
		END,
		MAX
	}

	[SerializeField]
	private LineRenderer m_line;
	private Vector3 m_lineBasePos;
	
	private GameObject m_model;
	private DefenceEnemy m_enemyModel;
	private bool m_isPlayAnim;
	private int m_enemyID;
	private long m_roomID;
	
	private static readonly float MOVE_TIME = 3f;	//エネミー移動時間(秒)
	
	private State m_state;
	
	private DefenceEnemyData.SymbolType m_symbolType;
	
	private DefenceField.PathType m_moveType;
	private int m_moveNo;
	private double m_attackTime;
	
	/// <summary>
	/// Minutes of the time window given to each path step; the total minutes divided by the path's
	/// point count.
	/// </summary>
	private float m_moveTime;
	/// <summary>
	/// Index of the path segment the enemy is on or will walk next.
	/// </summary>
	private int m_moveCount;
	
	/// <summary>
	/// Seconds into the current MOVE, slowed on SPEED nodes; compared against MOVE_TIME.
	/// </summary>
	private float m_timer;

	private float m_totalTimer;
	
	private Vector3 m_lineTargetPos = Vector3.zero;

	/// <summary>
	/// Position at the end of the previous frame; UpdateMove compares it with the current position
	/// to face the walking direction.
	/// </summary>
	public Vector3 oldPos = Vector3.zero;

	private DateTime m_startTime;
	private DateTime m_endTime;
	/// <summary>
	/// Manager time at which the next move starts: m_startTime plus m_moveCount steps of m_moveTime
	/// minutes.
	/// </summary>
	private DateTime m_nextTime;

	/// <summary>
	/// Becomes true once a shell has been thrown in the current IDLE_ATTACK, so only one shell is
	/// made per pass.
	/// </summary>
	private bool m_isIdleAttack;
	private DefenceEnemyShell m_attackShell;

	private DefenceEnemyWindow m_infoWindow;

	/// <summary>
	/// Given this object and an offset, returns a GameObject; Initialize reads the
	/// DefenceEnemyWindow from what it returns.
	/// </summary>
	private Func<GameObject, Vector3, GameObject> m_hitCallBack;

	private DefenceField m_field;

	/// <summary>
	/// Maps the elapsed share of the time window to a path index, truncating. Example: 60 minutes
	/// in total with 15 left over 8 points gives a rate of 0.75 and index 6.
	/// </summary>
	int GetCurrentPathNo( double restMin )
	{
		double totalMin = ( m_endTime - m_startTime ).TotalMinutes;
		int pathCnt = m_field.getPathData( m_moveType, m_moveNo ).GetPathCount();
		float pathNowRate = ( float )( ( 1 - restMin / totalMin ) );
		
		return ( int )( pathCnt * pathNowRate );
	}

	public void Initialize( int enemyID, long roomID, int nowHP, int maxHP, DefenceEnemyData.SymbolType symbolType,
							DefenceEnemyData.DifficultType difficultType, DefenceField.PathType moveType, int moveNo,
							DateTime startTime, DateTime endTime, DefenceField field,
							bool isSceneOver,
                            Func<GameObject, Vector3, GameObject> cb )
	{
		double restMin = ( endTime - EL_Singleton<DefenceManager>.GetInstance().GetNowTime() ).TotalMinutes;
		double totalMin = ( endTime - startTime ).TotalMinutes;

		// A scene flagged as over skips the APPEAR animation and starts straight in IDLE.
		if ( isSceneOver == true )
		{
			m_state = State.IDLE;
		}
		else
		{
			m_state = State.APPEAR;
		}
		m_enemyID = enemyID;
		m_roomID = roomID;
		m_field = field;
		m_symbolType = symbolType;
		m_moveType = moveType;
		m_moveNo = moveNo;
		m_attackTime = restMin;
		// Example: a 60-minute window on an 8-point path gives 7.5 minutes per step.
		m_moveTime = ( float )( totalMin / m_field.getPathData( m_moveType, m_moveNo ).GetPathCount() );
		m_startTime = startTime;
		m_endTime = endTime;
		m_moveCount = GetCurrentPathNo( restMin );
		float timer = 0;
		transform.localPosition = m_field.getPathData( m_moveType, m_moveNo ).GetPathTarget( m_moveCount, timer );
		// Because the index is truncated, this time is never later than the current time, apart
		// from rounding, so the first IDLE update usually switches to MOVE right away.
		m_nextTime = m_startTime.AddMinutes( m_moveCount * m_moveTime );

		m_hitCallBack = cb;

		m_isPlayAnim = true;
		
#region モデルを作る
		// Order matches ModelType (Small 0, BigMan 1, Bird 2), which indexes this array.
		string[] enemyModel = { "ev_enemy00_little" ,"ev_enemy01_bigman", "ev_enemy02_bird" };
		// SKY symbols use the bird model, BOSS the big man, and every other symbol the small
		// model.
		ModelType enemyType = ModelType.Small;
		if ( m_symbolType == DefenceEnemyData.SymbolType.SKY )
		{
			enemyType = ModelType.Bird;
		}
		else if ( m_symbolType == DefenceEnemyData.SymbolType.BOSS )
		{
			enemyType = ModelType.BigMan;
		}
		
		m_model = (GameObject)Instantiate( Resources.Load( "Models/EventMap/" + enemyModel[ ( int )enemyType]) );
		m_model.transform.parent = gameObject.transform;
		m_model.transform.localPosition = Vector3.zero;
		m_model.transform.localRotation = Quaternion.identity;
		m_enemyModel = m_model.GetComponent<DefenceEnemy>();
#endregion
		CapsuleCollider collider = GetComponent<CapsuleCollider>();
		// Direction 1 aligns the capsule with Y and 0 with X; a height of 0, below twice the
		// radius, makes the small enemy's capsule a sphere.
		switch ( enemyType )
		{
		case ModelType.Small:
			collider.center = new Vector3( 0f, 4f, 0f );
			collider.radius = 4f;
			collider.height = 0f;
			collider.direction = 1;
			break;
		case ModelType.BigMan:
			collider.center = new Vector3( 0f, 10f, 0f  );
			collider.radius = 4f;
			collider.height = 18f;
			collider.direction = 1;
			break;
		case ModelType.Bird:
			collider.center = new Vector3( 0, 2f, 0f );
			collider.radius = 2f;
			collider.height = 10f;
			collider.direction = 0;
			break;
		}

		// 演出
		m_infoWindow = ( DefenceEnemyWindow )m_hitCallBack( gameObject, Vector3.zero ).GetComponent( typeof( DefenceEnemyWindow ) );
		m_infoWindow.setDifficult( difficultType );
		m_infoWindow.setRestTime( restMin );
		// The float casts keep the fraction, so 30 of 120 HP gives 0.25 instead of integer 0.
		m_infoWindow.setGauge( ( float )nowHP / ( float )maxHP );
		Debug.Log( "Create Enemy : ID:" + enemyID + " start:" + m_startTime + " end:" + m_endTime + " pathCnt:" + m_moveCount );
	}

	public void UpdateEnemyInfo( int nowHP, int maxHP, double restMin )
	{
		// Once DestroyEnemyWindow has cleared the window, HP and time updates are dropped.
		if ( m_infoWindow != null )
		{
			m_infoWindow.setRestTime( restMin );
			m_infoWindow.setGauge( ( float )nowHP / ( float )maxHP );
		}
	}

	public void SetWindowDepth( float z )
	{
		m_infoWindow.SetDepth( z );
	}
	
	void Start()
	{
		// Seeds the previous position so the first frame's movement check compares against a real
		// position.
		oldPos = transform.position;
	}
	
	void Update() 
	{
		m_totalTimer += Time.deltaTime;
		switch( m_state )
		{
		case State.IDLE:
			UpdateIdle();
			break;
		case State.IDLE_ATTACK:
			UpdateIdleAttack();
			break;
		case State.APPEAR:
			UpdateAppear();
			break;
		case State.MOVE:
			UpdateMove();
			break;
		case State.READY:
			UpdateReady();
			break;
		case State.DIE:
			UpdateDie();
			break;
		case State.ATTACK:
			UpdateAttack();
			break;
		}
		
		// UIの更新
		UpdateUI();

		
		// Stored after the state handler runs, so the next frame's UpdateMove sees this frame's
		// position as the old one. END has no case, so a finished enemy only updates its UI here.
		oldPos = transform.position;
	}
	
	void UpdateIdle()
	{
		// Checks are in priority order: timing out beats a due move, which beats starting the idle
		// animation.
		if ( m_endTime.CompareTo( EL_Singleton<DefenceManager>.GetInstance().GetNowTime() ) < 0 )
		{
			// 制限時間が切れた。死亡
			DestroyEnemyWindow();
			m_state = State.DIE;
			m_isPlayAnim = true;
		}
		else if ( EL_Singleton<DefenceManager>.GetInstance().GetNowTime().CompareTo( m_nextTime ) >= 0 )
		{
			// 移動タイミングが来た。移動する
			m_state = State.MOVE;
			m_isPlayAnim = true;
			m_timer = 0;
		}
		else if ( m_isPlayAnim == true )
		{
			if ( m_symbolType == DefenceEnemyData.SymbolType.SKY )
			{
				// 空属性だった場合はわちゃわちゃさせます
				if ( m_model.animation.IsPlaying( "walk" ) == false )
				{
					m_model.animation.CrossFade( "walk" );
				}
			}
			else if ( m_symbolType == DefenceEnemyData.SymbolType.BOSS )
			{
				// ボス
				m_model.animation.CrossFade( "throws" );
			}
			else
			{
				//発射してないときはアイドル
				m_model.animation.CrossFade( "idle" );
			}
			m_isPlayAnim = false;
			m_isIdleAttack = false;
			// IDLE_ATTACK returns to IDLE only from the shell's arrival callback.
			m_state = State.IDLE_ATTACK;
		}
	}

	void UpdateIdleAttack()
	{
		if( m_isIdleAttack == false )
		{
			if ( m_symbolType == DefenceEnemyData.SymbolType.BOSS )
			{
				// The boss waits until its throws clip time reaches 5/19f; every other type passes
				// 0, so it throws on the first frame.
				CreateEnemyShell( 5/19f );
			}
			else
			{
				CreateEnemyShell( 0 );
			}
		}
	}
	
	// アニメ再生が指定時間になったらシェル生成する
	void CreateEnemyShell( float time )
	{
		// 指定時間になったらフラグを立て、シェルを投げる
		if ( ( m_enemyModel.animation[ "throws" ] == null ) || ( m_enemyModel.animation[ "throws" ].time >= time ) )
		{
			m_isIdleAttack = true;
			
			// エネミーの攻撃シェル生成
			m_attackShell = ( ( GameObject )DefenceEnemyShell.Instantiate( Resources.Load( "Prefabs/Event/Defence/DefenceEnemyShell" ) ) ).GetComponent< DefenceEnemyShell >();
			m_attackShell.transform.parent = gameObject.transform;
			m_attackShell.transform.position = m_enemyModel.GetRightHand().transform.position;
			m_attackShell.transform.localScale = Vector3.one;
		
			float totalCnt = m_field.getPathData( m_moveType, m_moveNo ).GetPathCount();
			// Flight time shrinks as the enemy advances, with a floor of 0.5 s. With 8 points,
			// step 6 gives 3*2/8 = 0.75 s and step 7 gives 0.375, raised to 0.5.
			float attackTime = Mathf.Max( 3f * ( totalCnt - ( m_moveCount ) ) / totalCnt, 0.5f );

			// The integer Range excludes its maximum, so attack points 0 to 4 are picked.
			Vector3 atkPt = m_field.GetAttackPoint( UnityEngine.Random.Range( 0, 5 ));
			// The middle control point sits halfway to the target and is lifted by 10 times the
			// remaining path share plus 0 to 2; with 2 of 8 steps left that is 2.5 plus 0 to 2.
			Vector3 hight = ( atkPt - m_attackShell.transform.position ) / 2 + Vector3.up * (10 * (  ( totalCnt - m_moveCount ) / totalCnt ) + UnityEngine.Random.Range( 0, 3 )); //移動状況に応じて高さを変更
			
			Vector3[] way = { m_attackShell.transform.position, m_attackShell.transform.position + hight, atkPt };
			
			m_attackShell.Initialize( way, attackTime, 
			                         delegate
			                         {
				GameObject thunder = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/AttackThunderOneshot"));
				thunder.transform.parent = m_field.transform;
				thunder.transform.position = atkPt;
				thunder.transform.localScale = new Vector3( 0.05f, 0.05f ,0.05f );
				thunder.layer = LayerMask.NameToLayer( "MyChara" );

				// RequestDie can switch the state to DIE while the shell flies; this check keeps
				// that change from being overwritten.
				if ( m_state == State.IDLE_ATTACK )
				{
					m_isIdleAttack = false;
					m_state = State.IDLE;
					m_isPlayAnim = true;
				}
			} );
		}
	}
	
	// 出現演出
	void UpdateAppear()
	{
		string motionName;
		if ( m_symbolType == DefenceEnemyData.SymbolType.BOSS )
		{
			motionName = "barth";
		}
		else
		{
			motionName = "damage";
		}

		if ( m_isPlayAnim == true )
		{
			m_model.animation.Play( motionName );
			m_isPlayAnim = false;
		}

		// The state changes only after the clip's time reaches its length.
		if ( m_model.animation[ motionName ].time >= m_model.animation[ motionName ].length )
		{
			m_state = State.IDLE;
			m_isPlayAnim = true;
		}
	}
	
	void UpdateMove()
	{
		if ( m_isPlayAnim == true )
		{
			if ( m_symbolType == DefenceEnemyData.SymbolType.BOSS )
			{
				m_model.animation.CrossFade( "walk_writable" );
			}
			else
			{
				m_model.animation.CrossFade( "walk" );
			}
			m_isPlayAnim = false;
		}

		// The second argument is the segment progress, from 0 at the start toward 1 at MOVE_TIME
		// seconds.
		Vector3 pos =  m_field.getPathData( m_moveType, m_moveNo ).GetPathTarget( m_moveCount, m_timer / MOVE_TIME );
		gameObject.transform.localPosition = pos;

		// 移動中の処理
		if ( m_timer >= MOVE_TIME ) 
		{
			// パス移動の終了
			m_state = State.IDLE;
			m_isPlayAnim = true;
			m_timer = 0;

			m_moveCount++;
			m_nextTime = m_startTime.AddMinutes( m_moveCount * m_moveTime );

			// 目的地到着
			if ( m_moveCount >= m_field.getPathData( m_moveType, m_moveNo ).GetPathCount() - 1 )
			{
				m_state = State.READY;
			}
		}
		else
		{
			float timeScale = 1;
			if ( m_field.getPathData( m_moveType, m_moveNo ).getNodeType( m_moveCount ) == DefencePathNode.Type.SPEED )
			{
				// A SPEED node divides progress by its parameter; a parameter of 2 halves the
				// speed, so the 3 s segment takes 6 s.
				timeScale = 1 / m_field.getPathData( m_moveType, m_moveNo ).getNodeParam( m_moveCount );
			}

			m_timer += Time.deltaTime * timeScale;
		}


		// Skipped when the enemy has not moved, since LookRotation needs a nonzero direction; the
		// result is turned 180 degrees about the up axis.
		if ( oldPos != transform.position )
		{
			transform.rotation = Quaternion.LookRotation( transform.position - oldPos ) * Quaternion.AngleAxis( 180, Vector3.up );
		}
	}
	
	void UpdateReady()
	{
		if ( m_isPlayAnim == true )
		{
			// On a SKY path the current animation keeps playing.
			if ( m_moveType != DefenceField.PathType.SKY )
			{
				m_model.animation.CrossFade( "idle" );
			}
			m_isPlayAnim = false;
		}
		if ( m_endTime.CompareTo( EL_Singleton<DefenceManager>.GetInstance().GetNowTime() ) < 0 )
		{
			// 制限時間が切れた。攻撃
			DestroyEnemyWindow();
			m_state = State.ATTACK;
			m_isPlayAnim = true;
		}
	}
	
	void UpdateAttack()
	{
		if ( m_isPlayAnim == true )
		{
			m_model.animation.CrossFade( "attack" );
			m_isPlayAnim = false;
		}
	 	if ( m_model.animation[ "attack" ].time >= m_model.animation[ "attack" ].length )
		{
			m_state = State.END;
			// END is set before Destroy so RequestDie ignores the enemy during teardown.
			Destroy( gameObject );
		}
	}
	
	void UpdateDie()
	{
		if ( m_isPlayAnim == true )
		{
			m_model.animation.CrossFade( "dead" );
			m_isPlayAnim = false;
		}
		if ( m_model.animation[ "dead" ].time >= m_model.animation[ "dead" ].length )
		{
			m_state = State.END;
			Destroy( gameObject );
		}
	}

	void UpdateUI()
	{
		if ( m_infoWindow != null )
		{
			double restMin = ( m_endTime - EL_Singleton<DefenceManager>.GetInstance().GetNowTime() ).TotalMinutes;
			// Clamped so the window shows 0 rather than a negative time after the end time.
			if ( restMin < 0 )
			{ restMin = 0; }

			m_infoWindow.setRestTime( restMin );
		}
	}
	
	public void StartLine( Vector3 targetPos )
	{
		m_lineBasePos = gameObject.transform.position;
		m_lineTargetPos = targetPos;
		// The target is flattened to this object's height, so the line stays level.
		m_lineTargetPos.y = gameObject.transform.position.y;
		
		m_line.SetPosition( 0, m_lineBasePos );
		m_line.SetPosition( 1, m_lineTargetPos );
	}
	
	private IEnumerator LoopAnim()
	{
		// The integer Range gives 0 to 99, so the delay is 0 to 0.99 s; the bob that follows
		// ping-pongs 0.5 units up and down every 0.4 s without end.
		float waitTime = UnityEngine.Random.Range( 0, 100 )/100.0f;
		yield return new WaitForSeconds( waitTime );
		
		//上下に移動
		iTween.MoveBy( gameObject, iTween.Hash(
			"y", 0.5f,
			"time", 0.4f,
			"isLocal", true,
			"easeType", iTween.EaseType.easeOutQuad,
			"loopType", iTween.LoopType.pingPong
			)
		              );
	}

	// 自殺志願
	public void RequestDie()
	{
		// An enemy already at its goal (READY), dying or ended ignores the request.
		if ( m_state != State.READY
			&& m_state != State.DIE
			&& m_state != State.END )
		{
			DestroyEnemyWindow();
			m_state = State.DIE;
			m_isPlayAnim = true;
		}
	}

	// ヒットしたアレ
	public override void OnHit( Vector3 pos )
	{
		// Hits are ignored while the manager is in its CHANGE state.
		if ( EL_Singleton<DefenceManager>.GetInstance().GetState() == DefenceManager.State.CHANGE )
		{
			return;
		}
		RequestBattleWindow();
	}

	// 演出
	private void CreateEnemyWindow()
	{
		Vector3 offset = new Vector3( 0f, 2.5f, 0f );
		m_hitCallBack( gameObject, offset );
	}

	private void DestroyEnemyWindow()
	{
		if ( m_infoWindow != null )
		{
			m_infoWindow.RequestDestroy();
			m_infoWindow = null;
		}
		// コライダを押せなくするよー
		collider.enabled = false;
	}

	private void RequestBattleWindow()
	{
		if ( EL_Singleton<DefenceManager>.GetInstance() != null )
		{
			// バトルシーンへ遷移する前に諸々のボタンをブロックする
			( ( DefenceMain )EL_Singleton<DefenceManager>.GetInstance().GetSceneObj() ).GetUI().SetBottomButtonBlock( true );
			( ( DefenceMain )EL_Singleton<DefenceManager>.GetInstance().GetSceneObj() ).GetUI().SetBackButtonBlock( true );
			EL_Singleton<DefenceManager>.GetInstance().RequestBattle( m_roomID, m_enemyID );
		}
	}
}
