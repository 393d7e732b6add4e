/*
 * Initialize records the serialized camera as the default, so ResetGUICamera goes back to it after
 * SetGUICamera has swapped in another.
 */
using UnityEngine;

//ex2DのGUI入力: タッチを判定するカメラ。重ねて表示する画面が一時的に差し替え、戻す
public class EX2D_GUIController : EL_Singleton<EX2D_GUIController>
{
	[SerializeField]
	private Camera m_guiCamera;
	private Camera m_defaultCamera;

	protected override void Initialize()
	{
		m_defaultCamera = m_guiCamera;
	}

	public void SetGUICamera(Camera camera)
	{
		m_guiCamera = camera;
	}

	public void ResetGUICamera()
	{
		m_guiCamera = m_defaultCamera;
	}
}
