/*
 * Slides a knob between two local positions to show scroll progress. One of the Initialize
 * overloads must set those ends before SetKnob is called.
 */
using UnityEngine;

public class ScrollBarCtrl : MonoBehaviour {

	[SerializeField]
	GameObject m_knob = null;
	
	[SerializeField]
	exSprite scrollBarSprite;

	Vector3 m_startPos;
	Vector3 m_endPos;

	public void Initialize(Vector3 start, Vector3 end)
	{
		m_startPos = start;
		m_endPos = end;

		m_knob.transform.localPosition = m_startPos;
	}

	public void Initialize()
	{
		// The ends sit at the sprite's top and bottom edges. For example, height 100 at y-scale
		// 0.5 gives h = 50, so the ends are ±25 from the sprite's center.
		float h = scrollBarSprite.height * scrollBarSprite.transform.localScale.y;

		m_startPos = scrollBarSprite.transform.localPosition + new Vector3(0, h/2, 0);
		m_endPos = scrollBarSprite.transform.localPosition + new Vector3(0, -h/2, 0);
		m_knob.transform.localPosition = m_startPos;
	}

	public void SetKnob(float t)
	{
		// Vector3.Lerp clamps t to the range 0 to 1. A value of 0 puts the knob at the start and 1
		// puts it at the end.
		m_knob.transform.localPosition = Vector3.Lerp(m_startPos, m_endPos, t);
	}
}
