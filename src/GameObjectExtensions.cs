using UnityEngine;

/// <summary>
/// Legacy GameObject helpers used by the battle reward roulette: find a child by name, and call a
/// method when a child is clicked.
/// </summary>
public static class GameObjectExtensions
{
	/// <summary>
	/// Receives NGUI's OnClick message on the child and calls the delegate.
	/// </summary>
	class EventDelegateReceiver : MonoBehaviour
	{
		public System.Action callback;

		void OnClick()
		{
			callback();
		}
	}

	/// <summary>
	/// Depth-first search of the descendants; null when no child has that name.
	/// </summary>
	public static GameObject GetChild(this GameObject gameObject, string childName)
	{
		foreach (Transform child in gameObject.transform)
		{
			if (child.name == childName)
			{
				return child.gameObject;
			}

			GameObject found = child.gameObject.GetChild(childName);
			if (found != null)
			{
				return found;
			}
		}

		return null;
	}

	public static void AddEventDelegate(this GameObject gameObject, string childName, System.Action callback)
	{
		GameObject child = gameObject.GetChild(childName);
		EventDelegateReceiver receiver = child.GetComponent<EventDelegateReceiver>();
		if (receiver == null)
		{
			receiver = child.AddComponent<EventDelegateReceiver>();
		}
		receiver.callback += callback;
	}
}
