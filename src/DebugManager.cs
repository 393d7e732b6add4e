using UnityEngine;

/// <summary>
/// Developer debug settings; not in the game's scenes, so callers find none and the cheat check stays in force.
/// </summary>
public class DebugManager : EL_Singleton<DebugManager>
{
	public bool isIgnoreCheatCheck = false;

	protected override void Initialize(){
	}
}
