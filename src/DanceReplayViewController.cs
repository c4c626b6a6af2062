using UnityEngine;
using FENRIREX;

/// <summary>
/// Plays the dance replay on a loop while the panel is up.
/// </summary>
public class DanceReplayViewController : ViewController
{
    private DanceScene danceScene;

    private void Start()
    {
        NotificationCenter.AddObserver("NotificationDancePlaybackEnded", OnDanceEnded);

        danceScene = GameObject.FindObjectOfType<DanceScene>();
        if (danceScene == null)
        {
            Debug.LogError("Could not find the Dance scene script.");
        }
    }

    // We destroy notification stuff in OnDestroy because we want to ensure it gets called, no matter what.
    public override void OnDestroy()
    {
        base.OnDestroy();

        NotificationCenter.RemoveObserver(this);
    }

    private void OnDanceEnded(Notification notification)
    {
        // Stopping before replaying restarts playback from the start each time it ends.
        danceScene.StopDanceReplay();
        danceScene.PlayDanceReplay();
    }

    public void ShowPanel()
    {
        danceScene.PlayDanceReplay();
    }
}
