// Stands in for the SysFont plugin's SysFontText (text drawn with the phone's system font); the text it would show is logged.
using UnityEngine;

public class SysFontText : MonoBehaviour
{
	[SerializeField] int fontSize = 24;
	string shown = "";

	public Color FontColor = Color.white;

	public string Text
	{
		get { return shown; }
		set
		{
			if (value == shown) return;
			shown = value;
			Debug.Log(name + ": " + value);
		}
	}

	// An estimate, as there is no font: characters × font size.
	public int TextWidthPixels { get { return (shown ?? "").Length * fontSize; } }

	// Would redraw the text texture; nothing is drawn here.
	public void Redraw() { }
}
