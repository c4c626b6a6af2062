/*
 * Runs the loading screen shown while a dance's asset bundle is fetched. Start requests the
 * non-tutorial splash images from the image cache in Index order. It also begins a 5 s crossfade
 * rotation of whichever images have arrived through the cache notification. Download stores the
 * caller's callback and looks up the selected dance's bundle. A cached bundle calls back at once;
 * otherwise a download starts and a coroutine copies its progress into the bar and label. The
 * download callback then either calls back or shows an error alert that returns to the main menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;
using FENRIREX;

public class DanceLoadScreenViewController : ViewController
{
    private AssetBundleDownloader assetBundleDownloader;
    /// <summary>
    /// Filled in the order the image requests finish, which can differ from the Index order the
    /// requests were made in; failed images are never added.
    /// </summary>
    private List<Texture2D> splashScreenTextures = new List<Texture2D>();
    public AnimationCurve SplashScreenFadeCurve;
    /// <summary>
    /// Starts at -1 so the first SetProgress(0) differs by more than 0.001 and writes the bar and
    /// label.
    /// </summary>
    private float loadProgress = -1;

    List<SplashScreenDTO> splashScreens;

    private UIProgressBar loadingProgressBar;
    private UILabel loadingTextLabel;

    private System.Action downloadCallback;

    private void Start()
    {
        NotificationCenter.AddObserver("NotificationImageCacheRequestFinished", OnImageRequestFinished);

        splashScreens = Singleton<GameParameters>.Instance.SplashScreensInfo.FindAll(s => !s.UseForTutorial);

        splashScreens = splashScreens.OrderBy(s => s.Index).ToList();
        // The rotation starts before any image is requested; it waits on its own until the first
        // texture arrives.
        StartCoroutine(RotateSplashScreens());

        foreach(var screen in splashScreens)
        {
            Singleton<ImageCache>.Instance.RequestImage(screen.Name, screen.URL, false);
        }

        loadingProgressBar = this.FindChildWithName<UIProgressBar>("prg_loading_assets");
        if (loadingProgressBar == null)
        {
            LogError("There is no progress bar with the name: prg_loading_assets");
        }

        loadingTextLabel = this.FindChildWithName<UILabel>("lbl_loading_text");
        if (loadingTextLabel == null)
        {
            LogError("There is no label with the name: lbl_loading_text");
        }
        SetProgress(0);

        int musicEnabled = PlayerPrefs.GetInt("settings_music_enabled", 1);
        if(musicEnabled == 1)
        {
            AudioController.PlayMusic("Room_Profile");
        }
    }

    // We destroy notification stuff in OnDestroy because we want to ensure it gets called, no matter what.
    public override void OnDestroy()
    {
        base.OnDestroy();

        NotificationCenter.RemoveObserver(this);
    }

    private void OnImageRequestFinished(Notification notification)
    {
        bool success = (bool)notification.Data["success"];
        if(success)
        {
            Texture2D image = notification.Data["image"] as Texture2D;
            splashScreenTextures.Add(image);
        }
        else
        {
            Debug.Log("Error downloading splash: " + notification.Data["error"].ToString());
        }
    }

    private void OnDownloadComplete()
    {
        if (downloadCallback != null)
            downloadCallback();
    }

    public void SetProgress(float progress)
    {
        // Without either UI element, progress is silently not shown.
        if (loadingProgressBar == null || loadingTextLabel == null)
        {
            return;
        }

        // Changes of 0.001 or less are skipped. The label floors the percent, so 0.4567 shows 45%
        // and 0.999 shows 99%.
        if (Mathf.Abs(loadProgress - progress) > 0.001f)
        {
            loadProgress = progress;
            loadingProgressBar.value = loadProgress;
            loadingTextLabel.text = string.Format("ONE TIME DANCE DOWNLOAD. PROGRESS... {0}%", Mathf.FloorToInt(progress * 100));
        }
    }

    public void Download (DanceInfoDTO dance, System.Action onDownloadFinished)
    {
        downloadCallback = onDownloadFinished;
        CheckSongAsset();
    }

    private void CheckSongAsset()
    {
        // The bundle record is matched by name against the user's selected dance. With no match,
        // the screen goes back to the main menu instead of downloading.
        AssetBundleDTO assetBundle = Singleton<GameParameters>.Instance.AssetBundlesList.Find(a => a.Name == Singleton<GameParameters>.Instance.User.SelectedDance.AssetBundle);
        if (assetBundle == null)
        {
            MenuPanelController.SetMenuPanel(MenuPanelController.MenuPanel.Main);
            Application.LoadLevelAsync("MainMenuLoadingScene");
            return;
        }
        if (Singleton<AssetBundles>.Instance.CanAssetBundleLoadedFromCache(assetBundle))
        {
            // A cached bundle completes at once, with no download, no progress coroutine and no
            // download analytics.
            OnDownloadComplete();
        }
        else
        {
            assetBundleDownloader = Singleton<AssetBundles>.Instance.DownloadAssetBundle(assetBundle, AssetBundles_DownloadCallback, false);
            Singleton<FlurryController>.Instance.SongDownloadStarted(Singleton<GameParameters>.Instance.User.SelectedDance);
            StartCoroutine(DownloadProgress());
        }
    }
    private IEnumerator DownloadProgress()
    {
        loadingTextLabel.text = "ONE TIME DANCE DOWNLOAD. PROGRESS... 00%";
        float lastProgress = -1;
        // Polls once per frame until the downloader reports full progress, forwarding only changes
        // above 0.001.
        while (assetBundleDownloader.Progress < 1.0f)
        {
            if (Mathf.Abs(lastProgress - assetBundleDownloader.Progress) > 0.001f)
            {
                SetProgress(assetBundleDownloader.Progress);
                lastProgress = assetBundleDownloader.Progress;
            }
            yield return null;
        }
    }

    private void OnApplicationQuit()
    {
        if(assetBundleDownloader != null)
            assetBundleDownloader.Cancel();

        // Reports the download as cancelled whenever the application quits while this screen is
        // alive, whether or not a downloader was created.
        Singleton<FlurryController>.Instance.SongDownloadEnd(Singleton<GameParameters>.Instance.User.SelectedDance, "cancelled");
    }

    private void AssetBundles_DownloadCallback(AssetBundleDTO assetBundle, string error)
    {
        if (string.IsNullOrEmpty(error))
        {
            Singleton<FlurryController>.Instance.SongDownloadEnd(Singleton<GameParameters>.Instance.User.SelectedDance, "finished");
            AudioController.Play("StartDance");
            OnDownloadComplete();
        }
        else
        {
            AlertPopupViewController alert = AlertPopupViewController.CreatePopup();
            // On a failed download, closing the alert hides it and returns to the main menu; the
            // completion callback is not called.
            alert.ShowWithMessages("ERROR-33","DOWNLOAD FAILED", "ERROR", "A download error occurred check your internet connection and try again.", (popup) =>
            {
                popup.Hide();
                MenuPanelController.SetMenuPanel(MenuPanelController.MenuPanel.Main);
                Application.LoadLevelAsync("MainMenuLoadingScene");
            });
        }
    }

    private IEnumerator RotateText()
    {
        while (gameObject.activeSelf)
        {
            yield return new WaitForSeconds(5.0f);
        }
    }

    private IEnumerator RotateSplashScreens()
    {
        int textureIndex = 0;
        UITexture splashTexture1 = FindChildWithName<UITexture>("tex_splash1");
        UITexture splashTexture2 = FindChildWithName<UITexture>("tex_splash2");
        if (splashTexture1 == null || splashTexture2 == null)
        {
            yield break;
        }
        splashTexture1.alpha = 0.0f;
        splashTexture2.alpha = 0.0f;


        while (splashScreenTextures.Count == 0)
        {
            yield return null;
        }

        splashTexture1.mainTexture = splashScreenTextures[textureIndex];
        
        StartCoroutine(FadeTexture(splashTexture1, true));

        textureIndex++;

        yield return new WaitForSeconds(5.0f);

        // A single texture stays on screen until a second one arrives, since the crossfade needs a
        // different image to switch to.
        while (splashScreenTextures.Count==1)
        {
            yield return null;
        }

        // The two UITexture slots alternate: the incoming slot gets the next texture and fades in
        // while the other fades out. With three textures, slot 1 shows 0, then slot 2 shows 1,
        // slot 1 shows 2 and slot 2 shows 0. Count is read on each pass, so late arrivals join the
        // rotation.
        while (gameObject.activeSelf)
        {

            splashTexture2.mainTexture = splashScreenTextures[textureIndex];

            StartCoroutine(FadeTexture(splashTexture1, false));
            StartCoroutine(FadeTexture(splashTexture2, true));

            textureIndex++;
            if (textureIndex >= splashScreenTextures.Count)
            {
                textureIndex = 0;
            }

            yield return new WaitForSeconds(5.0f);

            splashTexture1.mainTexture = splashScreenTextures[textureIndex];

            StartCoroutine(FadeTexture(splashTexture2, false));
            StartCoroutine(FadeTexture(splashTexture1, true));

            textureIndex++;
            if (textureIndex >= splashScreenTextures.Count)
            {
                textureIndex = 0;
            }

            yield return new WaitForSeconds(5.0f);
        }
    }
    private IEnumerator FadeTexture(UITexture splashTexture, bool fadeIn)
    {
        // The fade lasts until the time of the curve's last key; length is the key count.
        float fadeTime = SplashScreenFadeCurve.keys[SplashScreenFadeCurve.length-1].time;

        float currentTime = 0.0f;
        while (currentTime < fadeTime)
        {
            currentTime += Time.deltaTime;
            if (fadeIn)
            {
                splashTexture.alpha = SplashScreenFadeCurve.Evaluate(currentTime);
            }
            else
            {
                // Fading out mirrors the same curve, so the two slots crossfade in step.
                splashTexture.alpha = 1.0f - SplashScreenFadeCurve.Evaluate(currentTime);
            }
            yield return null;
        }

        if (fadeIn)
        {
            // Pins the exact end value, whatever the curve gave on the last frame.
            splashTexture.alpha = 1.0f;
        }
        else
        {
            splashTexture.alpha = 0.0f;
        }
    }
}
