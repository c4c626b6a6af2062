/*
 * Shows a centred popup with a message and a 13-frame spinner, and fades it in and out.
 * CreateSpinner builds it from a prefab under the first child of "UI Root". Start finds the label
 * and frame sprites and starts SpinRoutine, which shows one frame at a time. Show and Hide each
 * start a fade from the panel's current alpha and return that coroutine, so callers can yield on
 * it. A finished fade to zero destroys the popup.
 */
using FENRIREX;
using UnityEngine;
using System.Collections;

public class SpinnerPopupViewController : ViewController
{
    /// <summary>
    /// Static, so it is shared by every spinner: a new spinner starts on the frame where the last
    /// one stopped.
    /// </summary>
    private static int animationFrame = 0;
    private int fadeCount = 0;
    private UILabel messageLabel;
    private UISprite[] animationSprites;
    /// <summary>
    /// Used until Message is set or Show receives a non-empty text.
    /// </summary>
    private string message = "WORKING...";
    public string Message
    {
        get
        {
            return message;
        }
        set
        {
            message = value;
            // The label may not be found yet if this runs before Start, which copies the stored
            // message to the label later.
            if (messageLabel != null)
            {
                messageLabel.text = message;
            }
        }
    }

    void Start()
    {
        messageLabel = this.FindChildWithName<UILabel>("lbl_message");
        // Expects children img_frame_0 to img_frame_12.
        animationSprites = new UISprite[13];
        for (var i = 0; i < animationSprites.Length; i++)
        {
            animationSprites[i] = this.FindChildWithName<UISprite>("img_frame_" + i);
        }

        for (var i = 0; i < animationSprites.Length; i++)
        {
            // Only the current frame is visible. Every other frame is made fully transparent
            // rather than disabled.
            animationSprites[i].color = i == animationFrame ? Color.white : Color.clear;
        }

        if (messageLabel != null)
        {
            messageLabel.text = message;
        }

        StartCoroutine(SpinRoutine());
    }

    void OnEnable()
    {

    }

    public void SetBackgroundDimmingEnabled(bool enabled)
    {
        Transform backgroundTexture = this.transform.FindChild("Texture");
        if (backgroundTexture == null)
        {
            return;
        }
        backgroundTexture.gameObject.SetActive(enabled);
    }

    IEnumerator SpinRoutine()
    {
        // Waits one frame before the first advance.
        yield return null;
        while(true)
        {
            animationSprites[animationFrame].color = Color.clear;
            // Wraps around, for example frame 12 becomes (12 + 1) % 13 = 0.
            animationFrame = (animationFrame + 1) % animationSprites.Length;
            animationSprites[animationFrame].color = Color.white;
            // About 15 frames per second, so one full turn takes 13/15 ≈ 0.87 s.
            yield return new WaitForSeconds(1.0f / 15.0f);                
        }
    }

    public Coroutine Show(string message = "")
    {
        // A null or empty argument keeps the previous message.
        if (!string.IsNullOrEmpty(message))
        {
            Message = message;
        }
        gameObject.SetActive(true);
        var panel = GetComponent<UIPanel>();
        // Starting from the current alpha lets a Show during a Hide reverse smoothly from where
        // the fade is.
        return StartCoroutine(FadeRoutine(panel.alpha, 1.0f));
    }

    public Coroutine Hide()
    {
        var panel = GetComponent<UIPanel>();
        return StartCoroutine(FadeRoutine(panel.alpha, 0.0f));
    }

    IEnumerator FadeRoutine(float from, float to)
    {
        // A later Show or Hide starts a newer fade, which takes over the panel: this one then
        // ends where it is, so a Hide's fade cannot destroy a spinner shown again.
        int fade = ++fadeCount;
        float fadeTime = 0.0f;
        float duration = 0.3f;

        var panel = GetComponent<UIPanel>();
        panel.alpha = from;

        while(fadeTime < duration)
        {
            fadeTime += Time.deltaTime;
            var progress = fadeTime / duration;
            // Squaring eases in: halfway through (0.15 s), progress 0.5 becomes 0.25.
            progress *= progress;

            panel.alpha = Mathf.Lerp(from, to, progress);
            yield return 0;
            if (fade != fadeCount)
            {
                yield break;
            }
        }

        // Snaps to the exact target, because the last step can stop short of or pass the duration.
        panel.alpha = to;

        // A completed Hide destroys the object, so the spinner cannot be shown again afterwards;
        // create a new one.
        if (to <= 0)
        {
            gameObject.SetActive(false);
            Destroy(gameObject);
        }
    }

    public static SpinnerPopupViewController CreateSpinner()
    {
        var uiRoot = GameObject.Find("UI Root");
        Transform uiRootTransform = null;
        // Without a "UI Root" object the parent stays null and the spinner is placed at the scene
        // root.
        if (uiRoot != null)
        {
            uiRootTransform = uiRoot.transform.GetChild(0);
        }

        var spinnerPrefab = Resources.Load<SpinnerPopupViewController>("Prefabs/SpinnerPopup");
        var spinner = Instantiate(spinnerPrefab) as SpinnerPopupViewController;
        spinner.transform.parent = uiRootTransform;
        // Resets the scale after reparenting.
        spinner.transform.localScale = Vector3.one;
        return spinner;
    }
}
