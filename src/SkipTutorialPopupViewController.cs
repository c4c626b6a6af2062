/*
 * Shows and hides a fading confirmation popup for skipping the current dance tutorial. Show fades
 * it in and caches the DanceScene. No resumes that scene, while yes records the tutorial as
 * completed and reports the skip.
 */
using System.Collections;
using UnityEngine;

public class SkipTutorialPopupViewController : FENRIREX.ViewController
{
    private DanceScene danceScene;

    public string FirstTutorialSkipPopupText = "Are you sure you want to skip the tutorial?";

    public void Show()
    {
        AudioController.Play("Popup");
        // The message is replaced by FirstTutorialSkipPopupText only for the dance with ID 300;
        // other dances keep the label's current text.
        if (Dance.ActiveDance.danceInfoDTO.ID == 300)
        {
            var skipPopupText = FindChildWithName<UILabel>("lbl_skip_popup_message_text");
            skipPopupText.text = FirstTutorialSkipPopupText;
        }
        
        gameObject.SetActive(true);
        StartCoroutine(FadeRoutine(0.0f, 1.0f));
        danceScene = FindObjectOfType<DanceScene>();
    }

    public void Hide()
    {
        // Activated first because a coroutine cannot start on an inactive object. The fade then
        // deactivates it once alpha reaches zero.
        gameObject.SetActive(true);

        UIPanel panel = GetComponent<UIPanel>();
        StartCoroutine(FadeRoutine(panel.alpha, 0.0f));
    }

    /// <summary>
    /// Eases in quadratically over 0.3 s: halfway, at 0.15 s, alpha has moved a quarter of the way.
    /// Lerp clamps its factor, and the assignment after the loop sets the exact target.
    /// </summary>
    IEnumerator FadeRoutine(float from, float to)
    {
        float fadeTime = 0;
        float duration = 0.3f;

        UIPanel panel = GetComponent<UIPanel>();
        panel.alpha = from;

        while (fadeTime < duration)
        {
            fadeTime += Time.deltaTime;
            float progress = (fadeTime / duration);
            progress = progress * progress;
            panel.alpha = Mathf.Lerp(from, to, progress);

            yield return 0;
        }

        panel.alpha = to;

        if (to <= 0.0f)
        {
            gameObject.SetActive(false);
        }
    }

    #region Callbacks
    public void btn_no_OnClick()
    {
        AudioController.Play("Btn_Back");
        Hide();
        if (danceScene != null)
            danceScene.ResumeSkip();
    }

    public void btn_yes_OnClick()
    {
        AudioController.Play("Btn_Back");
        Hide();
        // Only tutorial dances record completion. The skip event is reported, and the scene goes
        // on once it is stored, only when a DanceScene is found.
        if (Dance.ActiveDance.isTutorial)
        {
            var scene = FindObjectOfType<DanceScene>();
            if (scene != null)
            {
                Singleton<FlurryController>.Instance.TutorialSkipped(Dance.ActiveDance.danceInfoDTO, scene.DanceScores.InterludeCounter);
            }
            // The null is cast so the conditional has one callback type on both sides. With no
            // scene, completion is stored without a callback.
            Singleton<GameParameters>.Instance.User.StoreCompletedTutorialDance(Dance.ActiveDance.danceInfoDTO.ID, scene != null ? scene.OnTutorialStored : (ServerCall.CompleteCallback)null);
        }
    }
    #endregion
}
