/*
 * Draws a 50×50 "Shake" button near the bottom-right corner that posts the error-feedback
 * animation notification.
 */
using UnityEngine;
public class CallShakeAnimation : MonoBehaviour {

	void OnGUI() {
		var r = new Rect(Screen.width - 60, Screen.height - 60, 50, 50);
		if (GUI.Button(r, "Shake"))
		{
			NotificationCenter.PostNotification("NotificationErrorFeedBackAnimation",this);
		}
	}
}
