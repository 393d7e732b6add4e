/*
 * Holds a string-to-string config dictionary decoded from bytes by ByteReader. Typed getters parse
 * the stored string and fall back to a caller's default. It also has file helpers that read a
 * whole file, delete files by pattern and copy a folder tree.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class Runtime {
	public const string Payment = "Payment";
    public const string Branch = "Branch";
    public const string NeedSDKQuitWindow = "SDKNeedQuitWindow";
	public const string AppName = "AppName";
    public const string BundleId = "BundleId";
    public const string LogoBackcolor = "LogoBackcolor";

    /// <summary>
    /// Starts empty, so every getter returns its default before Initialize; a null buffer keeps the
    /// earlier contents.
    /// </summary>
    private static Dictionary<string, string> mRuntime = new Dictionary<string, string>();
	
	public static void Initialize(byte[] buffer)
    {
        if (buffer == null)
        {
            return;
        }

        mRuntime = ReadByteDictionary(buffer);
	}

    public static Dictionary<string, string> ReadByteDictionary(byte[] buffer)
    {
        if (buffer == null)
        {
            return new Dictionary<string, string>();
        }
        ByteReader reader = new ByteReader(buffer);
        return reader.ReadDictionary();
    }

    /// <summary>
    /// A missing key returns def.
    /// </summary>
    public static string GetString(string key, string def) {
        if (mRuntime != null && mRuntime.ContainsKey(key))
        {
            return mRuntime[key];
        }
        return def;
	}

    /// <summary>
    /// Missing keys reach the parsers as an empty string, so a missing value and an unparseable
    /// value both give def.
    /// </summary>
    public static int GetInt(string key, int def) {
        return SelfGetInt(GetString(key, string.Empty), def);
	}

    public static float GetFloat(string key, float def) {
        return SelfGetFloat(GetString(key, string.Empty), def);
	}

    public static bool GetBool(string key, bool def) {
        return SelfGetBool(GetString(key, string.Empty), def);
	}

    public static Color GetColor(string key, Color def) {
        return SelfGetColor(GetString(key, string.Empty), def);
	}

    public static List<string> GetArray(string key) {
		return SelfGetArray(GetString(key, string.Empty));
	}

    protected static int SelfGetInt(string str, int def) {
        int result;
		if (!string.IsNullOrEmpty(str) && int.TryParse(str, out result)) {
			return result;
		}
		return def;
	}

    protected static float SelfGetFloat(string str, float def) {
        float result;
		// Invariant culture means "0.5" parses the same on every locale.
		if (!string.IsNullOrEmpty(str) && float.TryParse(str, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out result)) {
			return result;
		}
		return def;
	}

    /// <summary>
    /// Integers are tried first, so "0" gives false while "2" and "-1" give true. Otherwise
    /// bool.TryParse accepts "true" or "False" in any case, and anything else returns def.
    /// </summary>
    protected static bool SelfGetBool(string str, bool def) {
        if (!string.IsNullOrEmpty(str)) {
            int intValue;
            if (int.TryParse(str, out intValue))
            {
				return intValue == 0 ? false : true;
			}

            bool b;
            if (bool.TryParse(str, out b))
            {
				return b;
			}
		}
		return def;
	}

    /// <summary>
    /// "a,b" gives ["a","b"] with no trimming, so "a, b" keeps " b"; an empty string gives an empty
    /// list.
    /// </summary>
    protected static List<string> SelfGetArray(string str) {
        List<string> result = new List<string>();
		if (!string.IsNullOrEmpty(str)) {
            string[] subStrs = str.Split(',');
			result.AddRange(subStrs);
			return result;
		}
		return result;
	}

    /// <summary>
    /// Needs at least four comma parts in r, g, b, a order, and extra parts are ignored. An
    /// unparseable part uses the default's channel, so "1,0.5,x,1" with a white default gives (1,
    /// 0.5, 1, 1).
    /// </summary>
    protected static Color SelfGetColor(string str, Color def) {
        List<string> strs = SelfGetArray(str);
		if (strs.Count >= 4) {
            return new Color(SelfGetFloat(strs[0], def.r), SelfGetFloat(strs[1], def.g), SelfGetFloat(strs[2], def.b), SelfGetFloat(strs[3], def.a));
		}
		return def;
	}

    /// <summary>
    /// Returns null when the file is missing or when any exception is raised and logged.
    /// </summary>
    public static byte[] GetNormalBuffer(string fileName)
    {
        try
        {
            if (!File.Exists(fileName))
            {
		return null;
	}
            FileStream stream = File.OpenRead(fileName);
            if (stream == null)
            {
                throw new Exception(string.Format("FileStream is null file : {0}", fileName));
            }
            long len = stream.Length;
            byte[] buffer = new byte[len];
            stream.Read(buffer, 0, (int)len);
            stream.Close();
            return buffer;
        }
        catch (Exception e)
        {
            Debug.LogError(string.Format("GetNormalBuffer is error : {0}", e.ToString()));
        }
        return null;
	}

    /// <summary>
    /// type is a search pattern such as "*.txt"; only files directly in the folder are deleted, not
    /// those in subfolders.
    /// </summary>
    public static void DelFiles(string sourceFolder, string type)
    {
        if (!Directory.Exists(sourceFolder))
        {
            return;
        }

        string[] srcFiles = Directory.GetFiles(sourceFolder, type);
        foreach (string srcFile in srcFiles)
        {
            File.Delete(srcFile);
        }
    }
		
    /// <summary>
    /// Copies matching files with overwrite, then recurses into every subfolder. Destination
    /// folders are created even when they end up with no matching files. A missing source folder
    /// throws.
    /// </summary>
    public static void CopyFolder(string sourceFolder, string destFolder, string type)
    {
        if (!Directory.Exists(destFolder))
        {
            Directory.CreateDirectory(destFolder);
        }

        string[] srcFiles = Directory.GetFiles(sourceFolder, type);
        foreach (string srcFile in srcFiles)
        {
            string destFileName = Path.GetFileName(srcFile);
            string destPathAndFile = Path.Combine(destFolder, destFileName);
            File.Copy(srcFile, destPathAndFile, true);
        }
        string[] subFolders = Directory.GetDirectories(sourceFolder);
        foreach (var subFolder in subFolders)
        {
            string subFolderName = Path.GetFileName(subFolder);
            string subDestFolder = Path.Combine(destFolder, subFolderName);
            CopyFolder(subFolder, subDestFolder, type);
        }
    }
}
