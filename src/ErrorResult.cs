/*
 * Holds an error code, message and stack trace, and logs all three as one Unity error.
 */
using JsonFx.Json;

public class ErrorResult {
	public int ErrorCode;
	public string Message;
	public string StackTrace;
	
	public void DebugPrintError()
	{
		UnityEngine.Debug.LogError(string.Format("Code:{0} Messages:{1}\nStacktrace: {2}", ErrorCode, Message, StackTrace));
	}
}
