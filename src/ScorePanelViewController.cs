/*
 * Listens for score notifications and spawns a short-lived floating label for each one.
 * ScreenScore unpacks the notification data, and ShowButtonScore builds a sibling object carrying
 * a ScoreLabel and a UILabel, which is destroyed one second later.
 */
using UnityEngine;


public class ScorePanelViewController : MonoBehaviour
{
	public const string NotificationScreenScore = "NotificationScreenScore";

	void Start ()
	{
		// Registered in Start and removed in OnDestroy, so labels are spawned only while this
		// object exists.
		NotificationCenter.AddObserver (NotificationScreenScore, ScreenScore);
	}
	
	void OnDestroy() 
	{
		NotificationCenter.RemoveObserver (this);
	}
	
	void Update ()
	{
	}
	
	void ScreenScore(Notification notification)
	{
		// The data must carry all five keys, with values of exactly these types, or the casts
		// throw.
		string text = (string)notification.Data["text"];
		Vector3 position = (Vector3)notification.Data["position"];
		Color color = (Color)notification.Data["color"];
		float growthSize = (float)notification.Data["growthSize"];
		float upSpeed = (float)notification.Data["upSpeed"];
		
		ShowButtonScore(text,position,color,growthSize,upSpeed);
		
	}
	private void ShowButtonScore(string text, Vector3 position, Color color, float growthSize, float upSpeed)
	{
		
		GameObject scoreObject = new GameObject("Hit sprite");
		// Parented to this panel's parent, so position is in the same local space as this panel.
		// The label starts 20 units above that point and shares this object's layer, so the same
		// camera draws it.
		scoreObject.transform.parent = transform.parent;
		scoreObject.transform.localPosition = position + Vector3.up*20;// 20
		scoreObject.transform.localScale = Vector3.one;
		scoreObject.layer = this.gameObject.layer;
		
		ScoreLabel scoreLabel = scoreObject.AddComponent<ScoreLabel> ();
		scoreLabel.growthSize = growthSize;
		scoreLabel.upSpeed = upSpeed;// programatically set
		
		
		UILabel label = scoreObject.AddComponent<UILabel> ();
		label.text = text;
		label.trueTypeFont = Resources.Load<Font>("Fonts/FredokaOne-Regular");
		
		// Set the properties
		label.color = color;
		label.fontSize = 28;
		label.width = 200;
		label.depth = 100;
		
		// Destroyed after one second, whatever ScoreLabel is doing with it.
		Destroy (scoreObject, 1.0f);
	}
}
