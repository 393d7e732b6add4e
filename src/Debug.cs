/// <summary>
/// The game's log: forwards to UnityEngine.Debug. attact, skill and demage hold the battle texts QuizManager resets.
/// </summary>
public class Debug
{
	public static string attact = string.Empty;
	public static string skill = string.Empty;
	public static string demage = string.Empty;

	public static void Log(object message)
	{
		UnityEngine.Debug.Log(message);
	}

	public static void LogWarning(object message)
	{
		UnityEngine.Debug.LogWarning(message);
	}

	public static void LogError(object message)
	{
		UnityEngine.Debug.LogError(message);
	}
}
