/*
 * Fills one message row and works out its height from the message text, so the owning list can
 * stack its rows with GetHeight.
 */
using UnityEngine;

//メッセージ一覧の1行: 送り主・本文・日時。本文の行数で高さが変わる
public class FriendMessageList : MonoBehaviour
{
	//本文以外の高さと、本文1行の高さ・幅
	[SerializeField]
	private float m_baseHeight = 90.0f;
	[SerializeField]
	private float m_lineHeight = 28.0f;
	[SerializeField]
	private float m_lineWidth = 420.0f;
	[SerializeField]
	private SysFontText m_nameText;
	[SerializeField]
	private SysFontText m_levelText;
	[SerializeField]
	private SysFontText m_messageText;
	[SerializeField]
	private SysFontText m_timeText;
	[SerializeField]
	private GameObject m_chara;
	//フレンドからのメッセージにだけ出す未読の印
	[SerializeField]
	private GameObject m_newMark;

	private float m_height;

	//isFromFriend は相手からのメッセージ、isNew はまだ読んでいないもの
	public void Setup(FriendMessageData data, Texture2D texture, bool isFromFriend, bool isNew)
	{
		m_nameText.Text = data.fromName;
		m_levelText.Text = "Lv." + data.fromLevel;
		m_messageText.Text = data.fromMessage;
		m_timeText.Text = data.fromTime.ToString("yyyy/MM/dd HH:mm");
		m_chara.renderer.material.mainTexture = texture;
		m_newMark.SetActive(isFromFriend && isNew);
		UpdateHeight();
	}

	//本文の描画幅から行数を数えて高さを決める (改行も1行)
	public void UpdateHeight()
	{
		string text = m_messageText.Text ?? "";
		int lines = text.Split('\n').Length;
		// Wrapped lines are added on top of the line breaks. Text with one break that is 900
		// pixels wide, against a 420 line width, counts 2 + (3 - 1) = 4 lines, giving 90 + 4 * 28
		// = 202. Text with no break and no wrap counts 1 line, giving 118.
		lines += Mathf.Max(0, Mathf.CeilToInt(m_messageText.TextWidthPixels / m_lineWidth) - 1);
		m_height = m_baseHeight + lines * m_lineHeight;
	}

	public float GetHeight()
	{
		return m_height;
	}
}
