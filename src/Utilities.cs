using UnityEngine;

public static class Utilities
{
	/// <summary>
	/// True when running inside the Unity editor on Windows or OS X.
	/// </summary>
	public static bool IsEditorPlatform
	{
		get
		{
			return Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor;
		}
	}

	/// <summary>
	/// True only while the dance editor runs; the game itself never loads it.
	/// </summary>
	public static bool IsDanceEditor
	{
		get
		{
			return false;
		}
	}

	/// <summary>
	/// The platform name sent with purchases and repairs, written as Store/BuyConfigurationSlot writes it.
	/// </summary>
	public static string GetPlatfromName
	{
		get
		{
			switch (Application.platform)
			{
			case RuntimePlatform.IPhonePlayer:
				return "iOS";
			case RuntimePlatform.Android:
				return "Android";
			default:
				return "editor";
			}
		}
	}
}
