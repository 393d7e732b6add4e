/*
 * Keeps the target object, the touch and swipe message names and the swipe distance, all four set
 * together by Initialize.
 */
using UnityEngine;

//画面全体の当たり判定: タッチとスワイプを対象へメッセージで渡す
public class TouchCollision : MonoBehaviour
{
	private GameObject m_target;
	private string m_touchMessage;
	private string m_swipeMessage;
	//この距離より動いたらスワイプ
	private float m_swipeLength;

	public void Initialize(GameObject target, string touchMessage, string swipeMessage, float swipeLength)
	{
		m_target = target;
		m_touchMessage = touchMessage;
		m_swipeMessage = swipeMessage;
		m_swipeLength = swipeLength;
	}
}
