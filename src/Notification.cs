using System.Collections;

public delegate void NotificationDelegate(Notification notification);

/// <summary>
/// What an observer receives: the name posted, who posted it and the optional data (null when none was given).
/// </summary>
public class Notification
{
	public string Name { get; private set; }
	public object Sender { get; private set; }
	public Hashtable Data { get; private set; }

	public Notification(string name, object sender, Hashtable data)
	{
		Name = name;
		Sender = sender;
		Data = data;
	}
}
