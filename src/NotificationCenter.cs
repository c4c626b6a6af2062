using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Name-keyed messages between objects that don't know each other. Posting calls every observer of the
/// name at once, in the order they were added.
/// </summary>
public static class NotificationCenter
{
	private static Dictionary<string, List<NotificationDelegate>> observers = new Dictionary<string, List<NotificationDelegate>>();

	public static void AddObserver(string name, NotificationDelegate handler)
	{
		if (!observers.ContainsKey(name))
		{
			observers[name] = new List<NotificationDelegate>();
		}
		observers[name].Add(handler);
	}

	/// <summary>
	/// Removes every handler the observer registered, under any name.
	/// </summary>
	public static void RemoveObserver(object observer)
	{
		foreach (List<NotificationDelegate> handlers in observers.Values)
		{
			handlers.RemoveAll(handler => handler.Target == observer);
		}
	}

	public static void RemoveObserver(string name, NotificationDelegate handler)
	{
		if (observers.ContainsKey(name))
		{
			observers[name].Remove(handler);
		}
	}

	public static void PostNotification(string name)
	{
		PostNotification(name, null, null);
	}

	public static void PostNotification(string name, object sender)
	{
		PostNotification(name, sender, null);
	}

	public static void PostNotification(string name, object sender, Hashtable data)
	{
		if (!observers.ContainsKey(name))
		{
			return;
		}

		Notification notification = new Notification(name, sender, data);

		// A copy, so observers may add or remove themselves while being called.
		foreach (NotificationDelegate handler in observers[name].ToArray())
		{
			handler(notification);
		}
	}
}
