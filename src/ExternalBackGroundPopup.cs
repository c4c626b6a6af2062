/*
 * Creates the backdrop from a prefab in Resources, fades it in, and switches off every other
 * camera. Only then does it open the external dialog through the callback passed to
 * CreateExternalBackGround. The Facebook path closes the backdrop in FaceBookCallBack, while the
 * bank path stays open as ShowBankRoutine waits for the Ixdalor UI to hide. HidePopupRoutine turns
 * the cameras back on and fades out, and HideAndDestroy clears the static reference so a new
 * request can be made.
 */
using System.Collections;
using Facebook;
using Ixdalor;
using FENRIREX;
using UnityEngine;

/// <summary>
/// Full-screen backdrop shown while the Facebook request dialog or the Ixdalor bank is open. The
/// static field allows only one at a time, and further requests are dropped until it is destroyed.
/// </summary>
public class ExternalBackGroundPopup : ViewController
{
    private static ExternalBackGroundPopup externalBackGroundPopup = null;
    /// <summary>
    /// Holds the caller's callback across the asynchronous request and is cleared after a single
    /// call.
    /// </summary>
    private static System.Action<FBResult> facebookCallbackComplete = null;
    /// <summary>
    /// Filled on first use and then reused, so cameras are re-enabled from the same list that was
    /// disabled; cameras created later are not touched.
    /// </summary>
    private Camera[] allCameras;
    private bool isIxdalorVisible;

    public static void FaceBookAppRequest(string message, System.Action<FBResult> onFinishCallback = null)
    {
        if (externalBackGroundPopup != null)
        {
            return;
        }
        facebookCallbackComplete = onFinishCallback;
        externalBackGroundPopup = CreateExternalBackGround(delegate
            {
                FB.AppRequest(message, null, string.Empty, null, null, string.Empty, string.Empty, FaceBookCallBack);
            });
    }

    private static void FaceBookCallBack(FBResult result)
    {
        // The static callback starts the fade-out on the stored instance, since a coroutine needs
        // a MonoBehaviour to run on.
        externalBackGroundPopup.StartCoroutine(externalBackGroundPopup.HidePopupRoutine());
        if (facebookCallbackComplete != null)
        {
            facebookCallbackComplete(result);
            facebookCallbackComplete = null;
        }
    }

    public static void ShowBank()
    {
        if (externalBackGroundPopup != null)
        {
            return;
        }
        externalBackGroundPopup = CreateExternalBackGround(delegate
            {
                externalBackGroundPopup.StartCoroutine(externalBackGroundPopup.ShowBankRoutine());
            });
    }

    private IEnumerator ShowBankRoutine()
    {
        // Waits one frame after the fade-in finishes before opening the bank.
        yield return 0;
        SocialService.openBankDialog();
		this.isIxdalorVisible = true;
		Ixdalor.Ixdalor.IxdalorUIVisible += this.HandleIxdalorUIVisible;
		// Polls each frame until the Ixdalor UI reports it is hidden, then unsubscribes and
		// refreshes the gear count.
		while (this.isIxdalorVisible)
		{
			yield return 0;
		}
		Ixdalor.Ixdalor.IxdalorUIVisible -= this.HandleIxdalorUIVisible;
		NotificationCenter.PostNotification("NotificationStatusBarUpdateGears");
        StartCoroutine(HidePopupRoutine());
    }

	private void HandleIxdalorUIVisible(Ixdalor.Ixdalor.IxdalorUIVisibleNotification notification)
	{
		this.isIxdalorVisible = notification.visible;
	}

    private static ExternalBackGroundPopup CreateExternalBackGround(System.Action completedCallback)
    {
        ExternalBackGroundPopup prefab = Resources.Load<ExternalBackGroundPopup>("Prefabs/ExternalBackGroundPopup");
        ExternalBackGroundPopup popup = Instantiate(prefab) as ExternalBackGroundPopup;
        popup.StartCoroutine(popup.ShowPopupRoutine(completedCallback));

        return popup;
    }

    private IEnumerator ShowPopupRoutine(System.Action completedCallback)
    {
        // NGUI-layer cameras are disabled before the fade, while the other cameras keep drawing
        // until the fade ends.
        DisableNGUICamera();

        UIPanel panel = FindChildWithName<UIPanel>("PopupPanel");
        panel.alpha = 0f;
        yield return new WaitForSeconds (0.2f);
        float time = 0f;
        float duration = 0.4f;
        // Squared easing over 0.4 s, after a 0.2 s delay: 0.2 s into the fade, progress is 0.5 and
        // alpha is 0.25.
        while (time < duration)
        {
            time += Time.deltaTime;
            float progress = time / duration;
            progress *= progress;
            panel.alpha = progress;
            yield return 0;
        }
        panel.alpha = 1f;

        // Only once the backdrop is fully opaque are the other cameras switched off, both the
        // component and its GameObject.
        SetOtherCameras(false);

        if (completedCallback != null)
        {
            completedCallback();
        }
    }

    private void SetOtherCameras(bool enable)
    {
        Camera myCamera = GetComponentInChildren<Camera>();
        if (allCameras == null)
        {
            allCameras = Camera.allCameras;
        }

        foreach (Camera camera in allCameras)
        {
            if(camera != myCamera)
            {
                camera.enabled = enable;
                camera.gameObject.SetActive(enable);
            }
        }
    }

    private IEnumerator HidePopupRoutine ()
    {
        // The other cameras come back first, then the NGUI ones are disabled again so the UI stays
        // hidden behind the fading backdrop; HideAndDestroy enables them all at the end.
        SetOtherCameras(true);
        DisableNGUICamera();

        UIPanel panel = FindChildWithName<UIPanel>("PopupPanel");
        panel.alpha = 1f;
        float time = 0f;
        float duration = 0.4f;
        while (time < duration)
        {
            time += Time.deltaTime;
            float progress = time / duration;
            progress *= progress;
            panel.alpha = 1f - progress;
            yield return 0;
        }
        panel.alpha = 0f;

        HideAndDestroy();
    }

    private void HideAndDestroy ()
    {
        SetOtherCameras(true);
        Destroy (gameObject);
        externalBackGroundPopup = null;
    }

    private void DisableNGUICamera()
    {
        Camera myCamera = GetComponentInChildren<Camera>();
        if (allCameras == null)
        {
            allCameras = Camera.allCameras;
        }

        foreach (Camera camera in allCameras)
        {
            if (camera != myCamera)
            {
                if (camera.gameObject.layer == LayerMask.NameToLayer("NGUI"))
                {
                    camera.enabled = false;
                }

            }
        }
    }

}
