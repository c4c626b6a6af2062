/*
 * Measures audio output latency from taps to the beat. Once the intro alert closes, the
 * calibration audio plays, and each of up to eight taps records its phase within a 0.5 s period;
 * the lag is a circular mean over the latest four phases. The eighth tap stops the audio, saves
 * the lag to UserStats.AudioDriverLatency and shows a result alert. Closing that alert reports the
 * value and returns to backViewController, or loads the dance loading scene. openPopups holds the
 * alerts currently shown, so the back button does nothing while one is up.
 */
using System.Collections.Generic;
using UnityEngine;
using FENRIREX;

public class CalibrationViewController : ViewController
{
    public ViewController backViewController;
    public float averageLag = 0.0f;
    public int numClicks = 0;
    public AudioSource calibrationAudio;
    /// <summary>
    /// Tap phases in seconds within the 0.5 s period, oldest first. The list is capped at four
    /// entries, so the result uses only the most recent taps.
    /// </summary>
    private List<float> measurements = new List<float>();

    private List<ViewController> openPopups = new List<ViewController>();

    private void Start()
    {
        // Takes the AudioSource from this same GameObject, replacing whatever was assigned in the
        // inspector.
        calibrationAudio = this.GetComponent<AudioSource>();
    }

    protected override void WillTransitionIn()
    {
        base.WillTransitionIn();
        MainMenuViewController.currentActivePanel = this;
    }

    protected override void DidTransitionIn()
    {
        base.DidTransitionIn();

        AudioController.PlayMusic("Room_Garage");

        numClicks = 0;

        AlertPopupViewController alert = AlertPopupViewController.CreatePopup();
        alert.ShowWithMessages("MESSE-1", "HOW TO CALIBRATE", "CALIBRATION", "Tap 8 times to the rhythm of the beat to let us know the latency of your audio driver.", OnIntroAlertClosed);
        openPopups.Add(alert);
    }

    protected override void WillTransitionOut()
    {
        base.WillTransitionOut();
        calibrationAudio.Stop();
    }

    private void OnIntroAlertClosed(AlertPopupViewController alert)
    {
        alert.Hide();
        openPopups.Remove(alert);
        calibrationAudio.Play();
    }

    public void btn_tap_to_the_beat_OnClick()
    {
        if (numClicks >= 8)
        {
            return;
        }

        float timePos = calibrationAudio.time % 0.5f;

        measurements.Add(timePos);

        if (measurements.Count > 4)
        {
            measurements.RemoveAt(0);
        }

        // Phases wrap at 0.5 s, so each is taken within a quarter period of the first: taps just
        // before and just after the beat (0.48 and 0.02) average to the beat, not to 0.25.
        float average = 0.0f;
        foreach (float measurement in measurements)
        {
            // Trace for phases 0.48 then 0.02: the first term is (0 + 0.75) % 0.5 - 0.25 = 0 and
            // the second is 0.29 % 0.5 - 0.25 = 0.04, so the sum is 0.04. Adding 0.75 keeps the
            // left operand positive, since a difference of two phases is at least -0.5.
            average += (measurement - measurements[0] + 0.75f) % 0.5f - 0.25f;
        }

        // Continuing the trace: 0.48 + 0.04 / 2 + 0.5 = 1.0, and 1.0 % 0.5 = 0, the beat itself.
        // The + 0.5 keeps a negative mean offset from giving a negative result.
        averageLag = (measurements[0] + average / measurements.Count + 0.5f) % 0.5f;
        numClicks++;

        if (numClicks >= 8)
        {
            calibrationAudio.Stop();

            AlertPopupViewController alert = AlertPopupViewController.CreatePopup();
            alert.ShowWithMessages("MESSE-2", "CALIBRATION DONE", "CALIBRATION", string.Format("Your audio latency has been calibrated. The measured latency was {0} seconds. You can return to the settings screen under profile to change your calibration.", averageLag.ToString("0.000")), OnFinishedAlertClosed);
            openPopups.Add(alert);

            UserStats.AudioDriverLatency = averageLag;
        }
    }

    private void OnFinishedAlertClosed(AlertPopupViewController alert)
    {
        Singleton<FlurryController>.Instance.LatencyCallibration(averageLag, Application.loadedLevelName == "RobotPartsTutorial");
        alert.Hide();
        openPopups.Remove(alert);

        if (backViewController != null)
        {
            TransitionToViewController(backViewController, true);
        }
        else
        {
            Application.LoadLevelAsync("DanceSceneLoadingScene");
        }
    }

    public void btn_back_OnClick()
    {
        // While the intro or result alert is open, the back button is ignored.
        if (openPopups.Count > 0)
        {
            return;
        }

        // You didn't do the calibration, so you only get 0 latency.
        if (numClicks > 4 && numClicks < 8)
        {
            UserStats.AudioDriverLatency = 0.0f;
        }

        calibrationAudio.Stop();

        TransitionToViewController(backViewController, true);
    }
}
