using UnityEngine;

public class UserStats : Singleton<UserStats> {
	protected UserStats() {}

	#region Device related
	/// <summary>
	/// The audio driver latency for the current system.
	/// This value should be known early on and stored as a setting.
	/// It is used to adjust the time keeping when playing back audio, especially when sampling in.
	/// </summary>
	public static float AudioDriverLatency {
		// Defaults to 0 until a calibration has been stored.
		get { return PlayerPrefs.GetFloat("settings_calibration_latency", 0); }
		set {
			PlayerPrefs.SetFloat("settings_calibration_latency", value);
			// Saving straight away keeps the setting even if the app quits without shutting down
			// normally.
			PlayerPrefs.Save();
			Debug.Log("Settings > Calibration latency is now set to "+value);
		}
	}
	#endregion
	
	
	#region Factory (temp)
	/// <summary>
	/// Temporary method to create a color.
	/// </summary>
	private Color CreateColor(int r, int g, int b) {
		// Converts 0 to 255 channel values to Unity's 0 to 1 range, always fully opaque.
		return new Color(r / 255.0f, g / 255.0f, b / 255.0f, 1.0f);
	}
	#endregion
}
