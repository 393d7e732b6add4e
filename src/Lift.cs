/*
 * Moves an object along a straight rail in three phases: accelerate for 3 s, cruise, then
 * decelerate for 3 s. SetRail stores the ends and enters WAIT. Play runs only from WAIT: it picks
 * a direction, derives the accelerations and cruise time, and enters RUN. Update then steps speed
 * and position each frame until the run ends, then returns to WAIT or, with looping on, waits
 * m_loopWait seconds and plays the other way.
 */
using UnityEngine;

public class Lift : MonoBehaviour
{
	static readonly float MOVE_START_TIME = 3f;			// 発進時間
	static readonly float MOVE_NORMAL_TIME = 25f;		// 移動速度一定時間
	static readonly float MOVE_END_TIME = 3f;			// 着陸時間
    /// <summary>
    /// 31 seconds in total; used only to split the distance 3:25:3 across the phases.
    /// </summary>
    float MOVE_TOTAL_TIME = MOVE_START_TIME + MOVE_NORMAL_TIME + MOVE_END_TIME;

	Vector3 m_startPos;
	Vector3 m_endPos;

	bool m_isSetRail = false;
	bool m_reverse;
	Vector3 m_moveStart;
	Vector3 m_moveEnd;
	float m_moveTime;
	float m_waitTime;
	Vector3 m_speed;
	Vector3 m_startAdd;
	Vector3 m_endAdd;
	Vector3 m_normalSpeed;
	float m_startTime;
	float m_endTime;
	State m_state = State.INIT;

	private enum State
	{
		INIT,
		WAIT,
		RUN,
		LOOP,
		MAX,
	};

	bool m_isLoop = false;
	float m_loopWait;

	public void Initialize()
	{
	}


	public void SetRail( Vector3 start, Vector3 end )
	{
		m_startPos = start;
		m_endPos = end;
		m_isSetRail = true;

		m_state = State.WAIT;
	}

	public void SetLoop( bool isLoop, float loopWait )
	{
		m_isLoop = isLoop;
		m_loopWait = loopWait;
	}

	public void Play( bool reverse = false )
	{
		// Calls made while running, looping or before SetRail do nothing.
		if( m_state != State.WAIT || m_isSetRail == false )
		{
			return;
		}


		if( reverse == true )
		{
			m_moveStart = m_endPos;
			m_moveEnd = m_startPos;
		}
		else
		{
			m_moveStart = m_startPos;
			m_moveEnd = m_endPos;
		}

		m_reverse = reverse;

		m_moveTime = 0f;
		m_state = State.RUN;

		Vector3 moveUnit = ( m_moveEnd - m_moveStart ) / MOVE_TOTAL_TIME;
		Vector3 startDist = MOVE_START_TIME * moveUnit;
		Vector3 normalDist = MOVE_NORMAL_TIME * moveUnit;
		Vector3 endDist = MOVE_END_TIME * moveUnit;
		
		m_speed = Vector3.zero;
		m_startAdd = GetAddForce( m_speed, startDist, MOVE_START_TIME );
		// Example on a rail of 31 units: the start acceleration is 2/3 per second squared, the
		// cruise speed is 2, and the cruise lasts 12.5 s. The end acceleration of -2/3 brings the
		// speed back to 0, covering 3 + 25 + 3 units in 18.5 s.
		m_normalSpeed = m_speed + m_startAdd * MOVE_START_TIME;
		m_endAdd = GetAddForce( m_normalSpeed, endDist, MOVE_END_TIME );
		
		// m_startTime is the cruise duration; it comes from whichever of x, y or z gives the
		// longest time.
		m_startTime = Mathf.Max( m_normalSpeed.x == 0f ? 0f : normalDist.x / m_normalSpeed.x,
		                         m_normalSpeed.y == 0f ? 0f : normalDist.y / m_normalSpeed.y,
		                         m_normalSpeed.z == 0f ? 0f : normalDist.z / m_normalSpeed.z );
	}
	
	void Update () 
	{
		switch( m_state )
		{
		case State.RUN:
			OnUpdateMove();
			break;
		case State.LOOP:
			if( m_isLoop == true )
			{
				OnUpdateLoopWait();
			}
			break;
		}
	}

	void OnUpdateLoopWait()
	{
		m_waitTime -= Time.deltaTime;

		if( m_waitTime <= 0f )
		{
			// Reset to WAIT first, because Play refuses to start from any other state.
			m_state = State.WAIT;
			Play( m_reverse == true ? false : true );
		}
	}

	void OnUpdateMove()
	{
		m_moveTime += Time.deltaTime;
		
		// The run ends after both 3-second ramps plus the cruise time.
		if( m_moveTime >= MOVE_START_TIME + m_startTime + MOVE_END_TIME )
		{
			if( m_isLoop == true )
			{
				m_waitTime = m_loopWait;
				m_state = State.LOOP;
			}
			else
			{
				m_state = State.WAIT;
			}
			return;
		}
		
		if( m_moveTime <= MOVE_START_TIME )
		{
			m_speed += m_startAdd * Time.deltaTime;
		}
		else if( m_moveTime <= MOVE_START_TIME + m_startTime )
		{	
		}
		else
		{
			m_speed += m_endAdd * Time.deltaTime;
		}
		
		// Adds to the current local position instead of setting it, so the path is relative to
		// wherever the object stands when Play is called.
		gameObject.transform.localPosition += m_speed * Time.deltaTime;
		
	}

	Vector3 GetAddForce( Vector3 curSpeed, Vector3 maxSpeed, Vector3 dist )
	{
		Vector3 maxSpeedSquare = new Vector3( maxSpeed.x * maxSpeed.x, maxSpeed.y * maxSpeed.y, maxSpeed.z * maxSpeed.z );
		Vector3 curSpeedSquare = new Vector3( curSpeed.x * curSpeed.x, curSpeed.y * curSpeed.y, curSpeed.z * curSpeed.z );
		Vector3 upSpeedSquare = maxSpeedSquare - curSpeedSquare;
		Vector3 doubleDist = 2 * dist;
		
		Vector3 addForce = new Vector3( doubleDist.x == 0 ? 0 : upSpeedSquare.x / doubleDist.x,
		                                doubleDist.y == 0 ? 0 : upSpeedSquare.y / doubleDist.y,
		                                doubleDist.z == 0 ? 0 : upSpeedSquare.z / doubleDist.z );
		return addForce;
	}
	
	Vector3 GetAddForce( Vector3 curSpeed, Vector3 dist, float time )
	{
		// Solves dist = v*t + a*t*t/2 for a constant acceleration a that covers dist in time t
		// from speed v.
		return ( dist - curSpeed * time ) * ( 2f / ( time * time ) );
	}
}
