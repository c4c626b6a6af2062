/*
 * Drives the circuit-phase tutorial overlay from two notifications. A phase start fades the timer
 * panel in over fadeBeatTime beats. It then runs a countdown on the timer fill for the rest of the
 * phase while the special-move panel fades by its own curve. A phase end hides both panels, and
 * ToggleTimer flips a pause flag that the countdown checks each frame.
 */
using System.Collections;
using UnityEngine;
using FENRIREX;

public class CircuitboardTutorialPanelViewController : ViewController
{
    public AnimationCurve fadeCurve;
    public AnimationCurve fadeTimerCurve;
    public int fadeBeatTime = 24;
    private UIPanel specialPanel;
    private UIPanel timerPanel;
    private bool timerPaused;

    private void Start()
    {
        // Both observers are removed together in OnDestroy.
        NotificationCenter.AddObserver("NotificationPhaseStartedCircuit", StartCircuitPhase);
        NotificationCenter.AddObserver("NotificationPhaseFinishedCircuit", EndCircuitPhase);
        specialPanel = FindChildWithName<UIPanel>("tutorial_special_dance_move");
        timerPanel = FindChildWithName<UIPanel>("circuitboard_timer");
        specialPanel.gameObject.SetActive(false);
        timerPanel.gameObject.SetActive(false);

        timerPaused = false;
    }

    public void ToggleTimer()
    {
        timerPaused = !timerPaused;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        NotificationCenter.RemoveObserver(this);
    }

    private void StartCircuitPhase(Notification notification)
    {
        // The notification must carry a TimeInfo under "timeInfo" and a boxed int under
        // "duration"; the unboxing cast throws for any other type.
        TimeInfo timeInfo = notification.Data["timeInfo"] as TimeInfo;
        int beatsDuration = (int)notification.Data["duration"];
        StartCoroutine(StartCircuitPhase_Coroutine(timeInfo, beatsDuration));
    }

    private IEnumerator StartCircuitPhase_Coroutine(TimeInfo timeInfo, int beatsDuration)
    {
        float fadeTime = timeInfo.BeatToTime(fadeBeatTime);
        // The countdown gets the phase's duration minus the fade-in time, so the timer fade and
        // the countdown together cover the phase duration.
        float timeDuration = timeInfo.BeatToTime(beatsDuration) - fadeTime;

        UISprite fillSprite = FindChildWithName<UISprite>("img_timer_filler");
        fillSprite.fillAmount = 1.0f;

        timerPanel.gameObject.SetActive(true);
        timerPanel.alpha = 0.0f;
        float currentTime = 0.0f;
        while (currentTime < fadeTime)
        {
            currentTime += Time.deltaTime;
            timerPanel.alpha = fadeTimerCurve.Evaluate(currentTime / fadeTime);
            yield return null;
        }

        // Started as its own coroutine so the countdown runs alongside the special panel fade
        // below.
        StartCoroutine(RunTimer(timeDuration));

        specialPanel.gameObject.SetActive(true);
        specialPanel.alpha = 0.0f;
        float startTime = Time.timeSinceLevelLoad;
        // The special panel fade lasts as long as the curve's last key, and the curve is evaluated
        // at the time since the fade began.
        float totalTime = fadeCurve.keys[fadeCurve.keys.Length-1].time;
        currentTime = Time.timeSinceLevelLoad - startTime;
        while (currentTime < totalTime)
        {
            currentTime = Time.timeSinceLevelLoad - startTime;
            specialPanel.alpha = fadeCurve.Evaluate(currentTime);
            yield return null;
        }
    }

    private void EndCircuitPhase(Notification notification)
    {
        specialPanel.gameObject.SetActive(false);
        timerPanel.gameObject.SetActive(false);
    }

    private IEnumerator RunTimer(float durationTime)
    {
        UISprite fillSprite = FindChildWithName<UISprite>("img_timer_filler");

        float currentTime = 0.0f;
        fillSprite.fillAmount = 1.0f;
        while (currentTime < durationTime)
        {
            // While paused, elapsed time stops growing, so the fill holds its level and the
            // countdown ends later.
            if (!timerPaused)
            {
                currentTime += Time.deltaTime;
                // For durationTime 10 s and 2.5 s elapsed, fillAmount = 1 - 0.25 = 0.75.
                fillSprite.fillAmount = 1.0f - (currentTime / durationTime);
            }
            yield return null;
        }
       
        // The last frame can push currentTime past durationTime and the fill below 0; this pins it
        // to exactly empty.
        fillSprite.fillAmount = 0.0f;
    }
}
