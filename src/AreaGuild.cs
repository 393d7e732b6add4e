/*
 * Area-map guild button. Open enables the button and stores the action that each later press runs;
 * until then a press calls nothing.
 */
using UnityEngine;
using System;

//エリアマップ上のギルド: 押すとイベントクエストの一覧へ
public class AreaGuild : MonoBehaviour
{
	[SerializeField]
	private EX2D_Button m_button;

	private Action m_onPressed;

	public void Open(Action onPressed)
	{
		m_onPressed = onPressed;
		m_button.ButtonEnable = true;
	}

	private void OnPressed(EX2D_Button button)
	{
		if (m_onPressed != null)
		{
			m_onPressed();
		}
	}
}
