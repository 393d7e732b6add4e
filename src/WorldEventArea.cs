/*
 * Marks where the next quest event takes place. Initialize places the marker and spins its icon
 * without end, one full turn every 20 seconds at constant speed. A press runs the stored action at
 * most once.
 */
using UnityEngine;

/// <summary>
/// ワールドマップで次クエストのイベント発生場所を表すクラス
/// </summary>
public class WorldEventArea : MonoBehaviour
{
	[SerializeField]
	private EX2D_Button m_icon;
	
	/// <summary>
	/// ボタンが押されたときに実行するアクション
	/// </summary>
	private System.Action m_onPressedButton;
	
	/// <summary>
	/// 初期化します
	/// </summary>
	/// <param name="pos">初期配置座標</param>
	/// <param name="onPressedAction">ボタンが押されたときに実行するアクション</param>
	public void Initialize(Vector3 pos, System.Action onPressedAction)
	{
		m_onPressedButton = onPressedAction;

		// 初期配置位置セット
		gameObject.transform.localPosition = pos;
		
		// スピンさせなきゃ
		iTween.RotateAdd(m_icon.gameObject, iTween.Hash("z", -360f, "looptype", iTween.LoopType.loop, "time", 20.0f, "easetype", iTween.EaseType.linear));
	}

	void Start ()
	{
	}
	
	void Update ()
	{
	}

	private void OnPressedButton(EX2D_Button button)
	{
		if (m_onPressedButton != null)
		{
			m_onPressedButton();
			// Clearing the action after it runs makes later presses do nothing until Initialize is
			// called again.
			m_onPressedButton = null;
		}
	}
}
