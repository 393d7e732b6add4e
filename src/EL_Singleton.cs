using UnityEngine;

/// <summary>
/// Base of the screen and manager components that exist once. A component registers itself when it
/// wakes; GetInstance and Instance give the registered one, or the one found in the scene, or null.
/// </summary>
public class EL_Singleton<T> : MonoBehaviour where T : EL_Singleton<T>
{
	private static T instance;

	public static T Instance
	{
		get { return GetInstance(); }
	}

	public static T GetInstance()
	{
		if (instance == null)
		{
			// A destroyed instance stays registered until another is found: it compares equal to null, yet its fields can be read (ResultManager reads the PvN quest's result).
			T found = (T)FindObjectOfType(typeof(T));
			if (found != null || (object)instance == null) instance = found;
		}
		return instance;
	}

	protected virtual void Awake()
	{
		if (instance == null || instance == this)
		{
			instance = (T)this;
			Initialize();
		}
	}

	protected virtual void Initialize()
	{
	}

	public void Init()
	{
	}
}
