// Stand-in for Unity's Java bridge (AndroidJavaObject/AndroidJavaClass): no Java here; static calls are recorded by
// method name and answer the type's default.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        public static List<string> Calls = new List<string>();

        public T CallStatic<T>(string methodName, params object[] args) { Calls.Add(methodName); return default; }
        public void CallStatic(string methodName, params object[] args) => Calls.Add(methodName);
        public T GetStatic<T>(string fieldName) => default;
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { }
    }
}
