/*
 * Holds the settings and result callback for one text entry, filters submitted text to what the
 * keyboard type allows, and reports OK or CANCEL to the opener. Open must run first, since both
 * OnSubmit and OnCancel read m_info.
 */
using System;
using System.Text;
using UnityEngine;

//文字入力 (Prefabs/System/Keyboard): 入力された文字を開いた側へ返す。文字は OnSubmit(text) で届き、OnCancel で取り消す
public class Keyboard : MonoBehaviour
{
	public enum RESULT
	{
		OK,
		CANCEL,
	}

	public class OpenInfo
	{
		public string default_text = "";
		/// <summary>
		/// Zero or less means no length limit.
		/// </summary>
		public int text_length_max;
		public TouchScreenKeyboardType type;
		public bool multiline;
	}

	private OpenInfo m_info;
	private Action<RESULT, string> m_callback;

	public void Open(OpenInfo info, Action<RESULT, string> callback)
	{
		m_info = info;
		m_callback = callback;
		Debug.Log(name + ": text \"" + info.default_text + "\", up to " + info.text_length_max + " characters");
	}

	//入力完了: 打てない文字を除き、長さを最大までに切る
	void OnSubmit(string text)
	{
		StringBuilder sb = new StringBuilder();
		foreach (char c in text ?? "")
		{
			// NumberPad keeps only digits, and ASCIICapable drops characters above 0x7e, so "aé"
			// becomes "a".
			if (m_info.type == TouchScreenKeyboardType.NumberPad && !char.IsDigit(c)) continue;
			if (m_info.type == TouchScreenKeyboardType.ASCIICapable && c > 0x7e) continue;
			if (!m_info.multiline && (c == '\n' || c == '\r')) continue;
			sb.Append(c);
		}
		// Trimmed after filtering: with max 3 and single-line input "ab\ncd", the result is "abc".
		if (m_info.text_length_max > 0 && sb.Length > m_info.text_length_max) sb.Length = m_info.text_length_max;
		Close(RESULT.OK, sb.ToString());
	}

	//取り消し: 開いた時の文字のまま
	void OnCancel()
	{
		Close(RESULT.CANCEL, m_info.default_text);
	}

	private void Close(RESULT result, string text)
	{
		// The callback is cleared before it runs, so a second submit or cancel reports nothing.
		Action<RESULT, string> callback = m_callback;
		m_callback = null;
		if (callback != null) callback(result, text);
	}
}
