/*
 * Creates one instance of T in the static constructor and returns it from Instance.
 */
using System;
using System.Runtime.CompilerServices;
public class Singleton<T> where T: new() {
    protected static T instance;

    protected Singleton()
    {
    }

    static Singleton() {
        T local = default(T);
        // For reference types the default is null, so an instance is created; value types keep
        // their default value.
        instance = (local == null) ? Activator.CreateInstance<T>() : default(T);
    }

    public static T Instance {
        get {
            return instance;
        }
    }
}
