// Stands in for the ex2D v1 sprite plugin (exDev): sprites, sprite fonts, borders, sprite animations, atlases; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class exAtlas : Object
{
	// The atlas's element names; a blank atlas has none.
	public List<string> names = new List<string>();

	public int GetIndexByName(string name) { return names.IndexOf(name); }
}

public class exPlane : MonoBehaviour
{
	public Camera renderCamera;
	public float width;
	public float height;
	public Vector2 scale = Vector2.one;

	// Would rebuild the mesh from the changed settings; the stand-in draws nothing.
	public void Commit() { }
}

public class exSprite : exPlane
{
	public exAtlas atlas;
	public int index = -1;
	public Color color = Color.white;

	public void SetSprite(exAtlas atlas, int index) { SetSprite(atlas, index, true); }

	public void SetSprite(exAtlas atlas, int index, bool useSpriteSize)
	{
		this.atlas = atlas;
		this.index = index;
	}
}

public class exSpriteFont : exPlane
{
	string shown = "";
	public Color topColor = Color.white;
	public Color botColor = Color.white;

	// What the font would show; a change is logged with the object's name, since there is no screen.
	public string text
	{
		get { return shown; }
		set
		{
			if (value == shown) return;
			shown = value;
			Debug.Log(name + ": " + value);
		}
	}
}

public class exSpriteBorder : exPlane { }

public class exSpriteAnimClip : Object
{
	public float length = 1f;
}

public class exSpriteAnimation : MonoBehaviour
{
	public List<exSpriteAnimClip> animations;
	string playing;
	float started;

	public void Play(string name)
	{
		playing = name;
		started = Time.time;
	}

	public bool IsPlaying(string name)
	{
		if (playing == null || (name != null && name != playing)) return false;
		exSpriteAnimClip clip = animations == null ? null : animations.Find(c => c != null && c.name == playing);
		return clip != null && Time.time - started < clip.length;
	}

	// Shows one frame of the named clip and stops there.
	public void SetFrame(string name, int frame) { playing = null; }
}

public class exViewportPosition : MonoBehaviour
{
	public float x;
	public float y;
}
