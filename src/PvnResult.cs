using UnityEngine;
using System;

/// The PvN report shown after each battle (INTERRIM) or the last one (FINAL); tapping closes it.
public class PvnResult : MonoBehaviour
{
	public enum TYPE
	{
		INTERRIM,
		FINAL,
	}

	public exSpriteFont title;
	private Action onClosed;

	public void Open(TYPE type, Action _onClosed)
	{
		onClosed = _onClosed;
		title.text = GameString.GetString("PVN_RESULT_" + type);
		title.Commit();
		iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one, "time", 0.3f));
	}

	private void OnPushClose(EX2D_Button button)
	{
		Action cb = onClosed;
		onClosed = null;
		Destroy(gameObject);
		if (cb != null)
		{
			cb();
		}
	}
}
