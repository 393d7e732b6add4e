/*
 * Deletes a shader folder under persistent data storage. It also reports whether the default user
 * agent contains any string from a fixed model list.
 */
using UnityEngine;
using System.IO;

namespace Game.Device{

/// <summary>
/// デバイスでエラーを起こすプログラムの対策作成
/// </summary>
internal class Shabby {
	public static void DeleteShaderCache()
	{
		string shaderPath = Application.persistentDataPath + "/" + "shader";
		if (Directory.Exists(shaderPath)) {
			Directory.Delete(shaderPath, true);
		}
	}

	public static bool CheckNotSupportShaderCache() {
		string[] ngModels = { 
			"P-02D", 
			"P-02E", 
			"P-04D", 
			"P-05D", 
			"F-05D", 
			"101P", 
			"102P" 
		};

		var agent = NetworkNative.getDefaultUserAgent();
		// A null or empty agent returns false. Otherwise the first substring match returns true.
		if (string.IsNullOrEmpty(agent)) {
			return false;
		}

		foreach (var model in ngModels) {
			if (agent.Contains(model)) {
				return true;
			}
		}
		return false;
	}
}

}
