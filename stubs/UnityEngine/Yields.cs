// Stand-in for Unity's yield instructions: what a coroutine can wait on (Engine.Frame resumes it).
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string methodName;
        internal IEnumerator routine;
        internal object waitingOn;
        internal float resumeTime;
        internal int stepFrame;
        internal bool done;
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// Only 0 or 1 here; Unity's progress passes through the values in between while the
        /// operation runs.
        /// </summary>
        public float progress => isDone ? 1f : 0f;
    }
}
