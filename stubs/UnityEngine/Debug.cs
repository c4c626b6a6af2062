// Stand-in for Unity's Debug: log lines go to Engine.Log; errors are also kept in Engine.Errors.
namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Engine.Log?.Invoke("" + message);
        public static void LogWarning(object message) => Engine.Log?.Invoke("Warning: " + message);
        public static void LogError(object message)
        {
            Engine.Errors.Add("" + message);
            Engine.Log?.Invoke("Error: " + message);
        }
        public static void Break() => Engine.Log?.Invoke("Debug.Break");
    }
}
