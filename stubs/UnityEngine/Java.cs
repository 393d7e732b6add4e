// Stand-in for UnityEngine.AndroidJavaClass and AndroidJavaObject: every call goes to the phone's Java side (Engine.JavaHandler).
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal readonly string target;

        internal AndroidJavaObject(string target, bool isClass) { this.target = target; }

        object Send(string method, object[] args, Type returnType)
        {
            Func<string, string, object[], Type, object> h = Engine.JavaHandler;
            // With no handler set, every call does nothing and gives null, or the default for a
            // value type, where Unity would reach the Java VM.
            return h == null ? null : h(target, method, args ?? new object[0], returnType);
        }

        static T As<T>(object r)
        {
            if (r is T t) return t;
            if (r == null || typeof(T) == typeof(AndroidJavaObject)) return default(T);
            return (T)Convert.ChangeType(r, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
        }

        public void Call(string methodName, params object[] args) => Send(methodName, args, typeof(void));
        public T Call<T>(string methodName, params object[] args) => As<T>(Send(methodName, args, typeof(T)));
        public void CallStatic(string methodName, params object[] args) => Send(methodName, args, typeof(void));
        public T CallStatic<T>(string methodName, params object[] args) => As<T>(Send(methodName, args, typeof(T)));

        // A static field that is itself a Java object is addressed as "<class>.<field>".
        public T GetStatic<T>(string fieldName)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(target + "." + fieldName, false);
            return As<T>(Send(fieldName, new object[0], typeof(T)));
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, true) { }
    }
}
