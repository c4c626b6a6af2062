/*
 * Fades the attached UIPanel in over 0.3 s whenever the freestyle phase starts, then fades it out
 * 2 s later, using squared easing so each change starts slowly. The observer is removed in
 * OnDestroy.
 */
using UnityEngine;
using System.Collections;

public class FreestyleLabelController : MonoBehaviour
{
    void Start()
    {
        NotificationCenter.AddObserver("NotificationPhaseStartedFreestyle", OnFreestyleStarted);
    }

    void OnDestroy()
    {
        NotificationCenter.RemoveObserver(this);
    }

    void OnFreestyleStarted(Notification notification)
    {
        StartCoroutine(FadeLabelRoutine(0f, 1f));
        // Invoke calls FadeOut by its method name, so renaming FadeOut stops the fade-out.
        Invoke("FadeOut", 2f);
    }

    void FadeOut()
    {
        StartCoroutine(FadeLabelRoutine(1f, 0f));
    }

    private IEnumerator FadeLabelRoutine(float from, float to)
    {        
        float duration = 0.3f;
        float time = 0f;

        UIPanel panel = GetComponent<UIPanel>();
        panel.alpha = from;

        while (time < duration)
        {
            time += Time.deltaTime;
            float progress = time / duration;
            progress *= progress;
            panel.alpha = Mathf.Lerp(from, to, progress);
            yield return 0;
        }

        panel.alpha = to;
    }
}
