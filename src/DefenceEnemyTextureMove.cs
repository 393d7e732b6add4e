/*
 * Scrolls the main texture of this skinned mesh's first material diagonally, starting from a
 * random offset. Each frame adds 0.01 on both axes, regardless of frame time.
 */
using UnityEngine;

public class DefenceEnemyTextureMove : MonoBehaviour
{
	private new Material mat;
	private Vector2 offset = new Vector2();

	void Start()
	{
		var smr = GetComponent<SkinnedMeshRenderer>();
		// Renderer.materials hands back instanced materials, so the scrolling touches only this
		// renderer.
		mat = smr.materials[0];

		mat.SetTextureOffset(
		  "_MainTex",
		  new Vector2(Random.Range(0f, 1f), Random.Range(0f, 1f))
		  );
	}

	void Update()
	{
		offset.x = 0.01f;
		offset.y = 0.01f;

		Vector2 o = mat.GetTextureOffset("_MainTex");
		o += offset;

		// Wraps once past 10, keeping the offset bounded: 10.005 becomes 0.005.
		if(o.x > 10.0f)
		{
			o.x -= 10.0f;
		}
		if(o.y > 10.0f)
		{
			o.y -= 10.0f;
		}

		mat.SetTextureOffset("_MainTex", o);
	}
}
