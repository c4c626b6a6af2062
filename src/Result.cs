using System;

/// <summary>
/// The server's reply to every call: {"Success":bool,"ErrorInfo":{...},"JSONData":"<payload JSON>"}.
/// </summary>
public class Result
{
	public bool Success = false;
	public ErrorResult ErrorInfo;
	public string JSONData;

	/// <summary>
	/// Never returns null: a body that can't be read becomes a failure carrying the body as its
	/// message, so ServerCall can always read ErrorInfo.Message.
	/// </summary>
	public static Result ConvertResult(string responseText)
	{
		Result result = null;
		try
		{
			result = JsonUtil.FromJson<Result>(responseText);
		}
		catch (Exception)
		{
		}

		if (result == null)
		{
			result = new Result();
		}

		if (!result.Success && result.ErrorInfo == null)
		{
			result.ErrorInfo = new ErrorResult { Message = responseText };
		}

		return result;
	}

	/// <summary>
	/// Parses JSONData afresh on each call, so one reply can be read as different types.
	/// </summary>
	public T GetData<T>()
	{
		return JsonUtil.FromJson<T>(JSONData);
	}
}
