using UnityEngine;

/// <summary>
/// Base of the game's managers. Instance is the T found in the loaded scenes, or else a new object
/// carrying a T that is kept across scene loads.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _instance;

	public static T Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<T>();

				if (_instance == null)
				{
					GameObject singleton = new GameObject("(singleton) " + typeof(T).Name);
					_instance = singleton.AddComponent<T>();
					DontDestroyOnLoad(singleton);
				}
			}

			return _instance;
		}
	}
}
