// Stand-in for the phone's Java side: UnityPlayer.currentActivity (Plugin), the Native, NetworkNative and AppHelper classes.
using System;
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class JavaSide
{
    const string VersionName = "1.2.7";
    const int VersionCode = 100;
    const string UserAgent = "Mozilla/5.0 (Linux; Android 4.4)";

    static readonly ConcurrentQueue<Action> pending = new ConcurrentQueue<Action>();
    static string deviceId;

    public static void Install()
    {
        // A stable fake device id, made from the data folder path.
        deviceId = Md5(Engine.DataPath).Substring(0, 16);
        Engine.JavaHandler = Handle;
    }

    // What the Java side sends back to Unity (UnitySendMessage) arrives on the next frame.
    public static void RunPending()
    {
        while (pending.TryDequeue(out Action a)) a();
    }

    static void SendLater(string objectName, string method, string message) => pending.Enqueue(() =>
    {
        GameObject go = GameObject.Find(objectName);
        if (go == null) UnityEngine.Debug.LogError("java: UnitySendMessage: no object " + objectName);
        else go.SendMessage(method, message);
    });

    static string Md5(string s)
    {
        StringBuilder b = new StringBuilder();
        foreach (byte x in MD5.HashData(Encoding.UTF8.GetBytes(s))) b.Append(x.ToString("x2"));
        return b.ToString();
    }

    static object Handle(string target, string method, object[] args, Type returnType)
    {
        if (target == "com.unity3d.player.UnityPlayer.currentActivity" && method.StartsWith("CallFunction") && args.Length > 0)
            return Activity(args[0] as string, args.Length > 1 ? args[1] as string[] ?? new string[0] : new string[0]);
        if (target.EndsWith(".Native") || target.EndsWith(".NetworkNative")) return Native(method, args);
        Log(target + "." + method, args);
        return null;
    }

    // Plugin.cs: currentActivity.CallFunction*(function, string[] args).
    static object Activity(string function, string[] args)
    {
        switch (function)
        {
            case "GetVersionCode": return VersionCode;
            case "GetVersionName": return VersionName;
            case "IsInitialized": return true;
            case "Login":
            case "ReLogin":
                Log(function, args);
                SendLater("PluyginNotify", "PlayerLoginSuccess", "");
                return null;
            case "GetLoginData": return deviceId + "||000000000000000";
            case "BuyItemWithInfo":
                Log(function, args, " -> unpaid");
                return null;
            default:
                Log(function, args);
                return null;
        }
    }

    // The game's Native and NetworkNative bridges: CallStatic(method, args).
    static object Native(string method, object[] args)
    {
        switch (method)
        {
            case "getNativeVersionName":
            case "getNativeVersionNameRelease": return VersionName;
            case "getNativeVersionCode":
            case "getNativeVersionCodeEx": return VersionCode;
            case "getUniqueDeviceId": return deviceId;
            case "getDefaultUserAgent": return UserAgent;
            case "GetMessageFromGCM": return "";
            case "IsNewVersionAppExists": return false;
            case "getSoundResume": return 0;
            case "Md5Sum": return Md5(Convert.ToString(args.Length > 0 ? args[0] : ""));
            case "getAPKListFromDevice":
            case "GetInstallReferrer": return "";
            case "androidLog":
                Log(method, args);
                return null;
            case "applicationQuit":
                Application.Quit();
                return null;
            case "RequestPurchase":
            case "RestorePurchasedItem":
                Log(method, args, " -> unpaid");
                return null;
            default:
                Log(method, args);
                return null;
        }
    }

    static void Log(string function, object[] args, string note = "")
    {
        string[] s = Array.ConvertAll(args ?? new object[0], a => a is string[] arr ? "[" + string.Join(",", arr) + "]" : Convert.ToString(a));
        UnityEngine.Debug.Log("java: " + function + "(" + string.Join(", ", s) + ")" + note);
    }
}
