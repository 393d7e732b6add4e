/*
 * Forwards calls to static methods of the Android Java class named by Property.BundleIdentifier
 * plus ".NetworkNative", for version numbers, device id, user agent, session token, host and push
 * messages. It works as Native does: each wrapper hands a method name and its arguments to a
 * private helper that opens the class, makes one static call and disposes of it.
 */
using UnityEngine;

/// <summary>
/// Bridge to the phone's Java class "&lt;bundle id&gt;.NetworkNative" (app version, device id, user agent, push).
/// </summary>
public class NetworkNative
{
	private static void CallStatic(string methodName, params object[] args)
	{
		using (AndroidJavaClass native = new AndroidJavaClass(Property.BundleIdentifier + ".NetworkNative")) {
			native.CallStatic(methodName, args);
		}
	}

	private static T CallStatic<T>(string methodName, params object[] args)
	{
		using (AndroidJavaClass native = new AndroidJavaClass(Property.BundleIdentifier + ".NetworkNative")) {
			return native.CallStatic<T>(methodName, args);
		}
	}

	public static string getNativeVersionName() { return CallStatic<string>("getNativeVersionName"); }
	public static int getNativeVersionCode() { return CallStatic<int>("getNativeVersionCode"); }
	public static string getNativeVersionNameRelease() { return CallStatic<string>("getNativeVersionNameRelease"); }
	public static int getNativeVersionCodeEx() { return CallStatic<int>("getNativeVersionCodeEx"); }
	public static string getDefaultUserAgent() { return CallStatic<string>("getDefaultUserAgent"); }
	public static bool IsNewVersionAppExists() { return CallStatic<bool>("IsNewVersionAppExists"); }
	public static void setSidToken(string token) { CallStatic("setSidToken", token); }
	/// <summary>
	/// The caller passes nothing; the Java side always gets the value of AbstractNetworkAction.HOST
	/// at the moment this runs.
	/// </summary>
	public static void setHost() { CallStatic("setHost", AbstractNetworkAction.HOST); }
	public static string getUniqueDeviceId() { return CallStatic<string>("getUniqueDeviceId"); }
	public static void createRegistrationId() { CallStatic("createRegistrationId"); }
	public static string GetMessageFromGCM() { return CallStatic<string>("GetMessageFromGCM"); }
}
