/*
 * Opens a web page as an in-app popup. In the editor it falls back to the system browser. On
 * device it takes the current Unity activity and passes it, the URL and a mode string to the
 * static Launch method of a Java popup class.
 */
using UnityEngine;
using Facebook.MiniJSON;

public class NewsPopupController : MonoBehaviour
{
	
	// A test method for the inspector
	public void OnGUI()
	{
		// Immediate-mode GUI is drawn every frame, so this button shows whenever the component is
		// enabled.
		if(GUI.Button(new Rect(10,10,100,100), "NEWS"))
			NewsPopupController.ShowNewsPopup("http://www.google.com");
	}
	
	public static void ShowNewsPopup(string url)
	{
		if(Utilities.IsEditorPlatform)
		{
			Application.OpenURL(url);
			return;
		}

		// Launch needs the running activity, which the Java side exposes as a static field.
		var jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		var jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
		
		var jcNPA = new AndroidJavaClass("com.solnenix.synelio.NewsPopupAndroid");
		jcNPA.CallStatic("Launch", jo, url, "news");
	}
	
	public static void ShowHelpPopup(string url)
	{
		if(Utilities.IsEditorPlatform)
		{
			Application.OpenURL(url);
			return;
		}
		
		var jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		var jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
		
		var jcNPA = new AndroidJavaClass("com.solnenix.synelio.NewsPopupAndroid");
		// Same call as ShowNewsPopup; only the mode string differs.
		jcNPA.CallStatic("Launch", jo, url, "help");
	}
}
