// Stands in for the Defective Studios JSONObject (old ArrayList-based version): parses and prints JSON.
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Text.Json;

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
		try
		{
			var r = new Utf8JsonReader(Encoding.UTF8.GetBytes(json));
			if (!r.Read()) return;
			Fill(ref r, this);
			if (r.Read()) throw new JsonException("extra text after the value");
		}
		catch (JsonException e)
		{
			type = Type.NULL; list.Clear(); keys.Clear(); str = null; n = 0; i = 0; useInt = false; b = false;
			UnityEngine.Debug.LogWarning("improper JSON formatting: " + e.Message);
		}
	}

	static void Fill(ref Utf8JsonReader r, JSONObject o)
	{
		switch (r.TokenType)
		{
			case JsonTokenType.StartObject:
				o.type = Type.OBJECT;
				while (r.Read() && r.TokenType != JsonTokenType.EndObject)
				{
					string key = Text(ref r);
					r.Read();
					var c = new JSONObject();
					Fill(ref r, c);
					o.keys.Add(key);
					o.list.Add(c);
				}
				break;
			case JsonTokenType.StartArray:
				o.type = Type.ARRAY;
				while (r.Read() && r.TokenType != JsonTokenType.EndArray)
				{
					var c = new JSONObject();
					Fill(ref r, c);
					o.list.Add(c);
				}
				break;
			case JsonTokenType.String: o.type = Type.STRING; o.str = Text(ref r); break;
			case JsonTokenType.Number:
				o.type = Type.NUMBER;
				if (r.TryGetInt64(out long l)) { o.i = l; o.useInt = true; o.n = l; }
				else o.n = (float)r.GetDouble();
				break;
			case JsonTokenType.True: o.type = Type.BOOL; o.b = true; break;
			case JsonTokenType.False: o.type = Type.BOOL; o.b = false; break;
		}
	}

	// The text of a string token with its escapes decoded, except \uXXXX, which stays as its 6 characters.
	static string Text(ref Utf8JsonReader r)
	{
		string s = Encoding.UTF8.GetString(r.ValueSpan);
		if (!r.ValueIsEscaped) return s;
		var sb = new StringBuilder(s.Length);
		for (int k = 0; k < s.Length; k++)
		{
			char c = s[k];
			if (c != '\\' || k + 1 >= s.Length) { sb.Append(c); continue; }
			char e = s[++k];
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
		return sb.ToString();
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

	public static implicit operator bool(JSONObject o) { return (object)o != null && o.type != Type.NULL; }
}
