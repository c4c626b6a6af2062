// Stand-in for Unity's MonoBehaviour: coroutines, Invoke and print; Engine runs the lifecycle calls.
using System.Collections;
using System.Linq;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartRoutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Engine.FindMethod(GetType(), methodName, value);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return Engine.StartRoutine(this, (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }), methodName);
        }

        public void StopCoroutine(string methodName)
        {
            foreach (var c in Engine.routines.Where(c => c.owner == this && c.methodName == methodName)) c.done = true;
        }

        public void StopAllCoroutines()
        {
            foreach (var c in Engine.routines.Where(c => c.owner == this)) c.done = true;
        }

        public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Time.time + time));

        public static void print(object message) => Debug.Log(message);
    }
}
