/*
 * Keeps int, float and string settings in static dictionaries and writes them to persistent
 * storage only when Save is called. Each type has two caches: one backed by CryptoPrefs and one,
 * the NotEncrypt set, backed by UnityEngine.PlayerPrefs. Getters return the cached value when
 * present and otherwise fall back to the backing store with the given default, so a value that is
 * set but not yet saved is already visible to reads. Keys from the Key enum become their names
 * through ToString and share the same caches as plain string keys.
 */
using System.Collections.Generic;

namespace Game
{

class SaveData
{
	public enum Key
	{
		HOST_URL,
		IMAGE_HOST_URL,
		STG_WORLD_SELECTOR,
		HOST_DOMAIN,
	}
	
	public SaveData()
	{
	}
	
	/// <summary>
	/// Pending values by key name; an entry stays here after Save, so later reads keep coming from
	/// the cache instead of CryptoPrefs.
	/// </summary>
	static Dictionary<string, int> m_SaveDataInt = new Dictionary<string, int>();
	static Dictionary<string, float> m_SaveDataFloat = new Dictionary<string, float>();
	static Dictionary<string, string> m_SaveDataString = new Dictionary<string, string>();
	/// <summary>
	/// The NotEncrypt caches are separate, so one key name can hold different values in a
	/// CryptoPrefs cache and a PlayerPrefs cache.
	/// </summary>
	static Dictionary<string, int> m_SaveDataIntNotEncrypt = new Dictionary<string, int>();
	static Dictionary<string, float> m_SaveDataFloatNotEncrypt = new Dictionary<string, float>();
	static Dictionary<string, string> m_SaveDataStringNotEncrypt = new Dictionary<string, string>();
	
	public static void SetInt( SaveData.Key key, int val )
	{
		// Enum keys are stored under their member names, e.g. SetInt(Key.HOST_URL, 1) and
		// SetInt("HOST_URL", 1) write the same entry.
		SetInt(key.ToString(), val);
	}
	
	public static void SetInt( string key, int val )
	{
		m_SaveDataInt[key] = val;
	}
	
	public static int GetInt( SaveData.Key key, int defaultValue = 0 )
	{
		return GetInt(key.ToString(), defaultValue);
	}
	
	public static int GetInt( string key, int defaultValue = 0 )
	{
		// A cached entry shadows the stored one; CryptoPrefs is read only for keys not set since
		// the last delete, and it supplies the default when it has no value either.
		return m_SaveDataInt.ContainsKey(key) ? m_SaveDataInt[key] : CryptoPrefs.GetInt(key, defaultValue);
	}
	
	public static void SetFloat( SaveData.Key key, float val )
	{
		SetFloat(key.ToString(), val);
	}
	
	public static void SetFloat( string key, float val )
	{
		m_SaveDataFloat[key] = val;
	}
	
	public static float GetFloat( SaveData.Key key, float defaultValue = 0 )
	{
		return GetFloat(key.ToString(), defaultValue);
	}
	
	public static float GetFloat( string key, float defaultValue = 0 )
	{
		return m_SaveDataFloat.ContainsKey(key) ? m_SaveDataFloat[key] : CryptoPrefs.GetFloat(key, defaultValue);
	}
	
	public static void SetString( SaveData.Key key, string val )
	{
		SetString(key.ToString(), val);
	}
	
	public static void SetString( string key, string val )
	{
		m_SaveDataString[key] = val;
	}
	
	public static string GetString( SaveData.Key key, string defaultValue = "" )
	{
		return GetString(key.ToString(), defaultValue);
	}
	
	public static string GetString( string key, string defaultValue = "" )
	{
		return m_SaveDataString.ContainsKey(key) ? m_SaveDataString[key] : CryptoPrefs.GetString(key, defaultValue);
	}
	
	public static void SetIntNotEncrypt( string key, int val )
	{
		m_SaveDataIntNotEncrypt[key] = val;
	}
	
	public static int GetIntNotEncrypt( string key, int defaultValue = 0 )
	{
		return m_SaveDataIntNotEncrypt.ContainsKey(key) ? m_SaveDataIntNotEncrypt[key] : UnityEngine.PlayerPrefs.GetInt(key, defaultValue);
	}
	
	public static void SetFloatNotEncrypt( string key, float val )
	{
		m_SaveDataFloatNotEncrypt[key] = val;
	}
	
	public static float GetFloatNotEncrypt( string key, float defaultValue = 0 )
	{
		return m_SaveDataFloatNotEncrypt.ContainsKey(key) ? m_SaveDataFloatNotEncrypt[key] : UnityEngine.PlayerPrefs.GetFloat(key, defaultValue);
	}
	
	public static void SetStringNotEncrypt( string key, string val )
	{
		m_SaveDataStringNotEncrypt[key] = val;
	}
	
	public static string GetStringNotEncrypt( string key, string defaultValue = "" )
	{
		return m_SaveDataStringNotEncrypt.ContainsKey(key) ? m_SaveDataStringNotEncrypt[key] : UnityEngine.PlayerPrefs.GetString(key, defaultValue);
	}
	
	public static bool HasKey( string key )
	{
		// True if the key is in any of the six caches or in either store, whatever its type.
		return m_SaveDataInt.ContainsKey(key) || m_SaveDataFloat.ContainsKey(key) || m_SaveDataString.ContainsKey(key) || m_SaveDataIntNotEncrypt.ContainsKey(key) || m_SaveDataFloatNotEncrypt.ContainsKey(key) || m_SaveDataStringNotEncrypt.ContainsKey(key) || CryptoPrefs.HasKey(key) || UnityEngine.PlayerPrefs.HasKey(key);
	}
	
	public static void DeleteKey( string key )
	{
		// The key is removed from every cache and both stores because HasKey and the getters look
		// in all of them.
		m_SaveDataInt.Remove(key);
		m_SaveDataFloat.Remove(key);
		m_SaveDataString.Remove(key);
		m_SaveDataIntNotEncrypt.Remove(key);
		m_SaveDataFloatNotEncrypt.Remove(key);
		m_SaveDataStringNotEncrypt.Remove(key);
		CryptoPrefs.DeleteKey(key);
		UnityEngine.PlayerPrefs.DeleteKey(key);
	}
	
	public static void DeleteAll()
	{
		m_SaveDataInt.Clear();
		m_SaveDataFloat.Clear();
		m_SaveDataString.Clear();
		m_SaveDataIntNotEncrypt.Clear();
		m_SaveDataFloatNotEncrypt.Clear();
		m_SaveDataStringNotEncrypt.Clear();
		CryptoPrefs.DeleteAll();
	}
	
	public static void Save()
	{
		// Copies each cached value to its store; the caches are left filled, so another Save
		// writes the same values again.
		foreach ( KeyValuePair<string, int> p in m_SaveDataInt ) {
			CryptoPrefs.SetInt(p.Key, p.Value);
		}
		foreach ( KeyValuePair<string, float> p in m_SaveDataFloat ) {
			CryptoPrefs.SetFloat(p.Key, p.Value);
		}
		foreach ( KeyValuePair<string, string> p in m_SaveDataString ) {
			CryptoPrefs.SetString(p.Key, p.Value);
		}
		foreach ( KeyValuePair<string, int> p in m_SaveDataIntNotEncrypt ) {
			UnityEngine.PlayerPrefs.SetInt(p.Key, p.Value);
		}
		foreach ( KeyValuePair<string, float> p in m_SaveDataFloatNotEncrypt ) {
			UnityEngine.PlayerPrefs.SetFloat(p.Key, p.Value);
		}
		foreach ( KeyValuePair<string, string> p in m_SaveDataStringNotEncrypt ) {
			UnityEngine.PlayerPrefs.SetString(p.Key, p.Value);
		}
		CryptoPrefs.Save();
	}
}

}
