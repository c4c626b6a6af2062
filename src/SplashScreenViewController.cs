/*
 * Runs the loading screen. It picks the splash entries whose UseForTutorial matches the user's
 * first-time-tutorial flag and requests each image from ImageCache. Images are cross-faded on two
 * textures in the order their downloads finish. It adds a LoadingGameData component and passes its
 * state, progress and slow-connection events to a progress bar and a text label.
 * MainMenuLoadingScene is loaded when the download completes. The notification observer is removed
 * in OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using FENRIREX;
using Facebook;
using Vectrosity;

public class SplashScreenViewController : ViewController
{
    #region Declaration
    /// <summary>
    /// The time of the last key sets the fade length, and the curve's values are used directly as
    /// alpha.
    /// </summary>
    public AnimationCurve SplashScreenFadeCurve;

    private List<Texture2D> splashScreenTextures = new List<Texture2D>();

    private UIProgressBar loadingProgressBar;
    private UILabel loadingTextLabel;
    private string currentLoadingBarText;
    private List<SplashScreenDTO> splashScreens;

    private string[] loadingBarMessages;
    private bool isSlowConnection;
    #endregion

    #region Methods
    void Start()
    {
        // Registered before the image requests below, so their completions are received.
        NotificationCenter.AddObserver("NotificationImageCacheRequestFinished", OnImageRequestFinished);

        bool isFirstLogin =  Singleton<GameParameters>.Instance.User.IsFirstTimeTutorial;

        splashScreens = Singleton<GameParameters>.Instance.SplashScreensInfo.FindAll((s) => s.UseForTutorial == isFirstLogin);

        splashScreens = splashScreens.OrderBy(s => s.Index).ToList();
            
        // Started before any image is requested. It waits until at least one texture has arrived.
        StartCoroutine(RotateSplashScreens());
        foreach (SplashScreenDTO splashScreen in splashScreens)
        {
            Singleton<ImageCache>.Instance.RequestImage(splashScreen.Name, splashScreen.URL, false);
        }

        if (isFirstLogin)
        {   
            loadingBarMessages = GameConstants.AssetBundleDownloadTutorialMessages;
            // The flag is cleared only after the splash set and the messages have been chosen with
            // the old value, so the next launch uses the normal set.
            Singleton<GameParameters>.Instance.User.IsFirstTimeTutorial = false;
        }
        else
        {
            loadingBarMessages = GameConstants.AssetBundleDownloadMessages;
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

        currentLoadingBarText = string.Empty;
        // loadProgress starts at -1, so this first call always moves the bar to zero.
        SetProgress(0.0f);

        var loader = gameObject.AddComponent<LoadingGameData>();
        loader.OnDownloadCompleteEvent += OnDownloadComplete;
        loader.DownloadProgress += OnDownloadProgress;
        loader.SetStateChange += LoadingGameData_SetStateChange;
        loader.SlowConnection += SlowConnection;
        loader.StartDownload();

        // A default of 1 means music plays when no preference is saved.
        int musicEnabled = PlayerPrefs.GetInt("settings_music_enabled", 1);
        if (musicEnabled == 1)
        {
            AudioController.PlayMusic("Room_Profile");
        }
    }
    

    public override void OnDestroy()
    {
        base.OnDestroy();
        NotificationCenter.RemoveObserver(this);
    }

    private void OnImageRequestFinished(Notification notification)
    {
        // The cast expects a boolean "success" entry. Successful images are added in arrival
        // order, not by Index.
        var success = (bool)notification.Data["success"];
        if (success == true)
        {
            var texture = notification.Data["image"] as Texture2D;
            splashScreenTextures.Add(texture);
        }
        else
        {
            Debug.Log("Error downloading splash: " + notification.Data["error"].ToString());
        }
    }

    private void OnDownloadProgress(float progress)
    {
        SetProgress(progress);
    }

    private void OnDownloadComplete()
    {
        Singleton<FlurryController>.Instance.LoadGameEnd();
        Application.LoadLevel("MainMenuLoadingScene");
    }

    public void LoadingGameData_SetStateChange(LoadingGameData.LoadingGameDataSate state)
    {
        switch (state)
        {
            case LoadingGameData.LoadingGameDataSate.RequestingGameInforamtion:
                currentLoadingBarText = "Getting game information.";
                break;
            case LoadingGameData.LoadingGameDataSate.RequestingAssetbundleInforamtion:
                currentLoadingBarText = "Getting asset bundles information.";
                break;
            case LoadingGameData.LoadingGameDataSate.CheckingAssetBundleData:
                currentLoadingBarText = "Checking local asset data.";
                break;
            // This state sets no text directly. RotateText supplies the messages from here on.
            case LoadingGameData.LoadingGameDataSate.DownloadingAssetBundles:
                StartCoroutine(RotateText());
                break;
            case LoadingGameData.LoadingGameDataSate.Error:
                currentLoadingBarText = "ERROR";
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// A sentinel outside 0–1 that guarantees the first update is applied.
    /// </summary>
    private float loadProgress = -1.0f;
    public void SetProgress(float progress)
    {
        // Both controls are required; their absence is logged once in Start.
        if (loadingProgressBar == null || loadingTextLabel == null)
        {
            return;
        }

        // The bar moves only when the change is larger than 0.001. The label is still refreshed on
        // every call.
        if (Mathf.Abs(loadProgress - progress) > 0.001f)
        {
            loadProgress = progress;

            loadingProgressBar.value = loadProgress;
        }
        
        // Texts with a {0} placeholder get the whole percentage. For example, progress 0.456 gives
        // 45.
        if (currentLoadingBarText.Contains("{0}"))
        {
            loadingTextLabel.text = string.Format(currentLoadingBarText, Mathf.FloorToInt(progress * 100.0f));
        }
        else
        {
            loadingTextLabel.text = currentLoadingBarText;
        }
    }

    private void SlowConnection(bool isSlow)
    {
        isSlowConnection = isSlow;
    }

    /// <summary>
    /// Shows each message for 5 s and wraps after the last one. While a slow connection is
    /// reported, a slow-connection notice is shown for an extra 5 s after each message.
    /// </summary>
    IEnumerator RotateText()
    {
        int messageIndex = 0;
        while (gameObject.activeSelf)
        {
            currentLoadingBarText = loadingBarMessages[messageIndex];
            messageIndex++;
            if (messageIndex >= loadingBarMessages.Length)
            {
                messageIndex = 0;
            }
            yield return new WaitForSeconds(5.0f);
            if (isSlowConnection == true)
            {
                currentLoadingBarText = "SLOW CONNECTION, please wait...";
                yield return new WaitForSeconds(5.0f);
            }
        }
    }
    IEnumerator RotateSplashScreens()
    {
        int textureIndex = 0;

        UITexture splashTexture1 = this.FindChildWithName<UITexture>("tex_splash1");
        UITexture splashTexture2 = this.FindChildWithName<UITexture>("tex_splash2");

        if (splashTexture1 == null || splashTexture2 == null)
        {
            yield break;
        }
        splashTexture1.alpha = 0;
        splashTexture2.alpha = 0;

        // Waits for the first downloaded image.
        while (splashScreenTextures.Count == 0)
        {
            yield return null;
        }

        // The first image fades in alone. The swap loop starts only after 5 s and once a second
        // image exists.
        splashTexture1.mainTexture = splashScreenTextures[textureIndex];
        StartCoroutine(FadeTexture(splashTexture1, true));
        textureIndex++;

        yield return new WaitForSeconds(5f);
        while (splashScreenTextures.Count == 1)
        {
            yield return null;
        }
        // Alternates the two textures: the hidden one takes the next image and fades in while the
        // other fades out. With three images the order is 0, 1, 2, 0, 1…
        while (gameObject.activeSelf)
        {
            splashTexture2.mainTexture = splashScreenTextures[textureIndex];
            StartCoroutine(FadeTexture(splashTexture1, false));
            StartCoroutine(FadeTexture(splashTexture2, true));

            textureIndex++;
            // Index is checked against the current list size, so images that arrive later join the
            // rotation.
            if (textureIndex >= splashScreenTextures.Count)
            {
                textureIndex = 0;
            }
            yield return new WaitForSeconds(5.0f);

            // Loads the next image into splashTexture1 while it is still invisible, then
            // cross-fades back to it.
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

    IEnumerator FadeTexture(UITexture splashTexture, bool fadeIn)
    {
        var fadeTime = SplashScreenFadeCurve.keys[SplashScreenFadeCurve.length - 1].time;
        var currentTime = 0.0f;
        // Fading out uses one minus the curve, so both directions share the same timing.
        while (currentTime < fadeTime)
        {
            currentTime += Time.deltaTime;
            if(fadeIn) splashTexture.alpha = SplashScreenFadeCurve.Evaluate(currentTime);                    
            else splashTexture.alpha = 1f - SplashScreenFadeCurve.Evaluate(currentTime);
            yield return null;
        }
        // Snaps to fully shown or hidden, because the last frame may stop before the curve's end.
        if (fadeIn) splashTexture.alpha = 1f;        
        else splashTexture.alpha = 0f;
    }

    #endregion

}
