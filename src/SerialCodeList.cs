/*
 * One row of the serial-code screen. It shows a title, a description and the code typed so far. It
 * forwards button presses, together with its row index, to callbacks its owner supplies. SetupInfo
 * must run before any press, since the handlers read the stored index and serial data.
 */
using UnityEngine;

public class SerialCodeList : MonoBehaviour
{
	[SerializeField] private SysFontText text_title;
	[SerializeField] private SysFontText text_info;
	[SerializeField] private SysFontText text_code;
	[SerializeField] private EX2D_Button button_code;
	[SerializeField] private EX2D_Button button_send;

	System.Action<int, string, int> mOnPressedCode;
	System.Action<int, int, string> mOnPressedSend;
	int mIndex;
	SerialData mSerialData;
	
	void Start()
	{

	}
	
	public void SetupInfo(int index, SerialData serialData, string title, string info, System.Action<int, string, int> onPressedCode, System.Action<int, int, string> onPressedSend)
	{
		mIndex = index;
		mSerialData = serialData;
		text_title.Text = title;
		text_info.Text = info;
		// A freshly set up row always starts with an empty code.
		SetCode(string.Empty);
		mOnPressedCode = onPressedCode;
		mOnPressedSend = onPressedSend;
	}
	
	public void SetCode(string code)
	{
		text_code.Text = code;
	}
	
	void OnPressedCode(EX2D_Button button)
	{
		if(mOnPressedCode != null) {
			// Sends the current text and the allowed input length, so the owner can open an editor
			// prefilled with this text.
			mOnPressedCode(mIndex, text_code.Text, mSerialData.inputLen);
		}
	}
	
	void OnPressedSend(EX2D_Button button)
	{
		if(mOnPressedSend != null) {
			mOnPressedSend(mIndex, mSerialData.id, text_code.Text);
		}
	}
	
	public void SetButtonEnable(bool isEnable)
	{
		button_code.ButtonEnable = isEnable;
		button_send.ButtonEnable = isEnable;
	}
	
	public float GetHeight()
	{
		// Fixed row height that the menu adds up to place each row and size the swipe range.
		return 160.0f;
	}
}
