/*
 * Forwards a board color number by SendMessage to an inspector-named method on a configured
 * object, skipping if either is unset.
 */
using UnityEngine;

public class GachaEventCB : MonoBehaviour {

	[SerializeField] private GameObject	m_callBackClass;
	[SerializeField] private string		m_boardColorChange;

	/// <summary>
	/// ボードの色変更
	/// </summary>
	public void OnBoardColorChange( int no )
	{
		if(m_callBackClass != null && string.IsNullOrEmpty(m_boardColorChange) == false)
		{
			m_callBackClass.SendMessage(m_boardColorChange,no,SendMessageOptions.RequireReceiver);
		}
	}
}
