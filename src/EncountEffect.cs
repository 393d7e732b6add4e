/*
 * Passes progress and the transition texture to the inherited material on every rendered frame,
 * then blits the camera image through that material.
 */
using UnityEngine;
 
[AddComponentMenu("Image Effects/Encount Common")]
[ExecuteInEditMode]
public class EncountEffect : ImageEffectBase
{
	public float progress;
	public Texture2D transitionTex;
 
	void OnRenderImage (RenderTexture source, RenderTexture destination)
	{
		material.SetFloat("_Progress", progress);
		material.SetTexture ("_TransitionTex", transitionTex);
		Graphics.Blit (source, destination, material);
	} 
}
