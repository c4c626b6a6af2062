// Stand-in for Unity's Java bridge (AndroidJavaObject/AndroidJavaClass): no Java here; static calls are recorded by
// method name and answer the type's default; a call that answers nothing (an activity launched) shows on the screen.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        public static List<string> Calls = new List<string>();
        internal string className;

        public T CallStatic<T>(string methodName, params object[] args) { Calls.Add(methodName); return default; }
        public void CallStatic(string methodName, params object[] args)
        {
            Calls.Add(methodName);
            Engine.Show("android: " + className + "." + methodName + " " + string.Join(" ", args.OfType<string>()));
        }
        public T GetStatic<T>(string fieldName) => default;
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { this.className = className; }
    }
}
