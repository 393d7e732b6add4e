// Stands in for the Defective Studios JSONObject (old ArrayList-based version): parses and prints JSON.
using System;
using System.Collections;
using System.Globalization;
using System.Text;

public class JSONObject
{
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

	public Type type = Type.NULL;
	public ArrayList list = new ArrayList();
	public ArrayList keys = new ArrayList();
	public string str;
	public float n;
	// Exact value of an integral number (n is a float), so that long ids and dates print back unchanged.
	public long i;
	public bool useInt;
	public bool b;

	public JSONObject() { }

	public JSONObject(Type t) { type = t; }

	public JSONObject(string json)
	{
		if (string.IsNullOrEmpty(json)) return;
		int at = 0;
		try
		{
			Parse(json, ref at, this);
			Skip(json, ref at);
			if (at < json.Length) throw new FormatException("extra text after the value at " + at);
		}
		catch (FormatException e)
		{
			type = Type.NULL; list.Clear(); keys.Clear(); str = null; n = 0; i = 0; useInt = false; b = false;
			UnityEngine.Debug.LogWarning("improper JSON formatting: " + e.Message);
		}
	}

	static void Skip(string s, ref int at) { while (at < s.Length && char.IsWhiteSpace(s[at])) at++; }

	static FormatException Bad(string s, int at) { return new FormatException("unexpected " + (at < s.Length ? "'" + s[at] + "'" : "end") + " at " + at); }

	// Parses one value. As the old parser, an empty element of an array or object ("[,1]") reads as a NULL value.
	static void Parse(string s, ref int at, JSONObject o)
	{
		Skip(s, ref at);
		if (at >= s.Length) throw Bad(s, at);
		char c = s[at];
		if (c == '{' || c == '[')
		{
			bool obj = c == '{';
			char end = obj ? '}' : ']';
			o.type = obj ? Type.OBJECT : Type.ARRAY;
			at++;
			Skip(s, ref at);
			if (at < s.Length && s[at] == end) { at++; return; }
			while (true)
			{
				Skip(s, ref at);
				if (obj)
				{
					if (at >= s.Length || s[at] != '"') throw Bad(s, at);
					o.keys.Add(Text(s, ref at));
					Skip(s, ref at);
					if (at >= s.Length || s[at] != ':') throw Bad(s, at);
					at++;
				}
				var child = new JSONObject();
				Skip(s, ref at);
				if (at < s.Length && (s[at] == ',' || s[at] == end)) { } else Parse(s, ref at, child);
				o.list.Add(child);
				Skip(s, ref at);
				if (at < s.Length && s[at] == ',') { at++; continue; }
				if (at < s.Length && s[at] == end) { at++; return; }
				throw Bad(s, at);
			}
		}
		if (c == '"') { o.type = Type.STRING; o.str = Text(s, ref at); return; }
		int start = at;
		while (at < s.Length && "+-.0123456789eE".IndexOf(s[at]) >= 0) at++;
		if (at > start)
		{
			string num = s.Substring(start, at - start);
			o.type = Type.NUMBER;
			if (long.TryParse(num, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out long l)) { o.i = l; o.useInt = true; o.n = l; }
			else if (double.TryParse(num, NumberStyles.Float, CultureInfo.InvariantCulture, out double d)) o.n = (float)d;
			else throw Bad(s, start);
			return;
		}
		if (string.CompareOrdinal(s, at, "true", 0, 4) == 0) { o.type = Type.BOOL; o.b = true; at += 4; return; }
		if (string.CompareOrdinal(s, at, "false", 0, 5) == 0) { o.type = Type.BOOL; o.b = false; at += 5; return; }
		if (string.CompareOrdinal(s, at, "null", 0, 4) == 0) { at += 4; return; }
		throw Bad(s, at);
	}

	// A string token with its escapes decoded, except \uXXXX, which stays as its 6 characters.
	static string Text(string s, ref int at)
	{
		var sb = new StringBuilder();
		for (at++; at < s.Length; at++)
		{
			char c = s[at];
			if (c == '"') { at++; return sb.ToString(); }
			if (c != '\\' || at + 1 >= s.Length) { sb.Append(c); continue; }
			char e = s[++at];
			switch (e)
			{
				case 'n': sb.Append('\n'); break;
				case 't': sb.Append('\t'); break;
				case 'r': sb.Append('\r'); break;
				case 'b': sb.Append('\b'); break;
				case 'f': sb.Append('\f'); break;
				case 'u': sb.Append('\\').Append('u'); break;
				default: sb.Append(e); break;
			}
		}
		throw Bad(s, at);
	}

	static JSONObject Num(long v) { return new JSONObject(Type.NUMBER) { n = v, i = v, useInt = true }; }
	static JSONObject Num(float v) { return new JSONObject(Type.NUMBER) { n = v }; }
	static JSONObject Bln(bool v) { return new JSONObject(Type.BOOL) { b = v }; }
	static JSONObject Str(string v) { return v == null ? new JSONObject() : new JSONObject(Type.STRING) { str = v }; }

	public void Add(bool val) { Add(Bln(val)); }
	public void Add(float val) { Add(Num(val)); }
	public void Add(int val) { Add(Num((long)val)); }
	public void Add(long val) { Add(Num(val)); }
	public void Add(string val) { Add(Str(val)); }

	public void Add(JSONObject obj)
	{
		if (obj == null) return;
		// The real JSONObject keeps the items already in list when it turns a value into an array;
		// this stub empties list and keys first.
		if (type != Type.ARRAY) { type = Type.ARRAY; list.Clear(); keys.Clear(); }
		list.Add(obj);
	}

	// One argument: appends the value, as Add does (the callers build arrays of ints with it).
	public void AddField(int val) { Add(val); }

	public void AddField(string name, bool val) { AddField(name, Bln(val)); }
	public void AddField(string name, float val) { AddField(name, Num(val)); }
	public void AddField(string name, int val) { AddField(name, Num((long)val)); }
	public void AddField(string name, long val) { AddField(name, Num(val)); }
	public void AddField(string name, string val) { AddField(name, Str(val)); }

	public void AddField(string name, JSONObject obj)
	{
		if (obj == null) return;
		// The real JSONObject turns an array into an object by giving its existing items the keys
		// "0", "1" and so on; this stub drops those items instead.
		if (type != Type.OBJECT) { type = Type.OBJECT; list.Clear(); keys.Clear(); }
		keys.Add(name);
		list.Add(obj);
	}

	public JSONObject GetField(string name)
	{
		if (type != Type.OBJECT) return null;
		int k = keys.IndexOf(name);
		return k < 0 ? null : (JSONObject)list[k];
	}

	public bool HasField(string name) { return GetField(name) != null; }

	public JSONObject this[string name] { get { return GetField(name); } }

	public int Count { get { return list.Count; } }

	public JSONObject this[int index] { get { return index < list.Count ? (JSONObject)list[index] : null; } }

	public int GetInt(string name) { return GetInt(name, 0); }

	public int GetInt(string name, int fallback)
	{
		JSONObject f = GetField(name);
		if (f == null || f.type != Type.NUMBER) return fallback;
		return f.useInt ? (int)f.i : (int)f.n;
	}

	public string GetString(string name, string fallback)
	{
		JSONObject f = GetField(name);
		return f != null && f.type == Type.STRING ? f.str : fallback;
	}

	public bool GetBool(string name) { return GetBool(name, false); }

	public bool GetBool(string name, bool fallback)
	{
		JSONObject f = GetField(name);
		return f != null && f.type == Type.BOOL ? f.b : fallback;
	}

	public string print() { return print(false); }

	public string print(bool pretty)
	{
		var sb = new StringBuilder();
		Print(sb, pretty, 0);
		return sb.ToString();
	}

	public override string ToString() { return print(); }

	void Print(StringBuilder sb, bool pretty, int depth)
	{
		switch (type)
		{
			case Type.STRING: Quote(sb, str); break;
			case Type.NUMBER:
				if (useInt) sb.Append(i.ToString(CultureInfo.InvariantCulture));
				else if (n == MathF.Floor(n) && Math.Abs(n) < 1e15f) sb.Append(((long)n).ToString(CultureInfo.InvariantCulture));
				else sb.Append(n.ToString("R", CultureInfo.InvariantCulture));
				break;
			case Type.BOOL: sb.Append(b ? "true" : "false"); break;
			case Type.OBJECT:
			case Type.ARRAY:
				bool obj = type == Type.OBJECT;
				sb.Append(obj ? '{' : '[');
				for (int k = 0; k < list.Count; k++)
				{
					if (k > 0) sb.Append(',');
					if (pretty) sb.Append('\n').Append('\t', depth + 1);
					if (obj) { Quote(sb, (string)keys[k]); sb.Append(pretty ? ": " : ":"); }
					((JSONObject)list[k]).Print(sb, pretty, depth + 1);
				}
				if (pretty && list.Count > 0) sb.Append('\n').Append('\t', depth);
				sb.Append(obj ? '}' : ']');
				break;
			default: sb.Append("null"); break;
		}
	}

	// Escapes a string for JSON; a kept \uXXXX sequence goes out as it came in.
	static void Quote(StringBuilder sb, string s)
	{
		sb.Append('"');
		for (int k = 0; k < s.Length; k++)
		{
			char c = s[k];
			switch (c)
			{
				case '"': sb.Append("\\\""); break;
				case '\\':
					if (k + 5 < s.Length && s[k + 1] == 'u' && IsHex(s, k + 2)) sb.Append('\\');
					else sb.Append("\\\\");
					break;
				case '\n': sb.Append("\\n"); break;
				case '\r': sb.Append("\\r"); break;
				case '\t': sb.Append("\\t"); break;
				case '\b': sb.Append("\\b"); break;
				case '\f': sb.Append("\\f"); break;
				default:
					if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
					else sb.Append(c);
					break;
			}
		}
		sb.Append('"');
	}

	static bool IsHex(string s, int at)
	{
		for (int k = at; k < at + 4; k++) if (!Uri.IsHexDigit(s[k])) return false;
		return true;
	}

	/// <summary>
	/// In the real JSONObject this conversion is only a null check, so a parsed null value still
	/// counts as true there; here a NULL-typed object is false.
	/// </summary>
	public static implicit operator bool(JSONObject o) { return (object)o != null && o.type != Type.NULL; }
}
