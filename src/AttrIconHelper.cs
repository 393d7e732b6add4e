/*
 * Loads a texture chosen by an attribute bit set and puts it on this object's material.
 */
using UnityEngine;
using System.IO;

public class AttrIconHelper : MonoBehaviour {
	[SerializeField]
	private string basePath;

	[SerializeField]
	private string prefix;

	[SerializeField]
	private string suffix;

	[SerializeField]
	private string fire;

	[SerializeField]
	private string water;

	[SerializeField]
	private string thunder;

	public void SetAttribute(int attr)
	{
		string s = string.Empty;

		// The name is prefix, then the parts for bits 1, 2 and 4 in that order, then suffix. For
		// example, attr 5 gives prefix + fire + thunder + suffix, combined under basePath.
		if((attr & 1) > 0)
		{
			s += fire;
		}
		if((attr & 2) > 0)
		{
			s += water;
		}
		if((attr & 4) > 0)
		{
			s += thunder;
		}
		string fileName = prefix + s + suffix;
		string path = Path.Combine(basePath, fileName);
		renderer.material.mainTexture = (Texture2D)Resources.Load(path);
	}
}
