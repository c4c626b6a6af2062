// Stand-in for the Audio Toolkit's AudioObject: a playing item whose play time runs with the frames (nothing is heard);
// it stops at the clip's end (when the clip has a length) or after a fade-out.
using UnityEngine;

public class AudioObject : MonoBehaviour
{
    public string audioID;
    public float audioTime;

    private float clipLength;
    private float fadeOutEnd = -1f;

    public bool isFadingOut
    {
        get { return fadeOutEnd >= 0f; }
    }

    internal void Begin(AudioItem item)
    {
        audioID = item.Name;
        clipLength = item.Clip != null ? item.Clip.length : 0f;
    }

    // Volume is not kept (nothing is heard); a fade-in cancels a pending fade-out.
    public void FadeIn(float fadeInTime)
    {
        fadeOutEnd = -1f;
    }

    public void FadeOut(float fadeOutTime)
    {
        fadeOutEnd = Time.time + fadeOutTime;
    }

    public void Stop()
    {
        Destroy(gameObject);
    }

    void Update()
    {
        audioTime += Time.deltaTime;
        if ((clipLength > 0f && audioTime >= clipLength) || (isFadingOut && Time.time >= fadeOutEnd))
        {
            Stop();
        }
    }
}
