/*
 * Forwards calls from C# to static methods of the Android Java class named by
 * Property.BundleIdentifier plus ".Native", for store links, purchases, device queries, logging
 * and quitting. Every public method is a one-line wrapper that hands its method name as a string,
 * and its arguments, to one of two private helpers. The Java side must therefore declare a static
 * method with that exact name and matching parameter types.
 */
using UnityEngine;

/// <summary>
/// Bridge to the phone's Java class "&lt;bundle id&gt;.Native" (market, purchase, device and app calls).
/// </summary>
public class Native
{
	/// <summary>
	/// Opens the Java class afresh on each call and disposes of it through the using block when the
	/// call returns, so nothing is cached between calls.
	/// </summary>
	private static void CallStatic(string methodName, params object[] args)
	{
		using (AndroidJavaClass native = new AndroidJavaClass(Property.BundleIdentifier + ".Native")) {
			native.CallStatic(methodName, args);
		}
	}

	/// <summary>
	/// Works like the helper above but returns the Java method's result converted to T, so T must
	/// match the Java return type: bool, int or string here.
	/// </summary>
	private static T CallStatic<T>(string methodName, params object[] args)
	{
		using (AndroidJavaClass native = new AndroidJavaClass(Property.BundleIdentifier + ".Native")) {
			return native.CallStatic<T>(methodName, args);
		}
	}

	public static void launchMyselfMarket() { CallStatic("launchMyselfMarket"); }
	public static void launchKumaHomeMarket() { CallStatic("launchKumaHomeMarket"); }
	public static bool hasKtBHome() { return CallStatic<bool>("hasKtBHome"); }
	public static string GetInstallReferrer() { return CallStatic<string>("GetInstallReferrer"); }
	public static void androidLog(string message) { CallStatic("androidLog", message); }
	public static string getAPKListFromDevice() { return CallStatic<string>("getAPKListFromDevice"); }
	public static string Md5Sum(string text) { return CallStatic<string>("Md5Sum", text); }
	public static void applicationQuit() { CallStatic("applicationQuit"); }
	/// <summary>
	/// The five arguments are passed by position, so their order here must match the Java method's
	/// parameter order.
	/// </summary>
	public static void RequestPurchase(string productName, string productId, int price, int count, string url) { CallStatic("RequestPurchase", productName, productId, price, count, url); }
	public static void RestorePurchasedItem(bool isManual) { CallStatic("RestorePurchasedItem", isManual); }
	public static void SetPurchaseType(int type) { CallStatic("SetPurchaseType", type); }
	public static int GetPurchaseType() { return CallStatic<int>("GetPurchaseType"); }
	public static void sendToAndroidWX(string appId, string message) { CallStatic("sendToAndroidWX", appId, message); }
	public static int getSoundResume() { return CallStatic<int>("getSoundResume"); }
	public static void ProcessKillCommit() { CallStatic("ProcessKillCommit"); }
	public static void TrackPageView(string page) { CallStatic("TrackPageView", page); }
	public static void LaunchMarket(string market) { CallStatic("LaunchMarket", market); }
	public static void BootBrowser(string url) { CallStatic("BootBrowser", url); }
}
