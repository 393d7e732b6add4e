using UnityEngine;

/// <summary>
/// One evolution step mark: the ball of the card's element for steps taken, a black ball for the
/// rest.
/// </summary>
public class CardEvolBall : MonoBehaviour
{
	// One ball per element, indexed by CardData.Attr.
	[SerializeField]
	private GameObject[] m_elementBalls;
	[SerializeField]
	private GameObject m_blackBall;

	public void setElement( int attr )
	{
		for( int i = 0; i < m_elementBalls.Length; i++ )
		{
			m_elementBalls[i].SetActive( i == attr );
		}
		m_blackBall.SetActive( false );
	}

	public void setBlack()
	{
		foreach( GameObject ball in m_elementBalls )
		{
			ball.SetActive( false );
		}
		m_blackBall.SetActive( true );
	}
}
