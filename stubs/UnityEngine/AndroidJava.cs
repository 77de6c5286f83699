// Stand-in for UnityEngine's AndroidJavaObject and AndroidJavaClass (Unity engine): the phone's
// Java side. No Java runs: every call goes to AndroidDevice, which records it ("cls.method(args)",
// also printed to standard error) and answers through its Handler, or default(T) without one.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class AndroidDevice
    {
        // (class name, method or static field name, arguments) -> answer; null leaves default(T).
        public static Func<string, string, object[], object> Handler;
        public static List<string> Calls = new List<string>();

        internal static T Dispatch<T>(string cls, string method, object[] args, bool field = false)
        {
            string call = cls + "." + method + (field ? "" : "(" + string.Join(", ", args.Select(a => a ?? "null")) + ")");
            Calls.Add(call);
            Console.Error.WriteLine("[Android] " + call);
            object r = Handler?.Invoke(cls, method, args);
            if (r == null) return default(T);
            if (r is T t) return t;
            return (T)Convert.ChangeType(r, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    public class AndroidJavaObject : IDisposable
    {
        public readonly string className;
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        public T Call<T>(string methodName, params object[] args) { return AndroidDevice.Dispatch<T>(className, methodName, args); }
        public void CallStatic(string methodName, params object[] args) { AndroidDevice.Dispatch<object>(className, methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) { return AndroidDevice.Dispatch<T>(className, methodName, args); }
        public T GetStatic<T>(string fieldName) { return AndroidDevice.Dispatch<T>(className, fieldName, new object[0], true); }
        public void Dispose() { }
        public override string ToString() { return className; }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
