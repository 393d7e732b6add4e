/*
 * Loads the present menu prefab as a child of this singleton. ChangeScene only records a request;
 * Update handles it on a later frame by destroying the current scene object and instantiating a
 * new one. Init requests the menu and starts the main background music.
 */
using System;
using UnityEngine;
public class PresentManager : EL_Singleton<PresentManager>
{
	public enum STATE
	{
		MAIN
	}

	public enum SCENE
	{
		NONE,
		MENU
	}

	private PresentManager.STATE state;

	private PresentManager.SCENE next_scene;

	private GameObject scene_object;

	protected override void Initialize()
	{
	}

	public void Init()
	{
		this.ChangeScene(PresentManager.SCENE.MENU);
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.BGM.Main);
	}

	private void Update()
	{
		PresentManager.SCENE nextScene = this.next_scene;
		if (nextScene != PresentManager.SCENE.MENU)
		{
		}
		else
		{
			// Reset to NONE before loading so each request builds the menu only once; NONE does
			// nothing.
			this.next_scene = PresentManager.SCENE.NONE;
			UnityEngine.Object.Destroy(this.scene_object);
			this.scene_object = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Present/PresentMenu"));
			this.scene_object.gameObject.transform.parent = base.gameObject.transform;
			this.scene_object.transform.localPosition = Vector3.zero;
		}
	}

	public void ChangeScene(PresentManager.SCENE scene)
	{
		this.next_scene = scene;
	}
}
