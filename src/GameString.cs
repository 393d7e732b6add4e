using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The UI texts: the table Resources/GameString that ships with the game, one "KEY&lt;tab&gt;text" a line
/// ("\n" in a text is a line break). A key the table lacks comes back as the key.
/// </summary>
public class GameString
{
	private static Dictionary<string, string> table;

	public static string GetString(string key)
	{
		return GetStringNoTrim(key).Trim();
	}

	public static string GetStringNoTrim(string key)
	{
		if (table == null) {
			Load();
		}
		string text;
		return (key != null && table.TryGetValue(key, out text)) ? text : key;
	}

	private static void Load()
	{
		table = new Dictionary<string, string>();
		TextAsset asset = Resources.Load("GameString", typeof(TextAsset)) as TextAsset;
		if (asset == null) {
			Debug.LogWarning("GameString: no table");
			return;
		}
		foreach (string line in asset.text.Split('\n')) {
			int tab = line.IndexOf('\t');
			if (tab > 0) {
				table[line.Substring(0, tab)] = line.Substring(tab + 1).TrimEnd('\r').Replace("\\n", "\n");
			}
		}
	}
}
