/*
 * Flashes a texture on each beat while a freestyle phase is active. A beat sets the colour's alpha
 * to 1, Update fades it out, and the end of freestyle makes it transparent. Start registers the
 * three notifications and begins with the texture transparent; OnDestroy unregisters them.
 */
using UnityEngine;

public class FreestyleBeatPulse : MonoBehaviour {

	private UITexture beatPulseTexture;
	private Color beatPulseColor = new Color(0, 224.0f / 255.0f, 1.0f); // Line color
	private bool isActive;

	// Use this for initialization
	void Start () {
		beatPulseTexture = GetComponent<UITexture>();
		beatPulseTexture.color = new Color(beatPulseColor.r, beatPulseColor.g, beatPulseColor.b, 0);
			
		NotificationCenter.AddObserver("NotificationDanceBeatTicked", OnBeatTick);
		NotificationCenter.AddObserver("NotificationPhaseStartedFreestyle", OnFreestyleStarted);
		NotificationCenter.AddObserver("NotificationPhaseFinishedFreestyle", OnFreestyleFinished);
	}
	
	void OnDestroy()
	{
		NotificationCenter.RemoveObserver(this);
	}
	
	// Update is called once per frame
	void Update () {
		// No fading happens outside freestyle. OnFreestyleFinished has already set alpha to 0 by
		// then.
		if (!isActive)
		{
			return;
		}
		
		if(beatPulseColor.a > 0.0f) {
            // Fades at 4 per second, so a pulse lasts a quarter second. At 60 fps, each frame
            // removes about 0.067.
            beatPulseColor.a -= 4.0f * Time.deltaTime;
            if(beatPulseColor.a < 0.0f) {
                beatPulseColor.a = 0.0f;
            }
            beatPulseTexture.color = beatPulseColor;
        }
	}
	
	void OnFreestyleStarted(Notification notification)
	{
		isActive = true;
	}
	
	void OnFreestyleFinished(Notification notification)
	{
		isActive = false;
		
		beatPulseColor = new Color(0, 224.0f / 255.0f, 1.0f, 0.0f); // Line color
		beatPulseTexture.color = beatPulseColor;
	}
	
	void OnBeatTick(Notification notification)
	{
		// Beats outside freestyle are ignored, so the pulse only appears during that phase.
		if (!isActive)
		{
			return;
		}
		
		beatPulseColor = new Color(0, 224.0f / 255.0f, 1.0f, 1.0f); // Line color
		beatPulseTexture.color = beatPulseColor;
	}
}
