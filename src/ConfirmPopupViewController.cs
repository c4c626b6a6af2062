/*
 * Runs a Yes/No modal popup. CreatePopup instantiates the prefab from Resources under the first
 * child of "UI Root". Show fills the texts, subscribes the callbacks and fades the panel in over
 * 0.3 s, and Hide fades it out and then destroys it. Text set before Start is kept in fields and
 * copied to the labels once Start finds them. Once hiding has begun both buttons are ignored, and
 * a button with no subscriber hides the popup itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FENRIREX;

public class ConfirmPopupViewController : ViewController
{
    public delegate void ConfirmPopupButtonDelegate(ConfirmPopupViewController alert);
    public event ConfirmPopupButtonDelegate YesClicked;
    public event ConfirmPopupButtonDelegate NoClicked;

    private string title = "TITLE";
    private string subTitle = "SUBTITLE";
    private string message = "No message supplied.";

    private UILabel titleLabel;
    private UILabel subTitleLabel;
    private UILabel messageLabel;

    /// <summary>
    /// Static, so it is shared by every popup: it reflects the most recent Show or Hide of any
    /// instance.
    /// </summary>
    private static bool isShown = false;
    public bool isHiding = false;

    public string Title
    {
        get { return title; }
        set 
        {
            title = value;
            if (titleLabel != null)
            {
                titleLabel.text = title;
            }
        }
    }

    public string SubTitle
    {
        get { return subTitle; }
        set
        {
            subTitle = value;
            if (subTitleLabel != null)
            {
                subTitleLabel.text = subTitle;
            }
        }
    }

    public string Message
    {
        get { return message; }
        set
        {
            message = value;
            if (messageLabel != null)
            {
                messageLabel.text = message;
            }
        }
    }

    private void Start()
    {
        titleLabel = FindChildWithName<UILabel>("lbl_battery_popup_title");
        subTitleLabel = FindChildWithName<UILabel>("lbl_battery_popup_type");
        messageLabel = FindChildWithName<UILabel>("lbl_battery_popup_message");

        // Values set through the properties before Start are only cached, so they are applied here
        // once the labels are found.
        if (titleLabel != null)
        {
            titleLabel.text = title;
        }

        if (subTitleLabel != null)
        {
            subTitleLabel.text = subTitle;
        }

        if (messageLabel != null)
        {
            messageLabel.text = message;
        }

        cancelElement = FindChildWithName<InteractableElement>("btn_no");
    }

    public void SetBackgroundDimmingEnabled(bool enabled)
    {
        Transform dimmer = transform.FindChild("Texture");
        if (dimmer == null)
        {
            return;
        }

        dimmer.gameObject.SetActive(enabled);
    }

    public void Show(string title, string subTitle, string message, ConfirmPopupButtonDelegate YesCallback, ConfirmPopupButtonDelegate NoCallback)
    {
        if (!string.IsNullOrEmpty(title))
        {
            Title = title;
        }

        if (!string.IsNullOrEmpty(subTitle))
        {
            SubTitle = subTitle;
        }

        if (!string.IsNullOrEmpty(message))
        {
            Message = message;
        }

        if (YesCallback != null)
        {
            // Each call adds to the event, so showing the same popup twice leaves both callbacks
            // subscribed and both fire on a click.
            YesClicked += YesCallback;
        }

        if (NoCallback != null)
        {
            NoClicked += NoCallback;
        }

        AudioController.Play("Popup");

        isHiding = false;
        isShown = true;
        StartCoroutine(FadeRoutine(0, 1));
    }

    public static bool IsShown()
    {
        return isShown;
    }

    public void Hide()
    {
        isHiding = true;

        UIPanel panel = GetComponent<UIPanel>();
        // Fades from the current alpha, so hiding part way through the fade-in does not jump to
        // full opacity first.
        StartCoroutine(FadeRoutine(panel.alpha, 0));

        // Cleared at once, before the fade-out finishes.
        isShown = false;
    }

    private System.Collections.IEnumerator FadeRoutine(float from, float to)
    {
        float fadeTime = 0;
        float duration = 0.3f;

        UIPanel panel = GetComponent<UIPanel>();
        panel.alpha = from;

        while (fadeTime < duration)
        {
            fadeTime += Time.deltaTime;
            float progress = fadeTime / duration;
            // Squaring the progress eases in: at 0.15 s of 0.3, progress is 0.25, so a fade from 0
            // to 1 sits at alpha 0.25.
            progress *= progress;

            panel.alpha = Mathf.Lerp(from, to, progress);

            yield return 0;
        }

        panel.alpha = to;

        if (to <= 0)
        {
            gameObject.SetActive(false);
            // A fade to 0 destroys the popup, so a hidden popup cannot be shown again; create a
            // new one with CreatePopup.
            UnityEngine.Object.Destroy(gameObject);
        }
    }

    public void btn_no_OnClick()
    {
        if (isHiding)
        {
            return;
        }

        // A No subscriber replaces the default handling, so it must hide the popup itself.
        if (NoClicked != null)
        {
            NoClicked(this);
        }
        else
        {
            AudioController.Play("Btn_Back");
            Hide();
        }
    }

    public void btn_yes_OnClick()
    {
        if (isHiding)
        {
            return;
        }

        if (YesClicked != null)
        {
            YesClicked(this);
        }
        else
        {
            Hide();
        }
    }

    public static ConfirmPopupViewController CreatePopup()
    {
        GameObject uiRoot = GameObject.Find("UI Root");
        Transform uiRootPanel = null;
        if (uiRoot != null)
        {
            // Without a "UI Root" object the parent stays null and the popup is placed at the
            // scene root.
            uiRootPanel = uiRoot.transform.GetChild(0);
        }

        ConfirmPopupViewController prefab = Resources.Load<ConfirmPopupViewController>("Prefabs/ConfirmPopup");

        ConfirmPopupViewController alert = UnityEngine.Object.Instantiate(prefab) as ConfirmPopupViewController;
        alert.transform.parent = uiRootPanel;
        // Reparenting keeps world scale by adjusting localScale, so localScale is reset to one
        // under the new parent.
        alert.transform.localScale = Vector3.one;

        return alert;
    }
}
