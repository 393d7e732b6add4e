// Stands in for NGUI's ByteReader: reads "key = value" lines of a text file into a dictionary.
using System;
using System.Collections.Generic;
using System.Text;

public class ByteReader
{
	readonly byte[] buffer;

	public ByteReader(byte[] bytes) { buffer = bytes; }

	// Blank lines and lines starting with "//" are skipped; a later key replaces an earlier one.
	public Dictionary<string, string> ReadDictionary()
	{
		Dictionary<string, string> dict = new Dictionary<string, string>();
		if (buffer == null) return dict;
		foreach (string raw in Encoding.UTF8.GetString(buffer).TrimStart('\uFEFF').Split('\n'))
		{
			string line = raw.Trim();
			if (line.Length == 0 || line.StartsWith("//")) continue;
			string[] split = line.Split(new[] { '=' }, 2, StringSplitOptions.RemoveEmptyEntries);
			if (split.Length == 2) dict[split[0].Trim()] = split[1].Trim().Replace("\\n", "\n");
		}
		return dict;
	}
}
