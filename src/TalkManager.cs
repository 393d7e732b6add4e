using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The talk window of the story and tutorials (prefab Prefabs/Talk/Talk). It plays a script: the given text, or
/// the file Resources/CSV/Event/NAME. Each line is a page the player taps through (a GameString key or the text);
/// a line "event,NAME" sends OnEventNAME(this) to the target, which calls Next() when it is done. At the end of
/// the script the window closes and calls back.
/// </summary>
public class TalkManager : EL_Singleton<TalkManager>
{
	public delegate void OnCloseCompleteDelegte();
	private enum STATE {
		IDLE,
		OPEN,	// starts on the next frame, after the caller's own set-up
		TEXT,	// waits for a tap
		EVENT,	// waits for Next()
		CLOSE,
	}
	private const string EVENT = "event,";

	// Set by TalkEventCheck: pages go on without a tap, events are passed over.
	public bool DebugAutoTextSkip;
	public bool DebugEventCommandSkip;

	[SerializeField]
	private SysFontText talkText;

	private STATE state = STATE.IDLE;
	private List<string> lines = new List<string>();
	private int index;
	private GameObject target;
	private OnCloseCompleteDelegte onCloseComplete;

	protected override void Initialize(){
	}

	/// <param name="needFadeOut">the window's fade on closing, which draws nothing here</param>
	public void Open(string fileName, GameObject _target, OnCloseCompleteDelegte handle, bool needFadeOut = false, string scriptText = null)
	{
		if (string.IsNullOrEmpty(scriptText) && !string.IsNullOrEmpty(fileName)) {
			TextAsset asset = Resources.Load("CSV/Event/" + fileName, typeof(TextAsset)) as TextAsset;
			if (asset != null) {
				scriptText = asset.text;
			} else {
				Debug.LogWarning("TalkManager: no script " + fileName);
			}
		}
		lines.Clear();
		foreach (string line in (scriptText ?? string.Empty).Split('\n')) {
			if (line.Trim().Length > 0) lines.Add(line.Trim());
		}
		target = _target;
		onCloseComplete = handle;
		state = STATE.OPEN;
	}

	public void Next()
	{
		if (state == STATE.TEXT || state == STATE.EVENT) {
			Step();
		}
	}

	void Update()
	{
		if (state == STATE.OPEN) {
			index = -1;
			Step();
		}
	}

	void OnPressedNext(EX2D_Button button)
	{
		if (state == STATE.TEXT) {
			Step();
		}
	}

	// An event's receiver may call Next() before SendMessage returns; the script then goes on from there.
	private void Step()
	{
		while (++index < lines.Count) {
			string line = lines[index];
			if (line.StartsWith(EVENT)) {
				if (DebugEventCommandSkip) continue;
				state = STATE.EVENT;
				target.SendMessage("OnEvent" + line.Substring(EVENT.Length).Trim(), this);
				return;
			}
			talkText.Text = GameString.GetString(line);
			state = STATE.TEXT;
			if (!DebugAutoTextSkip) return;
		}
		Close();
	}

	private void Close()
	{
		state = STATE.CLOSE;
		Destroy(gameObject);
		OnCloseCompleteDelegte handle = onCloseComplete;
		onCloseComplete = null;
		if (handle != null) handle();
	}
}
