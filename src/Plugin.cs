/*
 * Bridges C# calls into Java by calling fixed dispatcher methods on the current Unity activity.
 * Each call passes the target function name and all its arguments converted to strings. Every call
 * looks up the activity again and disposes the Java handles afterwards. The public variants differ
 * only in which dispatcher they name and which return type they read back. This works only where
 * AndroidJavaClass is available.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;


public class Plugin
{
    /// <summary>
    /// args is expanded as the Java parameters, so the dispatcher receives the function name and a
    /// String array.
    /// </summary>
    private static void U3dNdCall(string methodName, params object[] args)
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject obj = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                obj.Call(methodName, args);
            }
        }
    }
    
    private static T U3dNdCall<T>(string methodName, params object[] args)
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject obj = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                return obj.Call<T>(methodName, args);
            }
        }
    }

    /// <summary>
    /// Numbers are formatted with the invariant culture, so 1.5f becomes "1.5" on any device
    /// locale; bools become lowercase "true" or "false". A null element throws when ToString is
    /// called on it.
    /// </summary>
    private static string[] getStringsByObjects(params object[] args)
    {
        List<string> str = new List<string>();
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] is bool)
            {
                str.Add((bool)args[i] ? "true" : "false");
            }
            else if (args[i] is IFormattable)
            {
                str.Add(((IFormattable)args[i]).ToString(null, CultureInfo.InvariantCulture));
            }
            else
            {
                str.Add(args[i].ToString());
            }
        }

        return str.ToArray();
    }

    /// <summary>
    /// Gives each argument a type code in order: int 0, float 1, double 2, long 3, bool 4, string
    /// 5. Any other type throws.
    /// </summary>
    private static int[] getTypesByObjects(params object[] args)
    {
        List<int> types = new List<int>();
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] is int)
            {
                types.Add(0);
            }
            else if (args[i] is float)
            {
                types.Add(1);
            }
            else if (args[i] is double)
            {
                types.Add(2);
            }
            else if (args[i] is long)
            {
                types.Add(3);
            }
            else if (args[i] is bool)
            {
                types.Add(4);
            }
            else if (args[i] is string)
            {
                types.Add(5);
            }
            else
            {
                throw new Exception(string.Format("不支持此类型  {0}",args[i].GetType().ToString())); 
            }
        }       
        return types.ToArray();
    }


    public static void CallFunctionNoReturn(string function, params object[] args)
    {
        // The Java side receives every argument as one String array and must parse any numbers
        // back itself.
        U3dNdCall("CallFunctionNoReturn", function, getStringsByObjects(args));
    }

    public static string CallFunctionReturnString(string function, params object[] args)
    {
        return U3dNdCall<string>("CallFunctionReturnString", function, getStringsByObjects(args));
    }

    public static bool CallFunctionReturnBool(string function, params object[] args)
    {
        return U3dNdCall<bool>("CallFunctionReturnBool", function, getStringsByObjects(args));
    }

    public static int CallFunctionReturnInt(string function, params object[] args)
    {
        return U3dNdCall<int>("CallFunctionReturnInt", function, getStringsByObjects(args));
    }

    public static float CallFunctionReturnFloat(string function, params object[] args)
    {
        return U3dNdCall<float>("CallFunctionReturnFloat", function, getStringsByObjects(args));
    }

    public static long CallFunctionReturnLong(string function, params object[] args)
    {
        return U3dNdCall<long>("CallFunctionReturnLong", function, getStringsByObjects(args));
    }

}
