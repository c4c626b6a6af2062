using UnityEngine;

/// <summary>
/// Replay recording and sharing through Kamcord, which runs on the phones only.
/// </summary>
public static class KamcordUtil
{
	public static bool IsEnabled()
	{
		return Application.platform == RuntimePlatform.IPhonePlayer ||
		       Application.platform == RuntimePlatform.Android;
	}
}
