/*
 * Judges a tap button within its beat window. A touch-down on its collider inside the tap window
 * scores a hit, and a touch outside it scores a miss. If no touch has come by the time the button
 * is late or exits, one miss is reported. The tapped flag is reset in OnButtonEntered and links
 * the update and exit paths so that this fallback miss is sent at most once.
 */
using UnityEngine;

public class TapButtonInput : ButtonInput
{
    public bool tapped;

    public override void OnButtonUpdate(TimeInfo timeInfo)
    {
        if (Dance.ActiveDance.IsPaused)
            return;

        int startTime = Button.GetStartTime();
        int duration = Button.GetDuration();

        if (timeInfo.CurrentBeat < startTime || timeInfo.CurrentBeat > startTime + duration)
        {
            Debug.Log("Ignoring " + gameObject.name);
            return;
        }

        TouchInformation touch = InputTracker.Instance.GetTouchDownForCollider(boxCollider);
        if (touch != null)
        {
            // The previous value lets particles spawn only on the first tap, while later taps in
            // the window still call HandleButtonHit.
            bool hadTapped = tapped;
            tapped = true;

            if (IsInsideTapWindow(timeInfo))
            {
                StoreScoreTime(timeInfo);
                HandleButtonHit(timeInfo);

                if (!hadTapped)
                {
                    ParticleSystem particleSystem = ButtonParticles.Instance.GetParticleSystemForButton(Button.ButtonType.Tap, isMagnatized, 1);
                    SpawnEmitter(particleSystem, transform);
                }
            }
            else
            {
                HandleButtonMiss(timeInfo);
            }
        }

        if (IsLate(timeInfo) && !tapped)
        {
            // Setting the flag stops this late miss from repeating on later frames and stops
            // OnButtonExited from adding another.
            tapped = true;
            HandleButtonMiss(timeInfo);
        }
    }

    public override void OnButtonEntered(TimeInfo timeInfo)
    {
        base.OnButtonEntered(timeInfo);

        tapped = false;
    }

    public override void OnButtonExited(TimeInfo timeInfo)
    {
        base.OnButtonExited(timeInfo);

        if (!tapped)
        {
            tapped = true;
            HandleButtonMiss(timeInfo);
        }
    }
}
