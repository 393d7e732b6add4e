/*
 * Stores each preference as two Base64 ciphertexts: the AES-encrypted key maps to the
 * AES-encrypted value. The AES key and IV are derived once from APP_SECRET and cached, so the same
 * text always encrypts to the same Base64. That is what lets every lookup recompute the stored key
 * from the plain one. The typed setters and getters go through SetString and GetString as
 * invariant-culture text. Every SetString also records the plain key in a newline-joined list,
 * which is itself stored encrypted under KEY_LIST.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Encrypted preferences over PlayerPrefs: key and value are stored AES-encrypted (Base64) with the app's key.
/// The list of its keys is kept too, so DeleteAll removes only these and leaves plain PlayerPrefs alone.
/// </summary>
public class CryptoPrefs
{
	private const string APP_SECRET = "QuizRPG.CryptoPrefs.v1";
	private const string KEY_LIST = "__CryptoPrefsKeys";

	private static byte[] aesKey;
	private static byte[] aesIV;

	public static void SetString(string key, string value)
	{
		// A null value is stored as an empty string. AddKey rewrites the key list only when the
		// key is new.
		PlayerPrefs.SetString(Encrypt(key), Encrypt(value ?? string.Empty));
		AddKey(key);
	}

	public static string GetString(string key, string defaultValue)
	{
		string encryptedKey = Encrypt(key);
		if (!PlayerPrefs.HasKey(encryptedKey)) {
			return defaultValue;
		}
		// A stored value that does not decrypt yields the default rather than an exception.
		string value = Decrypt(PlayerPrefs.GetString(encryptedKey, string.Empty));
		return (value == null) ? defaultValue : value;
	}

	public static void SetInt(string key, int value)
	{
		SetString(key, value.ToString(CultureInfo.InvariantCulture));
	}

	public static int GetInt(string key, int defaultValue)
	{
		int value;
		// A missing key gives null, which TryParse rejects, so both a missing key and non-numeric
		// text return the default.
		return int.TryParse(GetString(key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
	}

	public static void SetFloat(string key, float value)
	{
		// The "R" format round-trips, so GetFloat returns the exact float that was stored.
		SetString(key, value.ToString("R", CultureInfo.InvariantCulture));
	}

	public static float GetFloat(string key, float defaultValue)
	{
		float value;
		return float.TryParse(GetString(key, null), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
	}

	public static bool HasKey(string key)
	{
		return PlayerPrefs.HasKey(Encrypt(key));
	}

	public static void DeleteKey(string key)
	{
		PlayerPrefs.DeleteKey(Encrypt(key));
		List<string> keys = GetKeys();
		// The key list is rewritten only when the key was in it.
		if (keys.Remove(key)) {
			SetKeys(keys);
		}
	}

	public static void DeleteAll()
	{
		// Only listed keys are removed, and then the list entry itself is deleted.
		foreach (string key in GetKeys()) {
			PlayerPrefs.DeleteKey(Encrypt(key));
		}
		PlayerPrefs.DeleteKey(Encrypt(KEY_LIST));
	}

	public static void Save()
	{
		PlayerPrefs.Save();
	}

	private static void AddKey(string key)
	{
		List<string> keys = GetKeys();
		if (!keys.Contains(key)) {
			keys.Add(key);
			SetKeys(keys);
		}
	}

	private static List<string> GetKeys()
	{
		List<string> keys = new List<string>();
		string encryptedKey = Encrypt(KEY_LIST);
		if (PlayerPrefs.HasKey(encryptedKey)) {
			string list = Decrypt(PlayerPrefs.GetString(encryptedKey, string.Empty));
			if (!string.IsNullOrEmpty(list)) {
				// An empty or undecryptable list gives no keys.
				keys.AddRange(list.Split('\n'));
			}
		}
		return keys;
	}

	private static void SetKeys(List<string> keys)
	{
		PlayerPrefs.SetString(Encrypt(KEY_LIST), Encrypt(string.Join("\n", keys.ToArray())));
	}

	private static Aes CreateAes()
	{
		// Computed on the first call only. SHA-256 yields 32 bytes for an AES-256 key, and MD5
		// yields 16 bytes, matching AES's block-sized IV.
		if (aesKey == null) {
			using (SHA256 sha = SHA256.Create()) {
				aesKey = sha.ComputeHash(Encoding.UTF8.GetBytes(APP_SECRET));
			}
			using (MD5 md5 = MD5.Create()) {
				aesIV = md5.ComputeHash(Encoding.UTF8.GetBytes(APP_SECRET));
			}
		}
		// A fresh Aes object is made per call, and the callers' using blocks dispose it.
		Aes aes = Aes.Create();
		aes.Key = aesKey;
		aes.IV = aesIV;
		return aes;
	}

	private static string Encrypt(string text)
	{
		using (Aes aes = CreateAes()) {
			using (ICryptoTransform encryptor = aes.CreateEncryptor()) {
				byte[] input = Encoding.UTF8.GetBytes(text);
				// Uses Aes's default mode and padding, so any text, including an empty one,
				// encrypts to at least one block.
				return Convert.ToBase64String(encryptor.TransformFinalBlock(input, 0, input.Length));
			}
		}
	}

	/// <summary>
	/// Null when the stored text is not one this class wrote.
	/// </summary>
	private static string Decrypt(string text)
	{
		try {
			using (Aes aes = CreateAes()) {
				using (ICryptoTransform decryptor = aes.CreateDecryptor()) {
					// Text that is not Base64 throws FormatException, and a wrong key or bad
					// padding throws CryptographicException; both are turned into null.
					byte[] input = Convert.FromBase64String(text);
					return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(input, 0, input.Length));
				}
			}
		} catch (FormatException) {
			return null;
		} catch (CryptographicException) {
			return null;
		}
	}
}
