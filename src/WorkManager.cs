using UnityEngine;

/// <summary>
/// Resident in scene "Main": holds the objects that outlive a screen (e.g. the raid manager), parented under it,
/// until they are released.
/// </summary>
public class WorkManager : EL_Singleton<WorkManager>
{
	protected override void Initialize(){
	}

	public void ReleaseAllWorks()
	{
		foreach (Transform work in transform) {
			Destroy(work.gameObject);
		}
	}
}
