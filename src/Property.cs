/// <summary>
/// Build properties of the app; Platform.SetApp sets the bundle id from runtime.config.
/// </summary>
public class Property
{
	public static string BundleIdentifier = string.Empty;
}
